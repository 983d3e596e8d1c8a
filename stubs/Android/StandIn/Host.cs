// Stand-in runtime part: the device's state — the app context, the activity stack, open dialogs, the focused
// view, receivers, alarms, notifications, the location and geofences — and what the app sent out (toasts,
// intents to other apps, web loads, scripts), kept for the screen print and for tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Views;

namespace AndroidStandIn
{
    internal interface ILayoutPass
    {
        void PerformLayoutPass();
    }

    internal static class Host
    {
        internal static UiThread Ui;
        static Context appContext;
        internal static Type LauncherType;
        internal static string DataDirOverride;
        internal const int MaxItemViews = 300;
        internal static readonly object Gate = new object();

        internal static readonly List<Activity> Activities = new List<Activity>();
        internal static readonly List<Dialog> Dialogs = new List<Dialog>();
        internal static readonly List<string> Toasts = new List<string>();
        internal static readonly List<Intent> Intents = new List<Intent>();
        internal static readonly List<Notification> Notifications = new List<Notification>();
        internal static readonly List<(string tag, int id, Notification n)> ActiveNotifications = new List<(string, int, Notification)>();
        internal static readonly List<string> WebLoads = new List<string>();
        internal static readonly List<string> Images = new List<string>();
        internal static readonly List<Exception> Crashes = new List<Exception>();
        internal static int Mark; // sequence number of the last user action
        internal static readonly List<(int seq, string text)> Events = new List<(int, string)>();

        internal static void Reset()
        {
            Ui = null; appContext = null; LauncherType = null; FocusedView = null;
            lock (Gate)
            {
                Activities.Clear(); Dialogs.Clear(); Toasts.Clear(); Intents.Clear(); Notifications.Clear(); ActiveNotifications.Clear();
                WebLoads.Clear(); Images.Clear(); Crashes.Clear(); Events.Clear(); localReceivers.Clear(); globalReceivers.Clear();
                alarms.Clear(); locationListeners.Clear(); fusedListeners.Clear(); geofences.Clear(); location = null; dirty.Clear(); layoutScheduled = false;
            }
            manifest = null;
            AppResources.Reset();
        }

        // ---------- app identity ----------

        internal static Context AppContext
        {
            get
            {
                if (appContext == null) lock (Gate) appContext ??= new Application();
                return appContext;
            }
            set => appContext = value;
        }

        internal static string DataDir
        {
            get
            {
                string d = DataDirOverride ?? Environment.GetEnvironmentVariable("HOME") ?? Path.Combine(Path.GetTempPath(), "android-standin");
                Directory.CreateDirectory(d);
                return d;
            }
        }

        static XElement manifest;
        static XElement Manifest
        {
            get
            {
                if (manifest != null) return manifest;
                foreach (var p in new[] { Path.Combine(AppResources.BaseDir, "Properties", "AndroidManifest.xml"), Path.Combine(AppResources.BaseDir, "AndroidManifest.xml") })
                    if (File.Exists(p)) { try { return manifest = XDocument.Load(p).Root; } catch { } }
                return manifest = new XElement("manifest");
            }
        }

        internal static string PackageName => (string)Manifest.Attribute("package") ?? (AppResources.AppAssembly?.GetName().Name ?? "app").ToLowerInvariant();
        internal static string VersionName => (string)Manifest.Attribute(AppResources.AndroidNs + "versionName") ?? "1.0";
        internal static int VersionCode => int.TryParse((string)Manifest.Attribute(AppResources.AndroidNs + "versionCode"), out var v) ? v : 1;

        internal static readonly ContentResolver Resolver = new ContentResolverImpl();
        sealed class ContentResolverImpl : ContentResolver { }

        /// <summary>ANDROID_ID: random once per app-data folder, then kept in it.</summary>
        internal static string AndroidId()
        {
            string file = Path.Combine(DataDir, ".android_id");
            lock (Gate)
            {
                if (File.Exists(file)) { string s = File.ReadAllText(file).Trim(); if (s.Length > 0) return s; }
                var bytes = new byte[8];
                System.Security.Cryptography.RandomNumberGenerator.Fill(bytes);
                string id = string.Concat(bytes.Select(b => b.ToString("x2")));
                File.WriteAllText(file, id);
                return id;
            }
        }

