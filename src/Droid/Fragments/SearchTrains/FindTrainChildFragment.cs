/*
 * Drives a train-search screen: the user fills a from station, a to station or a train, and can
 * switch on a travel date before searching. Tapping a field opens a pop-up search dialog that
 * reports the pick back through the OnListItemClicked or OnTrainListClicked callbacks, which fill
 * the field and keep the picked object. A search button resolves the text to station codes, checks
 * the date, and then sends a request through processCall. On success it stores the last from/to
 * texts in application properties and opens the results fragment with the raw response.
 * OnViewCreated reads those properties to refill the fields next time, and the day, month, year
 * and dateSelected fields carry the date state between the switch, the date picker and the search
 * methods.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Text.Format;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Newtonsoft.Json;
using RailApp.Droid.Fragments.SearchView;
using RailApp.Droid.Fragments.Utility;
using RailApp.Helpers;
using RailApp.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using static Android.Widget.CompoundButton;
using static RailApp.Droid.Fragments.SearchView.AutoSearchFragment;

namespace RailApp.Droid.Fragments.SearchTrains
{
    /// <summary>
    /// One fragment is both the screen and the callback target for its pop-ups:
    /// AutoStationSearchFragment reports stations to OnListItemClicked, AutoSearchFragment reports
    /// trains to OnTrainListClicked, and View.IOnClickListener routes taps on the three input
    /// fields to OnClick.
    /// </summary>
    public class FindTrainChildFragment : Android.Support.V4.App.Fragment, AutoStationSearchFragment.IOnListItemClick, View.IOnClickListener, IOnListItemClick
    {
        /// <summary>
        /// Drop-down adapter for station strings shaped like "code-name". Each row splits on '-',
        /// and a null entry hides both text views so padded filter results render as blanks.
        /// </summary>
        public class SearchAdapter : BaseAdapter, IFilterable
        {
            /// <summary>
            /// Current list shown. The filter replaces it with its result, while the filter keeps
            /// its own reference to the full list.
            /// </summary>
            string[] items;

            ArrayFilterr filterr;

            Context context;
            /// <summary>
            /// Setting this only swaps the array. Callers notify the adapter themselves, as
            /// PublishResults does.
            /// </summary>
            public string[] OriginalItems
            {
                get
                {
                    return items;
                }
                set
                {
                    items = value;
                }
            }
            public SearchAdapter(Context context)
            {
                this.context = context;
            }

            public override int Count
            {
                // Counts every slot, including null padding left by ArrayFilterr.
                get { return items.Length; }
            }

            public override Java.Lang.Object GetItem(int position)
            {
                // Null entries are returned as they are. Otherwise every " # " becomes a single
                // space, so the text the drop-down yields never contains the marker.
                return items[position] == null ? items[position] : items[position].Replace(" # ", " ");
            }

            public override long GetItemId(int position)
            {
                return position;
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                // A fresh row is inflated every time and convertView is never reused, so no old
                // text or hidden state carries over between rows.
                convertView = View.Inflate(context, Resource.Layout.row_find_train, null);

                TextView tvNameCode = convertView.FindViewById<TextView>(Resource.Id.tvStationName);
                TextView tvCode = convertView.FindViewById<TextView>(Resource.Id.tvStationCode);

                if (items[position] != null)
                {
                    // Everything before the first '-' goes to the code view and the next segment
                    // goes to the name view; segments after a second '-' are dropped. For
                    // "AB-Alpha", tvCode gets "AB" and tvNameCode gets "Alpha".
                    string[] namecode = items[position].Split('-');

                    if (namecode.Length > 1)
                    {
                        tvNameCode.Text = namecode[1];
                        tvCode.Text = namecode[0];
                    }
                    else
                    {
                        // With no '-' the whole string goes to the code view and the name view
                        // stays at its layout text.
                        tvCode.Text = items[position];
                    }
                }
                else
                {
                    tvNameCode.Visibility = ViewStates.Gone;
                    tvCode.Visibility = ViewStates.Gone;
                }

                return convertView;
            }

            public Android.Widget.Filter Filter
            {
                get
                {
                    // Created once, on first access, from whatever OriginalItems holds then. Later
                    // assignments to OriginalItems do not reach the filter's copy of the
                    // reference.
                    if (filterr == null)
                    {
                        filterr = new ArrayFilterr();
                        filterr.OriginalData = OriginalItems;
                        filterr.SAdapter = this;
                    }
                    return filterr;
                }
            }
        }

        /// <summary>
        /// Same adapter shape as SearchAdapter, but for train strings, with the split halves placed
        /// the other way round.
        /// </summary>
        public class SearchAdapterTrainNameBased : BaseAdapter, IFilterable
        {
            string[] items;

            ArrayFilterTrainNameBased filterr;

            Context context;
            public string[] OriginalItems
            {
                get
                {
                    return items;
                }
                set
                {
                    items = value;
                }
            }
            public SearchAdapterTrainNameBased(Context context)
            {
                this.context = context;
            }

            public override int Count
            {
                get { return items.Length; }
            }

            public override Java.Lang.Object GetItem(int position)
            {
                return items[position] == null ? items[position] : items[position].Replace(" # ", " ");
            }

            public override long GetItemId(int position)
            {
                return position;
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                convertView = View.Inflate(context, Resource.Layout.row_find_train, null);

                TextView tvNameCode = convertView.FindViewById<TextView>(Resource.Id.tvStationName);
                TextView tvCode = convertView.FindViewById<TextView>(Resource.Id.tvStationCode);

                if (items[position] != null)
                {
                    string[] namecode = items[position].Split('-');

                    if (namecode.Length > 1)
                    {
                        tvNameCode.Text = namecode[0];
                        tvCode.Text = namecode[1];
                    }
                    else
                    {
                        tvCode.Text = items[position];
                    }
                }
                else
                {
                    tvNameCode.Visibility = ViewStates.Gone;
                    tvCode.Visibility = ViewStates.Gone;
                }

                return convertView;
            }

            public Android.Widget.Filter Filter
            {
                get
                {
                    // Built lazily as in SearchAdapter, so its full list is fixed at the first
                    // Filter access.
                    if (filterr == null)
                    {
                        filterr = new ArrayFilterTrainNameBased();
                        filterr.OriginalData = OriginalItems;
                        filterr.SAdapter = this;
                    }
                    return filterr;
                }
            }
        }

        /// <summary>
        /// Inflated once and cached, so a later OnCreateView on the same instance returns the same
        /// view tree with its handlers already attached.
        /// </summary>
        private View fragmentView;
        private SwitchCompat simpleSwitch;
        private ClearableButton DateTextView;
        private ClearableAutoCompleteTextView edFROM_NAME;
        private ClearableAutoCompleteTextView edTO_NAME;
        private ClearableAutoCompleteTextView edTO_TrainNumber;
        private Button btnSEARCH_TRAIN, btnSEARCH_TRAIN_NUMBER;
        private ImageView swapStations;
        /// <summary>
        /// Set only by OnDateSet. The search methods work from day, month and year instead.
        /// </summary>
        private DateTime dateTimeSearchTrain;
        /// <summary>
        /// Date parts are kept as strings and passed as strings into the request. The switch writes
        /// them zero-padded ("05") and OnDateSet writes them without padding ("5"). Both parse to
        /// the same number with Convert.ToInt32.
        /// </summary>
        private string day;
        private string month;
        private string year;
        /// <summary>
        /// True while the date switch is on. It decides whether the search methods validate the
        /// date and what searchByDate tells the results screen.
        /// </summary>
        private bool dateSelected = false;
        /// <summary>
        /// Last station objects picked in the pop-up, from side and to side. Their text is not
        /// checked against the field texts before searchTrainByNameAsync sends them with mode 404.
        /// </summary>
        private PopularStations stationNameCode1, stationNameCode2 = null;
        /// <summary>
        /// Set only when the from field opens the pop-up. OnListItemClicked reads it to pick the
        /// side and clears it afterwards, so any pick without it set goes to the to field.
        /// </summary>
        private bool fromStationClicked = false;

        /// <summary>
        /// Last train picked in the pop-up. searchTrainByNumberNameAsync sends it with mode 401
        /// after a search.
        /// </summary>
        private PopularTrains newTrainText;
        private TextView updateText, updateButton;
        private LinearLayout updateView;

        /// <summary>
        /// Filled by setSourceAndDestStatinCodeAsync, or blanked by a train-number search without a
        /// date. The other train-number branch passes them on as they are.
        /// </summary>
        string sourceStationCode = "", destinationStationCode = "";


        /// <summary>
        /// OnCreateView reads Arguments without a null check, so callers are expected to pass a
        /// bundle.
        /// </summary>
        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle)
        {
            var f = new FindTrainChildFragment();

            if (bundle != null)
            {
                f.Arguments = bundle;
            }

            return f;
        }



        /// <summary>
        /// Called by the DatePickerDialog built in OnEditorAction. The hint becomes the selected
        /// date, which is why OnEditorAction can parse it back to seed the next dialog.
        /// </summary>
        void OnDateSet(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            DateTextView.Hint = e.Date.ToString("dd/MM/yyyy");
            dateTimeSearchTrain = e.Date;
            // Unpadded: 5 March gives day "5" and month "3".
            day = Convert.ToString(dateTimeSearchTrain.Day);
            month = Convert.ToString(dateTimeSearchTrain.Month);
            year = Convert.ToString(dateTimeSearchTrain.Year);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);


        }

        /// <summary>
        /// Runs after OnCreateView, so the text fields exist. It restores the last from/to texts
        /// that searchTrainDataAsync saved after a search in which both texts were present.
        /// </summary>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {

            if (RailApp.Helpers.Application.Current.Properties.ContainsKey("SearchedTrainTo"))
            {
                edTO_NAME.Text = RailApp.Helpers.Application.Current.Properties["SearchedTrainTo"].ToString();
            }

            if (RailApp.Helpers.Application.Current.Properties.ContainsKey("SearchedTrainFrom"))
            {
                edFROM_NAME.Text = RailApp.Helpers.Application.Current.Properties["SearchedTrainFrom"].ToString();
            }

        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // All lookups and click handlers are set up only on first creation.
            if (fragmentView == null)
            {
                fragmentView = inflater.Inflate(Resource.Layout.fragment_findp2ptrain, null);

                simpleSwitch = fragmentView.FindViewById<SwitchCompat>(Resource.Id.simpleSwitch);
                swapStations = fragmentView.FindViewById<ImageView>(Resource.Id.swapStations);

                updateText = fragmentView.FindViewById<TextView>(Resource.Id.updatetxt);
                updateButton = fragmentView.FindViewById<TextView>(Resource.Id.updateBtn);
                updateView = fragmentView.FindViewById<LinearLayout>(Resource.Id.updateContainer);
                updateButton.Click += (sender, e) =>
                    {
                        NativeHelper.GoTOPlayStore();
                    };

                swapStations.Click += (sender, e) =>
                    {
                        swapStationsClick(sender, e);
                    };

                DateTextView = fragmentView.FindViewById<ClearableButton>(Resource.Id.edDateInfo);

                edFROM_NAME = fragmentView.FindViewById<ClearableAutoCompleteTextView>(Resource.Id.edFROM_NAME);
                // Threshold 1 together with Focusable false means the field is not typed into
                // here. Taps reach OnClick, which opens the search pop-up instead.
                edFROM_NAME.Threshold = 1;
                edFROM_NAME.SetOnClickListener(this);
                edFROM_NAME.Focusable = false;


                edTO_NAME = fragmentView.FindViewById<ClearableAutoCompleteTextView>(Resource.Id.edTO_NAME);
                edTO_NAME.Threshold = 1;
                edTO_NAME.SetOnClickListener(this);
                edTO_NAME.Focusable = false;


                edTO_TrainNumber = fragmentView.FindViewById<ClearableAutoCompleteTextView>(Resource.Id.edTO_TrainNumber);
                edTO_TrainNumber.Threshold = 1;
                edTO_TrainNumber.SetOnClickListener(this);
                edTO_TrainNumber.Focusable = false;



                // The hint doubles as the date store: OnEditorAction parses it with the same
                // "dd/MM/yyyy" pattern, so both formats must stay in step.
                DateTextView.Hint = DateTime.Now.ToString("dd/MM/yyyy");

                // The date field opens the picker through OnEditorAction. Its return value is
                // ignored here.
                DateTextView.Click += (a, c) =>
                {
                    OnEditorAction();
                };

                btnSEARCH_TRAIN = fragmentView.FindViewById<Button>(Resource.Id.btnSEARCH_TRAIN);
                btnSEARCH_TRAIN.Click += (sender, e) =>
                {
                    searchTrainByNameAsync(sender, e);

                };

                btnSEARCH_TRAIN_NUMBER = fragmentView.FindViewById<Button>(Resource.Id.btnSEARCH_TRAIN_NUMBER);
                btnSEARCH_TRAIN_NUMBER.Click += (sender, e) =>
                {
                    searchTrainByNumberNameAsync(sender, e);

                };
            }

            // Attached on every OnCreateView call, outside the first-creation block.
            simpleSwitch.CheckedChange += delegate (object sender, CheckedChangeEventArgs e)
            {
                if (e.IsChecked)
                {
                    DateTextView.Visibility = ViewStates.Visible;
                    dateSelected = true;

                    // Turning the switch on resets the date to today, zero-padded, even if an
                    // earlier pick exists. Turning it off leaves day, month and year as they were.
                    day = DateTime.Now.ToString("dd");
                    month = DateTime.Now.ToString("MM");
                    year = DateTime.Now.ToString("yyyy");
                    DateTextView.Hint = DateTime.Now.ToString("dd/MM/yyyy");

                }
                else
                {
                    DateTextView.Visibility = ViewStates.Gone;
                    dateSelected = false;
                }
            };

            Bundle a = Arguments;

            // A title in the arguments means this fragment owns the toolbar: it re-binds it as the
            // support action bar, recolours it, sets the title and shows the up arrow.
            if (a.GetString("title") != null)
            {
                var toolbar = MainActivity.Current.FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                if (toolbar != null)
                {
                    MainActivity.Current.SetSupportActionBar(toolbar);
                    toolbar.SetBackgroundColor(Color.ParseColor("#125073"));

                    MainActivity.Current.SupportActionBar.Title = a.GetString("title");


                    MainActivity.Current.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                }
            }

            NativeHelper.ShowUpdateText(updateText, updateView);
            return fragmentView;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Hides the soft keyboard for all three input fields through KeyboardUtils when the
            // fragment is destroyed.
            KeyboardUtils.HideKeyboard(edFROM_NAME, edTO_NAME, edTO_TrainNumber);
        }


        /// <summary>
        /// Opens the date picker seeded from the current hint. It always returns false.
        /// </summary>
        public bool OnEditorAction()
        {

            // ParseExact throws if the hint no longer matches "dd/MM/yyyy", so the hint must only
            // ever be set in that format.
            DateTime dateS = DateTime.ParseExact(DateTextView.Hint, "dd/MM/yyyy", null);

            // DatePickerDialog months run from 0, so 14/03 seeds month index 2.
            DatePickerDialog datePicker = new DatePickerDialog(MainActivity.Current, OnDateSet, dateS.Year, dateS.Month - 1, dateS.Day);

            // A minimum of now minus one second blocks every earlier day while keeping today
            // selectable.
            datePicker.DatePicker.MinDate = Java.Lang.JavaSystem.CurrentTimeMillis() - 1000;

            datePicker.Show();

            return false;
        }

        /// <summary>
        /// Station lookup on text change. Below two characters nothing happens. Otherwise mode 21
        /// on Process.Data returns station JSON, each StationNameAndCode becomes a row, and a new
        /// SearchAdapter replaces the field's adapter. Any failure, including a non-list response,
        /// is swallowed and leaves the old adapter.
        /// </summary>
        private async void FindStationNameCodeTextChange(object sender, Android.Text.TextChangedEventArgs e)
        {
            string data = e.Text.ToString();

            if (data.Length >= 2)
            {
                try
                {
                    List<RailApp.Services.RestRailwayStations> allStations = JsonConvert.DeserializeObject<List<RailApp.Services.RestRailwayStations>>(await processCall(21, data));

                    List<string> allStationString = new List<string>();

                    // A null or empty list still installs an empty adapter, which clears earlier
                    // suggestions.
                    if (allStations != null && allStations.Count > 0)
                    {
                        foreach (RestRailwayStations railwayStation in allStations)
                        {
                            allStationString.Add(railwayStation.StationNameAndCode);
                        }
                    }

                    AutoCompleteTextView autoCompeteTextView = sender as AutoCompleteTextView;

                    SearchAdapter sadapter = new SearchAdapter(Context);
                    sadapter.OriginalItems = allStationString.ToArray<string>();
                    autoCompeteTextView.Adapter = sadapter;


                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Same flow as FindStationNameCodeTextChange, but mode 151 returns trains, and rows are
        /// built as "number - name" for SearchAdapterTrainNameBased.
        /// </summary>
        private async void FindTrainNoNameTextChange(object sender, Android.Text.TextChangedEventArgs e)
        {
            string data = e.Text.ToString();

            if (data.Length >= 2)
            {
                try
                {
                    List<LiveStatusResponse> liveStatusResponses = JsonConvert.DeserializeObject<List<LiveStatusResponse>>(await processCall(151, data));

                    List<string> allStationString = new List<string>();

                    if (liveStatusResponses != null && liveStatusResponses.Count > 0)
                    {
                        foreach (LiveStatusResponse liveStatusResponse in liveStatusResponses)
                        {
                            allStationString.Add(liveStatusResponse.TrainNo + " - " + liveStatusResponse.TrainName);
                        }
                    }

                    AutoCompleteTextView autoCompeteTextView = sender as AutoCompleteTextView;

                    SearchAdapterTrainNameBased sadapter = new SearchAdapterTrainNameBased(Context);
                    sadapter.OriginalItems = allStationString.ToArray<string>();
                    autoCompeteTextView.Adapter = sadapter;


                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Process.Data runs on a pool thread. ConfigureAwait(true) resumes on the captured
        /// context, so callers can touch views after awaiting.
        /// </summary>
        private async Task<string> processCall(int mode, string data)
        {
            return await Task.Run(() => Process.Data(mode, data)).ConfigureAwait(true);
        }


        /// <summary>
        /// Station-to-station search. It validates the two texts, resolves them to codes, validates
        /// the date if the switch is on, runs the search, and then sends the stored station picks
        /// with mode 404.
        /// </summary>
        public async void searchTrainByNameAsync(object sender, EventArgs e)
        {
            var view = MainActivity.Current.GetSystemService(Context.InputMethodService) as InputMethodManager;
            // Uses the from field's window token to hide the keyboard for the whole window before
            // any toast or navigation.
            view.HideSoftInputFromWindow(edFROM_NAME.WindowToken, 0);

            string fromStation = edFROM_NAME.Text.ToString().Trim();
            string toStation = edTO_NAME.Text.ToString().Trim();
            string classOpt = "ZZ";

            // Both texts must be non-empty after trimming, and they are compared ignoring case, so
            // "Alpha-AB" and "alpha-ab" count as the same station.
            if (!fromStation.Equals("") && !toStation.Equals(""))
            {
                if(fromStation.ToLower().Equals(toStation.ToLower()))
                  {
                        NativeHelper.InitToast(GetString(Resource.String.error_source_destination_station_same), false);
                  }
                  else {
                    try
                    {
                        // False means one side could not be resolved; that method has already
                        // shown the toast. The date checks and the search are then skipped, but
                        // the station picks below are still sent.
                        bool isStationNotNull = await setSourceAndDestStatinCodeAsync();
                        if (isStationNotNull)
                        {
                            // Without the switch the search uses whatever day, month and year
                            // hold, possibly null. searchTrainDataAsync then leaves "date" out of
                            // the bundle.
                            if (!dateSelected)
                            {
                                await searchTrainDataAsync(day, month, year, "", sourceStationCode, destinationStationCode);
                            }
                            else
                            {
                                // A null part falls back to today and skips the past-date check,
                                // since today can't be past.
                                if (day == null || month == null || year == null)
                                {
                                    day = DateTime.Now.ToString("dd");
                                    month = DateTime.Now.ToString("MM");
                                    year = DateTime.Now.ToString("yyyy");
                                    await searchTrainDataAsync(day, month, year, "", sourceStationCode, destinationStationCode);
                                }
                                else
                                {
                                    DateTime tDate = new DateTime(Convert.ToInt32(year), Convert.ToInt32(month), Convert.ToInt32(day));
                                    DateTime cDate = DateTime.Today;

                                    // Only dates before today are refused. Today itself passes,
                                    // because DateTime.Today has a zero time, like tDate.
                                    if (tDate < cDate)
                                    {
                                        NativeHelper.InitToast(GetString(Resource.String.error_select_current_date_traveling), false);
                                    }
                                    else
                                    {
                                        day = day;
                                        month = month;
                                        year = year;
                                        await searchTrainDataAsync(day, month, year, "", sourceStationCode, destinationStationCode);
                                    }
                                }
                            }
                        }

                        // Runs after any search attempt on this branch, whether or not a search
                        // was sent.
                        if (stationNameCode1 != null)
                        {
                            await processCall(404, JsonConvert.SerializeObject(stationNameCode1));
                        }

                        if (stationNameCode2 != null)
                        {
                            await processCall(404, JsonConvert.SerializeObject(stationNameCode2));
                        }
                    }
                    catch(Exception ex)
                    {
                        // Resolution, date parsing and search errors end up here and are only
                        // logged.
                        Android.Util.Log.Info("Exception ", ex.ToString());
                    }
                 }
                }   
                else
                {
                    // Reached when at least one trimmed text is empty. The from field is checked
                    // first, so with both empty only the source message appears.
                    if (fromStation.Equals(""))
                    {
                        NativeHelper.InitToast(GetString(Resource.String.error_insert_source_station), false);
                    }
                    else if (toStation.Equals("", StringComparison.CurrentCultureIgnoreCase))
                    {
                        NativeHelper.InitToast(GetString(Resource.String.error_insert_destination_station), false);
                    }
                    else if (classOpt.Equals("", StringComparison.CurrentCultureIgnoreCase))
                    {
                        NativeHelper.InitToast("Station class required", false);
                    }
                    else
                    {
                        NativeHelper.ShowToast(GetString(Resource.String.error_field_cant_be_empty));
                    }
                }
        }

        /// <summary>
        /// Train search. The train field text is reduced to a number by
        /// GetTrainNameNumber.getTrainNumberFromTrainFullName, and an empty result shows the
        /// invalid-number toast.
        /// </summary>
        public async void searchTrainByNumberNameAsync(object sender, EventArgs e)
        {
            string trainNumber = GetTrainNameNumber.getTrainNumberFromTrainFullName(edTO_TrainNumber.Text.Trim());

            if (trainNumber != "")
            {
                // Without the switch the station codes are blanked, so the request carries only
                // the train number. With the switch on, codes left by an earlier station search
                // are sent along.
                if (!dateSelected)
                {
                    sourceStationCode = "";
                    destinationStationCode = "";
                    await searchTrainDataAsync(day, month, year, trainNumber, sourceStationCode, destinationStationCode);
                }
                else
                {
                    // With the switch on, day, month and year were at least set to today by the
                    // switch handler, so the parse has values to work on.
                    DateTime tDate = new DateTime(Convert.ToInt32(year), Convert.ToInt32(month), Convert.ToInt32(day));
                    DateTime cDate = DateTime.Today;

                    if (tDate < cDate)
                    {
                        NativeHelper.InitToast(GetString(Resource.String.error_select_current_date_traveling), false);
                    }
                    else
                    {
                        day = day;
                        month = month;
                        year = year;
                        await searchTrainDataAsync(day, month, year, trainNumber, sourceStationCode, destinationStationCode);
                    }
                }

                // The last train picked in the pop-up is sent with mode 401 after the search,
                // whatever its outcome.
                if (newTrainText != null)
                {
                    await processCall(401, JsonConvert.SerializeObject(newTrainText));
                }
            }
            else
            {
                NativeHelper.InitToast(Resources.GetString(Resource.String.enter_correct_train_no), false);
            }
        }


        /// <summary>
        /// Resolves both field texts to station codes. The from text goes through mode 21 and the
        /// to text through mode 22, and the first entry of each list wins. A null list shows the
        /// matching toast and returns false. An empty list throws on the [0] index, and
        /// searchTrainByNameAsync's catch logs it.
        /// </summary>
        private async Task<bool> setSourceAndDestStatinCodeAsync()
        {
            string fromStation = edFROM_NAME.Text.ToString().Trim();
            string toStation = edTO_NAME.Text.ToString().Trim();
            bool isSource__DestSame = false;

            List<RailApp.Helpers.RailwayStations> fromStationsArr = JsonConvert.DeserializeObject<List<RailApp.Helpers.RailwayStations>>(await processCall(21, fromStation));

            if (fromStationsArr != null)
            {
                sourceStationCode = fromStationsArr[0].StationCode;
                isSource__DestSame = true;
            }
            else
            {
                NativeHelper.InitToast(Resources.GetString(Resource.String.emp_source_station), false);
                isSource__DestSame = false;
                return false;
            }


            // Skipped when the source lookup failed, so a bad source never queries the
            // destination.
            List<RailApp.Helpers.RailwayStations> toStationsArr = JsonConvert.DeserializeObject<List<RailApp.Helpers.RailwayStations>>(await processCall(22, toStation));

            if (toStationsArr != null)
            {
                destinationStationCode = toStationsArr[0].StationCode;
                isSource__DestSame = true;
            }
            else
            {
                NativeHelper.InitToast(Resources.GetString(Resource.String.emp_destination_station), false);
                isSource__DestSame = false;
                return false;
            }

            return isSource__DestSame;
        }

        /// <summary>
        /// Shows message in a plain alert on MainActivity.Current whose only OK button does nothing
        /// beyond closing it.
        /// </summary>
        private void showDialog(string message)
        {

            Android.App.AlertDialog alert = new Android.App.AlertDialog.Builder(MainActivity.Current).Create();
            alert.SetMessage(message);
            alert.SetButton("OK", (c, ev) =>
            {
            });
            alert.Show();
        }

        /// <summary>
        /// Only the two texts trade places. stationNameCode1 and stationNameCode2 keep their sides.
        /// </summary>
        public void swapStationsClick(object sender, EventArgs e)
        {
            string fromStation = edFROM_NAME.Text;
            edFROM_NAME.Text = edTO_NAME.Text;
            edTO_NAME.Text = fromStation;
        }

        /// <summary>
        /// Shared search step for both buttons. Its parameters shadow the fields of the same names,
        /// so the values passed in are what go into the request. It shows the global loader,
        /// disables the station button, posts FindTrainInfo with mode 160, saves the from/to texts,
        /// and opens FindTrainResult on success or toasts the server message.
        /// </summary>
        private async System.Threading.Tasks.Task searchTrainDataAsync(string day, string month, string year,
            string trainNo, string sourceStationCode, string destStationCode)
        {

            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.loader).Visibility = ViewStates.Visible;

            // Read again from the fields rather than passed in. A train search still sends
            // whatever station texts are on screen.
            string fromStation = edFROM_NAME.Text.ToString().Trim();
            string toStation = edTO_NAME.Text.ToString().Trim();
            String response = null;

            try
            {

                if (btnSEARCH_TRAIN != null) { 
                    btnSEARCH_TRAIN.Enabled = false;
                }

                var data = JsonConvert.SerializeObject(new RailApp.Services.FindTrainInfo()
                {
                    src_stncode = sourceStationCode,
                    dstn_stncode = destStationCode,
                    classopt = "ZZ",
                    day = day,
                    month = month,
                    year = year,
                    To = toStation,
                    From = fromStation,
                    trnno = trainNo 
                });

                response = await processCall(160, data);

                // The last route is saved only when both texts are present, so a train search with
                // empty station fields keeps the earlier saved route. The save call is not
                // awaited.
                if (fromStation != "" && toStation != "")
                {
                    if (RailApp.Helpers.Application.Current.Properties.ContainsKey("SearchedTrainTo"))
                    {
                        RailApp.Helpers.Application.Current.Properties["SearchedTrainTo"] = toStation;
                    }
                    else
                    {
                        RailApp.Helpers.Application.Current.Properties.TryAdd("SearchedTrainTo", toStation);
                    }

                    if (RailApp.Helpers.Application.Current.Properties.ContainsKey("SearchedTrainFrom"))
                    {
                        RailApp.Helpers.Application.Current.Properties["SearchedTrainFrom"] = fromStation;
                    }
                    else
                    {
                        RailApp.Helpers.Application.Current.Properties.TryAdd("SearchedTrainFrom", fromStation);
                    }

                    RailApp.Helpers.Application.Current.SavePropertiesAsync();
                }

                // A response of "Error" or "" skips navigation; the loader is hidden, the button
                // re-enabled and a toast shown.
                if (response != "Error" && response != "")
                {
                    RailApp.Services.SearchTrainMain oPerson = Newtonsoft.Json.JsonConvert.DeserializeObject<RailApp.Services.SearchTrainMain>(response);

                    // Status comes from the deserialized response. The bundle passes the raw
                    // response string on, not the parsed object, and FindTrainResult receives it
                    // under "findtrainresult".
                    if (oPerson.Status)
                    {
                        String findTrainRequestinfo = JsonConvert.SerializeObject(new RailApp.Services.FindTrainParameter()
                        {
                            Source = sourceStationCode,
                            Destination = destStationCode,
                            TrainNo = trainNo
                        });
                        Bundle bndl = new Bundle();
                        bndl.PutString("findtrainresult", response);
                        bndl.PutBoolean("searchByDate", dateSelected);

                        // The date is re-formatted from the parts, so "5", "3", "2030" goes out as
                        // "05/03/2030" whatever padding it came with.
                        if (year != null && month != null && day != null)
                        {
                            DateTime tDate = new DateTime(Convert.ToInt32(year), Convert.ToInt32(month), Convert.ToInt32(day));
                            bndl.PutString("date", tDate.ToString("dd/MM/yyyy"));
                        }

                        bndl.PutString("findTrainParams", findTrainRequestinfo);
                        MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.loader).Visibility = ViewStates.Gone;
                        if (btnSEARCH_TRAIN != null)
                        {
                            btnSEARCH_TRAIN.Enabled = true;
                        }
                        // Navigation is posted to the UI thread through RunOnUiThread, after the
                        // loader is hidden and the button is re-enabled.
                        MainActivity.Current.RunOnUiThread(() =>
                        {
                            MainActivity.bringFragment(MainActivity.Current, FindTrainResult.newInstance(bndl), true);
                        });
                    }
                    else
                    {
                        if (btnSEARCH_TRAIN != null)
                        {
                            btnSEARCH_TRAIN.Enabled = true;
                        }
                        MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.loader).Visibility = ViewStates.Gone;
                        RailApp.Helpers.NativeHelper.ShowToast(oPerson.Message);
                    }
                }
                else
                {
                    if (btnSEARCH_TRAIN != null)
                    {
                        btnSEARCH_TRAIN.Enabled = true;
                    }
                    MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.loader).Visibility = ViewStates.Gone;
                    RailApp.Helpers.NativeHelper.ShowToast(MainActivity.Current.GetString(Resource.String.anyError));
                }
            }
            catch (System.Exception ex)
            {
                Android.Util.Log.Info("Exception ", ex.ToString());
                // The raw response, still null if the call itself threw, is attached to the logged
                // exception.
                RailApp.Helpers.NativeHelper.LogException("Find Train Result Call-->" + response, ex);
            }

        }

        public override void OnResume()
        {
            base.OnResume();

        }

        /// <summary>
        /// Callback from AutoStationSearchFragment. The picked string becomes a station object
        /// through RecentSearch.GetPopStationObj, then fills the side chosen by fromStationClicked.
        /// </summary>
        public void OnListItemClicked(string data)
        {
            if (fromStationClicked)
            {
                stationNameCode1 = RailApp.Droid.Fragments.Utility.RecentSearch.GetPopStationObj(data);
            }
            else
            {
                stationNameCode2 = RailApp.Droid.Fragments.Utility.RecentSearch.GetPopStationObj(data);
            }

            if (fromStationClicked)
            {
                if (stationNameCode1 != null && edFROM_NAME != null)
                {
                    // A name already containing '-' is taken as the full "code-name" form.
                    // Otherwise name and code are joined, so "Alpha" with code "ALP" becomes
                    // "Alpha-ALP".
                    if (stationNameCode1.StationName.Contains('-'))
                    {
                        edFROM_NAME.Text = stationNameCode1.StationName;
                    }
                    else
                    {
                        edFROM_NAME.Text = stationNameCode1.StationName + "-" + stationNameCode1.StationCode;
                    }

                }
                // Cleared here, so the next pick goes to the to side unless the from field is
                // tapped again.
                fromStationClicked = false;
            }
            else
            {
                if (stationNameCode2 != null && edTO_NAME != null)
                {
                    if (stationNameCode2.StationName.Contains('-'))
                    {
                        edTO_NAME.Text = stationNameCode2.StationName;
                    }
                    else
                    {
                        edTO_NAME.Text = stationNameCode2.StationName + "-" + stationNameCode2.StationCode;
                    }

                }
            }
        }

        /// <summary>
        /// Routes taps on the non-focusable fields. The from and to fields open the same station
        /// pop-up with tag "AutoSearch", and the from field first sets fromStationClicked. The
        /// train field opens AutoSearchFragment, whose picks arrive at OnTrainListClicked.
        /// </summary>
        public void OnClick(View v)
        {
            if (v.Id == Resource.Id.edFROM_NAME)
            {
                fromStationClicked = true;
                AutoStationSearchFragment alertFragment = AutoStationSearchFragment.newInstance(null, this);
                alertFragment.Show(MainActivity.Current.SupportFragmentManager, "AutoSearch");
            }
            else if (v.Id == Resource.Id.edTO_NAME)
            {
                AutoStationSearchFragment alertFragment = AutoStationSearchFragment.newInstance(null, this);
                alertFragment.Show(MainActivity.Current.SupportFragmentManager, "AutoSearch");
            }
            else if (v.Id == Resource.Id.edTO_TrainNumber)
            {
                AutoSearchFragment alertFragment = AutoSearchFragment.newInstance(null, this);
                alertFragment.Show(MainActivity.Current.SupportFragmentManager, "datePicker");
            }
        }

        /// <summary>
        /// Callback from AutoSearchFragment. The text is built as "number starts-ends name" from
        /// the picked train, and searchTrainByNumberNameAsync later passes this text to
        /// getTrainNumberFromTrainFullName.
        /// </summary>
        public void OnTrainListClicked(string data)
        {
            newTrainText = RailApp.Droid.Fragments.Utility.RecentSearch.GetPopTrainsObj(data);

            if (newTrainText != null && edTO_TrainNumber != null)
            {
                edTO_TrainNumber.Text = newTrainText.TrainNo + " " + newTrainText.Starts + "-"+ newTrainText.Ends +  " "+ newTrainText.TrainName;
            }
        }

        /// <summary>
        /// Case-insensitive prefix filter for SearchAdapterTrainNameBased. It always filters the
        /// full list it captured, not the adapter's current, already-filtered items.
        /// </summary>
        public class ArrayFilterTrainNameBased : Android.Widget.Filter
        {
            private string[] originalData;
            private FindTrainChildFragment.SearchAdapterTrainNameBased adapter;
            public string[] OriginalData
            {
                get
                {
                    return originalData;
                }
                set
                {
                    originalData = value;
                }
            }
            public FindTrainChildFragment.SearchAdapterTrainNameBased SAdapter
            {
                get
                {
                    return adapter;
                }
                set
                {
                    adapter = value;
                }
            }
            protected override Android.Widget.Filter.FilterResults PerformFiltering(Java.Lang.ICharSequence constraint)
            {
                var returnObj = new Android.Widget.Filter.FilterResults();
                //if there's nothing to filter on, return the original data for your list
                if (constraint == null || constraint.Length() == 0)
                {
                    returnObj.Values = (Java.Lang.Object)OriginalData;
                    returnObj.Count = OriginalData.Length;
                }
                else
                {
                    // The result array has the full list's length. Matches fill the front, and
                    // unused slots stay null, which the adapter renders as hidden rows. With ["12
                    // - A", "34 - B"] and constraint "3", the result is ["34 - B", null].
                    string[] nlist = new string[originalData.Length];
                    int i = 0;
                    foreach (string s in originalData)
                    {
                        if (s.ToUpperInvariant().StartsWith(constraint.ToString().ToUpperInvariant()))
                        {
                            nlist[i] = s;
                            i++;
                        }
                    }

                    returnObj.Values = (Java.Lang.Object)nlist;
                    // Count is the padded length, so it is zero only when the full list is empty.
                    returnObj.Count = nlist.Length;

                }

                return returnObj;
            }

            protected override void PublishResults(Java.Lang.ICharSequence constraint, Android.Widget.Filter.FilterResults results)
            {
                // Zero results leave the adapter's items unchanged and only invalidate it.
                if (results.Count == 0)
                {
                    SAdapter.NotifyDataSetInvalidated();
                }
                else
                {
                    // Replaces the adapter's items with the filtered array. Because the filter
                    // keeps its own full list, typing back a shorter prefix widens the results
                    // again.
                    SAdapter.OriginalItems = (string[])results.Values;
                    SAdapter.NotifyDataSetChanged();

                }
            }
        }

        /// <summary>
        /// Same prefix filter as ArrayFilterTrainNameBased, for station rows in SearchAdapter.
        /// </summary>
        public class ArrayFilterr : Android.Widget.Filter
        {
            private string[] originalData;
            private FindTrainChildFragment.SearchAdapter adapter;
            public string[] OriginalData
            {
                get
                {
                    return originalData;
                }
                set
                {
                    originalData = value;
                }
            }
            public FindTrainChildFragment.SearchAdapter SAdapter
            {
                get
                {
                    return adapter;
                }
                set
                {
                    adapter = value;
                }
            }
            protected override Android.Widget.Filter.FilterResults PerformFiltering(Java.Lang.ICharSequence constraint)
            {
                var returnObj = new Android.Widget.Filter.FilterResults();
                //if there's nothing to filter on, return the original data for your list
                if (constraint == null || constraint.Length() == 0)
                {
                    returnObj.Values = (Java.Lang.Object)OriginalData;
                    returnObj.Count = OriginalData.Length;
                }
                else
                {
                    // Padded to the full length as in the train filter. For ["AB-Alpha",
                    // "CD-Delta"] and "c", the result is ["CD-Delta", null].
                    string[] nlist = new string[originalData.Length];
                    int i = 0;
                    foreach (string s in originalData)
                    {
                        if (s.ToUpperInvariant().StartsWith(constraint.ToString().ToUpperInvariant()))
                        {
                            nlist[i] = s;
                            i++;
                        }
                    }

                    returnObj.Values = (Java.Lang.Object)nlist;
                    returnObj.Count = nlist.Length;

                }

                return returnObj;
            }

            protected override void PublishResults(Java.Lang.ICharSequence constraint, Android.Widget.Filter.FilterResults results)
            {
                // Only an empty full list yields zero here, since Count is the padded length.
                if (results.Count == 0)
                {
                    SAdapter.NotifyDataSetInvalidated();
                }
                else
                {
                    SAdapter.OriginalItems = (string[])results.Values;
                    SAdapter.NotifyDataSetChanged();

                }
            }
        }

    }
}
