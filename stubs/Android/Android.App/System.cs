// Stand-in for Mono.Android's AlarmManager, PendingIntent, Notification/NotificationManager and the component
// attributes. Alarms fire their PendingIntent when due; notifications are recorded for the screen print.
using System;
using System.Collections.Generic;
using Android.Content;
using AndroidStandIn;

namespace Android.App
{
    public enum AlarmType { RtcWakeup = 0, Rtc = 1, ElapsedRealtimeWakeup = 2, ElapsedRealtime = 3 }

    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 1073741824, NoCreate = 536870912, CancelCurrent = 268435456, UpdateCurrent = 134217728, Immutable = 67108864, Mutable = 33554432
    }

    public sealed class PendingIntent : Java.Lang.Object
    {
        internal enum Kind { Activity, Broadcast, Service }
        internal Kind Target;
        internal Intent Intent;
        internal int RequestCode;
        internal Context Context;

        PendingIntent() { }
        static PendingIntent Make(Kind kind, Context context, int requestCode, Intent intent) =>
            new PendingIntent { Target = kind, Context = context, RequestCode = requestCode, Intent = intent == null ? null : new Intent(intent) };
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => Make(Kind.Activity, context, requestCode, intent);
        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => Make(Kind.Broadcast, context, requestCode, intent);
        public static PendingIntent GetService(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => Make(Kind.Service, context, requestCode, intent);
        public string CreatorPackage => Host.PackageName;

        /// <summary>Sends the intent as its kind says (starts the activity, delivers the broadcast, starts the service).</summary>
        public void Send() => Send(null);
        internal void Send(Action<Intent> fill)
        {
            var i = new Intent(Intent);
            fill?.Invoke(i);
            var ctx = Context ?? Host.AppContext;
            switch (Target)
            {
                case Kind.Activity: Host.RunOnUi(() => Host.StartActivity(ctx, i.AddFlags(ActivityFlags.NewTask), -1)); break;
                case Kind.Broadcast: Host.SendBroadcast(ctx, i, false); break;
                case Kind.Service: Host.StartService(ctx, i); break;
            }
        }
        public void Cancel() => Host.CancelAlarm(this);
        internal bool SameAs(PendingIntent o) => o != null && o.Target == Target && o.RequestCode == RequestCode && Host.SameIntent(o.Intent, Intent);
        public override bool Equals(object obj) => obj is PendingIntent p && SameAs(p);
        public override int GetHashCode() => RequestCode;
    }

    public sealed class AlarmManager : Java.Lang.Object
    {
        internal static readonly AlarmManager Instance = new AlarmManager();
        AlarmManager() { }
        public const long IntervalDay = 86400000L;
        public const long IntervalHour = 3600000L;
        public const long IntervalFifteenMinutes = 900000L;
        public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation) => Host.SetAlarm(type, triggerAtMillis, 0, operation);
        public void SetExact(AlarmType type, long triggerAtMillis, PendingIntent operation) => Host.SetAlarm(type, triggerAtMillis, 0, operation);
        public void SetExactAndAllowWhileIdle(AlarmType type, long triggerAtMillis, PendingIntent operation) => Host.SetAlarm(type, triggerAtMillis, 0, operation);
        public void SetAndAllowWhileIdle(AlarmType type, long triggerAtMillis, PendingIntent operation) => Host.SetAlarm(type, triggerAtMillis, 0, operation);
        public void SetRepeating(AlarmType type, long triggerAtMillis, long intervalMillis, PendingIntent operation) => Host.SetAlarm(type, triggerAtMillis, intervalMillis, operation);
        public void SetInexactRepeating(AlarmType type, long triggerAtMillis, long intervalMillis, PendingIntent operation) => Host.SetAlarm(type, triggerAtMillis, intervalMillis, operation);
        public void Cancel(PendingIntent operation) => Host.CancelAlarm(operation);
    }

    [Flags]
    public enum NotificationDefaults { Sound = 1, Vibrate = 2, Lights = 4, All = -1 }

    public enum NotificationPriority { Min = -2, Low = -1, Default = 0, High = 1, Max = 2 }

    public class Notification : Java.Lang.Object
    {
        public Notification() { }
        internal string Title, Text, BigText;
        internal PendingIntent ContentIntentInternal;
        internal bool AutoCancelInternal;
        public PendingIntent ContentIntent { get => ContentIntentInternal; set => ContentIntentInternal = value; }
        public NotificationFlags Flags { get; set; }
        public override string ToString() => (Title ?? "") + (string.IsNullOrEmpty(Text) ? "" : ": " + Text) + (string.IsNullOrEmpty(BigText) || BigText == Text ? "" : " [" + BigText + "]");
    }

    [Flags]
    public enum NotificationFlags { AutoCancel = 16, OngoingEvent = 2, NoClear = 32 }

    public enum NotificationImportance { None = 0, Min = 1, Low = 2, Default = 3, High = 4 }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; }
        public string Id { get; }
        public string Description { get; set; }
    }

    public sealed class NotificationManager : Java.Lang.Object
    {
        internal static readonly NotificationManager Instance = new NotificationManager();
        NotificationManager() { }
        public void Notify(int id, Notification notification) => Host.Notify(null, id, notification);
        public void Notify(string tag, int id, Notification notification) => Host.Notify(tag, id, notification);
        public void Cancel(int id) => Host.CancelNotification(null, id);
        public void CancelAll() => Host.CancelNotification(null, null);
        public void CreateNotificationChannel(NotificationChannel channel) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public string Name { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public bool Exported { get; set; }
        public bool Enabled { get; set; } = true;
        public Android.Content.PM.LaunchMode LaunchMode { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
        public Android.Views.SoftInput WindowSoftInputMode { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public bool ExcludeFromRecents { get; set; }
        public string ParentActivity { get; set; }
        public string TaskAffinity { get; set; }
        public string RoundIcon { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public bool Exported { get; set; }
        public bool Enabled { get; set; } = true;
        public string Permission { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool AllowBackup { get; set; }
        public bool Debuggable { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
        public string DataHost { get; set; }
        public string DataPath { get; set; }
        public string DataPathPrefix { get; set; }
        public string DataPathPattern { get; set; }
        public string DataMimeType { get; set; }
        public string[] DataSchemes { get; set; }
        public string[] DataHosts { get; set; }
        public string[] DataPathPrefixes { get; set; }
        public bool AutoVerify { get; set; }
        public int Priority { get; set; }
        public string Label { get; set; }
        public string Icon { get; set; }
    }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class, AllowMultiple = true)]
    public sealed class MetaDataAttribute : Attribute
    {
        public MetaDataAttribute(string name) { Name = name; }
        public string Name { get; }
        public string Value { get; set; }
        public string Resource { get; set; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class UsesPermissionAttribute : Attribute
    {
        public UsesPermissionAttribute() { }
        public UsesPermissionAttribute(string name) { Name = name; }
        public string Name { get; set; }
    }
}

namespace Android.Content
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Exported { get; set; }
        public string Permission { get; set; }
    }
}
