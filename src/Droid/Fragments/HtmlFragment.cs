/*
 * Fragment that shows the web page described by an HTML_RequestData. newInstance keeps the data on
 * the instance, OnCreateView inflates the layout, and OnViewCreated sets the activity title, shows
 * the progress bar, colours and installs the toolbar, then passes the URL to
 * NativeHelper.BindWebView. Every step reaches the host activity through MainActivity.Current, and
 * any exception there is logged rather than thrown.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using RailApp.Helpers;
using RailApp.Services;
using System;

namespace RailApp.Droid.Fragments
{
    public class HtmlFragment : Android.Support.V4.App.Fragment
    {
        /// <summary>
        /// Held in a plain field, with its title and URL also copied into Arguments; when it is null,
        /// those copies are used instead.
        /// </summary>
        HTML_RequestData webData;

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
        }

        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle, HTML_RequestData data)
        {
            HtmlFragment fragment = new HtmlFragment();

            if (bundle != null)
            {
                fragment.Arguments = bundle;
            }
            fragment.webData = data;
            if (data != null)
            {
                if (fragment.Arguments == null)
                {
                    fragment.Arguments = new Bundle();
                }
                fragment.Arguments.PutString("html_title", data.Title);
                fragment.Arguments.PutString("html_url", data.URL);
            }
            return fragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.insta_html_fragment_view, container, false);
            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            try
            {
                string pageTitle = webData != null ? webData.Title : (Arguments != null ? Arguments.GetString("html_title") : null);
                string pageUrl = webData != null ? webData.URL : (Arguments != null ? Arguments.GetString("html_url") : null);
                MainActivity.Current.Title = "";
                // The title is cleared first, so a missing page title leaves it blank.
                if (!string.IsNullOrEmpty(pageTitle))
                {
                    MainActivity.Current.Title = pageTitle;
                }
                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.pBarHTMLfragmentView).Visibility = ViewStates.Visible;
                Android.Support.V7.Widget.Toolbar toolbar = MainActivity.Current.FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                // The toolbar is looked up on the activity and may be absent from its layout.
                if (toolbar != null)
                {
                    toolbar.SetBackgroundColor(Color.ParseColor("#125073"));
                    MainActivity.Current.SetSupportActionBar(toolbar);
                    // Copies the title set above, so it is either the page title or empty.
                    MainActivity.Current.SupportActionBar.Title = MainActivity.Current.Title;
                }

                if (!string.IsNullOrEmpty(pageUrl))
                {
                    NativeHelper.BindWebView(view, pageUrl);
                }

                view.ViewTreeObserver.AddOnGlobalLayoutListener(new Helpers.AdmobKeyboardListener());
            }
            catch (Exception ex)
            {
                NativeHelper.LogException("HtmlFragmentView", ex);
            }
        }
    }
}
