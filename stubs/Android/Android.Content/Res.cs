// Stand-in for Mono.Android's Android.Content.Res: Resources reads the app's Resources/values*/ files,
// AssetManager reads <base>/Assets/, TypedArray reads a layout element's attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AndroidStandIn;

namespace Android.Content.Res
{
    public class Configuration : Java.Lang.Object
    {
        public Configuration() { }
        public Configuration(Configuration o) { Locale = o?.Locale; }
        public Java.Util.Locale Locale { get; set; }
        public void SetLocale(Java.Util.Locale locale) => Locale = locale;
        public Android.Content.Res.Orientation Orientation { get; set; } = Android.Content.Res.Orientation.Portrait;
    }

    public enum Orientation { Undefined = 0, Portrait = 1, Landscape = 2 }

    public class ColorStateList : Java.Lang.Object
    {
        public ColorStateList(int[][] states, int[] colors) { DefaultColor = colors != null && colors.Length > 0 ? colors[0] : 0; }
        public static ColorStateList ValueOf(Android.Graphics.Color color) => new ColorStateList(null, new[] { color.ToArgb() });
        public int DefaultColor { get; }
    }

    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources Instance = new Resources();
        readonly Configuration configuration = new Configuration { Locale = Java.Util.Locale.Default };
        readonly Android.Util.DisplayMetrics metrics = Android.Util.DisplayMetrics.Device();

        /// <summary>Language whose values-xx folder overrides values/ (set by UpdateConfiguration).</summary>
        internal static string CurrentLanguage;

        public static Resources System => Instance;

        public Configuration Configuration => configuration;
        public Android.Util.DisplayMetrics DisplayMetrics => metrics;

        public void UpdateConfiguration(Configuration config, Android.Util.DisplayMetrics dm)
        {
            if (config?.Locale != null)
            {
                configuration.Locale = config.Locale;
                CurrentLanguage = config.Locale.Language == "en" ? null : config.Locale.Language;
            }
        }

        public string GetString(int id) => AppResources.GetString(id);
        public string GetString(int id, params Java.Lang.Object[] formatArgs) => JavaFormat(AppResources.GetString(id), formatArgs);
        public string GetText(int id) => AppResources.GetString(id);
        public Java.Lang.ICharSequence GetTextFormatted(int id) => new Java.Lang.String(AppResources.GetString(id));
        public string[] GetStringArray(int id) => AppResources.GetStringArray(id);
        public int[] GetIntArray(int id) => AppResources.GetStringArray(id).Select(int.Parse).ToArray();
        public Android.Graphics.Color GetColor(int id) => new Android.Graphics.Color(AppResources.GetColor(id));
        public Android.Graphics.Color GetColor(int id, Theme theme) => GetColor(id);
        public float GetDimension(int id) => AppResources.GetDimension(id);
        public int GetDimensionPixelSize(int id) => (int)Math.Round(AppResources.GetDimension(id));
        public int GetDimensionPixelOffset(int id) => (int)AppResources.GetDimension(id);
        public int GetInteger(int id) => int.Parse(AppResources.Resolve(AppResources.Value("integer", AppResources.NameOf(id))?.Value.Trim() ?? throw new NotFoundException("#0x" + id.ToString("x"))));
        public bool GetBoolean(int id) => bool.Parse(AppResources.Resolve(AppResources.Value("bool", AppResources.NameOf(id))?.Value.Trim() ?? throw new NotFoundException("#0x" + id.ToString("x"))));
        public Android.Graphics.Drawables.Drawable GetDrawable(int id) => Android.Graphics.Drawables.Drawable.FromResource(id);
        public Android.Graphics.Drawables.Drawable GetDrawable(int id, Theme theme) => GetDrawable(id);
        public string GetResourceName(int id) { var r = AppResources.Lookup(id) ?? throw new NotFoundException("#0x" + id.ToString("x")); return Host.PackageName + ":" + r.kind + "/" + r.name; }
        public string GetResourceEntryName(int id) => AppResources.NameOf(id) ?? throw new NotFoundException("#0x" + id.ToString("x"));
        public int GetIdentifier(string name, string defType, string defPackage) => AppResources.IdOf(defType, name);

