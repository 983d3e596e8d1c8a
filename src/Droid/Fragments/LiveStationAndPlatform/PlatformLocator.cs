/*
 * Lets the user pick a train, loads its route through Process.Data on a background thread, fills a
 * spinner with the route's stations and, on submit, asks for the platform at the chosen station
 * and shows it. Train text comes either from launch arguments or from the AutoSearchFragment
 * dialog. With launch arguments, AutoFillPageAsync loads the route and queries the platform in one
 * pass. The dialog's callback fills the text field and keeps the picked train in newTrainText.
 * Submit works only after a route load, because the spinner handler reads spinnerText from the
 * stationCode array that the route load builds; the last searched train text is saved in
 * application properties and prefilled next time.
 */
using System;
using System.Threading.Tasks;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Android.Views.InputMethods;
using Android.Text;
using Newtonsoft.Json;
using RailApp.Droid.Fragments.SearchView;
using RailApp.Helpers;
using RailApp.Services;
using Android.Util;
using Android.Content;
using System.Collections.Generic;
using RailApp.Droid.Fragments.Utility;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace RailApp.Droid.Fragments.LiveStationAndPlatform
{
    /// <summary>
    /// Implements IOnListItemClick so the search dialog can hand back a chosen train, and
    /// IOnClickListener so taps on the read-only train field open that dialog.
    /// </summary>
    public class PlatformLocator : Android.Support.V4.App.Fragment, AutoSearchFragment.IOnListItemClick, View.IOnClickListener
    {
        Toolbar toolbar;
        Button clr;
        /// <summary>
        /// Station code of the spinner's current selection; it stays empty until the spinner
        /// reports a selection, and submit refuses to query while it is empty.
        /// </summary>
        private string spinnerText = "";
        LinearLayout functionalView;
        Spinner stationsSpinner;

        /// <summary>
        /// Host context captured at attach time; the station spinner's ArrayAdapters are built from
        /// it, so both route fills assume the fragment is attached.
        /// </summary>
        private Context context;
        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            this.context = context;
        }
        /// <summary>
        /// Train text captured when a route was last loaded, from launch arguments or from the
        /// train field at search time. Submit takes the train number from this field, not from the
        /// live text box, so an edited entry is used only after the route is loaded again.
        /// </summary>
        string txtView = "";
        /// <summary>
        /// Arguments may carry trainNameNum and fromStation; OnViewCreated reads both to fill the
        /// page at once.
        /// </summary>
        public static Fragment newInstance(Bundle bundle)
        {
            var fragment = new PlatformLocator();

            // check if user has provided data
            if (bundle != null)
            {
                // set the arguments
                fragment.Arguments = bundle;
            }

            return fragment;
        }

        LinearLayout card_view;
        LinearLayout platform_view;
        TextView resultText, textOne, textTwo;

        public override void OnCreate(Bundle savedInstanceState)
        {

            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater,
            ViewGroup container, Bundle savedInstanceState)
        {

            // attachToRoot is false because the fragment manager adds the returned view to the
            // container itself.
            View view = inflater.Inflate(Resource.Layout.fragment_platform_locator, container, false);

            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            // Lookups and handler wiring share one try, so a failure is logged instead of crashing
            // the screen, and every step after the failing one is left unwired.
            try
            {
                functionalView = view.FindViewById<LinearLayout>(Resource.Id.layout_bottom);
                stationsSpinner = view.FindViewById<Spinner>(Resource.Id.stationsSpinner);
                card_view = view.FindViewById<LinearLayout>(Resource.Id.card_view);
                platform_view = view.FindViewById<LinearLayout>(Resource.Id.platform_view);
                resultText = view.FindViewById<TextView>(Resource.Id.resultText);
                textOne = view.FindViewById<TextView>(Resource.Id.textOne);
                textTwo = view.FindViewById<TextView>(Resource.Id.textTwo);
                updateText = view.FindViewById(Resource.Id.update_text) as TextView;
                updateButton = view.FindViewById(Resource.Id.update_button) as TextView;
                updateView = view.FindViewById(Resource.Id.update_view) as LinearLayout;

                var bundle = this.Arguments;
                if (bundle != null)
                {
                    EditText edit_train_number = view.FindViewById<EditText>(Resource.Id.edit_train_number);
                    edit_train_number.Text = bundle.GetString("trainNameNum");

                    txtView = edit_train_number.Text;
                    // The first word of the text is the train number; e.g. "12345 A-B Name" gives
                    // "12345", the same layout that OnTrainListClicked writes.
                    string trainNum = txtView.Split(' ')[0];
                    string stationName = bundle.GetString("fromStation");
                    // Not awaited: the async void method returns at its first await, so the rest
                    // of this method keeps wiring handlers while the route loads.
                    AutoFillPageAsync(trainNum, stationName);
                }

                // Keeps spinnerText in step with the chosen station by indexing stationCode with
                // the spinner position, and blanks both platform digits so an old result never
                // sits beside a new station.
                stationsSpinner.ItemSelected += (sender, e) =>
                {
                    spinnerText = stationCode[e.Position];
                    textOne.Text = "-";
                    textTwo.Text = "-";
                };

                // Reconfigures the activity's shared toolbar for this screen; the step is skipped
                // if the activity layout has no toolbar.
                toolbar = MainActivity.Current.FindViewById<Toolbar>(Resource.Id.toolbar);

                if (toolbar != null)
                {
                    toolbar.SetBackgroundColor(Color.ParseColor("#125073"));
                    MainActivity.Current.SetSupportActionBar(toolbar);
                    MainActivity.Current.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                    MainActivity.Current.SupportActionBar.SetTitle(Resource.String.title_platform_locator);
                }
                // The clear button starts hidden; its click hides the result card and station area
                // and empties the train field, but leaves spinnerText, txtView and the station
                // arrays unchanged.
                clr = view.FindViewById<Button>(Resource.Id.clear);
                clr.Visibility = ViewStates.Gone;
                clr.Click += delegate
                {
                    card_view.Visibility = ViewStates.Gone;
                    functionalView.Visibility = ViewStates.Gone;
                    EditText edit_train_number = view.FindViewById<EditText>(Resource.Id.edit_train_number);
                    edit_train_number.Text = "";
                };

                updateButton.Click += (sender, e) =>
                {
                    NativeHelper.GoTOPlayStore();
                };
                NativeHelper.ShowUpdateText(updateText, updateView);

                FrameLayout fragmentContainer = MainActivity.Current.FindViewById<FrameLayout>(Resource.Id.fragment_container);
                // The train field, clear image and submit button are looked up in the last child
                // of the activity's fragment container, taken to be this fragment's view, rather
                // than in the view passed in; if the container is missing or empty, none of these
                // handlers are wired.
                if (fragmentContainer != null && fragmentContainer.ChildCount > 0)
                {
                    View fragmentView = fragmentContainer.GetChildAt(fragmentContainer.ChildCount - 1);
                    if (fragmentView != null)
                    {
                        actv = fragmentView.FindViewById<AutoCompleteTextView>(Resource.Id.edit_train_number);
                        // Threshold 1 shows suggestions after one typed character; with Focusable
                        // off, taps reach OnClick, which opens the search dialog instead of the
                        // keyboard.
                        actv.Threshold = 1;
                        actv.SetOnClickListener(this);
                        actv.Focusable = false;
                        actv.ItemClick += (s, ar) =>
                        {
                            InputMethodManager imm1 = (InputMethodManager)MainActivity.Current.GetSystemService(Context.InputMethodService);
                            imm1.HideSoftInputFromWindow(actv.WindowToken, 0);
                        };

                        // Prefills the field with the train saved by the last route search, if one
                        // was saved.
                        if (Helpers.Application.Current.Properties.ContainsKey("P_Searched_Train"))
                        {
                            actv.Text = Helpers.Application.Current.Properties["P_Searched_Train"].ToString();
                        }

                        ImageView clear_image = fragmentView.FindViewById<ImageView>(Resource.Id.clear_image);

                        // Tapping this image runs the route search: it hides the keyboard, copies
                        // the current field text into txtView, loads the route for its first word
                        // and refills the station spinner. An empty field only shows a prompt
                        // toast.
                        clear_image.Click += async delegate (object sender, EventArgs args)
                        {


                            InputMethodManager imm = (InputMethodManager)MainActivity.Current.GetSystemService(Context.InputMethodService);
                            imm.HideSoftInputFromWindow(actv.WindowToken, 0);

                            txtView = fragmentView.FindViewById<EditText>(Resource.Id.edit_train_number).Text;
                            try
                            {
                                if (!TextUtils.IsEmpty(txtView))
                                {
                                    MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBar).Visibility = ViewStates.Visible;
                                    string trainNum = txtView.Split(' ')[0];
                                    string data = await processCall(156, trainNum);
                                    // The reply is parsed as RouteObjects; a null Data means no
                                    // route was found, and its Message is shown as a toast
                                    // instead.
                                    var routeObject = JsonConvert.DeserializeObject<RouteObjects>(data);

                                    if (routeObject.Data != null)
                                    {
                                        functionalView.Visibility = ViewStates.Visible;
                                        // stationNames and stationCode are rebuilt as parallel
                                        // arrays of equal length, so one spinner position indexes
                                        // both; e.g. position 2 shows stationNames[2] and sets
                                        // spinnerText to stationCode[2].
                                        stationNames = new string[routeObject.Data.RouteListObjectsList.Count];
                                        stationCode = new string[routeObject.Data.RouteListObjectsList.Count];

                                        for (int i = 0; i < routeObject.Data.RouteListObjectsList.Count; i++)
                                        {
                                            stationNames[i] = routeObject.Data.RouteListObjectsList[i].StationName;
                                            stationCode[i] = routeObject.Data.RouteListObjectsList[i].StationCode;
                                        }
                                        stationAdapter = new ArrayAdapter<string>(this.context, Android.Resource.Layout.SimpleSpinnerItem, stationNames);
                                        stationAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                                        stationsSpinner.Adapter = stationAdapter;
                                        MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBar).Visibility = ViewStates.Gone;
                                    }
                                    else
                                    {
                                        NativeHelper.ShowToast(routeObject.Message);
                                        MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBar).Visibility = ViewStates.Gone;
                                    }
                                    // If the train came from the search dialog, the picked
                                    // PopularTrains entry is serialized and sent with mode 401
                                    // after the route load; the reply is discarded.
                                    if (newTrainText != null)
                                    {
                                        await processCall(401, JsonConvert.SerializeObject(newTrainText));
                                    }
                                    // The searched text is stored under P_Searched_Train,
                                    // replacing any earlier value, and saved without waiting, so
                                    // the next visit can prefill it.
                                    if (Helpers.Application.Current.Properties.ContainsKey("P_Searched_Train"))
                                    {
                                        Helpers.Application.Current.Properties["P_Searched_Train"] = txtView;
                                        Helpers.Application.Current.SavePropertiesAsync();
                                    }
                                    else
                                    {
                                        Helpers.Application.Current.Properties.TryAdd("P_Searched_Train", txtView);
                                        Helpers.Application.Current.SavePropertiesAsync();
                                    }
                                }
                                else
                                {
                                    NativeHelper.InitToast(Resources.GetString(Resource.String.toast_plz_enter_train_no), false);
                                }
                            }
                            catch (Exception e)
                            {
                                Console.WriteLine(e);
                                NativeHelper.LogException("PlatformLoacator GetPlatformInfo Button", e);
                                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBar).Visibility = ViewStates.Gone;
                                NativeHelper.ShowToast((MainActivity.Current).GetString(Resource.String.toast_failure_platform));
                            }
                        };


                        Button button_submit = fragmentView.FindViewById<Button>(Resource.Id.button_submit);
                        // Submit needs both a selected station code and loaded train text; it
                        // sends mode 158 a PlatformInfo carrying the train number and the station
                        // code as boarding_platform.
                        button_submit.Click += async (object sender, EventArgs args) =>
                        {
                            InputMethodManager imm = (InputMethodManager)MainActivity.Current.GetSystemService(Context.InputMethodService);
                            imm.HideSoftInputFromWindow(actv.WindowToken, 0);

                            try
                            {
                                if (!spinnerText.Equals("") && !TextUtils.IsEmpty(txtView))
                                {
                                    MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBar).Visibility = ViewStates.Visible;
                                    string trainNum = txtView.Split(' ')[0];
                                    PlatformInfo platform = new PlatformInfo
                                    {
                                        train_number = trainNum,
                                        boarding_platform = spinnerText,
                                    };

                                    string data = await processCall(158, JsonConvert.SerializeObject(platform));
                                    // The fragment may have been detached during the await; views
                                    // and GetString are touched only while it is still added.
                                    if (IsAdded)
                                    {
                                        // A reply that is empty or exactly "Error" counts as a
                                        // failed call and shows the failure toast; any other reply
                                        // is parsed as PlatformRootObject, and its Message must be
                                        // "Success" for a result to show.
                                        if (!string.IsNullOrEmpty(data) && !data.Equals("Error"))
                                        {
                                            var platformInfo = JsonConvert.DeserializeObject<PlatformRootObject>(data);
                                            if (platformInfo.Message.Equals("Success"))
                                            {
                                                // A comma means several platforms: the whole string
                                                // is appended to the result text and the digit boxes
                                                // are hidden. Otherwise the number is split across
                                                // two boxes; "12" shows 1 and 2, and a single "5" is
                                                // padded to 0 and 5.
                                                if (platformInfo.Data.PlatFormNo.Contains(","))
                                                {
                                                    card_view.Visibility = ViewStates.Visible;
                                                    resultText.Text = GetString(Resource.String.text_platform) + " " + GetString(Resource.String.search_button_station) + " " + platformInfo.Data.PlatFormNo;
                                                    platform_view.Visibility = ViewStates.Gone;
                                                }
                                                else
                                                {
                                                    platform_view.Visibility = ViewStates.Visible;
                                                    card_view.Visibility = ViewStates.Visible;
                                                    resultText.Text = GetString(Resource.String.text_platform) + " " + GetString(Resource.String.search_button_station);
                                                    if (platformInfo.Data.PlatFormNo.Length > 1)
                                                    {
                                                        char[] platformNo = platformInfo.Data.PlatFormNo.ToCharArray();
                                                        textOne.Text = platformNo[0].ToString();
                                                        textTwo.Text = platformNo[1].ToString();
                                                    }
                                                    else
                                                    {
                                                        textOne.Text = "0";
                                                        textTwo.Text = platformInfo.Data.PlatFormNo;
                                                    }
                                                }
                                                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBar).Visibility = ViewStates.Gone;
                                            }
                                            else
                                            {
                                                NativeHelper.ShowToast(platformInfo.Message);
                                                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBar).Visibility = ViewStates.Gone;
                                            }
                                        }
                                        else
                                        {
                                            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBar).Visibility = ViewStates.Gone;
                                            NativeHelper.ShowToast((MainActivity.Current).GetString(Resource.String.toast_failure_platform));
                                        }
                                    }
                                }
                                else
                                {
                                    NativeHelper.ShowToast(Resources.GetString(Resource.String.toast_plz_enter_station));
                                }
                            }
                            catch (Exception e)
                            {
                                Console.WriteLine(e);
                                NativeHelper.LogException("PlatformLoacator Searchbtn", e);
                            }
                        };

                    }
                }

            }
            
            catch (Exception e)
            {
                Console.WriteLine(e);
                NativeHelper.LogException("PlatformLoacator OnViewCreated", e);
            }

        }
        /// <summary>
        /// Set only by a route load, always together with stationNames and the spinner adapter, so
        /// all three have the same length.
        /// </summary>
        string [] stationCode;
        string[] stationNames;
        ArrayAdapter<string> stationAdapter;
        /// <summary>
        /// Launch path: loads the route for trainNum, preselects the station whose name equals
        /// fromStation and queries that station's platform at once, so the screen opens already
        /// answered.
        /// </summary>
        private async void AutoFillPageAsync(string trainNum, string fromStation)
        {
            try
            {
            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBar).Visibility = ViewStates.Visible;

            string data = await processCall(156, trainNum);

            // An empty or "Error" reply skips all of the filling below and only hides the progress
            // bar, with no toast.
            if (!string.IsNullOrEmpty(data) && data != "Error")
            {
                var routeObject = JsonConvert.DeserializeObject<RouteObjects>(data);

                // count is the preselected index. It defaults to 0, the first station, and each
                // name equal to fromStation overwrites it, so the last match wins; e.g. matches at
                // entries 3 and 7 give 7.
                int count = 0;
                if (routeObject.Data != null)
                {

                    functionalView.Visibility = ViewStates.Visible;
                    stationNames = new string[routeObject.Data.RouteListObjectsList.Count];
                    stationCode = new string[routeObject.Data.RouteListObjectsList.Count];
                    for (int i = 0; i < routeObject.Data.RouteListObjectsList.Count; i++)
                    {
                        if(routeObject.Data.RouteListObjectsList[i].StationName.Equals(fromStation))
                        {
                            count = i;
                        }
                        stationNames[i] = routeObject.Data.RouteListObjectsList[i].StationName;
                        stationCode[i] = routeObject.Data.RouteListObjectsList[i].StationCode;
                    }
                    stationAdapter = new ArrayAdapter<string>(this.context, Android.Resource.Layout.SimpleSpinnerItem, stationNames);
                    stationAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                    stationsSpinner.Adapter = stationAdapter;
                    // SetSelection moves the spinner to that station, but the query below reads
                    // stationCode[count] directly rather than spinnerText.
                    stationsSpinner.SetSelection(count);
                    // txtView was set from the arguments before this method ran, so this branch
                    // runs whenever the argument text was non-empty.
                    if (!TextUtils.IsEmpty(txtView))
                    {
                        PlatformInfo platform = new PlatformInfo
                        {
                            train_number = trainNum,
                            boarding_platform = stationCode[count],
                        };

                        string plat_data = await processCall(158, JsonConvert.SerializeObject(platform));
                        if (IsAdded)
                        {
                            if (!string.IsNullOrEmpty(plat_data) && !plat_data.Equals("Error"))
                            {
                                var platformInfo = JsonConvert.DeserializeObject<PlatformRootObject>(plat_data);
                                if (platformInfo.Message.Equals("Success"))
                                {
                                    card_view.Visibility = ViewStates.Visible;
                                    resultText.Text = GetString(Resource.String.text_platform) + " " + GetString(Resource.String.search_button_station);
                                    // Uses the same display rule as the submit handler: a comma
                                    // list goes into the result text, otherwise two digit boxes
                                    // with a leading 0 for one-character numbers.
                                    if (platformInfo.Data.PlatFormNo.Contains(","))
                                    {
                                        card_view.Visibility = ViewStates.Visible;
                                        resultText.Text = GetString(Resource.String.text_platform) + " " + GetString(Resource.String.search_button_station) + " " + platformInfo.Data.PlatFormNo;
                                        platform_view.Visibility = ViewStates.Gone;
                                    }
                                    else
                                    {
                                        platform_view.Visibility = ViewStates.Visible;
                                        card_view.Visibility = ViewStates.Visible;
                                        resultText.Text = GetString(Resource.String.text_platform) + " " + GetString(Resource.String.search_button_station);
                                        if (platformInfo.Data.PlatFormNo.Length > 1)
                                        {
                                            char[] platformNo = platformInfo.Data.PlatFormNo.ToCharArray();
                                            textOne.Text = platformNo[0].ToString();
                                            textTwo.Text = platformNo[1].ToString();
                                        }
                                        else
                                        {
                                            textOne.Text = "0";
                                            textTwo.Text = platformInfo.Data.PlatFormNo;
                                        }
                                    }
                                }
                                else
                                {
                                    NativeHelper.ShowToast(platformInfo.Message);
                                }
                            }
                            else
                            {
                                NativeHelper.ShowToast((MainActivity.Current).GetString(Resource.String.toast_failure_platform));
                            }
                        }
                        MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBar).Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        NativeHelper.ShowToast(Resources.GetString(Resource.String.toast_plz_enter_station));
                    }
                    // Reached from both the query branch and the no-text branch, so the bar is
                    // hidden whatever happened above.
                    MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBar).Visibility = ViewStates.Gone;
                }
                else
                {
                    NativeHelper.ShowToast(routeObject.Message);
                    MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBar).Visibility = ViewStates.Gone;
                }
            }
            else
            {
                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBar).Visibility = ViewStates.Gone;
            }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                NativeHelper.LogException("PlatformLoacator AutoFillPageAsync", e);
                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBar).Visibility = ViewStates.Gone;
            }
        }



        /// <summary>
        /// Shows the clear button only while the text is non-empty; e.g. it appears after one typed
        /// character and hides again once the text is erased.
        /// </summary>
        private void AutoCompleteTextChange(object sender, Android.Text.TextChangedEventArgs e)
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
        TextView updateText;
        TextView updateButton;
        LinearLayout updateView;

        /// <summary>
        /// Runs the blocking Process.Data call on a pool thread so the UI stays responsive.
        /// ConfigureAwait(true) resumes on the captured UI context, which the callers need because
        /// they update views right after the await; the raw reply string is returned as is.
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
        /// Only the train field is registered with this listener. Tapping it opens
        /// AutoSearchFragment as a dialog with this fragment as its listener, so a pick comes back
        /// through OnTrainListClicked.
        /// </summary>
        public void OnClick(View v)
        {
            if (v.Id == Resource.Id.edit_train_number)
            {
                AutoSearchFragment dateDialog = AutoSearchFragment.newInstance(null, this);
                dateDialog.Show(MainActivity.Current.SupportFragmentManager, "datePicker");
            }
        }
        /// <summary>
        /// Train last picked in the search dialog; it is never cleared here, so it is sent with
        /// mode 401 after every later route load.
        /// </summary>
        PopularTrains newTrainText;
        AutoCompleteTextView actv;
        /// <summary>
        /// Looks up the picked entry through RecentSearch.GetPopTrainsObj and writes it into the
        /// field as "number start-end name". Its first word is what the searches later split off as
        /// the train number. If no entry is found, newTrainText becomes null and the field is left
        /// untouched.
        /// </summary>
        public void OnTrainListClicked(string data)
        {
            newTrainText = RecentSearch.GetPopTrainsObj(data);
            if (newTrainText != null && actv != null)
            {
                actv.Text = string.Format("{0} {1}-{2} {3}", newTrainText.TrainNo, newTrainText.Starts, newTrainText.Ends, newTrainText.TrainName);
            }
        }
    }
}
