/*
 * Binds partially cancelled trains to cards and opens a train's route when its card is tapped.
 * OnCreateViewHolder inflates a card and caches its text views in a ViewHolder; OnBindViewHolder
 * fills them from trainList and stores the row index in the card's Tag. The adapter is its own
 * click listener: OnClick reads the Tag back, asks for the route of that train number and, on
 * success, opens the route screen with the raw reply.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using RailApp.Droid.Fragments;
using RailApp.Droid.Fragments.Route;
using RailApp.Helpers;
using RailApp.Services;
using static Android.Views.View;

namespace RailApp.Droid.Fragments.TrainCancelled
{

    /// <summary>
    /// Holds the list it is given; the fragment creates a new adapter for every new or filtered
    /// list instead of changing this one.
    /// </summary>
    public class PartiallyCancelledAdapter : RecyclerView.Adapter, IOnClickListener
    {
        List<DivertedTrainList> trainList;
        public PartiallyCancelledAdapter(List<DivertedTrainList> trainList)
        {
            this.trainList = trainList;
        }

        // Get total # of items
        public override int ItemCount
        {
            // A null list, which the fragment passes when a day has no trains, counts as zero
            // rows.
            get { return trainList == null ? 0 : trainList.Count; }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var viewHolder = holder as ViewHolder;

            try
            {

                // e.g. number "12345" and name "City Express" show as "12345 City Express".
                viewHolder.TrainNumberWithName.Text = trainList[position].TrainNumber + " " + trainList[position].TrainName;
                viewHolder.Source.Text = trainList[position].Source;
                viewHolder.Destination.Text = trainList[position].Destination;
                viewHolder.StartTime.Text = trainList[position].Time;
                // The shared row layout carries diverted labels, so they are overwritten with
                // cancellation wording on every bind.
                viewHolder.DivertedFromLable.Text = "Cancelled From";
                viewHolder.DivertedToLable.Text = "Cancelled To";
                viewHolder.DivertedFrom.Text = trainList[position].CancledFrom;
                viewHolder.DivertedTo.Text = trainList[position].CancledTo;
                // The position is stored on the card so OnClick can find the train; it indexes the
                // list this adapter holds, which is the filtered list while a search is active.
                viewHolder.Card_View.Tag = position;
                viewHolder.Card_View.SetOnClickListener(this);

            }
            catch (Exception e)
            {
                // A failed bind is only printed, and that row is left partly filled.
                Console.WriteLine(e);

            }

        }

        // Create a new view and view holder to display a data for
        // an indvidual item

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // attachToRoot is false because RecyclerView attaches the view itself; parent is still
            // passed so the layout params are taken from it.
            Android.Views.View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.train_menu_old_new, parent, false);
            TextView TrainNumberWithName = itemView.FindViewById<TextView>(Resource.Id.txtTrainName);
            TextView Source = itemView.FindViewById<TextView>(Resource.Id.txtSource);
            TextView Destination = itemView.FindViewById<TextView>(Resource.Id.txtDestination);
            TextView StartTime = itemView.FindViewById<TextView>(Resource.Id.txtStartTime);
            TextView DivertedFrom = itemView.FindViewById<TextView>(Resource.Id.txtDivertedsource);
            TextView DivertedTo = itemView.FindViewById<TextView>(Resource.Id.txtDivertedDestination);
            CardView Card_View = itemView.FindViewById<CardView>(Resource.Id.card_view);
            TextView DivertedToLable = itemView.FindViewById<TextView>(Resource.Id.txtDivertedDestinationLable);
            TextView DivertedFromLable = itemView.FindViewById<TextView>(Resource.Id.txtDivertedsourceLable);
 
            // Views are looked up once per holder, so binding does not search the view tree again.
            ViewHolder viewHolder = new ViewHolder(itemView) { TrainNumberWithName = TrainNumberWithName, Source = Source, Destination = Destination, StartTime = StartTime, DivertedFrom= DivertedFrom , DivertedTo= DivertedTo , Card_View= Card_View,DivertedFromLable= DivertedFromLable, DivertedToLable= DivertedToLable
            };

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
            public CardView Card_View { get; set; }
            public TextView DivertedFromLable { get; set; }
            public TextView DivertedToLable { get; set; }
             
            public ViewHolder(View mainview) : base(mainview)
            {
                Mainview = mainview;
            }
        }

        public void OnClick(View v)
        {
            // Only the card id opens a route; clicks from any other view are ignored.
            switch (v.Id)
            {
                case Resource.Id.card_view:
                    goToRouteAsync(v);
                    break;

            }
        }
        private async void goToRouteAsync(View v)
        {
            // OnBindViewHolder sets Tag to an int position, so the round trip through its string
            // form gives that index back.
            int tag = Convert.ToInt32(v.Tag?.ToString() ?? "");
            string trainNo = trainList[tag].TrainNumber;
            // Disabling the card stops further taps from starting more requests until this one
            // finishes.
            v.Enabled = false;
            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressbar).Visibility = ViewStates.Visible;
            try
            {
            var result = await NativeHelper.processCall(156, trainNo);
            var RouteResults = JsonConvert.DeserializeObject<RouteObjects>(result);
            if (RouteResults.Status)
            {
                Bundle bundle = new Bundle();
                // The route screen gets the raw JSON reply under "route_data", not the parsed
                // object.
                bundle.PutString("route_data", result);
                MainActivity.bringFragment(MainActivity.Current, RouteResultList.newInstance(bundle), true, null);
            }
            else
            {
                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressbar).Visibility = ViewStates.Gone;
                NativeHelper.ShowToast(RouteResults.Message);
            }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressbar).Visibility = ViewStates.Gone;
                NativeHelper.ShowToast(MainActivity.Current.GetString(Resource.String.anyError));
            }
            // Reached once the reply is handled or has failed, so the card can be tapped again.
            v.Enabled = true;
        }
    }
}
