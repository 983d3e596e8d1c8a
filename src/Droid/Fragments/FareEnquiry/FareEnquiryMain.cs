/*
 * Hosts the fare enquiry screen as a tabbed pager with a search tab and a history tab. On first
 * view creation it reads a HISTORY value from the arguments and passes it on, re-serialized, to
 * both child fragments. It then hands the fragments and tab titles to a FragmentAdapter on the
 * child fragment manager, linked to the TabLayout. Each time the view is created it also resets
 * the activity toolbar, and it hides the soft keyboard when the user switches pages.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Text;
using Android.TextServices;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Java.Lang;
using RailApp.Droid.Fragments;
using RailApp.Helpers;
using RailApp.Services;
using static Android.Support.V4.View.ViewPager;
using static Android.Widget.AdapterView;

using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Newtonsoft.Json;
using Android.Support.V7.Widget.Helper;
using static RailApp.Droid.MainActivity;
using RailApp.Droid.Fragments.FareEnquiry;

namespace RailApp.Droid.Fragments.FareEnquiry
{
    public class FareEnquiryMain : Android.Support.V4.App.Fragment, IOnPageChangeListener
    {

        Android.Support.V7.App.AppCompatActivity appCompatActivity;
        Context context;
        TabLayout tablayout;
        Android.Support.V7.Widget.Toolbar toolbar;
        View fragmentView;
        /// <summary>
        /// Bundle key under which the HISTORY value travels as a JSON string, both in this
        /// fragment's arguments and in the bundle given to the children.
        /// </summary>
        public static string history_list_enum = "history_list_enum";

        ViewPager viewPager;
        ProgressBar progressBar;




        public string actionBarTitle;



        Android.Support.V4.App.Fragment[] fragments;

        public enum HISTORY { FIND_TRAIN, FARE_ENQUIRY, SEAT_AVAILABILITY, ABOUT_INDIAN_RAILWAYS }

        /// <summary>
        /// Defaults to FIND_TRAIN, the first enum member, when no arguments are supplied.
        /// </summary>
        HISTORY history;


        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle)
        {
            FareEnquiryMain fragment = new FareEnquiryMain();
            if (bundle != null)
            {
                fragment.Arguments = bundle;
            }
            return fragment;
        }





        public override void OnAttach(Context context)
        {
            base.OnAttach(context);

         
            // The context is cast to AppCompatActivity, so attaching to any other kind of context
            // throws InvalidCastException.
            appCompatActivity = (Android.Support.V7.App.AppCompatActivity)context;

            
            this.context = context;
            HasOptionsMenu = true;

        }

    

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);


        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {

            // The view and pager are built only once per instance; later calls reuse the cached
            // view and skip tab setup.
            if (fragmentView == null)
            {
                fragmentView = inflater.Inflate(Resource.Layout.fare_enquiry_main, null);

               
                viewPager = (ViewPager)fragmentView.FindViewById(Resource.Id.viewpager);
                actionBarTitle = GetString(Resource.String.fare_enquiry_search_hint);
                // These titles are replaced below when the fragment array is built.
                string[] titles =  { actionBarTitle ,  GetString(Resource.String.justhistory) };
                tablayout = fragmentView.FindViewById<TabLayout>(Resource.Id.tabs);



                Bundle bundle = Arguments;

                if (bundle != null)
                {
                    // Newtonsoft writes enums as numbers by default, so the stored string looks
                    // like "1", which reads back as FARE_ENQUIRY. A bundle lacking this key passes
                    // null to DeserializeObject, which throws.
                    HISTORY historyPosition = JsonConvert.DeserializeObject<HISTORY>(bundle.GetString(history_list_enum));
                    history = historyPosition;
                }

                Bundle tempBundle = new Bundle();
                tempBundle.PutString(history_list_enum, JsonConvert.SerializeObject(history));



                // The fragment array is built for every HISTORY value.
                if (fragments == null)
                {


                    fragments = new Android.Support.V4.App.Fragment[] { RailApp.Droid.Fragments.SearchTrains.FindTrainChildFragment.newInstance(tempBundle), FareEnquiryHistoryFragment.newInstance(tempBundle) };
                    actionBarTitle = GetString(Resource.String.fare_enquiry_actionbar_title);
                   
                    titles = new string[] { actionBarTitle,  GetString(Resource.String.justhistory) };




                }
               

                // Fragments and titles are matched by index, so both arrays need the same length.
                setViewPager(fragments,titles);

            }


                // Runs on every view creation, including when the cached view is reused, so
                // returning to this screen restores its toolbar title and back arrow.
                var toolbar = MainActivity.Current.FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);

                if (toolbar != null)
                {

                    MainActivity.Current.SetSupportActionBar(toolbar);
                    
                    toolbar.SetBackgroundColor(Android.Graphics.Color.ParseColor("#125073"));
                    MainActivity.Current.SupportActionBar.Title = MainActivity.Current.GetString(Resource.String.fare_enquiry_actionbar_title);

                MainActivity.Current.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                }
            

            return fragmentView;
        }


        private void setViewPager(Android.Support.V4.App.Fragment[] fragments, string[] titles)
        {

            try
            {
                // ChildFragmentManager ties the tab fragments to this fragment's lifecycle. Errors
                // during setup are logged, and the pager keeps whatever state it reached.
                viewPager.Adapter = new FragmentAdapter(
                  ChildFragmentManager, fragments, titles
                );

                tablayout.SetupWithViewPager(viewPager);
                viewPager.AddOnPageChangeListener(this);
            }
            catch(System.Exception e)
            {

                Console.WriteLine(e.ToString());
            }
           


        }




       
        /// <summary>
        /// Serves the ready-made fragment instances in array order instead of creating new ones per
        /// page.
        /// </summary>
        internal class FragmentAdapter : FragmentPagerAdapter
        {
            private Android.Support.V4.App.Fragment[] fragments;
            private string[] titles;

            public FragmentAdapter(Android.Support.V4.App.FragmentManager fragmentManager, Android.Support.V4.App.Fragment[] fragments, string[] titles) : base(fragmentManager)
            {

                this.fragments = fragments;
                this.titles = titles;

            }
            public override int Count => fragments.Length;

          

            public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
            {
                // Falls back to the base title when no titles were given; otherwise
                // titles[position] must exist.
                if (titles != null)
                    return new Java.Lang.String(titles[position]);
                else
                    return base.GetPageTitleFormatted(position);

            }

            public override Android.Support.V4.App.Fragment GetItem(int position)
            {
                return fragments[position];

            }

        }




     

        public void OnPageScrollStateChanged(int state)
        {
           
        }

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {

        }

        public void OnPageSelected(int position)
        {
            try
            {
                // View is null before the view is created or after it is destroyed, and the check
                // avoids reading its WindowToken then. context is the one stored in OnAttach.
                if (View != null)
                {
                    // Hides the keyboard so that input opened on one tab does not stay over the
                    // other.
                    InputMethodManager imm = (InputMethodManager)context.GetSystemService(Context.InputMethodService);
                    imm.HideSoftInputFromWindow(View.WindowToken, 0);
                }
            }
            catch (System.Exception ce)
            {
                Console.WriteLine(ce.ToString());
            }
        }


    
    }







}
