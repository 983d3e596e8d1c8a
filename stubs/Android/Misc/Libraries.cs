// Stand-ins for Square.Picasso (records which image URL or resource was loaded into an ImageView), Microsoft
// AppCenter analytics/crash reporting (do nothing), DiscreteSeekBar (keeps its progress), and placeholder types
// for namespaces the app imports without using a type from them.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using AndroidStandIn;

namespace Square.Picasso
{
    public sealed class Picasso : Java.Lang.Object
    {
        static readonly Picasso instance = new Picasso();
        Picasso() { }
        public static Picasso With(Context context) => instance;
        public static Picasso Get() => instance;
        public RequestCreator Load(string path) => new RequestCreator(path, 0);
        public RequestCreator Load(Android.Net.Uri uri) => new RequestCreator(uri?.ToString(), 0);
        public RequestCreator Load(Java.IO.File file) => new RequestCreator(file == null ? null : "file://" + file.Path, 0);
        public RequestCreator Load(int resourceId) => new RequestCreator(null, resourceId);
        public void CancelRequest(Android.Widget.ImageView view) { }
    }

    public interface ICallback
    {
        void OnError();
        void OnSuccess();
    }

    public sealed class RequestCreator : Java.Lang.Object
    {
        readonly string url;
        readonly int resourceId;
        int placeholder, error;
        internal RequestCreator(string url, int resourceId) { this.url = url; this.resourceId = resourceId; }
        public RequestCreator Placeholder(int placeholderResId) { placeholder = placeholderResId; return this; }
        public RequestCreator Error(int errorResId) { error = errorResId; return this; }
        public RequestCreator Resize(int targetWidth, int targetHeight) => this;
        public RequestCreator CenterCrop() => this;
        public RequestCreator CenterInside() => this;
        public RequestCreator Fit() => this;
        public RequestCreator NoFade() => this;
        public RequestCreator Tag(Java.Lang.Object tag) => this;
        public void Into(Android.Widget.ImageView target) => Into(target, null);
        /// <summary>Shows the placeholder, then "loads" the image: the view records the URL (or resource) it now shows.</summary>
        public void Into(Android.Widget.ImageView target, ICallback callback)
        {
            if (target == null) throw new Java.Lang.IllegalArgumentException("Target must not be null.");
            if (resourceId != 0) { target.SetImageResource(resourceId); callback?.OnSuccess(); return; }
            if (string.IsNullOrEmpty(url))
            {
                if (placeholder != 0) target.SetImageResource(placeholder);
                callback?.OnError();
                return;
            }
            if (placeholder != 0) target.SetImageResource(placeholder);
            target.ImageUrl = url;
            Host.RecordImage(url);
            callback?.OnSuccess();
        }
        public void Fetch() { }
    }
}

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static bool Configured => false;
        public static void Start(string appSecret, params Type[] services) { }
        public static void Configure(string appSecret) { }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null) { }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null) { }
    }
}

namespace Org.Adw.Library.Widgets.Discreteseekbar
{
    public class DiscreteSeekBar : Android.Views.View
    {
        int progress;
        public DiscreteSeekBar(Context context) : base(context) { }
        public DiscreteSeekBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public DiscreteSeekBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        internal override void ApplyAttributes(XmlAttributeSet a)
        {
            base.ApplyAttributes(a);
            if (int.TryParse(a.GetRaw("dsb_max", false), out var m)) Max = m;
            if (int.TryParse(a.GetRaw("dsb_min", false), out var n)) Min = n;
            if (int.TryParse(a.GetRaw("dsb_value", false), out var v)) progress = v;
        }
        public int Max { get; set; } = 100;
        public int Min { get; set; }
        public int Progress { get => progress; set => progress = Math.Max(Min, Math.Min(value, Max)); }
        public bool IsInScaleMode => false;
        public void SetIndicatorPopupEnabled(bool enabled) { }
    }
}

namespace Xamarin
{
    /// <summary>Placeholder: the namespace is imported by the app, no type from it is used.</summary>
    public static class BindingPlaceholder { }
}

namespace Android.Opengl
{
    /// <summary>Placeholder: the namespace is imported by the app, no type from it is used.</summary>
    public class GLSurfaceView : Android.Views.View { public GLSurfaceView(Context context) : base(context) { } }
}

namespace Android.Renderscripts
{
    /// <summary>Placeholder: the namespace is imported by the app, no type from it is used.</summary>
    public class RenderScript : Java.Lang.Object { }
}

namespace Android.Preferences
{
    /// <summary>Placeholder: the namespace is imported by the app, no type from it is used.</summary>
    public class PreferenceManager : Java.Lang.Object { }
}

namespace Android.TextServices
{
    /// <summary>Placeholder: the namespace is imported by the app, no type from it is used.</summary>
    public class TextServicesManager : Java.Lang.Object { }
}

namespace Android.Widget.Helpers
{
    /// <summary>Placeholder: the namespace is imported by the app, no type from it is used.</summary>
    public static class BindingPlaceholder { }
}
