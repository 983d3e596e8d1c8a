/*
 * Shows a booking's seat status rows in a RecyclerView, three text cells per row.
 * OnCreateViewHolder inflates a row and finds its three TextViews once, keeping them on a MyView;
 * OnBindViewHolder then fills those cells from the CurrentStatus at the bound position.
 */
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.V7.Widget;
using RailApp.Services;


namespace RailApp.Droid.Fragments.PNR
{
    class BookingAdapter : Android.Support.V7.Widget.RecyclerView.Adapter
    {
        /// <summary>
        /// Kept as the same list object that was passed in, so ItemCount and binding always read
        /// its current contents.
        /// </summary>
        List<CurrentStatus> statusList;
        public BookingAdapter(List<CurrentStatus> statusList)
        {
            this.statusList = statusList;
           
        }
        public override int ItemCount => statusList.Count;


        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // The holder is always a MyView, because OnCreateViewHolder creates no other type, so
            // the cast with as can be used directly.
            MyView holders = holder as MyView;

            holders.Left.Text = statusList[position].BookingStatus;
            holders.Middle.Text = statusList[position].Status;
            holders.Right.Text = statusList[position].Detail;

        }
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // The parent is passed so the row gets its layout params, but attachToRoot is false
            // because RecyclerView attaches the row itself.
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.list_item_booking_row, parent, false);
            var Left = itemView.FindViewById<TextView>(Resource.Id.typeCurrent);
            var  Middle = itemView.FindViewById<TextView>(Resource.Id.stausCurrent);
            var  Right = itemView.FindViewById<TextView>(Resource.Id.detailCurrent);

            // The TextViews are looked up here, once per holder, so binding a recycled row only
            // sets text.
            MyView vh = new MyView(itemView) { Right = Right, Middle = Middle, Left = Left};
            return vh;
        }
        public class MyView : RecyclerView.ViewHolder
        {
            public View mainview { get; set; }

            public TextView Left { get; set; }
            public TextView Middle { get; set; }
            public TextView Right { get; set; }

            public MyView(View view) : base(view)
            {
                mainview = view;
            }
        }
    }

}
