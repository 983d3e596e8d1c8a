/*
 * Shows CabCategory entries in a RecyclerView, one row each with the display name, the arrival
 * time in minutes and a picture loaded through Picasso. OlaUberFragment builds it with a list
 * already filtered to non-negative eta. OnCreateViewHolder looks up the three row views once per
 * holder, and OnBindViewHolder fills them by position.
 */
using Android.Graphics;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Newtonsoft.Json;
using RailApp.Services;
using System;
using System.Collections.Generic;
using V4App = Android.Support.V4.App;
using Android.Text;

using static Android.Views.ViewGroup;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using Square.Picasso;

namespace RailApp.Droid.Fragments.Cabs
{
    class OlaCabsListingAdapter : RecyclerView.Adapter
    {
        Context context;
        List<CabCategory> cabCategoryList;
        SearchTrainMain searchTrainResultData;
        int listPosition;

        public OlaCabsListingAdapter(Context context, List<CabCategory>
      cabCategoryList)
        {
            this.context = context;
            this.cabCategoryList = cabCategoryList;
        }

        public override int ItemCount
        {
            get { return cabCategoryList.Count; }
        }

        public override void
          OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            MyView view = holder as MyView;
            listPosition = position;
            try
            {
                // A negative eta leaves the row's views untouched. OlaUberFragment removes such
                // entries before passing the list in.
                if (cabCategoryList[position].eta >= 0)
                {
                    view.taxyCategory.Text = cabCategoryList[position].display_name;
                    // Example: an eta of 4 is shown as "4 Min".
                    view.taxyTime.Text = Convert.ToString(cabCategoryList[position].eta) + " Min";
                    // Picasso fetches the image address from the entry and sets it into the row's
                    // ImageView once it loads.
                    Picasso.With(context).Load(cabCategoryList[position].image).Into(view.cabTypeImage);
                }
            }
            catch (System.Exception)
            {
            }

        }

        public override RecyclerView.ViewHolder
          OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Inflates with attachToRoot false because RecyclerView adds the row to its parent
            // itself.
            View itemView = LayoutInflater.From(parent.Context).
                        Inflate(Resource.Layout.home_tab_cabs, parent, false);

            TextView taxyC = itemView.FindViewById<TextView>(Resource.Id.taxy_category);
            TextView taxyT = itemView.FindViewById<TextView>(Resource.Id.taxy_time);
            ImageView taxyI = itemView.FindViewById<ImageView>(Resource.Id.cab_type_img);

            // The holder keeps the found views, so binding a recycled row does not search the
            // layout again.
            MyView vh = new MyView(itemView)
            {
                taxyCategory = taxyC,
                taxyTime = taxyT,
                cabTypeImage =taxyI
            };
            return vh;
        }

        public class MyView : RecyclerView.ViewHolder
        {
            public View mainview { get; set; }
            public TextView taxyCategory { get; set; }
            public TextView taxyType { get; set; }
            public TextView taxyTime { get; set; }
            public ImageView cabTypeImage { get; set; }

            public MyView(View view) : base(view)
            {
                mainview = view;
            }
        }
    }
}
