/*
 * Shows the user's feedback thread with the operator and lets them send a new message together
 * with a star rating. When the view is built, GetFeedBackAsync loads the earlier rating and
 * messages (mode 235) into FeedbackListAdapter. The send button posts the message and current
 * rating (mode 236). On success it appends the message to the list locally rather than reloading
 * the thread. Raising the rating above 3 by hand opens CustomDialog, which asks the user to rate
 * the app in the store. All requests go through processCall while the activity's shared loading
 * bar is shown.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using HtmlAgilityPack;
using RailApp.Helpers;
using RailApp.Services;
using RailApp.Droid.Fragments.Adapters;
using System.Collections.Generic;
using Android.Content.PM;
using System.Threading.Tasks;
using RailApp.Droid.Fragments.Utility;
using System.Timers;

namespace RailApp.Droid.Fragments.Home
{
    public class FeedbackChatThreadFragment : Android.Support.V4.App.Fragment, RatingBar.IOnRatingBarChangeListener
    {
        private AlertDialog dialog;
        private AlertDialog rateDialog;
        private ImageView closeButton;
        private ImageView submitFeedbackButton;
        private AppCompatRatingBar ratingUs;
        private EditText feedbackEditText;
        private RecyclerView feedbacklist;
        private float valueRate;
        private RecyclerView.LayoutManager recyclerview_layoutmanger;
        private FeedbackListAdapter recyclerview_adapter;
        /// <summary>
        /// Used only when a message is sent before any thread was loaded; it seeds a new adapter
        /// with that first message.
        /// </summary>
        private List<FeedbackDetail> feedbackTempList = new List<FeedbackDetail>();
        private Android.Support.V7.Widget.Toolbar toolbar;
        private FeedBackData data;
        /// <summary>
        /// The bundle is optional; without one, Arguments stays unset.
        /// </summary>
        public static FeedbackChatThreadFragment newInstance(Bundle bundle)
        {
            FeedbackChatThreadFragment fragment = new FeedbackChatThreadFragment();
            if (bundle != null)
            {
                fragment.Arguments = bundle;
            }

            return fragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false: the container only supplies layout parameters, and the
            // framework adds the view itself.
            View view = inflater.Inflate(Resource.Layout.standardfeedback, container, false);

            if (view != null)
            {
                closeButton = (ImageView)view.FindViewById(Resource.Id.closeButton);
                ratingUs = view.FindViewById<AppCompatRatingBar>(Resource.Id.ratingBar);
                submitFeedbackButton = (ImageView)view.FindViewById(Resource.Id.sendButton);
                feedbackEditText = (EditText)view.FindViewById(Resource.Id.txt_feedback);
                feedbacklist = (RecyclerView)view.FindViewById(Resource.Id.feedback_list);

                // Starts the load and returns at its first await. The rating it sets later arrives
                // after the listener below is attached.
                GetFeedBackAsync();

                // This fragment handles rating changes itself through OnRatingChanged.
                ratingUs.OnRatingBarChangeListener = (RatingBar.IOnRatingBarChangeListener)this;

                closeButton.Click += (s, args) =>
                {
                    if (dialog != null)
                        dialog.Dismiss();
                    MainActivity.Current.OnBackPressed();
                };

                submitFeedbackButton.Click += async (s, args) =>
                {
                    // Taps after the fragment is detached skip all work and only hide the loading
                    // bar.
                    if (IsAdded)
                    {
                        if (!TextUtils.IsEmpty(feedbackEditText.Text.ToString()))
                        {
                            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressbarLoading).Visibility = ViewStates.Visible;
                            FeedbackWrapper inputModel = new FeedbackWrapper();
                            inputModel.Message = feedbackEditText.Text.ToString();
                            // The rating is truncated to a whole number, so 3.5 stars is sent as
                            // 3.
                            inputModel.Rating = (int)ratingUs.Rating;
                            var response = await processCall(236, JsonConvert.SerializeObject(inputModel));
                            // An empty response or the literal "Error" is treated as failure. No
                            // message is shown; the loading bar is simply hidden at the end.
                            if (!string.IsNullOrEmpty(response) && response != "Error")
                            {
                                FeedbackSubmit model = JsonConvert.DeserializeObject<FeedbackSubmit>(response);
                                // When Status is false, the server's own Message is shown as a
                                // toast and the typed text is kept.
                                if (model.Status)
                                {
                                    if (dialog != null)
                                        dialog.Dismiss();
                                    // Builds a local entry from the typed text, which is cleared
                                    // only after this. It carries the device's local time, and
                                    // IsAdmin is false to mark it as the user's own message.
                                    FeedbackDetail feed = new FeedbackDetail();
                                    feed.Message = feedbackEditText.Text.ToString();
                                    feed.DateDisplayed = DateTime.Now.ToString("dd-MM-yyyy HH:mm");
                                    feed.IsAdmin = false;
                                    // If a thread was loaded or a message was already sent, the
                                    // entry is appended. Otherwise a new adapter is built over
                                    // feedbackTempList, with this message as its first row.
                                    if (recyclerview_adapter != null)
                                    {
                                        recyclerview_adapter.UpdateList(feed);
                                    }
                                    else
                                    {
                                        feedbackTempList.Add(feed);
                                        recyclerview_layoutmanger = new LinearLayoutManager(MainActivity.Current, LinearLayoutManager.Vertical, false);
                                        feedbacklist.SetLayoutManager(recyclerview_layoutmanger);
                                        recyclerview_adapter = new FeedbackListAdapter(feedbackTempList, feedbacklist);
                                        feedbacklist.SetAdapter(recyclerview_adapter);
                                        recyclerview_adapter.UpdateList(null);
                                    }
                                    NativeHelper.ShowToast(MainActivity.Current.GetString(Resource.String.feedback_submitted));
                                    feedbackEditText.Text = "";
                                }
                                else
                                {
                                    NativeHelper.ShowToast(model.Message);
                                }
                            }

                        }
                        else
                        {
                            NativeHelper.ShowToast(Resources.GetString(Resource.String.feedback_empty));
                        }
                    }
                    // Runs on every path, including empty text and a detached fragment, so the
                    // loading bar is always hidden afterwards.
                    MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressbarLoading).Visibility = ViewStates.Gone;
                };


            }
            return view;
        }

        /// <summary>
        /// Runs as async void: the loading bar is shown, and the results are applied on the UI
        /// thread once mode 235 returns. The request body is empty.
        /// </summary>
        private async void GetFeedBackAsync()
        {
            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressbarLoading).Visibility = ViewStates.Visible;
            var response = await processCall(235, "");
            if (!string.IsNullOrEmpty(response) && response != "Error")
            {
                FeedBackRootObject model = JsonConvert.DeserializeObject<FeedBackRootObject>(response);
                if (model.Status)
                {
                    if (model.Data != null)
                    {
                        // Setting the rating in code reaches OnRatingChanged with fromUser false,
                        // so the rate dialog is not opened.
                        ratingUs.Rating = model.Data.Rating;
                    }

                    // The message list is shown only when both Data and its FeedbackDetail are
                    // present. Otherwise the list is left without an adapter.
                    if (model.Data != null && model.Data.FeedbackDetail != null)
                    {
                        SetAdapterData(model.Data.FeedbackDetail);
                    }
                }
                else
                {
                    // When Status is false, the rating bar is reset to no stars.
                    ratingUs.Rating = 0;

                }
            }
            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressbarLoading).Visibility = ViewStates.Gone;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressbarLoading).Visibility = ViewStates.Gone;
            // Uses the activity's toolbar as this screen's action bar, with an up arrow and the
            // title "Feedback".
            toolbar = MainActivity.Current.FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            if (toolbar != null)
            {
                toolbar.SetBackgroundColor(Color.ParseColor("#125073"));
                MainActivity.Current.SetSupportActionBar(toolbar);
                MainActivity.Current.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                MainActivity.Current.SupportActionBar.Title = "Feedback";
            }
        }

        /// <summary>
        /// Runs Process.Data on a thread-pool thread, and resumes callers on the UI context so they
        /// can update views.
        /// </summary>
        private async Task<String> processCall(int mode, String data)
        {
            return await Task.Run(() =>
            {
                return Process.Data(mode, data);
            }
            ).ConfigureAwait(continueOnCapturedContext: true);
        }

        /// <summary>
        /// Each call builds a new layout manager and a new adapter over the given list, replacing
        /// any earlier ones.
        /// </summary>
        private void SetAdapterData(List<FeedbackDetail> response)
        {
            recyclerview_layoutmanger = new LinearLayoutManager(MainActivity.Current, LinearLayoutManager.Vertical, false);
            feedbacklist.SetLayoutManager(recyclerview_layoutmanger);
            recyclerview_adapter = new FeedbackListAdapter(response, feedbacklist);
            feedbacklist.SetAdapter(recyclerview_adapter);
            recyclerview_adapter.UpdateList(null);
        }

        /// <summary>
        /// Only changes made by the user count, and only above 3: 4 or 4.5 opens the dialog, 3 does
        /// not.
        /// </summary>
        public void OnRatingChanged(RatingBar ratingBar, float rating, bool fromUser)
        {
            if (rating > 3 && fromUser)
            {
                CustomDialog customDialog = CustomDialog.newInstance(null);
                // Shown through the framework FragmentManager because CustomDialog derives from
                // Android.App.DialogFragment, not the support one.
                customDialog.Show(MainActivity.Current.FragmentManager, "custom");
            }
        }

        /// <summary>
        /// Dialog asking the user to rate the app. It offers rate now or later, and opens the store
        /// page after five seconds if it is still showing.
        /// </summary>
        public class CustomDialog : Android.App.DialogFragment
        {
            private AlertDialog rateDialog;
            private System.Timers.Timer timer;

            public static CustomDialog newInstance(Bundle bundle)
            {
                CustomDialog customDialog = new CustomDialog();
                if (bundle != null)
                {
                    customDialog.Arguments = bundle;
                }

                return customDialog;
            }

            /// <summary>
            /// Builds an AlertDialog from the ratedialog layout and makes it non-cancelable, so
            /// back and outside taps do not close it. It then starts the five-second timer and
            /// shows the dialog before returning it.
            /// </summary>
            public override Dialog OnCreateDialog(Bundle savedInstanceState)
            {

                AlertDialog.Builder builder = new AlertDialog.Builder(this.Activity);
                View view = Activity.LayoutInflater.Inflate(Resource.Layout.ratedialog, null);

                if (view != null)
                {
                    Button rateNow = (Button)view.FindViewById(Resource.Id.positive_button_rateus);
                    Button later = (Button)view.FindViewById(Resource.Id.negative_button_rateus);

                    rateNow.Click += (s, args) =>
                    {
                        if (rateDialog != null)
                            rateDialog.Dismiss();
                        RateApp(MainActivity.Current);
                    };

                    later.Click += (s, args) =>
                    {
                        if (rateDialog != null)
                            rateDialog.Dismiss();
                    };

                    builder.SetView(view);
                    rateDialog = builder.Create();
                    rateDialog.SetCancelable(false);
                    RateTimer();
                    rateDialog.Show();
                }

                return rateDialog;
            }

            /// <summary>
            /// Opens the page in the rate_url string resource with a VIEW intent, only while the
            /// fragment is added. A failure to start the activity is written to the console.
            /// </summary>
            private void RateApp(Context context)
            {
                if (IsAdded)
                {
                    try
                    {
                        Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(GetString(Resource.String.rate_url)));
                        context.StartActivity(intent);

                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e);
                    }
                }
            }

            /// <summary>
            /// A one-shot timer: AutoReset is false, so Elapsed fires once, 5000 ms after it is
            /// enabled. It then dismisses the dialog and opens the store page.
            /// </summary>
            private void RateTimer()
            {
                timer = new System.Timers.Timer();
                timer.Interval = 5000;  //milliseconds
                timer.AutoReset = false;
                timer.Elapsed += delegate
                {
                    if (rateDialog != null)
                        rateDialog.Dismiss();
                    RateApp(MainActivity.Current);
                };
                timer.Enabled = true;
            }
        }

    }
}
