/*
 * Shows a social page in a web view through NativeHelper.BindWebView. When Arguments exist, the
 * page comes from their "notifURL" entry; when Arguments is null, fbUrl is used. Two floating
 * buttons show the activity's progress bar and then reload the view with fbUrl or twtUrl. The view
 * is built once and kept in rootView, so going back to the fragment keeps the loaded page and does
 * not add the click handlers twice.
 */
using System;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using RailApp.Helpers;
using RailApp.Services;
using Android.Support.Design.Widget;
using Android.Support.V7.Widget;
using Android.Support.V4.Content;
using Android.Support.Design.Internal;
using Android.Content.PM;

namespace RailApp.Droid.Fragments.Notification
{
    public class NewNotifFragment : Android.Support.V4.App.Fragment
    {
        static bool isFabOpen = false;
        View rootView;

        /// <summary>
        /// Only fab_fb and fab_twt are looked up and wired. fabMain is declared alongside them but
        /// gets no view here.
        /// </summary>
        private Android.Support.Design.Widget.FloatingActionButton fabMain, fab_fb, fab_twt;
        string fbUrl = "https://www.facebook.com/pg/exampletrainapp/posts/?ref=page_internal";
        string twtUrl = "https://twitter.com/exampletrainapp";
        ProgressBar progressBar;
        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle)
        {
            NewNotifFragment fragment = new NewNotifFragment();
            if (bundle != null)
            {
                fragment.Arguments = bundle;
            }

            return fragment;
        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            HasOptionsMenu = true;
        }
        /// <summary>
        /// Later calls return the cached view without inflating again or touching the progress bar.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (rootView == null)
            {
                // The progress bar is the activity's shared one, not a view of this layout. It is
                // shown before the first page load.
                progressBar = ((MainActivity)MainActivity.Current).FindViewById<Android.Widget.ProgressBar>(Resource.Id.progressbar);
                progressBar.Visibility = ViewStates.Visible;

                rootView = inflater.Inflate(Resource.Layout.NewSnotification, container, false);
                fab_fb = (Android.Support.Design.Widget.FloatingActionButton)rootView.FindViewById(Resource.Id.fab_fb);
                fab_twt = (Android.Support.Design.Widget.FloatingActionButton)rootView.FindViewById(Resource.Id.fab_twitter);

                // If Arguments exists but "notifURL" is null or empty, no page is loaded at all.
                // The fbUrl fallback applies only when Arguments itself is null.
                if (Arguments != null)
                {
                    string url = Arguments.GetString("notifURL");
                    if (!string.IsNullOrEmpty(url))
                        NativeHelper.BindWebView(rootView, url);
                }
                else
                {
                    NativeHelper.BindWebView(rootView, fbUrl);
                }



                // Each button shows the progress bar before rebinding, so a tap behaves like the
                // first load.
                fab_fb.Click += (object o, EventArgs e) =>
                {
                    progressBar.Visibility = ViewStates.Visible;
                    NativeHelper.BindWebView(rootView, fbUrl);
                };
                fab_twt.Click += (object o, EventArgs e) =>
                {
                    progressBar.Visibility = ViewStates.Visible;
                    NativeHelper.BindWebView(rootView, twtUrl);
                };
            }

            return rootView;
        }


    }
}
