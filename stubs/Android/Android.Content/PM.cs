// Stand-in for Mono.Android's Android.Content.PM: the app's own package (from Properties/AndroidManifest.xml)
// and the few system apps the stand-in device has (browser, mail/messaging, dialer, calendar, store).
using System;
using System.Collections.Generic;
using System.Linq;
using AndroidStandIn;

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }

    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }

    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1, User = 2, Behind = 3, Sensor = 4, Nosensor = 5, FullSensor = 10 }

    [Flags]
    public enum PackageInfoFlags { Activities = 1, Receivers = 2, Services = 4, Providers = 8, Instrumentation = 16, Signatures = 64, MetaData = 128, MatchDefaultOnly = 65536 }

    [Flags]
    public enum ConfigChanges { Orientation = 128, ScreenSize = 1024, Keyboard = 16, KeyboardHidden = 32, Locale = 4 }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; internal set; }
        public string VersionName { get; internal set; }
        public int VersionCode { get; internal set; }
        public long LongVersionCode => VersionCode;
        public ApplicationInfo ApplicationInfo { get; internal set; }
    }

    public class PackageItemInfo : Java.Lang.Object
    {
        public string Name { get; set; }
        public string PackageName { get; set; }
        internal string Label { get; set; }
        public string LoadLabel(PackageManager pm) => Label ?? Name;
        public Java.Lang.ICharSequence LoadLabelFormatted(PackageManager pm) => new Java.Lang.String(Label ?? Name);
        public Android.Graphics.Drawables.Drawable LoadIcon(PackageManager pm) => new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Gray);
    }

    public class ApplicationInfo : PackageItemInfo
    {
        public ApplicationInfo() { }
        public ApplicationInfo(string packageName) { PackageName = packageName; Name = packageName; }
        public Android.OS.Bundle MetaData { get; set; }
    }

    public class ActivityInfo : PackageItemInfo
    {
        public ApplicationInfo ApplicationInfo { get; set; }
    }

    public class ResolveInfo : Java.Lang.Object
    {
        public ActivityInfo ActivityInfo { get; set; }
        public string LoadLabel(PackageManager pm) => ActivityInfo.LoadLabel(pm);
        public Java.Lang.ICharSequence LoadLabelFormatted(PackageManager pm) => ActivityInfo.LoadLabelFormatted(pm);
        public Android.Graphics.Drawables.Drawable LoadIcon(PackageManager pm) => ActivityInfo.LoadIcon(pm);
    }

    public class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instance = new PackageManager();
        PackageManager() { }

        public class NameNotFoundException : Java.Lang.Exception
        {
            public NameNotFoundException() { }
            public NameNotFoundException(string name) : base(name) { }
        }

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName == Host.PackageName)
                return new PackageInfo { PackageName = packageName, VersionName = Host.VersionName, VersionCode = Host.VersionCode, ApplicationInfo = new ApplicationInfo(packageName) };
            var app = Host.SystemApps.FirstOrDefault(a => a.package == packageName);
            if (app.package == null) throw new NameNotFoundException(packageName);
            return new PackageInfo { PackageName = packageName, VersionName = "1.0", VersionCode = 1, ApplicationInfo = new ApplicationInfo(packageName) };
        }

        public ApplicationInfo GetApplicationInfo(string packageName, PackageInfoFlags flags) => GetPackageInfo(packageName, flags).ApplicationInfo;

        public Intent GetLaunchIntentForPackage(string packageName)
        {
            if (packageName == Host.PackageName && Host.LauncherType != null)
                return new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher).SetComponent(new ComponentName(packageName, Host.LauncherType.FullName));
            var app = Host.SystemApps.FirstOrDefault(a => a.package == packageName);
            if (app.package == null) return null;
            return new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher).SetComponent(new ComponentName(app.package, app.activity));
        }

        public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags)
        {
            var result = new List<ResolveInfo>();
            foreach (var app in Host.SystemApps)
                if (Host.Handles(app, intent))
                    result.Add(new ResolveInfo { ActivityInfo = new ActivityInfo { Name = app.activity, PackageName = app.package, Label = app.label, ApplicationInfo = new ApplicationInfo(app.package) } });
            return result;
        }

        public bool HasSystemFeature(string name) => true;
    }
}
