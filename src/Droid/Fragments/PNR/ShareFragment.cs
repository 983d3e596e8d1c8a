/*
 * Shows a dialog that offers three share channels and sends a reservation's status through the one
 * that is tapped. NewInstance stores the caller's bundle as Arguments. OnCreateDialog builds the
 * channel rows and passes the JSON string under "share_msg" unparsed to ShareDialogAdapter. The
 * adapter hands that string to each MyView, whose click handler deserializes it as RestPnrStatus,
 * builds the message text and calls NativeHelper.ShareText. The channel is picked by the label
 * text of the tapped row, so the labels added in OnCreateDialog must match the strings compared in
 * the click handler.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Locations;
using Java.Util;
using Android.Content;
using Android.Net;
using System.IO;
using SQLite;
using RailApp.Services;
using Android.Support.V4.App;
using Android.Graphics.Drawables;
using System.Net.Http.Headers;
using Android.Support.V7.Widget;
using RailApp.Helpers;
using Newtonsoft.Json;
using Android.Support.V7.App;

namespace RailApp.Droid.Fragments.PNR
{
    class ShareFragment : Android.App.DialogFragment
    {
        RecyclerView recyclerview;
        RecyclerView.LayoutManager recyclerview_layoutmanger;
        RecyclerView.Adapter recyclerview_adapter;

        /// <summary>
        /// Callers put a RestPnrStatus JSON string under "share_msg" in the bundle, because
        /// OnCreateDialog reads it from Arguments.
        /// </summary>
        public static ShareFragment NewInstance(Bundle bndl)
        {
            var frag1 = new ShareFragment { Arguments = bndl };
            return frag1;
        }
        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // The base dialog is not used; the AlertDialog built below is the one returned.
            base.OnCreateDialog(savedInstanceState);
            Android.App.AlertDialog.Builder alertBuilder = new Android.App.AlertDialog.Builder(Activity);
            View customView = Activity.LayoutInflater.Inflate(Resource.Layout.ShareDialog, null);
            //set Message
            var dialogtext = customView.FindViewById<TextView>(Resource.Id.dialog_msg);
            dialogtext.Text = MainActivity.Current.GetString(Resource.String.share_app);

            // set the custom layout
            if (customView != null)
            {
                // The order of this list sets the row order. Each msg is both the visible label
                // and the key that the click handler compares to choose the share type.
                List<shareDialog> data = new List<shareDialog>();
                data.Add(new shareDialog() { image = Resource.Drawable.EmailNew, msg = "Email" });
                data.Add(new shareDialog() { image = Resource.Drawable.WhatsappNew, msg = "WhatsApp" });
                data.Add(new shareDialog() { image = Resource.Drawable.SMSNew, msg = "SMS" });

                recyclerview = customView.FindViewById<RecyclerView>(Resource.Id.ShareRecycle);
                recyclerview_layoutmanger = new LinearLayoutManager(MainActivity.Current, LinearLayoutManager.Vertical, false);
                recyclerview.SetLayoutManager(recyclerview_layoutmanger);

                // The status JSON stays a plain string here and is parsed only when a row is
                // tapped.
                recyclerview_adapter = new ShareDialogAdapter(data,MainActivity.Current, Arguments.GetString("share_msg", ""));
                recyclerview.SetAdapter(recyclerview_adapter);

                alertBuilder.SetView(customView);
            }
            return alertBuilder.Create();
        }
    }
    class ShareDialogAdapter : Android.Support.V7.Widget.RecyclerView.Adapter
    {
        Context context;
        List<shareDialog> response;
        /// <summary>
        /// This is the status JSON passed to every view holder as it is created.
        /// </summary>
        protected string Message;

        public ShareDialogAdapter(List<shareDialog> response, Context context,string msg )
        {
            this.response = response;
            this.context = context;
            Message = msg;
        }
        public override int ItemCount => response.Count;


        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            MyView holders = holder as MyView;
            holders.Img.SetImageResource(response[position].image);
            holders.Msg.Text = response[position].msg;

        }
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.ShareDialogItem, parent, false);
            ImageView Img = itemView.FindViewById<ImageView>(Resource.Id.itemImage);
            TextView Msg = itemView.FindViewById<TextView>(Resource.Id.itemMsg);
            // Message goes to the constructor because the click handler is attached there, once
            // per holder, rather than on each bind.
            MyView vh = new MyView(itemView, Message) { Img = Img, Msg = Msg };
            return vh;
        }
       
        public class MyView : RecyclerView.ViewHolder
        {
            public View mainview { get; set; }

            public ImageView Img { get; set; }
            public TextView Msg { get; set; }

            public MyView(View view,string _msg) : base(view)
            {
                mainview = view;
                // Registered once per holder. It reads the row's label when the click happens, so
                // a recycled holder shares through whichever channel it currently shows.
                mainview.Click += (s, args) =>
                {
                    var ctx = mainview.Context;
                    // The sender is cast to LinearLayout, so the root of ShareDialogItem must be a
                    // LinearLayout for the label lookup to work.
                    var text = (s as LinearLayout).FindViewById<TextView>(Resource.Id.itemMsg).Text;

                    var pnrstatus = JsonConvert.DeserializeObject<RestPnrStatus>(_msg);
                    // The body is assembled from the deserialized status fields, with blank lines
                    // between the booking, current and timing sections.
                    var messageBody = "Hello,\nPlease find my train itinerary for PNR "+pnrstatus.Pnr+"\nTrain "+pnrstatus.TrainName+" from "+pnrstatus.FromStation+" to "+pnrstatus.ToStation+"\n\nBooking:\n"+pnrstatus.BookingStatus+"\n\nCurrent:\n"+pnrstatus.Status+"\n\nChart Prepared\n\nBoarding Time: "+pnrstatus.BoardingTime+"\nArrival Time: "+pnrstatus.ArrivalTime+"\n";
                    messageBody += "\n Thanks, \nSent using Hotfoot App for Android : https://app.example/android\nAlso available on iPhone & iPad : https://app.example/ios";
                    ShareData sd = new ShareData();
                    if (text.Equals("Email"))
                    {
                        sd.Type = 1;
                        // Email uses type 1 and HTML line breaks. For example, "Hello,\nPlease"
                        // becomes "Hello,<br>Please". WhatsApp and SMS keep plain newlines.
                        sd.Message = messageBody.Replace("\n", "<br>");
                    }
                    else if (text.Equals("WhatsApp"))
                    {
                        sd.Type = 2;
                        sd.Message = messageBody;
                    }
                    else
                    {
                        // Any label other than Email or WhatsApp falls through to type 3.
                        sd.Type = 3;
                        sd.Message = messageBody;
                    }
                    // The version text is added only when the "appVersionValue" property exists. A
                    // null value turns into an empty string in the concatenation because of
                    // ?.ToString().
                    if (Helpers.Application.Current.Properties.ContainsKey("appVersionValue"))
                        sd.Subject = "Hotfoot App just sent you PNR status (version " + Helpers.Application.Current.Properties["appVersionValue"]?.ToString() + ")";
                    else
                        sd.Subject = "Hotfoot App just sent you PNR status";
                    // NativeHelper.ShareText receives the type, message and subject together in
                    // one ShareData.
                    NativeHelper.ShareText(sd);

                };

            }

        }


}



}
