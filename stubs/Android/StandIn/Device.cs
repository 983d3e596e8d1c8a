// Stand-in runtime part: the host API for the device program and tests. Device.Start runs the app on its own
// UI thread from the launcher activity; the methods below act as a user would (tap, type, pick, menu, back,
// open a link, move the phone) and Screen() prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Diagnostics.Tracing;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace AndroidStandIn
{
    public sealed class Device : IDisposable
    {
        static Device current;
        static HttpActivity http;
        readonly UiThread ui;

        /// <summary>The running device, or null.</summary>
        public static Device Current => current;

        Device(UiThread ui) { this.ui = ui; }

        /// <summary>
        /// Starts the app: env HOME becomes dataDir (the app's data folder), a UI thread with a SynchronizationContext
        /// is made, the Application is created and the launcher activity is started with an ACTION_MAIN intent.
        /// Resources are read from AppContext.BaseDirectory/Resources (or beside the activity's assembly).
        /// </summary>
        public static Device Start(Type launcherActivity, string dataDir)
        {
            if (launcherActivity == null || !typeof(Activity).IsAssignableFrom(launcherActivity)) throw new ArgumentException("not an activity type", nameof(launcherActivity));
            current?.Stop();
            http ??= new HttpActivity();
            System.IO.Directory.CreateDirectory(dataDir);
            Environment.SetEnvironmentVariable("HOME", dataDir);
            Host.Reset();
            Host.DataDirOverride = dataDir;
            AppResources.AppAssembly = launcherActivity.Assembly;
            Host.LauncherType = launcherActivity;
            var ui = new UiThread();
            Host.Ui = ui;
            var device = new Device(ui);
            current = device;
            ui.Invoke(() =>
            {
                var appType = Host.AppTypes().FirstOrDefault(t => typeof(Application).IsAssignableFrom(t) && !t.IsAbstract && t.GetCustomAttribute<ApplicationAttribute>() != null);
                var app = appType != null ? (Application)Activator.CreateInstance(appType, true) : new Application();
                Host.AppContext = app;
                app.OnCreate();
                var intent = new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher).SetClass(app, launcherActivity).AddFlags(ActivityFlags.NewTask);
                Host.StartActivity(app, intent, -1);
                return 0;
            });
            return device;
        }

        /// <summary>Stops the UI thread and forgets the device's state.</summary>
        public void Stop()
        {
            ui.Stop();
            if (current == this) { current = null; Host.Ui = null; }
        }

        public void Dispose() => Stop();

        T Act<T>(Func<T> action, bool userAction = true)
        {
            return ui.Invoke(() =>
            {
                Host.RunLayoutPasses();
                if (userAction) Host.Mark++;
                var r = action();
                return r;
            });
        }

        void Act(Action action) => Act(() => { action(); return 0; });

        // ---------- reading ----------

        /// <summary>The screen as text: the current activity's visible views, then dialogs and what happened since the last action.</summary>
        public string Screen() => Act(() => ScreenPrinter.Print(), false);

        public Activity CurrentActivity => Act(() => Host.TopActivity, false);
        public IReadOnlyList<string> Toasts { get { lock (Host.Gate) return Host.Toasts.ToList(); } }
        public IReadOnlyList<Intent> Intents { get { lock (Host.Gate) return Host.Intents.ToList(); } }
        public IReadOnlyList<Notification> Notifications { get { lock (Host.Gate) return Host.Notifications.ToList(); } }
        public IReadOnlyList<string> WebLoads { get { lock (Host.Gate) return Host.WebLoads.ToList(); } }
        public IReadOnlyList<string> Images { get { lock (Host.Gate) return Host.Images.ToList(); } }
        public IReadOnlyList<Exception> Crashes { get { lock (Host.Gate) return Host.Crashes.ToList(); } }
        public IReadOnlyList<string> Alarms => Host.Alarms.Select(a => a.ToString()).ToList();
        public IReadOnlyList<string> Dialogs => Act(() => { lock (Host.Gate) return (IReadOnlyList<string>)Host.Dialogs.Select(d => d.TitleText ?? d.GetType().Name).ToList(); }, false);

        /// <summary>The first visible view with that id name (or null).</summary>
        public View Find(string idName) => Act(() => FindVisible(idName, false), false);

        /// <summary>Text shown by the first visible view with that id name (or null).</summary>
        public string TextOf(string idName) => Act(() => { var v = FindVisible(idName, false); return v is TextView t ? t.Text : v == null ? null : ScreenPrinter.TextOf(v); }, false);

        // ---------- acting ----------

        /// <summary>Taps the visible view with that id name ("id#2" = its third match), else a dialog button or dialog item by
        /// its text, else the options-menu item with that id.</summary>
        public void Tap(string idName) => Act(() =>
        {
            var v = FindVisible(idName, false);
            if (v != null) { TapView(v); return; }
            Dialog d; (int which, string text, Action action) button = default;
            lock (Host.Gate) d = Host.Dialogs.LastOrDefault(x => x.Buttons.Any(b => string.Equals(b.text, idName, StringComparison.OrdinalIgnoreCase)));
            if (d != null) { button = d.Buttons.First(b => string.Equals(b.text, idName, StringComparison.OrdinalIgnoreCase)); button.action(); return; }
            AlertDialog listDialog;
            lock (Host.Gate) listDialog = Host.Dialogs.OfType<AlertDialog>().LastOrDefault(x => x.Items != null && x.Items.Contains(idName));
            if (listDialog != null) { PickDialogItem(listDialog, Array.IndexOf(listDialog.Items, idName)); return; }
            if (MenuItem(idName) != null) { SelectMenu(idName); return; }
            // A label with no id (a cell the app fills in code) is tapped by its text: "CC", or "T#1" for the second "T".
            int hash = idName.LastIndexOf('#'), nth = 0;
            string label = hash > 0 && int.TryParse(idName.Substring(hash + 1), out nth) ? idName.Substring(0, hash) : idName;
            var labelled = Roots().SelectMany(ScreenPrinter.Visible).Where(x => x is TextView t && t.HasClickHandler && t.Text == label).ToList();
            if (nth < labelled.Count) { TapView(labelled[nth]); return; }
            throw new InvalidOperationException("nothing to tap named '" + idName + "' on the screen");
        });

        /// <summary>Selects the options-menu item with that id name ("home" = the up/navigation button).</summary>
        public void Menu(string idName) => Act(() => SelectMenu(idName));

        /// <summary>Types into the visible text field with that id name: it gets focus, its text is replaced (text watchers
        /// and TextChanged fire; an AutoCompleteTextView filters its adapter and shows its drop-down).</summary>
        public void Type(string idName, string text) => Act(() =>
        {
            var v = FindVisible(idName, false) ?? ActionViewOf(idName) ?? throw new InvalidOperationException("no visible view '" + idName + "'");
            if (v is Android.Support.V7.Widget.SearchView sv) v = sv.FindViewById(AppResources.IdOf("id", "search_src_text"));
            if (v is not TextView tv) throw new InvalidOperationException("'" + idName + "' is a " + v.GetType().Name + ", not a text field");
            if (!tv.Enabled) throw new InvalidOperationException("'" + idName + "' is disabled");
            tv.Focusable = true;
            tv.RequestFocus();
            Android.Views.InputMethods.InputMethodManager.Instance.KeyboardShown = true;
            tv.Text = text ?? "";
        });

        /// <summary>The keyboard's action key (search/done/go) on a text field or search view.</summary>
        public void Submit(string idName) => Act(() =>
        {
            var v = FindVisible(idName, false) ?? ActionViewOf(idName) ?? throw new InvalidOperationException("no visible view '" + idName + "'");
            if (v is Android.Support.V7.Widget.SearchView sv) { sv.Submit(); return; }
            if (v is TextView tv) { tv.OnEditorAction(tv.ImeOptions == Android.Views.InputMethods.ImeAction.Unspecified ? Android.Views.InputMethods.ImeAction.Done : tv.ImeOptions); return; }
            throw new InvalidOperationException("'" + idName + "' is not a text field");
        });

        /// <summary>Picks item #index of a list, spinner, recycler view, auto-complete drop-down, tab layout, pager, radio group,
        /// rating bar (stars) or map (marker), or of the open dialog's item list (idName "dialog").</summary>
        public void Pick(string idName, int index) => Act(() =>
        {
            if (idName == "dialog")
            {
                AlertDialog d;
                lock (Host.Gate) d = Host.Dialogs.OfType<AlertDialog>().LastOrDefault(x => x.Items != null);
                if (d == null) throw new InvalidOperationException("no dialog with a list is open");
                PickDialogItem(d, index);
                return;
            }
            var v = FindVisible(idName, false) ?? throw new InvalidOperationException("no visible view '" + idName + "'");
            switch (v)
            {
                case AutoCompleteTextView actv:
                    actv.PerformCompletion(index);
                    break;
                case AbsSpinner spinner:
                    if (index < 0 || index >= spinner.Count) throw new ArgumentOutOfRangeException(nameof(index), "spinner has " + spinner.Count + " items");
                    spinner.SetSelection(index);
                    Host.RunLayoutPasses();
                    break;
                case AdapterView list:
                    var item = list.GetChildAt(index) ?? throw new ArgumentOutOfRangeException(nameof(index), "list shows " + list.ChildCount + " items");
                    // As on a device, a row that handles its own taps takes the touch; else the list's ItemClick.
                    var own = ScreenPrinter.Visible(item).FirstOrDefault(x => x.HasClickHandler);
                    if (own != null) TapView(own);
                    else list.PerformItemClick(item, index, list.GetItemIdAtPosition(index));
                    break;
                case Android.Support.V7.Widget.RecyclerView rv:
                    var holder = rv.FindViewHolderForAdapterPosition(index) ?? throw new ArgumentOutOfRangeException(nameof(index), "recycler shows " + rv.Holders.Count + " items");
                    var target = ScreenPrinter.Visible(holder.ItemView).FirstOrDefault(x => x.HasClickHandler || x is CompoundButton) ?? holder.ItemView;
                    TapView(target);
                    break;
                case Android.Support.Design.Widget.TabLayout tabs:
                    (tabs.GetTabAt(index) ?? throw new ArgumentOutOfRangeException(nameof(index))).Select();
                    break;
                case Android.Support.V4.View.ViewPager pager:
                    pager.SetCurrentItem(index, true);
                    Host.RunLayoutPasses();
                    break;
                case RatingBar bar when !bar.IsIndicator:
                    // the user touches star #index (0 clears)
                    bar.SetRating(index, true);
                    break;
                case RadioGroup group:
                    var buttons = group.Children.OfType<RadioButton>().ToList();
                    TapView(buttons[index]);
                    break;
                case Android.Gms.Maps.MapView map when map.Map != null:
                    map.Map.TapMarker(map.Map.Markers[index]);
                    break;
                default:
                    throw new InvalidOperationException("'" + idName + "' (" + v.GetType().Name + ") has no items to pick");
            }
        });

        /// <summary>The back key: closes the top dialog, else collapses an expanded search, else the activity's OnBackPressed.</summary>
        public void Back() => Act(() =>
        {
            Dialog d;
            lock (Host.Gate) d = Host.Dialogs.LastOrDefault();
            if (d != null) { d.OnBackPressed(); return; }
            var a = Host.TopActivity ?? throw new InvalidOperationException("the app is closed");
            var expanded = a.OptionsMenu?.All().FirstOrDefault(i => i.IsActionViewExpanded);
            if (expanded != null) { expanded.CollapseActionView(); return; }
            a.OnBackPressed();
        });

        /// <summary>Moves the phone: location listeners, fused location and geofences get the new place.</summary>
        public void SetLocation(double latitude, double longitude) => Act(() => Host.SetLocation(latitude, longitude));

        /// <summary>Opens a link (ACTION_VIEW): the app activity whose intent filter matches gets it (OnNewIntent when running).</summary>
        public void Open(string uri) => Act(() =>
        {
            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri)).AddCategory(Intent.CategoryBrowsable).AddFlags(ActivityFlags.NewTask);
            Host.StartActivity(Host.AppContext, intent, -1);
        });

        /// <summary>Sends an intent from outside the app (a push message, a system broadcast): receivers and services whose
        /// intent filter matches (or the explicit component) get it.</summary>
        public void Deliver(Intent intent) => Act(() =>
        {
            Host.SendBroadcast(Host.AppContext, intent, false);
            Host.StartService(Host.AppContext, intent);
        });

        /// <summary>A push message arrives as Firebase hands it to the phone: its data pairs go to the app's messaging service.</summary>
        public void Push(IDictionary<string, string> data)
        {
            var intent = new Intent(Firebase.Messaging.FirebaseMessagingService.MessagingEvent);
            foreach (var p in data) intent.PutExtra(p.Key, p.Value);
            Deliver(intent);
        }

        /// <summary>Firebase issues the app a new registration token: the app's instance-id service is told.</summary>
        public void NewToken(string token)
        {
            Firebase.Iid.FirebaseInstanceId.Instance.Token = token;
            Deliver(new Intent(Firebase.Iid.FirebaseInstanceIdService.InstanceIdEvent));
        }

        /// <summary>Taps notification #index (as posted): its content intent is sent.</summary>
        public void OpenNotification(int index) => Act(() =>
        {
            Notification n;
            lock (Host.Gate) n = Host.Notifications[index];
            if (n.ContentIntent == null) throw new InvalidOperationException("the notification has no content intent");
            if (n.AutoCancelInternal) lock (Host.Gate) Host.ActiveNotifications.RemoveAll(x => x.n == n);
            n.ContentIntent.Send();
        });

        /// <summary>Fires every pending alarm now (as if their time had come).</summary>
        public void RunAlarms() { foreach (var a in Host.Alarms) Host.FireAlarm(a); }

        /// <summary>A link followed inside the visible WebView with that id (the WebViewClient may take it over).</summary>
        public void Navigate(string webViewId, string url) => Act(() =>
        {
            var v = FindVisible(webViewId, false) as Android.Webkit.WebView ?? throw new InvalidOperationException("no visible WebView '" + webViewId + "'");
            v.FollowLink(url);
        });

        /// <summary>The page calls a JavaScript interface the app added (window.NAME.method(args)); runs on a worker thread
        /// as WebView's bridge does, and returns the method's result as text.</summary>
        public string JsCall(string interfaceName, string method, params string[] args)
        {
            var obj = Act(() =>
            {
                foreach (var root in Roots())
                    foreach (var wv in ScreenPrinter.Visible(root).OfType<Android.Webkit.WebView>())
                        if (wv.JsInterfaces.TryGetValue(interfaceName, out var o)) return o;
                return null;
            }, false) ?? throw new InvalidOperationException("no JavaScript interface '" + interfaceName + "' on a visible WebView");
            var m = obj.GetType().GetMethods().FirstOrDefault(x => x.GetCustomAttribute<Java.Interop.ExportAttribute>()?.Name == method && x.GetParameters().Length == args.Length)
                ?? obj.GetType().GetMethods().FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length)
                ?? throw new InvalidOperationException("no method " + method + "/" + args.Length + " on " + obj.GetType().Name);
            object result = null;
            var t = new Thread(() => { try { result = m.Invoke(obj, args.Cast<object>().ToArray()); } catch (TargetInvocationException e) { Host.ReportCrash(e.InnerException); } });
            t.Start();
            t.Join();
            return result?.ToString();
        }

        /// <summary>Waits until the UI thread's queue is empty and the app's background work is idle (no thread-pool work
        /// queued or finishing, no HTTP request in flight, no UI post due within 3 s) for ~300 ms; false on timeout.</summary>
        public bool Wait(int timeoutMillis = 30000)
        {
            var deadline = DateTime.UtcNow.AddMilliseconds(timeoutMillis);
            long lastCompleted = -1;
            DateTime stableSince = DateTime.MaxValue;
            while (DateTime.UtcNow < deadline)
            {
                ui.Invoke(() => { Host.RunLayoutPasses(); return 0; });
                long completed = ThreadPool.CompletedWorkItemCount;
                bool idle = ui.Idle && ThreadPool.PendingWorkItemCount == 0 && http.InFlight == 0 && !ui.HasDelayedWithin(3000);
                if (idle && completed - lastCompleted <= 1)
                {
                    if (stableSince == DateTime.MaxValue) stableSince = DateTime.UtcNow;
                    if ((DateTime.UtcNow - stableSince).TotalMilliseconds >= 300) return true;
                }
                else stableSince = DateTime.MaxValue;
                lastCompleted = ThreadPool.CompletedWorkItemCount;
                Thread.Sleep(50);
            }
            return false;
        }

        // ---------- helpers (UI thread) ----------

        static IEnumerable<View> Roots()
        {
            List<Dialog> dialogs;
            lock (Host.Gate) dialogs = Host.Dialogs.ToList();
            for (int i = dialogs.Count - 1; i >= 0; i--) yield return dialogs[i].Window.DecorView;
            var a = Host.TopActivity;
            if (a != null)
            {
                yield return a.Window.DecorView;
                if (a.OptionsMenu != null)
                    foreach (var item in a.OptionsMenu.All().Where(x => x.IsVisible && x.ActionView != null)) yield return item.ActionView;
            }
        }

        /// <summary>"name" or "name#n": the n-th visible view with that id, dialogs first.</summary>
        static View FindVisible(string idName, bool required)
        {
            int nth = 0;
            int hash = idName.LastIndexOf('#');
            if (hash > 0 && int.TryParse(idName.Substring(hash + 1), out var n)) { nth = n; idName = idName.Substring(0, hash); }
            int id = ResolveIdName(idName);
            if (id == 0) { if (required) throw new ArgumentException("no id named '" + idName + "'"); return null; }
            var matches = Roots().SelectMany(ScreenPrinter.Visible).Where(v => v.Id == id).ToList();
            if (nth < matches.Count) return matches[nth];
            if (required) throw new InvalidOperationException("no visible view '" + idName + "'");
            return null;
        }

        static int ResolveIdName(string idName)
        {
            if (idName == "home" || idName == "android:home") return Android.Resource.Id.Home;
            if (idName.StartsWith("android:")) return AppResources.IdOf("id", idName);
            return AppResources.IdOf("id", idName);
        }

        static View ActionViewOf(string idName)
        {
            var item = MenuItem(idName);
            return item?.ActionView;
        }

        static StandInMenuItem MenuItem(string idName)
        {
            var a = Host.TopActivity;
            int id = ResolveIdName(idName);
            if (a?.OptionsMenu == null || id == 0) return null;
            return a.OptionsMenu.All().FirstOrDefault(i => i.ItemId == id);
        }

        static void SelectMenu(string idName)
        {
            var a = Host.TopActivity ?? throw new InvalidOperationException("the app is closed");
            if (ResolveIdName(idName) == Android.Resource.Id.Home)
            {
                var tb = a.ActionBarToolbar;
                if (tb != null && tb.HasNavigation && tb.Visibility == ViewStates.Visible) { tb.PerformNavigationClick(); return; }
                DispatchMenu(a, new StandInMenuItem(a, Android.Resource.Id.Home, 0, 0, "home"));
                return;
            }
            var item = MenuItem(idName) ?? throw new InvalidOperationException("no menu item '" + idName + "'");
            if (!item.IsVisible) throw new InvalidOperationException("menu item '" + idName + "' is hidden");
            if (!item.IsEnabled) throw new InvalidOperationException("menu item '" + idName + "' is disabled");
            DispatchMenu(a, item);
            if (item.ActionView != null && (item.Show & ShowAsAction.CollapseActionView) != 0) item.ExpandActionView();
        }

        internal static void DispatchMenu(Activity a, IMenuItem item)
        {
            if (a.OnOptionsItemSelected(item)) return;
            foreach (var f in a.MenuFragments().Where(f => f.Core.HasOptionsMenu && f.Core.MenuVisible).ToList())
                if (f.CoreOptionsItemSelected(item)) return;
        }

        static void PickDialogItem(AlertDialog d, int index)
        {
            if (index < 0 || index >= d.Items.Length) throw new ArgumentOutOfRangeException(nameof(index));
            d.ItemsHandler?.Invoke(d, new DialogClickEventArgs(index));
            d.Dismiss();
        }

        /// <summary>A finger on the view: the nearest view up the tree that takes touches gets it (a list row without its own
        /// click handler becomes the list's item click).</summary>
        static void TapView(View v)
        {
            if (!v.Enabled) throw new InvalidOperationException("'" + (ScreenPrinter.IdName(v.Id) ?? v.GetType().Name) + "' is disabled");
            for (View x = v; x != null; x = x.Parent as View)
            {
                if (x.Parent is AdapterView list && !(x.HasClickHandler))
                {
                    int pos = list.IndexOfChild(x);
                    list.PerformItemClick(x, pos, list.GetItemIdAtPosition(pos));
                    return;
                }
                if (Takes(x)) { if (!x.Enabled) throw new InvalidOperationException("'" + (ScreenPrinter.IdName(x.Id) ?? x.GetType().Name) + "' is disabled"); x.Tap(); return; }
            }
            v.Tap();
        }

        static bool Takes(View x) => x.HasClickHandler || x is CompoundButton || x is EditText || x is AbsSpinner || x is Android.Support.V7.Widget.SearchView || x.Clickable;

        /// <summary>Counts HTTP requests in flight (System.Net.Http events), so Wait can see network work.</summary>
        sealed class HttpActivity : EventListener
        {
            int inFlight;
            internal int InFlight => Volatile.Read(ref inFlight);
            protected override void OnEventSourceCreated(EventSource source)
            {
                if (source.Name == "System.Net.Http") EnableEvents(source, EventLevel.Informational);
            }
            protected override void OnEventWritten(EventWrittenEventArgs e)
            {
                if (e.EventName == "RequestStart") Interlocked.Increment(ref inFlight);
                else if (e.EventName == "RequestStop") { if (Interlocked.Decrement(ref inFlight) < 0) Interlocked.Exchange(ref inFlight, 0); }
            }
        }
    }
}
