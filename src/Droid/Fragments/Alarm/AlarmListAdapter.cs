/*
 * Binds saved reminders to rows in the list on the alarm fragment's second page.
 * OnCreateViewHolder inflates a row and keeps its controls in a MyView holder, and
 * OnBindViewHolder fills them from the alarm at that position and tags the delete button with the
 * position. The public dataList is the list that PNRAlarmFragment.ShowAlert removes items from
 * before calling NotifyDataSetChanged, so row count and contents always come from it.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Newtonsoft.Json;
using RailApp.Helpers;
using RailApp.Services;
using System;
using System.Collections.Generic;

namespace RailApp.Droid.Fragments.Alarm
{
    public class AlarmListAdapter : RecyclerView.Adapter
    {
        private Context context;
        /// <summary>
        /// Public and shared with the fragment's delete path; it refers to the list passed to the
        /// constructor.
        /// </summary>
        public List<alarm> dataList;

        public AlarmListAdapter(Context context, List<alarm> dataList)
        {
            this.context = context;
            this.dataList = dataList;
        }

        public override int ItemCount
        {
            get
            {
                return dataList.Count;
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var holderView = holder as MyView;
            try
            {
                holderView.PnrNumber.Text = ((MainActivity)MainActivity.Current).GetString(Resource.String.PNR_Number) + " # " + dataList[position].alarmpnr;
                holderView.TrainNameWithNumber.Text = dataList[position].train_number + " " + dataList[position].train_name;
                // Commas are removed for display, so an alarm time stored as day, date, month,
                // comma, year shows without the comma after the month; the ticket times get the
                // same treatment.
                holderView.AlarmTime.Text = dataList[position].alarm_time?.Replace(",", "");
                holderView.From.Text = dataList[position].from_station;
                holderView.To.Text = dataList[position].to_station;
                holderView.FromStationCode.Text = "(" + dataList[position].from_station_code + ")";
                holderView.ToStationCode.Text = "(" + dataList[position].to_station_code + ")";
                holderView.FromDateTime.Text = dataList[position].sourcetime?.Replace(",", "");
                holderView.ToDateTime.Text = dataList[position].destinationtime?.Replace(",", "");
                // Tag carries the bound position, which ShowAlert reads to find the item; a new
                // listener is attached on every bind, each with the same behaviour.
                holderView.Delete.Tag = position;
                holderView.Delete.SetOnClickListener(new PNRAlarmFragment.DeleteClcikListener());
            }
            catch (System.Exception ex)
            {
                // Any failure while filling the row is logged and the row keeps whatever was set
                // before it.
                NativeHelper.LogException("PNRAlarmListAdapter OnBindViewHolder", ex);
            }

        }

        /// <summary>
        /// Called only when no recycled row is available; the lookups happen once here so binding
        /// avoids repeated FindViewById calls.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View v = LayoutInflater.From(parent.Context).
            Inflate(Resource.Layout.alarm_list_item, parent, false);

            TextView pnrnumber = v.FindViewById<TextView>(Resource.Id.pnrnumber);
            TextView trainNameWithNumber = v.FindViewById<TextView>(Resource.Id.trainNameWithNumber);
            TextView alarmTime = v.FindViewById<TextView>(Resource.Id.alarmTime);
            TextView tvFrom = v.FindViewById<TextView>(Resource.Id.tvFrom);
            TextView tvTo = v.FindViewById<TextView>(Resource.Id.tvTo);
            ImageButton deleteButton = v.FindViewById<ImageButton>(Resource.Id.deleteBtn);
            TextView fromStationCode = v.FindViewById<TextView>(Resource.Id.fromStationCode);
            TextView toStationCode = v.FindViewById<TextView>(Resource.Id.toStationCode);
            TextView fromDateTime = v.FindViewById<TextView>(Resource.Id.fromDateTime);
            TextView todateTime = v.FindViewById<TextView>(Resource.Id.todateTime);
            ImageView imgRailType = v.FindViewById<ImageView>(Resource.Id.imgRailType);

            var vh = new MyView(v)
            {
                PnrNumber = pnrnumber,
                TrainNameWithNumber = trainNameWithNumber,
                AlarmTime = alarmTime,
                From = tvFrom,
                To = tvTo,
                Delete = deleteButton,
                FromStationCode = fromStationCode,
                ToStationCode = toStationCode,
                FromDateTime = fromDateTime,
                ToDateTime = todateTime,
                TrainType = imgRailType
            };
            return vh;
        }

        /// <summary>
        /// Holds a row's controls so they are found once per row rather than on every bind.
        /// </summary>
        public class MyView : RecyclerView.ViewHolder
        {

            public View mainview { get; set; }
            public TextView PnrNumber { get; set; }
            public TextView TrainNameWithNumber { get; set; }
            public TextView AlarmTime { get; set; }
            public TextView From { get; set; }
            public TextView FromStationCode { get; set; }
            public TextView ToStationCode { get; set; }
            public TextView FromDateTime { get; set; }
            public TextView ToDateTime { get; set; }
            public TextView To { get; set; }
            public TextView TravelDATE { get; set; }
            public ImageButton Delete { get; set; }
            public ImageView TrainType { get; set; }
            public MyView(View view) : base(view)
            {
                mainview = view;

            }

        }
    }
}
