/*
 * Binds one row per travel date of a seat-availability list. Each row shows the date, then one
 * cell per class the train offers, with its status text, an available or unavailable background
 * colour and an age label. OnCreateViewHolder inflates the row, caches its views in a MyView
 * holder and attaches one tap handler per class cell. OnBindViewHolder formats the date, computes
 * the age text with updateTime into a shared field, then hands the row to setSeatClassData.
 * setSeatClassData walks the offered class list with a cursor field in a fixed class order,
 * normalising each status through getSeatStatusValue, and taps go to an IOnRecyclerButtonClick
 * listener that must be set before the first tap.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using RailApp.Helpers;
using RailApp.Services;

namespace RailApp.Droid.Fragments.SeatAvailability
{
    /// <summary>
    /// RecyclerView adapter whose binding state lives in fields (the class cursor and the age
    /// text). Each bind must therefore finish its steps in order before the next bind starts, which
    /// holds because RecyclerView binds rows one at a time on the UI thread.
    /// </summary>
    class SeatAvailabilityCalendarAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Used only to resolve the colour resources for cell backgrounds and text.
        /// </summary>
        private Context context;
        /// <summary>
        /// One entry per row. Its Date, UpdateTime and per-class status strings feed that row's
        /// binding, and its Count is the item count.
        /// </summary>
        private List<SeatStatus> SeatAvailabilityData;
        /// <summary>
        /// Cursor into seatClasses during one setSeatClassData call. It advances only when the
        /// class at the cursor matches the class being checked, and OnBindViewHolder resets it to
        /// zero before every bind.
        /// </summary>
        private int indexSeatClass = 0;
        /// <summary>
        /// Classes the train offers, held as the caller's list rather than a copy, so the GEN
        /// removal in setSeatClassData also changes the caller's list. Its order must follow the
        /// order setSeatClassData checks classes in, or later classes are never matched.
        /// </summary>
        private List<SearchTrainClassList> seatClasses;
        /// <summary>
        /// Receives class-cell taps. It stays null until SetOnRecyclerButtonClickListener is
        /// called, and a tap before that throws from the click handler.
        /// </summary>
        private IOnRecyclerButtonClick iOnClickListener;
        private Android.Views.Animations.RotateAnimation animation;
        /// <summary>
        /// Age text computed by updateTime in OnBindViewHolder and read by setSeatClassData for the
        /// same row, so it must be set before setSeatClassData runs. It is empty when the update
        /// time could not be parsed.
        /// </summary>
        string elapsedTime = "";

        /// <summary>
        /// Stores the three references as given, with nothing copied or checked, so a null seatData
        /// list throws as soon as ItemCount is read.
        /// </summary>
        public SeatAvailabilityCalendarAdapter(Context context, List<SearchTrainClassList> seatClasses, List<SeatStatus> seatData)
        {
            this.context = context;
            this.SeatAvailabilityData = seatData;
            this.seatClasses = seatClasses;
        }

        /// <summary>
        /// Replaces any earlier listener. The tap handlers read the field at tap time, so a
        /// listener set after the holders exist still receives taps.
        /// </summary>
        public void SetOnRecyclerButtonClickListener(IOnRecyclerButtonClick iOnClickListener)
        {
            this.iOnClickListener = iOnClickListener;
        }

        /// <summary>
        /// One row per seat-status entry; the number of classes does not affect the row count.
        /// </summary>
        public override int ItemCount
        {
            get { return SeatAvailabilityData.Count; }
        }

        /// <summary>
        /// Fills a recycled holder for one date in a fixed order: reset the class cursor, write the
        /// date, compute the age text, then fill the class cells. Any exception is swallowed here,
        /// so a date that fails to parse stops the bind before the age text and class cells are
        /// updated.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var item = holder as MyView;

            // Must be zero before each walk, because setSeatClassData starts matching from the
            // cursor's current value and leaves it past the last matched class.
            indexSeatClass = 0;

            try
            {
                // Parsed with pattern d-M-yyyy and a null provider, so the current culture applies
                // and single-digit day and month are accepted. It is shown as an abbreviated
                // weekday plus two-digit day and month. A value in any other shape throws
                // FormatException, which is caught below.
                item.trainRunningDate.Text = DateTime.ParseExact(SeatAvailabilityData[position].Date, "d-M-yyyy", null).ToString("ddd dd/MM");
                // updateTime never throws: on a bad time string it logs and returns an empty
                // string, so every age label in this row is blank.
                elapsedTime = updateTime(SeatAvailabilityData[position].UpdateTime);
                // Runs last so it sees the age text just stored in the elapsedTime field.
                setSeatClassData(SeatAvailabilityData[position], item);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Inflates one row with every class cell present and looks each view up once, so binding
        /// can use the holder's references instead of searching the view tree.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).
                        Inflate(Resource.Layout.row_seat_availability_calendar, parent, false);

            // The numbered holder properties follow the layout ids: 1 is 1A, 2 is 2A, 3 is 3A, 4
            // is SL, 5 is CC, 6 is 2S, 7 is FC, 8 is 3E, 9 is EC, 10 is EA and 11 is EV. This
            // numbering differs from the order in which setSeatClassData checks classes.
            TextView status1 = itemView.FindViewById<TextView>(Resource.Id.seataval_txview_status_1a);
            TextView status2 = itemView.FindViewById<TextView>(Resource.Id.seataval_txview_status_2a);
            TextView status3 = itemView.FindViewById<TextView>(Resource.Id.seataval_txview_status_3a);
            TextView status4 = itemView.FindViewById<TextView>(Resource.Id.seataval_txview_status_sl);
            TextView status5 = itemView.FindViewById<TextView>(Resource.Id.seataval_txview_status_cc);
            TextView status6 = itemView.FindViewById<TextView>(Resource.Id.seataval_txview_status_2s);
            TextView status7 = itemView.FindViewById<TextView>(Resource.Id.seataval_txview_status_fc);
            TextView status8 = itemView.FindViewById<TextView>(Resource.Id.seataval_txview_status_3e);
            TextView status9 = itemView.FindViewById<TextView>(Resource.Id.seataval_txview_status_ec);
            TextView status10 = itemView.FindViewById<TextView>(Resource.Id.seataval_txview_status_ea);
            TextView status11 = itemView.FindViewById<TextView>(Resource.Id.seataval_txview_status_ev);

            // Age labels, one per status cell, numbered the same way as the status views.
            TextView elapsedTimeStatus1 = itemView.FindViewById<TextView>(Resource.Id.avaltime_txview_status_1a);
            TextView elapsedTimeStatus2 = itemView.FindViewById<TextView>(Resource.Id.avaltime_txview_status_2a);
            TextView elapsedTimeStatus3 = itemView.FindViewById<TextView>(Resource.Id.avaltime_txview_status_3a);
            TextView elapsedTimeStatus4 = itemView.FindViewById<TextView>(Resource.Id.avaltime_txview_status_sl);
            TextView elapsedTimeStatus5 = itemView.FindViewById<TextView>(Resource.Id.avaltime_txview_status_cc);
            TextView elapsedTimeStatus6 = itemView.FindViewById<TextView>(Resource.Id.avaltime_txview_status_2s);
            TextView elapsedTimeStatus7 = itemView.FindViewById<TextView>(Resource.Id.avaltime_txview_status_fc);
            TextView elapsedTimeStatus8 = itemView.FindViewById<TextView>(Resource.Id.avaltime_txview_status_3e);
            TextView elapsedTimeStatus9 = itemView.FindViewById<TextView>(Resource.Id.avaltime_txview_status_ec);
            TextView elapsedTimeStatus10 = itemView.FindViewById<TextView>(Resource.Id.avaltime_txview_status_ea);
            TextView elapsedTimeStatus11 = itemView.FindViewById<TextView>(Resource.Id.avaltime_txview_status_ev);

            TextView trainRunningDate = itemView.FindViewById<TextView>(Resource.Id.seataval_txview_table_date);

            // Container for each class cell. setSeatClassData makes it visible when the train
            // offers that class, and it is also the tap target.
            LinearLayout statusView1 = itemView.FindViewById<LinearLayout>(Resource.Id.seataval_layout_table_1a);
            LinearLayout statusView2 = itemView.FindViewById<LinearLayout>(Resource.Id.seataval_layout_table_2a);
            LinearLayout statusView3 = itemView.FindViewById<LinearLayout>(Resource.Id.seataval_layout_table_3a);
            LinearLayout statusView4 = itemView.FindViewById<LinearLayout>(Resource.Id.seataval_layout_table_sl);
            LinearLayout statusView5 = itemView.FindViewById<LinearLayout>(Resource.Id.seataval_layout_table_cc);
            LinearLayout statusView6 = itemView.FindViewById<LinearLayout>(Resource.Id.seataval_layout_table_2s);
            LinearLayout statusView7 = itemView.FindViewById<LinearLayout>(Resource.Id.seataval_layout_table_fc);
            LinearLayout statusView8 = itemView.FindViewById<LinearLayout>(Resource.Id.seataval_layout_table_3e);
            LinearLayout statusView9 = itemView.FindViewById<LinearLayout>(Resource.Id.seataval_layout_table_ec);
            LinearLayout statusView10 = itemView.FindViewById<LinearLayout>(Resource.Id.seataval_layout_table_ea);
            LinearLayout statusView11 = itemView.FindViewById<LinearLayout>(Resource.Id.seataval_layout_table_ev);

            // The object initialiser copies the looked-up views into the holder so the click
            // handlers below can reach them through myHolder.
            MyView myHolder = new MyView(itemView)
            {
                status1 = status1,
                status2 = status2,
                status3 = status3,
                status4 = status4,
                status5 = status5,
                status6 = status6,
                status7 = status7,
                status8 = status8,
                status9 = status9,
                status10 = status10,
                status11 = status11,

                elapsedTimeStatus1 = elapsedTimeStatus1,
                elapsedTimeStatus2 = elapsedTimeStatus2,
                elapsedTimeStatus3 = elapsedTimeStatus3,
                elapsedTimeStatus4 = elapsedTimeStatus4,
                elapsedTimeStatus5 = elapsedTimeStatus5,
                elapsedTimeStatus6 = elapsedTimeStatus6,
                elapsedTimeStatus7 = elapsedTimeStatus7,
                elapsedTimeStatus8 = elapsedTimeStatus8,
                elapsedTimeStatus9 = elapsedTimeStatus9,
                elapsedTimeStatus10 = elapsedTimeStatus10,
                elapsedTimeStatus11 = elapsedTimeStatus11,

                statusView1 = statusView1,
                statusView2 = statusView2,
                statusView3 = statusView3,
                statusView4 = statusView4,
                statusView5 = statusView5,
                statusView6 = statusView6,
                statusView7 = statusView7,
                statusView8 = statusView8,
                statusView9 = statusView9,
                statusView10 = statusView10,
                statusView11 = statusView11,

                trainRunningDate = trainRunningDate,
            };

            // Each handler is attached once per holder, not once per bind, and passes a fixed
            // class code together with that cell's status view. The captured myHolder lets the
            // handler read the position at tap time.
            itemView.FindViewById<LinearLayout>(Resource.Id.seataval_layout_table_1a).Click += delegate
            {
                // LayoutPosition is read when the tap happens, so after the holder is recycled
                // onto another date the listener still gets the row now shown.
                iOnClickListener.OnSeatClassButtonClicked(myHolder.LayoutPosition, "1A", myHolder.status1);
            };

            itemView.FindViewById<LinearLayout>(Resource.Id.seataval_layout_table_2a).Click += delegate
            {
                iOnClickListener.OnSeatClassButtonClicked(myHolder.LayoutPosition, "2A", myHolder.status2);
            };

            itemView.FindViewById<LinearLayout>(Resource.Id.seataval_layout_table_3a).Click += delegate
            {
                iOnClickListener.OnSeatClassButtonClicked(myHolder.LayoutPosition, "3A", myHolder.status3);
            };

            itemView.FindViewById<LinearLayout>(Resource.Id.seataval_layout_table_sl).Click += delegate
            {
                // SL reports status4 and CC below reports status5, matching the layout-id
                // numbering rather than the checking order.
                iOnClickListener.OnSeatClassButtonClicked(myHolder.LayoutPosition, "SL", myHolder.status4);
            };

            itemView.FindViewById<LinearLayout>(Resource.Id.seataval_layout_table_cc).Click += delegate
            {
                iOnClickListener.OnSeatClassButtonClicked(myHolder.LayoutPosition, "CC", myHolder.status5);
            };

            itemView.FindViewById<LinearLayout>(Resource.Id.seataval_layout_table_2s).Click += delegate
            {
                iOnClickListener.OnSeatClassButtonClicked(myHolder.LayoutPosition, "2S", myHolder.status6);
            };

            itemView.FindViewById<LinearLayout>(Resource.Id.seataval_layout_table_fc).Click += delegate
            {
                iOnClickListener.OnSeatClassButtonClicked(myHolder.LayoutPosition, "FC", myHolder.status7);
            };

            itemView.FindViewById<LinearLayout>(Resource.Id.seataval_layout_table_3e).Click += delegate
            {
                iOnClickListener.OnSeatClassButtonClicked(myHolder.LayoutPosition, "3E", myHolder.status8);
            };

            itemView.FindViewById<LinearLayout>(Resource.Id.seataval_layout_table_ec).Click += delegate
            {
                iOnClickListener.OnSeatClassButtonClicked(myHolder.LayoutPosition, "EC", myHolder.status9);
            };

            itemView.FindViewById<LinearLayout>(Resource.Id.seataval_layout_table_ea).Click += delegate
            {
                iOnClickListener.OnSeatClassButtonClicked(myHolder.LayoutPosition, "EA", myHolder.status10);
            };

            itemView.FindViewById<LinearLayout>(Resource.Id.seataval_layout_table_ev).Click += delegate
            {
                iOnClickListener.OnSeatClassButtonClicked(myHolder.LayoutPosition, "EV", myHolder.status11);
            };

            return myHolder;
        }

        /// <summary>
        /// Turns an update timestamp into a short age label that reports only its largest non-zero
        /// unit. The input must match MM/dd/yyyy HH:mm:ss in invariant culture; otherwise the
        /// exception is logged and the empty string is returned.
        /// </summary>
        private String updateTime(string updateTime)
        {
            String duration = "";
            try
            {
                 // Invariant culture fixes the separators, so parsing does not depend on the
                 // device locale.
                 DateTime compareData = DateTime.ParseExact(updateTime, "MM/dd/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                DateTime presentTime= DateTime.Now;
                // Subtract ignores DateTimeKind, so the parsed value, which has no zone
                // information, is treated as a reading of the device's local clock.
                TimeSpan timeSpan = presentTime.Subtract(compareData);
                // These are components of the span, not totals: for a span of 1 day 3 hours 20
                // minutes, Days is 1, Hours is 3 and Minutes is 20.
                int minutes = timeSpan.Minutes;
                int hours = timeSpan.Hours;
                int days = timeSpan.Days;
                Log.Info("Minutes ", minutes.ToString());
                Log.Info("Hours ", hours.ToString());
                Log.Info("Days ", days.ToString());

                // The largest non-zero unit wins. Traces: 1 day 3 hours gives (1 days ago), 2
                // hours 45 minutes gives (2 hrs ago), and 45 seconds gives (0 min ago). A
                // timestamp later than now makes every component zero or negative, which also
                // lands in (0 min ago). The unit words stay plural for a count of one.
                if (days >= 1)
                {
                    duration = "(" + days.ToString() + " days ago)";
                }
                else if (hours >= 1)
                {
                    duration = "(" + hours.ToString() + " hrs ago)";
                }
                else if (minutes >= 1)
                {
                    duration = "(" + minutes.ToString() + " min ago)";
                }
                else
                {
                    // Covers spans under a minute and negative spans.
                    duration = "(0 min ago)";
                }
            }
            catch (Exception e)
            {
                // Logs the parse failure; duration keeps its initial empty value.
                Log.Info("Error ", e.ToString());
            }

            return duration;
        }

        /// <summary>
        /// Fills the class cells of one row by walking seatClasses with the indexSeatClass cursor,
        /// checking classes in the fixed order 1A, 2A, 3A, CC, SL, 2S, FC, 3E, EA, EC, EV. On a
        /// match the cell is filled and the cursor moves on. Once the cursor passes the end of the
        /// list, the next indexer access throws ArgumentOutOfRangeException, which the catch below
        /// logs, ending the walk. Trace for classes 3A, SL: 1A and 2A miss at index 0, 3A matches,
        /// CC misses at index 1, SL matches, then the 2S check throws at index 2.
        /// </summary>
        private void setSeatClassData(SeatStatus seatCalData, MyView holder)
        {
            // Removes GEN entries from the shared list on every call so the cursor never stops on
            // a class that has no cell. After the first call there is nothing left to remove, and
            // the match is exact and case-sensitive.
            seatClasses.RemoveAll(x => x.TrainAvailableClasses == "GEN");

            try
            {
                // A class missing from the list, or placed out of the checking order, leaves the
                // cursor on an earlier entry. Every later check then compares against that same
                // entry until one matches it.
                if (seatClasses[indexSeatClass].TrainAvailableClasses.Equals("1A"))
                {
                    // Cells are only ever made visible in this adapter, never hidden.
                    holder.statusView1.Visibility = ViewStates.Visible;

                    // N/A in any letter case marks a class with no status for this date, and such
                    // a class takes the blank branch below. A null status string throws here,
                    // ending the walk for this row through the catch.
                    if (!seatCalData.Status1A.Equals("N/A", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Shows the row's age text computed in OnBindViewHolder.
                        holder.elapsedTimeStatus1.Text = elapsedTime;

                        // The colour choice uses the normalised text, which must contain AVL and
                        // not NOT. So AVL-0042 gets the available background, while a value
                        // containing NOT AVAILABLE gets the unavailable one. Text is black in both
                        // cases.
                        if (getSeatStatusValue(seatCalData.Status1A).Contains("AVL") && !getSeatStatusValue(seatCalData.Status1A).Contains("NOT"))
                        {
                            holder.status1.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.avl_seat_status_background)));
                            holder.status1.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.black)));
                        }
                        else
                        {
                            holder.status1.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.unavl_seat_status_background)));
                            holder.status1.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.black)));
                        }

                        // Shows the same normalised text that chose the colour, so the label and
                        // the background agree.
                        holder.status1.SetText(getSeatStatusValue(seatCalData.Status1A), TextView.BufferType.Normal);
                        holder.status1.Tag = "1A";
                    }
                    else
                    {
                        // Clears the cell and uses the border drawable in place of a colour. The
                        // age label is cleared too, since there is no status for it to describe.
                        holder.status1.SetText("", TextView.BufferType.Normal);
                        holder.status1.SetBackgroundResource(Resource.Drawable.layout_border_calendar_nsd);
                        holder.elapsedTimeStatus1.Text = "";
                    }

                    // Advances only on a match, so the next check looks at the following offered
                    // class.
                    indexSeatClass++;
                }

                // Same pattern as 1A, for the cell numbered 2.
                if (seatClasses[indexSeatClass].TrainAvailableClasses.Equals("2A"))
                {
                    holder.statusView2.Visibility = ViewStates.Visible;

                    if (!seatCalData.Status2A.Equals("N/A", StringComparison.InvariantCultureIgnoreCase))
                    {
                        holder.elapsedTimeStatus2.Text = elapsedTime;
                        if (getSeatStatusValue(seatCalData.Status2A).Contains("AVL") && !getSeatStatusValue(seatCalData.Status2A).Contains("NOT"))
                        {
                            holder.status2.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.avl_seat_status_background)));
                            holder.status2.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.black)));
                        }
                        else
                        {
                            holder.status2.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.unavl_seat_status_background)));
                            holder.status2.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.black)));
                        }

                        holder.status2.SetText(getSeatStatusValue(seatCalData.Status2A), TextView.BufferType.Normal);
                        holder.status2.Tag = "1A";
                    }
                    else
                    {
                        holder.status2.SetText("", TextView.BufferType.Normal);
                        holder.status2.SetBackgroundResource(Resource.Drawable.layout_border_calendar_nsd);
                        holder.elapsedTimeStatus2.Text = "";
                    }

                    indexSeatClass++;
                }

                if (seatClasses[indexSeatClass].TrainAvailableClasses.Equals("3A"))
                {
                    holder.statusView3.Visibility = ViewStates.Visible;

                    if (!seatCalData.Status3A.Equals("N/A", StringComparison.InvariantCultureIgnoreCase))
                    {
                        holder.elapsedTimeStatus3.Text = elapsedTime;
                        if (getSeatStatusValue(seatCalData.Status3A).Contains("AVL") && !getSeatStatusValue(seatCalData.Status3A).Contains("NOT"))
                        {
                            holder.status3.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.avl_seat_status_background)));
                            holder.status3.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.black)));
                        }
                        else
                        {
                            holder.status3.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.unavl_seat_status_background)));
                            holder.status3.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.black)));
                        }

                        holder.status3.SetText(getSeatStatusValue(seatCalData.Status3A), TextView.BufferType.Normal);
                        holder.status3.Tag = "1A";
                    }
                    else
                    {
                        holder.status3.SetText("", TextView.BufferType.Normal);
                        holder.status3.SetBackgroundResource(Resource.Drawable.layout_border_calendar_nsd);
                        holder.elapsedTimeStatus3.Text = "";
                    }

                    indexSeatClass++;
                }

                // CC is checked before SL, and fills cell 5 while SL fills cell 4, so the list
                // must place CC ahead of SL for both to be shown.
                if (seatClasses[indexSeatClass].TrainAvailableClasses.Equals("CC"))
                {
                    holder.statusView5.Visibility = ViewStates.Visible;

                    if (!seatCalData.StatusCC.Equals("N/A", StringComparison.InvariantCultureIgnoreCase))
                    {
                        holder.elapsedTimeStatus5.Text = elapsedTime;
                        if (getSeatStatusValue(seatCalData.StatusCC).Contains("AVL") && !getSeatStatusValue(seatCalData.StatusCC).Contains("NOT"))
                        {
                            holder.status5.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.avl_seat_status_background)));
                            holder.status5.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.black)));
                        }
                        else
                        {
                            holder.status5.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.unavl_seat_status_background)));
                            holder.status5.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.black)));
                        }

                        holder.status5.SetText(getSeatStatusValue(seatCalData.StatusCC), TextView.BufferType.Normal);
                        holder.status5.Tag = "1A";
                    }
                    else
                    {
                        holder.status5.SetText("", TextView.BufferType.Normal);
                        holder.status5.SetBackgroundResource(Resource.Drawable.layout_border_calendar_nsd);
                        holder.elapsedTimeStatus5.Text = "";
                    }

                    indexSeatClass++;
                }


                // SL, filled into cell 4.
                if (seatClasses[indexSeatClass].TrainAvailableClasses.Equals("SL"))
                {
                    holder.statusView4.Visibility = ViewStates.Visible;

                    if (!seatCalData.StatusSL.Equals("N/A", StringComparison.InvariantCultureIgnoreCase))
                    {
                        holder.elapsedTimeStatus4.Text = elapsedTime;
                        if (getSeatStatusValue(seatCalData.StatusSL).Contains("AVL") && !getSeatStatusValue(seatCalData.StatusSL).Contains("NOT"))
                        {
                            holder.status4.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.avl_seat_status_background)));
                            holder.status4.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.black)));
                        }
                        else
                        {
                            holder.status4.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.unavl_seat_status_background)));
                            holder.status4.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.black)));
                        }

                        holder.status4.SetText(getSeatStatusValue(seatCalData.StatusSL), TextView.BufferType.Normal);
                        holder.status4.Tag = "1A";
                    }
                    else
                    {
                        holder.status4.SetText("", TextView.BufferType.Normal);
                        holder.status4.SetBackgroundResource(Resource.Drawable.layout_border_calendar_nsd);
                        holder.elapsedTimeStatus4.Text = "";
                    }

                    indexSeatClass++;
                }


                if (seatClasses[indexSeatClass].TrainAvailableClasses.Equals("2S"))
                {
                    holder.statusView6.Visibility = ViewStates.Visible;

                    if (!seatCalData.Status2S.Equals("N/A", StringComparison.InvariantCultureIgnoreCase))
                    {
                        holder.elapsedTimeStatus6.Text = elapsedTime;
                        if (getSeatStatusValue(seatCalData.Status2S).Contains("AVL") && !getSeatStatusValue(seatCalData.Status2S).Contains("NOT"))
                        {
                            holder.status6.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.avl_seat_status_background)));
                            holder.status6.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.black)));
                        }
                        else
                        {
                            holder.status6.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.unavl_seat_status_background)));
                            holder.status6.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.black)));
                        }

                        holder.status6.SetText(getSeatStatusValue(seatCalData.Status2S), TextView.BufferType.Normal);
                        holder.status6.Tag = "1A";
                    }
                    else
                    {
                        holder.status6.SetText("", TextView.BufferType.Normal);
                        holder.status6.SetBackgroundResource(Resource.Drawable.layout_border_calendar_nsd);
                        holder.elapsedTimeStatus6.Text = "";
                    }

                    indexSeatClass++;
                }


                if (seatClasses[indexSeatClass].TrainAvailableClasses.Equals("FC"))
                {
                    holder.statusView7.Visibility = ViewStates.Visible;

                    if (!seatCalData.StatusFC.Equals("N/A", StringComparison.InvariantCultureIgnoreCase))
                    {
                        holder.elapsedTimeStatus7.Text = elapsedTime;
                        if (getSeatStatusValue(seatCalData.StatusFC).Contains("AVL") && !getSeatStatusValue(seatCalData.StatusFC).Contains("NOT"))
                        {
                            holder.status7.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.avl_seat_status_background)));
                            holder.status7.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.black)));
                        }
                        else
                        {
                            holder.status7.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.unavl_seat_status_background)));
                            holder.status7.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.black)));
                        }

                        holder.status7.SetText(getSeatStatusValue(seatCalData.StatusFC), TextView.BufferType.Normal);
                        holder.status7.Tag = "1A";
                    }
                    else
                    {
                        holder.status7.SetText("", TextView.BufferType.Normal);
                        holder.status7.SetBackgroundResource(Resource.Drawable.layout_border_calendar_nsd);
                        holder.elapsedTimeStatus7.Text = "";
                    }

                    indexSeatClass++;
                }

                if (seatClasses[indexSeatClass].TrainAvailableClasses.Equals("3E"))
                {
                    holder.statusView8.Visibility = ViewStates.Visible;

                    if (!seatCalData.Status3E.Equals("N/A", StringComparison.InvariantCultureIgnoreCase))
                    {
                        holder.elapsedTimeStatus8.Text = elapsedTime;
                        if (getSeatStatusValue(seatCalData.Status3E).Contains("AVL") && !getSeatStatusValue(seatCalData.Status3E).Contains("NOT"))
                        {
                            holder.status8.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.avl_seat_status_background)));
                            holder.status8.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.black)));
                        }
                        else
                        {
                            holder.status8.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.unavl_seat_status_background)));
                            holder.status8.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.black)));
                        }

                        holder.status8.SetText(getSeatStatusValue(seatCalData.Status3E), TextView.BufferType.Normal);
                        holder.status8.Tag = "1A";
                    }
                    else
                    {
                        holder.status8.SetText("", TextView.BufferType.Normal);
                        holder.status8.SetBackgroundResource(Resource.Drawable.layout_border_calendar_nsd);
                        holder.elapsedTimeStatus8.Text = "";
                    }

                    indexSeatClass++;
                }

                // EA comes before EC in the checking order, the reverse of their layout numbering
                // (EA is 10, EC is 9).
                if (seatClasses[indexSeatClass].TrainAvailableClasses.Equals("EA"))
                {
                    holder.statusView10.Visibility = ViewStates.Visible;

                    if (!seatCalData.StatusEA.Equals("N/A", StringComparison.InvariantCultureIgnoreCase))
                    {
                        holder.elapsedTimeStatus10.Text = elapsedTime;
                        if (getSeatStatusValue(seatCalData.StatusEA).Contains("AVL") && !getSeatStatusValue(seatCalData.StatusEA).Contains("NOT"))
                        {
                            holder.status10.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.avl_seat_status_background)));
                            holder.status10.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.black)));
                        }
                        else
                        {
                            holder.status10.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.unavl_seat_status_background)));
                            holder.status10.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.black)));
                        }

                        holder.status10.SetText(getSeatStatusValue(seatCalData.StatusEA), TextView.BufferType.Normal);
                        holder.status10.Tag = "1A";
                    }
                    else
                    {
                        holder.status10.SetText("", TextView.BufferType.Normal);
                        holder.status10.SetBackgroundResource(Resource.Drawable.layout_border_calendar_nsd);
                        holder.elapsedTimeStatus10.Text = "";
                    }

                    indexSeatClass++;
                }

                if (seatClasses[indexSeatClass].TrainAvailableClasses.Equals("EC"))
                {
                    holder.statusView9.Visibility = ViewStates.Visible;

                    if (!seatCalData.StatusEC.Equals("N/A", StringComparison.InvariantCultureIgnoreCase))
                    {
                        holder.elapsedTimeStatus9.Text = elapsedTime;
                        if (getSeatStatusValue(seatCalData.StatusEC).Contains("AVL") && !getSeatStatusValue(seatCalData.StatusEC).Contains("NOT"))
                        {
                            holder.status9.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.avl_seat_status_background)));
                            holder.status9.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.black)));
                        }
                        else
                        {
                            holder.status9.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.unavl_seat_status_background)));
                            holder.status9.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.black)));
                        }

                        holder.status9.SetText(getSeatStatusValue(seatCalData.StatusEC), TextView.BufferType.Normal);
                        holder.status9.Tag = "1A";
                    }
                    else
                    {
                        holder.status9.SetText("", TextView.BufferType.Normal);
                        holder.status9.SetBackgroundResource(Resource.Drawable.layout_border_calendar_nsd);
                        holder.elapsedTimeStatus9.Text = "";
                    }

                    indexSeatClass++;
                }

                // Last check in the walk. If the walk gets here with the cursor still inside the
                // list, it ends without an exception, and any entries left after the cursor are
                // never shown.
                if (seatClasses[indexSeatClass].TrainAvailableClasses.Equals("EV"))
                {
                    holder.statusView11.Visibility = ViewStates.Visible;

                    if (!seatCalData.StatusEV.Equals("N/A", StringComparison.InvariantCultureIgnoreCase))
                    {
                        holder.elapsedTimeStatus11.Text = elapsedTime;
                        if (getSeatStatusValue(seatCalData.StatusEV).Contains("AVL") && !getSeatStatusValue(seatCalData.StatusEV).Contains("NOT"))
                        {
                            holder.status11.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.avl_seat_status_background)));
                            holder.status11.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.black)));
                        }
                        else
                        {
                            holder.status11.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.unavl_seat_status_background)));
                            holder.status11.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.black)));
                        }

                        holder.status11.SetText(getSeatStatusValue(seatCalData.StatusEV), TextView.BufferType.Normal);
                        holder.status11.Tag = "1A";
                    }
                    else
                    {
                        holder.status11.SetText("", TextView.BufferType.Normal);
                        holder.status11.SetBackgroundResource(Resource.Drawable.layout_border_calendar_nsd);
                        holder.elapsedTimeStatus11.Text = "";
                    }

                    indexSeatClass++;
                }

            }
            catch (Exception e)
            {
                // Catches the out-of-range access that normally ends the walk, as well as null
                // status strings. Classes filled before the failure keep their cells.
                Log.Info("Exception ", e.ToString());
            }

        }



        /// <summary>
        /// Normalises a raw status string. It keeps the part after the first slash, and rewrites an
        /// available value as AVL- followed by the part after its first hyphen. Matching is
        /// case-sensitive, and a null input throws, which setSeatClassData's catch handles.
        /// </summary>
        private String getSeatStatusValue(String seatStatusData)
        {
            // IndexOf returns -1 when there is no slash, so the +1 makes the result the whole
            // string. With a slash, the text after it is kept, e.g. X/AVAILABLE-0042 becomes
            // AVAILABLE-0042.
            String avaliability = seatStatusData.Substring(seatStatusData.IndexOf("/") + 1);
            String seatStatus = "";

            // The NOT test makes values such as NOT AVAILABLE, which contain AVAILABLE, pass
            // through unchanged.
            if (avaliability.Contains("AVAILABLE") && !avaliability.Contains("NOT"))
            {
                // Continuing the trace, AVAILABLE-0042 becomes AVL-0042. Without a hyphen the
                // whole text follows the prefix, so AVAILABLE becomes AVL-AVAILABLE.
                seatStatus = "AVL-" + avaliability.Substring(avaliability.IndexOf("-") + 1);
            }
            else
            {
                // Everything else, including unavailable values, is returned as cut at the slash.
                seatStatus = avaliability;
            }
            return seatStatus;
        }


        /// <summary>
        /// Row holder caching the eleven status cells, their age labels, their containers and the
        /// date label. All of them are assigned once in OnCreateViewHolder and reused across binds.
        /// </summary>
        public class MyView : RecyclerView.ViewHolder
        {
            public View mainview { get; set; }
            public TextView FromTextView { get; set; }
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

            public TextView trainRunningDate { get; set; }

            /// <summary>
            /// Containers are public fields rather than properties, but the adapter reads and
            /// writes them the same way.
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



            /// <summary>
            /// Only mainview is set here; the cell references are filled by the object initialiser
            /// in OnCreateViewHolder.
            /// </summary>
            public MyView(View view) : base(view)
            {
                mainview = view;
            }
        }

        /// <summary>
        /// Contract for the handler of taps on a class cell.
        /// </summary>
        public interface IOnRecyclerButtonClick
        {
            /// <summary>
            /// position is the holder's layout position at tap time, classTag is the fixed class
            /// code of the tapped cell, and view is that cell's status TextView rather than its
            /// container.
            /// </summary>
            void OnSeatClassButtonClicked(int position, string classTag, View view);
        }

    }
}
