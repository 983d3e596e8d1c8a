/*
 * Shows a share dialog whose three rows each turn the same fare JSON into a text itinerary and
 * pass it to NativeHelper.ShareText. ShareFragmentFare builds the dialog and hands its "share_msg"
 * argument to ShareDialogAdapter, which gives it to every row holder it creates. When a row is
 * tapped, its handler reads the row's own label back to choose the share type, so the labels bound
 * in OnBindViewHolder are also the switch values. OnCreateDialog reads from Arguments, so the
 * dialog must be created through NewInstance with a non-null bundle.
 */
using System;
using System.Collections.Generic;
using Android.Support.V7.Widget;
using Android.App;
using Android.Widget;
using Android.Views;
using Android.Support.Design.Widget;
using Android.Content;
using RailApp.Helpers;
using System.Net.Http;
using RailApp.Droid;
using RailApp.Droid.Adapters;
using RailApp.Services;
using Android.Content.PM;
using Android.OS;
using Fragment = Android.Support.V4.App.Fragment;
using Android.Text;
using Android.Support.V4.App;
using Java.Lang;
using Android.Net;
using Newtonsoft.Json;
using Android.Util;
using RailApp.Services.Models;
using Android.Graphics;
using Java.Lang.Annotation;
using Android.Graphics.Drawables;
using Android.Content.Res;
using Square.Picasso;
using Android.Preferences;
using Microsoft.AppCenter.Analytics;

namespace RailApp.Droid.Fragments.FareEnquiry
{
    class ShareFragmentFare : Android.App.DialogFragment
    {
        RecyclerView recyclerview;
        RecyclerView.LayoutManager recyclerview_layoutmanger;
        RecyclerView.Adapter recyclerview_adapter;

        /// <summary>
        /// The bundle becomes Arguments and is read in OnCreateDialog, so it should carry a
        /// "share_msg" string holding FareData JSON.
        /// </summary>
        public static ShareFragmentFare NewInstance(Bundle bndl)
        {
            ShareFragmentFare shareDialog = new ShareFragmentFare()
            {
                Arguments = bndl
            };
            return shareDialog;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            base.OnCreateDialog(savedInstanceState);

            AlertDialog.Builder builder = new AlertDialog.Builder(Activity);

            global::Android.Views.View view = Activity.LayoutInflater.Inflate(Resource.Layout.dlg_share, null);
            TextView titletext = view.FindViewById<TextView>(Resource.Id.dialog_title);
            titletext.Text = MainActivity.Current.GetString(Resource.String.dlg_title);
            if (view != null)
            {
                // This order sets the row order on screen, and each msg is both the visible label
                // and the key matched in the click handler, so renaming one changes which share
                // type it triggers.
                List<shareDialog> response = new List<shareDialog>() {
                    new shareDialog() {
                        image = Resource.Drawable.email, msg = "Email"
                    },
                    new shareDialog {
                        image = Resource.Drawable.share_whatsapp, msg = "WhatsApp"
                    },
                    new shareDialog {
                        image = Resource.Drawable.sms, msg = "SMS"
                    }
                };
                recyclerview = view.FindViewById<RecyclerView>(Resource.Id.dlg_RecyclerView);
                recyclerview_layoutmanger = new LinearLayoutManager(MainActivity.Current, LinearLayoutManager.Vertical, false);
                recyclerview.SetLayoutManager(recyclerview_layoutmanger);
                // A missing "share_msg" becomes an empty string here, and the text is only parsed
                // later, when a row is tapped.
                recyclerview_adapter = new ShareDialogAdapter(response, MainActivity.Current, Arguments.GetString("share_msg", ""));
                
                recyclerview.SetAdapter(recyclerview_adapter);

                builder.SetView(view);
            }
            return builder.Create();
        }
    }

    /// <summary>
    /// Feeds the fixed list of share options into the dialog's list and passes the fare JSON
    /// through to every row holder.
    /// </summary>
    class ShareDialogAdapter : RecyclerView.Adapter
    {
        Context context;
        List<shareDialog> response;
        protected string Message;


