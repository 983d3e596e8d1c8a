/*
 * Renders CabProduct entries as RecyclerView rows showing the name, the eta in minutes and a
 * picture, using the same home_tab_cabs row layout as OlaCabsListingAdapter. OlaUberFragment
 * creates it with a list already stripped of negative-eta entries and attaches it to its second
 * list.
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
    class UberCabsListingAdapter : RecyclerView.Adapter
    {
        Context context;
        List<CabProduct> cabCategoryList;
        SearchTrainMain searchTrainResultData;
        int listPosition;

        public UberCabsListingAdapter(Context context, List<CabProduct>
      cabCategoryList)
        {
            this.context = context;
            this.cabCategoryList = cabCategoryList;
        }

        public override int ItemCount
        {
            // The row count is simply the length of the list given to the constructor; the adapter
            // never changes that list.
            get { return cabCategoryList.Count; }
        }

        public override void
          OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            MyView view = holder as MyView;
            listPosition = position;
            try
            {
                // Rows whose eta is below zero are left as they are, and any error during binding
                // is swallowed.
                if (cabCategoryList[position].eta >= 0)
                {
                    view.taxyCategory.Text = cabCategoryList[position].display_name;
                    // Convert.ToString turns the number into text before the unit is appended, so
                    // an eta of 12 becomes "12 Min".
                    view.taxyTime.Text = Convert.ToString(cabCategoryList[position].eta) + " Min";
                    // Picasso loads the product's image address into the row's ImageView using the
                    // adapter's context.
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
            // Inflated from the parent's context with attachToRoot false, leaving RecyclerView to
            // add the row.
            View itemView = LayoutInflater.From(parent.Context).
                        Inflate(Resource.Layout.home_tab_cabs, parent, false);

            TextView taxyC = itemView.FindViewById<TextView>(Resource.Id.taxy_category);
            TextView taxyT = itemView.FindViewById<TextView>(Resource.Id.taxy_time);
            ImageView taxyI = itemView.FindViewById<ImageView>(Resource.Id.cab_type_img);

            MyView vh = new MyView(itemView)
            {
                taxyCategory = taxyC,
                taxyTime = taxyT,
                cabTypeImage = taxyI
            };
            return vh;
        }

        /// <summary>
        /// Keeps the looked-up row views so each bind sets text and image without searching the
        /// layout.
        /// </summary>
        public class MyView : RecyclerView.ViewHolder
        {
            public View mainview { get; set; }
            public TextView taxyCategory { get; set; }
            public TextView taxyTime { get; set; }
            public ImageView cabTypeImage { get; set; }

            public MyView(View view) : base(view)
            {
                mainview = view;
            }
        }
    }
}
