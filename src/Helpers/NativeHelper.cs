/*
 * Static Android helpers used across the app's screens. They copy a bundled database out of the
 * app's assets, show toasts and snackbars, prompt for location access, reverse-geocode
 * coordinates, set timed and geofence alarms, fire calendar, share and dial intents, check
 * connectivity, load ads, set up WebViews, report events and errors to App Center, and return
 * fixed lists of localized labels and drawables. Most UI-touching methods reach the foreground
 * activity through MainActivity.Current and move work onto the main thread with RunOnUiThread or a
 * main-looper Handler. Shared static state links the ad paths: BindAdmobInterstitialAd fills
 * interstitialAd, LoadFullAd shows it and stamps adLoadedTime, and PreLoadFullAd reads that stamp.
 * Alarm deletion works by rebuilding the same intents and request codes the setters used.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Ads;
using Android.Gms.Location;
using Android.Graphics;
using Android.Locations;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Telephony;
using Android.Views;
using Android.Views.Animations;
using Android.Webkit;
using Android.Widget;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using RailApp.Droid;
using RailApp.Droid.Fragments.Cabs;
using RailApp.Droid.Fragments.Home;
using RailApp.Droid.Fragments.NearBy;
using RailApp.Services;
using static Android.Support.Design.Widget.Snackbar;
using Java.IO;
using Android.Support.V4.Content;
using Java.Net;
using Environment = Android.OS.Environment;
using Resource = RailApp.Droid.Resource;
using Java.Util;
using Android.Net;
using System.Linq;

namespace RailApp.Helpers
{
    /// <summary>
    /// Every member is static, so callers use it without an instance; the only mutable state is the
    /// static properties below.
    /// </summary>
    public class NativeHelper
    {
        /// <summary>
        /// Package name used to build the package: URI that opens this app's system settings page
        /// in CheckPermission.
        /// </summary>
        public const string appName = "com.renmeria.indianrailways";
        public const string appLabel = "Indian Railways";
        public const bool hybrid = false;
        /// <summary>
        /// Count of successful, ad-eligible analytics events; LogFireAnalytics increments it and
        /// resets it to zero when it shows the recommentLayout prompt.
        /// </summary>
        public static int successCount { get; set; }
        /// <summary>
        /// Time the interstitial was last shown, stored as UtcNow plus 330 minutes. PreLoadFullAd
        /// applies the same shift to the current time, so the offset cancels out in its difference.
        /// Until the first show it holds DateTime.MinValue, which makes the first preload attempt
        /// pass the wait check.
        /// </summary>
        public static DateTime adLoadedTime { get; set; }
        public static GeoLocation geoLocation { get; set; }
        /// <summary>
        /// Single interstitial instance shared by BindAdmobInterstitialAd, which creates and loads
        /// it, and LoadFullAd, which shows it once it has loaded.
        /// </summary>
        public static Android.Gms.Ads.InterstitialAd interstitialAd { get; set; } = null;

        /// <summary>
        /// Makes sure a RailApp folder exists at the root of external storage and returns its path.
        /// The path is returned whether or not Mkdirs succeeded, so a later write there can still
        /// fail if the directory could not be created.
        /// </summary>
        public static string GetFolder()
        {
            Java.IO.File existDir = new Java.IO.File(Environment.ExternalStorageDirectory, "RailApp");
            if (!existDir.Exists())
            {
                existDir.Mkdirs();

            }
            return existDir.Path;
        }

        /// <summary>
        /// Returns the full path of an app database file if it already exists, or an empty string
        /// if it does not. Nothing is copied or created here.
        /// </summary>
        public static string CheckLocalFilePath(string filename, bool isOverride)
        {
            string path = System.IO.Path.Combine(
                  System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), filename);
            // The branches decide the final location. API 17 and later ask the activity for its
            // database path. Older versions build the databases directory by hand from the package
            // name.
            if ((int)Build.VERSION.SdkInt >= 17)
            {
                path = MainActivity.Current.GetDatabasePath(filename).ToString();
            }
            else
            {
                path = "/data/data/" + MainActivity.Current.PackageName + "/databases/" + filename;
            }
            // Existence is the only check. Callers detect a missing database by comparing the
            // result against string.Empty.
            if (System.IO.File.Exists(path))
            {
                return path;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Resolves the file in the app's Personal folder and, through CopyDatabase, makes sure the
        /// bundled asset of the same name has been copied there before the path is returned. With
        /// isOverride true the copy is redone even if the file exists.
        /// </summary>
        public static string GetLocalFilePath(string filename, bool isOverride)
        {
            string path = System.IO.Path.Combine(
                System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), filename);
            CopyDatabase(path, filename, isOverride);
            return path;
        }

        /// <summary>
        /// Copies the asset named fileName to dbPath when the destination is missing or IsOverride
        /// is set. It then stores the trimmed text of the bundled dbUpdate.txt as the
        /// RailServerdate property, so that property is refreshed every time a copy is made. When
        /// the file exists and no override is asked for, nothing runs, including the property
        /// update.
        /// </summary>
        static void CopyDatabase(string dbPath, string fileName, bool IsOverride)
        {
            // The non-short-circuit | evaluates the existence check even when IsOverride is true;
            // the outcome is the same as with ||.
            if (!System.IO.File.Exists(dbPath) | IsOverride)
            {
                using (BinaryReader br = new BinaryReader(Android.App.Application.Context.Assets.Open(fileName)))
                {
                    using (BinaryWriter bw = new BinaryWriter(new FileStream(dbPath, FileMode.Create)))
                    {
                        // Streams the asset in 4096-byte chunks, and FileMode.Create truncates any
                        // existing file, so an override replaces the old file rather than
                        // appending to it. Read returns 0 only at end of stream, which ends the
                        // loop. A short final read, say 1000 bytes, is written with exactly that
                        // length.
                        byte[] buffer = new byte[4096];
                        int length;

                        while ((length = br.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            bw.Write(buffer, 0, length);
                        }
                    }
                }
                // Opened only after both using blocks above have closed and flushed the database
                // file.
                using (var fOpenStream = new StreamReader(Android.App.Application.Context.Assets.Open("dbUpdate.txt")))
                {
                    var records = fOpenStream.ReadToEnd().Trim();
                    // Overwrites the key when present and adds it otherwise, leaving exactly one
                    // RailServerdate entry.
                    if (Application.Current.Properties.ContainsKey("RailServerdate"))
                    {
                        Application.Current.Properties["RailServerdate"] = records;
                    }
                    else
                    {
                        Application.Current.Properties.TryAdd("RailServerdate", records);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the whole bundled asset named fileName plus .txt and returns it trimmed; for
        /// fileName "stations" it opens stations.txt. Nothing here catches errors, so a missing
        /// asset throws from Assets.Open to the caller.
        /// </summary>
        public static string FileList(string fileName)
        {
            using (var fOpenStream = new StreamReader(Android.App.Application.Context.Assets.Open(fileName + ".txt")))
            {
                var records = fOpenStream.ReadToEnd().Trim();
                return records;
            }
        }

        /// <summary>
        /// Shows a toast from any thread by posting it to the main looper. IsLengthShort picks the
        /// short duration; otherwise the long one is used. Text beginning with # produces no toast,
        /// the same rule the one-argument overload keeps.
        /// </summary>
        public static void ShowToast(string text, Context cntx, bool IsLengthShort = false)
        {
            if (!text.StartsWith("#"))
            {
                Handler mainHandler = new Handler(Looper.MainLooper);
                Java.Lang.Runnable myRunnable = new Java.Lang.Runnable(() =>
                {
                    ToastLength Length = IsLengthShort ? ToastLength.Short : ToastLength.Long;
                    Android.Widget.Toast.MakeText(cntx, text, Length).Show();
                });
                mainHandler.Post(myRunnable);
            }
        }

        /// <summary>
        /// Runs Process.Data on a thread-pool thread and returns its string; any exception it
        /// throws surfaces at the caller's await. ConfigureAwait(true) resumes on the captured
        /// context, so a caller on the UI thread continues there.
        /// </summary>
        public static async Task<string> processCall(int mode, string data)
        {
            return await Task<string>.Run(() =>
            {
                return Process.Data(mode, data);
            }).ConfigureAwait(true);
        }

        /// <summary>
        /// Toast overload bound to the current activity rather than a passed context. Like the
        /// other overload it ignores text starting with #, and it always uses the long duration.
        /// MainActivity.Current must be set, or the call throws before anything reaches the UI
        /// thread.
        /// </summary>
        public static void ShowToast(string message)
        {
            if (!message.StartsWith("#"))
            {
                var act = MainActivity.Current;
                act.RunOnUiThread(() =>
                {
                    Android.Widget.Toast toast = Android.Widget.Toast.MakeText(act, message, ToastLength.Long);
                    toast.Show();
                });
            }
        }

        /// <summary>
        /// Shows a long snackbar with white text, moved to the top of the screen, with the accent
        /// color as background when isErrorMsg is true. The layout-params cast requires the
        /// snackbar view's LayoutParameters to be FrameLayout.LayoutParams; any other type throws
        /// InvalidCastException on the UI thread.
        /// </summary>
        public static void InitToast(string message, bool isErrorMsg = false)
        {
            var act = MainActivity.Current;
            act.RunOnUiThread(() =>
            {
                // Snackbar.Make walks up from this view to find a parent to attach to, so the
                // relativelayout id must exist in the current activity's layout.
                RelativeLayout relativeLayout = act.FindViewById<RelativeLayout>(Resource.Id.relativelayout);
                Android.Support.Design.Widget.Snackbar snackbar = Android.Support.Design.Widget.Snackbar.Make(relativeLayout, message, Android.Support.Design.Widget.Snackbar.LengthLong);
                View view = snackbar.View;
                if (isErrorMsg)
                {
                    view.SetBackgroundColor(new Color(ContextCompat.GetColor(act, Resource.Color.colorAccent)));
                }
                TextView tv = (TextView)view.FindViewById(Resource.Id.snackbar_text);
                tv.SetTextColor(Color.White);
                FrameLayout.LayoutParams paramsx = (FrameLayout.LayoutParams)view.LayoutParameters;
                paramsx.Gravity = GravityFlags.Top;
                view.LayoutParameters = paramsx;
                snackbar.Show();
            });
        }

        /// <summary>
        /// Guides the user toward usable location. On API 23 and later it first makes sure both
        /// fine and coarse location permissions are granted; once they are, it checks that at least
        /// one of the GPS or network providers is enabled. Older versions check only the providers.
        /// Each gap is handled by a system permission request or by a Yes/No dialog that opens the
        /// matching settings screen; No just closes the dialog.
        /// </summary>
        public static void CheckPermission()
        {
            var activity = MainActivity.Current;
            activity.RunOnUiThread(() =>
            {
                if ((int)Build.VERSION.SdkInt >= 23)
                {
                    // Either permission missing counts as not granted, and both are then requested
                    // together.
                    if (activity.CheckSelfPermission(Manifest.Permission.AccessFineLocation) != Permission.Granted || activity.CheckSelfPermission(Manifest.Permission.AccessCoarseLocation) != Permission.Granted)
                    {
                        // When the platform says a rationale should be shown, the system prompt is
                        // raised directly with request code 1337, and its result goes to the
                        // activity's permission callback. In the other case, which covers both the
                        // first-ever request and a user who chose not to be asked again, the
                        // dialog below sends the user to the app's settings page instead.
                        if (activity.ShouldShowRequestPermissionRationale(Manifest.Permission.AccessFineLocation))
                        {
                            activity.RequestPermissions(new string[] { Manifest.Permission.AccessFineLocation, Manifest.Permission.AccessCoarseLocation }, 1337);
                        }
                        else
                        {
                            // Avoids attaching a dialog to an activity that is already finishing.
                            if (!activity.IsFinishing)
                            {
                                new Android.App.AlertDialog.Builder(activity)
                                    .SetPositiveButton("Yes", (sender, args) =>
                                     {
                                         // NewTask, NoHistory and ExcludeFromRecents keep the
                                         // settings screen out of the app's back stack and the
                                         // recents list once the user leaves it.
                                         Intent intent = new Intent(Android.Provider.Settings.ActionApplicationDetailsSettings);
                                         intent.AddFlags(ActivityFlags.NewTask);
                                         intent.AddFlags(ActivityFlags.NoHistory);
                                         intent.AddFlags(ActivityFlags.ExcludeFromRecents);
                                         // package:<appName> points at this app's details page, so
                                         // appName must match the installed package for the right
                                         // page to open.
                                         Android.Net.Uri uri = Android.Net.Uri.FromParts("package", appName, null);
                                         intent.SetData(uri);
                                         activity.StartActivity(intent);
                                     })
                                    .SetNegativeButton("No", (sender, args) =>
                                    {

                                    })
                                    .SetMessage("Location Permission needed for NearBy & Cab!\nAre u sure want to enable permission?")
                                    .SetTitle("Location Permission")
                                    .Show();
                            }
                        }
                    }
                    else
                    {
                        var lm = (LocationManager)activity.GetSystemService(Context.LocationService);
                        // This if has no braces and governs the whole dialog chain below, so the
                        // dialog appears only when the GPS and network providers are both
                        // disabled.
                        if (!lm.IsProviderEnabled(LocationManager.GpsProvider) && !lm.IsProviderEnabled(LocationManager.NetworkProvider))
                        new Android.App.AlertDialog.Builder(activity)
                                    .SetPositiveButton("Yes", (sender, args) =>
                                    {
                                        Intent intent = new Intent(Android.Provider.Settings.ActionLocationSourceSettings);
                                        intent.AddFlags(ActivityFlags.NewTask);
                                        intent.AddFlags(ActivityFlags.NoHistory);
                                        intent.AddFlags(ActivityFlags.ExcludeFromRecents);
                                        activity.StartActivity(intent);
                                    })
                                    .SetNegativeButton("No", (sender, args) =>
                                    {

                                    })
                                    .SetMessage("Location Permission needed for NearBy & Cabs!\nAre u sure want to enable permission?")
                                    .SetTitle("Location Permission")
                                    .Show();
                    }
                }
                else
                {
                    // Runtimes before API 23 grant permissions at install time, so only provider
                    // state is checked here.
                    var lm = (LocationManager)activity.GetSystemService(Context.LocationService);
                    if (!lm.IsProviderEnabled(LocationManager.GpsProvider) && !lm.IsProviderEnabled(LocationManager.NetworkProvider))
                    {
                        if (!activity.IsFinishing)
                        {
                            new Android.App.AlertDialog.Builder(activity)
                                .SetPositiveButton("Yes", (sender, args) =>
                                 {
                                     Intent intent = new Intent(Android.Provider.Settings.ActionLocationSourceSettings);
                                     intent.AddFlags(ActivityFlags.NewTask);
                                     intent.AddFlags(ActivityFlags.NoHistory);
                                     intent.AddFlags(ActivityFlags.ExcludeFromRecents);
                                     activity.StartActivity(intent);
                                 })
                                .SetNegativeButton("No", (sender, args) =>
                                {

                                })
                                .SetMessage("Location Permission needed for NearBy & Cab!\nAre u sure want to enable permission?")
                                .SetTitle("Location Permission")
                                .Show();
                        }
                    }

                }
            });
        }

        /// <summary>
        /// Reverse-geocodes a coordinate into one comma-separated address string. It returns an
        /// empty string for non-positive coordinates, when geocoding fails or when it finds
        /// nothing, and "Unable to locate" when HasConnection reports no reachable internet.
        /// HasConnection can block for up to two seconds on its socket attempt, so this call can
        /// too.
        /// </summary>
        public static string CheckLocation(double Latitude, double Longitude)
        {
            string address = "";
            // Both values must be strictly positive. A zero or negative latitude or longitude
            // skips the lookup and returns "".
            if (Latitude > 0 && Longitude > 0)
            {
                if (HasConnection())
                {
                    try
                    {
                        // Asks for at most one result and joins its address lines from index 0
                        // through MaxAddressLineIndex inclusive, each followed by ", ".
                        var geo = new Geocoder(MainActivity.Current.ApplicationContext).GetFromLocation(Latitude, Longitude, 1);
                        if (geo != null)
                            if (geo.Count > 0)
                                for (int i = 0; i <= geo[0].MaxAddressLineIndex; i++)
                                    address += geo[0].GetAddressLine(i) + ", ";
                        // Example: lines "Platform 1" and "Main Rd" give "Platform 1, Main Rd, ".
                        // Trim removes the trailing space and Trim(',') the final comma, yielding
                        // "Platform 1, Main Rd". With no lines the empty string stays empty.
                        address = address.Trim().Trim(',');
                    }
                    catch (Exception)
                    {
                        // Any geocoder failure, such as an I/O error from the service, comes back
                        // as an empty address rather than an exception.
                        address = "";
                    }
                }
                else
                {
                    address = "Unable to locate";
                }
            }
            return address;
        }

        /// <summary>
        /// Appends text to a file in the Personal folder, creating the file if absent, and returns
        /// its full path. The writer opens in append mode, so calling with "a" and then "b" leaves
        /// "ab"; nothing is added between the pieces.
        /// </summary>
        public static string SaveText(string filename, string text)
        {
            string path = System.IO.Path.Combine(
                   System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), filename);
            using (StreamWriter outputFile = new StreamWriter(path, true))
            {
                outputFile.Write(text);
                outputFile.Close();
            }
            return path;
        }

        /// <summary>
        /// Schedules a device-waking broadcast to XAlarmListener for a journey alarm. The broadcast
        /// carries a message built from the station codes, a title made of the PNR and train, and
        /// the PNR itself. The alarm id is also the PendingIntent request code, which is what lets
        /// DeleteAlarm find and cancel it.
        /// </summary>
        public static void SetAlarm(DateTime dateTime, alarm alarm)
        {
            MainActivity.Current.RunOnUiThread(() =>
            {
                // alarm.id must convert to an int. A non-numeric value, or one outside Int32
                // range, throws here on the UI thread.
                int id = Convert.ToInt32(alarm.id);
                string message = "Alarm for journey starting from " + alarm.from_station_code + " to " + alarm.to_station_code;
                var intent = new Intent(Android.App.Application.Context, typeof(XAlarmListener));
                intent.PutExtra("message", message);
                intent.PutExtra("title", alarm.alarmpnr + " - " + alarm.train_number + " " + alarm.train_name);
                intent.PutExtra("pnrnumber", alarm.alarmpnr);
                // UpdateCurrent reuses an existing PendingIntent with the same request code and
                // target and replaces its extras. Rescheduling the same id therefore updates the
                // alarm instead of adding a second one.
                var pendingIntent = PendingIntent.GetBroadcast(Android.App.Application.Context, id, intent, PendingIntentFlags.UpdateCurrent);
                var alarmManager = (AlarmManager)Android.App.Application.Context.GetSystemService(Context.AlarmService);
                // The delay is the absolute difference in whole minutes, truncated by the long
                // cast. Example: a time 90.7 minutes ahead gives 90, so the trigger lands 90 × 60
                // × 1000 = 5,400,000 ms after the current elapsed time, up to a minute before
                // dateTime.
                var dif = System.Math.Abs((long)(dateTime - DateTime.Now).TotalMinutes);
                // ElapsedRealtimeWakeup counts time since boot, including sleep, so changes to the
                // wall clock do not move the alarm, and it wakes the device when it fires.
                alarmManager.Set(AlarmType.ElapsedRealtimeWakeup, SystemClock.ElapsedRealtime() + (dif * 60 * 1000), pendingIntent);
            });
        }

        /// <summary>
        /// Cancels journey alarms by rebuilding, for each one, the same XAlarmListener intent and
        /// request code that SetAlarm used. PendingIntent matching ignores extras, so cancellation
        /// depends on the target and the id, not on the message text being unchanged.
        /// </summary>
        public static void DeleteAlarm(List<alarm> alarms)
        {
            MainActivity.Current.RunOnUiThread(() =>
            {
                var alarmManager = (AlarmManager)Android.App.Application.Context.GetSystemService(Context.AlarmService);
                foreach (var al in alarms)
                {
                    int id = Convert.ToInt32(al.id);
                    string message = "Alarm for journey starting from " + al.from_station_code + " to " + al.to_station_code;
                    var intent = new Intent(Android.App.Application.Context, typeof(XAlarmListener));
                    intent.PutExtra("message", message);
                    intent.PutExtra("title", al.alarmpnr + " - " + al.train_number + " " + al.train_name);
                    intent.PutExtra("pnrnumber", al.alarmpnr);
                    // Cancel removes any alarm scheduled with a matching PendingIntent; for an id
                    // with no alarm it changes nothing.
                    var pendingIntent = PendingIntent.GetBroadcast(Android.App.Application.Context, id, intent, PendingIntentFlags.UpdateCurrent);
                    if (pendingIntent != null)
                    {
                        alarmManager.Cancel(pendingIntent);
                    }
                }
            });
        }

        /// <summary>
        /// Registers a circular geofence around the destination, plus a broadcast to
        /// GeoAlarmListener for its transitions. Nothing happens unless the activity's mClient
        /// exists and is connected at the moment the UI-thread action runs. There is no retry, so
        /// the client must be connected before this is called.
        /// </summary>
        public static void SetGeoAlarm(DateTime dateTime, geoalarm alarm)
        {

            var act = MainActivity.Current;
            act.RunOnUiThread(() =>
            {
                if (act.mClient != null)
                {
                    if (act.mClient.IsConnected)
                    {
                        var alId = Convert.ToInt32(alarm.id.ToString());
                        IList<IGeofence> fences = new List<IGeofence>();
                        // The radius is alarm.distance times 1000, in metres as the geofence API
                        // expects, so a distance of 2.5 gives 2500 m. An expiration of -1 means
                        // the fence never expires, and the request id is the alarm id as a string.
                        // Dwell fires after a 1000 ms loitering delay, and enter, dwell and exit
                        // all trigger.
                        fences.Add(new GeofenceBuilder().SetCircularRegion(alarm.latitude, alarm.longitude, (float)(alarm.distance * 1000)).SetExpirationDuration(-1).SetRequestId(alId.ToString()).SetLoiteringDelay(1000).SetTransitionTypes(Android.Gms.Location.Geofence.GeofenceTransitionEnter | Android.Gms.Location.Geofence.GeofenceTransitionDwell | Android.Gms.Location.Geofence.GeofenceTransitionExit).Build());
                        // InitialTriggerEnter makes registration fire an enter event right away if
                        // the device is already inside the circle.
                        var gReq = new GeofencingRequest.Builder().SetInitialTrigger(GeofencingRequest.InitialTriggerEnter).AddGeofences(fences).Build();
                        string message = "This is a alarm for Geofence " + alarm.to_station + " distance " + alarm.distance.ToString();
                        var intent = new Intent(Android.App.Application.Context, typeof(GeoAlarmListener));
                        intent.PutExtra("message", message);
                        intent.PutExtra("title", "Geofence");
                        // The alarm id is also the request code here, matching what DeleteGeoAlarm
                        // rebuilds. OneShot lets this PendingIntent be sent only once.
                        var pendingIntent = PendingIntent.GetBroadcast(Android.App.Application.Context, alId, intent, PendingIntentFlags.OneShot);
                        LocationServices.GeofencingApi.AddGeofences(act.mClient, gReq, pendingIntent);
                    }
                }
            });
        }

        /// <summary>
        /// Removes geofences by rebuilding each alarm's PendingIntent with the same
        /// GeoAlarmListener target and request code and passing it to RemoveGeofences, which drops
        /// the fences registered with that PendingIntent. Like SetGeoAlarm, it does nothing unless
        /// mClient is present and connected.
        /// </summary>
        public static void DeleteGeoAlarm(List<geoalarm> alarms)
        {
            var act = MainActivity.Current;
            act.RunOnUiThread(() =>
            {
                if (act.mClient != null)
                {
                    if (act.mClient.IsConnected)
                    {
                        foreach (var alarm in alarms)
                        {
                            int id = Convert.ToInt32(alarm.id);
                            string message = "This is a alarm for Geofence " + alarm.to_station + " distance " + alarm.distance.ToString();
                            var intent = new Intent(Android.App.Application.Context, typeof(GeoAlarmListener));
                            intent.PutExtra("message", message);
                            intent.PutExtra("title", "Geofence");
                            var pendingIntent = PendingIntent.GetBroadcast(Android.App.Application.Context, id, intent, PendingIntentFlags.Immutable | PendingIntentFlags.OneShot);
                            if (pendingIntent != null)
                            {
                                LocationServices.GeofencingApi.RemoveGeofences(act.mClient, pendingIntent);
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Opens a calendar event editor through a chooser, prefilled with a one-hour event
        /// starting at startTime, an alarm flag, a color, the description, the location and a fixed
        /// time-zone string. The event is saved only if the user confirms it in the calendar app.
        /// </summary>
        public static void CreatEvent(DateTime startTime, string title, string description, string location)
        {
            MainActivity.Current.RunOnUiThread(() =>
            {
                // Java Calendar months are zero-based, hence Month - 1: March (3) becomes 2.
                long start_time = GetDateTimeMS(startTime.Year, startTime.Month - 1, startTime.Day, startTime.Hour, startTime.Minute);
                // Every field comes from startTime.AddHours(1), so rollovers carry over. A start
                // of 31 December 23:30 gives an end of 00:30 on 1 January of the next year.
                long end_time = GetDateTimeMS(startTime.AddHours(1).Year, startTime.AddHours(1).Month - 1, startTime.AddHours(1).Day, startTime.AddHours(1).Hour, startTime.AddHours(1).Minute);
                Intent intent = new Intent(Intent.ActionEdit);
                // Falls back to ActionInsert when no installed activity resolves the edit intent.
                if (intent.ResolveActivity(MainActivity.Current.PackageManager) == null)
                {
                    intent = new Intent(Intent.ActionInsert);
                }
                intent.SetType("vnd.android.cursor.item/event");
                intent.PutExtra(CalendarContract.ExtraEventBeginTime, start_time);
                intent.PutExtra(CalendarContract.ExtraEventEndTime, end_time);
                intent.PutExtra(CalendarContract.EventsColumns.Title, title);
                intent.PutExtra(CalendarContract.EventsColumns.HasAlarm, 1);
                intent.PutExtra("calendar_color", (int)Color.Rgb(158, 1, 26));
                intent.PutExtra(CalendarContract.EventsColumns.Description, description);
                intent.PutExtra(CalendarContract.EventsColumns.EventLocation, location);
                intent.PutExtra(CalendarContract.EventsColumns.EventTimezone, "India");
                MainActivity.Current.StartActivity(Intent.CreateChooser(intent, "Edit Event"));
            });
        }

        /// <summary>
        /// Converts date parts to epoch milliseconds in the device's default time zone, with a
        /// zero-based month as in Java Calendar. The calendar starts at the current instant and
        /// only the day, hour, minute, month and year are overwritten, so the result keeps the
        /// current seconds and milliseconds. Called at 10:15:42.300 for 09:00, it yields
        /// 09:00:42.300 on the given date.
        /// </summary>
        public static long GetDateTimeMS(int yr, int month, int day, int hr, int min)
        {
            Calendar c = Calendar.GetInstance(Java.Util.TimeZone.Default);
            c.Set(CalendarField.DayOfMonth, day);
            c.Set(CalendarField.HourOfDay, hr);
            c.Set(CalendarField.Minute, min);
            c.Set(CalendarField.Month, month);
            c.Set(CalendarField.Year, yr);
            return c.TimeInMillis;
        }

        /// <summary>
        /// Starts a share flow chosen by obj.Type. Type 1 sends an HTML email through a chooser,
        /// type 2 sends plain text to the app with package com.whatsapp, and type 3 opens an SMS
        /// composer. Any other value sends a plain-text email addressed to obj.To. All intents
        /// start from MainActivity.Current on the UI thread.
        /// </summary>
        public static void ShareText(ShareData obj)
        {
            MainActivity.Current.RunOnUiThread(() =>
            {
                if (obj.Type == 1)
                {
                    Intent sharingIntent = new Intent(Intent.ActionSend);
                    if ((sharingIntent != null))
                    {
                        string mailBody = System.Net.WebUtility.UrlEncode(obj.Message);
                        sharingIntent.SetType("text/html");
                        sharingIntent.PutExtra(Intent.ExtraSubject, obj.Subject);
                        // Html.FromHtml turns the markup into styled text, so the receiving app
                        // gets formatting instead of raw tags.
                        sharingIntent.PutExtra(Intent.ExtraText, Android.Text.Html.FromHtml(obj.Message));
                        MainActivity.Current.StartActivity(Intent.CreateChooser(sharingIntent, "Email:"));
                        return;
                    }
                }
                else if (obj.Type == 2)
                {
                    Intent whatsappIntent = new Intent(Intent.ActionSend);
                    // Installation is checked through the launch intent. A null result means the
                    // package is absent, and an empty activity query is treated the same way; both
                    // end in the toast below. When found, obj.Subject is used as the chooser
                    // title.
                    var whatsappPackInfo = MainActivity.Current.ApplicationContext.PackageManager.GetLaunchIntentForPackage("com.whatsapp");
                    if (whatsappPackInfo != null)
                    {
                        var list = MainActivity.Current.ApplicationContext.PackageManager.QueryIntentActivities(whatsappPackInfo, 0);
                        if (list.Count != 0)
                        {
                            whatsappIntent.SetType("text/plain");
                            whatsappIntent.SetPackage("com.whatsapp");
                            whatsappIntent.PutExtra(Intent.ExtraText, obj.Message);
                            MainActivity.Current.StartActivity(Intent.CreateChooser(whatsappIntent, obj.Subject));
                            return;
                        }
                    }
                    ShowToast("Whatsapp is not installed on the device");
                    return;
                }
                else if (obj.Type == 3)
                {
                    // smsto: with no recipient lets the user pick the number, and sms_body
                    // pre-fills the message. No chooser is used, so StartActivity throws
                    // ActivityNotFoundException if no app handles the intent.
                    Android.Net.Uri sms_uri = Android.Net.Uri.Parse("smsto:");
                    Intent sms_intent = new Intent(Intent.ActionSendto, sms_uri);
                    sms_intent.PutExtra("sms_body", obj.Message);
                    MainActivity.Current.StartActivity(sms_intent);
                    return;
                }
                else
                {
                    // Unlike type 1, the body goes in as raw text, and ExtraEmail carries the
                    // single recipient obj.To.
                    Intent emailIntent = new Intent(Intent.ActionSend);
                    if ((emailIntent != null))
                    {
                        string mailBody = System.Net.WebUtility.UrlEncode(obj.Message);
                        emailIntent.SetType("text/plain");
                        emailIntent.PutExtra(Intent.ExtraSubject, obj.Subject);
                        emailIntent.PutExtra(Intent.ExtraText, obj.Message);
                        emailIntent.PutExtra(Intent.ExtraEmail, new string[] { obj.To });
                        MainActivity.Current.StartActivity(Intent.CreateChooser(emailIntent, "Share:"));
                    }
                    return;
                }
            });
        }

        /// <summary>
        /// ActionDial opens the dialer with tel:&lt;phone_number&gt; filled in and leaves placing
        /// the call to the user, so no call permission is involved.
        /// </summary>
        public static void PhoneCall(string phone_number)
        {
            MainActivity.Current.RunOnUiThread(() =>
            {
                Android.Net.Uri uri = Android.Net.Uri.Parse("tel:" + phone_number);
                Intent intent = new Intent(Intent.ActionDial, uri);
                MainActivity.Current.StartActivity(intent);
            });
        }

        /// <summary>
        /// Schedules a one-off broadcast to AlarmListener at dateTime, with the title, the message
        /// and, when mode is "pnrnumber", the PNR taken from data. It works with or without a
        /// current activity. With one, it schedules on the UI thread using the activity as context;
        /// without one, it uses the application context directly.
        /// </summary>
        public static void LocalSchedule(DateTime dateTime, string title, string message, string mode, string data)
        {
            if (MainActivity.Current != null)
            {
                MainActivity.Current.RunOnUiThread(() =>
                {
                    Intent intent = new Intent(MainActivity.Current, typeof(AlarmListener));
                    intent.PutExtra("message", message);
                    intent.PutExtra("title", title);
                    if (mode == "pnrnumber")
                    {
                        intent.PutExtra("pnrnumber", data);
                    }
                    // Request code 0 and the same AlarmListener target make every call produce an
                    // equal PendingIntent. Each new schedule therefore replaces the previous
                    // pending one from this method, and UpdateCurrent swaps in the new extras.
                    PendingIntent pendingIntent = PendingIntent.GetBroadcast(MainActivity.Current, 0, intent, PendingIntentFlags.UpdateCurrent);
                    AlarmManager alarmManager = (AlarmManager)MainActivity.Current.GetSystemService(Context.AlarmService);
                    // The delay is dateTime minus now, in milliseconds. A past dateTime gives a
                    // trigger time that has already elapsed, which the alarm service delivers
                    // right away. ElapsedRealtime does not wake the device, so delivery waits
                    // until the device is awake.
                    alarmManager.Set(AlarmType.ElapsedRealtime, SystemClock.ElapsedRealtime() + Convert.ToInt64((dateTime - DateTime.Now).TotalMilliseconds), pendingIntent);
                });
            }
            else
            {
                var context = Android.App.Application.Context;
                Intent intent = new Intent(context, typeof(AlarmListener));
                intent.PutExtra("message", message);
                intent.PutExtra("title", title);
                if (mode == "pnrnumber")
                {
                    intent.PutExtra("pnrnumber", data);
                }
                PendingIntent pendingIntent = PendingIntent.GetBroadcast(context, 0, intent, PendingIntentFlags.UpdateCurrent);
                AlarmManager alarmManager = (AlarmManager)context.GetSystemService(Context.AlarmService);
                alarmManager.Set(AlarmType.ElapsedRealtime, SystemClock.ElapsedRealtime() + Convert.ToInt64((dateTime - DateTime.Now).TotalMilliseconds), pendingIntent);
            }
        }



        /// <summary>
        /// Reports whether the default network is connected. It uses the activity's application
        /// context when an activity is present and the global application context otherwise. A null
        /// NetworkInfo, meaning no active network, or any exception gives false. Internet
        /// reachability is not tested here; HasConnection adds that.
        /// </summary>
        public static bool HasNetwork()
        {
            try
            {
                Context context = null;
                if (MainActivity.Current != null)
                {
                    context = MainActivity.Current.ApplicationContext;
                }
                else
                {
                    context = Android.App.Application.Context.ApplicationContext;
                }

                NetworkInfo activeNetworkInfo = ((ConnectivityManager)context.GetSystemService(Android.Content.Context.ConnectivityService)).ActiveNetworkInfo;
                return activeNetworkInfo != null && activeNetworkInfo.IsConnected;
            }
            catch
            {
                return false;
            }
        }

        public static bool HasConnection()
        {
            bool result = HasNetwork();
            if (result)
            {
                try
                {
                    new Java.Net.Socket().Connect(new InetSocketAddress("www.google.com", 80), 2000);
                    result = true;
                }
                catch
                {
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Classifies the connection as "wifi", "wimax", or a cellular generation taken from the
        /// telephony network type. With no active network, info is null, and the resulting
        /// exception is caught, giving "Notfound". Any cellular type not listed below also falls
        /// through to "Notfound".
        /// </summary>
        public static string GetNetworkType()
        {
            try
            {
                NetworkInfo info = ((ConnectivityManager)MainActivity.Current.ApplicationContext.GetSystemService(Android.Content.Context.ConnectivityService)).ActiveNetworkInfo;
                if (info.Type == Android.Net.ConnectivityType.Wifi)
                {
                    return "wifi";
                }
                if (info.Type == Android.Net.ConnectivityType.Wimax)
                {
                    return "wimax";
                }

                // Once Wi-Fi and WiMAX are ruled out, the generation comes from the telephony
                // network type, not from the active connection info.
                var telephonyManager = (TelephonyManager)MainActivity.Current.ApplicationContext.GetSystemService(Android.Content.Context.TelephonyService);
                switch (telephonyManager.NetworkType)
                {
                    case NetworkType.Gprs:
                    case NetworkType.Edge:
                    case NetworkType.Cdma:
                    case NetworkType.OneXrtt:
                    case NetworkType.Iden:
                        return "2g";
                    case NetworkType.Umts:
                    case NetworkType.Evdo0:
                    case NetworkType.EvdoA:
                    case NetworkType.Hsdpa:
                    case NetworkType.Hsupa:
                    case NetworkType.Hspa:
                    case NetworkType.EvdoB:
                    case NetworkType.Ehrpd:
                    case NetworkType.Hspap:
                        return "3g";
                    case NetworkType.Lte:
                        return "4g";
                    default:
                        return "Notfound";
                }
            }
            catch
            {
                return "Notfound";
            }
        }

        #region Ads Related
        /// <summary>
        /// Shows the shared interstitial only when it exists and has finished loading. It then
        /// stamps adLoadedTime with the same 330-minute-shifted clock that PreLoadFullAd compares
        /// against.
        /// </summary>
        public static void LoadFullAd(string id)
        {
            MainActivity.Current.RunOnUiThread(() =>
            {
                if (interstitialAd != null && interstitialAd.IsLoaded)
                {
                    interstitialAd.Show();
                    adLoadedTime = DateTime.UtcNow.AddMinutes(330);
                }
            });
        }

        public static void PreLoadFullAd()
        {

            // Seconds since the last show. Example: an ad shown at 12:00:00 and checked at
            // 12:03:20 gives 200 seconds, because both stamps carry the same shift; that clears
            // the default 180-second wait.
            var seconds = System.Math.Abs((DateTime.UtcNow.AddMinutes(330) - adLoadedTime).TotalSeconds);
            int AdRetry = 180;
            // The AdRetry property replaces the 180-second default. It must hold an integer
            // string, since int.Parse throws FormatException otherwise.
            if (Application.Current.Properties.ContainsKey("AdRetry"))
            {
                AdRetry = int.Parse(Application.Current.Properties["AdRetry"].ToString());
            }
            if (seconds >= AdRetry)
            {
                MainActivity.Current.RunOnUiThread(() =>
                {

                    // Next(1, 3) draws 1 or 2. Both branches call BindAdmobInterstitialAd, so the
                    // draw does not change what loads.
                    var loader = new System.Random().Next(1, 2 + 1);
                    if (loader == 1)
                    {
                        BindAdmobInterstitialAd();
                    }
                    else
                    {
                        BindAdmobInterstitialAd();
                    }
                });
            }
        }

        /// <summary>
        /// Loads the banner ad. As in PreLoadFullAd, the random draw picks between branches that
        /// make the same call.
        /// </summary>
        public static void LoadBannerAd(View view)
        {
            var loader = new System.Random().Next(1, 2 + 1);
            if (loader == 1)
            {
                BindAdmobBannerAd(view);
            }
            else
            {
                BindAdmobBannerAd(view);
            }
        }

        /// <summary>
        /// Inserts a native express ad into the given view. Both random branches call
        /// BindAdmobNativeAd.
        /// </summary>
        public static void LoadNativeAd(View view)
        {
            var loader = new System.Random().Next(1, 2 + 1);
            if (loader == 1)
            {
                BindAdmobNativeAd(view);
            }
            else
            {
                BindAdmobNativeAd(view);
            }
        }

        /// <summary>
        /// Loads a banner into the AdView with id lystooltip found on the current activity, not
        /// inside the view argument. If no such view exists, ad is null, the listener assignment
        /// throws, and the catch reports the error through LogException instead of letting it
        /// propagate.
        /// </summary>
        public static void BindAdmobBannerAd(View view)
        {
            try
            {
                AdView ad = MainActivity.Current.FindViewById<AdView>(Resource.Id.lystooltip);
                AdmobBannerListener listen = new AdmobBannerListener(ad);
                ad.AdListener = listen;
                AdRequest.Builder adRequest1 = new AdRequest.Builder();
                ad.LoadAd(adRequest1.Build());

            }
            catch (Exception ex)
            {
                LogException("NativeHelper BindAdmobBannerAd", ex);
            }
        }

        /// <summary>
        /// Creates a medium-rectangle native express ad, starts its load and appends it to the
        /// LinearLayout lystooltip inside view. Unlike the banner binder, nothing is caught here,
        /// so a missing layout throws to the caller.
        /// </summary>
        public static void BindAdmobNativeAd(View view)
        {
            LinearLayout layout = view.FindViewById<LinearLayout>(Resource.Id.lystooltip);
            Android.Gms.Ads.NativeExpressAdView ad = new NativeExpressAdView(MainActivity.Current);
            ad.AdSize = AdSize.MediumRectangle;
            ad.AdUnitId = ("YOUR_ADMOB_NATIVE_AD_UNIT_ID");
            AdmobNativeListener listen = new AdmobNativeListener(ad);
            ad.AdListener = listen;
            AdRequest.Builder adRequest1 = new AdRequest.Builder();
            ad.LoadAd(adRequest1.Build());
            // -1 and -2 are MatchParent and WrapContent: the ad takes the full width, and its
            // height fits the ad.
            ad.LayoutParameters = new ViewGroup.LayoutParams(-1, -2);
            layout.AddView(ad);
        }
        public static void BindFacebookNativeAd(View view)
        {

        }

        /// <summary>
        /// Creates the shared interstitial and its listener only on first use, then sends a fresh
        /// load request on every call. LoadFullAd shows it once IsLoaded turns true.
        /// </summary>
        public static void BindAdmobInterstitialAd()
        {

            if (interstitialAd == null)
            {
                interstitialAd = new InterstitialAd(MainActivity.Current.ApplicationContext);
                interstitialAd.AdUnitId = ("YOUR_ADMOB_INTERSTITIAL_AD_UNIT_ID");
                AdmobInterstitialListener listen = new AdmobInterstitialListener(interstitialAd);
                interstitialAd.AdListener = listen;
            }
            AdRequest.Builder adRequest1 = new AdRequest.Builder();
            interstitialAd.LoadAd(adRequest1.Build());

        }

        public static void BindFacebookInterstitialAd()
        {

        }
        #endregion

        /// <summary>
        /// Sets up the WebView with id webView inside view and loads content. Without url, it loads
        /// the bundled www/index.html with file-URL access on and JavaScriptListener exposed as
        /// JSBridge. With url, it turns on zoom and wide-viewport settings, blocks network images,
        /// exposes MyJavaScriptListener as JSBridge, and loads a web address, a bundled image or a
        /// local file.
        /// </summary>
        public static void BindWebView(View view, string url = null)
        {
            WebView webView = view.FindViewById<WebView>(Resource.Id.webView);
            webView.Settings.DomStorageEnabled = true;
            webView.Settings.JavaScriptEnabled = true;
            webView.Settings.AllowFileAccess = true;
            webView.Settings.AllowContentAccess = true;
            // AllowFileAccessFromFileURLs and AllowUniversalAccessFromFileURLs are true only for
            // the bundled page, which lets its scripts reach other files; for an explicit url both
            // are false. Versions below 16 skip these two settings.
            if ((int)Build.VERSION.SdkInt >= 16)
            {
                bool bundledPage = string.IsNullOrEmpty(url);
                webView.Settings.AllowFileAccessFromFileURLs = bundledPage;
                webView.Settings.AllowUniversalAccessFromFileURLs = bundledPage;
            }
            webView.SetWebViewClient(new WebViewListener());
            webView.SetWebChromeClient(new WebChromeListener());
            if (!string.IsNullOrEmpty(url))
            {
                webView.SetInitialScale(1);
                webView.Settings.BuiltInZoomControls = true;
                webView.Settings.SetSupportZoom(true);
                // TextZoom 115 scales page text to 115 percent.
                webView.Settings.TextZoom = 115;
                webView.Settings.LoadWithOverviewMode = true;
                webView.Settings.UseWideViewPort = true;
                // BlockNetworkImage stops images from loading over the network; the setting does
                // not cover local images.
                webView.Settings.BlockNetworkImage = true;
                // Both branches expose MyJavaScriptListener as JSBridge; API 19 and later also
                // zoom in one step first.
                if ((int)Build.VERSION.SdkInt >= 19)
                {
                    webView.ZoomIn();
                    webView.AddJavascriptInterface(new MyJavaScriptListener(), "JSBridge");
                }
                else
                {
                    webView.AddJavascriptInterface(new MyJavaScriptListener(), "JSBridge");
                }
                // Lower-casing is used only for matching. The original url is what gets loaded, so
                // case-sensitive paths keep their case.
                string contentUrl = url.ToLower();
                if (contentUrl.Contains("http://") || contentUrl.Contains("https://") || contentUrl.Contains("goo.gl/"))
                {
                    if (!contentUrl.Contains("http"))
                    {
                        webView.LoadUrl("http://" + url);
                    }
                    else
                    {
                        webView.LoadUrl(url);
                    }
                }
                else
                {
                    var isLoaded = false;
                    if (contentUrl.Contains(".png") || contentUrl.Contains(".jpg"))
                    {
                        try
                        {
                            Android.App.Application.Context.Assets.Open("www/" + url);
                            isLoaded = true;
                            string html = $"<html><body><img src='{url}' style='width:100%;'/></body></html>";
                            webView.LoadDataWithBaseURL("file:///android_asset/www/", html, "text/html", "UTF-8", null);
                        }
                        catch (Exception) { }
                    }
                    else if (System.IO.File.Exists(url))
                    {
                        // A path that exists in device storage loads directly through a file URL.
                        isLoaded = true;
                        webView.LoadUrl($"file:///{url}");
                    }
                    if (!isLoaded)
                    {
                        // Reached when neither branch loaded anything, for example for an unknown
                        // extension or an absent file.
                        webView.LoadData("<html><body><center><h2>Unable to load requested file</h2></center></body></html>", "text/html", "UTF-8");
                    }
                }
            }
            else
            {
                if ((int)Build.VERSION.SdkInt >= 19)
                {
                    webView.AddJavascriptInterface(new JavaScriptListener(), "JSBridge");
                }
                else
                {
                    webView.AddJavascriptInterface(new JavaScriptListener(), "JSBridge");
                }
                webView.LoadUrl($"file:///android_asset/www/{"index.html"}");
            }
        }

        #region Event Reporting Functions
        /// <summary>
        /// Sends an App Center analytics event named ItemName off the calling thread and, for
        /// successful results, advances the counter that drives the recommentLayout prompt. When
        /// showAd is true, ItemResult must not be null, since Contains is called on it.
        /// </summary>
        public static void LogFireAnalytics(string ItemId, string ItemName, string DeviceVersion, string AppVersion, string ItemData, string ItemResult, bool showAd = true)
        {
            if (AppCenter.Configured)
            {
                Task.Run(() =>
                {
                    Dictionary<string, string> properties = new Dictionary<string, string>();
                    properties.Add("DeviceVersion", DeviceVersion);
                    properties.Add("AppVersion", AppVersion);
                    properties.Add("PostData", ItemData);
                    properties.Add("ItemResult", ItemResult);
                    Analytics.TrackEvent(ItemName, properties);
                });
            }
            // A result containing Status":false counts as a failure: it is neither counted nor
            // prompts. Calls with showAd false skip counting too.
            if (showAd && !ItemResult.Contains("Status\":false"))
            {
                // While ReviewCheck is absent, the counter runs toward a threshold of 25, or the
                // integer held in ReviewRetry. Example with 25: the first 25 successes raise
                // successCount from 0 to 25, and the 26th sees 25 >= 25, resets the counter to 0
                // and shows the prompt.
                if (!Application.Current.Properties.ContainsKey("ReviewCheck"))
                {
                    int attemptsReq = 25;
                    if (Application.Current.Properties.ContainsKey("ReviewRetry"))
                    {
                        attemptsReq = int.Parse(Application.Current.Properties["ReviewRetry"].ToString());
                    }
                    if (successCount >= attemptsReq)
                    {
                        successCount = 0;
                        try
                        {
                            // The try covers only posting the runnable. An exception from setting
                            // HomeFragment.recommentLayout's Visibility happens later on the main
                            // thread, outside this catch.
                            Handler mainHandler = new Handler(Looper.MainLooper);
                            Java.Lang.Runnable myRunnable = new Java.Lang.Runnable(() =>
                            {

                                HomeFragment.recommentLayout.Visibility = ViewStates.Visible;

                            });
                            mainHandler.Post(myRunnable);

                        }
                        catch (Exception ex)
                        {
                            NativeHelper.LogException("NativeHelper LogFireAnalytics", ex);
                        }
                    }
                    else
                    {
                        successCount = successCount + 1;
                    }
                }
                else
                {
                    // Once ReviewCheck exists, the prompt is never shown from here, but successes
                    // still raise the counter.
                    successCount = successCount + 1;
                }
            }
        }
        /// <summary>
        /// Reports ex to App Center Crashes off the calling thread, splitting message into
        /// properties of at most 125 characters each. A message of up to 125 characters goes into
        /// one "Message" property; longer text becomes "Message 0", "Message 1" and so on.
        /// </summary>
        public static void LogException(string message, Exception ex)
        {
            if (AppCenter.Configured)
            {
                Task.Run(() =>
                {
                    Dictionary<string, string> properties = new Dictionary<string, string>();
                    var maxMsgSize = 125;
                    var maxMsgCount = 20;
                    // Example: a 300-character message gives quotient 2 and remainder 50. "Message
                    // 0" holds characters 0–124, "Message 1" 125–249 and "Message 2" the last 50.
                    // At exactly 250 characters the remainder is 0, so only two pieces are added.
                    var remainder = message.Length % maxMsgSize;

                    if (message.Length > maxMsgSize)
                    {
                        double quotient2 = (double)message.Length / (double)maxMsgSize;
                        var quotient = (int)quotient2;
                        var myStr = 0;
                        // At 2625 characters or more the quotient exceeds 20, so only the first 20
                        // full pieces, 2500 characters, are kept; the rest is not sent.
                        if (quotient > maxMsgCount)
                        {
                            for (int i = 0; i < maxMsgCount; i++)
                            {
                                properties.Add("Message " + i.ToString(), message.Substring(myStr, maxMsgSize));
                                myStr = myStr + maxMsgSize;
                            }
                        }
                        else
                        {
                            for (int i = 0; i < quotient; i++)
                            {
                                properties.Add("Message " + i.ToString(), message.Substring(myStr, maxMsgSize));
                                myStr = myStr + maxMsgSize;
                            }
                            if (remainder > 0)
                            {
                                properties.Add("Message " + quotient.ToString(), message.Substring(myStr, remainder));
                            }
                        }
                    }
                    else
                    {
                        properties.Add("Message", message);
                    }
                    Crashes.TrackError(ex, properties);
                });
            }
        }
        #endregion

        public static void PushAsync()
        {

        }

        /// <summary>
        /// True when the first non-whitespace character is [ or {. The IsNullOrWhiteSpace test must
        /// come first: it avoids a NullReferenceException for null and stops Substring(0, 1) from
        /// throwing on an empty trimmed string. Example: "  {"a":1}" is true, while "null" and
        /// "&lt;x/&gt;" are false. Only the opening character is checked, so "{oops" also passes.
        /// </summary>
        public static bool IsJson(string jsonData)
        {
            return !string.IsNullOrWhiteSpace(jsonData) && jsonData.Trim().Substring(0, 1).IndexOfAny(new char[] { '[', '{' }) == 0;
        }

        /// <summary>
        /// Ids of the weekMon through weekSun views in that order, so index 0 is weekMon and index
        /// 6 is weekSun.
        /// </summary>
        public static int[] runsday()
        {
            return new int[] { Resource.Id.weekMon, Resource.Id.weekTue, Resource.Id.weekWed, Resource.Id.weekThu, Resource.Id.weekFri, Resource.Id.weekSat, Resource.Id.weekSun };
        }

        /// <summary>
        /// Resolves the home selection labels from string resources on every call, so the result
        /// follows the current locale; the array keeps the order written here.
        /// </summary>
        public static string[] HomeSelectionString()
        {
            return new string[]{ Android.App.Application.Context.Resources.GetString(Resource.String.AC),  Android.App.Application.Context.Resources.GetString(Resource.String.Accomodation), Android.App.Application.Context.Resources.GetString(Resource.String.Bank),
            Android.App.Application.Context.Resources.GetString(Resource.String.Bugging),Android.App.Application.Context.Resources.GetString(Resource.String.Bugs), Android.App.Application.Context.Resources.GetString(Resource.String.Bus),
            Android.App.Application.Context.Resources.GetString(Resource.String.Car),   Android.App.Application.Context.Resources.GetString(Resource.String.Clinic),
            Android.App.Application.Context.Resources.GetString(Resource.String.Delay), Android.App.Application.Context.Resources.GetString(Resource.String.fastfood),  Android.App.Application.Context.Resources.GetString(Resource.String.Hospital),
            Android.App.Application.Context.Resources.GetString(Resource.String.Hostel),
            Android.App.Application.Context.Resources.GetString(Resource.String.Hotel), Android.App.Application.Context.Resources.GetString(Resource.String.Local), Android.App.Application.Context.Resources.GetString(Resource.String.Non_AC),
            Android.App.Application.Context.Resources.GetString(Resource.String.Petrol), Android.App.Application.Context.Resources.GetString(Resource.String.restaurant), Android.App.Application.Context.Resources.GetString(Resource.String.Selection2),Android.App.Application.Context.Resources.GetString(Resource.String.Selection1), Android.App.Application.Context.Resources.GetString(Resource.String.Stations),
            Android.App.Application.Context.Resources.GetString(Resource.String.Atm),Android.App.Application.Context.Resources.GetString(Resource.String.ATMPlace),Android.App.Application.Context.Resources.GetString(Resource.String.Attraction),Android.App.Application.Context.Resources.GetString(Resource.String.Attractions),
            Android.App.Application.Context.Resources.GetString(Resource.String.Banks), Android.App.Application.Context.Resources.GetString(Resource.String.Banksplace), Android.App.Application.Context.Resources.GetString(Resource.String.Bars), 
            Android.App.Application.Context.Resources.GetString(Resource.String.BarsPlace),Android.App.Application.Context.Resources.GetString(Resource.String.Car_Repair),
            Android.App.Application.Context.Resources.GetString(Resource.String.Car_RepairPlace),Android.App.Application.Context.Resources.GetString(Resource.String.Car_Wash),Android.App.Application.Context.Resources.GetString(Resource.String.Car_WashPlace)
            };
        }

        /// <summary>
        /// Drawable ids for the home selection buttons in a fixed order; button_non_ac appears
        /// twice.
        /// </summary>
        public static int[] HomeSelectionImage()
        {
            return new int[] { Resource.Drawable.buttonac, Resource.Drawable.button_hotel, Resource.Drawable.button_bank, Resource.Drawable.button_non_ac,
                Resource.Drawable.button_tea, Resource.Drawable.buttonlocal,Resource.Drawable.button_bus, Resource.Drawable.buttoncar,
                Resource.Drawable.buttondoctor, Resource.Drawable.button_hospital,Resource.Drawable.button_delay, Resource.Drawable.buttonhostel,
                Resource.Drawable.buttonhotel, Resource.Drawable.button_petrol, Resource.Drawable.button_restaurant,Resource.Drawable.button_non_ac
            };
        }

        /// <summary>
        /// Builds the nearby-category list fresh on each call. Each entry pairs a localized name
        /// with a drawable id and a hex color string in Clr. Several entries share a drawable or a
        /// color.
        /// </summary>
        public static List<NearByObject> NearByData()
        {
            return new List<NearByObject>() {
                new NearByObject(){Name= Android.App.Application.Context.Resources.GetString(Resource.String.Airport), ResId = Resource.Drawable.button_airport,Clr ="#ffa07a"},
                new NearByObject(){Name= Android.App.Application.Context.Resources.GetString(Resource.String.Amusement_Park), ResId = Resource.Drawable.button_amusement,Clr ="#365a7c"},
                new NearByObject(){Name= Android.App.Application.Context.Resources.GetString(Resource.String.Aquarium), ResId = Resource.Drawable.button_aquarium,Clr ="#faebd7"},
                new NearByObject(){Name= Android.App.Application.Context.Resources.GetString(Resource.String.Art_Gallery), ResId = Resource.Drawable.button_atm,Clr ="#5f9ea0"},

                new NearByObject(){Name= Android.App.Application.Context.Resources.GetString(Resource.String.ATM), ResId = Resource.Drawable.button_bus,Clr ="#66bde5"},
                new NearByObject(){Name= Android.App.Application.Context.Resources.GetString(Resource.String.Bakery), ResId = Resource.Drawable.button_bakery,Clr ="#add8e6"},
                new NearByObject(){Name= Android.App.Application.Context.Resources.GetString(Resource.String.Bank), ResId = Resource.Drawable.button_bank,Clr ="#d3d3d3"},
                new NearByObject(){Name= Android.App.Application.Context.Resources.GetString(Resource.String.Bar), ResId = Resource.Drawable.button_bar,Clr ="#FFCA4F"},
                new NearByObject(){Name= Android.App.Application.Context.Resources.GetString(Resource.String.Bicycle_Store), ResId = Resource.Drawable.button_bicycle,Clr ="#1ac2ff"},
                new NearByObject(){Name= Android.App.Application.Context.Resources.GetString(Resource.String.Books_shop), ResId = Resource.Drawable.button_bookshop,Clr ="#add8e6"},
                new NearByObject(){Name= Android.App.Application.Context.Resources.GetString(Resource.String.BusStop), ResId = Resource.Drawable.button_bus_station,Clr ="#faebd7"},
                new NearByObject(){Name= Android.App.Application.Context.Resources.GetString(Resource.String.BusStation), ResId = Resource.Drawable.buttonbus,Clr ="#2f4f4f"},
                new NearByObject(){Name= Android.App.Application.Context.Resources.GetString(Resource.String.Cafe), ResId = Resource.Drawable.button_cafe,Clr ="#6c8fac"},
                new NearByObject(){Name= Android.App.Application.Context.Resources.GetString(Resource.String.Car_Rental), ResId = Resource.Drawable.button_carrental,Clr ="#e6b800"},
                new NearByObject(){Name= Android.App.Application.Context.Resources.GetString(Resource.String.Doctor), ResId = Resource.Drawable.buttondoctor,Clr ="#deb887"},
                new NearByObject(){Name= Android.App.Application.Context.Resources.GetString(Resource.String.Pharmacy), ResId = Resource.Drawable.button_pharmacy,Clr ="#add8e6"},
                new NearByObject(){Name= Android.App.Application.Context.Resources.GetString(Resource.String.Fire_Station), ResId = Resource.Drawable.button_firestation,Clr ="#708090"},
                new NearByObject(){Name= Android.App.Application.Context.Resources.GetString(Resource.String.Hospital), ResId = Resource.Drawable.button_hospital,Clr ="#b22222"},
                new NearByObject(){Name= Android.App.Application.Context.Resources.GetString(Resource.String.Insurance), ResId = Resource.Drawable.button_insurance,Clr ="#5354A4"},
                new NearByObject(){Name= Android.App.Application.Context.Resources.GetString(Resource.String.Lodging), ResId = Resource.Drawable.buttonhotel,Clr ="#deb887"},
                new NearByObject(){Name= Android.App.Application.Context.Resources.GetString(Resource.String.Other), ResId = Resource.Drawable.button_other,Clr ="#deb887"},
                new NearByObject(){Name= Android.App.Application.Context.Resources.GetString(Resource.String.ParkingPlace), ResId = Resource.Drawable.button_parking,Clr ="#e27e6a"},
                new NearByObject(){Name= Android.App.Application.Context.Resources.GetString(Resource.String.Park), ResId = Resource.Drawable.button_park,Clr ="#e27e6a"},
                new NearByObject(){Name= Android.App.Application.Context.Resources.GetString(Resource.String.Post_Office), ResId = Resource.Drawable.button_post,Clr ="#add8e6"},
                new NearByObject(){Name= Android.App.Application.Context.Resources.GetString(Resource.String.Post_Box), ResId = Resource.Drawable.button_postbox,Clr ="#bdb76b"},
                new NearByObject(){Name= Android.App.Application.Context.Resources.GetString(Resource.String.PlumberNameContact), ResId = Resource.Drawable.button_plumber,Clr ="#ffb866"},
                new NearByObject(){Name= Android.App.Application.Context.Resources.GetString(Resource.String.Police), ResId = Resource.Drawable.button_police_station,Clr ="#696969"},
                new NearByObject(){Name= Android.App.Application.Context.Resources.GetString(Resource.String.fastfood), ResId = Resource.Drawable.button_restaurant,Clr ="#f08080"},
                new NearByObject(){Name= Android.App.Application.Context.Resources.GetString(Resource.String.restaurant), ResId = Resource.Drawable.button_kitchen,Clr ="#3e5c75"},
                new NearByObject(){Name= Android.App.Application.Context.Resources.GetString(Resource.String.RestaurantText), ResId = Resource.Drawable.button_kitchen,Clr ="#faebd7"},
                new NearByObject(){Name= Android.App.Application.Context.Resources.GetString(Resource.String.RestaurantMealName2), ResId = Resource.Drawable.button_restaurant,Clr ="#d3d3d3"},
                new NearByObject(){Name= Android.App.Application.Context.Resources.GetString(Resource.String.RestaurantMealName3), ResId = Resource.Drawable.button_restaurant,Clr ="#faebd7"},
                new NearByObject(){Name= Android.App.Application.Context.Resources.GetString(Resource.String.Taxi_stand), ResId = Resource.Drawable.button_taxistand,Clr ="#ff6347"},
                new NearByObject(){Name= Android.App.Application.Context.Resources.GetString(Resource.String.Theater), ResId = Resource.Drawable.button_theater,Clr ="#d3d7ff"},
                new NearByObject(){Name= Android.App.Application.Context.Resources.GetString(Resource.String.toilet), ResId = Resource.Drawable.button_lavatory,Clr ="#4682b4"},
                new NearByObject(){Name= Android.App.Application.Context.Resources.GetString(Resource.String.Zoo), ResId = Resource.Drawable.button_zoo,Clr ="#ee82ee"},
                new NearByObject(){Name= Android.App.Application.Context.Resources.GetString(Resource.String.Washing), ResId = Resource.Drawable.button_store_washing,Clr ="#3cb371"},
                new NearByObject(){Name= Android.App.Application.Context.Resources.GetString(Resource.String.Compressing), ResId = Resource.Drawable.button_store_computer,Clr ="#f5f5f5"},
                new NearByObject(){Name= Android.App.Application.Context.Resources.GetString(Resource.String.Cycle), ResId = Resource.Drawable.button_store_cycle,Clr ="#87cefa"},
                new NearByObject(){Name= Android.App.Application.Context.Resources.GetString(Resource.String.Drinking), ResId = Resource.Drawable.button_store_drinking,Clr ="#6495ed"},
                new NearByObject(){Name= Android.App.Application.Context.Resources.GetString(Resource.String.Electronic), ResId = Resource.Drawable.button_store_electronic,Clr ="#add8e6"},
                new NearByObject(){Name= Android.App.Application.Context.Resources.GetString(Resource.String.Furniture), ResId = Resource.Drawable.button_restaurant,Clr ="#db7093"},
                new NearByObject(){Name= Android.App.Application.Context.Resources.GetString(Resource.String.HomeBettee), ResId = Resource.Drawable.button_bank,Clr ="#82e3da"},
                new NearByObject(){Name= Android.App.Application.Context.Resources.GetString(Resource.String.Hotels), ResId = Resource.Drawable.button_airport,Clr = "#faebd7"},
                new NearByObject(){Name= Android.App.Application.Context.Resources.GetString(Resource.String.Miscellaneous), ResId = Resource.Drawable.button_airport,Clr = "#5f9ea0"},
                new NearByObject(){Name= Android.App.Application.Context.Resources.GetString(Resource.String.Petrole), ResId = Resource.Drawable.button_petrol,Clr = "#008000"},
                new NearByObject(){Name= Android.App.Application.Context.Resources.GetString(Resource.String.statione), ResId = Resource.Drawable.button_bus_station,Clr ="#d3d3d3"},
                new NearByObject(){Name= Android.App.Application.Context.Resources.GetString(Resource.String.Store), ResId = Resource.Drawable.button_grocery_store,Clr = "#fafad2"},
                new NearByObject(){Name= Android.App.Application.Context.Resources.GetString(Resource.String.Train_Station), ResId = Resource.Drawable.button_trainstation,Clr ="#add8e6"},
                new NearByObject(){Name= Android.App.Application.Context.Resources.GetString(Resource.String.StoreWindows), ResId = Resource.Drawable.button_shopping,Clr = "#f6a488"},
                new NearByObject(){Name= Android.App.Application.Context.Resources.GetString(Resource.String.StorejewelryServices), ResId = Resource.Drawable.button_trainstation,Clr ="#add8e6"},
                new NearByObject(){Name= Android.App.Application.Context.Resources.GetString(Resource.String.Subway), ResId = Resource.Drawable.button_subway,Clr ="#5f9ea0"},
                new NearByObject(){Name= Android.App.Application.Context.Resources.GetString(Resource.String.Restro), ResId = Resource.Drawable.button_restaurant,Clr ="#faebd7"},
                new NearByObject(){Name= Android.App.Application.Context.Resources.GetString(Resource.String.Tooltip_Text), ResId = Resource.Drawable.ImageCrossbtn,Clr = "#fa6b72"},
            };
        }

        /// <summary>
        /// Cab labels resolved from string resources; CabsSelectionImage returns three drawables in
        /// the same three positions.
        /// </summary>
        public static string[] CabsSelectionString()
        {
            return new string[] { Android.App.Application.Context.Resources.GetString(Resource.String.OlaText),
            Android.App.Application.Context.Resources.GetString(Resource.String.UberText),Android.App.Application.Context.Resources.GetString(Resource.String.GrabeText)};
        }

        public static int[] CabsSelectionImage()
        {
            return new int[] { Resource.Drawable.ola, Resource.Drawable.uberblack, Resource.Drawable.grab };
        }

        #region Advance Update
        /// <summary>
        /// Shows the update banner and makes it pulse when the stored store version is greater than
        /// the app version. Both versions come from application properties; the dots are removed
        /// and the results compared as integers: "2.4.1" becomes 241 and "2.3.9" becomes 239, so
        /// 241 &gt; 239 shows the banner. Both values must contain only digits and dots, or
        /// Convert.ToInt32 throws on the UI thread.
        /// </summary>
        public static void ShowUpdateText(TextView updateText, LinearLayout updatteView)
        {
            var act = MainActivity.Current;
            act.RunOnUiThread(() =>
            {
                // If either property is absent nothing changes, and the banner keeps the
                // visibility its layout gave it.
                if (Application.Current.Properties.ContainsKey("storeapp_version") && Application.Current.Properties.ContainsKey("appVersionValue"))
                {
                    int _storeVer = Convert.ToInt32(Application.Current.Properties["storeapp_version"].ToString().Replace(".", string.Empty));
                    int _appVer = Convert.ToInt32(Application.Current.Properties["appVersionValue"].ToString().Replace(".", string.Empty));
                    if (_storeVer > _appVer)
                    {
                        updatteView.Visibility = ViewStates.Visible;
                        // Alpha animates from 0.3 to 1 over 500 ms and back again, repeating
                        // without end, so the text pulses until its animation is cleared.
                        Animation mAnimation = new AlphaAnimation(0.3f, 1f);
                        mAnimation.Duration = 500;
                        mAnimation.RepeatCount = Animation.Infinite;
                        mAnimation.RepeatMode = RepeatMode.Reverse;
                        updateText.StartAnimation(mAnimation);
                        var verCode = act.PackageManager.GetPackageInfo(act.PackageName, 0).VersionCode;
                        updateText.Text = act.GetString(Resource.String.updatestr);
                    }
                }
            });
        }

        /// <summary>
        /// Opens the URL stored in the PlayStoreURl string resource with ActionView, leaving the
        /// choice of handling app to the system.
        /// </summary>
        public static void GoTOPlayStore()
        {
            var act = MainActivity.Current;
            act.RunOnUiThread(() =>
            {
                Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(act.GetString(Resource.String.PlayStoreURl)));
                act.StartActivity(intent);
            });
        }

        #endregion
    }
}
