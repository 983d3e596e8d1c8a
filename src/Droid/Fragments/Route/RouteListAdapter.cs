/*
 * Binds a train's route into a list, one row per stop in RouteObjects.Data.RouteListObjectsList.
 * OnCreateViewHolder looks up each row's views once and stores them in MyView; OnBindViewHolder
 * then fills in the station name, distance, scheduled arrival and departure, halt and platform.
 * The first and last rows are styled differently from the rest, and the delay and expected-time
 * labels are always hidden, so only scheduled times show.
 */
using Android.Support.V7.Widget;
using Android.Content;
using Android.Views;
using Android.Widget;
using RailApp.Services;
using RailApp.Droid;
using System;
using Android.Util;
using Android.Preferences;
using RailApp.Helpers;
using Android.Text;
using Android.Graphics;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using System.Collections.Concurrent;
using Android.Graphics.Drawables;

using RailApp.Services.Models;
using Newtonsoft.Json;

namespace RailApp.Droid.Fragments.Route
{
    class RouteListAdapter : Android.Support.V7.Widget.RecyclerView.Adapter
    {
        Context context;
        /// <summary>
        /// Count and binding both read this object's Data list directly, so the list should not
        /// change without the adapter being notified.
        /// </summary>
        private RouteObjects routeListObjectsList;
        public RouteListAdapter(Context context, RouteObjects routeListObjectsList)
        {
            this.context = context;
            this.routeListObjectsList = routeListObjectsList;
        }

        /// <summary>
        /// Caches every view of a route row so that binding avoids repeated lookups.
        /// </summary>
        public class MyView : Android.Support.V7.Widget.RecyclerView.ViewHolder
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

        public override int ItemCount
        {
            get
            {
                // Throws if Data or its list is null; an empty list shows no rows.
                return routeListObjectsList.Data.RouteListObjectsList.Count;
            }
        }
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            MyView view = holder as MyView;

            try
            {
                // The name is lowered first because ToTitleCase leaves all-capital words
                // unchanged, so "NEW DELHI" becomes "New Delhi" under fixed en-US rules.
                System.Globalization.TextInfo ti = new System.Globalization.CultureInfo("en-US", false).TextInfo;
                view.stationNameTextView.Text = ti.ToTitleCase(routeListObjectsList.Data.RouteListObjectsList[position].StationName.ToLower());
                //distance
                view.TrainStatusView.SetImageResource(Resource.Drawable.train_distance_icon);

                // Distance
                view.distanceTextView.Text = Convert.ToString(routeListObjectsList.Data.RouteListObjectsList[position].Distance) + " KM";

                // Dealys
                
                    view.delayTextView.Visibility = ViewStates.Gone;
               

                // Hiding the expected labels leaves only the scheduled arrival and departure times
                // on screen.
                view.TextViewExpectedLabel.Visibility = ViewStates.Gone;
                view.schArrival.Text = routeListObjectsList.Data.RouteListObjectsList[position].ArrivalTime;

                // Both branches set the typeface because holders are recycled; without the Normal
                // branch, a holder first used for the opening stop would keep a bold arrival time
                // on other stops.
                if (position == 0)
                {
                    Typeface _newTf = Typeface.Create("sans-serif-light", TypefaceStyle.Bold);

                    view.schArrival.Typeface = _newTf;
                }
                else
                {
                    Typeface _newTf = Typeface.Create("sans-serif-light", TypefaceStyle.Normal);

                    view.schArrival.Typeface = _newTf;
                }

                view.expDepLabel.Visibility = ViewStates.Gone;
                view.schDeparture.Text = routeListObjectsList.Data.RouteListObjectsList[position].DepartureTime;

                // The last stop shows its departure in bold and hides both connector lines, since
                // no stop follows it; other rows set the lines visible again for the same
                // recycling reason.
                if (position == routeListObjectsList.Data.RouteListObjectsList.Count - 1)
                {
                    Typeface _newTf = Typeface.Create("sans-serif-light", TypefaceStyle.Bold);

                    view.schDeparture.Typeface = _newTf;

                    view.Line1.Visibility = ViewStates.Gone;
                    view.Line2.Visibility = ViewStates.Gone;
                }
                else
                {
                    Typeface _newTf = Typeface.Create("sans-serif-light", TypefaceStyle.Normal);

                    view.schDeparture.Typeface = _newTf;
                    view.Line1.Visibility = ViewStates.Visible;
                    view.Line2.Visibility = ViewStates.Visible;
                }

                // A halt of exactly "0" is shown as "-"; any other value gets " m" appended, so
                // "5" becomes "5 m".
                if (routeListObjectsList.Data.RouteListObjectsList[position].HaltTime == "0")
                {
                    view.Halt.Text = "-";
                }
                else
                {
                    view.Halt.Text = routeListObjectsList.Data.RouteListObjectsList[position].HaltTime + " m";
                }
                // A non-empty platform such as "3" is shown as "PF(3)".
                if (routeListObjectsList.Data.RouteListObjectsList[position].PlatForm != "")
                {
                    view.platformNo.Text = "PF(" + routeListObjectsList.Data.RouteListObjectsList[position].PlatForm + ")";
                }
                else
                {
                    view.platformNo.Text = "";
                }

            }
            catch (Exception e)
            {
                // Any failure is logged under the "Exc" tag and leaves the row partly bound rather
                // than stopping the list.
                Log.Info("Exc", e.ToString());
            }
        }

