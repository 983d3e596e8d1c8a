// Stand-in for Mono.Android's Android.Net: Uri (parsed with System.Uri rules) and a ConnectivityManager that
// reports one connected Wi-Fi network (whether the internet answers is up to the http proxy).
using System;
using System.Linq;

namespace Android.Net
{
    public abstract class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        public static Uri Parse(string uriString) => new StringUri(uriString ?? "");
        public static Uri FromParts(string scheme, string ssp, string fragment) => new StringUri(scheme + ":" + ssp + (fragment == null ? "" : "#" + fragment));
        public static Uri FromFile(Java.IO.File file) => new StringUri("file://" + file.AbsolutePath);
        public static string Encode(string s) => s == null ? null : System.Uri.EscapeDataString(s);
        public static string Decode(string s) => s == null ? null : System.Uri.UnescapeDataString(s);
        public static Uri Empty => new StringUri("");
        public abstract string Scheme { get; }
        public abstract string Host { get; }
        public abstract string Path { get; }
        public abstract string Query { get; }
        public abstract string LastPathSegment { get; }
        public abstract string SchemeSpecificPart { get; }
        public abstract string GetQueryParameter(string key);
        public System.Collections.Generic.IList<string> PathSegments => (Path ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries).ToList();
        public Builder BuildUpon() => new Builder(ToString());

        public sealed class Builder : Java.Lang.Object
        {
            string value;
            public Builder() { value = ""; }
            internal Builder(string v) { value = v; }
            public Builder Scheme(string s) { value = s + "://" + value; return this; }
            public Builder Authority(string a) { value += a; return this; }
            public Builder AppendPath(string p) { value = value.TrimEnd('/') + "/" + Encode(p); return this; }
            public Builder AppendQueryParameter(string k, string v) { value += (value.Contains("?") ? "&" : "?") + Encode(k) + "=" + Encode(v); return this; }
            public Uri Build() => Parse(value);
        }
    }

    internal sealed class StringUri : Uri
    {
        readonly string raw;
        readonly System.Uri parsed;
        internal StringUri(string raw)
        {
            this.raw = raw;
            System.Uri.TryCreate(raw, UriKind.Absolute, out parsed);
        }
        public override string Scheme => raw.Contains(':') ? raw.Substring(0, raw.IndexOf(':')) : null;
        public override string Host => parsed != null && !string.IsNullOrEmpty(parsed.Host) ? parsed.Host : null;
        public override string Path => parsed != null ? System.Uri.UnescapeDataString(parsed.AbsolutePath) : raw;
        public override string Query => parsed != null && parsed.Query.Length > 1 ? System.Uri.UnescapeDataString(parsed.Query.Substring(1)) : null;
        public override string LastPathSegment => PathSegments.LastOrDefault();
        public override string SchemeSpecificPart => raw.Contains(':') ? raw.Substring(raw.IndexOf(':') + 1) : raw;
        public override string GetQueryParameter(string key)
        {
            if (parsed == null || parsed.Query.Length < 2) return null;
            foreach (var part in parsed.Query.Substring(1).Split('&'))
            {
                int eq = part.IndexOf('=');
                string k = System.Uri.UnescapeDataString(eq < 0 ? part : part.Substring(0, eq));
                if (k == key) return eq < 0 ? "" : System.Uri.UnescapeDataString(part.Substring(eq + 1).Replace('+', ' '));
            }
            return null;
        }
        public override string ToString() => raw;
        public override bool Equals(object obj) => obj is Uri u && u.ToString() == raw;
        public override int GetHashCode() => raw.GetHashCode();
    }

    public enum ConnectivityType { Mobile = 0, Wifi = 1, Wimax = 6, Ethernet = 9, Bluetooth = 7, Dummy = 8, Vpn = 17 }

    public class NetworkInfo : Java.Lang.Object
    {
        internal NetworkInfo() { }
        public bool IsConnected => true;
        public bool IsConnectedOrConnecting => true;
        public bool IsAvailable => true;
        public ConnectivityType Type => ConnectivityType.Wifi;
        public string TypeName => "WIFI";
        public NetworkInfo.State GetState() => NetworkInfo.State.Connected;
        public enum State { Connecting, Connected, Suspended, Disconnecting, Disconnected, Unknown }
    }

    public sealed class ConnectivityManager : Java.Lang.Object
    {
        internal static readonly ConnectivityManager Instance = new ConnectivityManager();
        ConnectivityManager() { }
        public const string ConnectivityAction = "android.net.conn.CONNECTIVITY_CHANGE";
        public NetworkInfo ActiveNetworkInfo { get; } = new NetworkInfo();
        public NetworkInfo GetNetworkInfo(ConnectivityType type) => type == ConnectivityType.Wifi ? ActiveNetworkInfo : null;
        public NetworkInfo[] GetAllNetworkInfo() => new[] { ActiveNetworkInfo };
    }
}

namespace Android.Net.Http
{
    public class SslError : Java.Lang.Object
    {
        public SslError(int error, string url) { PrimaryError = error; Url = url; }
        public int PrimaryError { get; }
        public string Url { get; }
    }
}
