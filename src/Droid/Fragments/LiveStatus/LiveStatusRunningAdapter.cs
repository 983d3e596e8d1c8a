/*
 * Binds a train's live running status into a scrolling timeline of stations and plots the same
 * route on a Google map, with two bottom-sheet callbacks that tie a refresh button and an app bar
 * to the sheet's state. LiveStatusRunningAdapter holds one LiveStatusRunningData and, for each
 * route entry, fills a cached row holder. Each row gets the station name, distance, delay text and
 * colour, arrival and departure times, halt and platform, plus a blinking marker on the train's
 * current station. Its helpers parse time strings with Convert.ToDateTime, take minute differences
 * that wrap across midnight, and format them as delay or "before" text. LiveStatusRunningMap
 * receives the same data as JSON under the "LiveStatusData" bundle key and waits for the map
 * through GetMapAsync. It then adds a marker per located station and a line through the stations
 * already reached, fits the camera, and installs CustomInfoWindowGoogleMap to show multi-line
 * marker text.
 */
using Android.Content;
using Android.Graphics;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Newtonsoft.Json;
using RailApp.Helpers;
using RailApp.Services;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace RailApp.Droid.Fragments.LiveStatus
{
    /// <summary>
    /// Bottom-sheet callback that shows the refresh button in the collapsed state and removes it
    /// from the layout when the sheet is fully expanded. Dragging, settling and hidden leave its
    /// visibility alone, so the button keeps whatever the last collapse or expansion set.
    /// </summary>
    class ShareBotomSheet : BottomSheetBehavior.BottomSheetCallback
    {
        private FloatingActionButton refreshLiveStatus;

        public ShareBotomSheet(FloatingActionButton refreshLiveStatus)
        {
            this.refreshLiveStatus = refreshLiveStatus;
        }

        /// <summary>
        /// Sliding has no effect here; only settled states change the button.
        /// </summary>
        public override void OnSlide(View bottomSheet, float slideOffset)
        {

        }

        public override void OnStateChanged(View bottomSheet, int newState)
        {
            switch (newState)
            {
                case BottomSheetBehavior.StateCollapsed:
                    refreshLiveStatus.Visibility = ViewStates.Visible;
                    break;
                case BottomSheetBehavior.StateDragging:
                case BottomSheetBehavior.StateSettling:
                case BottomSheetBehavior.StateHidden:
                    break;
                case BottomSheetBehavior.StateExpanded:
                    refreshLiveStatus.Visibility = ViewStates.Gone;
                    break;
            }
        }
    }

    /// <summary>
    /// Gesture listener that reports a single tap-up as handled, so a GestureDetector built on it
    /// returns true for a plain tap while the other callbacks keep the base class defaults.
    /// </summary>
    class SingleTabConfirm : GestureDetector.SimpleOnGestureListener
    {
        public override bool OnSingleTapUp(MotionEvent e)
        {
            return true;
        }
    }

    /// <summary>
    /// Callback for the status sheet. While the sheet slides it shrinks the refresh button. On
    /// settling it swaps the toggle icon, expands or collapses the app bar, and enables or disables
    /// the refresh button. The button stays disabled from an expansion until the next collapse.
    /// </summary>
    class MyBotomSheet : BottomSheetBehavior.BottomSheetCallback
    {
        private LinearLayout bottomSlide1;
        private FloatingActionButton refreshLiveStatus;
        private ImageView openColose;
        private AppBarLayout appBar;

        public MyBotomSheet(LinearLayout bottomSlide, FloatingActionButton refreshLiveStatus, ImageView openColose, AppBarLayout appBar)
        {
            bottomSlide1 = bottomSlide;
            this.refreshLiveStatus = refreshLiveStatus;
            this.openColose = openColose;
            this.appBar = appBar;
        }

        public override void OnSlide(View bottomSheet, float slideOffset)
        {
            // BottomSheetBehavior reports an offset of 0 when collapsed and 1 when expanded, so at
            // 0.25 the button is drawn at 75% size and at full expansion it shrinks to nothing.
            // Offsets below 0, between collapsed and hidden, make it larger than normal. A
            // duration of 0 applies each step at once so the size tracks the drag.
            refreshLiveStatus.Animate().ScaleX(1 - slideOffset).ScaleY(1 - slideOffset).SetDuration(0).Start();
        }

        public override void OnStateChanged(View bottomSheet, int newState)
        {
            switch (newState)
            {
                case BottomSheetBehavior.StateCollapsed:
                    // Collapsed: the icon is loaded with MainActivity.Current as context, and the
                    // app bar is expanded with animation.
                    openColose.SetImageDrawable(Android.Support.V4.Content.ContextCompat.GetDrawable(MainActivity.Current, Resource.Drawable.ic_open));
                    appBar.SetExpanded(true, true);
                    refreshLiveStatus.Enabled = true;
                    break;
                case BottomSheetBehavior.StateDragging:
                case BottomSheetBehavior.StateSettling:
                case BottomSheetBehavior.StateHidden:
                    break;
                case BottomSheetBehavior.StateExpanded:
                    // Expanded mirrors the collapsed case: close icon, app bar collapsed with
                    // animation, refresh disabled.
                    openColose.SetImageDrawable(Android.Support.V4.Content.ContextCompat.GetDrawable(MainActivity.Current, Resource.Drawable.ic_close));
                    appBar.SetExpanded(false, true);
                    refreshLiveStatus.Enabled = false;
                    break;
            }
        }
    }

    /// <summary>
    /// Adapter turning each entry of liveStatusData.route into one timeline row. Row 0 is treated
    /// as the source station and the last row as the destination, and both get their own wording.
    /// </summary>
    class LiveStatusRunningAdapter : RecyclerView.Adapter
    {
        private Context context;
        private LiveStatusRunningData liveStatusData;
        private RecyclerView recyclerView;
        /// <summary>
        /// Set once the one-time delay toast has been shown, so rebinding the first row while
        /// scrolling does not repeat it for the life of this adapter.
        /// </summary>
        private bool statusDisplayed;

        public LiveStatusRunningAdapter(Context context, LiveStatusRunningData liveStatusData, RecyclerView recyclerView)
        {
            this.context = context;
            this.liveStatusData = liveStatusData;
            this.recyclerView = recyclerView;
        }

        public override int ItemCount
        {
            // One row per route entry; a null route list throws here.
            get { return liveStatusData.route.Count; }
        }

        public void menualScroll(int pos)
        {
          
        }

        /// <summary>
        /// Fills a recycled row. Holders are reused across positions, so most branches set both the
        /// text and the visibility of each label; this stops values from another station carrying
        /// over.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            MyView Holder = holder as MyView;
            try
            {    
                TextInfo myTI = new CultureInfo("en-US", false).TextInfo;
                // ToTitleCase leaves words written in all capitals unchanged, so the name is
                // lowered first: "NEW DELHI" becomes "New Delhi". The fixed en-US culture keeps
                // casing the same whatever the device locale.
                Holder.stationNameTextView.Text = myTI.ToTitleCase(liveStatusData.route[position].stationname.ToLower());

                if (liveStatusData.route[position].arrived)
                {
                    Holder.TrainStatusView.SetImageResource(Resource.Drawable.ic_train_arrived);
                }
                else
                {
                    Holder.TrainStatusView.SetImageResource(Resource.Drawable.ic_train);
                }

                // Distances below 1 are shown as unknown, except at the first station, where the
                // journey starts at zero.
                if (liveStatusData.route[position].distance >= 1)
                {
                    Holder.distanceTextView.Text = Convert.ToString(liveStatusData.route[position].distance) + " KM";
                }
                else if (position == 0)
                {
                    Holder.distanceTextView.Text = "0 KM";
                }
                else
                {
                    Holder.distanceTextView.Text = "-";
                }                

                // The delay text needs scharr and both arrival date strings. If any of them is
                // null or empty the row shows "-" and the expected-departure label is hidden.
                if (!String.IsNullOrEmpty(liveStatusData.route[position].scharr) && !String.IsNullOrEmpty(liveStatusData.route[position].scharrdate) && !String.IsNullOrEmpty(liveStatusData.route[position].actarrdate))
                {
                    // A blank scharr, or "U.A." in either arrival date, sends the row to the
                    // fallback further down, which only reports a late start at the source.
                    if (liveStatusData.route[position].scharr.Trim() != "" && liveStatusData.route[position].scharrdate != "U.A." && liveStatusData.route[position].actarrdate != "U.A.")
                    {
                        // The source has no arrival to compare, so its delay is measured between
                        // scheduled and actual departure.
                        if (position == 0)
                        {
                            // calculateArrivalTime returns an absolute minute count, so the
                            // direction comes from SetIsEarly. Zero minutes, including the 0
                            // returned when a time cannot be parsed, reads "On time" in the
                            // on-time colour.
                            double ArriveTime = calculateArrivalTime(liveStatusData.route[position].schdepdate, liveStatusData.route[position].actdepdate);
                            bool IsEarly = SetIsEarly(liveStatusData.route[position].schdepdate, liveStatusData.route[position].actdepdate);
                            Holder.delayTextView.Text = CalculateDelayHours(ArriveTime, IsEarly);
                          
                            if (ArriveTime == 0)
                            {
                                Holder.delayTextView.SetTextColor(Color.ParseColor("#32CD32"));
                            }
                            else if (IsEarly)
                            {
                                Holder.delayTextView.SetTextColor(Color.ParseColor("#32CD32"));
                            }
                            else
                            {
                                Holder.delayTextView.SetTextColor(Color.ParseColor("#ff0000"));
                            }
                        }
                        else if (liveStatusData.route[position].scharr != "RT")
                        {
                            // For later stations both the minute count and the early flag use the
                            // arrival pair.
                            double ArriveTime = calculateArrivalTime(liveStatusData.route[position].scharrdate, liveStatusData.route[position].actarrdate);
                            bool IsEarly = SetIsEarly(liveStatusData.route[position].scharrdate, liveStatusData.route[position].actarrdate);
                            Holder.delayTextView.Text = CalculateDelayHours(ArriveTime, IsEarly);
                            if (ArriveTime == 0)
                            {
                                Holder.delayTextView.SetTextColor(Color.ParseColor("#32CD32"));
                            }
                            else if (IsEarly)
                            {
                                Holder.delayTextView.SetTextColor(Color.ParseColor("#32CD32"));
                            }
                            else
                            {
                                Holder.delayTextView.SetTextColor(Color.ParseColor("#ff0000"));                                
                            }
                        }
                        else
                        {
                            // When scharr is "RT" the arrival pair is passed in reverse order. The
                            // wrap step always moves the earlier time and the result is absolute,
                            // so the order does not change the minutes. The row reads "n min
                            // before", or the txt_need_at_arrival string when the two times match.
                            double ArriveTime = calculateArrivalTime(liveStatusData.route[position].actarrdate, liveStatusData.route[position].scharrdate);
                            if (ArriveTime == 0)
                            {
                                Holder.delayTextView.Text = context.GetString(Resource.String.txt_need_at_arrival);
                                Holder.delayTextView.SetTextColor(Color.ParseColor("#00ff00"));
                            }
                            else
                            {
                                Holder.delayTextView.Text = CalculateBeforeHours(ArriveTime);
                                Holder.delayTextView.SetTextColor(Color.ParseColor("#00ff00"));
                            }
                        }
                    }
                    else
                    {
                        // Fallback for blank or "U.A." arrival data. Only the source station can
                        // show a delay here, taken from its departure times and always in the late
                        // colour; every other station shows "-".
                        double ArriveTime = calculateArrivalTime(liveStatusData.route[position].schdepdate, liveStatusData.route[position].actdepdate);
                        if (position == 0 && ArriveTime != 0)
                        {
                            Holder.delayTextView.Text = CalculateDelayHours(ArriveTime);
                            Holder.delayTextView.SetTextColor(Color.ParseColor("#ff0000"));
                        }
                        else
                        {
                            Holder.delayTextView.Text = "-";
                        }
                    }

                }
                else
                {
                    Holder.delayTextView.Text = "-";
                    Holder.expDepLabel.Visibility = ViewStates.Gone;
                }

                // Arrival block. A scharr containing "Source" marks a row with no arrival time.
                // The first position always shows "Starts" with the scheduled arrival and both
                // labels hidden.
                if (!String.IsNullOrEmpty(liveStatusData.route[position].scharr))
                {
                    if (!liveStatusData.route[position].scharr.Contains("Source"))
                    {
                        Holder.TextViewExpectedLabel.Visibility = ViewStates.Visible;
                        Holder.ScheduledLabel.Visibility = ViewStates.Visible;
                        Holder.schArrival.Visibility = ViewStates.Visible;
                        if (liveStatusData.route[position].actarr != "RT")
                        {
                            Holder.expArrival.SetTextColor(Android.Graphics.Color.ParseColor("#000000"));
                        }
                        else
                        {
                            Holder.expArrival.SetTextColor(Android.Graphics.Color.ParseColor("#000000"));
                        }

                        if (position == 0)
                        {
                            Holder.expArrival.Text = "Starts";
                            Holder.TextViewExpectedLabel.Visibility = ViewStates.Gone;
                            Holder.ScheduledLabel.Visibility = ViewStates.Gone;
                            Holder.schArrival.Visibility = ViewStates.Gone;
                        }
                        else
                        {
                            // Intermediate and final rows show the expected and scheduled arrival
                            // dates as given.
                            Holder.expArrival.Text = liveStatusData.route[position].actarrdate;
                            Holder.schArrival.Text = liveStatusData.route[position].scharrdate;
                        }
                    }
                    else
                    {
                        Holder.TextViewExpectedLabel.Visibility = ViewStates.Gone;
                        Holder.ScheduledLabel.Visibility = ViewStates.Gone;
                        Holder.expArrival.Text = "-";
                    }
                }
                else
                {
                    // With no scharr the expected label is hidden. The source shows "Starts" in
                    // the scheduled column, and intermediate rows fall back to "-" for missing
                    // dates. The last row sets no arrival text in this branch.
                    Holder.TextViewExpectedLabel.Visibility = ViewStates.Gone;
                    if (position == 0)
                    {
                        Holder.schArrival.Text = "Starts";
                        Holder.ScheduledLabel.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        Holder.ScheduledLabel.Visibility = ViewStates.Visible;
                        Holder.TextViewExpectedLabel.Visibility = ViewStates.Visible;

                        if (position != liveStatusData.route.Count - 1)
                        {
                            if (!String.IsNullOrEmpty(liveStatusData.route[position].scharrdate))
                            {
                                Holder.schArrival.Text = liveStatusData.route[position].scharrdate;
                            }
                            else
                            {
                                Holder.schArrival.Text = "-";
                            }
                            if (!String.IsNullOrEmpty(liveStatusData.route[position].actarrdate))
                            {
                                Holder.expArrival.Text = liveStatusData.route[position].actarrdate;
                            }
                            else
                            {
                                Holder.expArrival.Text = "-";
                            }
                        }
                    }
                }

                // Expected departure turns the late colour whenever actarr holds a value other
                // than "RT". The same actarr value is the delay text used in the toast and in the
                // map snippet.
                if (!String.IsNullOrEmpty(liveStatusData.route[position].actarr) && liveStatusData.route[position].actarr != "RT")
                {
                    Holder.expDeparture.SetTextColor(Android.Graphics.Color.ParseColor("#ff0000"));
                }
                else
                {
                    Holder.expDeparture.SetTextColor(Android.Graphics.Color.ParseColor("#000000"));
                }

                // Every row but the destination shows departure times. The destination shows
                // "Ends" with a blank expected departure and hides both departure labels.
                if (position != liveStatusData.route.Count - 1)
                {
                    // The expected-departure label appears only when rundays is present.
                    if (liveStatusData.rundays != null)
                    {
                        Holder.expDepLabel.Visibility = ViewStates.Visible;
                    }
                    Holder.expSchLabel.Visibility = ViewStates.Visible;
                    if (!String.IsNullOrEmpty(liveStatusData.route[position].actdepdate))
                    {
                        Holder.expDeparture.Text = liveStatusData.route[position].actdepdate;
                    }
                    else
                    {
                        Holder.expDeparture.Text = "-";
                    }

                    if (!String.IsNullOrEmpty(liveStatusData.route[position].schdepdate))
                    {
                        Holder.schDeparture.Text = liveStatusData.route[position].schdepdate;
                    }
                    else
                    {
                        Holder.schDeparture.Text = "-";
                    }

                    // The toast fires at most once per adapter: only while binding the first row,
                    // only when the train's current position is the source, and only when actarr
                    // has a value other than "RT". TrainCurrentPos rescans the whole route on each
                    // call.
                    if (!statusDisplayed && TrainCurrentPos(liveStatusData.route) == 0 && position == 0)
                    {
                        if (!String.IsNullOrEmpty(liveStatusData.route[position].actarr) && !String.IsNullOrEmpty(liveStatusData.route[position].actarr) && liveStatusData.route[position].actarr != "RT")
                        {
                            NativeHelper.InitToast("Train is " + liveStatusData.route[position].actarr + " delay", true);
                            statusDisplayed = true;
                        }
                    }
                }
                else
                {
                    Holder.expDepLabel.Visibility = ViewStates.Gone;
                    Holder.expSchLabel.Visibility = ViewStates.Gone;

                    Holder.expDeparture.Text = "";
                    Holder.schDeparture.Text = "Ends";
                }

                // When the feed gives no halt, it is derived in minutes from the actual arrival
                // and departure, or from the scheduled pair if either actual is missing. Example:
                // actual 10:05 to 10:12 gives 7, shown as "7 m". Values below 1, including
                // negatives, show "-".
                if (string.IsNullOrEmpty(liveStatusData.route[position].halt))
                {
                    var halt = 0;
                    if (!string.IsNullOrEmpty(liveStatusData.route[position].actarrdate) && !string.IsNullOrEmpty(liveStatusData.route[position].actdepdate))
                        halt = calculateHalt(liveStatusData.route[position].actarrdate, liveStatusData.route[position].actdepdate);
                    else
                        halt = calculateHalt(liveStatusData.route[position].scharrdate, liveStatusData.route[position].schdepdate);
                    if (halt >= 1)
                    {
                        // The two comparisons together mean the actual halt differs from the
                        // scheduled halt, longer or shorter; that puts the value in the late
                        // colour, while an equal halt stays black.
                        if ((calculateHalt(liveStatusData.route[position].actarrdate, liveStatusData.route[position].actdepdate) > calculateHalt(liveStatusData.route[position].scharrdate, liveStatusData.route[position].schdepdate)) || calculateHalt(liveStatusData.route[position].actarrdate, liveStatusData.route[position].actdepdate) < calculateHalt(liveStatusData.route[position].scharrdate, liveStatusData.route[position].schdepdate))
                        {
                            Holder.Halt.SetTextColor(Android.Graphics.Color.ParseColor("#ff0000"));
                            Holder.Halt.Text = Convert.ToString(halt) + " m";
                        }
                        else
                        {
                            Holder.Halt.SetTextColor(Android.Graphics.Color.ParseColor("#000000"));
                            Holder.Halt.Text = Convert.ToString(halt) + " m";
                        }
                    }
                    else
                        Holder.Halt.Text = "-";
                }
                else if (liveStatusData.route[position].halt != "0")
                {
                    // A halt supplied by the feed is read as a whole number of minutes and
                    // compared with the scheduled halt; only a longer one is coloured late. A halt
                    // of "0" shows "-".
                    if (Convert.ToInt32(liveStatusData.route[position].halt) > calculateHalt(liveStatusData.route[position].scharrdate, liveStatusData.route[position].schdepdate))
                    {
                        Holder.Halt.SetTextColor(Android.Graphics.Color.ParseColor("#ff0000"));
                        Holder.Halt.Text = liveStatusData.route[position].halt + " m";
                    }
                    else
                    {
                        Holder.Halt.SetTextColor(Android.Graphics.Color.ParseColor("#000000"));
                        Holder.Halt.Text = liveStatusData.route[position].halt + " m";
                    }
                }
                else
                    Holder.Halt.Text = "-";

                if (!string.IsNullOrEmpty(liveStatusData.route[position].platform) && liveStatusData.route[position].platform != null)
                {
                    // The platform is wrapped as "PF(n)", with "PF(--)" when absent.
                    Holder.platformNo.Text = "PF(" + liveStatusData.route[position].platform + ")";
                }
                else
                {
                    Holder.platformNo.Text = "PF(--)";
                }

                // The connector lines under the station icon are hidden on the destination row so
                // the timeline stops there.
                if (liveStatusData.route.Count - 1 == position)
                {
                    Holder.Line1.Visibility = ViewStates.Gone;
                    Holder.Line2.Visibility = ViewStates.Gone;
                }
                else
                {
                    Holder.Line1.Visibility = ViewStates.Visible;
                    Holder.Line2.Visibility = ViewStates.Visible;
                }

                // Only the row at the train's current position swaps the status icon for the
                // blinking location view, and only when rundays is present. On that row each label
                // is shown only if the text it describes is non-empty.
                if (TrainCurrentPos(liveStatusData.route) != -1)
                {
                    if (position == TrainCurrentPos(liveStatusData.route))
                    {
                        if (liveStatusData.rundays != null)
                        {
                            if (Holder.expArrival.Text == "")
                            {
                                Holder.TextViewExpectedLabel.Visibility = ViewStates.Gone;
                            }
                            else
                            {
                                Holder.TextViewExpectedLabel.Visibility = ViewStates.Visible;
                            }
                            if (Holder.schArrival.Text == "")
                            {
                                Holder.ScheduledLabel.Visibility = ViewStates.Gone;
                            }
                            else
                            {
                                Holder.ScheduledLabel.Visibility = ViewStates.Visible;
                            }
                            if (Holder.expDeparture.Text == "")
                            {
                                Holder.expDepLabel.Visibility = ViewStates.Gone;
                            }
                            else
                            {
                                Holder.expDepLabel.Visibility = ViewStates.Visible;
                            }
                            if (Holder.schDeparture.Text == "")
                            {
                                Holder.expSchLabel.Visibility = ViewStates.Gone;
                            }
                            else
                            {
                                Holder.expSchLabel.Visibility = ViewStates.Visible;
                            }
                            Holder.CurrentLocationView.Visibility = ViewStates.Visible;
                            Holder.TrainStatusView.Visibility = ViewStates.Gone;

                            // Fades between 30% and full opacity over 500 ms, reversing each time
                            // and repeating without end, so the marker pulses instead of flashing
                            // off.
                            Animation anim = new AlphaAnimation(0.3f, 1.0f);
                            anim.Duration = 500; //You can manage the time of the blink with this parameter
                            anim.RepeatCount = Animation.Infinite;
                            anim.RepeatMode = RepeatMode.Reverse;
                            Holder.CurrentLocationView.StartAnimation(anim);
                        }
                    }
                    else
                    {
                        // Other rows restore the normal status icon, undoing the swap a recycled
                        // holder may still carry.
                        Holder.CurrentLocationView.Visibility = ViewStates.Gone;
                        Holder.TrainStatusView.Visibility = ViewStates.Visible;
                    }
                }
                else
                {
                    Holder.CurrentLocationView.Visibility = ViewStates.Gone;
                    Holder.TrainStatusView.Visibility = ViewStates.Visible;
                }
            }
            catch (Exception jex)
            {
                // Any exception stops binding for this row at that point and is only logged under
                // the tag "Exc"; nothing is shown to the user.
                Log.Info("Exc", jex.ToString());
            }
        }

        /// <summary>
        /// Formats an absolute minute count as time before. Under an hour it gives "n min before";
        /// otherwise it gives hours and zero-padded minutes, so 75 gives "1:15 hrs before" and 9
        /// gives "9 min before". The sign of diff is ignored.
        /// </summary>
        public string CalculateBeforeHours(double diff)
        {
            string formatted = "";
            try
            {
                // The cast applies before the division and modulo, so fractions are dropped first:
                // 75.9 becomes 75, that is 1 hour 15 minutes.
                int hour = (int)Math.Abs(diff) / 60;
                int minute = (int)Math.Abs(diff) % 60;

                var strMinute = minute.ToString().Length == 1 ? "0" + minute.ToString() : minute.ToString();

                if (hour == 0)
                    formatted = minute.ToString() + " min before";
                else
                    formatted = hour.ToString() + ':' + strMinute + " hrs before";
            }
            catch (Exception jex)
            {
                NativeHelper.LogException("Livestatus CalculateBeforeHours", jex);
            }
            return formatted;
        }



        /// <summary>
        /// Formats minutes as delay text. 0 gives "On time", and under an hour gives "n min early"
        /// or "n min delay" depending on IsEarly. An hour or more always gives "h:mm hrs delay",
        /// for example 135 gives "2:15 hrs delay", whatever IsEarly says.
        /// </summary>
        public string CalculateDelayHours(double diff, bool IsEarly = false)
        {
            string formatted = "";
            try
            {
                // Truncation means 59.8 minutes shows as 59 min, and 0.5 minutes rounds down to 0
                // and reads "On time".
                int hour = (int)diff / 60;
                int minute = (int)diff % 60;
                var strMinute = minute.ToString().Length == 1 ? "0" + minute.ToString() : minute.ToString();

                if (hour == 0)
                {
                    if (minute == 0)
                        formatted = "On time";
                    else if (IsEarly)
                        formatted = minute.ToString() + " min early";
                    else
                        formatted = minute.ToString() + " min delay";
                }
                else
                    formatted = hour.ToString() + ':' + strMinute + " hrs delay";
            }
            catch (Exception jex)
            {
                NativeHelper.LogException("Livestatus CalculateDelayHours", jex);
            }
            return formatted;
        }

        /// <summary>
        /// Returns the index of the first entry flagged current. When none is flagged, the loop
        /// runs to the end, tempPos equals route.Count and the last index is returned, as if the
        /// train had reached its destination; -1 comes back only for an empty list. Example: five
        /// stations with none current gives 4.
        /// </summary>
        private int TrainCurrentPos(List<LiveStatusRunningRoute> route)
        {
            int tempPos = 0;
            bool found = false;
            foreach (LiveStatusRunningRoute runningRoute in route)
            {
                if (runningRoute.current)
                {
                    found = true;
                    break;
                }
                else
                    tempPos++;
            }

            if (found)
                return tempPos;
            else
            {
                //check if the train has reached destination
                if (tempPos == route.Count)
                    return tempPos - 1;
                return -1;
            }
                
        }

        /// <summary>
        /// Whole minutes from the first time to the second, truncated, with no midnight wrap, so a
        /// departure after midnight gives a negative halt. Returns 0 when parsing throws. Example:
        /// "10:05" and "10:12" give 7.
        /// </summary>
        private int calculateHalt(string scharr, string schdepdate)
        {
            int minuteDiffernce = 0;
            try
            {
                DateTime stationArrivalTime = new DateTime();
                stationArrivalTime = Convert.ToDateTime(scharr);
                DateTime selectedTime = new DateTime();
                selectedTime = Convert.ToDateTime(schdepdate);

                minuteDiffernce = (int)selectedTime.Subtract(stationArrivalTime).TotalMinutes;
            }
            catch (Exception e)
            {

            }
            return minuteDiffernce;
        }

        /// <summary>
        /// Absolute minutes between the scheduled and actual time. Strings holding only a time
        /// parse onto the same date, so a gap of 720 minutes or more is taken as crossing midnight;
        /// the earlier value moves one day forward and the gap is measured again. Example:
        /// scheduled 23:50 and actual 00:10 give a raw gap of 1420, the actual moves to the next
        /// day, and the result is 20. Parse failures return 0.
        /// </summary>
        public double calculateArrivalTime(string scharrdate, string actarrdate)
        {
            double minuteDiffernce = 0;
            try
            {
                DateTime stationArrivalTime = new DateTime();
                stationArrivalTime = Convert.ToDateTime(scharrdate);
                DateTime selectedTime = new DateTime();
                selectedTime = Convert.ToDateTime(actarrdate);

                var diff = selectedTime.Subtract(stationArrivalTime);
                TimeSpan timeSpan = TimeSpan.FromMilliseconds(diff.TotalMilliseconds);

                minuteDiffernce = timeSpan.TotalMinutes;
                minuteDiffernce = Math.Abs(minuteDiffernce);


                // The second measurement is also made absolute, so callers always get a
                // non-negative count.
                if (minuteDiffernce >= 720)
                {
                    if (selectedTime < stationArrivalTime)
                    {
                        selectedTime = selectedTime.AddDays(1);
                    }
                    else
                    {
                        stationArrivalTime = stationArrivalTime.AddDays(1);
                    }


                    timeSpan = TimeSpan.FromMilliseconds(selectedTime.Subtract(stationArrivalTime).TotalMilliseconds);
                    minuteDiffernce = timeSpan.TotalMinutes;
                    minuteDiffernce = Math.Abs(minuteDiffernce);
                }

            }
            catch (Exception e)
            {

            }
            return minuteDiffernce;
        }

        /// <summary>
        /// True when the actual time is before the scheduled one, after the same 720-minute
        /// midnight rule as calculateArrivalTime. Example: scheduled 23:50 and actual 00:10 first
        /// look early, but the 1420-minute gap moves the actual to the next day, so the result is
        /// false (20 minutes late). Parse failure returns false.
        /// </summary>
        public bool SetIsEarly(string scharrdate, string actarrdate)
        {
            bool IsEarly = false;
            try
            {
                DateTime stationArrivalTime = new DateTime();
                stationArrivalTime = Convert.ToDateTime(scharrdate);
                DateTime selectedTime = new DateTime();
                selectedTime = Convert.ToDateTime(actarrdate);

                if (selectedTime < stationArrivalTime)
                {
                    IsEarly = true;
                }

                var diff = selectedTime.Subtract(stationArrivalTime);
                TimeSpan timeSpan = TimeSpan.FromMilliseconds(diff.TotalMilliseconds);

                var minDiff = Math.Abs(timeSpan.TotalMinutes);


                // After the earlier time is moved forward a day, the flag is decided again from
                // the shifted pair and replaces the first comparison.
                if (minDiff >= 720)
                {
                    if (selectedTime < stationArrivalTime)
                    {
                        selectedTime = selectedTime.AddDays(1);
                    }
                    else
                    {
                        stationArrivalTime = stationArrivalTime.AddDays(1);
                    }


                    if (selectedTime < stationArrivalTime)
                    {
                        IsEarly = true;
                    }
                    else
                    {
                        IsEarly = false;
                    }
                }

            }
            catch (Exception e)
            {

            }
            return IsEarly;
        }      

        /// <summary>
        /// Inflates one row and looks up all its views once, storing them in a MyView so binding
        /// never searches the view tree. attachToRoot is false because RecyclerView adds the row
        /// itself.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.layout_one_livestatus_new, parent, false);
            TextView stationNameTextView = itemView.FindViewById<TextView>(Resource.Id.textViewStationName);
            TextView distanceTextView = itemView.FindViewById<TextView>(Resource.Id.textViewDistance);
            TextView delayTextView = itemView.FindViewById<TextView>(Resource.Id.textViewDelay);
            TextView expArrival = itemView.FindViewById<TextView>(Resource.Id.textViewExpectedTime);
            TextView schArrival = itemView.FindViewById<TextView>(Resource.Id.textViewScheduleArrivalTime);
            TextView expDeparture = itemView.FindViewById<TextView>(Resource.Id.textViewExpectedDeparturenTime);
            TextView schDeparture = itemView.FindViewById<TextView>(Resource.Id.textViewScheduleDeparture);
            TextView Halt = itemView.FindViewById<TextView>(Resource.Id.textShaduleHaltTime);
            TextView platformNo = itemView.FindViewById<TextView>(Resource.Id.textViewPlatform);
            TextView TextViewExpectedLabel = itemView.FindViewById<TextView>(Resource.Id.textViewExpectedLabel);
            TextView ScheduledLabel = itemView.FindViewById<TextView>(Resource.Id.textViewScheduledLabel);
            ImageView TrainStatusView = itemView.FindViewById<ImageView>(Resource.Id.imageViewTrainStatus);
            View CurrentLocationView = itemView.FindViewById<View>(Resource.Id.currentLocationView);
            View Line1 = itemView.FindViewById<View>(Resource.Id.timeLine);
            View Line2 = itemView.FindViewById<View>(Resource.Id.timeLine2);
            TextView expSchLabel = itemView.FindViewById<TextView>(Resource.Id.textViewSch);
            TextView expDepLabel = itemView.FindViewById<TextView>(Resource.Id.DepExpLabel);
           
            return new MyView(itemView)
            {
                stationNameTextView = stationNameTextView,
                distanceTextView = distanceTextView,
                delayTextView = delayTextView,
                expArrival = expArrival,
                schArrival = schArrival,
                expDeparture = expDeparture,
                schDeparture = schDeparture,
                Halt = Halt,
                platformNo = platformNo,
                TextViewExpectedLabel = TextViewExpectedLabel,
                ScheduledLabel = ScheduledLabel,
                TrainStatusView = TrainStatusView,
                CurrentLocationView = CurrentLocationView,
                Line1 = Line1,
                Line2 = Line2,
                expSchLabel= expSchLabel,
                expDepLabel= expDepLabel,
            };
        }

        /// <summary>
        /// The base returns 0 for every position, so all rows share one layout and viewType is not
        /// used in OnCreateViewHolder.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            return base.GetItemViewType(position);
        }
        /// <summary>
        /// Holder for the row views found in OnCreateViewHolder; mainview is the inflated root.
        /// </summary>
        public class MyView : RecyclerView.ViewHolder
        {
            public View mainview { get; set; }
            public TextView stationNameTextView { get; set; }
            public TextView distanceTextView { get; set; }
            public TextView delayTextView { get; set; }
            public TextView expArrival { get; set; }
            public TextView schArrival { get; set; }
            public TextView expDeparture { get; set; }
            public TextView schDeparture { get; set; }
            public TextView Halt { get; set; }
            public TextView platformNo { get; set; }
            public TextView TextViewExpectedLabel { get; set; }
            public TextView ScheduledLabel { get; set; }
            public ImageView TrainStatusView { get; set; }        
            public View CurrentLocationView { get; set; }
            public TextView expDepLabel { get; set; }
            public TextView expSchLabel { get; set; }           
            public View Line1 { get; set; }
            public View Line2 { get; set; }
            
            public MyView(View view) : base(view)
            {
                mainview = view;
            }

        }
    }

    /// <summary>
    /// Fragment that shows the route on a Google map. Its arguments carry the status JSON under
    /// "LiveStatusData". The map view is created and resumed in OnCreateView, and the map arrives
    /// later in OnMapReady, which does all the drawing.
    /// </summary>
    public class LiveStatusRunningMap : Android.Support.V4.App.Fragment, IOnMapReadyCallback
    {
        GoogleMap GMap;
        View fragmentView;
        MapView mapView;
        Bundle ResultBundle;

        /// <summary>
        /// Attaches the bundle as the fragment's arguments; a null bundle leaves Arguments unset.
        /// </summary>
        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle)
        {
            LiveStatusRunningMap mapFragment = new LiveStatusRunningMap();
            if (bundle != null)
                mapFragment.Arguments = bundle;
            return mapFragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {

            // The inflated view is kept in a field, so when the fragment's view is recreated the
            // same view and MapView are reused instead of being inflated again.
            if (fragmentView == null)
            {
                fragmentView = inflater.Inflate(Resource.Layout.layout_fragment_livestatus_map, null);
                mapView = (MapView)fragmentView.FindViewById(Resource.Id.googleMap);
            }

            // A MapView needs its host's lifecycle calls forwarded. OnCreate gets the saved state,
            // and OnResume makes it draw now.
            mapView.OnCreate(savedInstanceState);
            mapView.OnResume(); // needed to get the map to display immediately
            try
            {
                // An initialisation failure is only printed; GetMapAsync is still called
                // afterwards.
                MapsInitializer.Initialize(MainActivity.Current.ApplicationContext);
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e);
            }
            mapView.GetMapAsync(this);

            // FillMap reads the arguments from ResultBundle once OnMapReady runs.
            ResultBundle = this.Arguments;
            return fragmentView;
        }

        public void OnMapReady(GoogleMap googleMap)
        {
            GMap = googleMap;
            // Zoom buttons are enabled before the route is drawn.
            GMap.UiSettings.ZoomControlsEnabled = true;

            FillMap(ResultBundle);
        }

        /// <summary>
        /// Parses the status JSON and draws only when Status is true. Stations are walked in route
        /// order: each located station gets a marker, and arrived stations also extend the
        /// polyline, so the accent-coloured line covers the distance already run. The camera then
        /// fits all markers.
        /// </summary>
        void FillMap(Bundle resultBundle)
        {
            var liveStatus = JsonConvert.DeserializeObject<LiveStatusRunningRoot>(ResultBundle.GetString("LiveStatusData"));
            if (liveStatus.Status)
            {
                var liveStatusData = liveStatus.Data.route;
                PolylineOptions polylineOptions = new PolylineOptions();
                polylineOptions.InvokeColor(Android.Support.V4.Content.ContextCompat.GetColor(MainActivity.Current, Resource.Color.colorAccent));
                polylineOptions.InvokeWidth(3f);

                List<Marker> lastMarker = new List<Marker>();

                int count = 0;
                try
                {
                    foreach (LiveStatusRunningRoute item in liveStatusData)
                    {
                        // Only positive latitude and longitude are accepted, so a station with
                        // zero or missing coordinates gets no marker and adds no point to the
                        // line.
                        if (item.latitude > 0 && item.latitude != 0
                            && item.longitude > 0 && item.longitude != 0)
                        {
                            var position = new LatLng(Convert.ToDouble(item.latitude), Convert.ToDouble(item.longitude));

                            if (item.arrived)
                            {
                                polylineOptions.Add(position);
                            }

                            var delay = "No delay";
                            // The snippet reads "No delay" only when actarr is exactly empty.
                            if (item.actarr != "")
                            {
                                delay = "Delay: " + item.actarr;
                            }
                            // Snippet lines are separated by \n and rely on the custom info window
                            // to show each line.
                            var lastEnd = GMap.AddMarker(new MarkerOptions()
                                       .SetPosition(position)
                                       .SetTitle("Station: " + item.stationname)
                                       .SetSnippet("Expected Arrival: " + item.actarrdate + "\nExpected Departure: " + item.actdepdate + "\n" + delay));
                            lastMarker.Add(lastEnd);

                            count++;
                        }
                    }

                    GMap.AddPolyline(polylineOptions);

                    // Bounds of every marker. LatLngBounds.Builder.Build throws when nothing was
                    // included, so a route with no located station ends in the catch, and both the
                    // camera move and the info window adapter are skipped.
                    LatLngBounds.Builder findRouteBuilder = new LatLngBounds.Builder();
                    foreach (var item in lastMarker)
                    {
                        findRouteBuilder.Include(item.Position);
                    }

                    LatLngBounds bounds1 = findRouteBuilder.Build();

                    // Padding 0 lets the outermost markers sit at the map's edge.
                    var padding = 0;
                    var moveView = CameraUpdateFactory.NewLatLngBounds(bounds1, padding);
                    GMap.MoveCamera(moveView);
                    GMap.AnimateCamera(moveView);

                    // Set after the markers are added; it applies to whichever marker is tapped.
                    CustomInfoWindowGoogleMap CustomInfoMarker = new CustomInfoWindowGoogleMap(MainActivity.Current);
                    GMap.SetInfoWindowAdapter(CustomInfoMarker);
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex);
                }
            }
        }
    }

    /// <summary>
    /// Info window adapter. GetInfoWindow returns null, so Maps keeps its default frame and calls
    /// GetInfoContents for the body. The body is a vertical layout with a bold centred title above
    /// the snippet, and the plain TextView shows each line of the multi-line snippet. Views are
    /// created on MainActivity.Current.
    /// </summary>
    public class CustomInfoWindowGoogleMap : Java.Lang.Object, GoogleMap.IInfoWindowAdapter
    {

        public CustomInfoWindowGoogleMap(Context context)
        {

        }
        public View GetInfoContents(Marker marker)
        {
            // A new layout is built on every call, so each tap shows the current title and snippet
            // of that marker.
            LinearLayout info = new LinearLayout(MainActivity.Current);
            info.Orientation = Orientation.Vertical;
            TextView title = new TextView(MainActivity.Current);
            title.SetTextColor(Color.ParseColor("#000000"));
            title.Gravity = GravityFlags.Center;
            title.SetTypeface(null, Android.Graphics.TypefaceStyle.Bold);
            title.Text = marker.Title;

            TextView snippet = new TextView(MainActivity.Current);
            snippet.SetTextColor(Color.ParseColor("#000000"));
            snippet.Text = marker.Snippet;

            info.AddView(title);
            info.AddView(snippet);


            return info;
        }

        public View GetInfoWindow(Marker marker)
        {
            return null;
        }
    }
}
