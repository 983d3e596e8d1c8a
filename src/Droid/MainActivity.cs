/*
 * Hosts the app's fragments in one frame container, routes notification and web-link intents to
 * fragments, records device and version details in the shared Application properties store, and
 * keeps NativeHelper.geoLocation updated from the device location. OnCreate makes sure
 * Application.Current exists, runs CopyData under its lock, shows the home fragment on a fresh
 * start and then passes the launch intent to OnFreshIntent. OnNewIntent sends later intents
 * through the same routine with reload set. OnResume checks location permission and registers this
 * activity as the location listener, OnPause unregisters it, and OnRequestPermissionsResult
 * updates the permission flag that both of them read. The static helpers let other code swap
 * fragments or pop the back stack through any AppCompatActivity.
 */
using System;
using System.Linq;

using Android.OS;
using Android.App;
using Android.Views;
using Android.Runtime;
using Android.Content;
using Android.Graphics;
using Android.Content.PM;
using Android.Support.V4.App;
using Android.Gms.Common.Apis;
using Android.Support.V7.App;
using Android.Locations;
using Android.Widget;
using Android.Webkit;
using RailApp.Helpers;
using RailApp.Services;
using RailApp.Droid.Fragments.PNR;
using RailApp.Droid.Fragments.Utility;
using RailApp.Droid.Fragments;
using RailApp.Droid.Fragments.Notification;
using Android.Gms.Location;
using System.Collections.Generic;

namespace RailApp.Droid
{
    /// <summary>
    /// SingleTask means a later launch reaches the running instance through OnNewIntent instead of
    /// creating a second one. The intent filter accepts browsable VIEW links whose path starts with
    /// /hotfoot/, and OnFreshIntent parses these.
    /// </summary>
    [Activity(Label = "Indian Railways", Icon = "@drawable/icon", NoHistory = false, LaunchMode = LaunchMode.SingleTask, MainLauncher = false, Theme = "@style/MainTheme", WindowSoftInputMode = SoftInput.AdjustPan, ScreenOrientation = ScreenOrientation.Portrait, Name = "com.renmeria.indianrailways.Indian_Rail_SELROVEX_Train_MainActivity", Exported = true)]
    [IntentFilter(new[] { Android.Content.Intent.ActionView},
    Categories = new[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable },
    DataScheme = "http", DataHost = "www.raillinks.example", DataPathPrefix= "/hotfoot/", AutoVerify = true)]
    public class MainActivity : AppCompatActivity, View.IOnClickListener, Android.Locations.ILocationListener
    {

        // Set in every OnCreate, so it points at the most recently created instance. Notification
        // routing and outside callers reach the activity through it.
        public static MainActivity Current;
        // Filled by CopyData from the package's version name and compared there with the stored
        // appVersionValue.
        public String localVersion = "";
        // Starts true. On API 23 and above, the first resume without fine-location permission may
        // request it and then clears this flag, so later resumes do not ask again until
        // OnRequestPermissionsResult reports a grant. The flag also decides whether OnResume
        // registers for updates and whether OnPause removes them.
        private bool isPermission = true;
        LocationManager locManager;
        // Built only when savedInstanceState is null, so after a recreation it stays null and the
        // connect and disconnect calls in OnStart, OnResume and OnStop are skipped.
        public GoogleApiClient mClient;
        // True only between OnResume and OnPause. OnBackPressed pops the fragment back stack only
        // while it is set.
        private bool mIsResumed;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.ActivityView);
            Current = this;
            // CopyData locks on this object's locker and writes its Properties, so the instance
            // must exist before that call.
            if (RailApp.Helpers.Application.Current == null)
            {
                RailApp.Helpers.Application.Current = new RailApp.Helpers.Application();
            }
            CopyData();
            // On recreation the fragment manager restores the existing fragments, so the home
            // fragment is added only on a fresh start. It is added without a back-stack entry,
            // which makes it the bottom screen that popping can never remove.
            if (savedInstanceState == null)
            {
                bringFragment(this, HomeFragment.newInstance(null), false, "Home");
                mClient = new GoogleApiClient.Builder(this).AddApi(LocationServices.API).Build();
                NativeHelper.LoadBannerAd(this.CurrentFocus);
            }

