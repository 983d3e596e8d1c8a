/*
 * Shows one compact cell per travel class. SmallFareAdapter is given a list of class entries, and
 * OnCreateViewHolder inflates a small card and keeps its class and fare text views on the MyView
 * holder. OnBindViewHolder then fills those views, blanking the cell when a class has no fare.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using Java.Lang;
using Square.Picasso;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using RailApp.Helpers;
using RailApp.Services;
using Android.Support.V7.App;
using Android.Support.V7.Widget.Helper;
using Android.Webkit;
using Android.Content.PM;
using Android.Locations;
using System.Net.Http;
using Java.Security;
using Android.Content.Res;
using Android.Media;
using Android.Net;
using Android.Support.V4.View;
using Android.Support.V4.App;

namespace RailApp.Droid.Fragments.SearchTrains
{
    class SmallFareAdapter : RecyclerView.Adapter
    {
        public class MyView : RecyclerView.ViewHolder
        {
            public View mainview { get; set; }
            public TextView ClassText { get; set; }
            public TextView FareText { get; set; }

            public MyView(View view) : base(view)
            {
                mainview = view;
            }
        }
        public override int ItemCount
        {
            get { return fareList.Count; }
        }

        /// <summary>
        /// The caller's list is kept by reference, so ItemCount and binding always read whatever
        /// that list holds at the time they run.
        /// </summary>
        List<SearchTrainClassList> fareList;

        public SmallFareAdapter(List<SearchTrainClassList> fareList)
        {
            this.fareList = fareList;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            MyView view = holder as MyView;

            // A class with a fare gets a filled class label and the fare behind the rupee sign,
            // e.g. Fare "1450" shows as ₹1450. A class without one gets a white, empty cell, which
            // also clears text left in a recycled holder.
            if (fareList[position].Fare != "")
            {
                view.ClassText.SetBackgroundColor(Android.Graphics.Color.ParseColor("#609d9c"));
                view.ClassText.Text = fareList[position].TrainAvailableClasses;
                view.FareText.Text = "₹" + fareList[position].Fare;
            }
            else
            {
                view.ClassText.SetBackgroundColor(Android.Graphics.Color.ParseColor("#ffffff"));
                view.ClassText.Text = "";
                view.FareText.Text = "";
            }
        }

       

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).
                       Inflate(Resource.Layout.item_card_fare_smallview, parent, false);

            var classText = itemView.FindViewById<TextView>(Resource.Id.classText);
            var fareText = itemView.FindViewById<TextView>(Resource.Id.fareText);

            // Both text views are looked up once here, so OnBindViewHolder, which runs on every
            // scroll, makes no FindViewById calls.
            MyView view = new MyView(itemView)
            {
                ClassText = classText,
                FareText = fareText,
            };

            return view;
        }
    }
}