        internal static IEnumerable<Type> AppTypes()
        {
            var asms = new List<Assembly>();
            if (AppResources.AppAssembly != null) asms.Add(AppResources.AppAssembly);
            if (LauncherType != null && !asms.Contains(LauncherType.Assembly)) asms.Add(LauncherType.Assembly);
            foreach (var a in asms)
            {
                Type[] types;
                try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var t in types) yield return t;
            }
        }

        internal static Type FindComponentType(string className)
        {
            if (string.IsNullOrEmpty(className)) return null;
            foreach (var t in AppTypes())
            {
                if (t.FullName == className) return t;
                string n = t.GetCustomAttribute<ActivityAttribute>()?.Name ?? t.GetCustomAttribute<ServiceAttribute>()?.Name
                    ?? t.GetCustomAttribute<BroadcastReceiverAttribute>()?.Name ?? t.GetCustomAttribute<Android.Runtime.RegisterAttribute>()?.Name;
                if (n != null && (n == className || n.Replace('/', '.') == className)) return t;
            }
            return AppTypes().FirstOrDefault(t => string.Equals(t.FullName, className, StringComparison.OrdinalIgnoreCase));
        }

        // ---------- threads ----------

        internal static void Post(Action action)
        {
            if (Ui != null) Ui.Enqueue(action);
            else ThreadPool.QueueUserWorkItem(_ => { try { action(); } catch (Exception e) { ReportCrash(e); } });
        }

        internal static void PostDelayed(Action action, long delayMillis)
        {
            if (Ui != null) Ui.EnqueueDelayed(action, delayMillis);
            else { var t = new Timer(_ => Post(action)); t.Change(Math.Max(0, delayMillis), Timeout.Infinite); }
        }

        internal static void RunOnUi(Action action)
        {
            if (Ui == null || Ui.IsCurrent) action();
            else Ui.Enqueue(action);
        }

        internal static void RunInBackground(Action action) =>
            ThreadPool.QueueUserWorkItem(_ => { try { action(); } catch (Exception e) { ReportCrash(e); } });

        internal static void ReportCrash(Exception e)
        {
            lock (Gate) { Crashes.Add(e); Events.Add((Mark, "crash: " + e.GetType().Name + ": " + e.Message)); }
            Console.Error.WriteLine("[android stand-in] uncaught exception: " + e);
        }

        // ---------- layout passes, menus ----------

        static readonly List<ILayoutPass> dirty = new List<ILayoutPass>();
        static bool layoutScheduled;

        internal static void LayoutChanged() { }

        internal static void RequestLayout(ILayoutPass view)
        {
            lock (Gate)
            {
                if (!dirty.Contains(view)) dirty.Add(view);
                if (layoutScheduled) return;
                layoutScheduled = true;
            }
            Post(RunLayoutPasses);
        }

        /// <summary>Lays out the lists/pagers whose data changed (on the UI thread).</summary>
        internal static void RunLayoutPasses()
        {
            for (int round = 0; round < 10; round++)
            {
                List<ILayoutPass> work;
                lock (Gate) { layoutScheduled = false; work = dirty.ToList(); dirty.Clear(); }
                if (work.Count == 0) break;
                foreach (var v in work)
                {
                    try { v.PerformLayoutPass(); }
                    catch (Exception e) { ReportCrash(e); }
                }
            }
            if (menuDirty) RebuildMenu();
        }

        static bool menuDirty;
        internal static void InvalidateMenu()
        {
            if (menuDirty) return;
            menuDirty = true;
            Post(() => { if (menuDirty) RebuildMenu(); });
        }

        internal static void RebuildMenu()
        {
            menuDirty = false;
            var a = TopActivity;
            if (a == null || a.LifecycleState < FragmentState.Resumed) return;
            var menu = new StandInMenu(a);
            try
            {
                bool show = a.OnCreateOptionsMenu(menu);
                var inflater = a.MenuInflater;
                var fragments = a.MenuFragments().Where(f => f.Core.HasOptionsMenu && f.Core.MenuVisible).ToList();
                foreach (var f in fragments) f.CoreCreateOptionsMenu(menu, inflater);
                a.OnPrepareOptionsMenu(menu);
                foreach (var f in fragments) f.CorePrepareOptionsMenu(menu);
                a.OptionsMenu = show || fragments.Count > 0 ? menu : null;
            }
            catch (Exception e) { ReportCrash(e); }
        }

