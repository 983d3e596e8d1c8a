/*
 * Binds diverted trains to display-only cards, using the same row layout as the partially
 * cancelled list. OnCreateViewHolder inflates a card, hides its imgArraow view and caches the text
 * views in a ViewHolder; OnBindViewHolder copies the train at each position into them. No click
 * listener is attached, so rows do not open anything.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using RailApp.Helpers;
using RailApp.Services;

namespace RailApp.Droid.Fragments.TrainCancelled
{

    public class TrainsDiverteddAdapter: RecyclerView.Adapter
    {
        List<DivertedTrainList> trainList;
        public TrainsDiverteddAdapter(List<DivertedTrainList> trainList)
        {
            this.trainList = trainList;
        }

        // Get total # of items
        public override int ItemCount
        {
            // A null list, which TrainsDiverted passes for a day without trains, gives zero rows.
            get { return trainList == null ? 0 : trainList.Count; }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var viewHolder  = holder as ViewHolder;


            try
            {
                // Number and name share one line, e.g. "16031" and "Coast Mail" show as "16031
                // Coast Mail".
                viewHolder.TrainNumberWithName.Text = trainList[position].TrainNumber + " " + trainList[position].TrainName;
                viewHolder.Source.Text = trainList[position].Source;
                viewHolder.Destination.Text = trainList[position].Destination;
                viewHolder.StartTime.Text = trainList[position].Time;
                // The CancledFrom and CancledTo values fill the diverted-from and diverted-to
                // views; the labels keep the text from the row layout.
                viewHolder.DivertedFrom.Text = trainList[position].CancledFrom;
                viewHolder.DivertedTo.Text = trainList[position].CancledTo;
            }
            catch (Exception e)
            {
                // A failed bind is printed and logged, and that row stays partly filled.
                Console.WriteLine(e);
                NativeHelper.LogException("DivertedTrainsAdapter OnBindViewHolder",e);
            }

        }

        // Create a new view and view holder to display a data for
        // an indvidual item

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // attachToRoot is false because RecyclerView adds the view itself.
            Android.Views.View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.train_menu_old_new, parent, false);
            TextView TrainNumberWithName = itemView.FindViewById<TextView>(Resource.Id.txtTrainName);
            TextView Source = itemView.FindViewById<TextView>(Resource.Id.txtSource);
            TextView Destination = itemView.FindViewById<TextView>(Resource.Id.txtDestination);
            TextView StartTime = itemView.FindViewById<TextView>(Resource.Id.txtStartTime);
            TextView DivertedFrom = itemView.FindViewById<TextView>(Resource.Id.txtDivertedsource);
            TextView DivertedTo = itemView.FindViewById<TextView>(Resource.Id.txtDivertedDestination);
            // Hidden on every row; this adapter sets no click listener.
            itemView.FindViewById<ImageView>(Resource.Id.imgArraow).Visibility =  ViewStates.Gone;
            // Lookups happen once per holder, so binding reuses the cached views.
            ViewHolder viewHolder = new ViewHolder(itemView) { TrainNumberWithName = TrainNumberWithName, Source = Source, Destination = Destination, StartTime = StartTime ,
                DivertedFrom= DivertedFrom , DivertedTo = DivertedTo};

            return viewHolder;

        }
        public class ViewHolder : RecyclerView.ViewHolder
        {
            public int position;
            public View Mainview { get; set; }
            public TextView TrainNumberWithName { get; set; }
            public TextView Source { get; set; }
            public TextView Destination { get; set; }
            public TextView StartTime { get; set; }
            public TextView DivertedFrom { get; set; }
            public TextView DivertedTo { get; set; }
            public ViewHolder(View mainview) : base(mainview)
            {
                Mainview = mainview;
            }
        }
    }
}
