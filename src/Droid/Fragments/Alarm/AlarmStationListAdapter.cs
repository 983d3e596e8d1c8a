/*
 * Rows of the station alarm list: the station, the distance at which the alarm rings and the time
 * the alarm was saved, with an edit and a delete button. Both buttons hand the row's AlarmInfo to
 * the IOnAlarmClick listener, which does the editing or deleting.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using RailApp.Helpers;

namespace RailApp.Droid.Fragments.Alarm
{
    /// <summary>
    /// Each row shows one AlarmInfo from dataList, and a row's edit or delete tap passes that
    /// AlarmInfo to the listener. The adapter neither changes the list nor removes rows itself.
    /// </summary>
    public class AlarmStationListAdapter : RecyclerView.Adapter
    {
        private Context context;
        /// <summary>
        /// This is the caller's own list object, not a copy, so ItemCount and the bindings read its
        /// current contents. The owner must still tell the RecyclerView about changes, or the rows
        /// shown go stale.
        /// </summary>
        public List<AlarmInfo> dataList;
        /// <summary>
        /// This stays null until SetOnAlarmClickListener is called. Taps before then do nothing,
        /// because both handlers call it with ?.
        /// </summary>
        private IOnAlarmClick onAlarmClick;

        public AlarmStationListAdapter(Context context, List<AlarmInfo> dataList)
        {
            this.context = context;
            this.dataList = dataList;
        }

        /// <summary>
        /// The click handlers read this field at tap time, so the listener may be set before or
        /// after the rows are created.
        /// </summary>
        public void SetOnAlarmClickListener(IOnAlarmClick onAlarmClick)
        {
            this.onAlarmClick = onAlarmClick;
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
            // The cast holds because OnCreateViewHolder only ever builds MyView holders.
            var holderView = holder as MyView;
            AlarmInfo alarm = dataList[position];
            holderView.StationName.Text = alarm.StationNameAndCode;
            // A Distance of 5, for example, shows as "5 km".
            holderView.Distance.Text = alarm.Distance + " km";
            holderView.SavedTime.Text = alarm.DateTime;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Passing false for attachToRoot lets the RecyclerView add the row itself, while
            // parent still supplies the layout params.
            View v = LayoutInflater.From(context).Inflate(Resource.Layout.alarm_station_item, parent, false);

            var vh = new MyView(v)
            {
                StationName = v.FindViewById<TextView>(Resource.Id.alarmStationRowName),
                Distance = v.FindViewById<TextView>(Resource.Id.alarmStationRowDistance),
                SavedTime = v.FindViewById<TextView>(Resource.Id.alarmStationRowTime),
                Edit = v.FindViewById<Button>(Resource.Id.alarmStationRowEdit),
                Delete = v.FindViewById<Button>(Resource.Id.alarmStationRowDelete)
            };
            // The holder's position is read at tap time, so a rebound row reports the alarm it
            // shows now.
            vh.Edit.Click += (sender, e) =>
            {
                // AdapterPosition is -1 (NO_POSITION) while the row is removed or awaiting layout.
                // The range check drops that case, and also a position the list no longer has
                // after shrinking.
                int pos = vh.AdapterPosition;
                if (pos >= 0 && pos < dataList.Count)
                {
                    onAlarmClick?.OnEditClick(dataList[pos]);
                }
            };
            vh.Delete.Click += (sender, e) =>
            {
                int pos = vh.AdapterPosition;
                if (pos >= 0 && pos < dataList.Count)
                {
                    onAlarmClick?.OnDeleteClick(dataList[pos]);
                }
            };
            return vh;
        }

        /// <summary>
        /// The row's views are looked up once in OnCreateViewHolder, so binding only sets their
        /// text.
        /// </summary>
        public class MyView : RecyclerView.ViewHolder
        {
            public View mainview { get; set; }
            public TextView StationName { get; set; }
            public TextView Distance { get; set; }
            public TextView SavedTime { get; set; }
            public Button Edit { get; set; }
            public Button Delete { get; set; }

            public MyView(View view) : base(view)
            {
                mainview = view;
            }
        }

        /// <summary>
        /// The listener decides what edit and delete mean, including any change to dataList and the
        /// notification of the adapter.
        /// </summary>
        public interface IOnAlarmClick
        {
            void OnEditClick(AlarmInfo alarm);
            void OnDeleteClick(AlarmInfo alarm);
        }
    }
}