        /// <summary>
        /// The row is inflated without being attached to parent, because RecyclerView attaches it
        /// itself.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.Row_route_list_view, parent, false);

            TextView stationNameTextView = itemView.FindViewById<TextView>(Resource.Id.stationNameTextView);
            TextView distanceTextView = itemView.FindViewById<TextView>(Resource.Id.distanceTextView);
            TextView delayTextView = itemView.FindViewById<TextView>(Resource.Id.delayTextView);
            TextView expArrival = itemView.FindViewById<TextView>(Resource.Id.expArrival);
            TextView schArrival = itemView.FindViewById<TextView>(Resource.Id.schArrival);
            TextView expDeparture = itemView.FindViewById<TextView>(Resource.Id.expDeparture);
            TextView schDeparture = itemView.FindViewById<TextView>(Resource.Id.schDeparture);
            TextView Halt = itemView.FindViewById<TextView>(Resource.Id.qurterTextView);
            TextView platformNo = itemView.FindViewById<TextView>(Resource.Id.platformNo);
            TextView TextViewExpectedLabel = itemView.FindViewById<TextView>(Resource.Id.ExpectedLabel);
            TextView ScheduledLabel = itemView.FindViewById<TextView>(Resource.Id.ScheduledLabel);
            ImageView TrainStatusView = itemView.FindViewById<ImageView>(Resource.Id.imageView);
            View CurrentLocationView = itemView.FindViewById<View>(Resource.Id.currentLocationBackground);
            TextView expDepLabel = itemView.FindViewById<TextView>(Resource.Id.expDepIndicator);
            TextView expSchLabel = itemView.FindViewById<TextView>(Resource.Id.expSchIndicator);

            View line1 = itemView.FindViewById<View>(Resource.Id.line1);
            View line2 = itemView.FindViewById<View>(Resource.Id.line2);

            // Every looked-up view is handed to the holder here; any view left unassigned would be
            // null when OnBindViewHolder uses it.
            return new MyView(itemView) { stationNameTextView = stationNameTextView, distanceTextView = distanceTextView, delayTextView = delayTextView, expArrival = expArrival, schArrival = schArrival, expDeparture = expDeparture, schDeparture = schDeparture, Halt = Halt, platformNo = platformNo, TextViewExpectedLabel = TextViewExpectedLabel, ScheduledLabel = ScheduledLabel, TrainStatusView = TrainStatusView, CurrentLocationView = CurrentLocationView, Line1 = line1, Line2 = line2, expSchLabel= expSchLabel, expDepLabel= expDepLabel };
        }
    }
}