        /// <summary>
        /// The click handler is attached once, when the holder is created, and captures the fare
        /// JSON, so a recycled holder keeps the same handler after rebinding.
        /// </summary>
        public class MyView : RecyclerView.ViewHolder
        {
            public View mainview { get; set; }
            public ImageView Img { get; set; }
            public TextView Msg { get; set; }

            public MyView(View view, string _msg) : base(view)
            {
                mainview = view;
                mainview.Click += (s, args) =>
                {
                    Android.Content.Context context = mainview.Context;
                    // The sender is the row root cast to LinearLayout, so the row layout's root
                    // must be a LinearLayout; its sr_title text is the label set in
                    // OnBindViewHolder.
                    var msg = (((LinearLayout)s).FindViewById<TextView>(Resource.Id.sr_title).Text).ToString();

                    FareData jsonObj = JsonConvert.DeserializeObject<FareData>(_msg);

                    // The itinerary is built from the train number, source, destination, quota
                    // code and distance, with blank lines between sections.
                    string msg1 = "Hello,\n\nPlease find my train itinerary for " + jsonObj.TrainNumber + " \n\nFrom - " + jsonObj.Source +
                                 "\nTo - " + jsonObj.Destination + "\n\n\n";

                    msg1 += "From : " + jsonObj.Source + "\nTo : " + jsonObj.Destination + "\nClass : " + jsonObj.QuotaCode + "\nDistance : " + jsonObj.Distance + "\n\n";


                    msg1 += "\n Thanks, \nSent using Hotfoot App for Android :https://app.example/android\nAlso available on iPhone & iPad : https://app.example/ios";

                    ShareData shareData = new ShareData();

                    // Any label other than "Email" or "WhatsApp" falls through to SMS.
                    if (msg.Equals("Email"))
                    {
                        shareData.Type = (int)ShareType.Email;
                        // Only the email body has its line breaks turned into <br> tags, so
                        // "Hello,\n\n" becomes "Hello,<br><br>"; the other channels keep plain
                        // newlines.
                        shareData.Message = msg1.Replace("\n", "<br>");
                    }
                    else if (msg.Equals("WhatsApp"))
                    {
                        shareData.Type = (int)ShareType.WhatsApp;
                        shareData.Message = msg1;
                    }
                    else
                    {
                        shareData.Type = (int)ShareType.SMS;
                        shareData.Message = msg1;
                    }

                    // The stored app version is appended to the subject when "appVersionValue"
                    // exists in the app properties; otherwise the bare subject is used.
                    if (RailApp.Helpers.Application.Current.Properties.ContainsKey("appVersionValue"))
                    {
                        shareData.Subject = "Hotfoot App just sent you PNR status " + "(version " + Helpers.Application.Current.Properties["appVersionValue"]?.ToString() + ")";
                    }
                    else
                    {
                        shareData.Subject = "Hotfoot App just sent you PNR status";
                    }

                    NativeHelper.ShareText(shareData);
                };
            }
        }

        public ShareDialogAdapter(List<shareDialog> response, Android.Content.Context context, string msg)
        {
            this.response = response;
            this.context = context;
            this.Message = msg;
        }
        public override int ItemCount
        {
            get
            {
                return response.Count;
            }
        }
        /// <summary>
        /// The label set here is read back by the click handler, so it must stay one of the three
        /// strings the handler compares.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            MyView view = holder as MyView;
            view.Img.SetImageResource(response[position].image);
            view.Msg.Text = response[position].msg;
        }
        /// <summary>
        /// Each holder is built with the adapter's Message, so every row shares the same fare JSON.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.ShareRowView, parent, false);

            ImageView Img = itemView.FindViewById<ImageView>(Resource.Id.sr_image);
            TextView Msg = itemView.FindViewById<TextView>(Resource.Id.sr_title);
            return new MyView(itemView, Message) { Img = Img, Msg = Msg };
        }
    }
}
