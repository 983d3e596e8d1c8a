/*
 * Hosts a two-tab ViewPager screen, a search tab and a history tab, both child fragments built in
 * OnCreateView. The HISTORY value comes from the arguments as JSON under the history_list_enum key
 * and is passed on to both children under the same key. Each time the view is created, the
 * activity's shared toolbar is given this screen's title, colour and up button. The soft keyboard
 * is hidden when the user switches tabs and when the view is destroyed, so it does not stay open
 * over the other page.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Views;
using RailApp.Services;
using Android.Support.V4.View;
using RailApp.Droid.Fragments.Utility;
using Android.Support.V7.App;
using Newtonsoft.Json;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Content.Res;
using Android.Widget;
using Android.Views.InputMethods;
namespace RailApp.Droid.Fragments.SearchTrains
{
    public class FindTrain : Android.Support.V4.App.Fragment, ViewPager.IOnPageChangeListener
    {
        AppCompatActivity appCompatActivity;
        Context context;
        TabLayout tablayout;
        Android.Support.V7.Widget.Toolbar toolbar;
        View fragmentView;
        ViewPager viewPager;
        private ProgressBar progressBar;
        TextView messageText;
        private Android.Support.V4.App.Fragment[] fragments;
        HISTORY history;
        public string actionBarTitle;
        Android.Support.V7.App.ActionBar actionBar;

        public FindTrain()
        {

        }
        public static new Android.Support.V4.App.Fragment newInstance(Android.OS.Bundle bundle)
        {
            FindTrain fragment = new FindTrain();

            if (bundle != null)
            {
                fragment.Arguments = bundle;
            }

            return fragment;
        }
        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            appCompatActivity = (AppCompatActivity)context;
            this.context = context;
            // Turns on the options menu as soon as the fragment is attached, before any view
            // exists.
            base.HasOptionsMenu = true;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            try
            {
                // The keyboard is hidden only if the fragment still has a view, because its window
                // token comes from that view.
                if (this.View != null)
                {
                    InputMethodManager imm = (InputMethodManager)MainActivity.Current.GetSystemService(Context.InputMethodService);
                    imm.HideSoftInputFromWindow(this.View.WindowToken, 0);
                }
            }
            catch (System.Exception e)
            {
                e.ToString();
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

        }

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            // The view and its tabs are built once per instance; later calls reuse the cached view
            // and only reset the toolbar.
            if (fragmentView == null)
            {
                fragmentView = inflater.Inflate(Resource.Layout.viewpager_fragment_layout, null);
                viewPager = fragmentView.FindViewById<ViewPager>(Resource.Id.pager);
                progressBar = (ProgressBar)fragmentView.FindViewById(Resource.Id.progressBar);
                messageText = (TextView)fragmentView.FindViewById(Resource.Id.textView_Error);
                actionBarTitle = base.GetString(Resource.String.menu_find_train_btwn_stn);
                string[] titles = new string[] { actionBarTitle, base.GetString(Resource.String.home_find_train_history) };
                tablayout = fragmentView.FindViewById<TabLayout>(Resource.Id.tabs);


                // Retrieve argument bundle which contains the history type
                Bundle bundle = Arguments;

                // With no arguments, history keeps the enum default, which is FIND_TRAIN because
                // it is the first member with value 0.
                if (bundle != null)
                {
                    history = JsonConvert.DeserializeObject<HISTORY>(bundle.GetString(history_list_enum));
                }
                Bundle bndl = new Bundle();
                // The value is serialized again so that both child fragments read it with the same
                // key and format.
                bndl.PutString(history_list_enum, JsonConvert.SerializeObject(history));
                // Create fragments for every history type
                if (fragments == null)
                {
                    // The order sets the tab order: index 0 is the search page and index 1 is the
                    // history page, matching the titles array.
                    fragments = new Android.Support.V4.App.Fragment[] { FindTrainChildFragment.newInstance(bndl), FindTainChildHistoryFragment.newInstance(bndl) };
                    actionBarTitle = base.GetString(Resource.String.menu_find_train_btwn_stn);
                    titles = new string[] { actionBarTitle, base.GetString(Resource.String.home_find_train_history) };
                }

                // Set the titles we want on the top tab bar
                setViewPager(fragments, titles);
            }
            // Create the toolbar with proper titles and navigation setting
            var toolbar = MainActivity.Current.FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolBar);

            // The toolbar belongs to the activity, so its title, colour and up button are applied
            // again whenever this view is created.
            if (toolbar != null)
            {
                MainActivity.Current.SetSupportActionBar(toolbar);
                toolbar.SetBackgroundColor(Android.Graphics.Color.ParseColor("#125073"));
                MainActivity.Current.SupportActionBar.Title = MainActivity.Current.GetString( Resource.String.menu_find_train_btwn_stn);
                MainActivity.Current.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            }
            return fragmentView;
        }

        private void setViewPager(Android.Support.V4.App.Fragment[] fragments, string[] titles)
        {
            try
            {

                // ChildFragmentManager is used because the pages are nested inside this fragment
                // rather than the activity.
                this.viewPager.Adapter = new FragmentAdapter(ChildFragmentManager, fragments, titles);
                // SetupWithViewPager creates the tabs from the adapter, taking each tab's text
                // from GetPageTitleFormatted.
                this.tablayout.SetupWithViewPager(viewPager);
                this.viewPager.AddOnPageChangeListener((ViewPager.IOnPageChangeListener)this);

            }
            catch (System.Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }

        void ViewPager.IOnPageChangeListener.OnPageScrollStateChanged(int state)
        {
            // noop
        }

        void ViewPager.IOnPageChangeListener.OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
            // noop
        }

        void ViewPager.IOnPageChangeListener.OnPageSelected(int position)
        {
            try
            {
                if (this.View != null)
                {
                    // Switching pages hides any keyboard that a field on the previous page left
                    // open.
                    InputMethodManager imm = (InputMethodManager)context.GetSystemService(Context.InputMethodService);
                    imm.HideSoftInputFromWindow(this.View.WindowToken, 0);
                }
            }

            catch (System.Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }




        /// <summary>
        /// Newtonsoft.Json writes these values as numbers by default, so FIND_TRAIN travels in the
        /// bundle as "0".
        /// </summary>
        public enum HISTORY
        {
            FIND_TRAIN,
            FARE_ENQUIRY,
            SEAT_AVAILABILITY,
            ABOUT_INDIAN_RAILWAYS
        }

        #region V4
        internal class FragmentAdapter : FragmentPagerAdapter

        {
            private Android.Support.V4.App.Fragment[] fragments;
            string[] titles;

            public FragmentAdapter(Android.Support.V4.App.FragmentManager fragmentManager, Android.Support.V4.App.Fragment[] fragments, string[] titles) : base(fragmentManager)
            {
                this.fragments = fragments;
                this.titles = titles;
            }

            public override int Count => fragments.Length;

            public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
            {
                // If no titles were given, the base adapter's default title is used.
                if (titles != null)
                    return new Java.Lang.String(titles[position]);
                return base.GetPageTitleFormatted(position);
            }

            public override Android.Support.V4.App.Fragment GetItem(int position)
            {
                // Returns the prebuilt instance; FragmentPagerAdapter calls this only when it has
                // no fragment stored for that position.
                return fragments[position];
            }
        }
        #endregion

        /// <summary>
        /// Bundle key shared by this fragment and its children for the serialized HISTORY value.
        /// </summary>
        public static string history_list_enum = "history_list_enum";
    }
}