        static string JavaFormat(string format, Java.Lang.Object[] args)
        {
            if (args == null || args.Length == 0) return format;
            // %1$s / %s / %d → .NET placeholders
            int next = 0;
            var s = global::System.Text.RegularExpressions.Regex.Replace(format, @"%(?:(\d+)\$)?[sdf]", m => "{" + (m.Groups[1].Success ? int.Parse(m.Groups[1].Value) - 1 : next++) + "}");
            return string.Format(s, args.Select(a => (object)a?.ToString()).ToArray());
        }

        public class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException() { }
            public NotFoundException(string message) : base(message) { }
        }

        public class Theme : Java.Lang.Object
        {
            public TypedArray ObtainStyledAttributes(int[] attrs) => new TypedArray(null, attrs);
        }
    }

    public sealed class AssetManager : Java.Lang.Object
    {
        internal static readonly AssetManager Instance = new AssetManager();
        AssetManager() { }

        internal static string AssetsDir => Path.Combine(AppResources.BaseDir, "Assets");

        public Stream Open(string fileName)
        {
            string path = Path.Combine(AssetsDir, fileName);
            if (!File.Exists(path)) throw new Java.IO.IOException(fileName);
            return File.OpenRead(path);
        }

        public Stream Open(string fileName, Access accessMode) => Open(fileName);

        public string[] List(string path)
        {
            string dir = Path.Combine(AssetsDir, path ?? "");
            if (!Directory.Exists(dir)) return new string[0];
            return Directory.GetFileSystemEntries(dir).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray();
        }

        public enum Access { Unknown = 0, Random = 1, Streaming = 2, Buffer = 3 }
    }

    public sealed class TypedArray : Java.Lang.Object
    {
        readonly Android.Util.IAttributeSet set;
        readonly int[] attrs;
        internal TypedArray(Android.Util.IAttributeSet set, int[] attrs) { this.set = set; this.attrs = attrs; }

        string Raw(int index)
        {
            if (set is not Android.Util.XmlAttributeSet xs || attrs == null) return null;
            string name = AppResources.StyleableAttr(attrs, index);
            if (name == null) return null;
            bool android = name.StartsWith("android_");
            return xs.GetRaw(android ? name.Substring(8) : name, android);
        }

        public int IndexCount => attrs?.Length ?? 0;
        public int Length() => attrs?.Length ?? 0;
        public bool HasValue(int index) => Raw(index) != null;
        public int GetResourceId(int index, int defValue)
        {
            string v = Raw(index);
            var r = AppResources.ParseRef(v);
            if (r == null) return defValue;
            int id = AppResources.IdOf(r.Value.kind, r.Value.name);
            return id == 0 ? defValue : id;
        }
        public string GetString(int index) => AppResources.Resolve(Raw(index));
        public bool GetBoolean(int index, bool defValue) => bool.TryParse(AppResources.Resolve(Raw(index)), out var b) ? b : defValue;
        public int GetInt(int index, int defValue) => int.TryParse(AppResources.Resolve(Raw(index)), out var i) ? i : defValue;
        public float GetDimension(int index, float defValue) { var v = AppResources.Resolve(Raw(index)); return v == null ? defValue : AppResources.ParseDimension(v); }
        public int GetColor(int index, int defValue) { var v = AppResources.Resolve(Raw(index)); return v == null ? defValue : AppResources.ParseColor(v); }
        public Android.Graphics.Drawables.Drawable GetDrawable(int index) { int id = GetResourceId(index, 0); return id == 0 ? null : Android.Graphics.Drawables.Drawable.FromResource(id); }
        public void Recycle() { }
    }
}
