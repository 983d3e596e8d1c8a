/*
 * Lists the trains searched recently under a train search field, one popular_trains row per saved
 * PopularTrains entry: the train number and name in the middle, its start and end stations on the
 * sides. A tap on a row hides the keyboard opened from the host screen and hands the train to the
 * host through IOnRecyclerButtonClick.OnHistoryClick, so the host can fill its field with it.
 */
using System.Collections.Generic;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using RailApp.Droid.Fragments.Utility;
using RailApp.Helpers;

namespace RailApp.Droid.Adapters
{
    public class TrainsHistoryAdaper : RecyclerView.Adapter
    {
        private List<PopularTrains> trainsList;
        private MainActivity activity;
        /// <summary>
        /// Root view of the host screen; its search field may still hold the keyboard when a row
        /// is tapped.
        /// </summary>
        private View hostView;
        private IOnRecyclerButtonClick onRecyclerButtonClick;

        public TrainsHistoryAdaper(List<PopularTrains> trainsList, MainActivity activity, View hostView)
        {
            this.trainsList = trainsList;
            this.activity = activity;
            this.hostView = hostView;
        }

        public void SetOnRecyclerButtonClickListener(IOnRecyclerButtonClick onRecyclerButtonClick)
        {
            this.onRecyclerButtonClick = onRecyclerButtonClick;
        }

        public override int ItemCount
        {
            get
            {
                return trainsList.Count;
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var holderView = holder as MyView;
            var train = trainsList[position];
            holderView.Source.Text = train.Starts;
            holderView.TrainName.Text = train.TrainNo + " " + train.TrainName;
            holderView.Destination.Text = train.Ends;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View v = LayoutInflater.From(activity).Inflate(Resource.Layout.popular_trains, parent, false);

            var vh = new MyView(v)
            {
                Source = v.FindViewById<TextView>(Resource.Id.popular_departure),
                TrainName = v.FindViewById<TextView>(Resource.Id.popular_source),
                Destination = v.FindViewById<TextView>(Resource.Id.popular_arrival)
            };
            // The holder's current position is read at tap time, so a rebound row reports the
            // train it shows now.
            v.Click += (sender, e) =>
            {
                int pos = vh.AdapterPosition;
                if (pos < 0 || pos >= trainsList.Count)
                {
                    return;
                }
                KeyboardUtils.HideKeyboard(hostView);
                onRecyclerButtonClick?.OnHistoryClick(trainsList[pos]);
            };
            return vh;
        }

        public class MyView : RecyclerView.ViewHolder
        {
            public View mainview { get; set; }
            public TextView Source { get; set; }
            public TextView TrainName { get; set; }
            public TextView Destination { get; set; }

            public MyView(View view) : base(view)
            {
                mainview = view;
            }
        }

        /// <summary>
        /// Implemented by the screens that show the list: a tapped row arrives in OnHistoryClick.
        /// </summary>
        public interface IOnRecyclerButtonClick
        {
            void OnHistoryClick(PopularTrains data);
            void OnDeleteClick();
        }
    }
}
