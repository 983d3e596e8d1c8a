/*
 * Shows a dialog listing three share channels, and when one is tapped it turns a packed
 * live-status string into a readable itinerary and passes it to NativeHelper.ShareText with a
 * channel code. The caller puts that string in the "share_msg" argument. ShareFragment passes it
 * to ShareDialogAdapter, which hands it to every MyView holder. Each holder's click handler reads
 * the tapped row's label to pick the channel, so the labels built in OnCreateDialog must match the
 * strings the handler compares.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Android.Util;
using Android.Provider;
using Android.Graphics;

using RailApp.Helpers;
using RailApp.Services;

using Newtonsoft.Json;

namespace RailApp.Droid.Fragments.LiveStatus
{
    class ShareFragment : DialogFragment
    {
        private RecyclerView recyclerview;
        private RecyclerView.LayoutManager recyclerview_layoutmanger;
        private RecyclerView.Adapter recyclerview_adapter;

        /// <summary>
        /// The bundle should carry "share_msg" in the "label#json" form that MyView splits. A
        /// missing key becomes an empty string, which has no '#' part to parse.
        /// </summary>
        public static ShareFragment NewInstance(Bundle bndl)
        {
            var frag = new ShareFragment();
            frag.Arguments = bndl;
            return frag;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // The base dialog is discarded. The dialog returned comes from the builder, and the
            // inflated list is its only content.
            base.OnCreateDialog(savedInstanceState);
            AlertDialog.Builder builder = new AlertDialog.Builder(Activity);

            View myview;
            myview = Activity.LayoutInflater.Inflate(Resource.Layout.shareList, null);
            // If inflation yields null, the builder still creates a dialog, just without the list.
            if (myview != null)
            {
                // These labels double as channel keys. The click handler matches "Email" and
                // "WhatsApp" and treats any other label as SMS.
                List<shareDialog> list = new List<shareDialog>();
                list.Add(new shareDialog() { image = Resource.Drawable.email, msg = "Email" });
                list.Add(new shareDialog() { image = Resource.Drawable.whatsApp, msg = "WhatsApp" });
                list.Add(new shareDialog() { image = Resource.Drawable.sms, msg = "SMS" });
                
                recyclerview = myview.FindViewById<RecyclerView>(Resource.Id.shareList);
                recyclerview_layoutmanger = new LinearLayoutManager(MainActivity.Current, LinearLayoutManager.Vertical, false);
                recyclerview.SetLayoutManager(recyclerview_layoutmanger);

                // Every holder gets the same share string. The message text is built only when a
                // row is clicked, not here.
                recyclerview_adapter = new ShareDialogAdapter(list,MainActivity.Current,Arguments.GetString("share_msg",""));
                recyclerview.SetAdapter(recyclerview_adapter);
                builder.SetView(myview);
            }

            return builder.Create();
        }
    }

    class ShareDialogAdapter : RecyclerView.Adapter
    {
        private Context context;
        private List<shareDialog> response;
        protected string Message;
        /// <summary>
        /// response supplies the rows by position. The stored context is not used to inflate rows;
        /// OnCreateViewHolder uses the parent's context.
        /// </summary>
        public ShareDialogAdapter(List<shareDialog> response, Context context, string msg)
        {
            this.response = response;
            this.context = context;
            this.Message = msg;
        }

        public override int ItemCount
        {
            get { return response.Count; }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            MyView myholder = holder as MyView;

            // Binding only sets the icon and label. The click handler reads the label at click
            // time, so it follows whatever row the holder is rebound to.
            myholder.Img.SetImageResource(response[position].image);
            myholder.Msg.Text = response[position].msg;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemview = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.shareListRow, parent, false);

            ImageView img = itemview.FindViewById<ImageView>(Resource.Id.shareListImage);
            TextView msg = itemview.FindViewById<TextView>(Resource.Id.shareListImageMsg);

            // The share string goes into the holder's constructor so its click handler can capture
            // it.
            MyView myview = new MyView(itemview,Message) { Img = img, Msg = msg};

            return myview;
        }

        public class MyView : RecyclerView.ViewHolder
        {
            public View mainview { get; set; }

            public ImageView Img { get; set; }
            public TextView Msg { get; set; }

            /// <summary>
            /// Attaching the handler in the constructor gives each holder exactly one listener,
            /// however often it is rebound.
            /// </summary>
            public MyView(View view, string _msg) : base(view)
            {
                mainview = view;
                mainview.Click += (s, args) =>
                {
                    Context context = mainview.Context;

                    // The sender is the row's root view, so the row layout's root must be a
                    // LinearLayout or this cast yields null.
                    var row = s as LinearLayout;
                    TextView txtview = row.FindViewById<TextView>(Resource.Id.shareListImageMsg);
                    
                    string type = txtview.Text;
                    
                    // Text before the first '#' names the train in the greeting. Text between the
                    // first and second '#' must be a JSON array of livestatusRouteList. For
                    // "X#[{...}]", aray[0] is "X" and aray[1] is "[{...}]"; a '#' inside the JSON
                    // would cut it short.
                    string[] aray = _msg.Split('#');
                    List<livestatusRouteList> list = JsonConvert.DeserializeObject<List<livestatusRouteList>>(aray[1]);

                    string msg = "Hello,\nPlease find my train itinerary for live status for " + aray[0] + "\nLive Status\n\n";
                    // Each stop adds six labelled lines and then two blank lines, so stops read as
                    // separate blocks in plain-text channels.
                    foreach(livestatusRouteList l in list)
                    {
                        msg += "ArrivalTime: " + l.ArrivalTime + "\n";
                        msg += "AvgDelay: " + l.AvgDelay + "\n";
                        msg += "Days: " + l.Days + "\n";
                        msg += "DepartureTime: " + l.DepartureTime + "\n";
                        msg += "HaltTime: " + l.HaltTime + "\n";
                        msg += "StationName: " + l.StationName + "\n\n\n";
                    }

                    msg += "Thanks, "
                           + "\nSent using Hotfoot App for Android : https://download.example/android"
                           + "\nAlso available on iPhone & iPad : https://download.example/ios";

                    ShareData shareData = new ShareData();
                    if (type.Equals("Email"))
                    {
                        shareData.Type = 1;
                        // Type 1 gets "<br>" in place of each newline so line breaks survive in an
                        // HTML body. Types 2 and 3 keep plain newlines.
                        shareData.Message = msg.Replace("\n", "<br>");
                    }
                    else if (type.Equals("WhatsApp"))
                    {
                        shareData.Type = 2;
                        shareData.Message = msg;
                    }
                    else
                    {
                        shareData.Type = 3;
                        shareData.Message = msg;
                    }

                    // The subject includes the app version only when "appVersionValue" has been
                    // stored in the shared properties.
                    if (Helpers.Application.Current.Properties.ContainsKey("appVersionValue"))
                    {
                        shareData.Subject = "Hotfoot App just sent you live status (version " 
                                            + Helpers.Application.Current.Properties["appVersionValue"] + ")";
                    }
                    else
                    {
                        shareData.Subject = "Hotfoot App just sent you live status";
                    }

                    NativeHelper.ShareText(shareData);
                };
            }
        }
    }
}
