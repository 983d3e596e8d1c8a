/*
 * Hosts a two-tab seat availability screen: a train search page and the search history page, both
 * in a ViewPager linked to a TabLayout. The HISTORY value comes in as JSON under history_list_enum
 * and is passed on to both child pages in a new bundle. OnAttach has to run first, since it stores
 * the context used to hide the soft keyboard. The keyboard is hidden whenever the user switches
 * tabs and when the view is destroyed. The inflated view is cached, so the pager and its pages are
 * built once per instance, while the toolbar is reset on every OnCreateView.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Newtonsoft.Json;
using RailApp.Droid.Fragments.SearchTrains;
using FragmentManager = Android.Support.V4.App.FragmentManager;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace RailApp.Droid.Fragments.SeatAvailability
{

    public class Availability : Android.Support.V4.App.Fragment, ViewPager.IOnPageChangeListener
    {

        private AppCompatActivity appCompatActivity;
        private Context context;

        private TabLayout tablayout;
        private Toolbar toolbar;
        private View fragmentView;
        ViewPager viewPager;

        private ProgressBar progressBar;
        private TextView messageText;

        private Android.Support.V4.App.Fragment[] fragments;
        /// <summary>
        /// Bundle key for the HISTORY value. The child pages receive it under the same key.
        /// </summary>
        public static string history_list_enum = "history_list_enum";
        /// <summary>
        /// Holds FIND_TRAIN, the first member, when no arguments were passed.
        /// </summary>
        private HISTORY history;

        /// <summary>
        /// Json.NET writes this enum as its number, so FIND_TRAIN travels as "0" and
        /// SEAT_AVAILABILITY as "2".
        /// </summary>
        public enum HISTORY : int
        {
            FIND_TRAIN,
            FARE_ENQUIRY,
            SEAT_AVAILABILITY,
            ABOUT_INDIAN_RAILWAYS
        }

        /// <summary>
        /// Pager adapter over prebuilt fragment and title arrays. GetItem hands back the same
        /// instances instead of creating pages, and Count follows the fragment array's length.
        /// </summary>
        internal class FragmentAdapter : FragmentPagerAdapter
        {
            private Android.Support.V4.App.Fragment[] fragments;
            string[] titles;
            public FragmentAdapter(FragmentManager fragmentManager, Android.Support.V4.App.Fragment[] fragments, string[] titles) : base(fragmentManager)
            {
                this.fragments = fragments;
                this.titles = titles;

            }

            public override int Count
            {
                get { return fragments.Length; }
            }

            /// <summary>
            /// Titles are read at the same position as fragments, so both arrays need the same
            /// length. Without titles, the base adapter's title is used.
            /// </summary>
            public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
            {
                if (titles != null)
                {
                    return new Java.Lang.String(titles[position]);
                }
                return base.GetPageTitleFormatted(position);
            }
            public override Android.Support.V4.App.Fragment GetItem(int position)
            {
                return fragments[position];
            }
        }



        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle)
        {
            var fragment = new Availability();
            if (bundle != null)
            {
                fragment.Arguments = bundle;
            }
            return fragment;
        }

        public override void OnAttach(Context context)
        {

            base.OnAttach(context);
            // The cast requires the host to be an AppCompatActivity; any other host throws here.
            appCompatActivity = (AppCompatActivity)context;
            this.context = context;
            // Lets this fragment take part in the activity's options menu.
            HasOptionsMenu = true;
        }
        /// <summary>
        /// Hides the keyboard as the view goes away so it does not stay open over the next screen.
        /// Any failure is swallowed.
        /// </summary>
        public override void OnDestroyView()
        {
            base.OnDestroyView();
            try
            {
                if (View != null)
                {
                    var imm = (InputMethodManager)context.GetSystemService(Context.InputMethodService);
                    imm.HideSoftInputFromWindow(View.WindowToken, 0);
                }
            }

            catch (Exception e)
            {
                e.ToString();
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }



        public string actionBarTitle;



        private Android.Support.V7.App.ActionBar actionBar;

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {

            if (fragmentView == null)
            {
                // Inflated with no parent, so the layout_ attributes on the layout's root are not
                // applied.
                fragmentView = inflater.Inflate(Resource.Layout.seat_availability, null);
                viewPager = (Android.Support.V4.View.ViewPager)fragmentView.FindViewById(Resource.Id.view_pager_parent);
                progressBar = (ProgressBar)fragmentView.FindViewById(Resource.Id.progressBar1);
                messageText = (TextView)fragmentView.FindViewById(Resource.Id.message);

                actionBarTitle = GetString(Resource.String.available_status);

                string[] titles = new string[] { actionBarTitle, GetString(Resource.String.trains_seat_availability_history) };

                tablayout = fragmentView.FindViewById<TabLayout>(Resource.Id.tabs);


                var bundlereceived = Arguments;
                if (bundlereceived != null)
                {
                    // Reads the flow value written by the caller. It is then passed on unchanged
                    // in the new bundle below.
                    HISTORY h = JsonConvert.DeserializeObject<HISTORY>(bundlereceived.GetString(history_list_enum));
                    history = h;



                }
                var bundle = new Bundle();
                bundle.PutString(history_list_enum, JsonConvert.SerializeObject(history));

                // The two pages are built for every flow, and both get the same
                // bundle.
                if (fragments == null)
                {
                    fragments = new Android.Support.V4.App.Fragment[] { (FindTrainChildFragment.newInstance(bundle)), (SeatAvailabilityHistoryFragment.newInstance(bundle)) };

                    actionBarTitle = GetString(Resource.String.available_status);
                    titles = new string[] { actionBarTitle, GetString(Resource.String.trains_seat_availability_history) };
                }



                setViewPager(fragments, titles);
            }

            var toolbar = MainActivity.Current.FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar_history);
            if (toolbar != null)
            {
                MainActivity.Current.SetSupportActionBar(toolbar);
                toolbar.SetBackgroundColor(Color.ParseColor("#125073"));
                // The toolbar is titled with train_status, while the first tab uses
                // available_status.
                MainActivity.Current.SupportActionBar.Title = MainActivity.Current.GetString(Resource.String.train_status);
                MainActivity.Current.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            }
            return fragmentView;



        }

        private void setViewPager(Android.Support.V4.App.Fragment[] fragments, string[] titles)
        {
            try
            {
                // ChildFragmentManager keeps the pages scoped to this fragment. The fragment
                // listens for page changes so it can hide the keyboard.
                viewPager.Adapter = new FragmentAdapter(ChildFragmentManager, fragments, titles);
                tablayout.SetupWithViewPager(viewPager);
                viewPager.AddOnPageChangeListener(this);

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }


        public void OnPageScrollStateChanged(int state)
        {

        }

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {

        }
        /// <summary>
        /// Switching tabs hides any keyboard left open by the search page. Errors are only logged.
        /// </summary>
        public void OnPageSelected(int position)
        {
            try
            {
                if (View != null)
                {
                    var imm = (InputMethodManager)context.GetSystemService(Context.InputMethodService);
                    imm.HideSoftInputFromWindow(View.WindowToken, 0);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }




    }



}
