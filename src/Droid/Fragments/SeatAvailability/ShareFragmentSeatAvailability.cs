/*
 * Shows a dialog that lists three share channels. When one is tapped, it turns a JSON
 * seat-availability payload into a text message and passes it to NativeHelper.ShareText. The
 * dialog fragment reads the payload from its argument bundle and hands it unchanged to the
 * adapter, which gives the same string to every view holder it creates. Each holder parses the
 * payload only when a row is tapped, so a payload that cannot be read fails at that tap, not when
 * the dialog opens. The channel is picked by the tapped row's label text, which must match the
 * labels the dialog puts in its list.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using RailApp.Services;
using Newtonsoft.Json;
using RailApp.Helpers;

namespace RailApp.Droid.Fragments.SeatAvailability
{
    class ShareFragmentSeatAvailability : DialogFragment
    {
        private RecyclerView recyclerview;
        private RecyclerView.LayoutManager recyclerview_layoutmanger;
        private RecyclerView.Adapter recyclerview_adapter;

        /// <summary>
        /// The bundle is expected to carry the JSON payload under the "share_msg" key, which
        /// OnCreateDialog reads.
        /// </summary>
        public static ShareFragmentSeatAvailability NewInstance(Bundle bndl)
        {
            var CustomDialogfragment = new ShareFragmentSeatAvailability { Arguments = bndl };
            return CustomDialogfragment;

        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {

            base.OnCreateDialog(savedInstanceState);
            var builder = new AlertDialog.Builder(this.Activity);
            View view = this.Activity.LayoutInflater.Inflate(Resource.Layout.shareRecycleTabledialog, null);

            view.FindViewById<TextView>(Resource.Id.dialogTitle).Text = MainActivity.Current.GetString(Resource.String.seatAvailability);

            if (view != null)
            {
                // The list order sets the row order. The msg strings are the exact labels the
                // click handler compares to pick a channel.
                List<shareDialog> shareDialogs = new List<shareDialog>();
                shareDialogs.Add(new shareDialog { image = Resource.Drawable.ic_email, msg = "Email" });
                shareDialogs.Add(new shareDialog { image = Resource.Drawable.ic_whatsap, msg = "WhatsApp" });
                shareDialogs.Add(new shareDialog { image = Resource.Drawable.ic_sms, msg = "SMS" });

                recyclerview = view.FindViewById<RecyclerView>(Resource.Id.shareDialog_recyclerview);
                recyclerview_layoutmanger = new LinearLayoutManager(MainActivity.Current, LinearLayoutManager.Vertical, false);
                recyclerview.SetLayoutManager(recyclerview_layoutmanger);
                // If "share_msg" is absent, the adapter gets an empty string. Parsing then happens
                // only when a row is tapped.
                recyclerview_adapter = new ShareDialogAdapter(shareDialogs, MainActivity.Current, Arguments.GetString("share_msg", ""));
                recyclerview.SetAdapter(recyclerview_adapter);

                builder.SetView(view);
            }
            return builder.Create();
        }
    }

    class ShareDialogAdapter : RecyclerView.Adapter
    {
        Context context;
        List<shareDialog> response;
        protected string Message;

        /// <summary>
        /// The same msg string is stored once and handed to every holder this adapter creates.
        /// </summary>
        public ShareDialogAdapter(List<shareDialog> response, Context context, string msg)
        {
            this.response = response;
            this.context = context;
            Message = msg;
        }


        public override int ItemCount
        {
            get
            {
                return response.Count;
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            MyView myholder = holder as MyView;
            myholder.Img.SetImageResource(response[position].image);
            myholder.Msg.Text = response[position].msg;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View v = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.dialogshareelements, parent, false);
            ImageView img = v.FindViewById<ImageView>(Resource.Id.ic_share_dialog);
            TextView msg = v.FindViewById<TextView>(Resource.Id.share_msg_dialog);


            // Each holder gets its click handler once, in its constructor. A recycled holder
            // therefore keeps one handler, and rebinding only swaps its icon and label.
            MyView myholder = new MyView(v, Message) { Img = img, Msg = msg };


            return myholder;
        }

        public class MyView : RecyclerView.ViewHolder
        {
            public MyView(View view, string _msg) : base(view)
            {

                mainview = view;
                mainview.Click += delegate (object s, EventArgs args)
                {
                    Context context = mainview.Context;
                    // The channel comes from the label text of the tapped row, not from the bound
                    // position. The cast requires the row layout's root to be a LinearLayout.
                    var value = ((s as LinearLayout).FindViewById<TextView>(Resource.Id.share_msg_dialog)).Text;

                    // The payload is parsed again on every tap.
                    var seatObj = JsonConvert.DeserializeObject<SeatDataAR>(_msg);

                    string msg = "Hello,\n\nPlease find my train itinerary for Seat Availability Train " + seatObj.TrainNumber + " From " + seatObj.Source + " To " + seatObj.Destination + "\n\n";

                    // Adds one line per availability entry: the departure date, a space, the
                    // status, then a newline.
                    for (int i = 0; i < seatObj.availabilityListObjects.Count; i++)
                    {
                        msg += seatObj.availabilityListObjects[i].TrainDateOfDeparture + " " + seatObj.availabilityListObjects[i].TrainStatus + "\n";
                    }

                    msg += "\n\n Thanks, " +
                            "\nSent using Hotfoot App for Android : https://share.example/android"
                            + "\nAlso available on iPhone & iPad : https://share.example/ios";

                    ShareData shareData = new ShareData();
                    // For Email, each newline becomes "<br>" and Type is 1. WhatsApp gives Type 2.
                    // Any other label, including "SMS", gives Type 3 with the text unchanged.
                    if (value.Equals("Email"))
                    {
                        shareData.Type = 1;
                        shareData.Message = msg.Replace("\n", "<br>");
                    }
                    else if (value.Equals("WhatsApp"))
                    {
                        shareData.Type = 2;
                        shareData.Message = msg;
                    }
                    else
                    {
                        shareData.Type = 3;
                        shareData.Message = msg;
                    }

                    // When the "appVersionValue" key exists but holds null, the subject ends in
                    // "(version )".
                    if (Helpers.Application.Current.Properties.ContainsKey("appVersionValue"))
                    {
                        shareData.Subject = "Hotfoot App just sent you PNR status (version " + (Helpers.Application.Current.Properties["appVersionValue"] == null ? "" : Helpers.Application.Current.Properties["appVersionValue"].ToString()) + ")";
                    }
                    else
                    {
                        shareData.Subject = "Hotfoot App just sent you PNR status";
                    }


                    NativeHelper.ShareText(shareData);
                };
            }

            public View mainview { get; set; }
            public ImageView Img { get; set; }
            public TextView Msg { get; set; }
        }

    }
}
