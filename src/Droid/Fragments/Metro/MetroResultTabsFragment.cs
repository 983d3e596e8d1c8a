/*
 * Shows one chosen metro route as two tabs, the stop-by-stop detail and the map view. The route
 * arrives as the JSON string under SearchMetroRoute. The fragment reads it only to title the
 * toolbar with the first and last stop, and gives the same arguments bundle to both child
 * fragments, which parse it themselves. A FragmentPagerAdapter over the child fragment manager
 * serves the two prepared fragments to the ViewPager, and the TabLayout takes its labels from the
 * adapter's titles.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Java.Lang;
using RailApp.Services;
using Newtonsoft.Json;
using Android.Graphics;
using RailApp.Helpers;

namespace RailApp.Droid.Fragments.Metro
{
    public class MetroResultTabsFragment : Android.Support.V4.App.Fragment, ViewPager.IOnPageChangeListener
    {
        //Metro Result Tab Fragment : Displaye View pager with Route list and View route Fragment
        AppCompatActivity appCompatActivity;
        Context context;
        Android.Support.V4.App.Fragment[] fragments;
        View fragmentView;
        TabLayout tablayout;
        Android.Support.V7.Widget.Toolbar toolbar;
        ViewPager viewPager;
        private string[] titles;
        private int metroType;
        MetroDatum Data;

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            appCompatActivity = (AppCompatActivity)context;
            this.context = context;
            // Set in OnAttach, so the options menu flag is on before the fragment is created.
            HasOptionsMenu = true;
        }

        //passing Bundle to Activity
        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle)
        {
            MetroResultTabsFragment fragment = new MetroResultTabsFragment();
            if ((bundle != null))
                fragment.Arguments = bundle;
            return fragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (fragmentView == null)
            {
                fragmentView = inflater.Inflate(Resource.Layout.metro_searchresult_tab, null);
                viewPager = (ViewPager)fragmentView.FindViewById(Resource.Id.vp_tabsmetrosearchresult);
                tablayout = fragmentView.FindViewById<TabLayout>(Resource.Id.tl_tabsmetrosearchresult);
            }

            //getting data from the bundle
            Bundle bundle = Arguments;
            if (bundle != null)
            {
                // Same key that MetroRouteFragment and the history list use when they open this
                // screen.
                Data = JsonConvert.DeserializeObject<MetroDatum>(bundle.GetString("SearchMetroRoute"));
            }

            //Title changes according to the source and destination
            var toolbar = MainActivity.Current.FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            // The toolbar is looked up on the activity, not in this layout. It is made the action
            // bar again each time and titled from the first to the last stop, so stops A, B, C, D
            // give "A to D".
            if (toolbar != null)
            {
                MainActivity.Current.SetSupportActionBar(toolbar);
                toolbar.SetBackgroundColor(Android.Graphics.Color.ParseColor("#125073"));
                MainActivity.Current.SupportActionBar.Title = Data.Route[0].StopName + " to " + Data.Route[Data.Route.Count - 1].StopName;
                MainActivity.Current.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            }

            // Both pages read the route from the same bundle. The order here sets the page order
            // and must match titles.
            fragments = new Android.Support.V4.App.Fragment[] {  MetroStationRouteDetail.newInstance(bundle),
                                                                  MetroGoogleMapFragment.newInstance(bundle)

            };
            titles = new string[] { GetString(Resource.String.Text_RouteDetail), GetString(Resource.String.Text_ViewRoute) };

            SetViewPager(fragments, titles);

            return fragmentView;
        }

        //setting up page adpater to view pager
        private void SetViewPager(Android.Support.V4.App.Fragment[] fragments, string[] titles)
        {
            try
            {
                // ChildFragmentManager is used because the pages live inside this fragment rather
                // than directly in the activity.
                viewPager.Adapter = new FragmentAdapter(base.ChildFragmentManager, fragments, titles);
                // Creates one tab per page, labelled through the adapter's GetPageTitleFormatted.
                tablayout.SetupWithViewPager(viewPager);

                //Attaching page change listener
                viewPager.AddOnPageChangeListener(this);
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex.ToString());

            }
        }

        /// <summary>
        /// Page changes need no handling here; these three callbacks are required by
        /// ViewPager.IOnPageChangeListener.
        /// </summary>
        public void OnPageScrollStateChanged(int state)
        {
        }

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
        }

        public void OnPageSelected(int position)
        {
        }

        /// <summary>
        /// Hands out the prebuilt fragment instances by index instead of creating new ones in
        /// GetItem.
        /// </summary>
        internal class FragmentAdapter : Android.Support.V4.App.FragmentPagerAdapter
        {
            private Android.Support.V4.App.Fragment[] fragments;
            private string[] titles;
            public FragmentAdapter(Android.Support.V4.App.FragmentManager fragmentManager, Android.Support.V4.App.Fragment[] fragments, string[] titles) : base(fragmentManager)
            {
                this.fragments = fragments;
                this.titles = titles;
            }

            public override int Count
            {
                get
                {
                    return fragments.Length;
                }
            }

            //adding titles to the fragments
            public override ICharSequence GetPageTitleFormatted(int position)
            {
                // Without titles the base adapter supplies the page title.
                if (titles != null)
                {
                    return new Java.Lang.String(titles[position]);
                }
                else
                {
                    return base.GetPageTitleFormatted(position);
                }

            }

            public override Android.Support.V4.App.Fragment GetItem(int position)
            {
                return fragments[position];
            }
        }
    }
}
