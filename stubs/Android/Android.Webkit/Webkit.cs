// Stand-in for Mono.Android's Android.Webkit: a WebView that records what it is asked to load or evaluate
// (listed on the screen print) and calls its WebViewClient/WebChromeClient page callbacks; no page is fetched
// or rendered. JavaScript interfaces added to it can be called by the device host (Device.JsCall).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Util;
using AndroidStandIn;

namespace Android.Webkit
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class JavascriptInterfaceAttribute : Attribute { }

    public interface IValueCallback
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    public interface IWebResourceRequest : Android.Runtime.IJavaObject
    {
        Android.Net.Uri Url { get; }
        bool IsForMainFrame { get; }
        string Method { get; }
        IDictionary<string, string> RequestHeaders { get; }
    }

    internal sealed class StandInWebResourceRequest : Java.Lang.Object, IWebResourceRequest
    {
        internal StandInWebResourceRequest(string url) { Url = Android.Net.Uri.Parse(url); }
        public Android.Net.Uri Url { get; }
        public bool IsForMainFrame => true;
        public string Method => "GET";
        public IDictionary<string, string> RequestHeaders { get; } = new Dictionary<string, string>();
    }

    public class WebResourceError : Java.Lang.Object
    {
        internal WebResourceError(int code, string description) { ErrorCode = (ClientError)code; Description = new Java.Lang.String(description); }
        public ClientError ErrorCode { get; }
        public Java.Lang.ICharSequence Description { get; }
    }

    public enum ClientError { Unknown = -1, HostLookup = -2, Connect = -6, Timeout = -8 }

    public class WebResourceResponse : Java.Lang.Object
    {
        public WebResourceResponse(string mimeType, string encoding, System.IO.Stream data) { }
    }

    public class SslErrorHandler : Java.Lang.Object
    {
        public void Cancel() { }
        public void Proceed() { }
    }

    public class ConsoleMessage : Java.Lang.Object
    {
        readonly string message, source;
        readonly int line;
        public ConsoleMessage(string message, string sourceId, int lineNumber, MessageLevel level) { this.message = message; source = sourceId; line = lineNumber; }
        public int LineNumber() => line;
        public string Message() => message;
        public string SourceId() => source;
        public enum MessageLevel { Tip, Log, Warning, Error, Debug }
    }

    public sealed class GeolocationPermissions : Java.Lang.Object
    {
        public interface ICallback { void Invoke(string origin, bool allow, bool retain); }
    }

    public sealed class WebStorage : Java.Lang.Object
    {
        public static WebStorage Instance { get; } = new WebStorage();
        public void DeleteAllData() { }
    }

    public sealed class CookieManager : Java.Lang.Object
    {
        public static CookieManager Instance { get; } = new CookieManager();
        public void SetAcceptCookie(bool accept) { }
        public void RemoveAllCookie() { }
        public void Flush() { }
    }

    public enum WebSettingsLayoutAlgorithm { Normal = 0, SingleColumn = 1, NarrowColumns = 2, TextAutosizing = 3 }
    public enum CacheModes { Default = -1, NoCache = 2, CacheElseNetwork = 1, CacheOnly = 3 }
    public enum MixedContentHandling { AlwaysAllow = 0, NeverAllow = 1, CompatibilityMode = 2 }

    public class WebSettings : Java.Lang.Object
    {
        internal WebSettings() { }
        public bool JavaScriptEnabled { get; set; }
        public bool DomStorageEnabled { get; set; }
        public bool DatabaseEnabled { get; set; }
        public bool AllowContentAccess { get; set; } = true;
        public bool AllowFileAccess { get; set; } = true;
        public bool AllowFileAccessFromFileURLs { get; set; }
        public bool AllowUniversalAccessFromFileURLs { get; set; }
        public bool BlockNetworkImage { get; set; }
        public bool BlockNetworkLoads { get; set; }
        public bool BuiltInZoomControls { get; set; }
        public bool DisplayZoomControls { get; set; } = true;
        public bool LoadWithOverviewMode { get; set; }
        public bool UseWideViewPort { get; set; }
        public bool JavaScriptCanOpenWindowsAutomatically { get; set; }
        public bool LoadsImagesAutomatically { get; set; } = true;
        public bool MediaPlaybackRequiresUserGesture { get; set; } = true;
        public bool SetGeolocationEnabled(bool flag) => flag;
        public int TextZoom { get; set; } = 100;
        public string UserAgentString { get; set; } = "Mozilla/5.0 (Linux; Android 9; StandIn) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/90.0 Mobile Safari/537.36";
        public CacheModes CacheMode { get; set; }
        public MixedContentHandling MixedContentMode { get; set; }
        public WebSettingsLayoutAlgorithm LayoutAlgorithm { get; set; }
        public void SetSupportZoom(bool support) { }
        public void SetAppCacheEnabled(bool flag) { }
        public void SetRenderPriority(RenderPriority priority) { }
        public void SetSupportMultipleWindows(bool support) { }
        public enum RenderPriority { Normal, High, Low }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public WebViewClient() { }
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
        public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) => ShouldOverrideUrlLoading(view, request?.Url?.ToString());
        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon) { }
        public virtual void OnPageFinished(WebView view, string url) { }
        public virtual void OnLoadResource(WebView view, string url) { }
        public virtual void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error) { }
        public virtual void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl) { }
        public virtual void OnReceivedSslError(WebView view, SslErrorHandler handler, Android.Net.Http.SslError error) => handler.Cancel();
        public virtual WebResourceResponse ShouldInterceptRequest(WebView view, IWebResourceRequest request) => null;
    }

    public class WebChromeClient : Java.Lang.Object
    {
        public WebChromeClient() { }
        public virtual void OnProgressChanged(WebView view, int newProgress) { }
        public virtual bool OnConsoleMessage(ConsoleMessage consoleMessage) => false;
        public virtual void OnGeolocationPermissionsShowPrompt(string origin, GeolocationPermissions.ICallback callback) { }
        public virtual void OnReceivedTitle(WebView view, string title) { }
        public virtual bool OnJsAlert(WebView view, string url, string message, JsResult result) => false;
    }

    public class JsResult : Java.Lang.Object
    {
        public void Confirm() { }
        public void Cancel() { }
    }

    public class WebView : Android.Widget.AbsoluteLayout
    {
        readonly List<string> history = new List<string>();
        WebViewClient client;
        WebChromeClient chrome;
        internal readonly Dictionary<string, Java.Lang.Object> JsInterfaces = new Dictionary<string, Java.Lang.Object>();

        public WebView(Context context) : base(context) { Focusable = true; FocusableInTouchMode = true; }
        public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { Focusable = true; FocusableInTouchMode = true; }
        public WebView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { Focusable = true; FocusableInTouchMode = true; }

        public WebSettings Settings { get; } = new WebSettings();
        public string Url => history.Count == 0 ? null : history[history.Count - 1];
        public string OriginalUrl => Url;
        public string Title { get; private set; }
        public int Progress { get; private set; }
        public float Scale => 1f;
        public WebViewClient WebViewClient => client;
        public WebChromeClient WebChromeClient => chrome;
        public void SetWebViewClient(WebViewClient c) => client = c;
        public void SetWebChromeClient(WebChromeClient c) => chrome = c;
        public void AddJavascriptInterface(Java.Lang.Object @object, string name) { JsInterfaces[name] = @object; Host.RecordWeb(this, "js-interface " + name + " = " + @object?.GetType().Name); }
        public void RemoveJavascriptInterface(string name) => JsInterfaces.Remove(name);

        public void LoadUrl(string url) => LoadUrl(url, null);
        public void LoadUrl(string url, IDictionary<string, string> additionalHttpHeaders)
        {
            if (url != null && url.StartsWith("javascript:", StringComparison.OrdinalIgnoreCase))
            {
                Host.RecordScript(this, url.Substring("javascript:".Length).Trim());
                return;
            }
            Navigate(url, "load " + url);
        }

        public void LoadData(string data, string mimeType, string encoding) => Navigate("data:" + (mimeType ?? "text/html"), "data " + Host.Clip(data));
        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl) =>
            Navigate(baseUrl ?? "about:blank", "data base=" + baseUrl + " " + Host.Clip(data));
        public void PostUrl(string url, byte[] postData) => Navigate(url, "post " + url);

        void Navigate(string url, string record)
        {
            history.Add(url);
            Progress = 10;
            Host.RecordWeb(this, record);
            var c = client; var ch = chrome;
            Host.Post(() =>
            {
                c?.OnPageStarted(this, url, null);
                Progress = 100;
                ch?.OnProgressChanged(this, 100);
                c?.OnPageFinished(this, url);
            });
        }

        /// <summary>A link followed inside the page: the client may take it over, else the view loads it.</summary>
        internal void FollowLink(string url)
        {
            if (client != null && client.ShouldOverrideUrlLoading(this, new StandInWebResourceRequest(url))) return;
            Navigate(url, "navigate " + url);
        }

        public void EvaluateJavascript(string script, IValueCallback resultCallback)
        {
            Host.RecordScript(this, script);
            if (resultCallback != null) Host.Post(() => resultCallback.OnReceiveValue(new Java.Lang.String("null")));
        }

        public bool CanGoBack() => history.Count > 1;
        public void GoBack()
        {
            if (!CanGoBack()) return;
            history.RemoveAt(history.Count - 1);
            string url = Url;
            history.RemoveAt(history.Count - 1);
            Navigate(url, "back " + url);
        }
        public bool CanGoForward() => false;
        public void GoForward() { }
        public void Reload() { if (Url != null) { string u = Url; history.RemoveAt(history.Count - 1); Navigate(u, "reload " + u); } }
        public void StopLoading() { }
        public void ClearCache(bool includeDiskFiles) { }
        public void ClearHistory() { string u = Url; history.Clear(); if (u != null) history.Add(u); }
        public void ClearFormData() { }
        public void SetInitialScale(int scaleInPercent) { }
        public bool ZoomIn() => true;
        public bool ZoomOut() => true;
        public void OnPause() { }
        public void OnResume() { }
        public void Destroy() { }
        public static void SetWebContentsDebuggingEnabled(bool enabled) { }
        internal IReadOnlyList<string> History => history;
    }
}

namespace Android.Widget
{
    /// <summary>Base of WebView.</summary>
    public class AbsoluteLayout : Android.Views.ViewGroup
    {
        public AbsoluteLayout(Android.Content.Context context) : base(context) { }
        public AbsoluteLayout(Android.Content.Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
    }
}