            // The launch intent is handled with reload false because the activity has only just
            // started and has nothing to refresh.
            OnFreshIntent(Intent, false);
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            // Under SingleTask, later launches arrive here. Reload true lets a matching link
            // restart the activity's view.
            OnFreshIntent(intent, true);
        }

        // Intents carrying the boolean extra "check" are treated as notifications: a pnrnumber
        // opens the PNR fragment, otherwise a notifURL opens the notification screen with that
        // URL, otherwise the notification screen opens with no arguments. In the last two cases
        // notifCount is reset to 0, but only if the key already exists. Anything else is parsed as
        // a /hotfoot/ link.
        protected void OnFreshIntent(Intent intent, bool reload)
        {

            if (intent.Extras != null && intent.GetBooleanExtra("check", false))
            {
                string number = intent.Extras != null ? intent.GetStringExtra("pnrnumber") : string.Empty;
                if (!string.IsNullOrEmpty(number))
                {
                    Bundle bundle = new Bundle();
                    bundle.PutString("fromNotif", number);
                    bringFragment(this, Fragments.PNR.PNR.newInstance(bundle), true);
                }
                else
                {
                    string url = intent.Extras != null ? intent.GetStringExtra("notifURL") : string.Empty;
                    if (!string.IsNullOrEmpty(url))
                    {
                        if (RailApp.Helpers.Application.Current.Properties.ContainsKey("notifCount"))
                        {
                            RailApp.Helpers.Application.Current.Properties["notifCount"] = 0;
                            // The save is started but not awaited, so fragment navigation does not
                            // wait for it.
                            RailApp.Helpers.Application.Current.SavePropertiesAsync();
                        }

                        Bundle bundle = new Bundle();
                        bundle.PutString("notifURL", url);
                        bringFragment(MainActivity.Current, NotificationMain.newInstance(bundle), true);
                    }
                    else
                    {
                        if (RailApp.Helpers.Application.Current.Properties.ContainsKey("notifCount"))
                        {
                            RailApp.Helpers.Application.Current.Properties["notifCount"] = 0;
                            RailApp.Helpers.Application.Current.SavePropertiesAsync();
                        }

                        bringFragment(MainActivity.Current, NotificationMain.newInstance(null), true);
                    }
                }
                // Returning here keeps a notification intent from also being parsed as a link.
                return;
            }
            string action = intent.Action;
            string strData = intent.DataString;

            // Only VIEW intents with a non-blank data URI go on. Any other action, or a plain
            // launcher start, ends here.
            if (Intent.ActionView != action || string.IsNullOrWhiteSpace(strData))
            {
                return;
            }
            if (!strData.Contains("/hotfoot/"))
            {
                return;
            }
            // Get the last URL parameters.
            string lastParam = strData.Substring(strData.LastIndexOf("/", StringComparison.Ordinal) + 1).Replace("%20", " ");
            // The text after the last slash is the page name. For example, a link ending in
            // /hotfoot/indian-railway-selrovex-fare-enquiry.html gives that file name and selects
            // "7", and %20 becomes a space. A link ending in a slash gives an empty name, so
            // nothing happens.
            if (!string.IsNullOrWhiteSpace(lastParam))
            {
                string component = "";
                if (lastParam == "indian-railway-selrovex-pnr-status-metro.html")
                {
                    component = "4";
                }
                else if (lastParam == "indian-railway-selrovex-pnr-status.html")
                {
                    component = "5";
                }
                else if (lastParam == "indian-railway-selrovex-train-enquiry.html")
                {
                    component = "6";
                }
                else if (lastParam == "indian-railway-selrovex-fare-enquiry.html")
                {
                    component = "7";
                }
                else if (lastParam == "indian-railway-selrovex-seat-availability.html")
                {
                    component = "8";
                }

                // A page name that matches none of the five names leaves component empty, so
                // nothing is dispatched and there is no reload.
                if (!string.IsNullOrEmpty(component))
                {
                    RailApp.Helpers.Process.ProcessPushStatus(component);

                    // The refresh intent is explicit and carries no action or data. Its own trip
                    // through OnNewIntent therefore stops at the action check and does not loop.
                    if (reload)
                    {
                        Intent refresh = new Intent(this, typeof(MainActivity));
                        refresh.AddFlags(ActivityFlags.NewTask | ActivityFlags.NoAnimation | ActivityFlags.ClearTop);
                        StartActivity(refresh);
                    }
                }
            }
        }


        // Writes the device id, platform, manufacturer-model, OS release and app version into
        // Properties under the shared lock. Each key is overwritten if present and added with
        // TryAdd if not. When the stored appVersionValue differs from localVersion, WithUpdate is
        // set to "1", ReviewCheck is removed and GetLocalFilePath is called for the database file.
        // For example, a stored "2.0" with a local "2.1" triggers this and then stores "2.1". A
        // first run with no stored version only stores it, and WithUpdate is never reset here.
        void CopyData()
        {
            var ID = Android.Provider.Settings.Secure.GetString(ContentResolver, Android.Provider.Settings.Secure.AndroidId);
            localVersion = PackageManager.GetPackageInfo(PackageName, 0).VersionName;

            lock (RailApp.Helpers.Application.Current.locker)
            {
                if (RailApp.Helpers.Application.Current.Properties.ContainsKey("deviceIdValue"))
                {
                    RailApp.Helpers.Application.Current.Properties["deviceIdValue"] = ID;
                }
                else
                {
                    RailApp.Helpers.Application.Current.Properties.TryAdd("deviceIdValue", ID);
                }

                if (RailApp.Helpers.Application.Current.Properties.ContainsKey("platformValue"))
                {
                    RailApp.Helpers.Application.Current.Properties["platformValue"] = "Android";
                }
                else
                {
                    RailApp.Helpers.Application.Current.Properties.TryAdd("platformValue", "Android");
                }

                if (RailApp.Helpers.Application.Current.Properties.ContainsKey("modelValue"))
                {
                    // The value is the manufacturer and model joined by a hyphen.
                    RailApp.Helpers.Application.Current.Properties["modelValue"] = Build.Manufacturer + "-" + Build.Model;
                }
                else
                {
                    RailApp.Helpers.Application.Current.Properties.TryAdd("modelValue", Build.Manufacturer + "-" + Build.Model);
                }

                if (RailApp.Helpers.Application.Current.Properties.ContainsKey("osVersionValue"))
                {
                    RailApp.Helpers.Application.Current.Properties["osVersionValue"] = Android.OS.Build.VERSION.Release;
                }
                else
                {
                    RailApp.Helpers.Application.Current.Properties.TryAdd("osVersionValue", Android.OS.Build.VERSION.Release);
                }

                if (RailApp.Helpers.Application.Current.Properties.ContainsKey("appVersionValue"))
                {
                    if (!RailApp.Helpers.Application.Current.Properties["appVersionValue"].ToString().Equals(localVersion))
                    {
                        if (RailApp.Helpers.Application.Current.Properties.ContainsKey("WithUpdate"))
                        {
                            RailApp.Helpers.Application.Current.Properties["WithUpdate"] = "1";
                        }
                        else
                        {
                            RailApp.Helpers.Application.Current.Properties.TryAdd("WithUpdate", "1");
                        }

                        if (RailApp.Helpers.Application.Current.Properties.ContainsKey("ReviewCheck"))
                        {
                            object outValue;
                            RailApp.Helpers.Application.Current.Properties.TryRemove("ReviewCheck", out outValue);
                        }

                        // Runs only on a version change and still inside the lock, so other users
                        // of the locker wait until it returns.
                        NativeHelper.GetLocalFilePath("RailwaysData.sqlite", true);
                    }

                    RailApp.Helpers.Application.Current.Properties["appVersionValue"] = localVersion;
                }
                else
                {
                    RailApp.Helpers.Application.Current.Properties.TryAdd("appVersionValue", localVersion);
                }
            }
        }


        // The toolbar home button shares the exact back logic of the hardware back key.
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    OnBackPressed();
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        // Back steps in order: web history of a focused WebView, then the fragment back stack,
        // then a JavaScript call into the page, and only when none of these applies the default
        // behaviour that leaves the activity.
        public override void OnBackPressed()
        {
            if (!IsFinishing)
            {
                // The last child of the frame is the view of the fragment shown on top, and the
                // WebView lookup is limited to that view.
                var frameLayout1 = (ViewGroup)FindViewById<FrameLayout>(Resource.Id.frame);
                var view = frameLayout1.GetChildAt(frameLayout1.ChildCount - 1);
                WebView webview = view.FindViewById<WebView>(Resource.Id.webview);

                if (webview != null)
                {
                    // An unfocused WebView, or one with no history, falls through to fragment
                    // navigation.
                    if (webview.IsFocused)
                    {
                        if (webview.CanGoBack())
                        {
                            webview.GoBack();
                            return;
                        }
                    }
                }
                FindViewById<ProgressBar>(Resource.Id.progressBar).Visibility = ViewStates.Gone;
                // When the activity is not resumed, this takes the else branch even if the back
                // stack has entries. An IllegalStateException from the pop is caught and ignored.
                if (SupportFragmentManager.BackStackEntryCount > 0 && mIsResumed)
                {
                    try
                    {
                        NativeHelper.LoadFullAd("NativeBack");
                        SupportFragmentManager.PopBackStack();
                    }
                    catch (Java.Lang.IllegalStateException)
                    {

                    }
                }
                else
                {
                    string component = "homecomponent";
                    if (webview != null)
                    {
                        NativeHelper.LoadFullAd("WebViewBack");
                        // With a WebView on screen and an empty back stack, back calls the page's
                        // CS2JS function with 900, "homecomponent" and an empty string, and the
                        // activity stays open.
                        webview.LoadUrl(string.Format("javascript: CS2JS({0},'{1}','{2}');", 900, component, ""));
                    }
                    else
                    {
                        base.OnBackPressed();
                    }
                }
            }
        }

        public void OnClick(View v)
        {

        }


        protected override void OnStart()
        {
            base.OnStart();
            // Connects only when the client exists and is neither connecting nor connected, so
            // repeated starts do not issue duplicate connects.
            if (mClient != null)
                if (!mClient.IsConnecting && !mClient.IsConnected)
                    mClient.Connect();
        }

        protected override void OnResume()
        {
            base.OnResume();
            mIsResumed = true;

            locManager = GetSystemService(Context.LocationService) as LocationManager;
            if (locManager != null)
            {
                // Runtime permission checks apply from API 23. Below that, permission is granted
                // at install.
                if ((int)Build.VERSION.SdkInt >= 23)
                {
                    if (CheckSelfPermission(Android.Manifest.Permission.AccessFineLocation) != Permission.Granted)
                    {
                        if (isPermission)
                        {
                            // Before a siteUrlValue property exists, the request is made directly.
                            // Once it exists, the request is repeated only when the system says a
                            // rationale should be shown, which is the case after an earlier
                            // denial.
                            if (!RailApp.Helpers.Application.Current.Properties.ContainsKey("siteUrlValue"))
                            {
                                RequestPermissions(new string[] { Android.Manifest.Permission.AccessFineLocation }, 1337);
                            }
                            else if (ShouldShowRequestPermissionRationale(Android.Manifest.Permission.AccessFineLocation))
                            {
                                RequestPermissions(new string[] { Android.Manifest.Permission.AccessFineLocation }, 1337);
                            }
                        }

                        // Cleared after any not-granted check, whether or not a request was sent,
                        // which stops repeat prompts on later resumes.
                        isPermission = false;
                    }
                    else
                    {
                        isPermission = true;
                    }
                }
                else
                {
                    // Below API 23 the flag is only ever set true here, when GPS or network
                    // location is enabled. If both are off, the flag keeps whatever value it
                    // already had.
                    if (locManager.IsProviderEnabled(LocationManager.GpsProvider) || locManager.IsProviderEnabled(LocationManager.NetworkProvider))
                    {
                        isPermission = true;
                    }
                }

                if (isPermission)
                {
                    if (locManager.AllProviders.Contains(LocationManager.NetworkProvider) == true && locManager.IsProviderEnabled(LocationManager.NetworkProvider))
                    {
                        if (NativeHelper.geoLocation != null)
                        {
                            // Once a location is known, updates come at most every 360000 ms or
                            // 300 m of movement. Before that, the 100 ms and 1 m limits give a
                            // quick first fix.
                            locManager.RequestLocationUpdates(LocationManager.NetworkProvider, 360000, 300, this);
                        }
                        else
                        {
                            locManager.RequestLocationUpdates(LocationManager.NetworkProvider, 100, 1, this);
                        }

                        Location loc = locManager.GetLastKnownLocation(LocationManager.NetworkProvider);
                        if (loc != null)
                        {
                            // Only fixes with positive latitude and longitude are stored. Zero or
                            // negative values leave the previous geoLocation in place.
                            if (loc.Latitude > 0 && loc.Longitude > 0)
                            {
                                NativeHelper.geoLocation = new GeoLocation()
                                {
                                    Latitude = loc.Latitude,
                                    Longitude = loc.Longitude
                                };
                            }
                        }
                    }
                    else
                    {
                        // Used when the network provider is missing or disabled. GetBestProvider
                        // with enabledOnly true returns an empty or null name when no provider is
                        // on, and then nothing is registered.
                        Criteria cri = new Criteria();
                        cri.Accuracy = Accuracy.Coarse;
                        cri.PowerRequirement = Power.Medium;

                        string bestProvider = locManager.GetBestProvider(cri, true);
                        if (!string.IsNullOrEmpty(bestProvider))
                        {
                            if (NativeHelper.geoLocation != null)
                            {
                                locManager.RequestLocationUpdates(bestProvider, 360000, 300, this);
                            }
                            else
                            {
                                locManager.RequestLocationUpdates(bestProvider, 100, 1, this);
                            }

                            Location loc = locManager.GetLastKnownLocation(bestProvider);
                            if (loc != null)
                            {
                                if (loc.Latitude > 0 && loc.Longitude > 0)
                                {
                                    NativeHelper.geoLocation = new GeoLocation()
                                    {
                                        Latitude = loc.Latitude,
                                        Longitude = loc.Longitude
                                    };
                                }
                            }
                        }
                    }
                }
            }
            // The same connect guard as OnStart, for a client that disconnected while stopped.
            if (mClient != null)
                if (!mClient.IsConnecting && !mClient.IsConnected)
                    mClient.Connect();
        }
        protected override void OnPause()
        {
            base.OnPause();
            // Updates are removed only when the flag says they may have been registered.
            if (isPermission)
            {
                if (locManager != null)
                {
                    locManager.RemoveUpdates(this);
                }
            }
            mIsResumed = false;
        }
        protected override void OnStop()
        {
            // Disconnects only a connected client that is not mid-connect, before the base class
            // stops.
            if (mClient != null)
                if (!mClient.IsConnecting && mClient.IsConnected)
                    mClient.Disconnect();

            base.OnStop();
        }
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            switch (requestCode)
            {
                case 1337:
                    // 1337 matches the request code used in OnResume. An empty result array, as
                    // from a cancelled dialog, counts as a denial.
                    if (grantResults.Length > 0 && grantResults[0] == Permission.Granted)
                    {
                        isPermission = true;
                    }
                    else
                    {
                        isPermission = false;
                    }
                    break;
                default:
                    break;
            }
        }

        // Applies the same positive latitude and longitude filter as OnResume and replaces
        // geoLocation with a new object on each accepted fix.
        public void OnLocationChanged(Location location)
        {
            if (location != null)
            {
                if (location.Latitude > 0 && location.Longitude > 0)
                {
                    NativeHelper.geoLocation = new GeoLocation()
                    {
                        Latitude = location.Latitude,
                        Longitude = location.Longitude
                    };
                }
            }
        }

        public void OnProviderDisabled(string provider) { }

        public void OnProviderEnabled(string provider) { }

        public void OnStatusChanged(string provider, [GeneratedEnum] Availability status, Bundle extras) { }

        // Replaces whatever is in the frame with the fragment, using the optional tag. With
        // backstack true, the change gets an unnamed back-stack entry so back restores the
        // previous fragment. Commit is scheduled rather than run at once, and Java exceptions are
        // printed and swallowed.
        public static void bringFragment(AppCompatActivity appCompatActivity, Android.Support.V4.App.Fragment fragment, bool backstack = true, string tag = null)
        {
            try
            {
                var counr = appCompatActivity.SupportFragmentManager.BackStackEntryCount;
                if (backstack)
                    appCompatActivity.SupportFragmentManager.BeginTransaction().Replace(Resource.Id.frame, fragment, tag).AddToBackStack(null).Commit();
                else
                    appCompatActivity.SupportFragmentManager.BeginTransaction().Replace(Resource.Id.frame, fragment, tag).Commit();
            }
            catch (Java.Lang.Exception e)
            {
                e.PrintStackTrace();
            }
        }

        // Shows the full-screen ad first and then pops one entry asynchronously. It does nothing
        // when the back stack is empty.
        public static void goBack(AppCompatActivity appCompatActivity)
        {
            try
            {
                NativeHelper.LoadFullAd("NativeBack");
                int count = appCompatActivity.SupportFragmentManager.BackStackEntryCount;
                if (count > 0)
                {
                    appCompatActivity.SupportFragmentManager.PopBackStack();
                }
            }
            catch (Java.Lang.Exception e)
            {
                e.PrintStackTrace();
            }
        }

        // PopBackStackImmediate runs each pop at once, so re-reading the count reflects it and the
        // loop ends at zero. This leaves the home fragment, which is never on the back stack.
        public static void goBackToFirst(AppCompatActivity appCompatActivity)
        {
            try
            {
                NativeHelper.LoadFullAd("NativeBack");
                int count = appCompatActivity.SupportFragmentManager.BackStackEntryCount;
                while (count > 0)
                {
                    appCompatActivity.SupportFragmentManager.PopBackStackImmediate();
                    count = appCompatActivity.SupportFragmentManager.BackStackEntryCount;
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e);
            }
        }

        // The same single pop as goBack but without the ad call.
        public static void goBackFromSearch(AppCompatActivity appCompatActivity)
        {
            try
            {
                int count = appCompatActivity.SupportFragmentManager.BackStackEntryCount;
                if (count > 0)
                {
                    appCompatActivity.SupportFragmentManager.PopBackStack();
                }
            }
            catch (Java.Lang.Exception e)
            {
                e.PrintStackTrace();
            }
        }

        protected override void OnRestart()
        {
            base.OnRestart();
            // Cleared every time the activity returns from the stopped state.
            Constants.isLaterPressed = false;
        }
    }
}
