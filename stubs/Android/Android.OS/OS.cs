// Stand-in for Mono.Android's Android.OS: Bundle (a key/value map), Build facts of the stand-in device,
// Handler/Looper running work on the device's UI thread, SystemClock.
using System;
using System.Collections.Generic;
using System.Linq;
using AndroidStandIn;

namespace Android.OS
{
    public interface IParcelable : Android.Runtime.IJavaObject { }

    public interface IBinder : Android.Runtime.IJavaObject { }

    internal sealed class WindowToken : Java.Lang.Object, IBinder { }

    public sealed class Bundle : Java.Lang.Object, IParcelable
    {
        readonly Dictionary<string, object> map = new Dictionary<string, object>();
        public Bundle() { }
        public Bundle(Bundle b) { if (b != null) foreach (var p in b.map) map[p.Key] = p.Value; }

        public bool ContainsKey(string key) => key != null && map.ContainsKey(key);
        public ICollection<string> KeySet() => map.Keys.ToList();
        public int Size() => map.Count;
        public bool IsEmpty => map.Count == 0;
        public void Remove(string key) => map.Remove(key);
        public void Clear() => map.Clear();
        public void PutAll(Bundle b) { if (b != null) foreach (var p in b.map) map[p.Key] = p.Value; }

        public Java.Lang.Object Get(string key)
        {
            if (!map.TryGetValue(key, out var v) || v == null) return null;
            return v switch
            {
                Java.Lang.Object o => o,
                string s => new Java.Lang.String(s),
                int i => new Java.Lang.Integer(i),
                long l => new Java.Lang.Long(l),
                bool b => new Java.Lang.Boolean(b),
                double d => new Java.Lang.Double(d),
                float f => new Java.Lang.Float(f),
                _ => new Java.Lang.String(v.ToString())
            };
        }

        T Read<T>(string key, T def) => key != null && map.TryGetValue(key, out var v) && v is T t ? t : def;

        public void PutString(string key, string value) => map[key] = value;
        public void PutCharSequence(string key, Java.Lang.ICharSequence value) => map[key] = value;
        public void PutInt(string key, int value) => map[key] = value;
        public void PutLong(string key, long value) => map[key] = value;
        public void PutBoolean(string key, bool value) => map[key] = value;
        public void PutDouble(string key, double value) => map[key] = value;
        public void PutFloat(string key, float value) => map[key] = value;
        public void PutStringArray(string key, string[] value) => map[key] = value;
        public void PutStringArrayList(string key, IList<string> value) => map[key] = value;
        public void PutIntArray(string key, int[] value) => map[key] = value;
        public void PutBundle(string key, Bundle value) => map[key] = value;
        public void PutParcelable(string key, IParcelable value) => map[key] = value;
        public void PutSerializable(string key, Java.Lang.Object value) => map[key] = value;

        public string GetString(string key)
        {
            if (key == null || !map.TryGetValue(key, out var v) || v == null) return null;
            return v as string ?? (v is Java.Lang.ICharSequence cs ? cs.ToString() : null);
        }
        public string GetString(string key, string defaultValue) => GetString(key) ?? defaultValue;
        public Java.Lang.ICharSequence GetCharSequence(string key) { var v = Read<object>(key, null); return v as Java.Lang.ICharSequence ?? (v is string s ? new Java.Lang.String(s) : null); }
        public int GetInt(string key) => Read(key, 0);
        public int GetInt(string key, int defaultValue) => Read(key, defaultValue);
        public long GetLong(string key) => key != null && map.TryGetValue(key, out var v) && v is int i ? i : Read(key, 0L);
        public long GetLong(string key, long defaultValue) => key != null && map.TryGetValue(key, out var v) && v is int i ? i : Read(key, defaultValue);
        public bool GetBoolean(string key) => Read(key, false);
        public bool GetBoolean(string key, bool defaultValue) => Read(key, defaultValue);
        public double GetDouble(string key) => Read(key, 0d);
        public double GetDouble(string key, double defaultValue) => Read(key, defaultValue);
        public float GetFloat(string key) => Read(key, 0f);
        public float GetFloat(string key, float defaultValue) => Read(key, defaultValue);
        public string[] GetStringArray(string key) => Read<string[]>(key, null);
        public IList<string> GetStringArrayList(string key) => Read<IList<string>>(key, null);
        public int[] GetIntArray(string key) => Read<int[]>(key, null);
        public Bundle GetBundle(string key) => Read<Bundle>(key, null);
        public Java.Lang.Object GetParcelable(string key) => Read<object>(key, null) as Java.Lang.Object;
        public Java.Lang.Object GetSerializable(string key) => Read<object>(key, null) as Java.Lang.Object;

