/*
 * Lists alternative metro journeys, one card per entry in MetroRootObject.Data, each showing fare,
 * travel time, interchange count and stop count. Each bind rebuilds the card's inner station list
 * from scratch and inflates a small row per stop. It keeps only the first and last stops,
 * interchanges and stops that carry a direction, so a long route shrinks to its key points. A tap
 * on a card's stop area is passed as the card's adapter position to the IOnRecyclerItemClick
 * registered through SetOnRecyclerItemClickListener. That registration must happen before the
 * first tap.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Java.Lang;
using RailApp.Services;

namespace RailApp.Droid.Fragments.Metro
{
    class MetroTrainRouteAdapter : RecyclerView.Adapter
    {
        Context context;
        /// <summary>
        /// Search result whose Data list gives one card per journey option.
        /// </summary>
        MetroRootObject MetroRootDate;
        int listPosition;

        public MetroTrainRouteAdapter(Context context, MetroRootObject MetroRootDate)
        {
            this.context = context;
            this.MetroRootDate = MetroRootDate;
        }
        public override int ItemCount => MetroRootDate.Data.Count;
        /// <summary>
        /// Receiver of card taps; it stays null until SetOnRecyclerItemClickListener is called.
        /// </summary>
        IOnRecyclerItemClick onItemClick;
        public void SetOnRecyclerItemClickListener(IOnRecyclerItemClick iOnClickListener)
        {
            this.onItemClick = iOnClickListener;
        }

        /// <summary>
        /// Callback contract for the screen that hosts this list; position is the index into
        /// MetroRootDate.Data.
        /// </summary>
        public interface IOnRecyclerItemClick
        {
            void OnItemClicked(int position);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            MyView myHolder = holder as MyView;
            listPosition = position;
            bool isMetroStaionStop = false;
            bool isMetroStaionTowards = false;
            try
            {
                // Fare, time, junction count and stop count are written as plain Convert.ToString
                // text with no formatting.
                myHolder.rupeeTextView.Text = (System.Convert.ToString(MetroRootDate.Data[position].TotalFare));
                myHolder.minTextView.Text = (System.Convert.ToString(MetroRootDate.Data[position].time));
                myHolder.interchangeTextView.Text = (System.Convert.ToString(MetroRootDate.Data[position].Junctions));
                myHolder.StationTextView.Text = (System.Convert.ToString(MetroRootDate.Data[position].Stops));

                // A recycled card still holds the stop rows of the journey it showed before. They
                // must be removed here, or the new journey's stops would be appended after them.
                myHolder.StationsContinorLayout.RemoveAllViews();

                for (int j = 0; j < MetroRootDate.Data[position].Route.Count; j++)
                {
                    // Inflated with no parent, so the row is not attached until AddView below,
                    // which happens only for rows that pass the filter.
                    View view2 = LayoutInflater.FromContext(context).Inflate(Resource.Layout.row_metro_train_stops, null);
                    ImageView metroFlag = (ImageView)view2.FindViewById<ImageView>(Resource.Id.metroFlagMidStations);
                    TextView traingColorTextView2 = (TextView)view2.FindViewById<TextView>(Resource.Id.traingColorTextView);
                    TextView stationNameTextView = (TextView)view2.FindViewById<TextView>(Resource.Id.stationNameTextView);
                    TextView towardsTextView2 = (TextView)view2.FindViewById<TextView>(Resource.Id.towardsTextView);
                    View dividerViewStationLayout = view2.FindViewById<View>(Resource.Id.dividerViewStationLayout);
                    // The last stop of the route is always kept, so hiding its divider leaves no
                    // trailing line under the card's final row.
                    if (j == MetroRootDate.Data[position].Route.Count - 1)
                    {
                        dividerViewStationLayout.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        dividerViewStationLayout.Visibility = ViewStates.Visible;
                    }
                    // Interchanges get the newline dot; for the first or last stop this is
                    // replaced below by the green or red dot.
                    if (MetroRootDate.Data[position].Route[j].IsChange)
                    {

                        metroFlag.SetImageResource(Resource.Drawable.newline_dot);

                    }
                    // Key stops are the first, the last and interchanges, and only these get a
                    // name and a ColorCode bar. For example, a route A, B, C, D where only C has
                    // IsChange yields rows for A, C and D. B appears only if it has an EndPoint.
                    if (j == 0 || j == MetroRootDate.Data[position].Route.Count - 1 || MetroRootDate.Data[position].Route[j].IsChange)
                    {
                      
                        if (j == 0)
                        {
                            stationNameTextView.SetTextColor(context.Resources.GetColor(Resource.Color.colorGreen));
                            metroFlag.SetImageResource(Resource.Drawable.green_dot);
                        }
                        else if (j == MetroRootDate.Data[position].Route.Count - 1)
                        {
                            stationNameTextView.SetTextColor(context.Resources.GetColor(Resource.Color.colorRed));
                            metroFlag.SetImageResource(Resource.Drawable.red_dot);
                        }
                        stationNameTextView.Text = MetroRootDate.Data[position].Route[j].StopName;
                        traingColorTextView2.SetBackgroundColor(Android.Graphics.Color.ParseColor(MetroRootDate.Data[position].Route[j].ColorCode));
                        isMetroStaionStop = true;
                    }
                    else
                    {
                        isMetroStaionStop = false;
                    }
                    // A stop with a non-empty EndPoint also earns a row, showing the MetroTowards
                    // text plus the end point, even when it is not a key stop.
                    if (MetroRootDate.Data[position].Route[j].EndPoint != "" )
                    {
                        towardsTextView2.Text =
                            context.Resources.GetString(Resource.String.MetroTowards) + MetroRootDate.Data[position].Route[j].EndPoint;
                        isMetroStaionTowards = true;
                    }else
                    {
                        isMetroStaionTowards = false;
                    }

                    // Both flags are reassigned on every pass, so this test depends only on stop
                    // j. Junction stops swap their bar to JuncColorCode, replacing any ColorCode
                    // set above.
                    if (isMetroStaionStop || isMetroStaionTowards)
                    {
                        if (MetroRootDate.Data[position].Route[j].IsJunction)
                        {
                            traingColorTextView2.SetBackgroundColor(Android.Graphics.Color.ParseColor(MetroRootDate.Data[position].Route[j].JuncColorCode));
                        }
                        myHolder.StationsContinorLayout.AddView(view2);
                    }

                }

            }
            catch (System.Exception)
            {
            }

        }
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // The card layout holds the summary fields and the StationsContinorLayout that
            // OnBindViewHolder fills with stop rows.
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.row_metro_train_list, parent, false);
            TextView rupeeTextView = itemView.FindViewById<TextView>(Resource.Id.rupeeTextView);
            TextView minTextView = itemView.FindViewById<TextView>(Resource.Id.minTextView);
            TextView interchangeTextView = itemView.FindViewById<TextView>(Resource.Id.interchangeTextView);
            TextView StationTextView = itemView.FindViewById<TextView>(Resource.Id.StationTextView);
            LinearLayout StationsContinorLayout = itemView.FindViewById<LinearLayout>(Resource.Id.StationsContinorLayout);
            ImageView metroFlag = itemView.FindViewById<ImageView>(Resource.Id.metroFlagMidStations);
            TextView traingColorTextView = itemView.FindViewById<TextView>(Resource.Id.traingColorTextView);
            TextView stationNameTextView = itemView.FindViewById<TextView>(Resource.Id.stationNameTextView);
            TextView towardsTextView = itemView.FindViewById<TextView>(Resource.Id.towardsTextView);

            MyView myView = new MyView(itemView)
            {
                rupeeTextView = rupeeTextView,
                minTextView = minTextView,
                interchangeTextView = interchangeTextView,
                StationTextView = StationTextView,
                StationsContinorLayout = StationsContinorLayout,
                metroFlag = metroFlag,
                traingColorTextView = traingColorTextView,
                stationNameTextView = stationNameTextView,
                towardsTextView = towardsTextView
            };

            LinearLayout stopLayout = itemView.FindViewById<LinearLayout>(Resource.Id.stopLayout);
            

            // The handler is attached once per holder and reads AdapterPosition at tap time. It
            // therefore reports the card's current position even after the holder has been rebound
            // to another journey.
            stopLayout.Click += async (s, args) =>
                {
                    onItemClick.OnItemClicked(myView.AdapterPosition);
                };

            return myView;
        }
        /// <summary>
        /// Holder for one journey card; its properties are set by OnCreateViewHolder.
        /// </summary>
        public class MyView : RecyclerView.ViewHolder
        {
            public View mainview { get; set; }
            public TextView rupeeTextView { get; set; }
            public TextView minTextView { get; set; }
            public TextView interchangeTextView { get; set; }
            public TextView StationTextView { get; set; }
            public LinearLayout StationsContinorLayout { get; set; }
            public ImageView metroFlag { get; set; }
            public TextView traingColorTextView { get; set; }
            public TextView stationNameTextView { get; set; }
            public TextView towardsTextView { get; set; }

            public MyView(View view) : base(view)
            {
                mainview = view;
            }
        }
    }
}
