/*
 * Shows a single photo post. newInstance attaches a bundle whose "detailed_data" string holds a
 * JSON-serialized EdgeLocationToMedias. Once the layout is inflated, OnViewCreated deserializes
 * that JSON, loads display_url into the image through Picasso and puts displaytext into the
 * caption. It also sets the host activity's title and toolbar and toggles the shared progress
 * spinner, so MainActivity.Current must already hold those views.
 */
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using Square.Picasso;
using RailApp.Helpers;
using RailApp.Services;
using System;

namespace RailApp.Droid.Fragments.NearBy
{
    public class InstaDetailFragment: Fragment
    {
        /// <summary>
        /// Captured in OnAttach so that Picasso has a context when the view is filled later in
        /// OnViewCreated.
        /// </summary>
        Context context;
        System.Collections.Generic.List<EdgeLocationToMedias> data = null;
        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            this.context = context;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Arguments are attached only when a bundle is given; without one, OnViewCreated skips the
        /// post and leaves the image and caption as the layout defines them.
        /// </summary>
        public static Fragment newInstance(Bundle bundle)
        {
            var newFragment = new InstaDetailFragment();
            if (bundle != null)
            {
                newFragment.Arguments = bundle;
            }
            return newFragment as Fragment;
        }

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.instadetailfragmentlayout, container, false);
        }
        public override void OnViewCreated(Android.Views.View view, Bundle savedInstanceState)
        {
            try
            {
                MainActivity.Current.Title = "Details";
                View progressBar = MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progress);
                // The spinner is shown while the post is filled and hidden as the last step of the
                // try block; if any earlier step throws, the catch only logs and the spinner stays
                // visible.
                progressBar.Visibility = ViewStates.Visible;
                var toolbar = MainActivity.Current.FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolBar);
                if (toolbar != null)
                {
                    toolbar.SetBackgroundColor(Android.Graphics.Color.ParseColor("#125073"));
                    MainActivity.Current.SetSupportActionBar(toolbar);
                    MainActivity.Current.SupportActionBar.Title = MainActivity.Current.Title;
                    MainActivity.Current.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                }
                ImageView image = (ImageView)view.FindViewById(Resource.Id.display_Image);
                TextView text = (TextView)view.FindViewById(Resource.Id.instapost_display_text);
                if (Arguments != null)
                {
                    var intentData = Arguments.GetString("detailed_data");
                    // Deserializing a missing or malformed string throws, and the exception is
                    // logged by the catch below.
                    var obj = JsonConvert.DeserializeObject<EdgeLocationToMedias>(intentData);
                    // The splash drawable stands in until Picasso has fetched the photo.
                    Picasso.With(context).Load(obj.display_url).Placeholder(Resource.Drawable.rail_splash).Into(image);
                    // A null or empty caption collapses the text view with Gone, so it takes no
                    // space under the image.
                    if (obj.displaytext != "" && obj.displaytext != null)
                    {
                        text.Text = obj.displaytext;
                    }
                    else
                    {
                        text.Visibility = ViewStates.Gone;
                    }
                }
                progressBar.Visibility = ViewStates.Gone;
            }
            catch (Exception exception)
            {
                NativeHelper.LogException("Error", exception);
            }
        }
    }

}
