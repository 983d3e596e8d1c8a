/*
 * Builds one fare card per FareResponse in a RecyclerView and reports seat-class taps to a
 * registered listener. OnCreateViewHolder inflates the card layout and caches its eleven class
 * slots in a MyView. Each slot has a container, a fare text and an elapsed-time text, and each
 * container's click is wired to a fixed class code. OnBindViewHolder writes the quota heading,
 * then setSeatClassData walks the train's class list with a cursor kept in a field. It shows each
 * slot whose class the train offers and fills it with the fare and an "(n ... ago)" label, which
 * ConvertDate and updateTime build from the fare's sync time. Because the cursor is shared adapter
 * state, it is zeroed at the start of every bind.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using RailApp.Services;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace RailApp.Droid.Fragments.FareEnquiry
{
    /// <summary>
    /// RecyclerView adapter whose item count and card contents come from the FareResponse list,
    /// while the seat-class list decides which of a card's eleven slots are made visible.
    /// </summary>
    class FareCalendarAdapter : RecyclerView.Adapter
    {
        Context context;
        /// <summary>
        /// Cursor into seatClasses used by setSeatClassData; it lives on the adapter rather than in
        /// the method, so OnBindViewHolder zeroes it before each card.
        /// </summary>
        private int indexSeatClass;
        List<FareResponse> fareStatus;
        /// <summary>
        /// Classes the train offers, checked in a fixed order by setSeatClassData; this is the same
        /// list object the caller passed in, and setSeatClassData edits it in place.
        /// </summary>
        private List<SearchTrainClassList> seatClasses;
        string elapsedTime = "";
        /// <summary>
        /// Receives slot taps; it is read when a tap happens, not when the card is created, so it
        /// may be set after cards already exist.
        /// </summary>
        IOnRecyclerButtonClick iOnClickListener;

        /// <summary>
        /// Stores the tap listener. It must be set before the user taps any slot, because the click
        /// handlers call it without a null check.
        /// </summary>
        public void SetOnRecyclerButtonClickListener(IOnRecyclerButtonClick iOnClickListener)
        {
            this.iOnClickListener = iOnClickListener;
        }



        /// <summary>
        /// Keeps references to both lists rather than copies, so later changes to them, including
        /// the GEN removal in setSeatClassData, are seen by this adapter.
        /// </summary>
        public FareCalendarAdapter(Context context, List<SearchTrainClassList> seatClasses, List<FareResponse> farestatus)
        {

            this.context = context;

            fareStatus = farestatus;
            this.seatClasses = seatClasses;
        }

        /// <summary>
        /// One card per fare response; the list must not be null when the RecyclerView asks for the
        /// count.
        /// </summary>
        public override int ItemCount => fareStatus.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {

            // The cast always succeeds for holders from this adapter, since OnCreateViewHolder
            // only returns MyView.
            var view = holder as MyView;

            // Must be zeroed before setSeatClassData runs, otherwise the walk would start where
            // the previous card's walk stopped and skip classes.
            indexSeatClass = 0;
            // Any exception here is swallowed, so a card whose data fails keeps the fields set so
            // far, and a recycled view keeps its old values elsewhere.
            try
            {

                // The card heading shows the quota of this response.
                view.trainRunningDate.Text = fareStatus[position].Quota;

                elapsedTime = updateTime(fareStatus[position].UpdateTime);

                setSeatClassData(fareStatus[position], view);

            }
            catch (Exception)
            { }

        }



        // Create new views (invoked by the layout manager)
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Inflated with attachToRoot false because the RecyclerView attaches item views
            // itself.
            View view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.fare_status_cardview, parent, false);

            // Slot n uses txt_indicator_n for the fare, elapsedTimen for the age label and
            // status_viewn as the tappable container; this numbering is shared by MyView,
            // setSeatClassData and the click handlers.
            TextView seatStatusOne = view.FindViewById<TextView>(Resource.Id.txt_indicator_1);
            TextView seatStatusTwo = view.FindViewById<TextView>(Resource.Id.txt_indicator_2);
            TextView seatStatusThree = view.FindViewById<TextView>(Resource.Id.txt_indicator_3);
            TextView seatStatusFour = view.FindViewById<TextView>(Resource.Id.txt_indicator_4);
            TextView seatStatusFive = view.FindViewById<TextView>(Resource.Id.txt_indicator_5);
            TextView seatStatusSix = view.FindViewById<TextView>(Resource.Id.txt_indicator_6);
            TextView seatStatusSeven = view.FindViewById<TextView>(Resource.Id.txt_indicator_7);
            TextView seatStatusEight = view.FindViewById<TextView>(Resource.Id.txt_indicator_8);
            TextView seatStatusNine = view.FindViewById<TextView>(Resource.Id.txt_indicator_9);
            TextView seatStatusTen = view.FindViewById<TextView>(Resource.Id.txt_indicator_10);
            TextView seatStatusEleven = view.FindViewById<TextView>(Resource.Id.txt_indicator_11);

            TextView updateTime1 = view.FindViewById<TextView>(Resource.Id.elapsedTime1);
            TextView updateTime2 = view.FindViewById<TextView>(Resource.Id.elapsedTime2);
            TextView updateTime3 = view.FindViewById<TextView>(Resource.Id.elapsedTime3);
            TextView updateTime4 = view.FindViewById<TextView>(Resource.Id.elapsedTime4);
            TextView updateTime5 = view.FindViewById<TextView>(Resource.Id.elapsedTime5);
            TextView updateTime6 = view.FindViewById<TextView>(Resource.Id.elapsedTime6);
            TextView updateTime7 = view.FindViewById<TextView>(Resource.Id.elapsedTime7);
            TextView updateTime8 = view.FindViewById<TextView>(Resource.Id.elapsedTime8);
            TextView updateTime9 = view.FindViewById<TextView>(Resource.Id.elapsedTime9);
            TextView updateTime10 = view.FindViewById<TextView>(Resource.Id.elapsedTime10);
            TextView updateTime11 = view.FindViewById<TextView>(Resource.Id.elapsedTime11);
            TextView trainRunningDate = view.FindViewById<TextView>(Resource.Id.txt_seat_avaliable_on);

            LinearLayout status1 = view.FindViewById<LinearLayout>(Resource.Id.status_view1);
            LinearLayout status2 = view.FindViewById<LinearLayout>(Resource.Id.status_view2);
            LinearLayout status3 = view.FindViewById<LinearLayout>(Resource.Id.status_view3);
            LinearLayout status4 = view.FindViewById<LinearLayout>(Resource.Id.status_view4);
            LinearLayout status5 = view.FindViewById<LinearLayout>(Resource.Id.status_view5);
            LinearLayout status6 = view.FindViewById<LinearLayout>(Resource.Id.status_view6);
            LinearLayout status7 = view.FindViewById<LinearLayout>(Resource.Id.status_view7);
            LinearLayout status8 = view.FindViewById<LinearLayout>(Resource.Id.status_view8);
            LinearLayout status9 = view.FindViewById<LinearLayout>(Resource.Id.status_view9);
            LinearLayout status10 = view.FindViewById<LinearLayout>(Resource.Id.status_view10);
            LinearLayout status11 = view.FindViewById<LinearLayout>(Resource.Id.status_view11);

            // Caches every lookup so binding a recycled card needs no FindViewById calls.
            MyView vh = new MyView(view)
            {
                status1 = seatStatusOne,
                status2 = seatStatusTwo,
                status3 = seatStatusThree,
                status4 = seatStatusFour,
                status5 = seatStatusFive,
                status6 = seatStatusSix,
                status7 = seatStatusSeven,
                status8 = seatStatusEight,
                status9 = seatStatusNine,
                status10 = seatStatusTen,
                status11 = seatStatusEleven,
                elapsedTimeStatus1 = updateTime1,
                elapsedTimeStatus2 = updateTime2,
                elapsedTimeStatus3 = updateTime3,
                elapsedTimeStatus4 = updateTime4,
                elapsedTimeStatus5 = updateTime5,
                elapsedTimeStatus6 = updateTime6,
                elapsedTimeStatus7 = updateTime7,
                elapsedTimeStatus8 = updateTime8,
                elapsedTimeStatus9 = updateTime9,
                elapsedTimeStatus10 = updateTime10,
                elapsedTimeStatus11 = updateTime11,
                statusView1 = status1,
                statusView2 = status2,
                statusView3 = status3,
                statusView4 = status4,
                statusView5 = status5,
                statusView6 = status6,
                statusView7 = status7,
                statusView8 = status8,
                statusView9 = status9,
                statusView10 = status10,
                statusView11 = status11,
                trainRunningDate = trainRunningDate

            };



            // Each container reports a fixed class code. In slot order the codes are 1A, 2A, 3A,
            // SL, CC, 2S, FC, 3E, EC, EA, EV, and setSeatClassData fills slots by the same
            // mapping.
            view.FindViewById<LinearLayout>(Resource.Id.status_view1).Click += delegate
            {
                // LayoutPosition is read at tap time, so a recycled holder reports the card it
                // currently shows; the fare TextView, not the container, is passed as the view.
                iOnClickListener.OnSeatClassButtonClicked(vh.LayoutPosition, "1A", vh.status1);
            };

            view.FindViewById<LinearLayout>(Resource.Id.status_view2).Click += delegate
            {
                iOnClickListener.OnSeatClassButtonClicked(vh.LayoutPosition, "2A", vh.status2);
            };

            view.FindViewById<LinearLayout>(Resource.Id.status_view3).Click += delegate
            {
                iOnClickListener.OnSeatClassButtonClicked(vh.LayoutPosition, "3A", vh.status3);
            };

            view.FindViewById<LinearLayout>(Resource.Id.status_view4).Click += delegate
            {
                iOnClickListener.OnSeatClassButtonClicked(vh.LayoutPosition, "SL", vh.status4);
            };

            view.FindViewById<LinearLayout>(Resource.Id.status_view5).Click += delegate
            {
                iOnClickListener.OnSeatClassButtonClicked(vh.LayoutPosition, "CC", vh.status5);
            };

            view.FindViewById<LinearLayout>(Resource.Id.status_view6).Click += delegate
            {
                iOnClickListener.OnSeatClassButtonClicked(vh.LayoutPosition, "2S", vh.status6);
            };

            view.FindViewById<LinearLayout>(Resource.Id.status_view7).Click += delegate
            {
                iOnClickListener.OnSeatClassButtonClicked(vh.LayoutPosition, "FC", vh.status7);
            };

            view.FindViewById<LinearLayout>(Resource.Id.status_view8).Click += delegate
            {
                iOnClickListener.OnSeatClassButtonClicked(vh.LayoutPosition, "3E", vh.status8);
            };

            view.FindViewById<LinearLayout>(Resource.Id.status_view9).Click += delegate
            {
                iOnClickListener.OnSeatClassButtonClicked(vh.LayoutPosition, "EC", vh.status9);
            };


            view.FindViewById<LinearLayout>(Resource.Id.status_view10).Click += delegate
            {
                iOnClickListener.OnSeatClassButtonClicked(vh.LayoutPosition, "EA", vh.status10);
            };

            view.FindViewById<LinearLayout>(Resource.Id.status_view11).Click += delegate
            {
                iOnClickListener.OnSeatClassButtonClicked(vh.LayoutPosition, "EV", vh.status11);
            };

            return vh;
        }

        /// <summary>
        /// Turns a month-first timestamp into an age label using the largest unit that is at least
        /// one. A gap of 1 day 5 hours gives (1 days ago), 3 hours 40 minutes gives (3 hrs ago),
        /// and 45 seconds gives (0 min ago). Returns an empty string when the text cannot be
        /// parsed.
        /// </summary>
        private string updateTime(string updateTime)
        {
            String elapsedTime = "";

            try
            {
                // The null provider means the current culture, matching the culture ConvertDate
                // writes with, so its output parses here. Empty or badly formed text throws and
                // falls to the catch.
                DateTime format = DateTime.ParseExact(updateTime, "MM/dd/yyyy HH:mm:ss", null);

                // The parsed time carries no time zone, so the gap assumes the stored time is in
                // the device's local time; a past timestamp gives a positive span.
                DateTime date2 = DateTime.Now;

                TimeSpan difference = date2.Subtract(format);

                // These are components, not totals: Minutes runs 0 to 59 and Hours 0 to 23, so
                // only the largest nonzero unit is shown. A timestamp in the future gives negative
                // parts and ends in the last branch.
                var minutes = difference.Minutes;

                var hours = difference.Hours;

                var days = difference.Days;


                Log.Info("Minutes ", "" + minutes);
                Log.Info("Hours ", "" + hours);
                Log.Info("Days ", "" + days);

                if (days >= 1)
                {
                    elapsedTime = "(" + days.ToString() + " days ago)";
                }
                else if (hours >= 1)
                {
                    elapsedTime = "(" + hours.ToString() + " hrs ago)";
                }
                else if (minutes >= 1)
                {
                    elapsedTime = "(" + minutes.ToString() + " min ago)";
                }
                else
                {
                    elapsedTime = "(0 min ago)";
                }
            }
            catch (Exception exception)
            {
                // On failure elapsedTime stays empty, so the slot shows no age label.
                Log.Info("Error ", "" + exception);
            }

            return elapsedTime;
        }

        /// <summary>
        /// Rewrites a day-first timestamp into the month-first form updateTime expects, keeping the
        /// time; day 20 month 11 becomes month 11 day 20. Returns an empty string if the input does
        /// not match, which updateTime then turns into an empty label. A null input throws before
        /// the try, which ends setSeatClassData's walk.
        /// </summary>
        private string ConvertDate(String date)
        {
            // Dashes become slashes first so that both separators match the slash-only pattern.
            date = date.Replace("-", "/");
            // 20/11/2019 18:52:04
            String currentFormat = "dd/MM/yyyy HH:mm:ss";
            String timeFormat = "MM/dd/yyyy HH:mm:ss";
            String newDate = "";
            try
            {
                // Parsing uses the invariant culture but ToString uses the current one, so the
                // slashes in the output become the current culture's date separator, the same one
                // updateTime's parse expects.
                newDate = DateTime.ParseExact(date, currentFormat, CultureInfo.InvariantCulture).ToString(timeFormat);
            }
            catch (Exception) { }

            return newDate;
        }

        /// <summary>
        /// Walks seatClasses with the indexSeatClass cursor, testing the class at the cursor
        /// against a fixed order: 1A, 2A, 3A, CC, SL, 2S, FC, 3E, EA, EC, EV. A match shows that
        /// class's slot, fills it and moves the cursor on; a miss leaves the cursor in place. The
        /// list must follow that order: with [2A, SL] both slots are filled, but with [SL, 2A] SL
        /// matches first and 2A is never tested again.
        /// </summary>
        private void setSeatClassData(FareResponse fareCalData, MyView holder)
        {
            // When the cursor passes the end of the list, the next index throws
            // ArgumentOutOfRangeException, which the catch logs. This is how the walk stops after
            // the train's last class.
            try
            {
                // Drops GEN entries from the caller's list on every bind, so after the first card
                // nothing is left to remove. GEN has no slot, and left in place it would match no
                // check and hold the cursor, hiding every later class.
                seatClasses.RemoveAll(x => x.TrainAvailableClasses == "GEN");
                if (seatClasses[indexSeatClass].TrainAvailableClasses.Equals("1A"))
                {
                    holder.statusView1.Visibility = ViewStates.Visible;

                    // A fare of N/A, in any letter case, means no fare: the slot is still shown
                    // but left empty. A null fare string throws here and ends the walk for the
                    // remaining classes.
                    if (!fareCalData.fare1A.Equals("N/A", StringComparison.OrdinalIgnoreCase))
                    {
                        // The fare JSON is read only for its SyncDate; the price shown comes from
                        // Status1A.
                        FareRootObject fareObject = JsonConvert.DeserializeObject<FareRootObject>(fareCalData.fare1A);
                        holder.elapsedTimeStatus1.Text = updateTime(ConvertDate(fareObject.SyncDate));
                        // The rupee sign is always prefixed, so a status of 1200 shows ₹1200 and a
                        // status of 0 shows ₹N/A.
                        holder.status1.Text = "₹" + (fareCalData.Status1A == "0" ? "N/A" : "" + fareCalData.Status1A);
                        holder.status1.SetBackgroundColor(new Color(ContextCompat.GetColor(context, Resource.Color.available)));
                        holder.status1.SetTextColor(new Color(ContextCompat.GetColor(context, Resource.Color.white)));
                        holder.status1.Tag = "1A";

                    }
                    else
                    {
                        holder.status1.Text = "";
                        // Restores the default drawable background and clears both texts, so a
                        // recycled card does not show another card's fare in this slot.
                        holder.status1.SetBackgroundResource(Resource.Drawable.status_class_bg);
                        holder.elapsedTimeStatus1.Text = "";
                    }
                    // The cursor advances only after a match, so the next check looks at the next
                    // class in the list.
                    indexSeatClass++;
                }
                // Every check runs even after earlier ones missed, because a miss does not move
                // the cursor.
                if (seatClasses[indexSeatClass].TrainAvailableClasses.Equals("2A"))
                {
                    holder.statusView2.Visibility = ViewStates.Visible;
                    if (!fareCalData.fare2A.Equals("N/A", StringComparison.OrdinalIgnoreCase))
                    {
                        FareRootObject fareObject = JsonConvert.DeserializeObject<FareRootObject>(fareCalData.fare2A);
                        holder.elapsedTimeStatus2.Text = updateTime(ConvertDate(fareObject.SyncDate));
                        holder.status2.Text = "₹" + (fareCalData.Status2A == "0" ? "N/A" : "" + fareCalData.Status2A);
                        holder.status2.SetBackgroundColor(new Color(ContextCompat.GetColor(context, Resource.Color.available)));
                        holder.status2.SetTextColor(new Color(ContextCompat.GetColor(context, Resource.Color.white)));
                        holder.status2.Tag = "1A";

                    }
                    else
                    {
                        holder.status2.Text = "";
                        holder.status2.SetBackgroundResource(Resource.Drawable.status_class_bg);
                        holder.elapsedTimeStatus2.Text = "";
                    }

                    indexSeatClass++;
                }
                if (seatClasses[indexSeatClass].TrainAvailableClasses.Equals("3A"))
                {
                    holder.statusView3.Visibility = ViewStates.Visible;
                    if (!fareCalData.fare3A.Equals("N/A", StringComparison.OrdinalIgnoreCase))
                    {
                        FareRootObject fareObject = JsonConvert.DeserializeObject<FareRootObject>(fareCalData.fare3A);
                        holder.elapsedTimeStatus3.Text = updateTime(ConvertDate(fareObject.SyncDate));
                        holder.status3.Text = "₹" + (fareCalData.Status3A == "0" ? "N/A" : "" + fareCalData.Status3A);
                        holder.status3.SetBackgroundColor(new Color(ContextCompat.GetColor(context, Resource.Color.available)));
                        holder.status3.SetTextColor(new Color(ContextCompat.GetColor(context, Resource.Color.white)));
                        holder.status3.Tag = "1A";

                    }
                    else
                    {
                        holder.status3.Text = "";
                        holder.status3.SetBackgroundResource(Resource.Drawable.status_class_bg);
                        holder.elapsedTimeStatus3.Text ="";
                    }

                    indexSeatClass++;
                }
            
                // CC is checked before SL but fills slot 5, while SL fills slot 4; slot numbers
                // follow the click handlers, not the order of the checks.
                if (seatClasses[indexSeatClass].TrainAvailableClasses.Equals("CC"))
                {
                    holder.statusView5.Visibility = ViewStates.Visible;
                    if (!fareCalData.fareCC.Equals("N/A", StringComparison.OrdinalIgnoreCase))
                    {
                        FareRootObject fareObject = JsonConvert.DeserializeObject<FareRootObject>(fareCalData.fareCC);
                        holder.elapsedTimeStatus5.Text = updateTime(ConvertDate(fareObject.SyncDate));
                        holder.status5.Text = "₹" + (fareCalData.StatusCC == "0" ? "N/A" : "" + fareCalData.StatusCC);
                        holder.status5.SetBackgroundColor(new Color(ContextCompat.GetColor(context, Resource.Color.available)));
                        holder.status5.SetTextColor(new Color(ContextCompat.GetColor(context, Resource.Color.white)));
                        holder.status5.Tag = "1A";

                    }
                    else
                    {
                        holder.status5.Text = "";
                        holder.status5.SetBackgroundResource(Resource.Drawable.status_class_bg);
                        holder.elapsedTimeStatus5.Text =  "";
                    }

                    indexSeatClass++;
                }


                if (seatClasses[indexSeatClass].TrainAvailableClasses.Equals("SL"))
                {
                    holder.statusView4.Visibility = ViewStates.Visible;
                    if (!fareCalData.fareSL.Equals("N/A", StringComparison.OrdinalIgnoreCase))
                    {
                        FareRootObject fareObject = JsonConvert.DeserializeObject<FareRootObject>(fareCalData.fareSL);
                        holder.elapsedTimeStatus4.Text = updateTime(ConvertDate(fareObject.SyncDate));
                        holder.status4.Text = "₹" + (fareCalData.StatusSL == "0" ? "N/A" : "" + fareCalData.StatusSL);
                        holder.status4.SetBackgroundColor(new Color(ContextCompat.GetColor(context, Resource.Color.available)));
                        holder.status4.SetTextColor(new Color(ContextCompat.GetColor(context, Resource.Color.white)));
                        holder.status4.Tag = "1A";

                    }
                    else
                    {
                        holder.status4.Text = "";
                        holder.status4.SetBackgroundResource(Resource.Drawable.status_class_bg);
                       holder.elapsedTimeStatus4.Text = "";
                    }

                    indexSeatClass++;
                }
               
              
               
                if (seatClasses[indexSeatClass].TrainAvailableClasses.Equals("2S"))
                {
                    holder.statusView6.Visibility = ViewStates.Visible;
                    if (!fareCalData.fare2S.Equals("N/A", StringComparison.OrdinalIgnoreCase))
                    {
                        FareRootObject fareObject = JsonConvert.DeserializeObject<FareRootObject>(fareCalData.fare2S);
                        holder.elapsedTimeStatus6.Text = updateTime(ConvertDate(fareObject.SyncDate));
                        holder.status6.Text = "₹" + (fareCalData.Status2S == "0" ? "N/A" : "" + fareCalData.Status2S);
                        holder.status6.SetBackgroundColor(new Color(ContextCompat.GetColor(context, Resource.Color.available)));
                        holder.status6.SetTextColor(new Color(ContextCompat.GetColor(context, Resource.Color.white)));
                        holder.status6.Tag = "1A";

                    }
                    else
                    {
                        holder.status6.Text = "";
                        holder.status6.SetBackgroundResource(Resource.Drawable.status_class_bg);
                        holder.elapsedTimeStatus6.Text = "";
                    }

                    indexSeatClass++;
                }
                
               
                
                if (seatClasses[indexSeatClass].TrainAvailableClasses.Equals("FC"))
                {
                    holder.statusView7.Visibility = ViewStates.Visible;
                    if (!fareCalData.fareFC.Equals("N/A", StringComparison.OrdinalIgnoreCase))
                    {
                        FareRootObject fareObject = JsonConvert.DeserializeObject<FareRootObject>(fareCalData.fareFC);
                        holder.elapsedTimeStatus7.Text = updateTime(ConvertDate(fareObject.SyncDate));
                        holder.status7.Text = "₹" + (fareCalData.StatusFC == "0" ? "N/A" : "" + fareCalData.StatusFC);
                        holder.status7.SetBackgroundColor(new Color(ContextCompat.GetColor(context, Resource.Color.available)));
                        holder.status7.SetTextColor(new Color(ContextCompat.GetColor(context, Resource.Color.white)));
                        holder.status7.Tag = "1A";

                    }
                    else
                    {
                        holder.status7.Text = "";
                        holder.status7.SetBackgroundResource(Resource.Drawable.status_class_bg);
                        holder.elapsedTimeStatus7.Text = "";
                    }

                    indexSeatClass++;
                }
                

                if (seatClasses[indexSeatClass].TrainAvailableClasses.Equals("3E"))
                {
                    holder.statusView8.Visibility = ViewStates.Visible;
                    if (!fareCalData.fare3E.Equals("N/A", StringComparison.OrdinalIgnoreCase))
                    {
                        FareRootObject fareObject = JsonConvert.DeserializeObject<FareRootObject>(fareCalData.fare3E);
                        holder.elapsedTimeStatus8.Text = updateTime(ConvertDate(fareObject.SyncDate));
                        holder.status8.Text = "₹" + (fareCalData.Status3E == "0" ? "N/A" : "" + fareCalData.Status3E);
                        holder.status8.SetBackgroundColor(new Color(ContextCompat.GetColor(context, Resource.Color.available)));
                        holder.status8.SetTextColor(new Color(ContextCompat.GetColor(context, Resource.Color.white)));
                        holder.status8.Tag = "1A";

                    }
                    else
                    {
                        holder.status8.Text = "";
                        holder.status8.SetBackgroundResource(Resource.Drawable.status_class_bg);
                        holder.elapsedTimeStatus8.Text =  "";
                    }

                    indexSeatClass++;
                }
               


                // EA is checked before EC; EA fills slot 10 and EC fills slot 9, matching their
                // click handlers.
                if (seatClasses[indexSeatClass].TrainAvailableClasses.Equals("EA"))
                {
                    holder.statusView10.Visibility = ViewStates.Visible;
                    if (!fareCalData.fareEA.Equals("N/A", StringComparison.OrdinalIgnoreCase))
                    {
                        FareRootObject fareObject = JsonConvert.DeserializeObject<FareRootObject>(fareCalData.fareEA);
                        holder.elapsedTimeStatus10.Text = updateTime(ConvertDate(fareObject.SyncDate));
                        holder.status10.Text = "₹" + (fareCalData.StatusEA == "0" ? "N/A" : "" + fareCalData.StatusEA);
                        holder.status10.SetBackgroundColor(new Color(ContextCompat.GetColor(context, Resource.Color.available)));
                        holder.status10.SetTextColor(new Color(ContextCompat.GetColor(context, Resource.Color.white)));
                        holder.status10.Tag = "1A";

                    }
                    else
                    {
                        holder.status10.Text = "";
                        holder.status10.SetBackgroundResource(Resource.Drawable.status_class_bg);
                        holder.elapsedTimeStatus10.Text = "";
                    }

                    indexSeatClass++;
                }
              


                if (seatClasses[indexSeatClass].TrainAvailableClasses.Equals("EC"))
                {
                    holder.statusView9.Visibility = ViewStates.Visible;
                    if (!fareCalData.fareEC.Equals("N/A", StringComparison.OrdinalIgnoreCase))
                    {
                        FareRootObject fareObject = JsonConvert.DeserializeObject<FareRootObject>(fareCalData.fareEC);
                        holder.elapsedTimeStatus9.Text = updateTime(ConvertDate(fareObject.SyncDate));
                        holder.status9.Text = "₹" + (fareCalData.StatusEC == "0" ? "N/A" : "" + fareCalData.StatusEC);
                        holder.status9.SetBackgroundColor(new Color(ContextCompat.GetColor(context, Resource.Color.available)));
                        holder.status9.SetTextColor(new Color(ContextCompat.GetColor(context, Resource.Color.white)));
                        holder.status9.Tag = "1A";

                    }
                    else
                    {
                        holder.status9.Text = "";
                        holder.status9.SetBackgroundResource(Resource.Drawable.status_class_bg);
                        holder.elapsedTimeStatus9.Text = "";
                    }

                    indexSeatClass++;
                }


                // EV is the last check, so only a list ending in EV finishes the walk without the
                // out-of-range exception.
                if (seatClasses[indexSeatClass].TrainAvailableClasses.Equals("EV"))
                {
                    holder.statusView11.Visibility = ViewStates.Visible;
                    if (!fareCalData.fareEV.Equals("N/A", StringComparison.OrdinalIgnoreCase))
                    {
                        FareRootObject fareObject = JsonConvert.DeserializeObject<FareRootObject>(fareCalData.fareEV);
                        holder.elapsedTimeStatus11.Text = updateTime(ConvertDate(fareObject.SyncDate));
                        holder.status11.Text = "₹" + (fareCalData.StatusEV == "0" ? "N/A" : "" + fareCalData.StatusEV);
                        holder.status11.SetBackgroundColor(new Color(ContextCompat.GetColor(context, Resource.Color.available)));
                        holder.status11.SetTextColor(new Color(ContextCompat.GetColor(context, Resource.Color.white)));
                        holder.status11.Tag = "1A";

                    }
                    else
                    {
                        holder.status11.Text = "";
                        holder.status11.SetBackgroundResource(Resource.Drawable.status_class_bg);
                        holder.elapsedTimeStatus11.Text = "";
                    }

                    indexSeatClass++;
                }
            
            }
            catch (Exception ex)
            {
                // Only logged; the card keeps the slots filled before the failure.
                Log.Info("Exception ", ex.ToString());
            }
        }




        /// <summary>
        /// Takes the text after the first '/' and, if it contains AVAILABLE, returns AVL- plus the
        /// part after its first '-', so x/AVAILABLE-0012 becomes AVL-0012. Without a '/', IndexOf
        /// gives -1, so the whole string is used; a null input throws.
        /// </summary>
        private string getSeatStatusValue(string seatStatusData)
        {
            string seatStatus = seatStatusData.Substring(seatStatusData.IndexOf("/") + 1);
            if (seatStatus.Contains("AVAILABLE"))
            {
                return "AVL-" + seatStatus.Substring(seatStatus.IndexOf("-") + 1);
            }
            return seatStatus;
        }

        /// <summary>
        /// Holds the views of one card so that binding and the click handlers can reach each slot
        /// by number.
        /// </summary>
        public class MyView : RecyclerView.ViewHolder
        {
            /// <summary>
            /// Slot containers: setSeatClassData makes them visible when the train has that class,
            /// and they are the click targets.
            /// </summary>
            public LinearLayout statusView1;
            public LinearLayout statusView2;
            public LinearLayout statusView3;
            public LinearLayout statusView4;
            public LinearLayout statusView5;
            public LinearLayout statusView6;
            public LinearLayout statusView7;
            public LinearLayout statusView8;
            public LinearLayout statusView9;
            public LinearLayout statusView10;
            public LinearLayout statusView11;

            public View mainview { get; set; }
            public TextView FromTextView { get; set; }
            /// <summary>
            /// Fare TextViews per slot; these, not the containers, are passed to the listener on a
            /// tap.
            /// </summary>
            public TextView status1 { get; set; }
            public TextView status2 { get; set; }
            public TextView status3 { get; set; }
            public TextView status4 { get; set; }
            public TextView status5 { get; set; }
            public TextView status6 { get; set; }
            public TextView status7 { get; set; }
            public TextView status8 { get; set; }
            public TextView status9 { get; set; }
            public TextView status10 { get; set; }
            public TextView status11 { get; set; }
            /// <summary>
            /// Age labels per slot, filled with updateTime's output or cleared when the fare is
            /// N/A.
            /// </summary>
            public TextView elapsedTimeStatus1 { get; set; }
            public TextView elapsedTimeStatus2 { get; set; }
            public TextView elapsedTimeStatus3 { get; set; }
            public TextView elapsedTimeStatus4 { get; set; }
            public TextView elapsedTimeStatus5 { get; set; }
            public TextView elapsedTimeStatus6 { get; set; }
            public TextView elapsedTimeStatus7 { get; set; }
            public TextView elapsedTimeStatus8 { get; set; }
            public TextView elapsedTimeStatus9 { get; set; }
            public TextView elapsedTimeStatus10 { get; set; }
            public TextView elapsedTimeStatus11 { get; set; }
            /// <summary>
            /// Receives the response's quota in OnBindViewHolder.
            /// </summary>
            public TextView trainRunningDate { get; set; }
            public MyView(View view) : base(view)
            {
                mainview = view;
            }


        }


        /// <summary>
        /// Callback for slot taps. Position is the holder's layout position at tap time, classTag
        /// is the fixed code wired to that slot, and view is the slot's fare TextView.
        /// </summary>
        public interface IOnRecyclerButtonClick
        {
            void OnSeatClassButtonClicked(int position, string classTag, View view);
        }



    }
}
