// Stand-in for Mono.Android's Android.App.Activity, Application and services: the device host runs their
// lifecycle (OnCreate/OnStart/OnResume ... OnDestroy), options menu and back key; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using AndroidStandIn;

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }

    public class Activity : ContextThemeWrapper
    {
        readonly Window window;
        FragmentManager appFragments;
        internal StandInMenu OptionsMenu;
        internal int LifecycleState; // FragmentState values; -1 destroyed
        internal bool Finishing;
        string title;

        public Activity()
        {
            window = new Window(this);
        }

        protected Activity(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : this() { }

        public Intent Intent { get; set; }
        public Window Window => window;
        public virtual IWindowManager WindowManager => (IWindowManager)Host.GetSystemService(WindowService, this);
        public Application Application => Host.AppContext as Application;
        public Activity Parent => null;
        public bool IsFinishing => Finishing;
        public bool IsDestroyed => LifecycleState < 0;
        public bool IsChangingConfigurations => false;
        public int TaskId => 1;
        public ComponentName CallingActivity => null;
        public View CurrentFocus => window.CurrentFocus;
        public LayoutInflater LayoutInflater => LayoutInflater.From(this);
        public virtual MenuInflater MenuInflater => new MenuInflater(this);
        public virtual ActionBar ActionBar => null;
        public SoftInput RequestedSoftInput { get; set; }
        public ScreenOrientation RequestedOrientation { get; set; }

        public string Title
        {
            get => title;
            set { title = value; OnTitleChanged(value); }
        }
        public Java.Lang.ICharSequence TitleFormatted { get => title == null ? null : new Java.Lang.String(title); set => Title = value?.ToString(); }
        public void SetTitle(int titleId) => Title = GetString(titleId);
        internal virtual void OnTitleChanged(string value) { }

        public FragmentManager FragmentManager => appFragments ??= new FragmentManager(new FragmentManagerCore(() => this, id => FindViewById(id)) { HostState = Math.Max(0, LifecycleState) });
        internal FragmentManagerCore AppFragmentCore => appFragments?.Core;

        public View FindViewById(int id) => window.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => window.FindViewById<T>(id);
        public virtual void SetContentView(int layoutResID) => window.SetContentView(layoutResID);
        public virtual void SetContentView(View view) => window.SetContentView(view);
        public virtual void SetContentView(View view, ViewGroup.LayoutParams @params) => window.SetContentView(view);
        public bool RequestWindowFeature(WindowFeatures featureId) => true;

        public void RunOnUiThread(Action action) => Host.RunOnUi(action);
        public void RunOnUiThread(Java.Lang.IRunnable action) => Host.RunOnUi(action.Run);

        public virtual void Finish() => Host.FinishActivity(this);
        public void FinishAffinity() => Host.FinishActivity(this);
        public bool MoveTaskToBack(bool nonRoot) => false;
        public void OverridePendingTransition(int enterAnim, int exitAnim) { }
        public virtual void InvalidateOptionsMenu() => Host.InvalidateMenu();
        public void SetResult(Result resultCode) { }
        public void SetResult(Result resultCode, Intent data) { }
        public virtual void StartActivityForResult(Intent intent, int requestCode) => Host.StartActivity(this, intent, requestCode);

        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual void OnBackPressed() => Finish();
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Permission[] grantResults) { }
        public virtual void OnAttachedToWindow() { }
        public virtual void OnWindowFocusChanged(bool hasFocus) { }
        public virtual void OnUserInteraction() { }
        public virtual void OnLowMemory() { }

        /// <summary>The stand-in grants every permission: the request is answered right away with Granted.</summary>
        public void RequestPermissions(string[] permissions, int requestCode) =>
            Host.Post(() => OnRequestPermissionsResult(requestCode, permissions, permissions.Select(_ => Permission.Granted).ToArray()));
        public virtual bool ShouldShowRequestPermissionRationale(string permission) => false;

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnPostCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPostResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnNewIntent(Intent intent) { }
        protected virtual void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data) { }
        protected virtual void OnSaveInstanceState(Bundle outState) { }
        protected virtual void OnRestoreInstanceState(Bundle savedInstanceState) { }
        protected virtual void OnUserLeaveHint() { }

        // ---- called by the device host ----
        internal void PerformCreate()
        {
            LifecycleState = FragmentState.Created;
            OnCreate(null);
            OnPostCreate(null);
            DispatchFragments(FragmentState.ActivityCreated);
        }
        internal void PerformStart() { OnStart(); LifecycleState = FragmentState.Started; DispatchFragments(FragmentState.Started); }
        internal void PerformRestart() => OnRestart();
        internal void PerformResume() { OnResume(); OnPostResume(); LifecycleState = FragmentState.Resumed; DispatchFragments(FragmentState.Resumed); Host.InvalidateMenu(); }
        internal void PerformPause() { DispatchFragments(FragmentState.Started); LifecycleState = FragmentState.Started; OnPause(); }
        internal void PerformStop() { DispatchFragments(FragmentState.ActivityCreated); LifecycleState = FragmentState.ActivityCreated; OnStop(); }
        internal void PerformDestroy() { DispatchFragments(FragmentState.Initializing); LifecycleState = -1; OnDestroy(); }
        internal void PerformNewIntent(Intent intent) => OnNewIntent(intent);
        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        internal virtual void DispatchFragments(int state)
        {
            if (appFragments != null) appFragments.Core.DispatchState(state);
        }

        /// <summary>Fragments with options menus, in the order Android asks them.</summary>
        internal virtual IEnumerable<IFragmentCore> MenuFragments() => appFragments?.Core.Active() ?? Enumerable.Empty<IFragmentCore>();

        internal virtual Android.Support.V7.Widget.Toolbar ActionBarToolbar => null;
    }

    public class Application : ContextWrapper
    {
        public Application() { }
        protected Application(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }
        /// <summary>The app's context (the device's Application instance).</summary>
        public static Context Context => Host.AppContext;
        public virtual void OnCreate() { }
        public virtual void OnTerminate() { }
        public virtual void OnLowMemory() { }
    }

    public enum StartCommandResult { NotSticky = 2, Sticky = 1, RedeliverIntent = 3, StickyCompatibility = 0 }
    [Flags] public enum StartCommandFlags { Redelivery = 1, Retry = 2 }

    public abstract class Service : ContextWrapper
    {
        protected Service() { }
        public virtual void OnCreate() { }
        public virtual StartCommandResult OnStartCommand(Intent intent, [Android.Runtime.GeneratedEnum] StartCommandFlags flags, int startId) => StartCommandResult.NotSticky;
        public abstract IBinder OnBind(Intent intent);
        public virtual void OnDestroy() { }
        public void StopSelf() { }
        public void StopForeground(bool removeNotification) { }
        public void StartForeground(int id, Notification notification) { }
        internal virtual void Deliver(Intent intent) { OnCreate(); OnStartCommand(intent, 0, 1); }
    }

    public abstract class IntentService : Service
    {
        protected IntentService() { }
        protected IntentService(string name) { Name = name; }
        internal string Name { get; }
        protected abstract void OnHandleIntent(Intent intent);
        public override IBinder OnBind(Intent intent) => null;
        /// <summary>OnHandleIntent runs on a worker thread, as Android's IntentService does.</summary>
        internal override void Deliver(Intent intent)
        {
            OnCreate();
            Host.RunInBackground(() => { try { OnHandleIntent(intent); } finally { Host.Post(OnDestroy); } });
        }
    }

    public class ActionBar : Java.Lang.Object
    {
        public class TabEventArgs : EventArgs
        {
            public TabEventArgs(FragmentTransaction ft) { FragmentTransaction = ft; }
            public FragmentTransaction FragmentTransaction { get; }
        }
        public string Title { get; set; }
    }
}

namespace Android.App.Job
{
    /// <summary>Placeholder: the namespace is imported by the app, no type from it is used.</summary>
    public abstract class JobService : Android.App.Service { }
}
