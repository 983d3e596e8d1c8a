// Stand-in for Mono.Android's Android.Content.Context: resources, assets, system services, activities,
// services and broadcasts, all served by the device stand-in (AndroidStandIn.Host).
using System;
using System.IO;
using AndroidStandIn;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string AlarmService = "alarm";
        public const string ConnectivityService = "connectivity";
        public const string InputMethodService = "input_method";
        public const string LocationService = "location";
        public const string TelephonyService = "phone";
        public const string WindowService = "window";
        public const string NotificationService = "notification";
        public const string ClipboardService = "clipboard";
        public const string VibratorService = "vibrator";
        public const string LayoutInflaterService = "layout_inflater";
        public const string AudioService = "audio";
        public const string PowerService = "power";

        protected Context() { }

        public virtual Context ApplicationContext => Host.AppContext;
        public virtual Android.Content.Res.AssetManager Assets => Android.Content.Res.AssetManager.Instance;
        public virtual Android.Content.Res.Resources Resources => Android.Content.Res.Resources.Instance;
        public virtual string PackageName => Host.PackageName;
        public virtual Android.Content.PM.PackageManager PackageManager => Android.Content.PM.PackageManager.Instance;
        public virtual ContentResolver ContentResolver => Host.Resolver;
        public virtual Android.Content.PM.ApplicationInfo ApplicationInfo => new Android.Content.PM.ApplicationInfo(PackageName);
        public virtual Android.Content.Res.Resources.Theme Theme => new Android.Content.Res.Resources.Theme();
        public virtual Java.IO.File CacheDir => Dir("cache");
        public virtual Java.IO.File FilesDir => Dir("files");
        public virtual Java.IO.File ExternalCacheDir => Dir("external/cache");
        public virtual Java.IO.File GetExternalFilesDir(string type) => Dir(type == null ? "external/files" : "external/files/" + type);
        public virtual Java.IO.File GetDatabasePath(string name) { var d = Dir("databases"); return new Java.IO.File(d, name); }
        public virtual Java.IO.File GetDir(string name, FileCreationMode mode) => Dir("app_" + name);

        static Java.IO.File Dir(string relative)
        {
            string path = Path.Combine(Host.DataDir, relative);
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }

        public string GetString(int resId) => Resources.GetString(resId);
        public string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);
        public string GetText(int resId) => Resources.GetText(resId);
        public Java.Lang.ICharSequence GetTextFormatted(int resId) => Resources.GetTextFormatted(resId);

        public virtual Java.Lang.Object GetSystemService(string name) => Host.GetSystemService(name, this);

        public virtual void StartActivity(Intent intent) => Host.StartActivity(this, intent, -1);
        public virtual void StartActivity(Intent intent, Android.OS.Bundle options) => StartActivity(intent);
        public void StartActivity(Type type) => StartActivity(new Intent(this, type));
        public virtual ComponentName StartService(Intent service) => Host.StartService(this, service);
        public virtual bool StopService(Intent service) => true;
        public virtual void SendBroadcast(Intent intent) => Host.SendBroadcast(this, intent, false);
        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) { Host.RegisterReceiver(receiver, filter, false); return null; }
        public virtual void UnregisterReceiver(BroadcastReceiver receiver) => Host.UnregisterReceiver(receiver, false);

        public Android.Content.Res.TypedArray ObtainStyledAttributes(Android.Util.IAttributeSet set, int[] attrs) => new Android.Content.Res.TypedArray(set, attrs);
        public Android.Content.Res.TypedArray ObtainStyledAttributes(Android.Util.IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes) => new Android.Content.Res.TypedArray(set, attrs);

        public virtual Android.Content.PM.Permission CheckSelfPermission(string permission) => Android.Content.PM.Permission.Granted;
        public virtual Android.Content.PM.Permission CheckCallingOrSelfPermission(string permission) => Android.Content.PM.Permission.Granted;
    }

    public class ContextWrapper : Context
    {
        public ContextWrapper() { }
        public ContextWrapper(Context @base) { BaseContext = @base; }
        public Context BaseContext { get; private set; }
        protected virtual void AttachBaseContext(Context @base) { BaseContext = @base; }
    }
}

namespace Android.Views
{
    public class ContextThemeWrapper : Android.Content.ContextWrapper
    {
        public ContextThemeWrapper() { }
        public ContextThemeWrapper(Android.Content.Context @base, int themeResId) : base(@base) { }
        public virtual void SetTheme(int resid) { }
    }
}
