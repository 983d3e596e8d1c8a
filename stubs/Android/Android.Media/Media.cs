// Stand-in for Mono.Android's Android.Media: a MediaPlayer that keeps its state (source, playing) and plays
// nothing; RingtoneManager gives the default notification/alarm sound URIs.
using System;

namespace Android.Media
{
    public enum Stream { VoiceCall = 0, System = 1, Ring = 2, Music = 3, Alarm = 4, Notification = 5 }

    [Flags]
    public enum RingtoneType { Ringtone = 1, Notification = 2, Alarm = 4, All = 7 }

    public class MediaPlayer : Java.Lang.Object
    {
        public MediaPlayer() { }
        public static MediaPlayer Create(Android.Content.Context context, int resid) => new MediaPlayer { source = "android.resource://" + AndroidStandIn.Host.PackageName + "/" + resid, prepared = true };
        public static MediaPlayer Create(Android.Content.Context context, Android.Net.Uri uri) => new MediaPlayer { source = uri?.ToString(), prepared = true };
        string source;
        bool prepared;
        public bool IsPlaying { get; private set; }
        public bool Looping { get; set; }
        public int Duration => 0;
        public int CurrentPosition => 0;
        public void SetAudioStreamType(Stream streamtype) { }
        public void SetDataSource(Android.Content.Context context, Android.Net.Uri uri) { source = uri?.ToString(); }
        public void SetDataSource(string path) { source = path; }
        public void SetVolume(float left, float right) { }
        public void Prepare() { if (source == null) throw new Java.Lang.IllegalStateException("no data source"); prepared = true; }
        public void PrepareAsync() => Prepare();
        public void Start() { if (!prepared) throw new Java.Lang.IllegalStateException("not prepared"); IsPlaying = true; }
        public void Pause() => IsPlaying = false;
        public void Stop() { IsPlaying = false; prepared = false; }
        public void Reset() { IsPlaying = false; prepared = false; source = null; }
        public void Release() => Reset();
        internal string Source => source;
    }

    public static class RingtoneManager
    {
        public static Android.Net.Uri GetDefaultUri(RingtoneType type) => Android.Net.Uri.Parse(type == RingtoneType.Alarm ? "content://settings/system/alarm_alert" : type == RingtoneType.Ringtone ? "content://settings/system/ringtone" : "content://settings/system/notification_sound");
        public static Ringtone GetRingtone(Android.Content.Context context, Android.Net.Uri uri) => new Ringtone();
    }

    public class Ringtone : Java.Lang.Object
    {
        public bool IsPlaying { get; private set; }
        public void Play() => IsPlaying = true;
        public void Stop() => IsPlaying = false;
    }

    public class AudioManager : Java.Lang.Object { }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
        public const string ActionSettings = "android.settings.SETTINGS";
        public const string ActionWirelessSettings = "android.settings.WIRELESS_SETTINGS";

        public static class Secure
        {
            public const string AndroidId = "android_id";
            /// <summary>ANDROID_ID: a random 64-bit hex id made once per app-data folder and kept there.</summary>
            public static string GetString(Android.Content.ContentResolver resolver, string name) => name == AndroidId ? AndroidStandIn.Host.AndroidId() : null;
        }

        public static class System
        {
            public static string GetString(Android.Content.ContentResolver resolver, string name) => null;
        }
    }

    public static class CalendarContract
    {
        public const string ExtraEventBeginTime = "beginTime";
        public const string ExtraEventEndTime = "endTime";
        public const string ExtraEventAllDay = "allDay";

        public static class EventsColumns
        {
            public const string Title = "title";
            public const string Description = "description";
            public const string EventLocation = "eventLocation";
            public const string EventTimezone = "eventTimezone";
            public const string HasAlarm = "hasAlarm";
            public const string Dtstart = "dtstart";
            public const string Dtend = "dtend";
        }

        public static class Events
        {
            public static Android.Net.Uri ContentUri => Android.Net.Uri.Parse("content://com.android.calendar/events");
        }
    }

    public static class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ExtraOutput = "output";

        public static class Images
        {
            public static class Media
            {
                public static string InsertImage(Android.Content.ContentResolver cr, Android.Graphics.Bitmap source, string title, string description) => "content://media/external/images/media/1";
            }
        }
    }
}

namespace Android.Telephony
{
    public enum NetworkType { Unknown = 0, Gprs = 1, Edge = 2, Umts = 3, Cdma = 4, Evdo0 = 5, EvdoA = 6, OneXrtt = 7, Hsdpa = 8, Hsupa = 9, Hspa = 10, Iden = 11, EvdoB = 12, Lte = 13, Ehrpd = 14, Hspap = 15, Gsm = 16, TdScdma = 17, Iwlan = 18, Nr = 20 }

    public class TelephonyManager : Java.Lang.Object
    {
        internal static readonly TelephonyManager Instance = new TelephonyManager();
        TelephonyManager() { }
        /// <summary>The stand-in device is on Wi-Fi; the mobile network type is unknown.</summary>
        public NetworkType NetworkType => NetworkType.Unknown;
        public string NetworkOperatorName => "";
        public string SimCountryIso => "in";
        public string NetworkCountryIso => "in";
    }
}
