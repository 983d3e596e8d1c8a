/*
 * Feeds the city picker grid: each cell shows a metro name from the metro_names string array and
 * the icon at the same index in MetroIcons. Taps on a cell's layout go out through
 * IOnRecyclerItemClick with the cell's current adapter position, which the listener maps to a
 * city. The names array and the icon array must stay in the same order, and the listener must be
 * set before the first tap.
 */
using System;
using Android.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Support.V4.App;

namespace RailApp.Droid.Fragments.Metro
{
    class MetroMainAdapter : RecyclerView.Adapter
    {
        string[] metroNames;
        Context context;
        /// <summary>
        /// Callback the owning fragment implements to learn which grid position was tapped.
        /// </summary>
        public interface IOnRecyclerItemClick
        {
            void OnItemClicked(int position);
        }

        IOnRecyclerItemClick onItemClick;
        public void SetOnRecyclerItemClickListener(IOnRecyclerItemClick iOnClickListener)
        {
            this.onItemClick = iOnClickListener;
        }

        //**Add more icons according to the metro cities added**//
        int[] MetroIcons=new int[] { Resource.Drawable.ic_delhi,
                                     Resource.Drawable.ic_mumbai,
                                     Resource.Drawable.ic_kolkata,
                                     Resource.Drawable.ic_chennai,
                                     Resource.Drawable.ic_bangalore,
                                     Resource.Drawable.ic_jaipur,
                                     Resource.Drawable.ic_hyderabad,
                                     Resource.Drawable.ic_kochi,
                                     Resource.Drawable.ic_lucknow,
                                     Resource.Drawable.ic_pune
                                   };
        /// <summary>
        /// The count comes from the names resource, and OnBindViewHolder indexes MetroIcons with
        /// the same position, so the icons array needs at least as many entries as there are names.
        /// </summary>
        public override int ItemCount
        {
            get { return metroNames.Length; }
        }

        public MetroMainAdapter(Context context)
        {
            this.context = context;
            // Names are loaded once here, so the grid lists exactly the entries of the metro_names
            // array, in its order.
            metroNames = context.Resources.GetStringArray(Resource.Array.metro_names);
        }

        //view class to expose the view holder items
        public class MyView : RecyclerView.ViewHolder
        {
            public View mainview { get; set; }
            public TextView metroNameTextView { get; set; }
            public ImageView meroIconImageView { get; set; }
            public MyView(View view) : base(view)
            {
                mainview = view;
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var view = holder as MyView;
            view.metroNameTextView.Text = metroNames[position];
            view.meroIconImageView.SetImageResource(MetroIcons[position]);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            //InfalteLayout
            var itemView = LayoutInflater.From(parent.Context).
                       Inflate(Resource.Layout.MetroMain_Img, parent, false);
            //InitView Elements
            TextView metroNameTextView = itemView.FindViewById<TextView>(Resource.Id.metro_Name1);
            ImageView meroIconImageView = itemView.FindViewById<ImageView>(Resource.Id.metro_Icon);
            //implementing on item click listner for RecyclerView items
            var vh = new MyView(itemView) { metroNameTextView = metroNameTextView, meroIconImageView = meroIconImageView };
            // The click handler is attached once per holder, to the metroLayout LinearLayout
            // rather than to the whole item view.
            var itemView1 = itemView.FindViewById<LinearLayout>(Resource.Id.metroLayout);
            itemView1.Click += delegate (object s, EventArgs args)
            {
                // AdapterPosition is read at click time rather than captured when the holder is
                // created, so a recycled holder reports the cell it currently shows.
                onItemClick.OnItemClicked(vh.AdapterPosition);
            };
            //return holder
            return vh;
        }
    }
}
