/*
 * Hosts the booking status screen: a ViewPager with two tabs, a new lookup (PNRMain) and the list
 * of past lookups (PNRHistory), with a TabLayout bound to it. When the view is created, it styles
 * the shared toolbar, builds PnrPagerAdapter on the child fragment manager and fills it through
 * setUpViewPager, where the incoming Arguments decide whether the history tab opens first. It then
 * registers itself with PNRMain, so a finished search calls OnSearchComplete, which switches to
 * the history tab. viewPager and adapter are static, so the most recently created host replaces
 * them for every instance.
 */
using Android.App;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Android.App.Job;
using Android.Support.V7.App;
using Android.Content;
using System;
using Android.Support.V7.Widget;
using Android.Graphics;
using System.Collections.Generic;
using RailApp.Helpers;
using Android.Graphics.Drawables;
using RailApp.Services;
using Android.Content.PM;
using Android.Provider;
using Android.Gms.Maps;
using Android.Support.V4.Content;
using Android.Support.V4.Graphics.Drawable;
using Android.Gms.Common.Apis;
using Android.Net;
using Android.Runtime;
using Android.Gms.Location;
using Android.Locations;
using System.Drawing;
using Square.Picasso;
using Newtonsoft.Json;
using RailApp.Droid.Fragments.Utility;
using Android.Support.V4.View;
using Android.Gms.Maps.Model;
using Android.Support.Design.Widget;
using Android.Gms.Ads;
using System.Text;
using static RailApp.Droid.Fragments.PNR.PNRMain;

namespace RailApp.Droid.Fragments.PNR
{
    public class PNR : Android.Support.V4.App.Fragment, Android.Support.V4.View.ViewPager.IOnPageChangeListener, PNRMain.IPNRListener
    {

        /// <summary>
        /// Static, so OnSearchComplete always reaches the pager of the most recently created view;
        /// OnViewCreated reassigns it each time.
        /// </summary>
        public static ViewPager viewPager;
        static PnrPagerAdapter adapter;

