/*
 * Hosts a two-tab ViewPager for the cab type passed in the "cabsType" argument. OnCreateView reads
 * that argument and titles the activity's shared main toolbar with the cabs label plus the type.
 * It then picks the pages: OlaUberFragment for the combined type or CabsFragmentStation otherwise,
 * with CabsFragmentLocation as the second page either way. Both pages receive the same argument
 * bundle, which is how they learn the cab type. setViewPager then attaches a FragmentAdapter on
 * the child fragment manager and links the TabLayout to the pager.
 */
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Java.Lang;
using RailApp.Helpers;
using RailApp.Services;
using System;
using V4App = Android.Support.V4.App;

using Android.Content;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace RailApp.Droid.Fragments.Cabs
{
    public class CabsTabFragment : Android.Support.V4.App.Fragment, ViewPager.IOnPageChangeListener
    {
        AppCompatActivity appCompatActivity;
        Context context;
        Android.Support.V4.App.Fragment[] fragments;
        View fragmentView;
        TabLayout tablayout;
        Toolbar toolbar;
        ViewPager viewPager;
        string[] titles;
        string cabType;
        Bundle bundleData1;

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            // The cast requires the host activity to be an AppCompatActivity; any other host
            // throws here during attach.
            appCompatActivity = (AppCompatActivity)context;
            this.context = context;
        }

        /// <summary>
        /// Arguments are set only when a bundle is given, and OnCreateView reads the cab type from
        /// them.
        /// </summary>
        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle)
        {
            Android.Support.V4.App.Fragment fragment = new CabsTabFragment();
            if(bundle != null)
                fragment.Arguments = bundle;            
            return fragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
                        
        }

        public override View OnCreateView(LayoutInflater inflater, Android.Views.ViewGroup container, Bundle savedInstanceState)
        {
            // The inflated view and its pager and tabs are cached in fields, so a later
            // OnCreateView on the same instance reuses them instead of inflating again.
            if (fragmentView == null)
            {
                fragmentView = inflater.Inflate(Resource.Layout.cabs_tabs_frag, null);
                viewPager = (ViewPager)fragmentView.FindViewById(Resource.Id.cabTabs);
                tablayout = fragmentView.FindViewById<TabLayout>(Resource.Id.tabs);
            }

            Bundle args = Arguments;
            bundleData1 = Arguments;
            if (args != null)
            {
                cabType = (args.GetString("cabsType"));
            }

            // Uses the activity's main toolbar rather than one in this layout. This local variable
            // shadows the toolbar field, which is left unassigned.
            Toolbar toolbar = ((Android.Support.V7.App.AppCompatActivity)MainActivity.Current).FindViewById<Toolbar>(Resource.Id.mainToolbar);
            if (toolbar != null)
            {
                MainActivity.Current.SetSupportActionBar(toolbar);
                toolbar.SetBackgroundColor(Android.Graphics.Color.ParseColor("#125073"));
                // The title is the cabstxt string, a single space, and then the cab type taken
                // from the bundle.
                MainActivity.Current.SupportActionBar.Title = MainActivity.Current.GetString(Resource.String.cabstxt)+ " " + cabType;

                MainActivity.Current.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            }

            // Exact, case-sensitive comparison with the string CabMainListAdapter sends for its
            // third row. Any other value takes the station branch.
            if (cabType.Equals("Ola & Uber"))
            {
                fragments = new Android.Support.V4.App.Fragment[]
                { OlaUberFragment.newInstance(args), CabsFragmentLocation.newInstance(args) };
            }
            else
            {
                fragments = new Android.Support.V4.App.Fragment[]
                { CabsFragmentStation.newInstance(args), CabsFragmentLocation.newInstance(args) };
            }

            
            // The titles are the same in both branches, so the first tab is labelled with the
            // station string even when it shows OlaUberFragment.
            titles = new string[] { GetString(Resource.String.station),GetString(Resource.String.location) };
            setViewPager(fragments, titles);

            return fragmentView;
        }
		
		void ViewPager.IOnPageChangeListener.OnPageScrollStateChanged(int state)
        {
            
        }

        void ViewPager.IOnPageChangeListener.OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
            
        }

        void ViewPager.IOnPageChangeListener.OnPageSelected(int position)
        {
        }

        private void setViewPager(Android.Support.V4.App.Fragment[] fragments, string[] titles)
        {
            try
            {
                // ChildFragmentManager is used because the pages are nested inside this fragment.
                // The titles array must be at least as long as the fragments array, or
                // GetPageTitleFormatted indexes past its end.
                viewPager.Adapter = new FragmentAdapter(ChildFragmentManager, fragments, titles);
                tablayout.SetupWithViewPager(viewPager);

                // Registers this fragment as the page change listener, although its three
                // callbacks do nothing.
                viewPager.AddOnPageChangeListener(this);
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Serves fragments built in advance by index. Count comes from the fragments array, so the
        /// adapter never creates pages of its own.
        /// </summary>
        internal class FragmentAdapter : FragmentPagerAdapter
        {
            private Android.Support.V4.App.Fragment[] fragments;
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

            public override ICharSequence
                    GetPageTitleFormatted(int position)
            {
                // With no titles array, it falls back to the base implementation for the tab
                // label.
                if (titles != null)
                {
                    return new Java.Lang.String(titles[position]);
                }
                else
                {
                    return base.GetPageTitleFormatted(position);
                }
            }

            public override V4App.Fragment GetItem(int position)
            {
                return fragments[position];
            }
        }
    }
}
