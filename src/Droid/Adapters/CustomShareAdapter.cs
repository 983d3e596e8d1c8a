/*
 * Lists the apps that can receive a share as icon-and-label items, and on a tap sends the train's
 * live running status and a saved picture straight to the chosen app. The adapter is its own click
 * listener: each icon's Tag holds its position, which OnClick uses to find the ResolveInfo, build
 * the message from the running-status result, collapse the share sheet and start the target
 * activity with the picture attached through a content URI.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Media;
using Android.Net;
using Android.Support.Design.Widget;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using Java.IO;
using Java.Lang;
using RailApp.Helpers;
using RailApp.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RailApp.Droid.Adapters
{
    class CustomShareAdapter : RecyclerView.Adapter, View.IOnClickListener
    {

        /// <summary>
        /// Activities that can handle the share; ItemCount and the click handler both index into
        /// it.
        /// </summary>
        IList<ResolveInfo> resolveInfo;
        Context context;
        string imagePath;
        private BottomSheetBehavior shareBtmShtBehavior;
        private FloatingActionButton refreshLiveStatus;
        private LiveStatusRunningRoot result;

        public CustomShareAdapter(IList<ResolveInfo> resolveInfo,
         Context context, string imagePath, BottomSheetBehavior shareBtmShtBehavior, FloatingActionButton refreshLiveStatus,
         LiveStatusRunningRoot result)
        {
            this.resolveInfo = resolveInfo;
            this.context = context;
            this.imagePath = imagePath;
            this.shareBtmShtBehavior = shareBtmShtBehavior;
            this.refreshLiveStatus = refreshLiveStatus;
            this.result = result;
        }

        public override int ItemCount
        {
            get
            {
                return resolveInfo.Count;
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var holderView = holder as MyView;

            holderView.Text.Text = resolveInfo[position].ActivityInfo.LoadLabel(context.PackageManager);
            holderView.Img.SetBackgroundDrawable(resolveInfo[position].ActivityInfo.LoadIcon(context.PackageManager));
            // Tag is set after the listener, which is harmless because OnClick reads it only when
            // a tap happens.
            holderView.Img.SetOnClickListener(this);
            holderView.Img.Tag = position;

        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View v = LayoutInflater.From(parent.Context).
            Inflate(Resource.Layout.share_weightage, parent, false);

            var img = v.FindViewById<ImageView>(Resource.Id.img);
            var text = v.FindViewById<TextView>(Resource.Id.text);

            var vh = new MyView(v)
            {
                Img = img,
                Text = text
            };
            return vh;
        }

        public void OnClick(View v)
        {
            if (v.Id == (Resource.Id.img))
            {
                try
                {
                    // Station names come from the first and last route entries, so a route with 5
                    // stops uses route[0] and route[4]; an empty route throws and nothing is
                    // shared.
                    string message = "Hello,<br><br>I’m sharing train running status of " + result.Data.trainnumber + " " + result.Data.trainname +
                            " from " + result.Data.route[0].stationname + " to " + result.Data.route[(result.Data.route.Count - 1)].stationname +
                            ". See attached.<br><br>Thanks,<br><br>Sent using Trainpulse App for Android : https://trainpulse.example/android<br>Also available on iPhone & iPad : https://trainpulse.example/ios";

                    string subject = "";
                    // The app version goes into the subject only when it was stored in the shared
                    // properties; otherwise a fixed subject is used.
                    if (RailApp.Helpers.Application.Current.Properties.ContainsKey("appVersionValue"))
                    {
                        subject = "Trainpulse App just sent you train running status (version " + RailApp.Helpers.Application.Current.Properties["appVersionValue"]?.ToString() + ")";
                    }
                    else
                    {
                        subject = "Trainpulse App just sent you tarin running status";
                    }

                    // The share sheet is collapsed and the refresh button shown again before the
                    // target app opens.
                    shareBtmShtBehavior.State = BottomSheetBehavior.StateCollapsed;
                    refreshLiveStatus.Visibility = ViewStates.Visible;

                    // The picture is exposed through a FileProvider content URI under the
                    // provider_authority string, which must match the provider declared for the
                    // app for this lookup to succeed.
                    Android.Net.Uri contentUris = FileProvider.GetUriForFile(((MainActivity)MainActivity.Current), ((MainActivity)MainActivity.Current).GetString(Resource.String.provider_authority), new Java.IO.File(imagePath));

                    int pos = Convert.ToInt32(v.Tag);
                    var res = resolveInfo[pos].ActivityInfo;

                    // Pointing the intent at this exact activity sends the share to the tapped app
                    // rather than to a system picker.
                    ComponentName name = new ComponentName(res.ApplicationInfo.PackageName, res.Name);

                    Intent intentShareFile = new Intent(Intent.ActionSend);

                    // Targets whose activity name contains this package string get plain text,
                    // with each <br> turned into a newline and no subject; others get the subject
                    // and the message rendered from HTML.
                    if (res.Name.Contains("com.whatsapp"))
                    {
                        intentShareFile.SetType("*/*"); // Share text only
                    }
                    else
                    {
                        intentShareFile.SetType("text/html|image/*");
                    }

                    if (res.Name.Contains("com.whatsapp"))
                    {
                        intentShareFile.PutExtra(Intent.ExtraText, message.Replace("<br>", "\n"));
                    }
                    else
                    {
                        intentShareFile.PutExtra(Intent.ExtraSubject, subject);
                        intentShareFile.PutExtra(Intent.ExtraText, Html.FromHtml(message));
                    }

                    intentShareFile.PutExtra(Intent.ExtraStream, contentUris);
                    intentShareFile.SetFlags(ActivityFlags.GrantReadUriPermission);
                    intentShareFile.AddCategory(Intent.CategoryLauncher);
                    intentShareFile.SetFlags(ActivityFlags.NewTask
                            | ActivityFlags.ResetTaskIfNeeded);

                    intentShareFile.SetComponent(name);

                    // For the matched package the intent goes through a chooser titled with the
                    // plain-text message; for others the activity is started directly.
                    if (res.Name.Contains("com.whatsapp"))
                    {
                        ((MainActivity)MainActivity.Current).StartActivity(Intent.CreateChooser(intentShareFile, message.Replace("<br>", "\n")));
                    }
                    else
                    {
                        ((MainActivity)MainActivity.Current).StartActivity(intentShareFile);
                    }
                }
                catch (System.Exception)
                {

                }
            }
        }

        /// <summary>
        /// Holds the icon and label of one share target.
        /// </summary>
        public class MyView : RecyclerView.ViewHolder
        {

            public View mainview { get; set; }
            public TextView Text { get; set; }
            public ImageView Img { get; set; }
            public MyView(View view) : base(view)
            {
                mainview = view;

            }

        }
    }
}