        private Android.Support.V7.App.AppCompatActivity appCompatActivity;
        private Context context;
        private View rootView;
        private GoogleApiClient mClient;

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            appCompatActivity = (Android.Support.V7.App.AppCompatActivity)context;
            this.context = context;
        }


        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle)
        {

            var f = new PNR();
            if (bundle != null)
            {
                f.Arguments = bundle;
            }
            return f;
        }

        public override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            HasOptionsMenu = true;
        }

        public override void OnStart()
        {
            base.OnStart();
            
        }

        public override void OnResume()
        {
            base.OnResume();
        }

        public override void OnViewCreated(View view, Bundle bundle)
        {
            // Any exception during setup is logged through NativeHelper instead of crashing, and
            // the steps after the failing one are skipped.
            try
            {
                MainActivity.Current.Title = MainActivity.Current.GetString(Resource.String.cat_PNR);
                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progress_bar).Visibility = ViewStates.Gone;
                var toolbar = MainActivity.Current.FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);

                if (toolbar != null)
                {
                    // Recolors the activity-wide toolbar and reinstalls it as the support action
                    // bar, so the title and the up arrow show on this screen.
                    toolbar.SetBackgroundColor(Android.Graphics.Color.ParseColor("#125073"));
                    MainActivity.Current.SetSupportActionBar(toolbar);
                    MainActivity.Current.SupportActionBar.Title = MainActivity.Current.Title;
                    MainActivity.Current.SupportActionBar.SetDisplayHomeAsUpEnabled(true);

                }

                var flFrame = MainActivity.Current.FindViewById<FrameLayout>(Resource.Id.flFrame);
                viewPager = view.FindViewById<ViewPager>(Resource.Id.viewPager);


                // A new adapter on ChildFragmentManager makes both tab fragments children of this
                // fragment. It must exist before setUpViewPager adds to it.
                adapter = new PnrPagerAdapter(ChildFragmentManager);
                setUpViewPager(Arguments);

                // This registration is how a completed lookup in PNRMain reaches OnSearchComplete.
                PNRMain.SetOnSearchComplete(this);
                viewPager.AddOnPageChangeListener(this);
                TabLayout tabLayout = view.FindViewById<TabLayout>(Resource.Id.tab_layout);
                tabLayout.SetupWithViewPager(viewPager);

                if (flFrame != null)
                {
                    var modelView = flFrame.ChildCount;
                }

                
            }
            catch (Exception ex)
            {
                NativeHelper.LogException("PNR OnViewCreated", ex);
            }
        }

        private void OnTabSelected(object sender, Android.App.ActionBar.TabEventArgs e)
        {

        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
                                Bundle savedInstanceState)
        {

            // The inflated view is cached across view re-creation. A View can have only one
            // parent, so the cached view is first removed from its previous container; otherwise
            // Android throws when the view is added again.
            if (rootView == null)
            {
                rootView = inflater.Inflate(RailApp.Droid.Resource.Layout.layout_pnr_main, container, false);
            }
            else
            {
                var parent = (ViewGroup)rootView.Parent;
                if (parent != null)
                    parent.RemoveView(rootView);

            }

            return rootView;
        }

        public void OnPageScrollStateChanged(int state)
        {
            // Logs each scroll state change and each scroll frame to the console; the pager needs
            // nothing else from these callbacks.
            Console.WriteLine("OnPageScrollStateChanged  " + state);
        }

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
            Console.WriteLine("OnPageScrolled  " + position);
        }

        public void OnPageSelected(int position)
        {
            
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater menuInflater)
        {
            // Clearing the menu means this host adds no items of its own; PNRHistory inflates its
            // own menu.
            menu.Clear();
            base.OnCreateOptionsMenu(menu, menuInflater);
        }

        /// <summary>
        /// Tab order is fixed: index 0 is the lookup and index 1 is the history. Without arguments,
        /// both tabs are created empty and the pager opens on the lookup tab. With a bundle, only
        /// PNRHistory receives it, and the pager scrolls to index 1 so the history is shown first.
        /// PNRHistory reads the bundle's fromNotif key to load its list and pick the row to scroll
        /// to.
        /// </summary>
        public void setUpViewPager(Bundle bundle)
        {
            if (viewPager != null && bundle == null)
            {

                adapter.addFragment(PNRMain.newInstance(null), MainActivity.Current.GetString(Resource.String.cat_PNR));
                adapter.addFragment(PNRHistory.newInstance(null), MainActivity.Current.GetString(Resource.String.tab_history));
                viewPager.Adapter = adapter;
            } else
            {
                adapter.addFragment(PNRMain.newInstance(null), MainActivity.Current.GetString(Resource.String.cat_PNR));
                adapter.addFragment(PNRHistory.newInstance(bundle), MainActivity.Current.GetString(Resource.String.tab_history));
                viewPager.Adapter = adapter;
                viewPager.SetCurrentItem(1, true);

            }
        }

        /// <summary>
        /// Called through PNRMain.IPNRListener with a booking number. newInstance with pnr_Number
        /// starts PNRHistory's position lookup, which stores the index of the matching row in the
        /// shared static position that the history list scrolls to. The returned fragment itself is
        /// not placed in the pager. Moving to index 1 then shows the history tab.
        /// </summary>
        public void OnSearchComplete(string pnrNumber)
        {
            Bundle bundle = new Bundle();
            bundle.PutString("pnr_Number", pnrNumber);
            PNRHistory _HistoryFragment = (PNRHistory)PNRHistory.newInstance(bundle);
            viewPager.SetCurrentItem(1, true);
        }
    }


    /// <summary>
    /// Keeps fragments and their tab titles in two lists that addFragment appends to together, so
    /// the title at index i belongs to the fragment at index i. Count follows the fragment list.
    /// </summary>
    class PnrPagerAdapter : FragmentPagerAdapter
    {

        private Android.Support.V4.App.FragmentManager fragmentManager;

        private List<Android.Support.V4.App.Fragment> mFragmentList = new List<Android.Support.V4.App.Fragment>();
        private List<string> mFragmentTitleList = new List<string>();

        public PnrPagerAdapter(Android.Support.V4.App.FragmentManager fragmentManager) : base(fragmentManager)
        {
            this.fragmentManager = fragmentManager;
        }

        public override int Count
        {
            get
            {
                return mFragmentList.Count;
            }
        }

        public override Android.Support.V4.App.Fragment GetItem(int postion)
        {
            return mFragmentList[postion];
        }

        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            // Titles are lower-cased for the tabs; for example, a title "History" shows as
            // "history".
            return new Java.Lang.String(mFragmentTitleList[position].ToLower());
        }

        internal void addFragment(Android.Support.V4.App.Fragment fragment, string title)
        {
            mFragmentList.Add(fragment);
            mFragmentTitleList.Add(title);
        }

        internal void cleanList()
        {
            mFragmentList.Clear();
        }

    }
}
