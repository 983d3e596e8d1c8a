/*
 * Shows a train's live status as two tabs, a status list and a map, under a toolbar titled with
 * the train's name. OnCreateView inflates the pager layout. OnViewCreated reads "trainFullName"
 * from the arguments, styles the shared activity toolbar, and fills a LiveStatusPagerAdapter built
 * on ChildFragmentManager with LiveStatusRunning and LiveStatusRunningMap. It then binds the
 * ViewPager to the TabLayout and registers this fragment as the page-change listener, so
 * OnPageSelected hides the soft keyboard whenever the user switches tabs.
 */
using System;

using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using RailApp.Helpers;

namespace RailApp.Droid.Fragments.LiveStatus
{
    public class LiveRunnningStatusMain : Android.Support.V4.App.Fragment, ViewPager.IOnPageChangeListener
    {
        /// <summary>
        /// Stays null when no arguments were given, which leaves the toolbar title empty.
        /// </summary>
        string TrainFullName;

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
        }

        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle)
        {
            LiveRunnningStatusMain fragment = new LiveRunnningStatusMain();
            if (bundle != null)
            {
                fragment.Arguments = bundle;
            }
            return fragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            try
            {
                // The activity title is set to the generic heading, while the toolbar below shows
                // the train name instead.
                MainActivity.Current.Title = MainActivity.Current.Resources.GetString(Resource.String.live_status_head);

                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.loadingspinner).Visibility = Android.Views.ViewStates.Gone;
                var toolbar = MainActivity.Current.FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.my_toolbarHome);
                Bundle bundle = Arguments;
                if (bundle != null)
                {
                    TrainFullName = bundle.GetString("trainFullName");
                }

                if (toolbar != null)
                {
                    toolbar.SetBackgroundColor(Color.ParseColor("#125073"));
                    MainActivity.Current.SetSupportActionBar(toolbar);
                    MainActivity.Current.SupportActionBar.Title = TrainFullName;
                    MainActivity.Current.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                }

                var fl = MainActivity.Current.FindViewById<FrameLayout>(Resource.Id.flProgressBar);
                ViewPager viewPager = view.FindViewById<ViewPager>(Resource.Id.viewpager);
                // ChildFragmentManager is used because the pages are nested inside this fragment
                // and must follow its lifecycle.
                var adapter = new LiveStatusPagerAdapter(ChildFragmentManager);
                // The order of the addFragment calls sets the tab order: status at position 0, map
                // at position 1.
                adapter.addFragment(LiveStatusRunning.newInstance(null, this), MainActivity.Current.Resources.GetString(Resource.String.train_status));
                adapter.addFragment(LiveStatusRunningMap.newInstance(null), MainActivity.Current.Resources.GetString(Resource.String.train_on_map));

                viewPager.Adapter = adapter;
                viewPager.AddOnPageChangeListener(this);

                TabLayout tabLayout = view.FindViewById<TabLayout>(Resource.Id.tab_layout);
                // Tab titles come from the adapter's GetPageTitleFormatted, which lower-cases
                // them.
                tabLayout.SetupWithViewPager(viewPager);

                tabLayout.TabSelected += (s, args) =>
                {
                var tabIndex = (s as TabLayout).SelectedTabPosition;
                };

                if (fl != null)
                {
                    var count = fl.ChildCount;
                }
            }
            catch(Exception aw)
            {
                System.Console.WriteLine(aw.ToString());
            }


        }

        void OnTabSelected(object sender, Android.App.ActionBar.TabEventArgs e)
        {

        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.fragment_live_pagertitlestrip, container, false);
        }

        void ViewPager.IOnPageChangeListener.OnPageScrollStateChanged(int state)
        {
        }

        void ViewPager.IOnPageChangeListener.OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
        }

        void ViewPager.IOnPageChangeListener.OnPageSelected(int position)
        {
            try
            {
                // Uses the fragment root's window token, so the keyboard is closed no matter which
                // page opened it; the View check covers calls that arrive after the view has been
                // destroyed.
                if (View != null)
                    ((InputMethodManager)MainActivity.Current.GetSystemService(Context.InputMethodService)).HideSoftInputFromWindow(View.WindowToken, HideSoftInputFlags.None);
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.ToString());
            }
        }
    }
}