        public override string ToString() => "Bundle[{" + string.Join(", ", map.Select(p => p.Key + "=" + Host.Describe(p.Value))) + "}]";
    }

    public enum BuildVersionCodes
    {
        Base = 1, Froyo = 8, Gingerbread = 9, Honeycomb = 11, IceCreamSandwich = 14, JellyBean = 16, JellyBeanMr1 = 17, JellyBeanMr2 = 18,
        Kitkat = 19, Lollipop = 21, LollipopMr1 = 22, M = 23, N = 24, NMr1 = 25, O = 26, OMr1 = 27, P = 28, Q = 29, R = 30
    }

    public static class Build
    {
        public static string Manufacturer => "StandIn";
        public static string Model => "Android StandIn Device";
        public static string Brand => "standin";
        public static string Device => "standin";
        public static string Product => "standin";
        public static string Serial => "unknown";

        public static class VERSION
        {
            public static string Release => "9";
            public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
            public static int Sdk => 28;
        }

        public static class VERSION_CODES
        {
            public const int M = 23;
            public const int N = 24;
            public const int O = 26;
        }
    }

    public static class Environment
    {
        public static Java.IO.File ExternalStorageDirectory
        {
            get { string p = System.IO.Path.Combine(Host.DataDir, "sdcard"); System.IO.Directory.CreateDirectory(p); return new Java.IO.File(p); }
        }
        public static string ExternalStorageState => "mounted";
        public const string MediaMounted = "mounted";
        public static string DirectoryDownloads => "Download";
        public static string DirectoryPictures => "Pictures";
        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            string p = System.IO.Path.Combine(ExternalStorageDirectory.Path, type ?? ""); System.IO.Directory.CreateDirectory(p); return new Java.IO.File(p);
        }
    }

    public sealed class Looper : Java.Lang.Object
    {
        static readonly Looper main = new Looper();
        Looper() { }
        public static Looper MainLooper => main;
        public static Looper MyLooper() => Host.Ui != null && Host.Ui.IsCurrent ? main : null;
        public static void Prepare() { }
        public Java.Lang.Thread Thread => new Java.Lang.Thread();
    }

    public class Handler : Java.Lang.Object
    {
        public Handler() { }
        public Handler(Looper looper) { }
        public Handler(Action<Message> handler) { callback = handler; }
        readonly Action<Message> callback;

        public bool Post(Action action) { Host.Post(action); return true; }
        public bool Post(Java.Lang.IRunnable r) { Host.Post(r.Run); return true; }
        public bool PostDelayed(Action action, long delayMillis) { Host.PostDelayed(action, delayMillis); return true; }
        public bool PostDelayed(Java.Lang.IRunnable r, long delayMillis) { Host.PostDelayed(r.Run, delayMillis); return true; }
        public void RemoveCallbacks(Java.Lang.IRunnable r) { }
        public void RemoveCallbacksAndMessages(Java.Lang.Object token) { }
        public bool SendEmptyMessage(int what) { var m = new Message { What = what }; Host.Post(() => HandleMessage(m)); return true; }
        public bool SendMessage(Message msg) { Host.Post(() => HandleMessage(msg)); return true; }
        public virtual void HandleMessage(Message msg) => callback?.Invoke(msg);
    }

    public sealed class Message : Java.Lang.Object
    {
        public int What { get; set; }
        public int Arg1 { get; set; }
        public int Arg2 { get; set; }
        public Java.Lang.Object Obj { get; set; }
    }

    public static class SystemClock
    {
        static readonly System.Diagnostics.Stopwatch since = System.Diagnostics.Stopwatch.StartNew();
        public static long ElapsedRealtime() => since.ElapsedMilliseconds + 3600_000L;
        public static long UptimeMillis() => ElapsedRealtime();
        public static long CurrentThreadTimeMillis() => ElapsedRealtime();
        public static void Sleep(long ms) => System.Threading.Thread.Sleep((int)ms);
    }

    public class PowerManager : Java.Lang.Object { }
}

namespace Android.OS.Storage
{
    /// <summary>Placeholder: the namespace is imported by the app, no type from it is used.</summary>
    public class StorageManager : Java.Lang.Object { }
}
