/*
 * Builds the app's home screen: a pager of seven section fragments behind a custom-icon tab strip,
 * a side drawer of shortcuts, a notification badge, and an update prompt driven by stored version
 * values. OnCreateView inflates and wires the layout once, caches it, and on every call re-applies
 * the toolbar and drawer toggle. The broadcast receivers are registered on the first call, and
 * OnDestroy unregisters them.
 * Counts and version data live in the shared Application.Current.Properties store, which the
 * drawer handlers reset and the static badge methods read. Static fields let the nested receivers,
 * which hold no fragment reference, refresh the badges when a local broadcast arrives.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.Content;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;

using RailApp.Droid.Fragments.Cabs;
using RailApp.Droid.Fragments.Games;
using RailApp.Droid.Fragments.Home;
using RailApp.Droid.Fragments.Metro;
using RailApp.Droid.Fragments.Movies;
using RailApp.Droid.Fragments.NearBy;
using RailApp.Droid.Fragments.Sports;
using RailApp.Helpers;
using RailApp.Services;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;
using Square.Picasso;
using RailApp.Droid.Fragments.Notification;
using Android.Gms.Common;
using Android.Support.V4.Content.Res;
using Android.Support.V7.Preferences;
using Java.Util;
using RailApp.Droid.Fragments.Utility;
using Android.Gms.Common.Apis;

namespace RailApp.Droid.Fragments
{
    /// <summary>
    /// Listens for its own drawer clicks through IOnClickListener and for tab changes through
    /// IOnTabSelectedListener, so it registers itself as the listener instead of using separate
    /// handler objects.
    /// </summary>
    public class HomeFragment : Android.Support.V4.App.Fragment, View.IOnClickListener, TabLayout.IOnTabSelectedListener
    {
        /// <summary>
        /// Root view cached across OnCreateView calls; once set, the inflate-and-wire block is
        /// skipped and the same tree is returned.
        /// </summary>
        View view;
        public Context context;
        RecyclerView recyclerView;
        HomePagerAdapter adapter;
        /// <summary>
        /// Static so the nested NotifBroadcastReceiver can reach the host activity; it holds
        /// whichever activity attached a HomeFragment last.
        /// </summary>
        static AppCompatActivity appCompatActivity;
        Android.Support.V7.App.ActionBar actionBar;
        private IMenu mainMenu;
        private AppCompatRatingBar ratingUs;
        TabLayout tabLayout;
        ViewPager viewPager;
        List<View> viewList;
        /// <summary>
        /// Static views and counters let the static badge methods and nested receivers update the
        /// screen without an instance.
        /// </summary>
        public static LinearLayout feedbackLayout;
        public static EditText feedbackEditText;
        private static int ratingValue = 0;

        // for broadcast receivers
        private NotifBroadcastReceiver notifMessageReceiver;
        /// <summary>
        /// Registered in OnCreateView and unregistered in OnDestroy, against the same
        /// LocalBroadcastManager instance.
        /// </summary>
        private FeedBroadcastReceiver feedMessageReceiver;
        public FeedBackData feedBackData;
        private ProgressBar feedProgress;
        private GoogleApiClient mClient;
        /// <summary>
        /// Static badge views read by SetFeedBackCount and AddBadgesNew; those methods only touch
        /// the views, so the views must be found before the methods run.
        /// </summary>
        public static TextView feedbackNotificationCount;
        public static TextView notificationCountTextiew;

        // for fragment on menu click
        private DrawerLayout drawerLayout;
        private ActionBarDrawerToggle mDrawerToggle;
        private LinearLayout GoToSpeed;
        private LinearLayout GoToNetSpeed;
        private LinearLayout GoToShareApp;
        private LinearLayout NotificationSection;
        private LinearLayout FeedBackSection;
        private LinearLayout ReportBug;
        private TextView versionCodeText;
        private TextView updateText;
        private TextView updateButton;
        /// <summary>
        /// When false, OnDestroyView turns the up arrow back on for the screen that replaces home.
        /// </summary>
        bool IsLanguageChange;

        //Message to show whether user wants to update the app or not
        private  LinearLayout updateView;
        private  LinearLayout closeableView;
        private  TextView wnewText;

        //Variables to handle clicks on the text
        private  TextView textNow;
        private  TextView textLater;

        /// <summary>
        /// Keeps the context for later resource and color lookups; the cast throws
        /// InvalidCastException if the host is not an AppCompatActivity.
        /// </summary>
        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            this.context = context;
            appCompatActivity = (Android.Support.V7.App.AppCompatActivity)context;
        }

        /// <summary>
        /// Arguments are set only for a non-null bundle, so newInstance(null) leaves Arguments
        /// null.
        /// </summary>
        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle)
        {
            HomeFragment fragment = new HomeFragment();
            if (bundle != null)
            {
                fragment.Arguments = bundle;
            }
            return fragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Makes the host call OnCreateOptionsMenu and OnOptionsItemSelected on this fragment.
            HasOptionsMenu = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Everything inside runs only on the first OnCreateView; later calls reuse the cached
            // tree, so listeners and the pager adapter are never attached twice.
            if (view == null)
            {
                view = inflater.Inflate(Resource.Layout.Home, container, false);

                // Shows the activity's progress overlay container but hides its spinner and
                // refresh text; the background task below shows the spinner only when a refresh is
                // actually under way.
                var mainActivity = (Activity)MainActivity.Current;
                var progressLayout = mainActivity.FindViewById<FrameLayout>(Resource.Id.progressLayout);
                progressLayout.Visibility = ViewStates.Visible;
                var progressBarRefresh = mainActivity.FindViewById<ProgressBar>(Resource.Id.progressBarRefresh);
                progressBarRefresh.Visibility = ViewStates.Gone;
                var refreshText = mainActivity.FindViewById<TextView>(Resource.Id.refreshcontent);
                refreshText.Visibility = ViewStates.Gone;

                textNow = view.FindViewById<TextView>(Resource.Id.nowButtonId);
                textLater = view.FindViewById<TextView>(Resource.Id.laterButtonId);

                updateText = view.FindViewById<TextView>(Resource.Id.updateText);
                updateButton = view.FindViewById<TextView>(Resource.Id.updateNowButtonId);

                closeableView = view.FindViewById<LinearLayout>(Resource.Id.closeableLl);
                updateView = view.FindViewById<LinearLayout>(Resource.Id.updateButtons);
                wnewText = view.FindViewById<TextView>(Resource.Id.whatsnewText);

                versionCodeText = view.FindViewById<TextView>(Resource.Id.versionCode);
                // Reads the installed version name from the PackageManager so the drawer footer
                // always matches the running build.
                versionCodeText.Text = "Hotfoot" + " (Ver: " + Context.ApplicationContext.PackageManager.GetPackageInfo(Context.ApplicationContext.PackageName, 0).VersionName + ")";
                GoToNetSpeed = view.FindViewById<LinearLayout>(Resource.Id.NetSpeedSection);
                GoToNetSpeed.SetOnClickListener(this);
                GoToShareApp = view.FindViewById<LinearLayout>(Resource.Id.ShareOptionSection);
                GoToShareApp.SetOnClickListener(this);
                GoToSpeed = view.FindViewById<LinearLayout>(Resource.Id.SpeedMeterSection);
                GoToSpeed.SetOnClickListener(this);
                NotificationSection = view.FindViewById<LinearLayout>(Resource.Id.NotifSection);
                NotificationSection.SetOnClickListener(this);
                FeedBackSection = view.FindViewById<LinearLayout>(Resource.Id.FeedBackSection);
                FeedBackSection.SetOnClickListener(this);
                ReportBug = view.FindViewById<LinearLayout>(Resource.Id.ReportBugSection);
                ReportBug.SetOnClickListener(this);
                feedbackNotificationCount = (TextView)view.FindViewById(Resource.Id.feedback_count);
                SetFeedBackCount();

                // Must be assigned before AddBadgesNew, which writes to this static view without a
                // null check.
                notificationCountTextiew = (TextView)view.FindViewById(Resource.Id.notification_count);
                AddBadgesNew();

                viewPager = view.FindViewById<Android.Support.V4.View.ViewPager>(Resource.Id.viewPager);
                // ChildFragmentManager scopes the tab fragments to this fragment, so they go away
                // with it instead of living in the activity's manager.
                adapter = new HomePagerAdapter(ChildFragmentManager);
                // TAB 1
                adapter.addFragment(RailApp.Droid.Fragments.Home.HomeFragment.newInstance(null), Resources.GetString(Resource.String.title_home));
                // TAB 2
                adapter.addFragment(MetroMainFragment.newInstance(null), Resources.GetString(Resource.String.title_Airport));
                // TAB 3
                adapter.addFragment(NearByFragment.newInstance(null), Resources.GetString(Resource.String.title_nearby));
                // TAB 4
                adapter.addFragment(CabsMainFragment.newInstance(null), Resources.GetString(Resource.String.title_cabs));
                // TAB 5
                adapter.addFragment(GameFragment.newInstance(null), Resources.GetString(Resource.String.title_games));
                // TAB 6
                adapter.addFragment(MovieFragment.newInstance(null), Resources.GetString(Resource.String.title_Movies));
                // TAB 7 
                adapter.addFragment(SportsFragment.newInstance(null), Resources.GetString(Resource.String.title_Sports));

                // The order of addFragment calls fixes the tab indexes 0 to 6 that SetTabLayout
                // and OnTabSelected rely on.
                viewPager.Adapter = adapter;
                // tabLayout
                tabLayout = view.FindViewById<TabLayout>(Resource.Id.tabLayout);
                // 0 is TabLayout's scrollable mode, which lets all seven tabs keep their natural
                // width and scroll sideways instead of being squeezed.
                tabLayout.TabMode = 0;
                // Creates one tab per adapter page, titled from the adapter; SetTabLayout later
                // replaces those with custom views.
                tabLayout.SetupWithViewPager(viewPager);
                tabLayout.AddOnTabSelectedListener(this);

                viewPager.PageSelected += (o, e) =>
                {
                };

                // Must follow SetupWithViewPager, since GetTabAt returns the tabs that call
                // created.
                SetTabLayout();

                // Runs the data calls off the UI thread; every view change is marshalled back
                // through RunOnUiThread, since Android views may only be touched on the main
                // thread.
                Task.Run(() =>
                {
                    // The result of mode -1 is passed back as the data for mode 0; a result of "1"
                    // shows the refresh spinner until the mode 0 call returns, and the spinner is
                    // hidden afterwards in every case.
                    var json = RailApp.Helpers.Process.Data(-1);
                    if (json == "1")
                    {
                        MainActivity.Current.RunOnUiThread(() => { progressBarRefresh.Visibility = ViewStates.Visible; });
                        
                    }
                  RailApp.Helpers.Process.Data(0, json);
                    MainActivity.Current.RunOnUiThread(() => {  progressBarRefresh.Visibility = ViewStates.Gone; });
                });

                updateText.Click += (object sender, System.EventArgs e) =>
                {
                    rateApp();
                };
                // Later records the choice in the shared Constants flag, so setUpUpdateView keeps
                // showing only the compact button instead of the what's-new card after the view is
                // rebuilt.
                textLater.Click += (object sender, System.EventArgs e) =>
                {
                    Constants.isLaterPressed = true;
                    updateButton.Visibility = ViewStates.Visible;
                    closeableView.Visibility = ViewStates.Gone;
                };

                // Now, the update text and the compact button all open the store page through
                // rateApp.
                textNow.Click += (object sender, System.EventArgs e) =>
                {
                    rateApp();
                };
                updateButton.Click += (object sender, System.EventArgs e) =>
                {
                    rateApp();
                };
            }
            // Done on every OnCreateView, not only the first, because returning to home must
            // restore the colored toolbar, title and hidden up arrow that child screens change.
            var toolbar = MainActivity.Current.FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            if (toolbar != null)
            {
                toolbar.SetBackgroundColor(new Color(ContextCompat.GetColor(context, Resource.Color.app_color)));
                MainActivity.Current.SetSupportActionBar(toolbar);
                MainActivity.Current.SupportActionBar.Title = "Hotfoot";
                MainActivity.Current.SupportActionBar.SetDisplayHomeAsUpEnabled(false);
            }
            drawerLayout = view.FindViewById<DrawerLayout>(Resource.Id.drawerLayout);
            // The toggle ties the drawer to the toolbar's navigation button; both string ids serve
            // as the open and close accessibility descriptions.
            mDrawerToggle = new ActionBarDrawerToggle((Activity)MainActivity.Current, drawerLayout, toolbar, Resource.String.nav_app_name, Resource.String.nav_app_name);
            drawerLayout.AddDrawerListener(mDrawerToggle);
            // Syncs the hamburger indicator with the drawer's current open or closed state.
            mDrawerToggle.SyncState();

            // Registered once per fragment instance, as OnDestroy unregisters only this pair.
            if (notifMessageReceiver == null)
            {
            notifMessageReceiver = new NotifBroadcastReceiver();
            // Local broadcasts stay inside the app; the action constants come from
            // MyFirebaseMessagingService, which sends these intents when a notification or
            // feedback message arrives.
            LocalBroadcastManager.GetInstance(MainActivity.Current).RegisterReceiver(notifMessageReceiver,
                new IntentFilter(MyFirebaseMessagingService.NOTIFICATION_ACTION));

            feedMessageReceiver = new FeedBroadcastReceiver();
            LocalBroadcastManager.GetInstance(MainActivity.Current).RegisterReceiver(feedMessageReceiver,
                new IntentFilter(MyFirebaseMessagingService.FEEDBACK_ACTION));
            }

            // Re-evaluated on every view creation so the update prompt reflects the latest stored
            // version values.
            setUpUpdateView();
            return view;
        }

        /// <summary>
        /// Compares versions by deleting the dots and parsing the rest as an integer, so store
        /// "2.1.0" becomes 210 and app "2.0.5" becomes 205, and 210 &gt; 205 shows the banner.
        /// Nothing changes when either key is missing or the versions are equal, and
        /// Convert.ToInt32 throws if a value has characters other than digits and dots.
        /// </summary>
        private void setUpUpdateView()
        {
            if (RailApp.Helpers.Application.Current.Properties.ContainsKey("storeapp_version") && RailApp.Helpers.Application.Current.Properties.ContainsKey("appVersionValue"))
            {
                var storeversioncode = Convert.ToInt32(RailApp.Helpers.Application.Current.Properties["storeapp_version"].ToString().Replace(".", string.Empty));
                var appversioncode = Convert.ToInt32(RailApp.Helpers.Application.Current.Properties["appVersionValue"].ToString().Replace(".", string.Empty));
                if (storeversioncode > appversioncode)
                {
                    updateView.Visibility = ViewStates.Visible;

                    // The what's-new card appears only if Later was not pressed and the stored
                    // text exists and is non-empty.
                    if (!Constants.isLaterPressed && RailApp.Helpers.Application.Current.Properties.ContainsKey("what_is_new") && !string.IsNullOrEmpty(RailApp.Helpers.Application.Current.Properties["what_is_new"].ToString()))
                    {
                        closeableView.Visibility = ViewStates.Visible;
                        // Drops the last character, turns each remaining "." into a line break and
                        // renders the HTML back to plain text. For example "Faster search.New
                        // tabs." becomes "Faster search" and "New tabs" on two lines.
                        wnewText.Text = Html.FromHtml(RailApp.Helpers.Application.Current.Properties["what_is_new"].ToString().Remove(RailApp.Helpers.Application.Current.Properties["what_is_new"].ToString().Length - 1).Replace(".", "<br>")).ToString();
                    }
                    else
                    {
                        closeableView.Visibility = ViewStates.Gone;
                    }
                    // Exactly one prompt is shown: the compact button when Later was pressed or
                    // the card is hidden, otherwise the card alone.
                    if (Constants.isLaterPressed)
                        updateButton.Visibility = ViewStates.Visible;
                    else
                    if (closeableView.Visibility == ViewStates.Gone)
                        updateButton.Visibility = ViewStates.Visible;
                    else
                        updateButton.Visibility = ViewStates.Gone;

                    NativeHelper.ShowUpdateText(updateText, updateView);
                }
            }
        }

        /// <summary>
        /// Opening notifications resets the stored unread count to 0 and hides the badge;
        /// SavePropertiesAsync is not awaited, so the save finishes in the background.
        /// </summary>
        public void OnNavigateToUserInterfaceNotification(View v)
        {
            drawerLayout.CloseDrawers();
            if (RailApp.Helpers.Application.Current.Properties.ContainsKey("notifCount"))
            {
                RailApp.Helpers.Application.Current.Properties["notifCount"] = 0;
                RailApp.Helpers.Application.Current.SavePropertiesAsync();
                notificationCountTextiew.Visibility = ViewStates.Gone;
            }
            // Pushes the notification screen and turns on the up arrow so the user can come back
            // to home.
            MainActivity.bringFragment(MainActivity.Current, NotificationMain.newInstance(null), true);
            MainActivity.Current.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
        }

        /// <summary>
        /// Resets the stored feedback count to 0 before opening the feedback chat thread.
        /// </summary>
        public void OnNavigateToUserInterfaceFeedBack(View v)
        {
            drawerLayout.CloseDrawers();
            if (RailApp.Helpers.Application.Current.Properties.ContainsKey("feedCount"))
            {
                RailApp.Helpers.Application.Current.Properties["feedCount"] = 0;
                RailApp.Helpers.Application.Current.SavePropertiesAsync();
                feedbackNotificationCount.Visibility = ViewStates.Gone;
            }
            MainActivity.bringFragment(MainActivity.Current, FeedbackChatThreadFragment.newInstance(null), true);
            MainActivity.Current.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
        }

        /// <summary>
        /// Builds a prefilled bug-report email body from stored device model, OS version and app
        /// version plus the current locale; a missing key leaves only its label. Both subject and
        /// body are percent-encoded with Uri.Encode so newlines and spaces survive in the mailto
        /// URI.
        /// </summary>
        public void OnNavigateToReportBug(View v)
        {
            drawerLayout.CloseDrawers();
            // Add device info.
            string body = "Device Type: ";
            if (RailApp.Helpers.Application.Current.Properties.ContainsKey("modelValue"))
            {
                body += RailApp.Helpers.Application.Current.Properties["modelValue"].ToString();
            }
            body += "\nOS Version : ";
            if (RailApp.Helpers.Application.Current.Properties.ContainsKey("osVersionValue"))
            {
                body += RailApp.Helpers.Application.Current.Properties["osVersionValue"].ToString();
            }
            body += "";
            body += "\nApp Version : ";
            if (RailApp.Helpers.Application.Current.Properties.ContainsKey("appVersionValue"))
            {
                body += RailApp.Helpers.Application.Current.Properties["appVersionValue"].ToString();
            }
            body += "\nLanguage: ";
            String ln = Locale.Default + "";
            body += ln;
            body += "\nPlease write your message below this line\n__________________________\n\n\n\n\n\n\n\n\n\n";

            var uri = Android.Net.Uri.Parse("mailto:feedback@mailbox.example?subject=" + Android.Net.Uri.Encode("Feedback on Hotfoot") + "&body=" + Android.Net.Uri.Encode(body));

            // ActionSendto with a mailto URI targets only mail apps; if none is installed,
            // ActivityNotFoundException is caught and the tap does nothing.
            try
            {
                Intent intent = new Intent(Intent.ActionSendto);
                intent.SetData(uri);
                StartActivity(intent);
            }
            catch (ActivityNotFoundException)
            {
            }
        }

        /// <summary>
        /// Any exception from building or starting the share intent is swallowed, so a failed share
        /// leaves the screen as it was.
        /// </summary>
        public void OnNavigateToShareOption(View v)
        {
            drawerLayout.CloseDrawers();
            try
            {
                SetShareAppLinksIntent();
            }
            catch (Exception)
            {
            }
        }

        public void OnNavigateToSpeedMeter(View v)
        {
            drawerLayout.CloseDrawers();
            // The speed page opens only once a location is known; otherwise the handler asks for
            // the location permission and the user has to tap again after granting it.
            if (RailApp.Helpers.NativeHelper.geoLocation != null)
            {
                ShowHTMLPage("https://www.zpeed.in/", GetString(Resource.String.title_Speedin));
            }
            else
            {
                RailApp.Helpers.NativeHelper.CheckPermission();
            }
            MainActivity.Current.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
        }

        /// <summary>
        /// Opens an external speed-test page inside the in-app HTML fragment with a localized
        /// title.
        /// </summary>
        public void OnNavigateToInterNetSpeed(View v)
        {
            drawerLayout.CloseDrawers();
            ShowHTMLPage("https://fast.com/en/", GetString(Resource.String.title_NetSpeed));
            MainActivity.Current.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // Leaving home normally means a child screen is pushed, and that screen needs the up
            // arrow.
            if (!IsLanguageChange)
            {
                MainActivity.Current.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            }
        }

        /// <summary>
        /// Static so FeedBroadcastReceiver can call it; it does nothing while the badge view is
        /// null, and hides the badge when the stored count is 0 or absent, otherwise shows the
        /// number, e.g. "3".
        /// </summary>
        public static void SetFeedBackCount()
        {
            if (feedbackNotificationCount != null)
            {
                if (RailApp.Helpers.Application.Current.Properties.ContainsKey("feedCount"))
                {
                    int count = Convert.ToInt32(RailApp.Helpers.Application.Current.Properties["feedCount"].ToString());
                    if (count == 0)
                    {
                        feedbackNotificationCount.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        feedbackNotificationCount.Text = count.ToString();
                        feedbackNotificationCount.Visibility = ViewStates.Visible;
                    }
                }
                else
                {
                    feedbackNotificationCount.Visibility = ViewStates.Gone;
                }
            }
        }

        public override void OnResume()
        {
            base.OnResume();
        }

        /// <summary>
        /// Gives each of the seven tabs an inflated CustomTabLayout TextView with its title and an
        /// icon above it, by tab index 0 to 6 in adapter order. The root of CustomTabLayout must be
        /// a TextView for the casts to work; any failure is logged and the remaining tabs keep
        /// their default look.
        /// </summary>
        private void SetTabLayout()
        {
            try
            {
                var tabOneView = LayoutInflater.From(MainActivity.Current).Inflate(Resource.Layout.CustomTabLayout, null);
                var tab_one_text = (TextView)tabOneView;
                tab_one_text.Text = Resources.GetString(Resource.String.title_home);
                tab_one_text.SetCompoundDrawablesWithIntrinsicBounds(0, Resource.Drawable.ic_tab_home, 0, 0);
                tabLayout.GetTabAt(0).SetCustomView(tab_one_text);

                var tabTwoView = LayoutInflater.From(MainActivity.Current).Inflate(Resource.Layout.CustomTabLayout, null);
                var tab_two_text = (TextView)tabTwoView;
                tab_two_text.Text = Resources.GetString(Resource.String.title_Airport);
                tab_two_text.SetCompoundDrawablesWithIntrinsicBounds(0, Resource.Drawable.ic_tab_metro, 0, 0);
                tabLayout.GetTabAt(1).SetCustomView(tab_two_text);

                var view3 = LayoutInflater.From(MainActivity.Current).Inflate(Resource.Layout.CustomTabLayout, null);
                var tab_three_text = (TextView)view3;
                tab_three_text.Text = Resources.GetString(Resource.String.title_nearby);
                tab_three_text.SetCompoundDrawablesWithIntrinsicBounds(0, Resource.Drawable.ic_tab_nearby, 0, 0);
                tabLayout.GetTabAt(2).SetCustomView(tab_three_text);

                var tabFourView = LayoutInflater.From(MainActivity.Current).Inflate(Resource.Layout.CustomTabLayout, null);
                var tab_four_text = (TextView)tabFourView;
                tab_four_text.Text = Resources.GetString(Resource.String.title_cabs);
                tab_four_text.SetCompoundDrawablesWithIntrinsicBounds(0, Resource.Drawable.ic_tab_cab, 0, 0);
                tabLayout.GetTabAt(3).SetCustomView(tab_four_text);

                var tabfivthView = LayoutInflater.From(MainActivity.Current).Inflate(Resource.Layout.CustomTabLayout, null);
                var tab_fivth_text = (TextView)tabfivthView;
                tab_fivth_text.Text = Resources.GetString(Resource.String.title_games);
                tab_fivth_text.SetCompoundDrawablesWithIntrinsicBounds(0, Resource.Drawable.ic_tab_game, 0, 0);
                tabLayout.GetTabAt(4).SetCustomView(tab_fivth_text);

                var tabSixView = LayoutInflater.From(MainActivity.Current).Inflate(Resource.Layout.CustomTabLayout, null);
                var tab_six_text = (TextView)tabSixView;
                tab_six_text.Text = Resources.GetString(Resource.String.title_Movies);
                tab_six_text.SetCompoundDrawablesWithIntrinsicBounds(0, Resource.Drawable.ic_tab_movie, 0, 0);
                tabLayout.GetTabAt(5).SetCustomView(tab_six_text);

                var tabSevenView = LayoutInflater.From(MainActivity.Current).Inflate(Resource.Layout.CustomTabLayout, null);
                var tab_seven_text = (TextView)tabSevenView;
                tab_seven_text.Text = Resources.GetString(Resource.String.title_Sports);
                tab_seven_text.SetCompoundDrawablesWithIntrinsicBounds(0, Resource.Drawable.ic_tab_sports, 0, 0);
                tabLayout.GetTabAt(6).SetCustomView(tab_seven_text);
            }
            catch (Exception ex)
            {
                NativeHelper.LogException("Error from set tablayout", ex);
            }
        }

        /// <summary>
        /// Clears the menu before inflating so items added by the activity or a previous pass are
        /// not duplicated; an inflation error is written to the console and leaves the menu empty.
        /// </summary>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater menuInflater)
        {
            base.OnCreateOptionsMenu(menu, menuInflater);
            this.mainMenu = menu;
            menu.Clear();
            try
            {
                menuInflater.Inflate(Resource.Menu.main, mainMenu);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Static so NotifBroadcastReceiver can refresh the badge; hides it for a count of 0 or a
        /// missing key, otherwise shows the number. It requires notificationCountTextiew to have
        /// been found already.
        /// </summary>
        public static void AddBadgesNew()
        {
            if (RailApp.Helpers.Application.Current.Properties.ContainsKey("notifCount"))
            {
                int count = Convert.ToInt32(RailApp.Helpers.Application.Current.Properties["notifCount"].ToString());
                if (count == 0)
                {
                    notificationCountTextiew.Visibility = ViewStates.Gone;
                }
                else
                {
                    notificationCountTextiew.Text = count.ToString();
                    notificationCountTextiew.Visibility = ViewStates.Visible;
                }
            }
            else
            {
                notificationCountTextiew.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Works on a menu item's action view instead of the drawer badge: sets its count badge the
        /// same way as AddBadgesNew, then on click resets the count to 0 and opens the notification
        /// screen.
        /// </summary>
        private void AddBadges(IMenuItem menuItem)
        {
            var actionView = MenuItemCompat.GetActionView(menuItem);
            if (RailApp.Helpers.Application.Current.Properties.ContainsKey("notifCount"))
            {
                int count = Convert.ToInt32(RailApp.Helpers.Application.Current.Properties["notifCount"].ToString());
                if (count == 0)
                {
                    TextView countView = (TextView)actionView.FindViewById(Resource.Id.notification_count);
                    countView.Visibility = ViewStates.Gone;
                }
                else
                {
                    TextView countView = (TextView)actionView.FindViewById(Resource.Id.notification_count);
                    countView.Text = count.ToString();
                    countView.Visibility = ViewStates.Visible;
                }
            }
            else
            {
                TextView countView = (TextView)actionView.FindViewById(Resource.Id.notification_count);
                countView.Visibility = ViewStates.Gone;
            }

            // Subscribes a new handler on each call, so calling this again for the same item adds
            // another handler.
            menuItem.ActionView.Click += (object sender, EventArgs args) =>
            {
                if (RailApp.Helpers.Application.Current.Properties.ContainsKey("notifCount"))
                {
                    RailApp.Helpers.Application.Current.Properties["notifCount"] = 0;
                    RailApp.Helpers.Application.Current.SavePropertiesAsync();
                    TextView countView = (TextView)actionView.FindViewById(Resource.Id.notification_count);
                    countView.Visibility = ViewStates.Gone;
                }
                MainActivity.bringFragment(MainActivity.Current, NotificationMain.newInstance(null), true);
            };
        }

        /// <summary>
        /// Rate-us opens the store page and the search item is consumed without action; returning
        /// true stops the host from handling the item too, and other items go to the base class.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.rate_us_id)
            {
                rateApp();
                return true;
            }

            if (item.ItemId == Resource.Id.searchbar_id)
            {
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }


        /// <summary>
        /// Wraps the URL and title in an HTML_RequestData and pushes HtmlFragment with it, so the
        /// page opens inside the app instead of an external browser.
        /// </summary>
        private void ShowHTMLPage(string url, string title)
        {
            HTML_RequestData requestData = new HTML_RequestData();
            requestData.URL = url;
            requestData.Title = title;
            requestData.isSELROVEX = true;
            MainActivity.bringFragment(MainActivity.Current, HtmlFragment.newInstance(null, requestData), true);
        }

        /// <summary>
        /// Opens the store page held in the app_url string resource via ActionView; StartActivity
        /// throws if no app can handle that URI.
        /// </summary>
        public void rateApp()
        {
            Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(GetString(Resource.String.app_url)));
            StartActivity(intent);
        }

        /// <summary>
        /// Sends the share text as a mailto intent; a missing mail app is caught and ignored. The
        /// subject comes from a string resource and the body is percent-encoded.
        /// </summary>
        private void SetShareAppLinksIntent()
        {
            string body = "Thanks Sent using Hotfoot App for Android : https://goo.gl/dC3mpD\nAlso available on iPhone & iPad : https://goo.gl/7SNYj0";
            string subject = MainActivity.Current.Resources.GetString(Resource.String.share_app_link);
            var uri = Android.Net.Uri.Parse("mailto:feedback@mailbox.example?subject=" + subject + "&body=" + Android.Net.Uri.Encode(body));
            Intent intent = new Intent(Intent.ActionSendto);
            intent.SetData(uri);
            try
            {
                StartActivity(intent);
            }
            catch (ActivityNotFoundException)
            {
            }
        }

        /// <summary>
        /// The close-feedback check is a separate if, so it runs alongside the chain below; each
        /// drawer section id set up in OnCreateView goes to its navigation handler.
        /// </summary>
        public void OnClick(View v)
        {
            if (v.Id == Resource.Id.feedback_cross_img)
            {
                ratingUs.Rating = 0;
                feedbackLayout.Visibility = ViewStates.Gone;
            }

            if (v.Id == Resource.Id.share_btn_id)
            {
                try
                {
                    SetShareAppLinksIntent();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
            else if (v.Id == Resource.Id.NetSpeedSection)
            {
                OnNavigateToInterNetSpeed(v);
            }
            else if (v.Id == Resource.Id.SpeedMeterSection)
            {
                OnNavigateToSpeedMeter(v);
            }
            else if (v.Id == Resource.Id.ShareOptionSection)
            {
                OnNavigateToShareOption(v);
            }

            else if (v.Id == Resource.Id.NotifSection)
            {
                OnNavigateToUserInterfaceNotification(v);
            }
            else if (v.Id == Resource.Id.FeedBackSection)
            {
                OnNavigateToUserInterfaceFeedBack(v);
            }
            else if (v.Id == Resource.Id.ReportBugSection)
            {
                OnNavigateToReportBug(v);
            }
        }

        /// <summary>
        /// Loads the user's previous feedback through Process.Data mode 235. A rating of 3 or less
        /// is shown on the rating bar; a higher one, e.g. 4, opens the feedback chat with the
        /// rating and the serialized data in the bundle and hides the feedback panel. A null Data
        /// shows the bar and hides the progress, a false Status shows the server message as a
        /// toast, and any exception is written to the console.
        /// </summary>
        private async void GetFeedBackAsync()
        {
            try
            {
                ratingUs.Rating = 0;
                
                FeedBackRootObject jsonData = JsonConvert.DeserializeObject<FeedBackRootObject>(await processCall(235, ""));
                if (jsonData.Status)
                {
                    if (jsonData.Data != null)
                    {
                        feedBackData = jsonData.Data;
                        if (jsonData.Data.Rating <= 3)
                        {
                            ratingUs.Rating = jsonData.Data.Rating;
                        }
                        else
                        {
                            Bundle bundle = new Bundle();
                            bundle.PutFloat("rating", jsonData.Data.Rating);
                            bundle.PutString("feedbackData", JsonConvert.SerializeObject(feedBackData));
                            MainActivity.bringFragment(MainActivity.Current,
                                FeedbackChatThreadFragment.newInstance(bundle), true);
                            feedbackLayout.Visibility = ViewStates.Gone;
                        }
                    }
                    else
                    {
                        feedProgress.Visibility = ViewStates.Gone;
                        ratingUs.Visibility = ViewStates.Visible;
                    }
                }
                else
                {
                    NativeHelper.ShowToast(jsonData.Message);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Runs Process.Data on the thread pool; ConfigureAwait(true) resumes on the captured
        /// context, so code after the await in GetFeedBackAsync can touch views.
        /// </summary>
        private async Task<string> processCall(int mode, string data)
        {
            return await Task.Run(() => RailApp.Helpers.Process.Data(mode, data)).ConfigureAwait(true);
        }

        /// <summary>
        /// Shows a non-cancellable language picker; API 23 and newer use the language array, older
        /// devices use languageold, and OnListItemSelected must read the matching value array at
        /// the same positions.
        /// </summary>
        private void ShowLanguageDialog()
        {
            Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder((Context)MainActivity.Current);
            Android.App.AlertDialog alert = builder.Create();
            View customView = base.LayoutInflater.Inflate(Resource.Layout.RadioGroup, null);
            alert.SetView(customView);
            alert.SetTitle(MainActivity.Current.GetString(Resource.String.setting_change_language));
            String[] languages;
            if ((int)Android.OS.Build.VERSION.SdkInt >= 23)
            {
                languages = context.Resources.GetStringArray(Resource.Array.language);
            }
            else
            {
                languages = context.Resources.GetStringArray(Resource.Array.languageold);
            }

            ListView list = (ListView)customView.FindViewById(Resource.Id.language_listview);
            ArrayAdapter<string> adapter = new ArrayAdapter<string>(context, Resource.Layout.SingleTextView, languages);
            list.Adapter = adapter;
            list.ItemClick += OnListItemSelected;

            alert.SetButton2(MainActivity.Current.GetString(Resource.String.label_cancel), (c, ev) =>
            {
                alert.Dismiss();
            });
            alert.SetCancelable(false);
            alert.Show();
        }

        /// <summary>
        /// Maps the tapped position to a language code from the array matching the device's API
        /// level, then asks for confirmation using strings in the chosen language. Codes outside
        /// the listed ones fall back to the English strings set at the start.
        /// </summary>
        private void OnListItemSelected(object sender, AdapterView.ItemClickEventArgs e)
        {
            try
            {
                String stringValue = null;
                string dialogMsg = MainActivity.Current.Resources.GetString(Resource.String.alert_change_language_en);
                string dialogPositiveButton = MainActivity.Current.Resources.GetString(Resource.String.label_ok_en);
                string dialogNegativeButton = MainActivity.Current.Resources.GetString(Resource.String.label_cancel_en);

                if ((int)Android.OS.Build.VERSION.SdkInt >= 23)
                {
                    String[] languageValues = MainActivity.Current.Resources.GetStringArray(Resource.Array.languagevalue);
                    stringValue = languageValues[e.Position];
                }
                else
                {
                    String[] languageValues = MainActivity.Current.Resources.GetStringArray(Resource.Array.languagevalueold);
                    stringValue = languageValues[e.Position];
                }
                if (stringValue.Equals("en"))
                {
                    dialogMsg = MainActivity.Current.Resources.GetString(Resource.String.alert_change_language_en);
                    dialogPositiveButton = MainActivity.Current.Resources.GetString(Resource.String.label_ok_en);
                    dialogNegativeButton = MainActivity.Current.Resources.GetString(Resource.String.label_cancel_en);
                }
                else if (stringValue.Equals("hi"))
                {
                    dialogMsg = MainActivity.Current.Resources.GetString(Resource.String.alert_change_language_hi);
                    dialogPositiveButton = MainActivity.Current.Resources.GetString(Resource.String.label_ok_hi);
                    dialogNegativeButton = MainActivity.Current.Resources.GetString(Resource.String.label_cancel_hi);
                }
                else if (stringValue.Equals("bn"))
                {
                    dialogMsg = MainActivity.Current.Resources.GetString(Resource.String.alert_change_language_bn);
                    dialogPositiveButton = MainActivity.Current.Resources.GetString(Resource.String.label_ok_bn);
                    dialogNegativeButton = MainActivity.Current.Resources.GetString(Resource.String.label_cancel_bn);
                }
                else if (stringValue.Equals("mr"))
                {
                    dialogMsg = MainActivity.Current.Resources.GetString(Resource.String.alert_change_language_mr);
                    dialogPositiveButton = MainActivity.Current.Resources.GetString(Resource.String.label_ok_mr);
                    dialogNegativeButton = MainActivity.Current.Resources.GetString(Resource.String.label_cancel_mr);
                }
                else if (stringValue.Equals("gu"))
                {
                    dialogMsg = MainActivity.Current.Resources.GetString(Resource.String.alert_change_language_gu);
                    dialogPositiveButton = MainActivity.Current.Resources.GetString(Resource.String.label_ok_gu);
                    dialogNegativeButton = MainActivity.Current.Resources.GetString(Resource.String.label_cancel_gu);
                }
                else if (stringValue.Equals("ml"))
                {
                    dialogMsg = MainActivity.Current.Resources.GetString(Resource.String.alert_change_language_ml);
                    dialogPositiveButton = MainActivity.Current.Resources.GetString(Resource.String.label_ok_ml);
                    dialogNegativeButton = MainActivity.Current.Resources.GetString(Resource.String.label_cancel_ml);
                }
                else if (stringValue.Equals("kn"))
                {
                    dialogMsg = MainActivity.Current.Resources.GetString(Resource.String.alert_change_language_kn);
                    dialogPositiveButton = MainActivity.Current.Resources.GetString(Resource.String.label_ok_kn);
                    dialogNegativeButton = MainActivity.Current.Resources.GetString(Resource.String.label_cancel_kn);
                }
                else if (stringValue.Equals("pa"))
                {
                    dialogMsg = MainActivity.Current.Resources.GetString(Resource.String.alert_change_language_pa);
                    dialogPositiveButton = MainActivity.Current.Resources.GetString(Resource.String.label_ok_pa);
                    dialogNegativeButton = MainActivity.Current.Resources.GetString(Resource.String.label_cancel_pa);
                }
                else if (stringValue.Equals("ta"))
                {
                    dialogMsg = MainActivity.Current.Resources.GetString(Resource.String.alert_change_language_ta);
                    dialogPositiveButton = MainActivity.Current.Resources.GetString(Resource.String.label_ok_ta);
                    dialogNegativeButton = MainActivity.Current.Resources.GetString(Resource.String.label_cancel_ta);
                }
                else if (stringValue.Equals("te"))
                {
                    dialogMsg = MainActivity.Current.Resources.GetString(Resource.String.alert_change_language_te);
                    dialogPositiveButton = MainActivity.Current.Resources.GetString(Resource.String.label_ok_te);
                    dialogNegativeButton = MainActivity.Current.Resources.GetString(Resource.String.label_cancel_te);
                }

                Android.App.AlertDialog alertDialog = new Android.App.AlertDialog.Builder((Context)MainActivity.Current).Create();
                alertDialog.SetMessage(dialogMsg);
                // On OK, applies the locale, finishes the activity and starts a fresh MainActivity
                // so every screen reloads its resources in the new language.
                alertDialog.SetButton(dialogPositiveButton, (c, ev) =>
                {
                    ChangeLanguage(MainActivity.Current, stringValue);
                    MainActivity.Current.Finish();
                    MainActivity.Current.StartActivity(new Intent((Context)MainActivity.Current, typeof(MainActivity)));
                });
                alertDialog.SetButton2(dialogNegativeButton, (c, ev) =>
                {
                });
                alertDialog.SetCancelable(false);
                alertDialog.Show();
            }
            catch (Exception ex)
            {
                System.Console.Write(ex);
            }
        }

        /// <summary>
        /// Removes both receivers registered in OnCreateView so they stop updating views after the
        /// fragment is gone.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            LocalBroadcastManager.GetInstance(MainActivity.Current).UnregisterReceiver(notifMessageReceiver);
            LocalBroadcastManager.GetInstance(MainActivity.Current).UnregisterReceiver(feedMessageReceiver);
        }

        /// <summary>
        /// Sets the chosen locale on the resources configuration and applies it with
        /// UpdateConfiguration; views created afterwards load strings for that language.
        /// </summary>
        public static void ChangeLanguage(Context context, string language)
        {
            var res = context.Resources;
            var configuration = res.Configuration;
            if (language.Equals("en"))
            {
                Locale myLocale = new Locale(language);
                configuration.Locale = myLocale;
            }
            else
            {
                configuration.Locale = new Locale(language);
            }
            res.UpdateConfiguration(configuration, res.DisplayMetrics);
        }



        public void OnTabReselected(TabLayout.Tab tab)
        {
        }

        /// <summary>
        /// Tab 0 runs the full update-prompt logic; any other tab, when the store version is newer,
        /// shows only the compact update button and hides the what's-new card.
        /// </summary>
        public void OnTabSelected(TabLayout.Tab tab)
        {
            if (tab.Position == 0)
            {
                setUpUpdateView();
            }
            else
            {

                if (RailApp.Helpers.Application.Current.Properties.ContainsKey("storeapp_version") && RailApp.Helpers.Application.Current.Properties.ContainsKey("appVersionValue"))
                {
                    var storeversioncode = Convert.ToInt32(RailApp.Helpers.Application.Current.Properties["storeapp_version"].ToString().Replace(".", string.Empty));
                    var appversioncode = Convert.ToInt32(RailApp.Helpers.Application.Current.Properties["appVersionValue"].ToString().Replace(".", string.Empty));
                    if (storeversioncode > appversioncode)
                    {
                        updateView.Visibility = ViewStates.Visible;
                        updateButton.Visibility = ViewStates.Visible;
                        closeableView.Visibility = ViewStates.Gone;
                        NativeHelper.ShowUpdateText(updateText, updateView);

                    }
                }
            }
        }

        public void OnTabUnselected(TabLayout.Tab tab)
        {
        }

        #region BroadCast Receivers
        // Receive notifications via Broadcast.
        [BroadcastReceiver(Enabled = true, Exported = false)]
        public class NotifBroadcastReceiver : BroadcastReceiver
        {
            /// <summary>
            /// Invalidates the options menu so it is rebuilt with the new state, then refreshes the
            /// drawer badge; errors, such as no activity attached yet, are written to the console.
            /// </summary>
            public override void OnReceive(Context context, Intent intent)
            {
                try
                {
                    appCompatActivity.InvalidateOptionsMenu();
                    AddBadgesNew();
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
            }
        }

        // Receive feedback via Broadcast
        [BroadcastReceiver(Enabled = true, Exported = false)]
        public class FeedBroadcastReceiver : BroadcastReceiver
        {
            /// <summary>
            /// Refreshes the feedback badge from the stored count; errors are written to the
            /// console and not rethrown.
            /// </summary>
            public override void OnReceive(Context context, Intent intent)
            {
                try
                {
                    SetFeedBackCount();
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
            }
        }

        #endregion BroadCast Receivers
    }
}
