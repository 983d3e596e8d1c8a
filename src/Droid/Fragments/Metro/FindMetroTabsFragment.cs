/*
 * Shows one city's metro as three swipeable tabs: train search, route map and search history. The
 * city is an integer metroType read from the fragment arguments. It selects the toolbar title and
 * the map image file, and is passed on in a new Bundle to the search and history pages.
 * OnCreateView builds the three pages and their titles in matching order, then setViewPager hands
 * them to the nested FragmentAdapter on the child fragment manager and links the TabLayout to the
 * pager.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Java.Lang;

namespace RailApp.Droid.Fragments.Metro
{
    public class FindMetroTabsFragment : Android.Support.V4.App.Fragment, ViewPager.IOnPageChangeListener
    {
        public static string history_list_enum = "history_list_enum";


        private Fragment[] fragments;
        private string[] titles;
        /// <summary>
        /// Serves page fragments that were built beforehand, by index; titles[i] labels
        /// fragments[i], so a non-null titles array must be at least as long as fragments.
        /// </summary>
        internal class FragmentAdapter : FragmentPagerAdapter
        {

            private Fragment[] fragments;
            private string[] titles;

            public FragmentAdapter(FragmentManager fragmentManager,
                            Android.Support.V4.App.Fragment[] fragments, string[] titles)
                         : base(fragmentManager)
            {
                this.fragments = fragments;
                this.titles = titles;
            }

            public override int Count
            {
                get { return fragments.Length; }
            }


            /// <summary>
            /// A null titles array falls back to the base class's page title.
            /// </summary>
            public override ICharSequence GetPageTitleFormatted(int position)
            {
                if (titles != null)
                    return new Java.Lang.String(titles[position]);
                else
                    return base.GetPageTitleFormatted(position);
            }

            /// <summary>
            /// Returns the instance built in OnCreateView instead of creating a new one.
            /// </summary>
            public override Fragment GetItem(int position)
            {
                return fragments[position];
            }
        }

        AppCompatActivity appCompatActivity;
        Context context;
        View fragmentView;
        ViewPager viewPager;
        TabLayout tablayout;
        Toolbar toolbar;
        int metroType;

        public FindMetroTabsFragment()
        {

        }       
        /// <summary>
        /// The cast throws InvalidCastException when the host is not an AppCompatActivity;
        /// HasOptionsMenu makes the activity call this fragment's options-menu callbacks.
        /// </summary>
        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            this.appCompatActivity = (AppCompatActivity)context;
            this.context = context;
            this.HasOptionsMenu = true;
        }
        /// <summary>
        /// Arguments are set only for a non-null bundle; without one metroType stays 0, which gives
        /// an empty title and a null map URL.
        /// </summary>
        public static Android.Support.V4.App.Fragment newInstance(Android.OS.Bundle bundle)
        {

            var pdfview = new FindMetroTabsFragment();
            if (bundle != null)
                pdfview.Arguments = bundle;
            return pdfview;
        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The inflated view is kept when the view is re-created, so the layout and its pager
            // are inflated only once; inflating with a null parent ignores the container's layout
            // parameters.
            if (fragmentView == null)
            {
                fragmentView = inflater.Inflate(Resource.Layout.fragment_find_metro, null);
                viewPager = (ViewPager)fragmentView.FindViewById(Resource.Id.viewPager);
                tablayout = fragmentView.FindViewById<TabLayout>(Resource.Id.tabLayout);

            }
            // metroType is read again on every call and defaults to 0 when the key is absent.
            var bndl = base.Arguments;
            if (bndl != null)
            {
                metroType = bndl.GetInt("metroType");
            }
            // The toolbar belongs to the activity, so this recolours and retitles it for every
            // screen that shares it.
            toolbar = MainActivity.Current.FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            if (toolbar != null)
            {
                toolbar.SetBackgroundColor(Android.Graphics.Color.ParseColor("#125073"));
                MainActivity.Current.SetSupportActionBar(toolbar);
                MainActivity.Current.SupportActionBar.Title = getTitleText(this.metroType);
                MainActivity.Current.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            }
            // Describes the map page. For metroType 1 the URL becomes "delhi_metro_map.jpg" and
            // the title comes from metro_1.
            var reqData = new RailApp.Services.HTML_RequestData();
            reqData.URL = getMetroImage(this.metroType);
            reqData.Title = getTitleText(this.metroType);
            reqData.isSELROVEX = true;
            // A fresh bundle carries only metroType, and the search and history pages share this
            // one instance.
            var bundle = new Android.OS.Bundle();
            bundle.PutInt("metroType", this.metroType);
            // Rebuilt on every OnCreateView; the order here sets the tab order and must match
            // titles.
            fragments = new Android.Support.V4.App.Fragment[]
            {
               FindMetroTrainChildFragment.newInstance(bundle),
               HtmlFragment.newInstance(null, reqData),
               MetroHistoryFragement.newInstance(bundle),
            };
            titles = new string[]
            {
                Resources.GetString(Resource.String.strMetroTrain),
                Resources.GetString(Resource.String.strMetroMap),
                Resources.GetString(Resource.String.strMetroHistory),
            };
            setViewPager(fragments, titles);
            return fragmentView;
        }
        private void setViewPager(Android.Support.V4.App.Fragment[] fragments, string[] titles)
        {
            try
            {

                // ChildFragmentManager is used because the pages live inside this fragment; any
                // exception is only written to the console and the view is still returned.
                viewPager.Adapter = new FragmentAdapter(ChildFragmentManager, fragments, titles);
                tablayout.SetupWithViewPager(viewPager);
                viewPager.AddOnPageChangeListener(this);
            }
            catch (System.Exception excep)
            {

                System.Console.WriteLine(excep.ToString());
            }
        }


        /// <summary>
        /// The page-change callbacks are empty, so switching tabs triggers nothing beyond the
        /// pager's own behaviour.
        /// </summary>
        void ViewPager.IOnPageChangeListener.OnPageScrollStateChanged(int state)
        {
        }

        void ViewPager.IOnPageChangeListener.OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {

        }

        void ViewPager.IOnPageChangeListener.OnPageSelected(int position)
        {
        }
        /// <summary>
        /// Values 1 to 10 select string resources metro_1 to metro_10; any other value gives an
        /// empty title.
        /// </summary>
        private string getTitleText(int metroType)
        {
            switch (metroType)
            {
                case 1:// "Delhi Metro";
                    return Resources.GetString(Resource.String.metro_1);
                case 2://"Bangalore Metro";
                    return Resources.GetString(Resource.String.metro_2);
                case 3://"Jaipur Metro";
                    return Resources.GetString(Resource.String.metro_3);
                case 4://"Chennai Metro";
                    return Resources.GetString(Resource.String.metro_4);
                case 5://"Kolkata Metro";
                    return Resources.GetString(Resource.String.metro_5);
                case 6://"Mumbai Metro";
                    return Resources.GetString(Resource.String.metro_6);
                case 7://"Hyderabad Metro";
                    return Resources.GetString(Resource.String.metro_7);
                case 8://"Kochi Metro";
                    return Resources.GetString(Resource.String.metro_8);
                case 9://"Lucknow Metro";
                    return Resources.GetString(Resource.String.metro_9);
                case 10://"Pune Metro";
                    return Resources.GetString(Resource.String.metro_10);
                default:
                    return "";
            }
        }
        /// <summary>
        /// Uses the same 1 to 10 range as getTitleText; the returned file name becomes the map
        /// page's URL, and any other value gives null.
        /// </summary>
        private string getMetroImage(int metroType)
        {
            switch (metroType)
            {
                case 1:// "Delhi Metro";
                    return "delhi_metro_map.jpg";
                case 2://"Bangalore Metro";
                    return "bang_metro.png";
                case 3://"Jaipur Metro";
                    return "jaipur_map.png";
                case 4://"Chennai Metro";
                    return "chennai_metro_map.png";
                case 5://"Kolkata Metro";
                    return "kolkata_metro_map.png";
                case 6://"Mumbai Metro";
                    return "mumbai_metro_map.png";
                case 7://"Hyderabad Metro";
                    return "hyderabad_map.png";
                case 8://"Kochi Metro";
                    return "kochi_metro_map.png";
                case 9://"Lucknow Metro";
                    return "lucknow_metro_map.png";
                case 10://"Pune Metro";
                    return "pune_metro_route_map.png";
                default:
                    return null;
            }
        }

    }

}
