/*
 * Binds one row per station from the first LiveStatusResponse, reading its comma-separated lists
 * by row position. RinfoSourceStationCode gives the station code. Each DArriveDeparts entry is
 * "arrival|departure", and each side is split on '^'. The binder takes departure field 0 as the
 * departure time, arrival field 1 as the distance, and field 2 of each side as a time, with
 * departure field 2 shown after "Platform:". checkTime compares these times with the clock to
 * choose a train icon or a green circle for each row.
 */
using System;
using System.Globalization;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using RailApp.Services;
using System.Collections.Generic;

namespace RailApp.Droid.Fragments.LiveStatus
{
    class LiveStatusGPSAdaper : RecyclerView.Adapter
    {
        List<LiveStatusResponse> response;

        public LiveStatusGPSAdaper(List<LiveStatusResponse> response)
        {
            this.response = response;
        }

        public override int ItemCount
        {
            get
            {
                // The row count comes from TrainSRC, so DArriveDeparts and RinfoSourceStationCode
                // need at least as many comma parts, or binding indexes past their arrays.
                return response[0].TrainSRC.Split(',').Length;
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            MyView h = holder as MyView;

            // Colours and the dotted background are reset on every bind because holders are reused
            // for other rows.
            h.TL.SetTextColor(Color.Black);
            h.TM.SetTextColor(Color.Black);
            h.TR.SetTextColor(Color.Black);

            h.IM.SetBackgroundResource(Resource.Drawable.dottedline);

            string[] deps = response[0].DArriveDeparts.Split(',');

            // Defaults of "0" parse to 0 in checkTime. A departure left at 0 marks the last
            // station there.
            string arr = "0"; string dep = "0"; string narr = "0"; string dist = "0"; string time = "--";

            // First station: there is no arrival, so arr and narr stay "0" and only the departure
            // side is read.
            if (position == 0)
            {
                string[] partial = deps[position].Split('|');
                arr = "0";
                string[] depssplit = partial[1].Split('^');
                dist = "0";
                time = depssplit[2];
                dep = depssplit[0];
            }
            else if (position == (deps.Length - 1))
            {
                string[] partial = deps[position].Split('|');
                string[] arrssplit = partial[0].Split('^');
                string[] depssplit = partial[1].Split('^');
                arr = arrssplit[2];
                time = depssplit[2];
                dist = arrssplit[1];
            }
            else
            {
                string[] partial = deps[position].Split('|');
                string[] partial1 = deps[position != (deps.Length - 1) ? position + 1 : position].Split('|');

                string[] arrssplit = partial[0].Split('^');
                string[] depssplit = partial[1].Split('^');
                string[] narrssplit = partial1[0].Split('^');

                dist = arrssplit[1];
                arr = arrssplit[2];
                dep = depssplit[0];
                narr = narrssplit[2];
                time = depssplit[2];
            }

            h.TL.Text = arr;
            h.TM.Text = response[0].RinfoSourceStationCode.Split(',')[position] + "\n" +dist+ "Km    Platform: " + time;
            h.TR.Text = dep;

            if (checkTime(arr, dep, narr))
            {
                h.IM.SetImageResource(Resource.Drawable.icon_train_small);
            }
            else
            {
                h.IM.SetImageResource(Resource.Drawable.greencircle);
            }
            
        }


        /// <summary>
        /// Turns "HH:mm" into a float so times order within one day; for example, arrival 10:30,
        /// departure 10:35, next arrival 11:20 and now 10:50 give 10.5 ≥ 10.35 and 10.5 &lt; 11.2,
        /// so the result is true. There is no day carry-over, so a time after midnight compares as
        /// earlier than one before it.
        /// </summary>
        private bool checkTime(string arrTime, string depTime, string narrTime)
        {
            arrTime = arrTime.Replace(':', '.');
            depTime = depTime.Replace(':', '.');
            narrTime = narrTime.Replace(':', '.');

            float arr = float.Parse(arrTime, CultureInfo.InvariantCulture);
            float dep = float.Parse(depTime, CultureInfo.InvariantCulture);
            float narr = float.Parse(narrTime, CultureInfo.InvariantCulture);

            bool atStation = false;
            // The current time is built the same way, for example 09:07 becomes 9.07.
            float now = float.Parse(DateTime.Now.ToString("HH") + "." + DateTime.Now.Minute.ToString("00"), CultureInfo.InvariantCulture);

            if ((now >= arr && now <= dep) || (now >= dep && now < narr))
            {
                atStation = true;
            }

            // A zero departure only happens for the last row, and there the station counts as
            // reached from arrival on.
            if (dep == 0 && now >= arr)
            {
                atStation = true;
            }
            return atStation;
        }
        

        /// <summary>
        /// The popular_trains row layout is reused. Its four views hold arrival, station text,
        /// departure and the position marker.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.popular_trains, parent, false);
            TextView TL = itemView.FindViewById<TextView>(Resource.Id.popular_departure);
            TextView TM = itemView.FindViewById<TextView>(Resource.Id.popular_source);
            TextView TR = itemView.FindViewById<TextView>(Resource.Id.popular_arrival);
            ImageView IM = itemView.FindViewById<ImageView>(Resource.Id.popular_trainnum);
            MyView vh = new MyView(itemView) { TL = TL, TM = TM, TR = TR, IM = IM };
            return vh;
        }

        public class MyView : RecyclerView.ViewHolder
        {
            public View mainview { get; set; }
            public TextView TL { get; set; }
            public ImageView IM { get; set; }
            public TextView TM { get; set; }
            public TextView TR { get; set; }
            public MyView(View view) : base(view)
            {
                mainview = view;
            }
        }
    }
}
