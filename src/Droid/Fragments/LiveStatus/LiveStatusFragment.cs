/*
 * Builds the search screen where a passenger picks a train and asks for its running status.
 * Tapping the text field opens AutoSearchFragment as a dialog, and its pick comes back through
 * OnTrainListClicked. Tapping a recent-search row comes back through OnHistoryClick. Both fill the
 * field text and the shared popTrain field. The search button takes the train number from the
 * field, fetches the route, copies it into a LiveStatusRunningRoot and opens LiveStatusRunning
 * with it as JSON in a bundle, then sends popTrain on and stores the field text under
 * "SearchedTrain". The inflated view is kept in a field, so coming back to this screen reuses it
 * and can refill the text from the stored search.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Android.Net;
using Android.Support.V7.Widget;
using System.Collections.Generic;
using Android.Runtime;
using Android.Provider;
using Android.Graphics;
using Android;
using Android.Gms.Ads;
using Newtonsoft.Json;
using RailApp.Droid.Adapters;
using RailApp.Helpers;
using RailApp.Droid.Fragments.Utility;
using RailApp.Droid.Fragments.SearchView;
using RailApp.Services;
using Application = RailApp.Helpers.Application;
using Fragment = Android.Support.V4.App.Fragment;

namespace RailApp.Droid.Fragments.LiveStatus
{
    /// <summary>
    /// Acts as the listener for the search dialog, its own clicks, the history list and the blink
    /// animation, so every callback lands on this instance and shares its fields.
    /// </summary>
    public class LiveStatusFragment : Fragment, AutoSearchFragment.IOnListItemClick, View.IOnClickListener, TrainsHistoryAdaper.IOnRecyclerButtonClick, Android.Views.Animations.Animation.IAnimationListener
    {
        private RecyclerView recyclerview;
        private RecyclerView.LayoutManager recyclerview_layoutmanger;
        private TrainsHistoryAdaper recyclerview_adapter;
        private View view;
        Button clr;
        Context context;
        AutoCompleteTextView actv;
        ProgressBar progressBar;
        PopularTrains popTrain;
        Android.Views.Animations.Animation blinkAnim;
        string runsday;
        bool isfutureTrain;
        Button searchBtn;
        TextView updateText;
        TextView updateButton;
        LinearLayout updateView;
        /// <summary>
        /// When true, the next OnCreateView that reuses the cached view reloads the field from the
        /// stored search. It is public, so code outside this class can set it, and
        /// OnTrainListClicked resets it to false.
        /// </summary>
        public bool backfromLiveStatusRunning;

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);

            this.context = context;
        }

        /// <summary>
        /// Arguments are set only for a non-null bundle. OnCreateView then reads "train_info" from
        /// them as PopularTrains JSON; without arguments it falls back to the stored search.
        /// </summary>
        public static Fragment newInstance(Bundle bundle)
        {
            LiveStatusFragment fragment = new LiveStatusFragment();

            if (bundle != null)
            {
                fragment.Arguments = bundle;
            }

            return fragment;
        }

        private bool chk = true;
        /// <summary>
        /// Both dates are taken as dd-MM-yyyy when the fragment object is constructed, not when it
        /// is shown.
        /// </summary>
        private string live_status_date = DateTime.Now.ToString("dd-MM-yyyy");
        private string date = DateTime.Now.ToString("dd-MM-yyyy");
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The view is inflated and wired only once. Later calls return the same view, which
            // keeps its handlers and entered text across back navigation.
            if (view == null)
            {
                view = inflater.Inflate(Resource.Layout.livestatus, container, false);
                try
                {
                    clr = view.FindViewById<Button>(Resource.Id.clearbtn);
                    clr.Visibility = ViewStates.Gone;
                    clr.Click += delegate {
                        view.FindViewById<AutoCompleteTextView>(Resource.Id.autocomplete_train).Text = "";
                    };

                    MainActivity.Current.Title = MainActivity.Current.Resources.GetString(Resource.String.livestatus);

                    // The progress bar belongs to the activity layout, not this fragment's view,
                    // so it is looked up through MainActivity.Current and hidden at start.
                    progressBar = MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressbarmain);
                    progressBar.Visibility = ViewStates.Gone;
                    // OnHistoryClick starts this animation to highlight the field after a history
                    // pick.
                    blinkAnim = Android.Views.Animations.AnimationUtils.LoadAnimation(MainActivity.Current, Resource.Animation.blink_anim);
                    blinkAnim.SetAnimationListener(this);

                    updateText = (TextView)view.FindViewById(Resource.Id.update_info_text);
                    updateButton = (TextView)view.FindViewById(Resource.Id.update_info_button);
                    updateView = (LinearLayout)view.FindViewById(Resource.Id.newversionview);

                    updateButton.Click += (sender, e) => {
                        NativeHelper.GoTOPlayStore();
                    };

                    // The toolbar is found on the activity. Only when it exists does it become the
                    // action bar, with this screen's title and an up button.
                    Android.Support.V7.Widget.Toolbar toolbar = MainActivity.Current.FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbargeneralsettings);
                    if (toolbar != null)
                    {
                        toolbar.SetBackgroundColor(Color.ParseColor("#125073"));
                        MainActivity.Current.SetSupportActionBar(toolbar);
                        MainActivity.Current.SupportActionBar.Title = MainActivity.Current.Title;
                        MainActivity.Current.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                    }
                    FrameLayout adView = MainActivity.Current.FindViewById<FrameLayout>(Resource.Id.adViewContainer);

                    actv = view.FindViewById<AutoCompleteTextView>(Resource.Id.autocomplete_train);
                    actv.Threshold = 1;
                    actv.SetOnClickListener(this);

                    // Not focusable, so a tap does not open the keyboard; the click reaches
                    // OnClick, which shows the search dialog instead.
                    actv.Focusable = false;

                    // Hides the keyboard once an entry is picked from the dropdown.
                    actv.ItemClick += delegate (object s, AdapterView.ItemClickEventArgs ar) {
                        InputMethodManager imm = (InputMethodManager)MainActivity.Current.GetSystemService(Context.InputMethodService);
                        imm.HideSoftInputFromWindow(actv.WindowToken, HideSoftInputFlags.None);
                    };

                    searchBtn = view.FindViewById<Button>(Resource.Id.getlivestatusbtn);
                    // Every exception in this async handler ends in the catch below. The catch
                    // hides the progress bar and shows a server-error toast only while the
                    // fragment is still added.
                    searchBtn.Click += async (object sender, EventArgs args) =>
                    {
                        try
                        {
                            InputMethodManager imm = (InputMethodManager)MainActivity.Current.GetSystemService(Context.InputMethodService);
                            imm.HideSoftInputFromWindow(actv.WindowToken, HideSoftInputFlags.None);

                            string fullName = view.FindViewById<EditText>(Resource.Id.autocomplete_train).Text;
                            if (!TextUtils.IsEmpty(fullName))
                            {
                                // Text shorter than three characters does nothing here: there is
                                // no toast, and the button and progress bar are left as they are.
                                if (fullName.Length >= 3)
                                {
                                    // The button stays disabled while the request runs, which
                                    // blocks repeated searches. It is enabled again below once
                                    // the request finishes.
                                    searchBtn.Enabled = false;
                                    progressBar = MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressbarmain);
                                    progressBar.Visibility = ViewStates.Visible;

                                    // When filled from a PopularTrains, the text reads TrainNo, a
                                    // space, Starts-Ends, a space, then TrainName.
                                    // GetTrainNameNumber extracts the number from it.
                                    string num = GetTrainNameNumber.getTrainNumberFromTrainFullName(fullName.Trim());
                                    if (actv.Tag != null && actv.Tag.ToString() != "")
                                    {
                                        string tag = actv.Tag.ToString();
                                    }

                                    // The route arrives as RouteObjects JSON. Awaiting it keeps
                                    // the UI thread free.
                                    string searchTrainData = await NativeHelper.processCall(156, num);
                                    if (searchTrainData != null)
                                    {
                                        RouteObjects routeObj = JsonConvert.DeserializeObject<RouteObjects>(searchTrainData);
                                        // A false Status means no usable route, and the service's
                                        // own message is shown as a toast instead.
                                        if (routeObj.Status)
                                        {
                                            // The route is copied field by field into a
                                            // LiveStatusRunningRoot, which is what gets serialized
                                            // into the bundle below.
                                            LiveStatusRunningRoot liResponse = new LiveStatusRunningRoot();
                                            liResponse.Status = true;
                                            LiveStatusRunningData liRunningStatusData = new LiveStatusRunningData();
                                            liRunningStatusData.route = new List<LiveStatusRunningRoute>();

                                            liRunningStatusData.trainname = routeObj.Data.TrainName;
                                            liRunningStatusData.trainnumber = routeObj.Data.TrainNumber;
                                            if (routeObj.Data.Runsday != null)
                                            {
                                                liRunningStatusData.runson = routeObj.Data.RunsOn;
                                            }


                                            foreach (RouteListObjectsList routeStop in routeObj.Data.RouteListObjectsList)
                                            {
                                                LiveStatusRunningRoute liRunningStatusRoute = new LiveStatusRunningRoute();
                                                liRunningStatusRoute.scharrdate = routeStop.ArrivalTime;
                                                liRunningStatusRoute.schdepdate = routeStop.DepartureTime;
                                                liRunningStatusRoute.stationname = routeStop.StationName;
                                                liRunningStatusRoute.stationcode = routeStop.StationCode;
                                                liRunningStatusRoute.distance = Convert.ToInt32(routeStop.Distance);
                                                liRunningStatusRoute.halt = routeStop.HaltTime;
                                                liRunningStatusRoute.platform = routeStop.PlatForm;
                                                liRunningStatusRoute.day = Convert.ToInt32(routeStop.Days);
                                                liRunningStatusRoute.latitude = Convert.ToDouble(routeStop.Lattitude, System.Globalization.CultureInfo.InvariantCulture);
                                                liRunningStatusRoute.longitude = Convert.ToDouble(routeStop.Longitude, System.Globalization.CultureInfo.InvariantCulture);
                                                liRunningStatusData.route.Add(liRunningStatusRoute);
                                            }
                                            liResponse.Data = liRunningStatusData;

                                            Bundle bndl = new Bundle();
                                            // The bundle carries the route as JSON, the field text
                                            // and today's date as dd-MM-yyyy.
                                            bndl.PutString("LiveStatusData", JsonConvert.SerializeObject(liResponse));
                                            bndl.PutString("trainFullName", actv.Text.Trim());
                                            bndl.PutString("selected_date", DateTime.Now.ToString("dd-MM-yyyy"));

                                            // This instance is passed to
                                            // LiveStatusRunning.newInstance along with the bundle,
                                            // and the fragment switch is posted to the UI thread.
                                            MainActivity.Current.RunOnUiThread(() => {
                                                MainActivity.bringFragment(MainActivity.Current, LiveStatusRunning.newInstance(bndl, this), true, null);
                                            });
                                        }
                                        else
                                        {
                                            NativeHelper.ShowToast(routeObj.Message);
                                        }
                                    }
                                    else
                                    {
                                        NativeHelper.ShowToast(Resources.GetString(Resource.String.server_error), MainActivity.Current, true);
                                    }
                                    progressBar.Visibility = ViewStates.Gone;
                                    searchBtn.Enabled = true;
                                }//end of fullname check
                            }
                            else
                            {
                                // Empty text only hides the progress bar and shows the empty-train
                                // toast.
                                progressBar.Visibility = ViewStates.Gone;
                                NativeHelper.InitToast(GetString(Resource.String.emptytrain), false);
                            }

                            // This sits outside the text checks, so it runs on every tap. Whatever
                            // popTrain was last set is sent as JSON through processCall with mode
                            // 401.
                            if (popTrain != null)
                            {
                                await processCall(401, JsonConvert.SerializeObject(popTrain));
                            }

                            // Stores the field text under SearchedTrain for
                            // SetTrainFromPersistance to read back. SavePropertiesAsync is not
                            // awaited.
                            if (Application.Current.Properties.ContainsKey("SearchedTrain"))
                            {
                                Application.Current.Properties["SearchedTrain"] = actv.Text;
                                Application.Current.SavePropertiesAsync();
                            }
                            else
                            {
                                Application.Current.Properties.TryAdd("SearchedTrain", actv.Text);
                                Application.Current.SavePropertiesAsync();
                            }
                        }
                        catch (Exception ex)
                        {
                            if (IsAdded)
                            {
                                NativeHelper.ShowToast(Resources.GetString(Resource.String.server_error), MainActivity.Current, true);
                            }
                            progressBar.Visibility = ViewStates.Gone;
                            searchBtn.Enabled = true;
                        }
                    };

                    // With arguments, the field and popTrain are filled from the train_info JSON.
                    // Without them, the last stored search is restored.
                    Bundle bundle = this.Arguments;
                    if (bundle != null)
                    {
                        popTrain = JsonConvert.DeserializeObject<PopularTrains>(bundle.GetString("train_info"));
                        actv.Text = popTrain.TrainNo + " " + popTrain.Starts + "-" + popTrain.Ends + " " + popTrain.TrainName;
                    }
                    else
                    {
                        SetTrainFromPersistance();
                    }
                    view.ViewTreeObserver.AddOnGlobalLayoutListener(new AdmobKeyboardListener());
                }
                catch (Exception ex)
                {
                    // A failure during setup is only logged, and the partly wired view is still
                    // returned.
                    NativeHelper.LogException("LiveStatus Fragment", ex);
                }
            }
            else
            {
                // A reused view can still be attached to its old container. It must be removed
                // first, because Android throws when a view that already has a parent is added
                // again.
                var parent = (ViewGroup)view.Parent;
                if (parent != null)
                {
                    parent.RemoveView(view);
                }
                if (backfromLiveStatusRunning)
                {
                    SetTrainFromPersistance();
                }
            }

            // Runs on both paths, for a fresh view and for a reused one.
            NativeHelper.ShowUpdateText(updateText, updateView);
            return view;
        }

        /// <summary>
        /// Restores the field from SearchedTrain as written by the search handler. It does nothing
        /// while actv has not been found yet.
        /// </summary>
        void SetTrainFromPersistance()
        {
            if (Application.Current.Properties["SearchedTrain"] != null && actv != null)
            {
                actv.Text = Application.Current.Properties["SearchedTrain"].ToString();
            }
        }

        /// <summary>
        /// Called after every OnCreateView, so the recent-search list is fetched again each time
        /// the screen is shown.
        /// </summary>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            setupMainView(view);
        }
        private static string[] GetRunningDays(string runday)
        {

            return runday.Split(' ');
        }

        /// <summary>
        /// Runs LiveStatusAsync on a pool thread. ConfigureAwait(true) resumes on the captured
        /// context, so callers can touch views afterwards.
        /// </summary>
        private async Task<string> LiveStatusCall(string trainNum, string date, string sourcestattioncode)
        {
            return await Task.Run(() => LiveStatusHTTPCall.LiveStatusAsync(trainNum, date, sourcestattioncode)).ConfigureAwait(true);
        }

        /// <summary>
        /// Hides any keyboard still tied to the search field when the fragment is destroyed.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            KeyboardUtils.HideKeyboard(new View[] { actv });
        }

        /// <summary>
        /// Shows clr only while the field holds text.
        /// </summary>
        private void AutoCompleteTextChange(object sender, TextChangedEventArgs e)
        {
            if (e.Text.ToString().Length > 0)
            {
                clr.Visibility = ViewStates.Visible;
            }
            else
            {
                clr.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Strips one leading and one trailing comma from the first response's TrainSRC; for
        /// example ",A,B," becomes "A,B". An empty list or an empty TrainSRC throws on indexing.
        /// </summary>
        private List<LiveStatusResponse> trimSourceCommas(List<LiveStatusResponse> ls)
        {
            if (ls[0].TrainSRC[0] == ',')
            {
                ls[0].TrainSRC = ls[0].TrainSRC.Substring(1, ls[0].TrainSRC.Length - 1);
            }

            if (ls[0].TrainSRC[ls[0].TrainSRC.Length - 1] == ',')
            {
                ls[0].TrainSRC = ls[0].TrainSRC.Substring(0, ls[0].TrainSRC.Length - 1);
            }
            return ls;
        }
        

        /// <summary>
        /// Runs the synchronous Process.Data on a pool thread and comes back on the captured
        /// context.
        /// </summary>
        private async Task<string> processCall(int mode, string data)
        {
            return await Task.Run(() => Process.Data(mode, data)).ConfigureAwait(true);
        }

        public override void OnResume()
        {
            base.OnResume();
        }

        /// <summary>
        /// Callback from AutoSearchFragment. RecentSearch turns data into a PopularTrains, and the
        /// field is filled only when that result is non-null.
        /// </summary>
        public void OnTrainListClicked(string data)
        {
            backfromLiveStatusRunning = false;
            popTrain = RecentSearch.GetPopTrainsObj(data);
            if (popTrain != null)
            {
                if (!backfromLiveStatusRunning)
                {
                    actv.Text = popTrain.TrainNo + " " + popTrain.Starts + "-" + popTrain.Ends + " " + popTrain.TrainName;
                }
            }

        }

        /// <summary>
        /// Only taps on the search field open the AutoSearchFragment dialog, with this instance as
        /// its listener.
        /// </summary>
        public void OnClick(View v)
        {
            if (v.Id == Resource.Id.autocomplete_train)
            {
                AutoSearchFragment.newInstance(null, this).Show(MainActivity.Current.SupportFragmentManager, "datePicker");
            }
        }

        /// <summary>
        /// Loads recent searches with mode 402. The list is built only when the reply is non-empty
        /// JSON with at least one entry; otherwise the RecyclerView is left as it was.
        /// </summary>
        public async void setupMainView(View viewx)
        {
            var searchTrainData = await processCall(402, "");
            if (!string.IsNullOrEmpty(searchTrainData) && NativeHelper.IsJson(searchTrainData.ToString()))
            {
                MainActivity activity = MainActivity.Current;
                List<PopularTrains> data = JsonConvert.DeserializeObject<List<PopularTrains>>(searchTrainData);
                if (data.Count > 0)
                {
                    recyclerview = viewx.FindViewById<RecyclerView>(Resource.Id.recyclerview4);
                    recyclerview_layoutmanger = new LinearLayoutManager(activity, LinearLayoutManager.Vertical, false);
                    recyclerview.SetLayoutManager(recyclerview_layoutmanger);
                    recyclerview_adapter = new TrainsHistoryAdaper(data, activity, viewx);
                    // Row buttons call back into this fragment, reaching OnHistoryClick or
                    // OnDeleteClick.
                    recyclerview_adapter.SetOnRecyclerButtonClickListener(this);
                    recyclerview.SetAdapter(recyclerview_adapter);
                }
            }
        }

        public void OnDeleteClick()
        {
            //nothing
        }

        /// <summary>
        /// Fills the field and popTrain from the tapped history row, blinks the field for five
        /// seconds, then clears the animation. Any exception is swallowed.
        /// </summary>
        public async void OnHistoryClick(PopularTrains data)
        {
            try
            {
                if (actv != null)
                {
                    popTrain = data;
                    actv.Text = popTrain.TrainNo + " " + popTrain.Starts + "-" + popTrain.Ends + " " + popTrain.TrainName;
                    actv.StartAnimation(blinkAnim);
                    await Task.Delay(5000);
                    actv.ClearAnimation();
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// The three animation callbacks are empty; they exist only to satisfy IAnimationListener.
        /// </summary>
        public void OnAnimationEnd(Android.Views.Animations.Animation animation)
        {
        }

        public void OnAnimationRepeat(Android.Views.Animations.Animation animation)
        {
        }

        public void OnAnimationStart(Android.Views.Animations.Animation animation)
        {
        }
    }
}