        // ---------- activities ----------

        internal static Activity TopActivity { get { lock (Gate) return Activities.LastOrDefault(x => !x.Finishing && x.LifecycleState >= 0); } }

        internal static void StartActivity(Context from, Intent intent, int requestCode)
        {
            if (intent == null) throw new ArgumentNullException(nameof(intent));
            Type t = intent.ComponentType ?? (intent.Component != null ? FindComponentType(intent.Component.ClassName) : null);
            if (t == null && intent.Component == null && intent.Package == null) t = FindActivityFor(intent);
            if (t != null && typeof(Activity).IsAssignableFrom(t))
            {
                var caller = from as Activity;
                RunOnUi(() => Launch(t, intent, caller, requestCode));
                return;
            }
            if (intent.Component != null && intent.Component.PackageName == PackageName)
                throw new ActivityNotFoundException("Unable to find explicit activity class " + intent.Component.ClassName);
            if (intent.Action != Intent.ActionChooser && ResolveSystemApp(intent) == null)
                throw new ActivityNotFoundException("No Activity found to handle " + intent);
            lock (Gate) { Intents.Add(intent); Events.Add((Mark, "intent: " + Describe(intent))); }
        }

        internal static string Describe(Intent i)
        {
            if (i.Action == Intent.ActionChooser)
            {
                var target = i.GetParcelableExtra(Intent.ExtraIntent) as Intent;
                return "chooser \"" + i.GetCharSequenceExtra(Intent.ExtraTitle) + "\" -> " + target;
            }
            return i.ToString();
        }

        /// <summary>An app activity whose [IntentFilter] matches an implicit intent (deep links).</summary>
        internal static Type FindActivityFor(Intent intent)
        {
            if (intent.Action == null) return null;
            foreach (var t in AppTypes().Where(t => typeof(Activity).IsAssignableFrom(t) && !t.IsAbstract))
                foreach (var f in t.GetCustomAttributes<IntentFilterAttribute>())
                    if (FilterMatches(f, intent)) return t;
            return null;
        }

        internal static bool FilterMatches(IntentFilterAttribute f, Intent intent)
        {
            if (f.Actions == null || !f.Actions.Contains(intent.Action)) return false;
            if (intent.Categories != null && intent.Categories.Any(c => c != Intent.CategoryDefault && (f.Categories == null || !f.Categories.Contains(c)))) return false;
            var data = intent.Data;
            bool filterHasData = f.DataScheme != null || f.DataHost != null || f.DataPathPrefix != null || f.DataSchemes != null;
            if (data == null) return !filterHasData;
            if (!filterHasData) return false;
            if (f.DataScheme != null && !string.Equals(f.DataScheme, data.Scheme, StringComparison.OrdinalIgnoreCase)) return false;
            if (f.DataHost != null && !string.Equals(f.DataHost, data.Host, StringComparison.OrdinalIgnoreCase)) return false;
            if (f.DataPathPrefix != null && !(data.Path ?? "").StartsWith(f.DataPathPrefix)) return false;
            if (f.DataPath != null && data.Path != f.DataPath) return false;
            return true;
        }

        static readonly Dictionary<Activity, (Activity caller, int request)> resultRequests = new Dictionary<Activity, (Activity, int)>();

