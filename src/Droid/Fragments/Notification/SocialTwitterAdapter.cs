/*
 * Lists social posts as cards, each with an image loaded by Picasso, a name and a description.
 * Each bind stores the row's position in the card's Tag and sets the adapter itself as the click
 * listener. OnClick reads the Tag back to find the post, then opens HtmlFragment with the post's
 * Url, a fixed title, and isSELROVEX taken from the post's Activated value.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Android.Content;
using Android.Graphics;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using RailApp.Helpers;
using RailApp.Services;

namespace RailApp.Droid.Fragments.Notification
{
    public class SocialTwitterAdapter : Android.Support.V7.Widget.RecyclerView.Adapter, View.IOnClickListener

    {
        private Context context;
        private List<SocialRootObject> response;
        public SocialTwitterAdapter(List<SocialRootObject> response, Context context)
        {
            this.response = response;
            this.context = context;
        }
        public override int ItemCount
        {
            get { return response.Count; }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            MyView view = holder as MyView;

            // Picasso fetches the image asynchronously into the recycled ImageView, replacing the
            // request from its earlier binding.
            Square.Picasso.Picasso.With(context).Load(response[position].ImageUrl).Into(view.ItemImage);
            view.SocialTitle.Text = response[position].Name;
            view.SocialDesc.Text = response[position].Description;
            // The Tag is reset on every bind, so a recycled card always points to the post it now
            // shows.
            view.Container.Tag = position;
            view.Container.SetOnClickListener(this);

        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).
                        Inflate(Resource.Layout.NotificationItem, parent, false);

            var container = itemView.FindViewById<Android.Support.V7.Widget.CardView>(Resource.Id.cardV);
            var socialtitle = itemView.FindViewById<Android.Widget.TextView>(Resource.Id.SocialTitle);
            var socialdesc = itemView.FindViewById<Android.Widget.TextView>(Resource.Id.SocialDesc);
            var iteimImage = itemView.FindViewById<Android.Widget.ImageView>(Resource.Id.ItemImage);

            MyView vh = new MyView(itemView) { Container = container, SocialTitle = socialtitle, SocialDesc = socialdesc, ItemImage = iteimImage};

            return vh;
        }

       

        /// <summary>
        /// A single handler serves every card, and the tapped view's Tag picks the post. The Tag
        /// holds the position written in OnBindViewHolder.
        /// </summary>
        public void OnClick(View v)
        {
            HTML_RequestData htmlrequest = new HTML_RequestData();
            htmlrequest.URL = response[Convert.ToInt32(v.Tag)].Url;
            htmlrequest.Title = MainActivity.Current.GetString(Resource.String.socialTwitterTitle);
            // Activated is converted to a bool, so its value decides the isSELROVEX flag passed to
            // HtmlFragment.
            htmlrequest.isSELROVEX = Convert.ToBoolean(response[Convert.ToInt32(v.Tag)].Activated);
            MainActivity.bringFragment(MainActivity.Current, HtmlFragment.newInstance(null, htmlrequest), true);
        }

        

        public class MyView : RecyclerView.ViewHolder
        {
            public View mainview { get; set; }

            public Android.Support.V7.Widget.CardView Container { get; set; }
            public TextView SocialTitle { get; set; }
            public TextView SocialDesc { get; set; }
            public ImageView ItemImage { get; set; }

            /// <summary>
            /// Only the root view is stored here. OnCreateViewHolder fills the other properties
            /// through the object initializer.
            /// </summary>
            public MyView(View view) : base(view)
            {
                mainview = view;

            }
        }
    }
}
