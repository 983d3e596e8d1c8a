/*
 * Binds each stop of a route response to one RecyclerView row showing the station name and code,
 * arrival, departure, halt and distance. OnCreateViewHolder inflates a row and looks up its views
 * once into a MyView holder. OnBindViewHolder then fills that holder for a position, marking the
 * first and last stops.
 */
using Android.Content;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using RailApp.Services;

namespace RailApp.Droid.Fragments.Route
{
    class ResultListAdapter : RecyclerView.Adapter
    {
        Context context;
        RouteObjects response;
        public ResultListAdapter(Context context, RouteObjects routeListObjectsList)
        {
            this.context = context;
            this.response = routeListObjectsList;
        }
        /// <summary>
        /// The count is read from the response on every call, so the response must carry data and a
        /// stop list.
        /// </summary>
        public override int ItemCount => response.Data.RouteListObjectsList.Count;
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            MyView view = holder as MyView;
            view.Title.Text = response.Data.RouteListObjectsList[position].StationName + " (" + response.Data.RouteListObjectsList[position].StationCode + ")";
            // Rows are recycled, so each branch sets both the typeface and the flag. The first row
            // gets a bold arrival and the start flag, and every other row resets to normal and
            // hides it. Example with 5 stops: position 0 is bold on arrival and position 4 is bold
            // on departure; with one stop, both apply to the same row.
            if(position==0)
            {
                Typeface tf = Typeface.Create("sans-serif-light", TypefaceStyle.Bold);
                view.Arr.Typeface = tf;
                view.StartFlag.Visibility = ViewStates.Visible;
                
            }
            else {
                Typeface tf = Typeface.Create("sans-serif-light", TypefaceStyle.Normal);
                view.Arr.Typeface = tf;
                view.StartFlag.Visibility = ViewStates.Gone;
            }
                view.Arr.Text = response.Data.RouteListObjectsList[position].ArrivalTime;
            // The same reset rule applies to the departure field and the end flag for the last
            // position.
            if (position == response.Data.RouteListObjectsList.Count-1)
            {
                Typeface tf = Typeface.Create("sans-serif-light", TypefaceStyle.Bold);
                view.Dep.Typeface = tf;
                view.EndFlag.Visibility = ViewStates.Visible;

            }
            else
            {
                Typeface tf = Typeface.Create("sans-serif-light", TypefaceStyle.Normal);
                view.Dep.Typeface = tf;
                view.EndFlag.Visibility = ViewStates.Gone;
            }
            view.Dep.Text = response.Data.RouteListObjectsList[position].DepartureTime;
            view.Halt.Text = response.Data.RouteListObjectsList[position].HaltTime;
            view.Dist.Text = response.Data.RouteListObjectsList[position].Distance;
        }
        /// <summary>
        /// The row's views are found once here and kept in the holder, so binding does no view
        /// lookups.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {

            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.result_list_item, parent, false);
            TextView Title = itemView.FindViewById<TextView>(Resource.Id.s_name);
            TextView Arr = itemView.FindViewById<TextView>(Resource.Id.s_arr);
            TextView Dep = itemView.FindViewById<TextView>(Resource.Id.s_dep);
            TextView Halt = itemView.FindViewById<TextView>(Resource.Id.s_halt);
            TextView Dist = itemView.FindViewById<TextView>(Resource.Id.s_distance);
            ImageView StartFlag = itemView.FindViewById<ImageView>(Resource.Id.start_flag);
            ImageView EndFlag = itemView.FindViewById<ImageView>(Resource.Id.end_flag);
            return new MyView(itemView){Title =Title, Arr= Arr,Dep=Dep, Halt = Halt, Dist = Dist, StartFlag = StartFlag, EndFlag = EndFlag};
        }
        /// <summary>
        /// Holds the row view and its child views so they are reused across binds.
        /// </summary>
        public class MyView : RecyclerView.ViewHolder
        {
            public View mainview { get; set; }
            public TextView Title { get; set; }
            public TextView Arr { get; set; }
            public TextView Dep { get; set; }
            public TextView Halt { get; set; }
            public TextView Dist { get; set; }
            public ImageView StartFlag { get; set; }
            public ImageView EndFlag { get; set; }
            public MyView(View view) : base(view)
            {
                mainview = view;
            }
        }
    }
}
