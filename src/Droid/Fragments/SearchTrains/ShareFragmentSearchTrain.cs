/*
 * Lets the user share a train search by mail, WhatsApp or SMS from a dialog.
 * ShareFragmentSearchTrain lists three fixed channel rows and passes the "share_msg" argument, a
 * SearchTrainHistory as JSON, to ShareDialogAdapter. When a row is tapped, its holder parses that
 * JSON and writes a greeting with the source, destination, date and class, followed by a sign-off.
 * It then picks the share type from the row label, sets a subject and hands everything to
 * NativeHelper.ShareText.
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
    class ShareFragmentSearchTrain : DialogFragment
    {
    	RecyclerView recyclerview;
        RecyclerView.LayoutManager recyclerview_layoutmanger;
        RecyclerView.Adapter recyclerview_adapter;

        /// <summary>
        /// The bundle should hold "share_msg" as SearchTrainHistory JSON. That text is not parsed
        /// until a row is tapped, so malformed JSON only surfaces at that point.
        /// </summary>
        public static ShareFragmentSearchTrain NewInstance(Bundle bndl)
        {
            ShareFragmentSearchTrain sfragment = new ShareFragmentSearchTrain { Arguments = bndl };

            return sfragment;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {

            base.OnCreateDialog(savedInstanceState);
            var builder = new Android.App.AlertDialog.Builder(Activity);
            var view = Activity.LayoutInflater.Inflate(Resource.Layout.share_dialog, null);
            var titleText = view.FindViewById<TextView>(Resource.Id.Title);
            titleText.Text = MainActivity.Current.GetString(Resource.String.m57);
            if (view != null)
            {
                List<shareDialog> response = new List<shareDialog>();

                // These msg labels double as keys: the click handler compares them with "Email"
                // and "WhatsApp", so renaming one here changes which channel that row picks.
                response.Add(new shareDialog
                {
                    image = Resource.Drawable.mailicon,
                    msg = "Email",
                });

                response.Add(new shareDialog
                {
                    image = Resource.Drawable.whatsappicon,
                    msg = "WhatsApp",
                });

                response.Add(new shareDialog
                {
                    image = Resource.Drawable.smsicon,
                    msg = "SMS",
                });

                recyclerview = view.FindViewById<RecyclerView>(Resource.Id.recyclerView);

                recyclerview_layoutmanger = new LinearLayoutManager(MainActivity.Current, LinearLayoutManager.Vertical, false);
                recyclerview.SetLayoutManager(recyclerview_layoutmanger);

                recyclerview_adapter = new ShareDialogAdapter(response, MainActivity.Current, Arguments.GetString("share_msg", ""));
                recyclerview.SetAdapter(recyclerview_adapter);
                builder.SetView(view);
            }
            return builder.Create();
        }
    }

    class ShareDialogAdapter : RecyclerView.Adapter
    {
        private Context context;
        List<shareDialog> response;
        protected string Message;

        public ShareDialogAdapter(List<shareDialog> response, Context context, string msg)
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

            /// <summary>
            /// _msg is captured by the click lambda, so every row of one dialog shares the same
            /// search text.
            /// </summary>
            public MyView(View view, string _msg) : base(view)
            {
                mainview = view;

                // The handler is attached once per holder and reads the label from the tapped view
                // each time, so it follows whichever row was last bound.
                mainview.Click += ((s, args) =>
                {
                    var context = mainview.Context;

                    var selectedItem = ((s as LinearLayout).FindViewById<TextView>(Resource.Id.dialog_menu_Msg)).Text;

                    // Parsed on every tap, from the JSON the dialog was given.
                    var pnrHistory = JsonConvert.DeserializeObject<SearchTrainHistory>(_msg);

                    // Each field sits on its own line, e.g. source A and destination B produce the
                    // lines "From :A" and " To :B", followed by a blank line before the sign-off.
                    var toshare = "Hello," +
                                  "\nPlease find my train itinerary for Train List " +
                                  "\nFrom :" + pnrHistory.SourceStation +
                                  " \nTo :" + pnrHistory.DestinationStation +
                                  " \nDate :" + pnrHistory.Date +
                                  "\nClass :" + pnrHistory.Class + "\n";

                    toshare += "\n Thanks, " +
                        "\nSent using Hotfoot App for Android : https://app.example/android" +
                        "\nAlso available on iPhone & iPad : https://app.example/ios";

                    ShareData shareData = new ShareData();

                    if (selectedItem.Equals("Email"))
                    {
                        shareData.Type = (int)CommonEnums.ShareType.Email;
                        // For mail, every newline becomes a <br> tag, so the body carries HTML
                        // line breaks. WhatsApp and SMS keep the plain newlines.
                        shareData.Message = toshare.Replace("\n", "<br>");
                    }
                    else if(selectedItem.Equals("WhatsApp"))
                    {
                        shareData.Type = (int)CommonEnums.ShareType.Whatsapp;
                        shareData.Message = toshare;
                    }
                    else
                    {
                        // Any label other than Email or WhatsApp falls through to SMS.
                        shareData.Type = (int)CommonEnums.ShareType.SMS;
                        shareData.Message = toshare;
                    }

                    // The subject includes the app version only when that property has been
                    // stored. A stored null concatenates as empty text, giving "(version )".
                    if(Helpers.Application.Current.Properties.ContainsKey("appVersionValue"))
                    {
                        shareData.Subject = "Hotfoot App just sent you PNR status (version " + Helpers.Application.Current.Properties["appVersionValue"]?.ToString() + ")";
                    }
                    else
                    {
                        shareData.Subject = "Hotfoot App just sent you PNR status";
                    }
                    
                    // Type, message and subject are all set before this single hand-off.
                    NativeHelper.ShareText(shareData);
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
            view.Img.SetImageResource(response[position].image);
            view.Msg.Text = response[position].msg;

        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).
                   Inflate(Resource.Layout.share_dialog_menu, parent, false);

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
