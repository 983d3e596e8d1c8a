// Stand-in for Mono.Android's Android.Util: Log (to stderr), DisplayMetrics of the stand-in screen (1080x1920,
// density 3), and the attribute set of a layout element.
using System;
using System.Linq;
using System.Xml.Linq;
using AndroidStandIn;

namespace Android.Util
{
    public interface IAttributeSet
    {
        int AttributeCount { get; }
        string GetAttributeName(int index);
        string GetAttributeValue(int index);
        string GetAttributeValue(string namespaceUri, string name);
    }

    /// <summary>The attributes of one layout XML element.</summary>
    internal sealed class XmlAttributeSet : Java.Lang.Object, IAttributeSet
    {
        internal readonly XElement Element;
        readonly XAttribute[] attrs;
        internal XmlAttributeSet(XElement element) { Element = element; attrs = element.Attributes().Where(a => !a.IsNamespaceDeclaration).ToArray(); }
        public int AttributeCount => attrs.Length;
        public string GetAttributeName(int index) => attrs[index].Name.LocalName;
        public string GetAttributeValue(int index) => attrs[index].Value;
        public string GetAttributeValue(string namespaceUri, string name) => (string)Element.Attribute(XNamespace.Get(namespaceUri ?? "") + name);
        /// <summary>An attribute by local name: in the android namespace, or (android=false) in any other namespace.</summary>
        internal string GetRaw(string name, bool android)
        {
            if (android) return (string)Element.Attribute(AppResources.AndroidNs + name);
            return attrs.FirstOrDefault(a => a.Name.LocalName == name && a.Name.Namespace != AppResources.AndroidNs)?.Value;
        }
    }

    public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2, Pt = 3, In = 4, Mm = 5 }

    public static class TypedValue
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics) => unit switch
        {
            ComplexUnitType.Dip or ComplexUnitType.Sp => value * metrics.Density,
            ComplexUnitType.Pt => value * metrics.Xdpi / 72f,
            ComplexUnitType.In => value * metrics.Xdpi,
            ComplexUnitType.Mm => value * metrics.Xdpi / 25.4f,
            _ => value
        };
    }

    public enum DisplayMetricsDensity { Default = 160, Xhigh = 320, Xxhigh = 480 }

    public class DisplayMetrics : Java.Lang.Object
    {
        internal const int DeviceWidth = 1080, DeviceHeight = 1920;
        internal const float DeviceDensity = 3f;
        public DisplayMetrics() { }
        internal static DisplayMetrics Device() => new DisplayMetrics { WidthPixels = DeviceWidth, HeightPixels = DeviceHeight, Density = DeviceDensity, ScaledDensity = DeviceDensity, DensityDpi = DisplayMetricsDensity.Xxhigh, Xdpi = 480, Ydpi = 480 };
        internal void CopyFrom(DisplayMetrics o) { WidthPixels = o.WidthPixels; HeightPixels = o.HeightPixels; Density = o.Density; ScaledDensity = o.ScaledDensity; DensityDpi = o.DensityDpi; Xdpi = o.Xdpi; Ydpi = o.Ydpi; }
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
        public float Density { get; set; }
        public float ScaledDensity { get; set; }
        public DisplayMetricsDensity DensityDpi { get; set; }
        public float Xdpi { get; set; }
        public float Ydpi { get; set; }
    }

    public enum LogPriority { Verbose = 2, Debug = 3, Info = 4, Warn = 5, Error = 6, Assert = 7 }

    public static class Log
    {
        /// <summary>Messages go to stderr when env ANDROID_LOG is set (quiet otherwise).</summary>
        static int Write(string level, string tag, string msg)
        {
            if (Environment.GetEnvironmentVariable("ANDROID_LOG") != null) Console.Error.WriteLine(level + "/" + tag + ": " + msg);
            return 0;
        }
        public static int Debug(string tag, string msg) => Write("D", tag, msg);
        public static int Info(string tag, string msg) => Write("I", tag, msg);
        public static int Warn(string tag, string msg) => Write("W", tag, msg);
        public static int Error(string tag, string msg) => Write("E", tag, msg);
        public static int Verbose(string tag, string msg) => Write("V", tag, msg);
        public static int Wtf(string tag, string msg) => Write("F", tag, msg);
        public static int Debug(string tag, string format, params object[] args) => Write("D", tag, string.Format(format, args));
        public static int Info(string tag, string format, params object[] args) => Write("I", tag, string.Format(format, args));
        public static int Error(string tag, string format, params object[] args) => Write("E", tag, string.Format(format, args));
        public static int Warn(string tag, string format, params object[] args) => Write("W", tag, string.Format(format, args));
        public static int Error(string tag, Java.Lang.Throwable tr, string msg) => Write("E", tag, msg + " " + tr);
    }
}
