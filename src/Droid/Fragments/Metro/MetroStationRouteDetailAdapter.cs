/*
 * Shows every stop of one metro journey as a vertical list, one row per entry in the journey's
 * Route. OnCreateViewHolder inflates a stop row and keeps its views in MyView. OnBindViewHolder
 * then colours the line bar, names the stop, adds the direction text and marks the first, last and
 * interchange stops with coloured dots. The adapter only reads the MetroDatum it was given.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Java.Lang;
using RailApp.Services;

namespace RailApp.Droid.Fragments.Metro
{
    class MetroStationRouteDetailAdapter : RecyclerView.Adapter
    {
        Context context;
        /// <summary>
        /// Journey whose Route list supplies both the row count and the data of each row.
        /// </summary>
        MetroDatum MetroData;

        int listPosition;

        public MetroStationRouteDetailAdapter(Context context, MetroDatum MetroData)
        {
            this.context = context;
            this.MetroData = MetroData;
        }
        /// <summary>
        /// Route must be non-null; there is one row per stop.
        /// </summary>
        public override int ItemCount => MetroData.Route.Count;
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            MyView myHolder = holder as MyView;
            this.listPosition = position;
            try
            {
                // The flag is hidden first because rows are recycled; the branches below turn it
                // back on only for the first, last and interchange stops.
                myHolder.flagTrainButton.Visibility = ViewStates.Gone;
                // Junction stops take their bar colour from JuncColorCode and other stops from
                // ColorCode. Both must be strings Color.ParseColor accepts, such as "#RRGGBB". An
                // unparsable string throws, the catch below absorbs it, and the rest of the row
                // stays unbound.
                if (!MetroData.Route[position].IsJunction)
                {
                    myHolder.trainColorButton.SetBackgroundColor(Android.Graphics.Color.ParseColor(MetroData.Route[position].ColorCode));
                }
                else
                {
                    myHolder.trainColorButton.SetBackgroundColor(Android.Graphics.Color.ParseColor(MetroData.Route[position].JuncColorCode));
                }

                myHolder.stationNameTextView.Text = MetroData.Route[position].StopName ?? "";
                
                // Only a non-empty EndPoint sets this text, as the MetroTowards string resource
                // followed by the end point. The towards text is cleared otherwise, and also in the
                // plain-stop branch below.
                if (MetroData.Route[position].EndPoint !="")
                {
                    myHolder.towardsstation.Text = context.Resources.GetString(Resource.String.MetroTowards)+ MetroData.Route[position].EndPoint;
                }
                else
                {
                    myHolder.towardsstation.Text = "";
                }

                if (MetroData.Route[position] != null)
                {
                    string junctionStationName = MetroData.Route[position].JuncColor;
                    // Position picks the marker. For a five-stop route, row 0 gets a green dot and
                    // a green name, and row 4 gets a red dot and a red name. Rows 1 to 3 get a
                    // blue dot if IsChange is set; otherwise they get no dot, black text and no
                    // direction text.
                    if (position == 0)
                    {
                        myHolder.flagTrainButton.Visibility = ViewStates.Visible;
                        myHolder.flagTrainButton.SetBackgroundResource(Resource.Drawable.green_dot);
                        myHolder.stationNameTextView.SetTextColor(context.Resources.GetColor(Resource.Color.colorGreen));
                    }
                    else if (position == MetroData.Route.Count - 1)
                    {
                        myHolder.flagTrainButton.Visibility = ViewStates.Visible;
                        myHolder.flagTrainButton.SetBackgroundResource(Resource.Drawable.red_dot);
                        myHolder.stationNameTextView.SetTextColor(Android.Graphics.Color.Red);
                    }
                    else if (MetroData.Route[position].IsChange)
                    {
                        myHolder.flagTrainButton.Visibility = ViewStates.Visible;
                        myHolder.flagTrainButton.SetBackgroundResource(Resource.Drawable.blue_dot);
                    }
                    else
                    {
                        myHolder.flagTrainButton.Visibility = ViewStates.Gone;
                        myHolder.stationNameTextView.SetTextColor(Android.Graphics.Color.Black);
                        myHolder.towardsstation.Text = "";
                    }
                    // The divider separates rows, so only the final stop has none.
                    if (position == MetroData.Route.Count - 1) { 
                        myHolder.dividerView.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        myHolder.dividerView.Visibility = ViewStates.Visible;
                    }
                }


            }
            catch (System.Exception)
            {
            }
        }
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // attachToRoot is false because RecyclerView adds the row itself; the parent is still
            // passed so the row's layout params are resolved.
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.row_metro_station_stops, parent, false);
            TextView stationNameTextView = itemView.FindViewById<TextView>(Resource.Id.stationNameTextView);
            TextView flagTrainButton = itemView.FindViewById<TextView>(Resource.Id.flagTrainButton);
            TextView trainColorButton = itemView.FindViewById<TextView>(Resource.Id.trainColorButton);
            TextView towardsstation = itemView.FindViewById<TextView>(Resource.Id.towardsstation);
            View dividerView = itemView.FindViewById<View>(Resource.Id.dividerView);

            // Views are looked up once here and kept in the holder, so binding a recycled row
            // needs no FindViewById calls.
            MyView myView = new MyView(itemView)
            {
                stationNameTextView = stationNameTextView,
                flagTrainButton = flagTrainButton,
                trainColorButton = trainColorButton,
                towardsstation = towardsstation,
                dividerView = dividerView
            };
            return myView;
        }
        /// <summary>
        /// Holder for one stop row; its properties are filled by OnCreateViewHolder, not by the
        /// constructor.
        /// </summary>
        public class MyView : RecyclerView.ViewHolder
        {
            public View mainview { get; set; }
            public TextView stationNameTextView { get; set; }
            public TextView flagTrainButton { get; set; }
            public TextView trainColorButton { get; set; }
            public TextView towardsstation { get; set; }
            public View dividerView { get; set; }


            public MyView(View view) : base(view)
            {
                mainview = view;
            }
        }
    }
}
