/*
 * Shows the guide screen, whose cards and text links lead either to step-by-step picture guides,
 * to other screens, or to web pages for refund rules and the meal menu. For picture guides,
 * OnClick builds a GuideImageInfo with a title and an ordered drawable list, and showGuideImage
 * passes it as JSON to GuideImage. The refund and meal cards open a page URL cached in
 * Helpers.Application.Current.Properties. When that URL is missing, the matching download method
 * sends the source URL found by GetURLInfo to the backend, caches the page URL it returns and
 * opens it. All backend calls go through processCall, and every step toggles the activity's shared
 * progress bar.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using RailApp.Droid.Fragments.BookCancelTickets;
using RailApp.Droid.Fragments.LiveStationAndPlatform;
using RailApp.Droid.Fragments.PNR;
using RailApp.Helpers;
using RailApp.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using static RailApp.Helpers.NativeHelper;
using AppPermission = Android.Support.V4.App.ActivityCompat;

namespace RailApp.Droid.Fragments.Guide
{
    /// <summary>
    /// Implements View.IOnClickListener itself, so every card and text link is wired to the same
    /// OnClick, which tells them apart by view id.
    /// </summary>
    public class Guide : Android.Support.V4.App.Fragment, Android.Views.View.IOnClickListener
    {
        Context context;
        Android.Views.View rootView;
        private Android.Support.V7.Widget.CardView meal_card_view, refund_card_view, free_wifi_card_view, abbreviations_card_view, seatmap_card_view;
        private TextView signup, bookTicket, forgotPassword, cancelTickets;
        /// <summary>
        /// Source URLs filled by GetURLInfo and null until it succeeds; each download method checks
        /// its URL for null before sending a request.
        /// </summary>
        private String mealMenueUrl, refundruleUrl;

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            this.context = context;
        }

        /// <summary>
        /// The bundle is optional; a null bundle leaves Arguments unset.
        /// </summary>
        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle)
        {
            var fragment = new Guide();
            if (bundle != null)
            {
                fragment.Arguments = bundle;
            }
            return fragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // rootView outlives the fragment's view, so the layout is inflated and wired only the
            // first time, and later calls return the same tree.
            if (rootView == null)
            {
                try
                {
                    rootView = inflater.Inflate(Resource.Layout.Guide, container, false);
                    meal_card_view = (Android.Support.V7.Widget.CardView)rootView.FindViewById(Resource.Id.meal_card_view);
                    meal_card_view.SetOnClickListener(this);
                    refund_card_view = (Android.Support.V7.Widget.CardView)rootView.FindViewById(Resource.Id.refund_card_view);
                    refund_card_view.SetOnClickListener(this);
                    free_wifi_card_view = (Android.Support.V7.Widget.CardView)rootView.FindViewById(Resource.Id.free_wifi_card_view);
                    free_wifi_card_view.SetOnClickListener(this);
                    abbreviations_card_view = (Android.Support.V7.Widget.CardView)rootView.FindViewById(Resource.Id.abbreviations_card_view);
                    abbreviations_card_view.SetOnClickListener(this);
                    seatmap_card_view = (Android.Support.V7.Widget.CardView)rootView.FindViewById(Resource.Id.seatmap_card_view);
                    seatmap_card_view.SetOnClickListener(this);
                    signup = (TextView)rootView.FindViewById(Resource.Id.signup);
                    signup.SetOnClickListener(this);
                    bookTicket = (TextView)rootView.FindViewById(Resource.Id.bookTicket);
                    bookTicket.SetOnClickListener(this);
                    forgotPassword = (TextView)rootView.FindViewById(Resource.Id.forgotPassword);
                    forgotPassword.SetOnClickListener(this);
                    cancelTickets = (TextView)rootView.FindViewById(Resource.Id.cancelTickets);
                    cancelTickets.SetOnClickListener(this);
                    // The URL lookup starts here only when neither "mealMenuData" nor
                    // "refundRuleDataPath" is in the application properties. It is not awaited, so
                    // the view returns at once while the request runs.
                    if (!Helpers.Application.Current.Properties.ContainsKey("mealMenuData") && !Helpers.Application.Current.Properties.ContainsKey("refundRuleDataPath"))
                    {
                        GetURLInfo();
                    }
                }
                catch (Exception e)
                {
                    System.Console.WriteLine(e);
                    NativeHelper.LogException("Guide OnCreateView", e);
                }
            }
            else
            {
                // A view may have only one parent, so the kept rootView is detached from the
                // container it was last in; adding it again without this would throw.
                ViewGroup parents = (ViewGroup)rootView.Parent;
                if (parents != null)
                {
                    parents.RemoveView(rootView);
                }
            }


            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progress_bar).Visibility = ViewStates.Gone;

            // The toolbar belongs to the activity. Each time this view is created, it is set again
            // as the support action bar with this screen's title and an up arrow.
            Android.Support.V7.Widget.Toolbar toolbar = MainActivity.Current.FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.tool_bar);
            if (toolbar != null)
            {
                toolbar.SetBackgroundColor(Android.Graphics.Color.ParseColor("#125073"));
                MainActivity.Current.SetSupportActionBar(toolbar);
                MainActivity.Current.SupportActionBar.Title = MainActivity.Current.GetString(Resource.String.guide);
                MainActivity.Current.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            }
            return rootView;
        }

        /// <summary>
        /// async void, so callers cannot await it, and exceptions reach only the catch below. It
        /// shows the progress bar, asks processCall mode 170 with empty data for settings, and on a
        /// true Status keeps the first File_Url of MealMenuData and of RefundRulesData.
        /// </summary>
        private async void GetURLInfo()
        {
            try
            {
                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progress_bar).Visibility = ViewStates.Visible;
                var response = await processCall(170, "");
                // processCall returns the raw response text. "Error" and an empty string both mean
                // no usable data, as does a false Status; in each case both URL fields keep their
                // old values.
                if (response != "Error" && response != "")
                {
                    SettingsRootObject responseData = JsonConvert.DeserializeObject<SettingsRootObject>(response);
                    if (responseData.Status)
                    {
                        var mealData = responseData.Data.MealMenuData;
                        // Only element 0 is used; an empty list throws here, and the catch logs
                        // it.
                        mealMenueUrl = mealData[0].File_Url;
                        var refundData = responseData.Data.RefundRulesData;
                        refundruleUrl = refundData[0].File_Url;
                    }
                }
                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progress_bar).Visibility = ViewStates.Gone;
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e);
                NativeHelper.LogException("Guide GetURLInfo", e);
            }
        }


        /// <summary>
        /// Runs the blocking Process.Data on a thread-pool task so the UI thread is not held.
        /// ConfigureAwait(true) resumes on the captured context, so callers may touch views after
        /// awaiting it.
        /// </summary>
        public static async Task<string> processCall(int mode, string data)
        {
            var result = await Task.Run<string>(() =>
            {
                return RailApp.Helpers.Process.Data(mode, data);
            }).ConfigureAwait(true);

            return result;
        }

        /// <summary>
        /// Dispatches by view id. Text links and the wifi card build a picture guide, while the
        /// other cards open a screen or a web page.
        /// </summary>
        public void OnClick(View v)
        {
            // Stays null in branches that navigate directly; showGuideImage ignores null.
            GuideImageInfo guideImage = null;
            if (v.Id == Resource.Id.signup)
            {
                GuideImageInfo info = new GuideImageInfo();
                info.title = GetString(Resource.String.signup);
                // The drawables are passed in this array order, which differs from the numbering
                // in their names.
                info.imageId = new int[]{ Resource.Drawable.sign_in_page1,
                    Resource.Drawable.sign_in_page3,
                    Resource.Drawable.sing_in_page2,
                    Resource.Drawable.sign_in_page4 };
                guideImage = info;
                showGuideImage(guideImage);
            }
            else if (v.Id == Resource.Id.bookTicket)
            {
                GuideImageInfo info = new GuideImageInfo();
                info.title = GetString(Resource.String.book_ticket);
                info.imageId = new int[]{ Resource.Drawable.booking_step1,
                    Resource.Drawable.booking_step5,
                    Resource.Drawable.booking_step4,
                    Resource.Drawable.booking_step7,
                    Resource.Drawable.booking_step6,
                    Resource.Drawable.booking_step8,
                    Resource.Drawable.booking_step7
                };
                guideImage = info;
                showGuideImage(guideImage);
            }
            else if (v.Id == Resource.Id.forgotPassword)
            {
                GuideImageInfo info = new GuideImageInfo();
                info.title = GetString(Resource.String.forgot_password);
                info.imageId = new int[]{ 
                    Resource.Drawable.forget_pass_page1,
                    Resource.Drawable.forget_pass_page2,
                    Resource.Drawable.forget_pass_page3
                };
                guideImage = info;
                showGuideImage(guideImage);
            }
            else if (v.Id == Resource.Id.cancelTickets)
            {
                GuideImageInfo info = new GuideImageInfo();
                info.title = GetString(Resource.String.cancel_tickets);
                info.imageId = new int[]{ Resource.Drawable.cancel_page1,
                    Resource.Drawable.cancel_page3,
                    Resource.Drawable.cancel_page2,
                    Resource.Drawable.cancel_page4,
                    Resource.Drawable.cancel_page5
                };
                guideImage = info;
                showGuideImage(guideImage);
            }
            else if (v.Id == Resource.Id.seatmap_card_view)
            {
                MainActivity.Current.RunOnUiThread(() =>
                {
                    MainActivity.bringFragment(MainActivity.Current, SeatMap.newInstance(null), true, null);
                });
            }
            else if (v.Id == Resource.Id.abbreviations_card_view)
            {
                MainActivity.Current.RunOnUiThread(() =>
                {
                    // The seat map and abbreviations cards navigate through RunOnUiThread, like
                    // the home menu, without building a picture guide.
                    MainActivity.bringFragment(MainActivity.Current, Fragments.PNR.AbbreviationsSELROVEX.newInstance(null), true, null);
                });
            }
            else if (v.Id == Resource.Id.free_wifi_card_view)
            {
                GuideImageInfo info = new GuideImageInfo();
                info.title = GetString(Resource.String.free_wifi);
                info.imageId = new int[]{ Resource.Drawable.freewifi_step1,
                    Resource.Drawable.freewifi_step3,
                    Resource.Drawable.freewifi_step2,
                    Resource.Drawable.freewifi_step5,
                    Resource.Drawable.freewifi_step4 };
                guideImage = info;
                showGuideImage(guideImage);
            }
            else if (v.Id == Resource.Id.refund_card_view)
            {
                // A cached page URL opens straight away; without one, DownloadRefundRule fetches
                // and caches it. Click handlers run on the UI thread, so bringFragment is called
                // directly here.
                if (Helpers.Application.Current.Properties.ContainsKey("refundRuleDataPath"))
                {
                    HTML_RequestData request_data = new HTML_RequestData();
                    request_data.URL = Helpers.Application.Current.Properties["refundRuleDataPath"].ToString();
                    request_data.Title = MainActivity.Current.GetString(Resource.String.refund_rule);
                    request_data.isSELROVEX = true;
                    MainActivity.bringFragment(MainActivity.Current, HtmlFragment.newInstance(null, request_data), true, null);
                }
                else
                {
                    DownloadRefundRule();
                }
            }
            else if (v.Id == Resource.Id.meal_card_view)
            {
                // Same cache-or-download flow as the refund card, keyed by "mealMenuData".
                if (Helpers.Application.Current.Properties.ContainsKey("mealMenuData"))
                {
                    HTML_RequestData request_data = new HTML_RequestData();
                    request_data.URL = Helpers.Application.Current.Properties["mealMenuData"].ToString();
                    request_data.Title = MainActivity.Current.GetString(Resource.String.meal_menu);
                    request_data.isSELROVEX = true;
                    MainActivity.bringFragment(MainActivity.Current, HtmlFragment.newInstance(null, request_data), true, null);
                }
                else
                {
                    DownloadMealData();
                }
            }
        }

        /// <summary>
        /// When mealMenueUrl is still null, only GetURLInfo is started and no page opens; the next
        /// tap finds the URL and downloads. Otherwise the source URL goes to processCall mode 96 as
        /// a serialized HTML_RequestData. The reply is another HTML_RequestData whose URL is the
        /// page to show.
        /// </summary>
        private async void DownloadMealData()
        {
            try
            {
                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progress_bar).Visibility = ViewStates.Visible;
                if (mealMenueUrl == null)
                {
                    GetURLInfo();
                }
                else
                {
                    // Subject "page" and Status true go with every page request from this screen;
                    // the refund download sends the same pair.
                    HTML_RequestData reqInfo = new HTML_RequestData
                    {
                        URL = mealMenueUrl,
                        Title = GetString(Resource.String.meal_menu),
                        Subject = "page",
                        Status = true
                    };
                    var response = await processCall(96, JsonConvert.SerializeObject(reqInfo));
                    // On "Error" or an empty reply nothing opens, and the progress bar is hidden
                    // after this block.
                    if (response != "Error" && response != "")
                    {
                        HTML_RequestData ret = JsonConvert.DeserializeObject<HTML_RequestData>(response);
                        if (ret.URL != null)
                        {
                            // Overwrites an existing cache entry or adds a new one.
                            // SavePropertiesAsync is not awaited, so the page opens while the
                            // properties are still being written.
                            if (Helpers.Application.Current.Properties.ContainsKey("mealMenuData"))
                            {
                                Helpers.Application.Current.Properties["mealMenuData"] = ret.URL;
                                Helpers.Application.Current.SavePropertiesAsync();
                            }
                            else
                            {
                                Helpers.Application.Current.Properties.TryAdd("mealMenuData", ret.URL);
                                Helpers.Application.Current.SavePropertiesAsync();
                            }
                            HTML_RequestData request_data = new HTML_RequestData();
                            request_data.URL = ret.URL;
                            request_data.Title = ret.Title;
                            request_data.isSELROVEX = true;
                            MainActivity.bringFragment(MainActivity.Current, HtmlFragment.newInstance(null, request_data), true, null);
                            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progress_bar).Visibility = ViewStates.Gone;
                        }
                        else
                        {
                            // A reply without a URL carries its reason in Message, which is shown
                            // as a toast.
                            ShowToast(ret.Message);
                            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progress_bar).Visibility = ViewStates.Gone;
                        }
                    }
                }
                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progress_bar).Visibility = ViewStates.Gone;
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e);
                NativeHelper.LogException("Guide DownloadMealData", e);
            }
        }

        /// <summary>
        /// Mirrors DownloadMealData for the refund rules, using refundruleUrl as the source and
        /// "refundRuleDataPath" as the cache key, which is also the key OnClick checks.
        /// </summary>
        private async void DownloadRefundRule()
        {
            try
            {
                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progress_bar).Visibility = ViewStates.Visible;
                if (refundruleUrl == null)
                {
                    GetURLInfo();
                }
                else
                {
                    HTML_RequestData reqInfo = new HTML_RequestData
                    {
                        URL = refundruleUrl,
                        Title = GetString(Resource.String.refund_rule),
                        Subject = "page",
                        Status = true
                    };
                    // Same request shape as the meal download; only URL and Title differ.
                    var response = await processCall(96, JsonConvert.SerializeObject(reqInfo));
                    if (response != "Error" && response != "")
                    {
                        HTML_RequestData ret = JsonConvert.DeserializeObject<HTML_RequestData>(response);
                        if (ret.URL != null)
                        {
                            if (Helpers.Application.Current.Properties.ContainsKey("refundRuleDataPath"))
                            {
                                Helpers.Application.Current.Properties["refundRuleDataPath"] = ret.URL;
                                Helpers.Application.Current.SavePropertiesAsync();
                            }
                            else
                            {
                                Helpers.Application.Current.Properties.TryAdd("refundRuleDataPath", ret.URL);
                                Helpers.Application.Current.SavePropertiesAsync();
                            }

                            HTML_RequestData request_data = new HTML_RequestData();
                            request_data.URL = ret.URL;
                            request_data.Title = ret.Title;
                            request_data.isSELROVEX = true;
                            MainActivity.bringFragment(MainActivity.Current, HtmlFragment.newInstance(null, request_data), true, null);
                            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progress_bar).Visibility = ViewStates.Gone;
                        }
                        else
                        {
                            ShowToast(ret.Message);
                            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progress_bar).Visibility = ViewStates.Gone;
                        }
                    }
                }
                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progress_bar).Visibility = ViewStates.Gone;
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e);
                NativeHelper.LogException("Guide DoenloadRefundRule", e);
            }
        }

        /// <summary>
        /// Serializes the title and drawable ids to JSON under "imageData" for GuideImage to read
        /// back; a null argument opens nothing.
        /// </summary>
        private void showGuideImage(GuideImageInfo guideImageInfo)
        {
            if (guideImageInfo != null)
            {
                Bundle bundle = new Bundle();
                bundle.PutString("imageData", JsonConvert.SerializeObject(guideImageInfo));
                MainActivity.bringFragment(MainActivity.Current, GuideImage.newInstance(bundle), true, null);
            }
        }
    }
}
