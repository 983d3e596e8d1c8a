// Stand-in for Mono.Android's Android.Content.Intent, IntentFilter, ComponentName and BroadcastReceiver.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        GrantWriteUriPermission = 0x2,
        NoHistory = 0x40000000,
        SingleTop = 0x20000000,
        NewTask = 0x10000000,
        MultipleTask = 0x8000000,
        ClearTop = 0x4000000,
        ForwardResult = 0x2000000,
        PreviousIsTop = 0x1000000,
        ExcludeFromRecents = 0x800000,
        BroughtToFront = 0x400000,
        ResetTaskIfNeeded = 0x200000,
        LaunchedFromHistory = 0x100000,
        ClearWhenTaskReset = 0x80000,
        NewDocument = 0x80000,
        NoUserAction = 0x40000,
        ReorderToFront = 0x20000,
        NoAnimation = 0x10000,
        ClearTask = 0x8000,
        TaskOnHome = 0x4000
    }

    public class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionCall = "android.intent.action.CALL";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ActionEdit = "android.intent.action.EDIT";
        public const string ActionInsert = "android.intent.action.INSERT";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ActionBootCompleted = "android.intent.action.BOOT_COMPLETED";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraCc = "android.intent.extra.CC";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraTitle = "android.intent.extra.TITLE";
        public const string ExtraIntent = "android.intent.extra.INTENT";

        Bundle extras;
        readonly List<string> categories = new List<string>();

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context packageContext, Type type) { SetClass(packageContext, type); }
        public Intent(string action, Android.Net.Uri uri, Context packageContext, Type type) { Action = action; Data = uri; SetClass(packageContext, type); }
        public Intent(Intent o)
        {
            Action = o.Action; Data = o.Data; Type = o.Type; Flags = o.Flags; Component = o.Component; ComponentType = o.ComponentType; Package = o.Package;
            categories.AddRange(o.categories);
            if (o.extras != null) extras = new Bundle(o.extras);
        }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string DataString => Data?.ToString();
        public string Type { get; set; }
        public ActivityFlags Flags { get; set; }
        public ComponentName Component { get; set; }
        public string Package { get; set; }
        public ICollection<string> Categories => categories.Count == 0 ? null : categories;
        public Bundle Extras => extras == null ? null : new Bundle(extras);
        /// <summary>The class an explicit intent names.</summary>
        internal Type ComponentType { get; set; }

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetData(Android.Net.Uri data) { Data = data; Type = null; return this; }
        public Intent SetType(string type) { Type = type; Data = null; return this; }
        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent AddCategory(string category) { if (!categories.Contains(category)) categories.Add(category); return this; }
        public bool HasCategory(string category) => categories.Contains(category);
        public Intent SetPackage(string packageName) { Package = packageName; return this; }
        public Intent SetComponent(ComponentName component) { Component = component; ComponentType = AndroidStandIn.Host.FindComponentType(component?.ClassName); return this; }
        public Intent SetClass(Context packageContext, Type type)
        {
            ComponentType = type;
            Component = new ComponentName(AndroidStandIn.Host.PackageName, type.FullName);
            return this;
        }
        public Intent SetClassName(string packageName, string className) => SetComponent(new ComponentName(packageName, className));
        public Intent SetClassName(Context packageContext, string className) => SetComponent(new ComponentName(AndroidStandIn.Host.PackageName, className));

        Bundle E => extras ??= new Bundle();
        public Intent PutExtra(string name, string value) { E.PutString(name, value); return this; }
        public Intent PutExtra(string name, Java.Lang.ICharSequence value) { E.PutCharSequence(name, value); return this; }
        public Intent PutExtra(string name, int value) { E.PutInt(name, value); return this; }
        public Intent PutExtra(string name, long value) { E.PutLong(name, value); return this; }
        public Intent PutExtra(string name, bool value) { E.PutBoolean(name, value); return this; }
        public Intent PutExtra(string name, double value) { E.PutDouble(name, value); return this; }
        public Intent PutExtra(string name, float value) { E.PutFloat(name, value); return this; }
        public Intent PutExtra(string name, string[] value) { E.PutStringArray(name, value); return this; }
        public Intent PutExtra(string name, Bundle value) { E.PutBundle(name, value); return this; }
        public Intent PutExtra(string name, IParcelable value) { E.PutParcelable(name, value); return this; }
        public Intent PutExtras(Bundle bundle) { E.PutAll(bundle); return this; }
        public Intent ReplaceExtras(Bundle bundle) { extras = bundle == null ? null : new Bundle(bundle); return this; }
        public void RemoveExtra(string name) => extras?.Remove(name);

        public bool HasExtra(string name) => extras != null && extras.ContainsKey(name);
        public string GetStringExtra(string name) => extras?.GetString(name);
        public Java.Lang.ICharSequence GetCharSequenceExtra(string name) => extras?.GetCharSequence(name);
        public int GetIntExtra(string name, int defaultValue) => extras == null ? defaultValue : extras.GetInt(name, defaultValue);
        public long GetLongExtra(string name, long defaultValue) => extras == null ? defaultValue : extras.GetLong(name, defaultValue);
        public bool GetBooleanExtra(string name, bool defaultValue) => extras == null ? defaultValue : extras.GetBoolean(name, defaultValue);
        public double GetDoubleExtra(string name, double defaultValue) => extras == null ? defaultValue : extras.GetDouble(name, defaultValue);
        public float GetFloatExtra(string name, float defaultValue) => extras == null ? defaultValue : extras.GetFloat(name, defaultValue);
        public string[] GetStringArrayExtra(string name) => extras?.GetStringArray(name);
        public Bundle GetBundleExtra(string name) => extras?.GetBundle(name);
        public Java.Lang.Object GetParcelableExtra(string name) => extras?.GetParcelable(name);

        public ComponentName ResolveActivity(Android.Content.PM.PackageManager pm)
        {
            if (Component != null) return Component;
            var app = AndroidStandIn.Host.ResolveSystemApp(this);
            return app == null ? null : new ComponentName(app.Value.package, app.Value.activity);
        }

        public static Intent CreateChooser(Intent target, string title) => CreateChooser(target, title == null ? null : (Java.Lang.ICharSequence)new Java.Lang.String(title));

        public static Intent CreateChooser(Intent target, Java.Lang.ICharSequence title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.PutExtra(ExtraIntent, target);
            if (title != null) chooser.PutExtra(ExtraTitle, title);
            return chooser;
        }

        /// <summary>One-line description used by the screen print.</summary>
        public override string ToString()
        {
            var parts = new List<string>();
            parts.Add(Action ?? "(no action)");
            if (Data != null) parts.Add(Data.ToString());
            if (Type != null) parts.Add("type=" + Type);
            if (Package != null) parts.Add("package=" + Package);
            if (Component != null) parts.Add("component=" + Component.ClassName);
            if (extras != null)
                foreach (var key in extras.KeySet())
                {
                    var v = extras.Get(key);
                    if (v is Intent inner) parts.Add(key + "={" + inner + "}");
                    else parts.Add(key + "=" + AndroidStandIn.Host.Describe(v));
                }
            return string.Join(" ", parts);
        }
    }

    public class IntentFilter : Java.Lang.Object
    {
        readonly List<string> actions = new List<string>();
        readonly List<string> categories = new List<string>();
        public IntentFilter() { }
        public IntentFilter(string action) { actions.Add(action); }
        public void AddAction(string action) { if (!actions.Contains(action)) actions.Add(action); }
        public void AddCategory(string category) { categories.Add(category); }
        public bool HasAction(string action) => actions.Contains(action);
        public int CountActions() => actions.Count;
        public string GetAction(int index) => actions[index];
        internal bool Matches(Intent intent) => intent?.Action != null && actions.Contains(intent.Action);
    }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(string pkg, string cls) { PackageName = pkg; ClassName = cls; }
        public ComponentName(Context pkg, Type cls) { PackageName = AndroidStandIn.Host.PackageName; ClassName = cls.FullName; }
        public ComponentName(Context pkg, string cls) { PackageName = AndroidStandIn.Host.PackageName; ClassName = cls; }
        public string PackageName { get; }
        public string ClassName { get; }
        public string ShortClassName => ClassName;
        public string FlattenToString() => PackageName + "/" + ClassName;
        public override string ToString() => "ComponentInfo{" + FlattenToString() + "}";
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        protected BroadcastReceiver() { }
        public abstract void OnReceive(Context context, Intent intent);
        public int ResultCode { get; set; }
        public string ResultData { get; set; }
        public bool IsOrderedBroadcast => false;
        public void AbortBroadcast() { }
        public PendingResult GoAsync() => new PendingResult();
        public sealed class PendingResult : Java.Lang.Object { public void Finish() { } }
    }

    public class ActivityNotFoundException : Java.Lang.RuntimeException
    {
        public ActivityNotFoundException() { }
        public ActivityNotFoundException(string message) : base(message) { }
    }

    public interface IDialogInterface : Android.Runtime.IJavaObject
    {
        void Cancel();
        void Dismiss();
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public enum DialogButtonType
    {
        Positive = -1,
        Negative = -2,
        Neutral = -3
    }

    public class ContentResolver : Java.Lang.Object
    {
        internal ContentResolver() { }
    }

    [Flags]
    public enum FileCreationMode { Private = 0, Append = 32768, WorldReadable = 1, WorldWriteable = 2, MultiProcess = 4 }
}
