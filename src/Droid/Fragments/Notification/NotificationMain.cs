/*
 * Hosts the notification screen as two tabs in a ViewPager. The first tab, NewNotifFragment, gets
 * this fragment's own arguments, so a passed "notifURL" reaches its web view. The second tab,
 * TwitterFragment, gets none. The pager is built once and kept in rootView, but the activity's
 * shared toolbar is restyled and retitled on every OnCreateView. The options menu hides the
 * feedback item, and its home item returns to the first screen.
 */
using Android.App;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using System;
using SFragment = Android.Support.V4.App.Fragment;

namespace RailApp.Droid.Fragments.Notification
{
    public class NotificationMain : Android.Support.V4.App.Fragment, ViewPager.IOnPageChangeListener
    {
        Toolbar toolbar;
        ViewPager viewPager;
        TabLayout tablayout;

        View rootView;


        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle)
        {
            NotificationMain fragment = new NotificationMain();
            if (bundle != null)
            {
                fragment.Arguments = bundle;
            }

            return fragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            HasOptionsMenu = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The pager and its tab fragments are made only on the first call. Later calls reuse
            // the cached view.
            if(rootView == null)
            {
                rootView = inflater.Inflate(Resource.Layout.Notification, container, false);
                viewPager = rootView.FindViewById<ViewPager>(Resource.Id.noti_viewpage);
                tablayout = rootView.FindViewById<TabLayout>(Resource.Id.noti_tabs);

                // The title order must match the fragment order below, because NotificationAdapter
                // pairs them by index.
                string[] titles = new string[] {GetString(Resource.String.socialInstaTitle),GetString(Resource.String.socialTwitterTitle) };

                var fileds = new Android.Support.V4.App.Fragment[] {
                    NewNotifFragment.newInstance(Arguments),
                    TwitterFragment.newInstance(null)
                };

                SetViewPager(fileds, titles);
            }

            // Runs on every call, because the toolbar belongs to the activity and other screens
            // may have changed it.
            toolbar = ((MainActivity)MainActivity.Current).FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);

            if (toolbar != null)
            {
                toolbar.SetBackgroundColor(Android.Graphics.Color.ParseColor("#125073"));
                MainActivity.Current.SetSupportActionBar(toolbar);
                MainActivity.Current.SupportActionBar.SetTitle(Resource.String.snotification);
            }


            return rootView;
        }

        /// <summary>
        /// SetupWithViewPager takes the tab labels from the adapter's page titles. Any exception is
        /// only written to the console, which leaves the pager without an adapter.
        /// </summary>
        private void SetViewPager(SFragment[] fragments, string[] fragmentName)
        {
            try
            {
                // ChildFragmentManager makes the tab fragments children of this fragment, not of
                // the activity.
                viewPager.Adapter = new NotificationAdapter(ChildFragmentManager, fragments, fragmentName);
                tablayout.SetupWithViewPager(viewPager);
                viewPager.AddOnPageChangeListener(this);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex);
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
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater menuInflater)
        {
            // Clears every item first, so only this menu's items are shown while the screen is up.
            menu.Clear();
            menuInflater.Inflate(Resource.Menu.feedback_info_menu, menu);
            menu.FindItem(Resource.Id.feedinfo).SetVisible(false);
            base.OnCreateOptionsMenu(menu, menuInflater);
        }

        /// <summary>
        /// The home item is handled here. Every other item goes to the base class.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.home_menu)
            {
                MainActivity.Current.RunOnUiThread(() =>
                {
                    MainActivity.goBackToFirst(MainActivity.Current);
                });

                return true;
            }

            return base.OnOptionsItemSelected(item);
        }
    }
}
