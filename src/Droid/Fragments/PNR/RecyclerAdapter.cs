/*
 * Binds saved bookings to expandable cards in a RecyclerView and sends each card's buttons to
 * dialogs, server calls and other screens. The booking list is a static field shared by every
 * adapter instance, so the owning screen and the delete handlers all read and refill the same list
 * object. OnCreateViewHolder inflates a card and wires the handlers that need no position.
 * OnBindViewHolder fills the card and stores its position in each action view's Tag so the shared
 * OnClick can route the tap. Deletes call the server first, then rebuild the list through
 * RefilterPNRHistory and Update, which put upcoming trips ahead of past ones, and finally notify
 * the owner through IOnRecyclerButtonClick.
 */
using System.Globalization;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using HtmlAgilityPack;
using Newtonsoft.Json;
using RailApp.Droid.Fragments.Utility;
using RailApp.Helpers;
using RailApp.Services;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RailApp.Droid.Fragments.PNR
{
    /// <summary>
    /// Acts as both the adapter and the click listener for the per-position action views. OnClick
    /// reads the position back from each view's Tag, so OnBindViewHolder must set that Tag before a
    /// click on those views can be routed.
    /// </summary>
    public class RecyclerAdapter : RecyclerView.Adapter, View.IOnClickListener
    {
        /// <summary>
        /// Context used to build the nested status list's layout manager and the alarm-expired
        /// dialogs; only the three-argument constructor sets it.
        /// </summary>
        public Context cntx;

        /// <summary>
        /// Static, so every adapter instance and every delete handler share one list. Update clears
        /// and refills this same object in place, and ItemCount reads it directly, so it must be
        /// assigned before the RecyclerView asks for a count.
        /// </summary>
        public static List<RestPnrFetch> Mitems;
        /// <summary>
        /// Owner callback for refresh and delete; it is called directly by the refresh handler and
        /// after a confirmed delete, so SetOnRecyclerButtonClickListener has to run before either
        /// can be used.
        /// </summary>
        private IOnRecyclerButtonClick iOnClickListener;
        public static RecyclerAdapter recyclerAdapter;

        /// <summary>
        /// Index of the one card that binds expanded; every other position binds collapsed. A value
        /// outside 0 to Count-1, such as -1, makes every card bind collapsed.
        /// </summary>
        private int CollapsbaleItemPostion;

        /// <summary>
        /// Leaves cntx null and CollapsbaleItemPostion at 0, so with this constructor the first
        /// card binds expanded.
        /// </summary>
        public RecyclerAdapter() { }

        /// <summary>
        /// Assigns the caller's list object to the shared static field, so later Update calls clear
        /// and refill the caller's own list as well.
        /// </summary>
        public RecyclerAdapter(List<RestPnrFetch> mitems, Context c, int CollapsbaleItemPostion)
        {
            Mitems = mitems;
            cntx = c;
            this.CollapsbaleItemPostion = CollapsbaleItemPostion;
        }

        public void SetOnRecyclerButtonClickListener(IOnRecyclerButtonClick iOnClickListener)
        {
            this.iOnClickListener = iOnClickListener;
        }
        /// <summary>
        /// Inflates a card, caches its child views in a MyView, and wires the handlers that need no
        /// position: expand/collapse, refund rules, refresh and single-trip delete. Refresh and
        /// delete read the PNR from the card's own title view when clicked, not from a stored
        /// position, so they follow whatever item the holder is bound to at that moment.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.pnrhistory_item_view, parent, false);
            TextView PreviousUpcomingText = view.FindViewById<TextView>(Resource.Id.tv_pnr_pre_up);
            TextView Title = view.FindViewById<TextView>(Resource.Id.pnr_name);
            TextView TrainName = view.FindViewById<TextView>(Resource.Id.txtName);
            TextView From = view.FindViewById<TextView>(Resource.Id.txtsrc);
            TextView To = view.FindViewById<TextView>(Resource.Id.txtdestination);
            TextView FromCode = view.FindViewById<TextView>(Resource.Id.txtsrc_code);
            TextView ToCode = view.FindViewById<TextView>(Resource.Id.txtdestination_code);
            TextView SrcDate = view.FindViewById<TextView>(Resource.Id.Downloadfromdateinfo);
            TextView SrcPlat = view.FindViewById<TextView>(Resource.Id.UploadfromDate);
            TextView DesPlat = view.FindViewById<TextView>(Resource.Id.uptodateinfo);
            TextView DesDate = view.FindViewById<TextView>(Resource.Id.downloadtodateinfo);
            TextView Fare = view.FindViewById<TextView>(Resource.Id.TxtQuota);
            TextView Dist = view.FindViewById<TextView>(Resource.Id.TxtDistance);
            TextView Cls = view.FindViewById<TextView>(Resource.Id.TxtTrainClass);
            TextView Pantry = view.FindViewById<TextView>(Resource.Id.TxtPantry);
            TextView Chart = view.FindViewById<TextView>(Resource.Id.TxtChart);
            TextView Coach = view.FindViewById<TextView>(Resource.Id.TxtCoachposition);
            TextView Detail = view.FindViewById<TextView>(Resource.Id.TxtLastUpdate);
            RecyclerView Rec = view.FindViewById<RecyclerView>(Resource.Id.recyclerViewbookings);
            ImageView Img = view.FindViewById<ImageView>(Resource.Id.expresstrain);
            LinearLayout PreviousContainer = view.FindViewById<LinearLayout>(Resource.Id.pre_up_indicator_parent);
            ImageView DeletePrevious = view.FindViewById<ImageView>(Resource.Id.image_cancel_refresh);
            LinearLayout Layout = view.FindViewById<LinearLayout>(Resource.Id.linearpnrHistorydetails);
            LinearLayout Childview = view.FindViewById<LinearLayout>(Resource.Id.linearpnrcoachdetails);
            ImageView ImgOpneClos = view.FindViewById<ImageView>(Resource.Id.ivUporDownIcon);
            LinearLayout SharePNR = view.FindViewById<LinearLayout>(Resource.Id.shareLayout);
            LinearLayout ExpandCollapseContainer = view.FindViewById<LinearLayout>(Resource.Id.expandCollapseLayout);
            LinearLayout AlarmLayout = view.FindViewById<LinearLayout>(Resource.Id.alarmLayout);
            LinearLayout GetRoute = view.FindViewById<LinearLayout>(Resource.Id.routeLayout);
            TextView SourcePltNo = view.FindViewById<TextView>(Resource.Id.sourceplatformNo);
            TextView DestPltNo = view.FindViewById<TextView>(Resource.Id.destinationplatformno);
            TextView checkRefund = view.FindViewById<TextView>(Resource.Id.checkRefund);
            ImageView CoachLoactor = view.FindViewById<ImageView>(Resource.Id.image_coach_locator);
            LinearLayout CalReminder = view.FindViewById<LinearLayout>(Resource.Id.calendar_reminder_layout);
            LinearLayout LiveStatus = view.FindViewById<LinearLayout>(Resource.Id.livestatus);

            // Copies each looked-up view into the holder so binding does not repeat FindViewById;
            // a view not copied here is null when OnBindViewHolder reads it.
            MyView vh = new MyView(view);
            vh.Title = Title;
            vh.TrainName = TrainName;
            vh.From = From;
            vh.To = To;
            vh.FromCode = FromCode;
            vh.ToCode = ToCode;
            vh.SrcDate = SrcDate;
            vh.SrcPlat = SrcPlat;
            vh.DesPlat = DesPlat;
            vh.DesDate = DesDate;
            vh.Fare = Fare;
            vh.Dist = Dist;
            vh.Cls = Cls;
            vh.Pantry = Pantry;
            vh.Chart = Chart;
            vh.Coach = Coach;
            vh.Detail = Detail;
            vh.Rec = Rec;
            vh.Img = Img;
            vh.PreviousContainer = PreviousContainer;
            vh.PreviousUpcomingText = PreviousUpcomingText;
            vh.DeletePrevious = DeletePrevious;
            vh.Layout = Layout;
            vh.Childview = Childview;
            vh.ImgOpneClos = ImgOpneClos;
            vh.SharePNR = SharePNR;
            vh.ExpandCollapseContainer = ExpandCollapseContainer;
            vh.AlarmLayout = AlarmLayout;
            vh.GetRoute = GetRoute;
            vh.SourcePltNo = SourcePltNo;
            vh.DestPltNo = DestPltNo;
            vh.CoachLoactor = CoachLoactor;
            vh.CheckRefund = checkRefund;
            vh.CalReminder = CalReminder;
            vh.LiveStatus = LiveStatus;

           // Toggles both detail sections together. The card counts as expanded only when neither
           // section is Gone, so if either one is hidden the tap shows both. Any state set here is
           // replaced on the next bind, which resets it from CollapsbaleItemPostion.
           view.FindViewById<LinearLayout>(Resource.Id.expandCollapseLayout).Click += (s, args) =>
            {
                if (Layout.Visibility != ViewStates.Gone && Childview.Visibility != ViewStates.Gone)
                {
                    Layout.Visibility = ViewStates.Gone;
                    Childview.Visibility = ViewStates.Gone;
                    ImgOpneClos.SetImageResource(Resource.Drawable.chevron_right_alt);
                }
                else
                {
                    Layout.Visibility = ViewStates.Visible;
                    Childview.Visibility = ViewStates.Visible;
                    ImgOpneClos.SetImageResource(Resource.Drawable.chevron_down_alt);
                }
            };

            // The refund link and the clipboard area both open the cancellation-rules page; the
            // tapped view is passed so it can be disabled while the rules are fetched.
            checkRefund.Click += (s, args) => {

                OpenRefundRules(checkRefund);
            };

            // Passes the PNR as currently shown in the card title, plus the refresh button itself,
            // to the owner.
            view.FindViewById<Button>(Resource.Id.btnRefresh).Click += (s, args) => {
                this.iOnClickListener.OnRefreshButtonClicked(view.FindViewById<TextView>(Resource.Id.pnr_name).Text, view.FindViewById<Button>(Resource.Id.btnRefresh));
           };

            view.FindViewById<LinearLayout>(Resource.Id.tap_clipboard).Click += (s, args) => {
                OpenRefundRules(view.FindViewById<LinearLayout>(Resource.Id.tap_clipboard));
            };

            // Handle click to delete history
            view.FindViewById<LinearLayout>(Resource.Id.second_trip_parent).Click += (s, args) =>
            {
                // The dialog is not cancelable, so only OK or No closes it.
                Android.App.AlertDialog alert = new Android.App.AlertDialog.Builder(MainActivity.Current).Create();
                alert.SetTitle(MainActivity.Current.GetString(Resource.String.remove_trip));
                alert.SetMessage(MainActivity.Current.GetString(Resource.String.remove_trip_detail));
                alert.SetIcon(Resource.Drawable.icon);

                // On OK, the PNR is read from the card title at that moment and the matching items
                // are collected before the server call. The list is rebuilt only if the call
                // returns something other than an empty string or "Error"; on either of those the
                // spinner is hidden and the list stays as it is.
                alert.SetButton(MainActivity.Current.GetString(Resource.String.ok), async (c, ev) =>
                {
                    MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBarPnrFetch).Visibility = ViewStates.Visible;
                    string PnrNumber = view.FindViewById<TextView>(Resource.Id.pnr_name).Text;
                    // Collected before the await so the set of items to remove is fixed before the
                    // server call runs.
                    List<RestPnrFetch> removedlist = Mitems.Where(x => x.Data.Pnr == PnrNumber).ToList();
                    // Runs on a worker thread; because processCall resumes on the captured
                    // context, the view updates after this await happen on the UI thread.
                    string result = await processCall(15, PnrNumber);

                    if (result.Equals("") || result.Equals("Error") || removedlist == null || Mitems == null)
                    {
                        MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBarPnrFetch).Visibility = ViewStates.Gone;
                        return;
                    }

                    // The items left after removing the collected ones are split again into
                    // upcoming and previous, and then Update refills the shared list, redraws the
                    // cards and hides the spinner.
                    Update(RefilterPNRHistory(Mitems.Except(removedlist).ToList()));
                    // Notifies the owner only after the shared list has already been refilled.
                    iOnClickListener.OnPreUpComingDelete();
                });

                alert.SetButton2(MainActivity.Current.GetString(Resource.String.no), (c, ev) =>
                {
                });
                alert.SetCancelable(false);
                alert.Show();
            };
            return vh;
        }

        /// <summary>
        /// Opens the cancellation-rules page. If app properties already hold refundRuleDataPath,
        /// that path opens at once with no network call. Otherwise it fetches the rules list, asks
        /// the server for the page, stores the returned URL under refundRuleDataPath so later taps
        /// take the fast path, and opens the first rule's File_Url. Being async void, callers
        /// cannot await it, so every failure is handled inside.
        /// </summary>
        private async void OpenRefundRules(View view)
        {
            if (RailApp.Helpers.Application.Current.Properties.ContainsKey("refundRuleDataPath"))
            {
                HTML_RequestData Mobj = new HTML_RequestData();
                Mobj.URL = RailApp.Helpers.Application.Current.Properties["refundRuleDataPath"].ToString();
                Mobj.Title = MainActivity.Current.GetString(Resource.String.cancellation_rules);
                Mobj.isSELROVEX = true;
                MainActivity.bringFragment(MainActivity.Current, HtmlFragment.newInstance(null, Mobj), true, null);
                return;
            }

            // The tapped view is disabled so repeated taps cannot start parallel fetches. The view
            // is enabled again and the spinner hidden when the try block ends or fails.
            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBarPnrFetch).Visibility = ViewStates.Visible;
            view.Enabled = false;

            string result = null;
            string data = null;
            try
            {
                result = await processCall(170, "");//Get Refund Rule
                // "Error" and the empty string mark a failed call; any other text is parsed as
                // JSON.
                if (result != "Error" && result != "")
                {
                    SettingsRootObject mObj = JsonConvert.DeserializeObject<SettingsRootObject>(result);
                    // Any Message other than exactly Success is shown as a toast, and no page
                    // opens.
                    if (mObj.Message.Equals("Success"))
                    {
                        List<RefundRulesData> refundData = mObj.Data.RefundRulesData;
                        // Only the first rules entry is used; an empty list throws here and the
                        // exception is caught below.
                        string referalUrl = refundData[0].File_Url;
                        HTML_RequestData request = new HTML_RequestData() { URL = referalUrl, Title = MainActivity.Current.GetString(Resource.String.cancellation_rules), Subject = "page", Status = true };
                        data = await processCall(96, JsonConvert.SerializeObject(request));   // Send a Request to Server to Fetch Html Page Url-To reduce Server Load.
                        if (data != "Error" && data != "")
                        {
                            HTML_RequestData mData = JsonConvert.DeserializeObject<HTML_RequestData>(data);
                            // A reply without a URL carries its reason in Message, which is shown
                            // as a toast instead.
                            if (mData.URL != null)
                            {
                                HTML_RequestData Mobj = mData;
                                if (Mobj != null)
                                {
                                    // Stores the returned URL so the next call opens the page
                                    // directly. SavePropertiesAsync is not awaited, so saving
                                    // finishes in the background while the page opens.
                                    if (RailApp.Helpers.Application.Current.Properties.ContainsKey("refundRuleDataPath"))
                                        RailApp.Helpers.Application.Current.Properties["refundRuleDataPath"] = Mobj.URL;
                                    else
                                        RailApp.Helpers.Application.Current.Properties.TryAdd("refundRuleDataPath", Mobj.URL);

                                    RailApp.Helpers.Application.Current.SavePropertiesAsync();
                                }

                                // The page opened now is File_Url from the first reply, while the
                                // stored path is the URL from the second reply, so this tap and
                                // later fast-path taps can open different addresses.
                                HTML_RequestData Mobj1 = new HTML_RequestData();
                                Mobj1.URL = refundData[0].File_Url;
                                Mobj1.Title = MainActivity.Current.GetString(Resource.String.cancellation_rules);
                                Mobj1.isSELROVEX = true;
                                MainActivity.bringFragment(MainActivity.Current, HtmlFragment.newInstance(null, Mobj1), true, null);
                            }
                            else
                            {
                                NativeHelper.ShowToast(mData.Message);
                            }
                        }
                    }
                    else
                    {
                        NativeHelper.ShowToast(mObj.Message);
                    }
                }
                view.Enabled = true;
                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBarPnrFetch).Visibility = ViewStates.Gone;
            }
            catch (Exception ex)
            {
                NativeHelper.LogException("PNR Recycler OpenRefund-->" + result + "-->" + data, ex);
                view.Enabled = true;
                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBarPnrFetch).Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Runs Process.Data for the given integer mode on the thread pool and resumes on the
        /// caller's context, so UI code after the await runs on the UI thread. The mode is passed
        /// through unchanged; data is the payload, which can be a PNR, JSON text or an empty
        /// string.
        /// </summary>
        async Task<string> processCall(int mode, string data)
        {
            return await Task.Run(() => RailApp.Helpers.Process.Data(mode, data)).ConfigureAwait(true);
        }
        async Task<string> LiveStatusCall(string trainNum)
        {
            return await Task.Run(() => LiveStatusHTTPCall.LiveStatusAsync(trainNum, DateTime.Today.ToString("dd-MM-yyyy"), "")).ConfigureAwait(true);
        }

        /// <summary>
        /// Fills a card from Mitems[position]. Each text field is written only when the item has a
        /// value for it. Any exception while binding is logged together with the item's JSON, and
        /// the card is left partly filled instead of the exception reaching the RecyclerView.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {

                MyView vh = holder as MyView;

                // Expansion is reset on every bind from the fixed constructor value. For example,
                // if 2 was passed in, card 2 always binds expanded and every other card binds
                // collapsed, whatever the user tapped earlier.
                if (position == CollapsbaleItemPostion)
                {
                    vh.Layout.Visibility = ViewStates.Visible;
                    vh.Childview.Visibility = ViewStates.Visible;
                    vh.ImgOpneClos.SetImageResource(Resource.Drawable.chevron_down_alt);
                }
                else
                {
                    vh.Layout.Visibility = ViewStates.Gone;
                    vh.Childview.Visibility = ViewStates.Gone;
                    vh.ImgOpneClos.SetImageResource(Resource.Drawable.chevron_right_alt);
                }

                if (!string.IsNullOrEmpty(Mitems[position].Data.Pnr))
                {
                    vh.Title.Text = Mitems[position].Data.Pnr;
                }
                else vh.Title.Text = "";

                if (!string.IsNullOrEmpty(Mitems[position].Data.Number))
                {
                    // Shown as the train number and name separated by a space.
                    vh.TrainName.Text = Mitems[position].Data.Number + " " + Mitems[position].Data.TrainName;
                }
                else vh.TrainName.Text = "";

                if (!string.IsNullOrEmpty(Mitems[position].Data.BoardingName))
                {
                    vh.From.Text = Mitems[position].Data.BoardingName;
                }
                else vh.From.Text = "";

                if (!string.IsNullOrEmpty(Mitems[position].Data.DestinationName))
                {
                    vh.To.Text = Mitems[position].Data.DestinationName;
                }
                else vh.To.Text = "";

                if (!string.IsNullOrEmpty(Mitems[position].Data.FromStation))
                {
                    // Station codes are shown in brackets next to the station names.
                    vh.FromCode.Text = "(" + Mitems[position].Data.FromStation + ")";
                }
                else vh.FromCode.Text = "";

                if (!string.IsNullOrEmpty(Mitems[position].Data.ToStation))
                {
                    vh.ToCode.Text = "(" + Mitems[position].Data.ToStation + ")";
                }
                else vh.ToCode.Text = "";

                if (!string.IsNullOrEmpty(Mitems[position].Data.BoardingDate))
                {
                    // BoardingDate comes in two shapes. Text containing a dash is parsed as
                    // dd-MM-yyyy and reformatted as dd MMM yyyy, with the month name taken from
                    // the current culture. Any other text is shown as it is, with its commas
                    // removed. BoardingTime is appended after a space in both cases.
                    if (Mitems[position].Data.BoardingDate.Contains("-"))
                        vh.SrcDate.Text = DateTime.ParseExact(Mitems[position].Data.BoardingDate, "dd-MM-yyyy", null).ToString("dd MMM yyyy") + " " + Mitems[position].Data.BoardingTime;
                    else
                        vh.SrcDate.Text = Mitems[position].Data.BoardingDate.Replace(",", "") + " " + Mitems[position].Data.BoardingTime;
                }
                else vh.SrcDate.Text = "";

                if (!string.IsNullOrEmpty(Mitems[position].Data.ArrivalDate))
                {
                    // The same two date shapes are handled for arrival, with ArrivalTime appended
                    // after a space.
                    if (Mitems[position].Data.ArrivalDate.Contains("-"))
                        vh.DesDate.Text = DateTime.ParseExact(Mitems[position].Data.ArrivalDate, "dd-MM-yyyy", null).ToString("dd MMM yyyy") + " " + Mitems[position].Data.ArrivalTime;
                    else
                        vh.DesDate.Text = Mitems[position].Data.ArrivalDate.Replace(",", "") + " " + Mitems[position].Data.ArrivalTime;
                }
                else vh.DesDate.Text = "";


                // Platform and halt views are hidden when their value is empty. The platform label
                // is the localized platform string followed by the number, and the halt time is
                // shown in brackets.
                if (String.IsNullOrEmpty(Mitems[position].Data.DeparturePlatform))
                {
                    vh.SourcePltNo.Visibility = ViewStates.Gone;
                }
                else
                {
                    vh.SourcePltNo.Visibility = ViewStates.Visible;
                    vh.SourcePltNo.Text = MainActivity.Current.Resources.GetString(Resource.String.platform) + " " + Mitems[position].Data.DeparturePlatform;
                }

                if (String.IsNullOrEmpty(Mitems[position].Data.DepartureHaltTime))
                {
                    vh.SrcPlat.Visibility = ViewStates.Gone;
                }
                else
                {
                    vh.SrcPlat.Visibility = ViewStates.Visible;
                    vh.SrcPlat.Text = " (" + Mitems[position].Data.DepartureHaltTime + ")";
                }

                if (String.IsNullOrEmpty(Mitems[position].Data.ArrivalPlatform))
                {
                    vh.DestPltNo.Visibility = ViewStates.Gone;
                }
                else
                {
                    vh.DestPltNo.Visibility = ViewStates.Visible;
                    vh.DestPltNo.Text = MainActivity.Current.Resources.GetString(Resource.String.platform) + " " + Mitems[position].Data.ArrivalPlatform;
                }

                if (String.IsNullOrEmpty(Mitems[position].Data.ArrivalHaltTime))
                {
                    vh.DesPlat.Visibility = ViewStates.Gone;
                }
                else
                {
                    vh.DesPlat.Visibility = ViewStates.Visible;
                    vh.DesPlat.Text = " (" + Mitems[position].Data.ArrivalHaltTime + ")";
                }

                if (!string.IsNullOrEmpty(Mitems[position].Data.TotalFare))
                {
                    vh.Fare.Text = Mitems[position].Data.TotalFare;
                }
                else vh.Fare.Text = "";

                if (!string.IsNullOrEmpty(Mitems[position].Data.TravelDistance))
                {
                    vh.Dist.Text = Mitems[position].Data.TravelDistance;
                }
                else vh.Dist.Text = "";

                // ClassName is preferred; the short Classs code is shown only when the name is
                // missing.
                if (string.IsNullOrEmpty(Mitems[position].Data.ClassName))
                {
                    vh.Cls.Text = Mitems[position].Data.Classs;
                }
                else
                {
                    vh.Cls.Text = Mitems[position].Data.ClassName;

                }

                // Pantry is a flag string: "1" shows Yes, any other value shows No, and null shows
                // N/A.
                if (Mitems[position].Data.Pantry == null)
                {
                    vh.Pantry.Text = "N/A";
                }
                else vh.Pantry.Text = Mitems[position].Data.Pantry.Equals("1") ? "Yes" : "No";

                if (!string.IsNullOrEmpty(Mitems[position].Data.ChartPrepair))
                {
                    vh.Chart.Text = Mitems[position].Data.ChartPrepair;
                }
                else vh.Chart.Text = "";

                if (!string.IsNullOrEmpty(Mitems[position].Data.CoachPosition))
                {
                    vh.Coach.Text = Mitems[position].Data.CoachPosition;
                }
                else vh.Coach.Text = "";

                // The section header is hidden first and then shown only on the items
                // RefilterPNRHistory flagged as first of their group. If an item carried both
                // flags, the previous-trips text is shown.
                vh.PreviousContainer.Visibility = ViewStates.Gone;

                if (Mitems[position].firstPreviousTrip || Mitems[position].firstUpcomingTrip)
                {
                    vh.PreviousUpcomingText.Text = Mitems[position].firstPreviousTrip ? MainActivity.Current.GetString(Resource.String.prevoius_trips_text) : MainActivity.Current.GetString(Resource.String.upcoming_trips);
                    vh.PreviousContainer.Visibility = ViewStates.Visible;
                }

                // IsAuto equal to 1 adds an asterisk to the time. With no stored refresh time, the
                // current time is shown instead, computed as UTC plus 330 minutes (5 hours 30
                // minutes) and formatted as day name, day, month name, year and 24-hour time.
                if (!String.IsNullOrEmpty(Mitems[position].Data.LastRefreshed))
                {
                    if (Mitems[position].Data.IsAuto == 1)
                    {
                        vh.Detail.Text = Mitems[position].Data.LastRefreshed.Replace(",", "") + "*";
                    }
                    else
                        vh.Detail.Text = Mitems[position].Data.LastRefreshed.Replace(",", "");
                }
                else
                {
                    if (Mitems[position].Data.IsAuto == 1)
                    {
                        vh.Detail.Text = DateTime.UtcNow.AddMinutes(330.0).ToString("ddd dd MMM yyyy HH:mm") + "*";
                    }
                    else
                        vh.Detail.Text = DateTime.UtcNow.AddMinutes(330.0).ToString("ddd dd MMM yyyy HH:mm");
                }

                // Picks the train icon by an exact, case-sensitive TrainType match: SUPERFAST and
                // EXPRESS have their own images, and null or any other value gets the general one.
                if (Mitems[position].Data.TrainType == null)
                {
                    vh.Img.SetImageResource(Resource.Drawable.genaral);
                }
                else if (Mitems[position].Data.TrainType.Equals("SUPERFAST"))
                {
                    vh.Img.SetImageResource(Resource.Drawable.supperfastcoach);
                }
                else if (Mitems[position].Data.TrainType.Equals("EXPRESS"))
                {
                    vh.Img.SetImageResource(Resource.Drawable.express);
                }
                else
                {
                    vh.Img.SetImageResource(Resource.Drawable.genaral);
                }

                // A new BookingAdapter and a vertical layout manager are created for the
                // passenger-status list on every bind; when StatusList is null the nested list is
                // not touched.
                if (Mitems[position].Data.StatusList != null)
                {
                    BookingAdapter adapter = new BookingAdapter(Mitems[position].Data.StatusList);
                    vh.Rec.SetAdapter(adapter);
                    var layoutManager = new LinearLayoutManager(cntx, LinearLayoutManager.Vertical, false);
                    vh.Rec.SetLayoutManager(layoutManager);
                }

                // Each action view stores its position in Tag and uses this adapter as its
                // listener, so OnClick and the handlers it calls read the position back with
                // Convert.ToInt32. Update calls NotifyDataSetChanged, which rebinds the cards and
                // rewrites these tags after the list changes.
                vh.LiveStatus.Tag = position;
                vh.LiveStatus.SetOnClickListener(this);
                vh.CoachLoactor.Tag = position;
                vh.CoachLoactor.SetOnClickListener(this);
                vh.AlarmLayout.Tag = position;
                vh.AlarmLayout.SetOnClickListener(this);
                vh.GetRoute.Tag = position;
                vh.GetRoute.SetOnClickListener(this);
                vh.CalReminder.Tag = position;
                vh.CalReminder.SetOnClickListener(this);
                vh.DeletePrevious.Tag = position;
                vh.DeletePrevious.SetOnClickListener(this);
                vh.SharePNR.Tag = position;
                vh.SharePNR.SetOnClickListener(this);

            }
            catch (Exception e)
            {
                // Logs the item's JSON alongside the exception so the record that failed to bind
                // can be identified.
                string dataS = JsonConvert.SerializeObject(Mitems[position].Data);
                NativeHelper.LogException("PNR History Recycler OnBindViewHolder:-->" + dataS, e);
                Console.WriteLine(e);

            }
        }

        /// <summary>
        /// Counts the shared static list.
        /// </summary>
        public override int ItemCount
        {
            get { return Mitems.Count; }
        }
        /// <summary>
        /// Refills the shared list in place and redraws all cards. A null argument, such as the
        /// null RefilterPNRHistory returns when a date fails to parse, leaves the list untouched.
        /// An empty new list also switches the history screen to its empty state. The spinner is
        /// hidden in every case.
        /// </summary>
        public void Update(List<RestPnrFetch> mLists)
        {
            if (Mitems != null && mLists != null)
            {
                Mitems.Clear();
                Mitems.AddRange(mLists);
                NotifyDataSetChanged();

                if (mLists.Count < 1)
                    PNRHistory.SetEmptyHistory();
            }

            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBarPnrFetch).Visibility = ViewStates.Gone;
        }
        /// <summary>
        /// Splits trips into upcoming (boarding today or later) and previous (no date, or an
        /// earlier date), sorts each group by date ascending, and returns the upcoming group
        /// followed by the previous one. Dates containing a comma are parsed as dd MMM, yyyy in the
        /// invariant culture; all others as dd-MM-yyyy. Example: trips boarding today, yesterday
        /// and next week come out as today (firstUpcomingTrip), next week, then yesterday
        /// (isPrevious and firstPreviousTrip). Null or empty input gives an empty list; a parse
        /// failure is logged and returns null.
        /// </summary>
        private List<RestPnrFetch> RefilterPNRHistory(List<RestPnrFetch> unfilterdItem)
        {
            List<RestPnrFetch> upcomingList = new List<RestPnrFetch>();
            List<RestPnrFetch> previousList = new List<RestPnrFetch>();
            try
            {
                if (unfilterdItem != null && unfilterdItem.Count > 0)
                {
                    //Filter Upcoming Trip and add its indicator
                    upcomingList = unfilterdItem.Where(x => !String.IsNullOrEmpty(x.Data.BoardingDate) && (x.Data.BoardingDate.Contains(",") ? DateTime.ParseExact(x.Data.BoardingDate, "dd MMM, yyyy", CultureInfo.InvariantCulture) >= DateTime.Today : DateTime.ParseExact(x.Data.BoardingDate, "dd-MM-yyyy", null) >= DateTime.Today)).ToList().OrderBy(x => x.Data.BoardingDate.Contains(",") ? DateTime.ParseExact(x.Data.BoardingDate, "dd MMM, yyyy", CultureInfo.InvariantCulture) : DateTime.ParseExact(x.Data.BoardingDate, "dd-MM-yyyy", null)).ToList();
                    //Filter Previous Trip and add its indicator
                    previousList = unfilterdItem.Where(x => String.IsNullOrEmpty(x.Data.BoardingDate) || (x.Data.BoardingDate.Contains(",") ? DateTime.ParseExact(x.Data.BoardingDate, "dd MMM, yyyy", CultureInfo.InvariantCulture) < DateTime.Today : DateTime.ParseExact(x.Data.BoardingDate, "dd-MM-yyyy", null) < DateTime.Today)).ToList().OrderBy(x => String.IsNullOrEmpty(x.Data.BoardingDate) ? DateTime.MaxValue : (x.Data.BoardingDate.Contains(",") ? DateTime.ParseExact(x.Data.BoardingDate, "dd MMM, yyyy", CultureInfo.InvariantCulture) : DateTime.ParseExact(x.Data.BoardingDate, "dd-MM-yyyy", null))).ToList();
                    // The flags are set on the same objects that stay in the shared list;
                    // showDeletDialog later reads isPrevious to select a whole group.
                    for (int i = 0; i < previousList.Count; i++)
                    {
                        previousList[i].isPrevious = true;
                    }
                    // Only the first item of each group gets a header flag. OnBindViewHolder shows
                    // the section header on that item alone, and showDeletDialog reads
                    // firstPreviousTrip to tell which group a tapped header belongs to.
                    if (previousList.Count > 0)
                        previousList[0].firstPreviousTrip = true;
                    if (upcomingList.Count > 0)
                        upcomingList[0].firstUpcomingTrip = true;
                    // Upcoming trips come first and the previous section follows them.
                    upcomingList.AddRange(previousList);
                }
                return upcomingList;
            }
            catch (Exception e)
            {
                string dataS = JsonConvert.SerializeObject(unfilterdItem);
                NativeHelper.LogException("PNR Recycler RefilterPNRHistory-->" + dataS, e);
                return null;
            }
        }
        /// <summary>
        /// Returns the shared list itself, not a copy, and returns null rather than an empty list
        /// when there are no trips.
        /// </summary>
        public List<RestPnrFetch> ListToDelete()
        {
            if (Mitems.Count > 0)
                return Mitems;
            else
                return null;
        }
        /// <summary>
        /// Deletes a whole section after confirmation. It is reached from a section header's delete
        /// icon. The tapped item's firstPreviousTrip flag decides whether every isPrevious item is
        /// removed or every other item, and the dialog message names which of the two will go.
        /// </summary>
        public void showDeletDialog(View v)
        {
            // Expects the position Tag that OnBindViewHolder sets on the delete icon.
            int postion = Convert.ToInt32(v.Tag?.ToString() ?? "");
            Android.App.AlertDialog alert = new Android.App.AlertDialog.Builder(MainActivity.Current).Create();
            alert.SetTitle(MainActivity.Current.GetString(Resource.String.remove_trip));
            alert.SetMessage(Mitems[postion].firstPreviousTrip ? MainActivity.Current.GetString(Resource.String.remove_trip_all_previous) : MainActivity.Current.GetString(Resource.String.remove_trip_all_upcoming));
            alert.SetIcon(Resource.Drawable.icon);

            alert.SetButton(MainActivity.Current.GetString(Resource.String.ok), async (c, ev) =>
            {
                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBarPnrFetch).Visibility = ViewStates.Visible;
                List<RestPnrFetch> historyToDelete = new List<RestPnrFetch>();
                string result = "";
                try
                {
                    // The group is chosen from the shared list as it stands when OK is pressed.
                    if (Mitems[postion].firstPreviousTrip)
                    {
                        foreach (RestPnrFetch item in Mitems)
                        {
                            if (item.isPrevious)
                                historyToDelete.Add(item);
                        }
                    }
                    else
                    {
                        foreach (RestPnrFetch item in Mitems)
                        {
                            if (!item.isPrevious)
                                historyToDelete.Add(item);
                        }
                    }
                    // Deletes one PNR per call, in list order, and stops at the first empty or
                    // "Error" reply; when that happens, the check below leaves the local list
                    // unchanged.
                    for (int i = 0; i < historyToDelete.Count; i++)
                    {
                        result = await processCall(15, historyToDelete[i].Data.Pnr);
                        if (result.Equals("") || result.Equals("Error"))
                            break;
                    }

                    // result holds the last call's reply. An empty group leaves it as the initial
                    // empty string, so the method returns here with nothing removed.
                    if (result.Equals("") || result.Equals("Error") || historyToDelete == null || Mitems == null)
                    {
                        MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBarPnrFetch).Visibility = ViewStates.Gone;
                        return;
                    }
                    // As in the single-trip delete, the rest of the list is re-split, refilled
                    // into the shared list and the owner is notified.
                    Update(RefilterPNRHistory(Mitems.Except(historyToDelete).ToList()));
                    iOnClickListener.OnPreUpComingDelete();
                }
                catch (Exception e)
                {
                    NativeHelper.LogException("PNR Recycler DeletePNR", e);
                }
            });

            alert.SetButton2(MainActivity.Current.GetString(Resource.String.no), (c, ev) =>
            {
            });
            alert.SetCancelable(false);
            alert.Show();
        }

        /// <summary>
        /// Routes the position-tagged action views by their layout id; a view with any other id
        /// does nothing.
        /// </summary>
        public void OnClick(View view)
        {
            if (view.Id == Resource.Id.image_cancel_refresh)
            {
                showDeletDialog(view);
            }
            else if (view.Id == Resource.Id.calendar_reminder_layout)
            {
                GoToCalendar(view);
            }
            else if (view.Id == Resource.Id.image_coach_locator)
            {
                GoTOCoachLocator(view);
            }
            else if (view.Id == Resource.Id.alarmLayout)
            {
                GoTOAlarmForPNR(view);
            }
            else if (view.Id == Resource.Id.routeLayout)
            {
                GoTORouteAsync(view);
            }
            else if (view.Id == Resource.Id.shareLayout)
            {
                SharePNRDetails(view);
            }
            else if (view.Id == Resource.Id.livestatus)
            {

                GoToLiveStatus(view);
            }
        }

        /// <summary>
        /// Opens live running status for the card's train. It fetches the train's route data by
        /// train number, copies the card's names and station codes into a PopularTrains record, and
        /// passes that record as JSON under train_info. The route's RunsOn goes into both the
        /// record and runs_on, or an empty string when the route reply has no Data.
        /// </summary>
        private async void GoToLiveStatus(View view)
        {
            // Position comes from the Tag set in OnBindViewHolder.
            int position = Convert.ToInt32(view.Tag.ToString());
            try
            {
                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBarPnrFetch).Visibility = ViewStates.Visible;
                view.Enabled = false;
                // Uses the same NativeHelper.processCall mode and argument as GoTORouteAsync; the
                // reply is parsed as RouteObjects.
                var liveTrainNumResult = await NativeHelper.processCall(156, Mitems[position].Data.Number);
                RouteObjects liveTrainNumResultJson = JsonConvert.DeserializeObject<RouteObjects>(liveTrainNumResult);
                PopularTrains liveStatsData = new PopularTrains();
                liveStatsData.TrainNo = Mitems[position].Data.Number;
                if (!string.IsNullOrEmpty(Mitems[position].Data.TrainName))
                {
                    // Hash characters are stripped from the train name before it is passed on.
                    liveStatsData.TrainName = Mitems[position].Data.TrainName.Replace("#", "");
                }
                if (!string.IsNullOrEmpty(Mitems[position].Data.BoardingName))
                {
                    liveStatsData.Starts = Mitems[position].Data.BoardingName;
                }
                if (!string.IsNullOrEmpty(Mitems[position].Data.DestinationName))
                {
                    liveStatsData.Ends = Mitems[position].Data.DestinationName;
                }
                if (!string.IsNullOrEmpty(Mitems[position].Data.BoardingCode))
                {
                    liveStatsData.SourceStationCode = Mitems[position].Data.BoardingCode;
                }
                if (!string.IsNullOrEmpty(Mitems[position].Data.DestinationCode))
                {
                    liveStatsData.DestinationStationCode = Mitems[position].Data.DestinationCode;
                }
                // A route reply without Data still opens the screen, just with an empty RunsOn.
                if (liveTrainNumResultJson.Data != null)
                {
                    liveStatsData.RunsOn = liveTrainNumResultJson.Data.RunsOn;
                }
                else
                {
                    liveStatsData.RunsOn = "";
                }

                Bundle bndl = new Bundle();
                bndl.PutString("train_info", JsonConvert.SerializeObject(liveStatsData));
                if (liveTrainNumResultJson.Data != null)
                {
                    bndl.PutString("runs_on", liveTrainNumResultJson.Data.RunsOn);
                }
                else
                {
                    bndl.PutString("runs_on", "");
                }
                // The fragment switch is posted to the UI thread; the view is enabled and the
                // spinner hidden right after posting, not after the switch completes.
                MainActivity.Current.RunOnUiThread(() => { MainActivity.bringFragment(MainActivity.Current, Fragments.LiveStatus.LiveStatusFragment.newInstance(bndl), true, null); });
                view.Enabled = true;
                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBarPnrFetch).Visibility = ViewStates.Gone;
            }
            catch (Exception ee)
            {
                view.Enabled = true;
                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBarPnrFetch).Visibility = ViewStates.Gone;
                NativeHelper.LogException("PNR History Recycler LiveStatus BTN-->" + Mitems[position].Data?.ToString(), ee);
            }
        }

        private void CollapseView(View view)
        {
            LinearLayout Layout = view.FindViewById<LinearLayout>(Resource.Id.linearpnrHistorydetails);
            ImageView img = view.FindViewById<ImageView>(Resource.Id.ivUporDownIcon);
            LinearLayout Childview = view.FindViewById<LinearLayout>(Resource.Id.linearpnrcoachdetails);
            if (Layout.Visibility != ViewStates.Gone)
            {
                Layout.Visibility = ViewStates.Gone;
                Childview.Visibility = ViewStates.Gone;
                img.SetImageResource(Resource.Drawable.chevron_right_alt);
            }
            else
            {
                Layout.Visibility = ViewStates.Visible;
                Childview.Visibility = ViewStates.Visible;
                img.SetImageResource(Resource.Drawable.chevron_down_alt);
            }
        }

        /// <summary>
        /// Hands the whole booking record, serialized as JSON, to a ShareFragment dialog under
        /// share_msg; nothing happens when Data is null.
        /// </summary>
        private void SharePNRDetails(View view)
        {
            int position = Convert.ToInt32(view.Tag.ToString());
            try
            {
                if (Mitems[position].Data != null)
                {
                    Bundle bndl = new Bundle();
                    string dataS = JsonConvert.SerializeObject(Mitems[position].Data);
                    bndl.PutString("share_msg", dataS);
                    ShareFragment frag = ShareFragment.NewInstance(bndl);
                    frag.Show(MainActivity.Current.FragmentManager, "Share");
                }
            }
            catch (Exception e)
            {
                string dataS = JsonConvert.SerializeObject(Mitems[position].Data);
                NativeHelper.LogException("PNR History Recycler SharePNR BTN:-->" + dataS, e);
            }
        }

        /// <summary>
        /// Fetches route data for the card's train number. When the reply has Data, the raw reply
        /// text is passed unchanged under route_data to the route screen; otherwise the reply's
        /// Message is shown as a toast.
        /// </summary>
        private async void GoTORouteAsync(View view)
        {
            int position = Convert.ToInt32(view.Tag.ToString());
            try
            {
                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBarPnrFetch).Visibility = ViewStates.Visible;
                view.Enabled = false;
                var result = await NativeHelper.processCall(156, Mitems[position].Data.Number);
                RouteObjects route1 = JsonConvert.DeserializeObject<RouteObjects>(result);
                if (route1.Data != null)
                {
                    Bundle bndl = new Bundle();
                    bndl.PutString("route_data", result);
                    MainActivity.bringFragment(MainActivity.Current, Fragments.Route.RouteResultList.newInstance(bndl), true, null);
                }
                else
                {
                    NativeHelper.ShowToast(route1.Message);
                }
                view.Enabled = true;
                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBarPnrFetch).Visibility = ViewStates.Gone;
            }
            catch (Exception e)
            {
                view.Enabled = true;
                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBarPnrFetch).Visibility = ViewStates.Gone;
                string dataS = JsonConvert.SerializeObject(Mitems[position].Data);
                NativeHelper.LogException("PNR History Recycler GetRoute BTN:-->" + dataS, e);
            }
        }

        /// <summary>
        /// Opens the arrival-alarm screen only for trips boarding today or later; otherwise it
        /// shows the alarm-expired dialog. The date format is chosen as in RefilterPNRHistory: a
        /// comma means dd MMM, yyyy in the invariant culture, otherwise dd-MM-yyyy. A null
        /// BoardingDate throws, and the exception is logged.
        /// </summary>
        private void GoTOAlarmForPNR(View view)
        {
            int position = Convert.ToInt32(view.Tag.ToString());
            try
            {
                if (Mitems[position].Data.BoardingDate.Contains(","))
                {
                    if (DateTime.ParseExact(Mitems[position].Data.BoardingDate, "dd MMM, yyyy", CultureInfo.InvariantCulture) >= DateTime.Today)
                    {
                        // The alarm screen receives the full record as JSON, plus the PNR, the raw
                        // boarding date string and both station names as separate keys.
                        Bundle bndl = new Bundle();
                        string dataS = JsonConvert.SerializeObject(Mitems[position].Data);
                        bndl.PutString("object", dataS);
                        bndl.PutString("pnr", Mitems[position].Data.Pnr);
                        bndl.PutString("date", Mitems[position].Data.BoardingDate);
                        bndl.PutString("fromStation", Mitems[position].Data.BoardingName);
                        bndl.PutString("toStation", Mitems[position].Data.DestinationName);
                        MainActivity.bringFragment(MainActivity.Current, Fragments.Alarm.PNRAlarmFragment.newInstance(bndl), true, null);
                    }
                    else
                    {
                        // Built on cntx rather than MainActivity.Current, so this dialog relies on
                        // the constructor that sets the context.
                        Android.App.AlertDialog expiredDialog = new Android.App.AlertDialog.Builder(cntx).Create();
                        expiredDialog.SetMessage(MainActivity.Current.Resources.GetString(Resource.String.alarm_expired));
                        expiredDialog.SetButton(MainActivity.Current.GetString(Resource.String.ok), (c, ev) =>
                        {
                        });
                        expiredDialog.SetCancelable(false);
                        expiredDialog.Show();
                    }
                }
                else if (DateTime.ParseExact(Mitems[position].Data.BoardingDate, "dd-MM-yyyy", null) >= DateTime.Today)
                {
                    Bundle bndl = new Bundle();
                    string dataS = JsonConvert.SerializeObject(Mitems[position].Data);
                    bndl.PutString("object", dataS);
                    bndl.PutString("pnr", Mitems[position].Data.Pnr);
                    bndl.PutString("date", Mitems[position].Data.BoardingDate);
                    bndl.PutString("fromStation", Mitems[position].Data.BoardingName);
                    bndl.PutString("toStation", Mitems[position].Data.DestinationName);
                    MainActivity.bringFragment(MainActivity.Current, Fragments.Alarm.PNRAlarmFragment.newInstance(bndl), true, null);
                }
                else
                {
                    Android.App.AlertDialog expiredDialog = new Android.App.AlertDialog.Builder(cntx).Create();
                    expiredDialog.SetMessage(MainActivity.Current.Resources.GetString(Resource.String.alarm_expired));
                    expiredDialog.SetButton(MainActivity.Current.GetString(Resource.String.ok), (c, ev) =>
                    {
                    });
                    expiredDialog.SetCancelable(false);
                    expiredDialog.Show();
                }
            }
            catch (Exception e)
            {
                string dataS = JsonConvert.SerializeObject(Mitems[position].Data);
                NativeHelper.LogException("PNR History Recycler AlarmLayout BTN:-->" + dataS, e);
            }
        }

        /// <summary>
        /// Chooses a coach-layout image name from the class, then opens it in HtmlFragment titled
        /// with the class name. The checks run in order and the first match wins. Example:
        /// ClassName Second AC with Classs 2A fails the sleeper, first AC and chair-car tests, then
        /// matches and gets two_tier.jpg. Vande-named trains in Executive Class get their own image
        /// only because that test comes before the general Executive Class one. A class that
        /// matches nothing leaves the name null.
        /// </summary>
        private void GoTOCoachLocator(View view)
        {
            int position = Convert.ToInt32(view.Tag.ToString());
            string mURL = null;
            try
            {
                // Either the short Classs code or the full ClassName is enough to match most
                // classes.
                if (Mitems[position].Data.Classs.Equals("SL") || Mitems[position].Data.ClassName.Equals("Sleeper"))
                {
                    mURL = "sleeper.jpg";
                }
                else if (Mitems[position].Data.ClassName.Equals("First AC") || Mitems[position].Data.Classs.Equals("1A"))
                {
                    mURL = "first_tier.jpg";
                }
                else if (Mitems[position].Data.ClassName.Equals("AC Chair Car") && Mitems[position].Data.TrainName.Contains("DOUBLEDECKER"))
                {
                    mURL = "LD.png";
                }
                else if (Mitems[position].Data.ClassName.Equals("AC Chair Car") && Mitems[position].Data.TrainName.Contains("DOUBLEDECKER"))
                {
                    mURL = "UD.png";
                }
                else if (Mitems[position].Data.ClassName.Equals("Second AC") || Mitems[position].Data.Classs.Equals("2A"))
                {
                    mURL = "two_tier.jpg";
                }
                else if (Mitems[position].Data.ClassName.Equals("Third AC") || Mitems[position].Data.Classs.Equals("3A"))
                {
                    mURL = "third_ac.jpg";
                }
                else if (Mitems[position].Data.ClassName.Equals("Second Seating") || Mitems[position].Data.Classs.Equals("2S"))
                {
                    mURL = "second_seating.jpg";
                }
                else if (Mitems[position].Data.ClassName.Equals("AC Chair Car") && Mitems[position].Data.TrainName.ToLower().Contains("vande"))
                {
                    mURL = "vandebharatcc.png";
                }
                else if (Mitems[position].Data.ClassName.Equals("Executive Class") && Mitems[position].Data.TrainName.ToLower().Contains("vande"))
                {
                    mURL = "vandebharatec.png";
                }
                else if (Mitems[position].Data.ClassName.Equals("Executive Class") || Mitems[position].Data.Classs.Equals("EC"))
                {
                    mURL = "ecshatabdi.jpg";
                }
                else if (Mitems[position].Data.ClassName.Equals("AC Chair Car") || Mitems[position].Data.Classs.Equals("CC"))
                {
                    mURL = "cc_shatabdi.jpg";
                }
                else if (Mitems[position].Data.ClassName.Equals("First Class") || Mitems[position].Data.Classs.Equals("FC"))
                {
                    mURL = "firstclass.jpg";
                }

                HTML_RequestData Mobj = new HTML_RequestData();
                Mobj.URL = mURL;
                Mobj.Title = Mitems[position].Data.ClassName;
                Mobj.isSELROVEX = true;
                MainActivity.bringFragment(MainActivity.Current, HtmlFragment.newInstance(null, Mobj), true, null);
            }
            catch (Exception e)
            {
                string dataS = JsonConvert.SerializeObject(Mitems[position].Data);
                NativeHelper.LogException("PNR History Recycler CoachLoactor BTN:-->" + dataS, e);
            }
        }

        /// <summary>
        /// Builds a calendar entry for the booking and hands it, serialized as JSON, to
        /// processCall. A dashed BoardingDate is parsed as a date only, so the entry starts at
        /// midnight; any other form is combined with BoardingTime and parsed with the current
        /// culture. The title uses the station codes and the PNR, and the body lists the train,
        /// times, stations and one row per passenger.
        /// </summary>
        private async void GoToCalendar(View view)
        {
            int position = Convert.ToInt32(view.Tag.ToString());
            PnrCalendarData pnrAlTemp = new PnrCalendarData();
            try
            {
                if(Mitems[position].Data.BoardingDate != null && Mitems[position].Data.BoardingDate.Contains("-"))
                {
                    pnrAlTemp.StartDate = DateTime.ParseExact(Mitems[position].Data.BoardingDate, "dd-MM-yyyy", null);
                }
                else
                {
                    pnrAlTemp.StartDate = DateTime.Parse(Mitems[position].Data.BoardingDate + " " + Mitems[position].Data.BoardingTime);
                }
              
                // The title has the form Train from SRC to DST - PNR number, using the boarding
                // and destination codes.
                pnrAlTemp.Title = "Train from " + Mitems[position].Data.BoardingCode + " to " + Mitems[position].Data.DestinationCode + " - PNR " + Mitems[position].Data.Pnr;
                pnrAlTemp.Detail = "Hello,\n     Your  itinerary  details are attached.\n" + Mitems[position].Data.Number + " " + Mitems[position].Data.TrainName + "\n" + "Train leaving at " + Mitems[position].Data.BoardingDate + " " + Mitems[position].Data.BoardingTime + " from " + Mitems[position].Data.BoardingName + " Arriving on " + Mitems[position].Data.ArrivalDate + " " + Mitems[position].Data.ArrivalTime + " at " + Mitems[position].Data.DestinationName + "\n" + "\n" + "BookingStatus" + "  " + "CurrentStatus" + "  " + "Berth" + "\n" + "\n";
                // Requires StatusList to be present; each passenger adds a tab-separated row of
                // booking status, current status and berth under the header line.
                for (int i = 0; i < Mitems[position].Data.StatusList.Count; i++)
                {
                    pnrAlTemp.Detail += Mitems[position].Data.StatusList[i].BookingStatus + "\t\t" + Mitems[position].Data.StatusList[i].Status + "\t\t" + Mitems[position].Data.StatusList[i].Detail + "\n";
                }
                pnrAlTemp.Detail += "\nThanks\nSent using Trackwise App for Android : https://trackwise.example/android" + "\n" + "Also available on iPhone & iPad : https://trackwise.example/ios";
                // Location is the boarding station name followed by its code in brackets.
                pnrAlTemp.Location = Mitems[position].Data.BoardingName+" ("+Mitems[position].Data.BoardingCode+")" ;
                var result = await processCall(3, JsonConvert.SerializeObject(pnrAlTemp));
            }
            catch (Exception e)
            {
                string dataS = JsonConvert.SerializeObject(Mitems[position].Data);
                NativeHelper.LogException("PNR Recycler GoToCalendar-->" + dataS, e);
            }
        }

        /// <summary>
        /// Holds a card's child views, looked up once in OnCreateViewHolder so that binding only
        /// sets values; mainview keeps the card's root view.
        /// </summary>
        public class MyView : RecyclerView.ViewHolder
        {
            public View mainview { get; set; }

            public TextView Title { get; set; }

            public TextView TrainName { get; set; }

            public TextView From { get; set; }

            public TextView To { get; set; }

            public TextView FromCode { get; set; }

            public TextView ToCode { get; set; }

            public TextView SrcDate { get; set; }

            public TextView DesDate { get; set; }

            public TextView SrcPlat { get; set; }

            public TextView DesPlat { get; set; }

            public TextView Fare { get; set; }

            public TextView Dist { get; set; }

            public TextView Cls { get; set; }

            public TextView Pantry { get; set; }

            public TextView Chart { get; set; }

            public TextView Coach { get; set; }

            public TextView Detail { get; set; }

            public LinearLayout Stack { get; set; }
            public ImageView Img { get; set; }

            public RecyclerView Rec { get; set; }
            public LinearLayout PreviousContainer { get; set; }
            public TextView PreviousUpcomingText { get; set; }

            public ImageView DeletePrevious { get; set; }
            public LinearLayout Layout { get; set; }
            public LinearLayout Childview { get; set; }

            public ImageView ImgOpneClos { get; set; }

            public LinearLayout SharePNR { get; set; }
            public LinearLayout ExpandCollapseContainer { get; set; }
            public LinearLayout AlarmLayout { get; set; }
            public LinearLayout GetRoute { get; set; }
            public LinearLayout CalReminder { get; set; }
            public TextView SourcePltNo { get; set; }
            public TextView DestPltNo { get; set; }

            public TextView CheckRefund { get; set; }

            public ImageView CoachLoactor { get; set; }
            public LinearLayout LiveStatus { get; set; }

            public MyView(View view) : base(view)
            {
                mainview = view;
            }
        }
        /// <summary>
        /// Implemented by the screen that owns the adapter. OnRefreshButtonClicked receives the PNR
        /// text from the card and the refresh button. OnPreUpComingDelete runs after a single-trip
        /// or section delete has already refilled the list.
        /// </summary>
        public interface IOnRecyclerButtonClick
        {
            void OnRefreshButtonClicked(string PnrNumber, View v);
            void OnPreUpComingDelete();
        }
    }
}
