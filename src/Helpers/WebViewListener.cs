/*
 * Bridges a WebView-based Android screen with native code and notification handling. Pages call
 * JavaScriptListener.invokeAction with a '#'-separated request. It either opens a native fragment
 * or an external app, or runs Process.Data on a background task and hands the result back to the
 * page's CS2JS function. WebViewListener reacts to finished pages by injecting scripts that fill
 * in stored login and passenger data, and those scripts report back through MyJavaScriptListener.
 * The remaining receivers and listeners post alarm notifications, relay geofence entries to an
 * activity, and show or hide ad views. Most of the code reaches the UI through the shared
 * MainActivity.Current and its mainView container: the first child holds the WebView and the last
 * child holds the ad container.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.Content.Res;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Java.Lang;
using Java.Interop;
using Java.Util;
using Newtonsoft.Json;
using Android.Support.V7.App;
using Android.Support.V4.App;
using Android.Gms.Location;
using Android.App;
using Android.Preferences;
using Android.Support.V4.Content;
using Android.OS.Storage;
using System.Runtime;
using Android.Gms.Ads;
using Android.Locations;
using Android.Gms.Ads.Formats;
using Android.Gms.Ads.Admanager;
using RailApp.Droid;
using RailApp.Services;
using Fragments = RailApp.Droid.Fragments;

namespace RailApp.Helpers
{
    /// <summary>
    /// Receives requests from page JavaScript. The cts field carries the cancellation source of the
    /// latest background request from one call to the next.
    /// </summary>
    public class JavaScriptListener : Java.Lang.Object, IRunnable
    {
        /// <summary>
        /// Replaced on every background request, so a later mode 9 cancels only the most recently
        /// started task; it stays null until the first such request.
        /// </summary>
        CancellationTokenSource cts;
        public JavaScriptListener()
        {

        }

        public void Run()
        {

        }

        /// <summary>
        /// Entry point exported to JavaScript. The request has the form "mode#name#data", for
        /// example "3#trains#abc", which gives mode 3, name "trains" and data "abc". The return
        /// value of ComputeData is dropped here; results reach the page only through the CS2JS
        /// callback.
        /// </summary>
        [JavascriptInterface]
        [Export("invokeAction")]
        public void invokeAction(string request)
        {
            // The request needs at least two '#' separators and a numeric first segment, or
            // Split/Convert throws. Anything after a third '#' is dropped, so a '#' inside the
            // data must arrive URL-encoded as %23.
            int mode = Convert.ToInt32(request.Split('#')[0]);
            string name = request.Split('#')[1];
            string data = request.Split('#')[2];
            ComputeData(mode, name, data);
        }

        /// <summary>
        /// Dispatches on mode. 5 navigates or launches an app, 8 is ignored, 900 closes the
        /// activity, 9 cancels the pending background request, and any other value runs
        /// Process.Data off the UI thread. Any exception outside the background task is logged, and
        /// the method still returns.
        /// </summary>
        string ComputeData(int mode, string name, string data)
        {
            string response = "";

            try
            {
                // Only the first child of mainView is searched for the WebView. If either is
                // missing, the request is dropped without a callback.
                FrameLayout mainView = MainActivity.Current.FindViewById<FrameLayout>(Resource.Id.mainView);
                if (mainView != null && mainView.ChildCount > 0)
                {
                    WebView webView = mainView.GetChildAt(0).FindViewById<WebView>(Resource.Id.webView);
                    if (webView != null)
                    {
                        // Data is URL-decoded once here, before both the JSON parsing of mode 5
                        // and the call to Process.Data.
                        data = !string.IsNullOrEmpty(data) ? WebUtility.UrlDecode(data) : data;

                        if (mode == 5)
                        {
                            // Mode 5 data is JSON for HTML_RequestData. A non-empty Title selects
                            // a screen to open, and an empty Title makes URL a keyword for
                            // launching another app.
                            HTML_RequestData request_data = JsonConvert.DeserializeObject<HTML_RequestData>(data);

                            if (!string.IsNullOrEmpty(request_data.Title))
                            {
                                string language = "en";
                                // The locale defaults to "en". A URL such as "NativeUrl-hi" yields
                                // "hi", because every "NativeUrl-" occurrence is removed. The
                                // locale is applied before the fragment opens.
                                if (request_data.URL != null && request_data.URL.Contains("NativeUrl-"))
                                {
                                    language = request_data.URL.Replace("NativeUrl-", "");
                                }
                                ChangeLanguage(MainActivity.Current, language);

                                // "LiveStatus" and "Live Status" both open the same fragment.
                                if (request_data.Title == "LiveStatus")
                                {
                                    // JavascriptInterface methods are called on a WebView
                                    // background thread, so each fragment change is posted to the
                                    // UI thread.
                                    MainActivity.Current.RunOnUiThread(() =>
                                    {
                                        MainActivity.bringFragment(MainActivity.Current, Fragments.LiveStatus.LiveStatusFragment.newInstance(null), true);
                                    });
                                }
                                else if (request_data.Title == "Live Status")
                                {
                                    MainActivity.Current.RunOnUiThread(() =>
                                    {
                                        MainActivity.bringFragment(MainActivity.Current, Fragments.LiveStatus.LiveStatusFragment.newInstance(null), true);
                                    });
                                }
                                else if (request_data.Title == "PNR Status")
                                {
                                    MainActivity.Current.RunOnUiThread(() =>
                                    {
                                        MainActivity.bringFragment(MainActivity.Current, Fragments.PNR.PNR.newInstance(null), true);
                                    });
                                }
                                else if (request_data.Title == "Route/Schedule")
                                {
                                    MainActivity.Current.RunOnUiThread(() =>
                                    {
                                        MainActivity.bringFragment(MainActivity.Current, Fragments.Route.RouteSearch.newInstance(null), true);
                                    });
                                }
                                else if (request_data.Title == "Set Alarm")
                                {
                                    MainActivity.Current.RunOnUiThread(() =>
                                    {
                                        MainActivity.bringFragment(MainActivity.Current, Fragments.Alarm.AlarmStationFragment.newInstance(null), true);
                                    });
                                }
                                else
                                {
                                    // Any other title opens a generic HTML fragment that is given
                                    // the whole request object.
                                    MainActivity.Current.RunOnUiThread(() =>
                                    {
                                        MainActivity.bringFragment(MainActivity.Current, Fragments.HtmlFragment.newInstance(null, request_data), true);
                                    });
                                }
                            }
                            else
                            {
                                // The comparison ignores case. This branch opens a vendor
                                // auto-start settings screen only when that vendor's security
                                // package is installed.
                                if (!string.IsNullOrEmpty(request_data.URL) && request_data.URL.ToLower() == "xiaomi")
                                {
                                    var context = MainActivity.Current;
                                    try
                                    {
                                        // For a package that is not installed, GetPackageInfo
                                        // throws a not-found exception. The
                                        // ActivityNotFoundException catch does not handle it, so
                                        // it reaches the outer catch and is logged.
                                        var info = context.PackageManager.GetPackageInfo("com.miui.securitycenter", PackageInfoFlags.MetaData);
                                        if (info != null)
                                        {
                                            Intent intent = new Intent();
                                            intent.SetComponent(new ComponentName("com.miui.securitycenter", "com.miui.permcenter.autostart.AutoStartManagementActivity"));
                                            context.StartActivity(intent);
                                        }
                                    }
                                    catch (ActivityNotFoundException)
                                    {

                                    }

                                }
                                else
                                {
                                    MainActivity context = MainActivity.Current;
                                    // Defaults to the app's own package. The two ride keywords
                                    // replace it with another app's package, and "review" keeps
                                    // the default but first records that a review was offered.
                                    string packageName = "com.renmeria.indianrailways";
                                    if (!string.IsNullOrEmpty(request_data.URL) && request_data.URL.ToLower() == "ola")
                                    {
                                        packageName = "com.olacabs.customer";
                                    }
                                    if (!string.IsNullOrEmpty(request_data.URL) && request_data.URL.ToLower() == "uber")
                                    {
                                        packageName = "com.ubercab";
                                    }
                                    if (!string.IsNullOrEmpty(request_data.URL) && request_data.URL.ToLower() == "review")
                                    {
                                        SaveReviewStatus();
                                    }

                                    Intent launchIntent = null;
                                    // The app's own package never gets a launch intent, so it
                                    // always goes to its store listing.
                                    if (!packageName.Contains("com.renmeria"))
                                    {
                                        launchIntent = context.PackageManager.GetLaunchIntentForPackage(packageName);
                                    }

                                    // A null launch intent means the target app is not installed,
                                    // or the own-package case above applies. Either way a market:
                                    // URI for the package's listing is opened.
                                    if (launchIntent == null)
                                    {
                                        try
                                        {
                                            launchIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + packageName));
                                        }
                                        catch (ActivityNotFoundException)
                                        {
                                            launchIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("http://play.google.com/store/apps/details?id=" + packageName));
                                        }

                                    }
                                    // If nothing on the device handles the intent (for example no
                                    // app for market: URIs), StartActivity throws and the web
                                    // version of the store page is opened instead.
                                    try
                                    {
                                        context.StartActivity(launchIntent);
                                    }
                                    catch (ActivityNotFoundException)
                                    {
                                        context.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("http://play.google.com/store/apps/details?id=" + packageName)));
                                    }
                                }
                            }
                        }
                        else if (mode != 8)
                        {
                            if (mode == 900)
                            {
                                MainActivity.Current.Finish();
                            }
                            else if (mode == 9)
                            {
                                // Requests cancellation of the task started by the most recent
                                // background request. Cancel(true) rethrows the first exception
                                // from a registered callback right away.
                                if (cts != null)
                                {
                                    cts.Cancel(true);
                                }
                            }
                            else
                            {
                                // A new source is created for each request. The token is passed
                                // both as the task's state and as its cancellation token, so a
                                // task cancelled before it starts never runs.
                                cts = new CancellationTokenSource();
                                Task.Factory.StartNew((object stateObject) =>
                                {
                                    try
                                    {
                                        CancellationToken ct = (CancellationToken)stateObject;

                                        // Runs on a thread-pool thread. The result is URL-encoded,
                                        // and "+" is then turned into "%20", so a space reaches
                                        // the page as %20.
                                        response = Process.Data(mode, data, ct);
                                        response = !string.IsNullOrEmpty(response) ? WebUtility.UrlEncode(response).Replace("+", "%20") : response;

                                        // If cancellation arrived while Process.Data was running,
                                        // the result is discarded. The throw is caught just below,
                                        // and the page gets no callback.
                                        if (ct.IsCancellationRequested)
                                        {
                                            ct.ThrowIfCancellationRequested();
                                        }
                                        if (!ct.IsCancellationRequested)
                                        {
                                            // EvaluateJavascript exists from API level 19. Older
                                            // versions run the same call as a javascript: URL.
                                            if ((int)Build.VERSION.SdkInt >= 19)
                                            {
                                                MainActivity.Current.RunOnUiThread(() =>
                                                {
                                                    // For mode 3, name "trains" and response "a b", this
                                                    // runs: javascript: CS2JS(3,"trains",'a%20b'); The
                                                    // name goes through JsString and arrives as a quoted
                                                    // JSON string, while the encoded response sits
                                                    // inside single quotes.
                                                    webView.EvaluateJavascript(string.Format("javascript: CS2JS({0},{1},'{2}');", mode, JsString(name), response), null);
                                                });

                                            }
                                            else
                                            {
                                                MainActivity.Current.RunOnUiThread(() =>
                                                {
                                                    webView.LoadUrl(string.Format("javascript: CS2JS({0},{1},'{2}');", mode, JsString(name), response));
                                                });
                                            }
                                        }

                                    }
                                    catch (System.OperationCanceledException) { }
                                    catch (System.Exception ex)
                                    {
                                        // Errors from Process.Data or the callback are logged
                                        // under "SyncProcess", and the page receives no callback.
                                        NativeHelper.LogException("SyncProcess", ex);
                                    }
                                }, cts.Token, cts.Token);
                            }
                        }

                    }
                }
            }
            catch (System.Exception e)
            {
                NativeHelper.LogException("ComputeData", e);
            }

            // The background task sets response later, so the value returned here does not include
            // its result.
            return response;
        }

        static string JsString(string value)
        {
            return JsonConvert.SerializeObject(value ?? "", new JsonSerializerSettings { StringEscapeHandling = StringEscapeHandling.EscapeHtml });
        }

        /// <summary>
        /// Both branches set a Locale built from the given code. UpdateConfiguration then applies
        /// it to the context's resources, so strings loaded afterwards use that language.
        /// </summary>
        void ChangeLanguage(Context context, string language)
        {
            Resources res = context.Resources;
            Configuration conf = res.Configuration;
            if (language.Equals("en"))
            {
                Java.Util.Locale locale = new Java.Util.Locale(language);

                conf.Locale = locale;
            }
            else
            {
                conf.Locale = new Java.Util.Locale(language);
            }

            res.UpdateConfiguration(conf, res.DisplayMetrics);
        }
        /// <summary>
        /// Writes "ReviewCheck" = "1" only when the shared Properties already holds at least one
        /// entry. The write happens under the shared lock, and the save starts without waiting for
        /// it to finish.
        /// </summary>
        void SaveReviewStatus()
        {
            if (Application.Current != null && Application.Current.Properties.Count > 0)
            {
                lock (Application.Current.locker)
                {
                    if (Application.Current.Properties.ContainsKey("ReviewCheck"))
                    {
                        Application.Current.Properties["ReviewCheck"] = "1";
                    }
                    else
                    {
                        Application.Current.Properties.TryAdd("ReviewCheck", "1");
                    }
                }
                Application.Current.SavePropertiesAsync();
            }
        }
    }

    /// <summary>
    /// Receives calls from the scripts that WebViewListener injects, which call
    /// window.JSBridge.getUserID and JSBridge.getUserDetails by these export names.
    /// </summary>
    public class MyJavaScriptListener : Java.Lang.Object, IRunnable
    {
        public MyJavaScriptListener()
        {

        }

        public void Run()
        {

        }

        /// <summary>
        /// Called by the injected login-form submit handler with the trimmed field values. It
        /// stores them only when both are non-empty, and fillUserInfo reads them back on later
        /// visits.
        /// </summary>
        [JavascriptInterface]
        [Export("getUserID")]
        public void getUserID(string username, string password)
        {
            if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password))
            {
                UserInfo info = new UserInfo()
                {
                    UserName = username,
                    Password = password,
                };
                Database.SaveUserInfo(info);
            }
        }

        /// <summary>
        /// Target of the passenger-fill script's catch blocks; it receives each failing step's
        /// error message.
        /// </summary>
        [JavascriptInterface]
        [Export("getUserDetails")]
        public void getUserDetails(string error)
        {

        }

    }

    /// <summary>
    /// Handles page console output and geolocation prompts for the WebView.
    /// </summary>
    public class WebChromeListener : WebChromeClient
    {
        /// <summary>
        /// The message details are read, and the base class decides the return value.
        /// </summary>
        public override bool OnConsoleMessage(ConsoleMessage consoleMessage)
        {
            consoleMessage.Message();
            consoleMessage.LineNumber();
            consoleMessage.SourceId();

            return base.OnConsoleMessage(consoleMessage);
        }
        /// <summary>
        /// Grants geolocation to every requesting origin without asking the user. retain=false
        /// means the grant is not remembered across sessions.
        /// </summary>
        public override void OnGeolocationPermissionsShowPrompt(string origin, GeolocationPermissions.ICallback callback)
        {
            callback.Invoke(origin, true, false);
        }
    }

    /// <summary>
    /// Routes custom-scheme links to the system. After each page finishes loading, it reveals the
    /// UI and injects autofill scripts for the known login, booking and live-status pages.
    /// </summary>
    public class WebViewListener : WebViewClient
    {
        public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
        {
            string request_url = request.Url.ToString();
            if (request_url.StartsWith("fb://"))
            {
                return true;
            }
            else if (request.Url.Scheme == "renmeria" && !request_url.StartsWith("http:") && !request_url.StartsWith("https:")
                && !request_url.StartsWith("<html>") && !request_url.StartsWith("file:///")
                && !request_url.Equals("https://www.selrovex.co.in/nget/main.27ab206aa1237e0d9b92.js"))
            {
                // Links with the app's custom "renmeria" scheme are passed to the system as a VIEW
                // intent, for whatever activity handles that scheme. Returning true stops the
                // WebView from trying to load them itself.
                Intent pickDate = new Intent(Intent.ActionView, Android.Net.Uri.Parse(request_url));
                MainActivity.Current.StartActivity(pickDate);
                return true;
            }

            // false lets the WebView load every other URL normally.
            return false;
        }

        public override void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error)
        {
            // If a custom-scheme URL still reaches the WebView and fails, it is handed to the
            // system, and the WebView steps back off the error page.
            if (request.Url.Scheme == "renmeria")
            {
                Intent pickDate = new Intent(Intent.ActionView, Android.Net.Uri.Parse(request.Url.ToString()));
                MainActivity.Current.StartActivity(pickDate);
                view.GoBack();
            }
            else
            {
                base.OnReceivedError(view, request, error);
            }
        }

        /// <summary>
        /// Reveals the content, hides the loading indicator and help text, and then picks an
        /// autofill script by matching the URL text.
        /// </summary>
        public override void OnPageFinished(WebView webView, string url)
        {
            base.OnPageFinished(webView, url);

            MainActivity.Current.FindViewById<FrameLayout>(Resource.Id.mainView).Visibility = ViewStates.Visible;
            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.indicator).Visibility = ViewStates.Gone;
            MainActivity.Current.FindViewById<TextView>(Resource.Id.helpText).Visibility = ViewStates.Gone;
            MainActivity.Current.Window.SetBackgroundDrawable(new ColorDrawable(Color.White));

            Android.Net.Uri pageUri = Android.Net.Uri.Parse(url);
            // The login page, or a "home" page on the site's own host, gets the credential fill.
            // The train-between-stations page gets the passenger fill, and the enquiry page gets
            // the live-status form script.
            if (url.Contains("loginHome.jsf") || (pageUri.Host == "www.selrovex.co.in" && url.Contains("home")))
            {
                fillUserInfo(webView);
            }
            else if (url.Contains("trainbetweenstns.jsf"))
            {
                fillPassengerInfo(webView);
            }
            else if (url.Contains("enquiry.indianrail.gov.in/ntes"))
            {
                showLiveStatus(webView);
            }

            // While BlockNetworkImage is true, WebSettings holds back image downloads. Clearing it
            // here lets images load once the page has finished.
            webView.Settings.BlockNetworkImage = false;
        }

        public override void OnReceivedSslError(WebView view, SslErrorHandler handler, Android.Net.Http.SslError error)
        {
            // Cancelling stops the load for any certificate error; no page with an SSL error is
            // shown.
            handler.Cancel();
        }

        /// <summary>
        /// Focuses the WebView and sets the train number, station and start-date fields of the
        /// live-status form. All three values are empty strings here, so the script clears those
        /// fields.
        /// </summary>
        void showLiveStatus(WebView webView)
        {
            webView.PerformClick();
            webView.RequestFocus(FocusSearchDirection.Down);
            webView.RequestFocusFromTouch();
            string trainNumber = "";
            string stationCode = "";
            string arrivalDate = "";
            bool skipZoom = false;
            // The trailing void(0) makes the javascript: URL evaluate to undefined, so LoadUrl
            // does not replace the page with the result. try/catch stops the script quietly at the
            // first missing element.
            string autoFillData = "javascript:try{" +
                    "var TrainNo = document.querySelector('#trainInput');" +
                    "TrainNo.value = '" + (string.IsNullOrEmpty(trainNumber) ? "" : trainNumber.ToString()) + "';" +
                    (!skipZoom ? getZoomAppendElementScript("TrainNo", "1.17") : "") +
                    "TrainNo.focus();" +

                    "var ArrivalStation = document.querySelector('#passThrStn');" +
                    "ArrivalStation.value = '" + (string.IsNullOrEmpty(stationCode) ? "" : stationCode.ToString()) + "';" +

                    "var ArrivalDate = document.querySelector('#trainStartDate');" +
                    "ArrivalDate.value = '" + (string.IsNullOrEmpty(arrivalDate) ? "" : arrivalDate.ToString()) + "';" +

                    "void(0);" +
                    "}catch(err) {}";

            webView.LoadUrl(autoFillData);
        }

        /// <summary>
        /// Injects the saved credentials into the login form and hooks its submit so new
        /// credentials are saved back through getUserID.
        /// </summary>
        void fillUserInfo(WebView webView)
        {
            webView.RequestFocus(FocusSearchDirection.Down);
            webView.RequestFocusFromTouch();
            string user_id = "";
            string password = "";
            UserInfo info = Database.GetUserInfo();
            if (info != null)
            {
                user_id = info.UserName;
                password = info.Password;
            }
            bool skipZoom = false;
            // The fields are filled only when both are empty, so typed values are kept. If an
            // element is missing, the catch also skips the later onsubmit hook. The hook uses the
            // page's own jQuery ($) to read and trim the fields.
            string autoFillData = "javascript:try{" +
                    "var user_id = document.querySelector('#usernameId.loginUserId');" +
                    "var password = document.querySelector('.loginPassword');" +
                    "var captcha = document.querySelector('.loginCaptcha');" +
                    "if(!user_id.value&&!password.value){" +
                    "user_id.value = " + JsString(string.IsNullOrEmpty(user_id) ? "" : user_id.ToString()) + ";" +
                    "password.value =" + JsString(string.IsNullOrEmpty(password) ? "" : password.ToString()) + "; " +
                    (!skipZoom ? getZoomAppendElementScript("password", "1.17") : "") +
                    "captcha.focus();" +
                    "}" +
                    "document.querySelector('#loginFormId').onsubmit =" +
                    "function getUserInfo(){" +
                    "window.JSBridge.getUserID($.trim($(\".loginUserId\").val()),$.trim($(\".loginPassword\").val()));" +
                    "};" +
                    "document.querySelector('#loginFormId').onsubmit =" +
                    "function getUserInfo(){" +
                    "window.JSBridge.getUserID($.trim($(\".loginUserId\").val()),$.trim($(\".loginPassword\").val()));" +
                    "};" +
                    "}catch(err) {}";

            webView.LoadUrl(autoFillData);
        }

        /// <summary>
        /// Fills row i of the passenger table from stored passenger i. Each passenger and each
        /// field has its own try/catch, so one failure is reported through JSBridge.getUserDetails
        /// and the rest still run. An empty or null list injects nothing.
        /// </summary>
        void fillPassengerInfo(WebView webView)
        {

            List<PassengerInfo> passenger_info = Database.UserPassengerList();
            if (passenger_info != null && passenger_info.Count > 0)
            {
                // The C# literal \\\\: becomes \\: in the JS source, which the JS string turns
                // into \: for querySelectorAll. That escapes the colons in the form's element id.
                string jsCode = "var tableRows=document.querySelectorAll('#addPassengerForm\\\\:psdetail\\\\:tb tr');";
                for (int i = 0; i < passenger_info.Count; i++)
                {
                    PassengerInfo info = passenger_info[i];
                    // Suffixing each JS variable with the index keeps the names of different
                    // passengers apart within one script.
                    string tableData = "tableData" + i;
                    string userName = "userName" + i;
                    string userAge = "userAge" + i;
                    string userGender = "userGender" + i;
                    string userBerth = "userBerth" + i;
                    string userConcession = "userConcession" + i;
                    string userAdharNumber = "userAdharNumber" + i;


                    jsCode += "try{";
                    // With more stored passengers than table rows, tableRows[i] is undefined. That
                    // passenger's outer catch then reports the error.
                    jsCode += "var " + tableData + "=tableRows[" + i + "].getElementsByTagName( 'td' );";

                    jsCode += "try{var " + userName + " =" + tableData + "[1].querySelector( '.psgn-name' );";
                    // Name, age and ID number are written only into empty fields, and each value
                    // is quoted by JsString.
                    jsCode += "if (" + userName + ".value==null||" + userName + ".value==\"\"){var x =" + userName + ".value= " + JsString(Convert.ToString(info.Name)) + ";};}catch(err) {JSBridge.getUserDetails(err.message);}";

                    jsCode += "try{var " + userAge + " =" + tableData + "[2].querySelector('.psgn-age');";
                    jsCode += "if (" + userAge + ".value==null||" + userAge + ".value==\"\"){var x =" + userAge + ".value= " + JsString(Convert.ToString(info.Age)) + ";};}catch(err) {JSBridge.getUserDetails(err.message);}";

                    jsCode += "try{var " + userGender + " =" + tableData + "[3].querySelector('.psgn-gender');";
                    // Gender is forced to 'F' when the stored value contains an upper-case "F",
                    // and 'M' otherwise. This happens only when the field is not already M or F.
                    jsCode += "if (!(" + userGender + ".value=='M'||" + userGender + ".value=='F')){var x =" + userGender + ".value= '" + (!string.IsNullOrEmpty(info.Gender) && info.Gender.Contains("F") ? "F" : "M") + "';};}catch(err) {JSBridge.getUserDetails(err.message);}";

                    jsCode += "try{var " + userBerth + " =" + tableData + "[4].querySelector('.psgn-berth-choice');";
                    // The berth is set only when the select has an option whose value equals the
                    // stored preference; otherwise the field is left as it is.
                    jsCode += "for(i=0;i<" + userBerth + ".options.length;i++){if(" + userBerth + ".options[i].value==" + JsString(Convert.ToString(info.Preference)) + "){var x =" + userBerth + ".value= " + JsString(Convert.ToString(info.Preference)) + ";break;}}}catch(err) {JSBridge.getUserDetails(err.message);}";

                    // A stored flag containing "Y" enables the concession checkbox and ticks it;
                    // otherwise the script leaves it untouched.
                    if (!string.IsNullOrEmpty(info.Seniorcitizen) && info.Seniorcitizen.Contains("Y"))
                    {
                        jsCode += "try{var " + userConcession + " = " + tableData + "[5].querySelector('.psgn-concopt');";
                        jsCode += "var x =" + userConcession + ".disabled=false;var y =" + userConcession + ".checked=true;}catch(err) {JSBridge.getUserDetails(err.message);}";
                    }

                    if (!string.IsNullOrEmpty(info.AdharNo))
                    {
                        jsCode += "try{var " + userAdharNumber + " = " + tableData + "[6].querySelector('.psgn-aadhaarcardnumber');";
                        jsCode += "if (" + userAdharNumber + ".value==null||" + userAdharNumber + ".value==\"\"){var x =" + userAdharNumber + ".value= " + JsString(Convert.ToString(info.AdharNo)) + ";}}catch(err) {JSBridge.getUserDetails(err.message);}";
                    }

                    jsCode += "}catch(err) {JSBridge.getUserDetails(err.message);}";
                }
                webView.LoadUrl("javascript:try{" + jsCode + "}catch(err) {JSBridge.getUserDetails(err.message);}");
            }
        }

        static string JsString(string value)
        {
            return JsonConvert.SerializeObject(value ?? "", new JsonSerializerSettings { StringEscapeHandling = StringEscapeHandling.EscapeHtml });
        }

        /// <summary>
        /// Returns JS that appends a viewport meta element with the given initial-scale as a child
        /// of the named element variable. The variable must already be declared earlier in the same
        /// script.
        /// </summary>
        string getZoomAppendElementScript(string variable, string scaleFloatValueInString)
        {
            return "var element = document.createElement('meta');" +
                "element.name = 'viewport';" +
                "element.content = 'initial-scale = " + scaleFloatValueInString + "';" +
                variable + ".appendChild(element);";
        }

        /// <summary>
        /// Handles a login layout with different ids. If the login header exists, its first child
        /// is turned into a visible, scrollable overlay with a close handler. The stored
        /// credentials are then filled into empty #userId/#pwd fields, and the submit is hooked by
        /// the .loginUserId and .loginPassword class names.
        /// </summary>
        void fillNewUserInfo(WebView webView)
        {
            webView.RequestFocus(FocusSearchDirection.Down);
            webView.RequestFocusFromTouch();
            string user_id = "";
            string password = "";
            UserInfo info = Database.GetUserInfo();
            if (info != null)
            {
                user_id = info.UserName;
                password = info.Password;
            }
            string autoFillData = "javascript:try{" +
                    "var login_header = document.querySelector('#login_header_disable');" +
                    "if(login_header){" +
                    "var login_div = login_header.children[0];" +
                    "login_div.style.display = 'block';" +
                    "login_div.style.opacity = '1';" +
                    "login_div.style.left = '1%';" +
                    "login_div.style.top = '1%';" +
                    "login_div.style.zIndex = '1004';" +
                    "login_div.style.maxHeight = '500px';" +
                    "login_div.style.overflow = 'scroll';" +
                    "var login_close = login_div.children[1].children[0];" +
                    "login_close.onclick = function() {" +
                    "login_div.style.display = 'none';" +
                    "login_div.style.opacity = '0';" +
                    "}" +
                    "}" +
                    "var user_id = document.querySelector('#userId');" +
                    "var password = document.querySelector('#pwd');" +
                    "var captcha = document.querySelector('#captcha');" +
                    "if(!user_id.value&&!password.value){" +
                    "user_id.value = " + JsString(string.IsNullOrEmpty(user_id) ? "" : user_id.ToString()) + ";" +
                    "password.value =" + JsString(string.IsNullOrEmpty(password) ? "" : password.ToString()) + ";" +
                    "captcha.focus();" +
                    "}" +
                    "document.querySelector('#loginFormId').onsubmit =" +
                    "function getUserInfo(){" +
                    "window.JSBridge.getUserID($.trim($(\".loginUserId\").val()),$.trim($(\".loginPassword\").val()));" +
                    "};" +

                    "}catch(err) {}";

            webView.LoadUrl(autoFillData);
        }
    }

    /// <summary>
    /// At 100% progress it reveals the content and hides the indicator and help text, like
    /// WebViewListener.OnPageFinished but without changing the window background.
    /// </summary>
    public class ChromeViewListener : WebChromeClient
    {
        public override void OnProgressChanged(WebView view, int newProgress)
        {
            if (newProgress == 100)
            {
                MainActivity.Current.FindViewById<FrameLayout>(Resource.Id.mainView).Visibility = ViewStates.Visible;
                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.indicator).Visibility = ViewStates.Gone;
                MainActivity.Current.FindViewById<TextView>(Resource.Id.helpText).Visibility = ViewStates.Gone;
            }
        }
    }

    /// <summary>
    /// Callback for EvaluateJavascript results; the cast expects the result to be a Java string.
    /// </summary>
    public class JavaScriptResult : Java.Lang.Object, IValueCallback
    {
        public void OnReceiveValue(Java.Lang.Object result)
        {
            Java.Lang.String res = (Java.Lang.String)result;
        }
    }

    /// <summary>
    /// Posts a notification from the "title", "message" and optional "pnrnumber" extras, using the
    /// default notification sound.
    /// </summary>
    [BroadcastReceiver]
    public class AlarmListener : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            string message = intent.GetStringExtra("message");
            string title = intent.GetStringExtra("title");
            string pnrNumber = intent.GetStringExtra("pnrnumber");
            Intent mainIntent = new Intent(context, typeof(MainActivity));
            if (!string.IsNullOrEmpty(pnrNumber))
            {
                mainIntent.PutExtra("pnrnumber", pnrNumber);
            }
            // Tapping the notification starts MainActivity in a cleared new task with "check" set
            // and, when present, the PNR number.
            mainIntent.PutExtra("check", true);
            mainIntent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.ClearTask | ActivityFlags.NewTask);
            // Request code 0 with CancelCurrent means each alarm replaces the pending intent of
            // the previous one. OneShot lets it fire only once.
            PendingIntent pmainIntent = PendingIntent.GetActivity(context, 0, mainIntent, PendingIntentFlags.CancelCurrent | PendingIntentFlags.OneShot);
            NotificationManagerCompat nmc = NotificationManagerCompat.From(context);
            NotificationCompat.BigTextStyle bigStyle = new NotificationCompat.BigTextStyle();
            bigStyle.BigText(message);
            NotificationCompat.WearableExtender wearableExtender = new NotificationCompat.WearableExtender().SetBackground(BitmapFactory.DecodeResource(context.Resources, 0));
            Android.Net.Uri uri = Android.Media.RingtoneManager.GetDefaultUri(Android.Media.RingtoneType.Notification);

            Notification notification = new NotificationCompat.Builder(context)
                .SetSmallIcon(Resource.Drawable.ic_stat_train_3)
                .SetLargeIcon(BitmapFactory.DecodeResource(context.Resources, Resource.Drawable.ic_stat_train_3))
                .SetContentTitle(title)
                .SetContentText(message)
                .SetStyle(bigStyle)
                .SetSound(uri)
                .SetWhen(Java.Lang.JavaSystem.CurrentTimeMillis())
                .SetDefaults((int)NotificationDefaults.All)
                .SetAutoCancel(true)
                .SetContentIntent(pmainIntent)
                .Extend(wearableExtender)
                .Build();


            // Notification id 0 is shared with XAlarmListener, so each new alarm replaces the
            // notification currently shown.
            nmc.Notify(0, notification);
        }
    }

    /// <summary>
    /// Same as AlarmListener, except the sound is a raw resource addressed by an android.resource
    /// URI under the app's package.
    /// </summary>
    [BroadcastReceiver]
    public class XAlarmListener : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            string message = intent.GetStringExtra("message");
            string title = intent.GetStringExtra("title");
            string pnrNumber = intent.GetStringExtra("pnrnumber");
            Intent mainIntent = new Intent(context, typeof(MainActivity));
            if (!string.IsNullOrEmpty(pnrNumber))
            {
                mainIntent.PutExtra("pnrnumber", pnrNumber);
            }
            mainIntent.PutExtra("check", true);
            mainIntent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.ClearTask | ActivityFlags.NewTask);
            PendingIntent pmainIntent = PendingIntent.GetActivity(context, 0, mainIntent, PendingIntentFlags.CancelCurrent | PendingIntentFlags.OneShot);
            NotificationManagerCompat nmc = NotificationManagerCompat.From(context);

            NotificationCompat.BigTextStyle bigStyle = new NotificationCompat.BigTextStyle();
            bigStyle.BigText(message);
            NotificationCompat.WearableExtender wearableExtender = new NotificationCompat.WearableExtender().SetBackground(BitmapFactory.DecodeResource(context.Resources, 0));
            // The URI is the package path followed by the numeric raw resource id.
            Android.Net.Uri uri = Android.Net.Uri.Parse("android.resource://com.renmeria.indianrailways/" + Resource.Raw.z_alarm);

            Notification notification = new NotificationCompat.Builder(context)
                .SetSmallIcon(Resource.Drawable.ic_stat_train_3)
                .SetLargeIcon(BitmapFactory.DecodeResource(context.Resources, Resource.Drawable.ic_stat_train_3))
                .SetContentTitle(title)
                .SetContentText(message)
                .SetStyle(bigStyle)
                .SetSound(uri)
                .SetWhen(Java.Lang.JavaSystem.CurrentTimeMillis())
                .SetDefaults((int)NotificationDefaults.All)
                .SetAutoCancel(true)
                .SetContentIntent(pmainIntent)
                .Extend(wearableExtender)
                .Build();


            nmc.Notify(0, notification);
        }

    }

    [BroadcastReceiver]
    public class GeoAlarmListener : WakefulBroadcastReceiver
    {
        /// <summary>
        /// Acts only on geofence entry events. Error events and other transition types are ignored.
        /// </summary>
        public override void OnReceive(Context context, Intent intent)
        {
            // Retrieve the Geofencing intent
            GeofencingEvent geofencingEvent = GeofencingEvent.FromIntent(intent);
            // Handling errors
            if (geofencingEvent.HasError)
            {
                return;
            }
            // Retrieve GeofenceTransition
            int geoFenceTransition = geofencingEvent.GeofenceTransition;

            if (geoFenceTransition == Geofence.GeofenceTransitionEnter)
            {
                Intent geoService = new Intent(context, typeof(GeofenceTransitionIntentService));
                geoService.PutExtra("message", intent.GetStringExtra("message"));
                // "title" is read as an int, defaulting to 2 when absent, and passed on as an int
                // to the service.
                geoService.PutExtra("title", intent.GetIntExtra("title", 2));
                // StartWakefulService holds a wake lock until the service calls
                // CompleteWakefulIntent.
                StartWakefulService(context, geoService);
            }
        }
    }

    /// <summary>
    /// Starts AlarmActivity for each geofence entry passed on by GeoAlarmListener.
    /// </summary>
    [Service]
    public class GeofenceTransitionIntentService : IntentService
    {
        /// <summary>
        /// Passed to IntentService as the name of its worker thread.
        /// </summary>
        public static string WORK_THRED_INTENT_SERVICE = "work_thred_inten_service";
        public GeofenceTransitionIntentService()
            : base(WORK_THRED_INTENT_SERVICE)
        {

        }

        /// <summary>
        /// Runs on the IntentService worker thread, one intent at a time.
        /// </summary>
        protected override void OnHandleIntent(Intent intent)
        {
            Intent geoActivity = new Intent(Android.App.Application.Context, typeof(AlarmActivity));
            geoActivity.PutExtra("message", intent.GetStringExtra("message"));
            geoActivity.PutExtra("title", intent.GetIntExtra("title", 2));
            // NewTask is required to start an activity from the application context. NoHistory
            // keeps the alarm screen out of the back stack.
            geoActivity.SetFlags(ActivityFlags.NewTask);
            geoActivity.AddFlags(ActivityFlags.NoHistory);
            Android.App.Application.Context.StartActivity(geoActivity);
            // Releases the wake lock taken by StartWakefulService. This must run after the
            // activity is started, or the device could sleep first.
            WakefulBroadcastReceiver.CompleteWakefulIntent(intent);
        }
    }

    /// <summary>
    /// Shows the banner only once an ad has loaded and hides it when loading fails, so no empty
    /// space is left.
    /// </summary>
    public class AdmobBannerListener : AdListener
    {
        AdView adView;
        public AdmobBannerListener(AdView _adView)
        {
            adView = _adView;
        }

        public override void OnAdLoaded()
        {
            base.OnAdLoaded();
            if (adView != null)
            {
                adView.Visibility = ViewStates.Visible;
            }
        }

        public override void OnAdFailedToLoad(int errorCode)
        {
            base.OnAdFailedToLoad(errorCode);
            if (adView != null)
            {
                adView.Visibility = ViewStates.Gone;
            }
        }
    }

    /// <summary>
    /// Holds the interstitial it listens to; each event only runs the base behavior.
    /// </summary>
    public class AdmobInterstitialListener : AdListener
    {
        InterstitialAd interstitialAd;
        public AdmobInterstitialListener(InterstitialAd _interstitialAd)
        {
            interstitialAd = _interstitialAd;
        }
        public override void OnAdLoaded()
        {
            base.OnAdLoaded();
        }

        public override void OnAdClosed()
        {
            base.OnAdClosed();
        }

        public override void OnAdFailedToLoad(int errorCode)
        {
            base.OnAdFailedToLoad(errorCode);
        }
    }

    /// <summary>
    /// Native ad counterpart of the banner listener. On load, it also raises the view's minimum
    /// height to the ad's height before showing it.
    /// </summary>
    public class AdmobNativeListener : AdListener
    {
        NativeExpressAdView adView;
        public AdmobNativeListener(NativeExpressAdView _adView)
        {
            adView = _adView;
        }

        public override void OnAdLoaded()
        {
            base.OnAdLoaded();
            if (adView != null)
            {
                adView.SetMinimumHeight(adView.AdSize.Height);
                adView.Visibility = ViewStates.Visible;
            }
        }

        public override void OnAdFailedToLoad(int errorCode)
        {
            base.OnAdFailedToLoad(errorCode);
            if (adView != null)
            {
                adView.Visibility = ViewStates.Gone;
            }
        }
    }

    /// <summary>
    /// Hides the ad container while the soft keyboard is likely open and shows it again after the
    /// keyboard closes, checking on every layout pass.
    /// </summary>
    public class AdmobKeyboardListener : Java.Lang.Object, ViewTreeObserver.IOnGlobalLayoutListener
    {
        public void OnGlobalLayout()
        {
            if (MainActivity.Current != null)
            {
                Activity topActivity = (Activity)MainActivity.Current;
                Android.Graphics.Rect r = new Android.Graphics.Rect();

                //r will be populated with the coordinates of your view that area still visible.
                topActivity.Window.DecorView.GetWindowVisibleDisplayFrame(r);
                int height = topActivity.Window.DecorView.Height;
                // Treats the keyboard as open when more than a quarter of the window is covered.
                // For example, height 1920 with a visible frame of 1000 gives 920 > 480, so it
                // counts as open. A visible frame of 1850 gives 70, which does not.
                bool isOpen = (height - (r.Bottom - r.Top)) > (height / 4);
                FrameLayout mainView = topActivity.FindViewById<FrameLayout>(Resource.Id.mainView);
                if (mainView != null && mainView.ChildCount > 0)
                {
                    // The ad container is looked up in the last child of mainView, while
                    // ComputeData takes the WebView from the first child.
                    LinearLayout adContainer = mainView.GetChildAt(mainView.ChildCount - 1).FindViewById<LinearLayout>(Resource.Id.adViewContainer);
                    if (adContainer != null)
                    {
                        adContainer.Visibility = isOpen ? ViewStates.Gone : ViewStates.Visible;
                    }
                }
            }
        }
    }
}
