/*
 * Shows the More screen: a list of two web links with icons, a second list filled from a contact
 * string-array resource, and a button. When the view is first created, it starts GetComplaintURI,
 * which fetches a DataWrapper through processCall mode 0 and keeps its complaint and tracking
 * URLs. Tapping the first or second link row opens the matching URL in HtmlFragment. The same
 * DataWrapper supplies the device, OS and app version text that ShareIntent puts into a plain-text
 * send intent.
 */
using System;
using System.Text;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using RailApp.Droid.Fragments.PNR;
using RailApp.Helpers;
using RailApp.Services;

namespace RailApp.Droid.Fragments.Guide
{
    public class More : Android.Support.V4.App.Fragment
    {
        View view;
        private ListView listView, listViewSengSuggestion;
        private Button writeToUs;
        private String complaintUrl, complaintTrackUrl;
        /// <summary>
        /// imageId and items are parallel arrays read by MoreListAdapter, with index 0 for the
        /// complaint row and 1 for tracking. items is built in a field initializer from
        /// MainActivity.Current, so that must be set before More is constructed.
        /// </summary>
        int[] imageId = { Resource.Drawable.group_email, Resource.Drawable.traintracking };
        String[] items = { MainActivity.Current.GetString(Resource.String.complaint_system),
                            MainActivity.Current.GetString(Resource.String.train_tracking)};
        /// <summary>
        /// Last parsed backend reply, null until GetComplaintURI succeeds; ShareIntent needs it
        /// set.
        /// </summary>
        DataWrapper response;
        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle)
        {
            var fragment = new More();
            if (bundle != null)
            {
                fragment.Arguments = bundle;
            }
            return fragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (view == null)
            {
                view = inflater.Inflate(Resource.Layout.More, container, false);
                // Not awaited, so the lists are wired while the request runs. Until it completes,
                // complaintUrl and complaintTrackUrl are null, so a tap that early passes a null
                // URL.
                GetComplaintURI();
                listView = view.FindViewById<ListView>(Resource.Id.listView);
                listViewSengSuggestion = view.FindViewById<ListView>(Resource.Id.listView1);
                writeToUs = view.FindViewById<Button>(Resource.Id.button_WriteUS);
                MoreListAdapter adapter = new MoreListAdapter(MainActivity.Current, imageId, items);
                listViewSengSuggestion.Adapter = new ContactSelrovexPopupAdapter(Resources.GetStringArray(Resource.Array.contact_selrovex_info_list));
                writeToUs.Click += (s, e) =>
                {
                };

                listView.Adapter = adapter;

                // Row positions follow the order of items and imageId.
                listView.ItemClick += (s, e) =>
                {
                    if (e.Position == 0)
                    {
                        HTML_RequestData request_data = new HTML_RequestData();
                        request_data.URL = complaintUrl;
                        request_data.Title = GetString(Resource.String.complaint_system);
                        request_data.isSELROVEX = true;
                        MainActivity.bringFragment(MainActivity.Current, HtmlFragment.newInstance(null, request_data), true, null);
                    }
                    else if (e.Position == 1)
                    {
                        HTML_RequestData request_data = new HTML_RequestData();
                        request_data.URL = complaintTrackUrl;
                        request_data.Title = GetString(Resource.String.train_tracking);
                        request_data.isSELROVEX = true;
                        MainActivity.bringFragment(MainActivity.Current, HtmlFragment.newInstance(null, request_data), true, null);
                    }
                };
            }
            else
            {
                // Detaches the kept view from its previous container, since a view may have only
                // one parent.
                ViewGroup parents = (ViewGroup)view.Parent;
                if (parents != null)
                {
                    parents.RemoveView(view);
                }
            }
            MainActivity.Current.Title = MainActivity.Current.GetString(Resource.String.app_name);
            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progress_bar).Visibility = ViewStates.Gone;
            Android.Support.V7.Widget.Toolbar toolbar = MainActivity.Current.FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.tool_bar);
            if (toolbar != null)
            {
                toolbar.SetBackgroundColor(Color.ParseColor("#125073"));
                MainActivity.Current.SetSupportActionBar(toolbar);
                MainActivity.Current.SupportActionBar.Title = GetString(Resource.String.more);
                MainActivity.Current.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            }
            return view;
        }

        /// <summary>
        /// Builds the message from the model, OS version and app version fields of response,
        /// followed by a fixed footer, and adds a fixed subject and recipient. No URI is set, so
        /// the intent is matched by its text/plain type.
        /// </summary>
        private void ShareIntent()
        {
            string shareBody = "Sent using Hotfoot App for Android : https://hotfoot.example/android\nAlso available on iPhone & iPad : https://hotfoot.example/ios";
            var message = "Device Type: " + response.modelValue +
                    "\nOS Version : " + response.osVersionValue +
                    "\nApp Version: " + response.appVersionValue +
                    "\n" + shareBody;
            String subject = "Feedback on Hotfoot";
            var email = "feedback@hotfoot.example";

            Intent emailIntent = new Intent(Intent.ActionSend);
            //The intent does not have a URI, so declare the "text/plain" MIME type
            emailIntent.SetType("text/plain");
            emailIntent.PutExtra(Intent.ExtraEmail, email);
            emailIntent.PutExtra(Intent.ExtraSubject, subject);

            emailIntent.PutExtra(Intent.ExtraText, message);
            StartActivity(emailIntent);
        }

        private async void GetComplaintURI()
        {
            try
            {
                // Mode 0 with empty data. "Error" and empty replies leave both URLs null, and
                // parse failures are logged.
                var response = await processCall(0, "");

                if (!string.IsNullOrEmpty(response) && response != "Error")
                {
                    this.response = JsonConvert.DeserializeObject<DataWrapper>(response);
                    complaintUrl = this.response.complaintUrl.ToString();
                    complaintTrackUrl = this.response.complaintTrackUrl.ToString();
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e);
                NativeHelper.LogException("More GetComplaintURI", e);
            }
        }

        /// <summary>
        /// Same as Guide.processCall: it runs Process.Data off the UI thread and resumes on the
        /// captured context, so the result can be applied to views.
        /// </summary>
        private async Task<string> processCall(int mode, string data)
        {
            var result = await Task.Run<string>(() =>
            {
                return Process.Data(mode, data);
            }).ConfigureAwait(true);

            return result;
        }
    }
}
