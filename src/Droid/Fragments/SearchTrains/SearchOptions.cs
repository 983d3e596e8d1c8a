/*
 * Offers, in a dialog, the actions available for one found train and passes the chosen action back
 * to the train results list. SearchOptions reads the train from the "data" argument as JSON,
 * builds a list of icon-and-label entries and shows them through SearchOptionsAdapter in a
 * vertical RecyclerView. Seat availability and fare are offered only when the train has more than
 * one class, while running status, offline route and platform locator are always listed. Tapping a
 * row maps its label to a CommonEnums.SearchOptions value and calls
 * FindTrainResult.FindTrainResultAdapter.SearchOption with it.
 */
using System;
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
using Java.Util;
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
using static Android.Widget.AdapterView;
using Android.Media;
using Android.Net;
using Android.Support.V4.View;

namespace RailApp.Droid.Fragments.SearchTrains
{
    class SearchOptions: DialogFragment
    {
    	RecyclerView recyclerview;
        RecyclerView.LayoutManager recyclerview_layoutmanger;
        RecyclerView.Adapter recyclerview_adapter;

        /// <summary>
        /// Arguments should carry "data", the train as JSON, and may carry "share_msg". They are
        /// read only when the dialog is built, in OnCreateDialog.
        /// </summary>
        public static SearchOptions NewInstance(Bundle bndl)
        {
            SearchOptions sfragment = new SearchOptions { Arguments = bndl };

            return sfragment;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            base.OnCreateDialog(savedInstanceState);
            var builder = new Android.App.AlertDialog.Builder(Activity);
            var view = Activity.LayoutInflater.Inflate(Resource.Layout.search_options, null);

            var titleText = view.FindViewById<TextView>(Resource.Id.Title);
            // The title text is resolved through the static MainActivity.Current rather than
            // through this fragment's Activity, so that activity must already be set.
            titleText.Text = MainActivity.Current.GetString(Resource.String.m44);
            var cancel = view.FindViewById<TextView>(Resource.Id.cancel_button);
            cancel.Click += Cancel_Click;
            if (view != null)
            {
            List<shareDialog> response = new List<shareDialog>();
            // The deserialized train is used only for the size of its ClassList, which decides
            // whether the first two rows appear.
            var searchTrainObject = JsonConvert.DeserializeObject<SearchTrainData>(Arguments.GetString("data", ""));
            // With more than one class, e.g. three classes, the list has five rows starting with
            // seat availability and fare. With a single class it has only the three train-level
            // rows.
            if(searchTrainObject.ClassList.Count > 1)
            {
                response.Add(new shareDialog
                {
                    image = Resource.Drawable.seatavailabilitydark,
                    msg = GetString(Resource.String.m45),
                });

                response.Add(new shareDialog
                {
                    image = Resource.Drawable.faredark,
                    msg = GetString(Resource.String.trainFare),
                });
            }
            

            response.Add(new shareDialog
            {
                image = Resource.Drawable.trainrunningdark,
                msg = GetString(Resource.String.trainRunningStatus),
            });

            response.Add(new shareDialog
            {
                image = Resource.Drawable.trainrouteindark,
                msg = GetString(Resource.String.offlineTrainRoute),
            });

            response.Add(new shareDialog
            {
                image = Resource.Drawable.platformlocatordark,
                msg = GetString(Resource.String.platformLocator),
            });

            // Rows are shown in the order the entries were added above, so the first two rows
            // change with the class count.
            recyclerview = view.FindViewById<RecyclerView>(Resource.Id.recyclerView);

            recyclerview_layoutmanger = new LinearLayoutManager(MainActivity.Current, LinearLayoutManager.Vertical, false);
            recyclerview.SetLayoutManager(recyclerview_layoutmanger);

            recyclerview_adapter = new SearchOptionsAdapter(response, MainActivity.Current, Arguments.GetString("share_msg", ""));
            recyclerview.SetAdapter(recyclerview_adapter);
            builder.SetView(view);
            }
            return builder.Create();
        }

        /// <summary>
        /// Wired to the cancel text view in the dialog layout. Dismissing closes the dialog without
        /// calling SearchOption.
        /// </summary>
        void Cancel_Click(object sender, EventArgs e)
        {
            Dismiss();
        }
    }

    /// <summary>
    /// Binds the icon-and-label entries built by SearchOptions and turns a tap on a row into a
    /// search option request.
    /// </summary>
    class SearchOptionsAdapter : RecyclerView.Adapter
    {
        private Context context;
        List<shareDialog> response;
        protected string Message;
        public SearchOptionsAdapter(List<shareDialog> response, Context context, string msg)
        {
            this.response = response;
            this.context = context;
            Message = msg;
        }

        public class MyView : RecyclerView.ViewHolder
        {
            public View mainview { get; set; }
            public ImageView Img { get; set; }
            public TextView Msg { get; set; }

            public MyView(View view, string _msg) : base(view)
            {
                mainview = view;

                // The click handler is attached once, when the holder is created, not on each
                // bind. A recycled row therefore keeps a single handler and reads whatever label
                // is currently bound to it.
                mainview.Click += ((s, args) =>
                {
                    var context = mainview.Context;

                    // The choice is recovered from the label text shown in the row, so the literal
                    // strings compared below must equal the labels SearchOptions put into msg,
                    // case included.
                    var selectedItem = ((s as LinearLayout).FindViewById<TextView>(Resource.Id.dialog_menu_Msg)).Text;
                    ShareData shareData = new ShareData();
                    // Each matched label sets both the enum Type and a fixed Message. A label that
                    // matches none of the five leaves shareData as newly constructed.
                    if(selectedItem.Equals("Seat Availability"))
                    {
                        shareData.Type = (int)CommonEnums.SearchOptions.SEATAVAILABILITY;
                        shareData.Message = "Seat Availability";
                    }
                    else if (selectedItem.Equals("Fare"))
                    {
                        shareData.Type = (int)CommonEnums.SearchOptions.FARE;
                        shareData.Message = "Fare";
                    }
                    else if (selectedItem.Equals("Train Running Status"))
                    {
                        shareData.Type = (int)CommonEnums.SearchOptions.TRAINRUNNING;
                        shareData.Message = "Train Running Status";
                    }
                    else if (selectedItem.Equals("Offline Train Route"))
                    {
                        shareData.Type = (int)CommonEnums.SearchOptions.TRAINROUTE;
                        shareData.Message = "Offline Train Route";
                    }
                    else if (selectedItem.Equals("Platform Locator"))
                    {
                        shareData.Type = (int)CommonEnums.SearchOptions.PLATFORMLOCATOR;
                        shareData.Message = "Platform Locator";
                    }
                    // The dialog is not dismissed here. The result goes straight to the static
                    // SearchOption method on the results list adapter.
                    FindTrainResult.FindTrainResultAdapter.SearchOption(shareData);

                    
                });
            }
        }
        public override int ItemCount
        {
            get { return response.Count; }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            MyView view = holder as MyView;
            // The image and label come from the entry at the same position, so the row order
            // equals the order the entries were added.
            view.Img.SetImageResource(response[position].image);
            view.Msg.Text = response[position].msg;

            
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).
                   Inflate(Resource.Layout.search_options_menu, parent, false);

            var img = itemView.FindViewById<ImageView>(Resource.Id.dialog_menu_Img);
            var msg = itemView.FindViewById<TextView>(Resource.Id.dialog_menu_Msg);

            MyView view = new MyView(itemView, Message)
            {
                Img = img,
                Msg = msg

            };

            return view;
        }
    }
}