        internal static void Launch(Type t, Intent intent, Activity caller, int requestCode)
        {
            var attr = t.GetCustomAttribute<ActivityAttribute>();
            var mode = attr?.LaunchMode ?? Android.Content.PM.LaunchMode.Multiple;
            var flags = intent.Flags;
            Activity existing;
            lock (Gate) existing = Activities.LastOrDefault(a => a.GetType() == t && !a.Finishing && a.LifecycleState >= 0);
            var top = TopActivity;

            if ((flags & ActivityFlags.NewTask) != 0 && (flags & ActivityFlags.ClearTask) != 0)
            {
                foreach (var a in Activities.ToList()) FinishNow(a, false);
                existing = null; top = null;
            }

            bool reuse = existing != null && (mode == Android.Content.PM.LaunchMode.SingleTask || mode == Android.Content.PM.LaunchMode.SingleInstance
                || ((flags & ActivityFlags.ClearTop) != 0 && (mode == Android.Content.PM.LaunchMode.SingleTop || (flags & ActivityFlags.SingleTop) != 0))
                || ((mode == Android.Content.PM.LaunchMode.SingleTop || (flags & ActivityFlags.SingleTop) != 0) && existing == top));
            if (existing != null && !reuse && (flags & ActivityFlags.ClearTop) != 0)
            {
                // standard activity with CLEAR_TOP: it and everything above it finish, a new one starts
                foreach (var a in Activities.SkipWhile(a => a != existing).Reverse().ToList()) FinishNow(a, false);
                existing = null; top = TopActivity;
            }
            if (reuse)
            {
                foreach (var a in Activities.SkipWhile(a => a != existing).Skip(1).Reverse().ToList()) FinishNow(a, false);
                bool wasResumed = existing.LifecycleState == FragmentState.Resumed;
                if (wasResumed) existing.PerformPause();
                existing.PerformNewIntent(intent);
                if (!wasResumed && existing.LifecycleState < FragmentState.Started) { existing.PerformRestart(); existing.PerformStart(); }
                existing.PerformResume();
                return;
            }

            var activity = (Activity)Activator.CreateInstance(t, true);
            activity.Intent = intent;
            if (attr?.Label != null && activity.Title == null) activity.Title = AppResources.Resolve(attr.Label);
            if (top != null && top.LifecycleState == FragmentState.Resumed) top.PerformPause();
            lock (Gate) Activities.Add(activity);
            if (caller != null && requestCode >= 0) resultRequests[activity] = (caller, requestCode);
            activity.PerformCreate();
            if (activity.Finishing) { FinishNow(activity, true); return; }
            activity.PerformStart();
            activity.PerformResume();
            if (top != null && top != activity && !top.Finishing)
            {
                top.PerformStop();
                if (top.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true) FinishNow(top, false);
            }
        }

        internal static void FinishActivity(Activity a)
        {
            if (a.Finishing) return;
            a.Finishing = true;
            Post(() => FinishNow(a, true));
        }

        static void FinishNow(Activity a, bool resumeBelow)
        {
            a.Finishing = true;
            if (a.LifecycleState < 0) return;
            if (a.LifecycleState == FragmentState.Resumed) a.PerformPause();
            lock (Gate) Activities.Remove(a);
            Activity below = null;
            if (resumeBelow)
            {
                below = TopActivity;
                if (below != null && below.LifecycleState < FragmentState.Resumed)
                {
                    if (below.LifecycleState < FragmentState.Started) { below.PerformRestart(); below.PerformStart(); }
                    if (resultRequests.TryGetValue(a, out var req) && req.caller == below) below.PerformActivityResult(req.request, Result.Canceled, null);
                    below.PerformResume();
                }
            }
            resultRequests.Remove(a);
            if (a.LifecycleState >= FragmentState.Started) a.PerformStop();
            a.PerformDestroy();
            lock (Gate) foreach (var d in Dialogs.Where(d => d.Context == a).ToList()) Dialogs.Remove(d);
            if (FocusedView != null && FocusedView.RootView == a.Window.DecorView) FocusedView = null;
        }

        // ---------- dialogs, focus, windows ----------

        internal static void ShowDialog(Dialog d) { lock (Gate) { Dialogs.Remove(d); Dialogs.Add(d); } }
        internal static void HideDialog(Dialog d) { lock (Gate) Dialogs.Remove(d); }

        internal static View FocusedView;

        static readonly Android.OS.IBinder token = new Android.OS.WindowToken();
        internal static Android.OS.IBinder WindowTokenOf(View v)
        {
            var root = v.RootView;
            lock (Gate)
                if (Activities.Any(a => a.Window.DecorView == root) || Dialogs.Any(d => d.Window.DecorView == root)) return token;
            return null;
        }

        internal static Fragment ParentFragmentOfApp(FragmentManagerCore core) => core?.Owner as Fragment;
        internal static object ParentFragmentOf(FragmentManagerCore core) => core?.Owner;

        // ---------- system services ----------

        internal static Java.Lang.Object GetSystemService(string name, Context context) => name switch
        {
            Context.InputMethodService => Android.Views.InputMethods.InputMethodManager.Instance,
            Context.AlarmService => AlarmManager.Instance,
            Context.LocationService => Android.Locations.LocationManager.Instance,
            Context.ConnectivityService => Android.Net.ConnectivityManager.Instance,
            Context.WindowService => windowManager,
            Context.TelephonyService => Android.Telephony.TelephonyManager.Instance,
            Context.NotificationService => NotificationManager.Instance,
            Context.LayoutInflaterService => LayoutInflater.From(context),
            _ => null
        };
        static readonly WindowManagerImpl windowManager = new WindowManagerImpl();

        // ---------- outgoing records ----------

        internal static void RecordToast(string text) { lock (Gate) { Toasts.Add(text); Events.Add((Mark, "toast: " + text)); } }
        internal static void RecordImage(string url) { lock (Gate) Images.Add(url); }

        internal static void RecordWeb(Android.Webkit.WebView view, string what)
        {
            string line = (view.Id != View.NoId ? "[" + (AppResources.NameOf(view.Id) ?? view.Id.ToString()) + "] " : "") + what;
            lock (Gate) { WebLoads.Add(line); Events.Add((Mark, "web " + line)); }
        }

        /// <summary>WebLoads keeps the whole script (what the page receives); the screen print shows it clipped.</summary>
        internal static void RecordScript(Android.Webkit.WebView view, string script)
        {
            string line = (view.Id != View.NoId ? "[" + (AppResources.NameOf(view.Id) ?? view.Id.ToString()) + "] " : "") + "js ";
            lock (Gate) { WebLoads.Add(line + script); Events.Add((Mark, "web " + line + Clip(script))); }
        }

        internal static string Clip(string s)
        {
            if (s == null) return "";
            s = s.Replace("\r", "").Replace("\n", " ");
            return s.Length > 120 ? s.Substring(0, 120) + "..." : s;
        }

        internal static string Describe(object v) => v switch
        {
            null => "null",
            string s => s,
            string[] a => "[" + string.Join(", ", a) + "]",
            System.Collections.IEnumerable e and not Java.Lang.ICharSequence => "[" + string.Join(", ", e.Cast<object>()) + "]",
            _ => v.ToString()
        };

        internal static Java.Lang.Object ToJava(object o) => o switch
        {
            null => null,
            Java.Lang.Object j => j,
            string s => new Java.Lang.String(s),
            int i => new Java.Lang.Integer(i),
            long l => new Java.Lang.Long(l),
            bool b => new Java.Lang.Boolean(b),
            double d => new Java.Lang.Double(d),
            float f => new Java.Lang.Float(f),
            _ => new DotNetObject(o)
        };

        sealed class DotNetObject : Java.Lang.Object
        {
            internal readonly object Value;
            internal DotNetObject(object value) { Value = value; }
            public override string ToString() => Value.ToString();
            public override bool Equals(object obj) => obj is DotNetObject d ? Equals(d.Value, Value) : Equals(obj, Value);
            public override int GetHashCode() => Value.GetHashCode();
        }

        // ---------- notifications ----------

        internal static void Notify(string tag, int id, Notification n)
        {
            lock (Gate)
            {
                Notifications.Add(n);
                ActiveNotifications.RemoveAll(x => x.tag == tag && x.id == id);
                ActiveNotifications.Add((tag, id, n));
                Events.Add((Mark, "notification: " + n));
            }
        }

        internal static void CancelNotification(string tag, int? id)
        {
            lock (Gate) ActiveNotifications.RemoveAll(x => id == null || (x.tag == tag && x.id == id));
        }

        // ---------- receivers, services ----------

        static readonly List<(BroadcastReceiver r, IntentFilter f)> localReceivers = new List<(BroadcastReceiver, IntentFilter)>();
        static readonly List<(BroadcastReceiver r, IntentFilter f)> globalReceivers = new List<(BroadcastReceiver, IntentFilter)>();

        internal static void RegisterReceiver(BroadcastReceiver r, IntentFilter f, bool local)
        {
            lock (Gate) (local ? localReceivers : globalReceivers).Add((r, f));
        }

        internal static void UnregisterReceiver(BroadcastReceiver r, bool local)
        {
            lock (Gate)
            {
                var list = local ? localReceivers : globalReceivers;
                if (list.RemoveAll(x => x.r == r) == 0 && !local) throw new Java.Lang.IllegalArgumentException("Receiver not registered: " + r);
            }
        }

        static List<Action> Receivers(Intent intent, bool local)
        {
            var todo = new List<Action>();
            lock (Gate)
            {
                foreach (var (r, f) in (local ? localReceivers : globalReceivers).ToList())
                    if (f.Matches(intent) && intent.ComponentType == null) { var rr = r; todo.Add(() => rr.OnReceive(AppContext, intent)); }
            }
            if (!local)
            {
                foreach (var t in ManifestComponents(intent, typeof(BroadcastReceiver)))
                {
                    var type = t;
                    todo.Add(() => ((BroadcastReceiver)Activator.CreateInstance(type, true)).OnReceive(AppContext, intent));
                }
            }
            return todo;
        }

        static IEnumerable<Type> ManifestComponents(Intent intent, Type baseType)
        {
            var explicitType = intent.ComponentType ?? (intent.Component != null ? FindComponentType(intent.Component.ClassName) : null);
            if (explicitType != null) return baseType.IsAssignableFrom(explicitType) ? new[] { explicitType } : new Type[0];
            if (intent.Component != null || intent.Action == null) return new Type[0];
            return AppTypes().Where(t => baseType.IsAssignableFrom(t) && !t.IsAbstract && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions != null && f.Actions.Contains(intent.Action))).ToList();
        }

        /// <summary>Delivers a broadcast to matching receivers on the UI thread (after the current work, as Android does).</summary>
        internal static bool SendBroadcast(Context from, Intent intent, bool local)
        {
            var todo = Receivers(intent, local);
            foreach (var a in todo) Post(a);
            return todo.Count > 0;
        }

        internal static void SendBroadcastSync(Intent intent, bool local)
        {
            foreach (var a in Receivers(intent, local)) a();
        }

        internal static ComponentName StartService(Context from, Intent intent)
        {
            var types = ManifestComponents(intent, typeof(Service)).ToList();
            if (types.Count == 0)
            {
                // a receiver declared as a service (the app's connectivity receiver) still gets the intent
                var receivers = ManifestComponents(intent, typeof(BroadcastReceiver)).ToList();
                foreach (var r in receivers) { var rt = r; Post(() => ((BroadcastReceiver)Activator.CreateInstance(rt, true)).OnReceive(AppContext, intent)); }
                return receivers.Count == 0 ? null : new ComponentName(PackageName, receivers[0].FullName);
            }
            var t = types[0];
            Post(() => ((Service)Activator.CreateInstance(t, true)).Deliver(intent));
            return new ComponentName(PackageName, t.FullName);
        }

        // ---------- system apps (what the stand-in device has besides the app) ----------

        internal static readonly List<(string package, string activity, string label)> SystemApps = new List<(string, string, string)>
        {
            ("com.android.chrome", "com.google.android.apps.chrome.Main", "Chrome"),
            ("com.google.android.gm", "com.google.android.gm.ComposeActivityGmail", "Gmail"),
            ("com.google.android.apps.messaging", "com.google.android.apps.messaging.ui.conversation.LaunchConversationActivity", "Messages"),
            ("com.google.android.dialer", "com.android.dialer.DialtactsActivity", "Phone"),
            ("com.google.android.calendar", "com.android.calendar.event.LaunchInfoActivity", "Calendar"),
            ("com.android.vending", "com.android.vending.AssetBrowserActivity", "Play Store"),
            ("com.google.android.apps.maps", "com.google.android.maps.MapsActivity", "Maps"),
            ("com.android.settings", "com.android.settings.Settings", "Settings"),
        };

        internal static bool Handles((string package, string activity, string label) app, Intent i)
        {
            if (i.Package != null && i.Package != app.package) return false;
            if (i.Component != null) return i.Component.PackageName == app.package;
            string scheme = i.Data?.Scheme?.ToLowerInvariant();
            string type = i.Type ?? "";
            switch (app.package)
            {
                case "com.android.chrome": return i.Action == Intent.ActionView && (scheme == "http" || scheme == "https");
                case "com.google.android.gm": return (i.Action == Intent.ActionSendto && scheme == "mailto") || (i.Action == Intent.ActionSend && type.Length > 0) || (i.Action == Intent.ActionView && scheme == "mailto");
                case "com.google.android.apps.messaging": return (i.Action == Intent.ActionSend && type.StartsWith("text/")) || ((i.Action == Intent.ActionSendto || i.Action == Intent.ActionView) && (scheme == "sms" || scheme == "smsto"));
                case "com.google.android.dialer": return i.Action == Intent.ActionDial || (i.Action == Intent.ActionView && scheme == "tel");
                case "com.google.android.calendar": return (i.Action == Intent.ActionInsert || i.Action == Intent.ActionEdit) && (type.Contains("event") || (i.Data?.ToString() ?? "").Contains("calendar"));
                case "com.android.vending": return i.Action == Intent.ActionView && (scheme == "market" || (i.Data?.Host ?? "") == "play.google.com");
                case "com.google.android.apps.maps": return i.Action == Intent.ActionView && (scheme == "geo" || scheme == "google.navigation" || (i.Data?.Host ?? "").StartsWith("maps.google"));
                case "com.android.settings": return i.Action != null && i.Action.StartsWith("android.settings.");
            }
            return false;
        }

        internal static (string package, string activity)? ResolveSystemApp(Intent intent)
        {
            foreach (var app in SystemApps)
                if (Handles(app, intent)) return (app.package, app.activity);
            return null;
        }

        // ---------- alarms ----------

        internal sealed class Alarm
        {
            internal AlarmType Type; internal long Trigger, Interval; internal PendingIntent Operation; internal Timer Timer; internal DateTime Due;
            public override string ToString() => Due.ToString("yyyy-MM-dd HH:mm:ss") + " " + Operation.Intent;
        }
        static readonly List<Alarm> alarms = new List<Alarm>();
        internal static List<Alarm> Alarms { get { lock (Gate) return alarms.ToList(); } }

        internal static void SetAlarm(AlarmType type, long trigger, long interval, PendingIntent op)
        {
            CancelAlarm(op);
            long now = type == AlarmType.ElapsedRealtime || type == AlarmType.ElapsedRealtimeWakeup ? Android.OS.SystemClock.ElapsedRealtime() : Java.Lang.JavaSystem.CurrentTimeMillis();
            long delay = Math.Max(0, trigger - now);
            var alarm = new Alarm { Type = type, Trigger = trigger, Interval = interval, Operation = op, Due = DateTime.Now.AddMilliseconds(delay) };
            alarm.Timer = new Timer(_ => FireAlarm(alarm), null, Math.Min(delay, int.MaxValue - 1), Timeout.Infinite);
            lock (Gate) alarms.Add(alarm);
        }

        internal static void FireAlarm(Alarm alarm)
        {
            lock (Gate) { if (!alarms.Contains(alarm)) return; }
            alarm.Timer.Dispose();
            if (alarm.Interval > 0)
            {
                alarm.Due = DateTime.Now.AddMilliseconds(alarm.Interval);
                alarm.Timer = new Timer(_ => FireAlarm(alarm), null, alarm.Interval, Timeout.Infinite);
            }
            else lock (Gate) alarms.Remove(alarm);
            try { alarm.Operation.Send(); } catch (Exception e) { ReportCrash(e); }
        }

        internal static void CancelAlarm(PendingIntent op)
        {
            lock (Gate)
                foreach (var a in alarms.Where(a => a.Operation.SameAs(op)).ToList()) { a.Timer.Dispose(); alarms.Remove(a); }
        }

        internal static bool SameIntent(Intent a, Intent b)
        {
            if (a == null || b == null) return a == b;
            return a.Action == b.Action && a.DataString == b.DataString && a.Type == b.Type && a.ComponentType == b.ComponentType
                && (a.Component?.ClassName == b.Component?.ClassName);
        }

        // ---------- location ----------

        static Android.Locations.Location location;
        static readonly List<(Android.Locations.ILocationListener l, string provider)> locationListeners = new List<(Android.Locations.ILocationListener, string)>();
        static readonly List<Android.Gms.Location.ILocationListener> fusedListeners = new List<Android.Gms.Location.ILocationListener>();
        static readonly List<(Android.Gms.Location.StandInGeofence g, PendingIntent pi, bool inside)> geofences = new List<(Android.Gms.Location.StandInGeofence, PendingIntent, bool)>();

        internal static Android.Locations.Location CurrentLocation(string provider)
        {
            var l = location;
            return l == null ? null : new Android.Locations.Location(l) { Provider = provider };
        }

        internal static void AddLocationListener(Android.Locations.ILocationListener l, string provider)
        {
            lock (Gate) { locationListeners.RemoveAll(x => x.l == l && x.provider == provider); locationListeners.Add((l, provider)); }
            var loc = location;
            if (loc != null) Post(() => l.OnLocationChanged(CurrentLocation(provider)));
        }

        internal static void RemoveLocationListener(Android.Locations.ILocationListener l) { lock (Gate) locationListeners.RemoveAll(x => x.l == l); }

        internal static void AddFusedListener(Android.Gms.Location.ILocationListener l)
        {
            lock (Gate) { if (!fusedListeners.Contains(l)) fusedListeners.Add(l); }
            if (location != null) Post(() => l.OnLocationChanged(CurrentLocation("fused")));
        }

        internal static void RemoveFusedListener(Android.Gms.Location.ILocationListener l) { lock (Gate) fusedListeners.Remove(l); }

        internal static void SetLocation(double lat, double lon)
        {
            location = new Android.Locations.Location("gps") { Latitude = lat, Longitude = lon };
            List<(Android.Locations.ILocationListener l, string provider)> ls;
            List<Android.Gms.Location.ILocationListener> fs;
            lock (Gate) { ls = locationListeners.ToList(); fs = fusedListeners.ToList(); }
            foreach (var (l, p) in ls) Post(() => l.OnLocationChanged(CurrentLocation(p)));
            foreach (var f in fs) Post(() => f.OnLocationChanged(CurrentLocation("fused")));
            CheckGeofences(false);
        }

        internal static void AddGeofences(Android.Gms.Location.GeofencingRequest request, PendingIntent pi)
        {
            lock (Gate)
                foreach (var g in request.Geofences.OfType<Android.Gms.Location.StandInGeofence>())
                {
                    geofences.RemoveAll(x => x.g.RequestId == g.RequestId);
                    bool inside = location != null && DistanceMeters(location.Latitude, location.Longitude, g.Latitude, g.Longitude) <= g.Radius;
                    geofences.Add((g, pi, false));
                    if (inside && (request.InitialTrigger & Android.Gms.Location.GeofencingRequest.InitialTriggerEnter) == 0)
                        geofences[geofences.Count - 1] = (g, pi, true);
                }
            CheckGeofences(true);
        }

        internal static void RemoveGeofences(PendingIntent pi, IList<string> ids)
        {
            lock (Gate) geofences.RemoveAll(x => (pi != null && x.pi.SameAs(pi)) || (ids != null && ids.Contains(x.g.RequestId)));
        }

        /// <summary>Enter/exit transitions of the registered circles for the current location; each sends the geofence's PendingIntent.</summary>
        static void CheckGeofences(bool initial)
        {
            var loc = location;
            if (loc == null) return;
            var fire = new List<(Android.Gms.Location.StandInGeofence g, PendingIntent pi, int transition)>();
            lock (Gate)
            {
                for (int i = 0; i < geofences.Count; i++)
                {
                    var (g, pi, inside) = geofences[i];
                    if (g.ExpiresAt < Android.OS.SystemClock.ElapsedRealtime()) continue;
                    bool now = DistanceMeters(loc.Latitude, loc.Longitude, g.Latitude, g.Longitude) <= g.Radius;
                    if (now == inside) continue;
                    geofences[i] = (g, pi, now);
                    int transition = now ? Android.Gms.Location.Geofence.GeofenceTransitionEnter : Android.Gms.Location.Geofence.GeofenceTransitionExit;
                    if ((g.Transitions & transition) != 0) fire.Add((g, pi, transition));
                }
            }
            foreach (var (g, pi, transition) in fire)
                pi.Send(i =>
                {
                    i.PutExtra(Android.Gms.Location.GeofencingEvent.ExtraTransition, transition);
                    i.PutExtra(Android.Gms.Location.GeofencingEvent.ExtraIds, new[] { g.RequestId });
                    i.PutExtra(Android.Gms.Location.GeofencingEvent.ExtraLat, loc.Latitude);
                    i.PutExtra(Android.Gms.Location.GeofencingEvent.ExtraLon, loc.Longitude);
                });
        }

        internal static double DistanceMeters(double lat1, double lon1, double lat2, double lon2)
        {
            const double R = 6371000;
            double dLat = (lat2 - lat1) * Math.PI / 180, dLon = (lon2 - lon1) * Math.PI / 180;
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1 * Math.PI / 180) * Math.Cos(lat2 * Math.PI / 180) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return 2 * R * Math.Asin(Math.Min(1, Math.Sqrt(a)));
        }
    }
}
