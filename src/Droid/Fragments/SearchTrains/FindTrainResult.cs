/*
 * Shows the trains returned by a search between two stations. The fragment reads the result JSON
 * and the search parameters from its arguments. It keeps the full list in findTrainGlobalObject
 * and a filtered copy in findTrainLocalObject, and hands whichever applies to
 * FindTrainResultAdapter. The three header buttons sort that list in place and flip one shared
 * direction flag. The filter menu passes this instance to FilterTrainsFragment, and filterTrains
 * applies the resulting model each time the view is created. Picking a new date reruns the search
 * through Process.Data and rebuilds the adapter, which fetches fares and seats for every listed
 * train in the background and opens per-row screens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Support.V7.App;
using Android.Graphics;
using Android.Util;
using static RailApp.Helpers.SeatAvailabilityDateHelper;
using Newtonsoft.Json;
using RailApp.Helpers;
using HtmlAgilityPack;
using RailApp.Services;
using Android.Widget.Helpers;
using RailApp.Droid.Fragments.Utility;
using static Android.App.DatePickerDialog;
using Android.Text;
using RailApp.Droid.Fragments.FareEnquiry;
using RailApp.Droid.Fragments.SeatAvailability;
using System.Threading.Tasks;
using RailApp.Droid.Fragments.LiveStatus;

namespace RailApp.Droid.Fragments.SearchTrains
{
    /// <summary>
    /// A fragment that holds the list state between visits. The cached fragmentView lets a return
    /// from the back stack reuse the same views instead of parsing the arguments again.
    /// </summary>
    public class FindTrainResult : Android.Support.V4.App.Fragment
    {
        View fragmentView;
        RecyclerView recyclerView;
        TextView no_records_text;
        TextView sourceDestination;
        TextView totalResults;
        TextView searchDatetextView;
        LinearLayout departureContainer;
        LinearLayout departureButton;
        LinearLayout arrivalButton;
        LinearLayout travelButton;
        ImageView departureArrow;
        ImageView arrivalArrow;
        ImageView travelArrow;
        AppCompatActivity appCompatActivity;
        private Android.Support.V7.App.ActionBar actionBar;
        Context context;
        /// <summary>
        /// Filter choices written in by FilterTrainsFragment, which gets this instance in
        /// OnOptionsItemSelected. While it is null, filterTrains does nothing and OnCreateView
        /// parses the arguments. Once it is set, the arguments are no longer read.
        /// </summary>
        public TrainFilterModel trainFilterModel;
        public FindTrainResult findTrainResult;
        FindTrainResult.FindTrainResultAdapter recyclerview_adapter;

        /// <summary>
        /// The unfiltered trains from the last search, either from the arguments or from a date
        /// change. The sort handlers fall back to it whenever the filtered list is null or empty.
        /// </summary>
        public List<SearchTrainData> findTrainGlobalObject;

        /// <summary>
        /// The trains that passed filterTrains, rebuilt as a new list on every filter run. The sort
        /// handlers prefer it when it holds at least one train, because it is then the list the
        /// adapter shows.
        /// </summary>
        public List<SearchTrainData> findTrainLocalObject;

        /// <summary>
        /// Source, destination and train number of the original search. They are reused by
        /// OnDateSet to repeat the search for another day, and they fill the header when both
        /// station fields are non-empty.
        /// </summary>
        FindTrainParameter findTrainParams;
        /// <summary>
        /// The parsed search response. The header fallback and OnPrepareOptionsMenu read its Data
        /// count, so both need it to have been parsed.
        /// </summary>
        SearchTrainMain result;

        /// <summary>
        /// One direction flag shared by all three sort buttons. True means the next tap sorts
        /// descending. Because it is shared, tapping a different column continues the alternation
        /// instead of starting over.
        /// </summary>
        bool sortOrder = true;
        /// <summary>
        /// Static row index for the more-options dialog. GotoFindOptions sets it just before
        /// showing the dialog, and SearchOption reads it to pick the row.
        /// </summary>
        private static int adapterPositionLocal = 0;
        /// <summary>
        /// The currently shown more-options dialog, kept static so the static SearchOption callback
        /// can dismiss it.
        /// </summary>
        private static Android.App.DialogFragment moreOption;
        /// <summary>
        /// When true, OnCreateView inflates a fresh view and rewires every handler even though a
        /// cached view exists.
        /// </summary>
        public bool isFilterReset = false;


        public FindTrainResult()
        {


        }

        /// <summary>
        /// Builds the fragment and attaches the bundle as Arguments only when one is given.
        /// OnCreateView expects the keys "findtrainresult" and, optionally, "findTrainParams",
        /// "searchByDate" and "date".
        /// </summary>
        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle)
        {
            FindTrainResult fragment = new FindTrainResult();

            if (bundle != null)
                fragment.Arguments = bundle;

            return fragment;
        }



        /// <summary>
        /// Stores the host as an AppCompatActivity, so the cast throws if the host is any other
        /// kind of context. It also enables options-menu callbacks so the filter and home items
        /// reach OnOptionsItemSelected.
        /// </summary>
        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            appCompatActivity = (AppCompatActivity)context;
            this.context = context;
            // Set HasOptionsMenu to true in order to indicate
            // that this fragment handles menu item selections
            HasOptionsMenu = true;
        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

        }
        /// <summary>
        /// Inflates the list and wires the sort buttons and date picker only on the first call or
        /// after a filter reset. Later calls reuse the cached view. The header text, the result
        /// count, the toolbar and filterTrains run on every call, so a filter chosen elsewhere
        /// takes effect when the user comes back.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Guards against stacking a second Click handler on the same buttons, which would make
            // each tap sort twice and cancel itself out.
            if (fragmentView == null || isFilterReset)
            {

                fragmentView = inflater.Inflate(Resource.Layout.FindTrainFragmentForPopularDestinations, null);
                recyclerView = fragmentView.FindViewById<RecyclerView>(Resource.Id.recyclerView);
                no_records_text = fragmentView.FindViewById<TextView>(Resource.Id.no_records_text);
                sourceDestination = fragmentView.FindViewById<TextView>(Resource.Id.sourceDestination);
                totalResults = fragmentView.FindViewById<TextView>(Resource.Id.totalResults);
                searchDatetextView = fragmentView.FindViewById<TextView>(Resource.Id.searchDatetextView);
                departureArrow = fragmentView.FindViewById<ImageView>(Resource.Id.departureArrow);
                arrivalArrow = fragmentView.FindViewById<ImageView>(Resource.Id.arrivalArrow);
                travelArrow = fragmentView.FindViewById<ImageView>(Resource.Id.travelArrow);

                departureContainer = fragmentView.FindViewById<LinearLayout>(Resource.Id.departureContainer);

                departureButton = fragmentView.FindViewById<LinearLayout>(Resource.Id.departureButton);
                // Sorts by departure time in place, alternating direction on each tap. The list
                // the adapter holds is the same object, so NotifyDataSetChanged alone redraws the
                // new order.
                departureButton.Click += (object sender, EventArgs e) =>
                {
                    try
                    {
                        // When true, this tap sorts descending and shows the descending arrow. The
                        // next tap sorts ascending.
                        if (sortOrder)
                        {
                            // Picks the filtered list when it has rows. Otherwise it sorts the
                            // full list, which is also what the adapter shows when no filter has
                            // produced rows.
                            if (findTrainLocalObject != null && findTrainLocalObject.Count >= 1)
                            {
                                descSortDeparture(findTrainLocalObject);
                            }
                            else
                        if (findTrainGlobalObject != null)
                                descSortDeparture(findTrainGlobalObject);
                            // The adapter is null when the search returned no trains, so there is
                            // nothing to redraw.
                            if (recyclerview_adapter != null)
                                recyclerview_adapter.NotifyDataSetChanged();

                            sortOrder = false;
                            departureArrow.SetImageResource(Resource.Drawable.vectorDescendingArrow);
                        }
                        else
                        {
                            if (findTrainLocalObject != null && findTrainLocalObject.Count >= 1)
                            {
                                ascSortDeparture(findTrainLocalObject);
                            }
                            else
                              if (findTrainGlobalObject != null)
                                ascSortDeparture(findTrainGlobalObject);

                            if (recyclerview_adapter != null)
                                recyclerview_adapter.NotifyDataSetChanged();

                            sortOrder = true;
                            departureArrow.SetImageResource(Resource.Drawable.vectorAscendingArrow);
                        }
                        // Only the arrow of the column just sorted stays visible.
                        hideArrows(arrivalArrow, travelArrow);
                        showArrows(departureArrow);
                    }
                    catch (Exception ex)
                    {
                        // Both lists are serialized into the log message so the data that made the
                        // sort fail, such as a time not in HH:mm form, can be recovered.
                        NativeHelper.LogException("FindTrainResult departureButton findTrainGlobalObject--> " + JsonConvert.SerializeObject(findTrainGlobalObject) + "findTrainLocalObject--> " + JsonConvert.SerializeObject(findTrainLocalObject), ex);
                    }
                };

                arrivalButton = fragmentView.FindViewById<LinearLayout>(Resource.Id.arrivalButton);
                // Same toggle as the departure button but keyed on ArrivalTime. It flips the
                // shared flag, so direction continues from whichever column was tapped last.
                arrivalButton.Click += (object sender, EventArgs e) =>
                {
                    try
                    {
                        if (sortOrder)
                        {
                            if (findTrainLocalObject != null && findTrainLocalObject.Count >= 1)
                            {
                                descSortArrival(findTrainLocalObject);
                            }
                            else
                        if (findTrainGlobalObject != null)
                                descSortArrival(findTrainGlobalObject);
                            if (recyclerview_adapter != null)
                                recyclerview_adapter.NotifyDataSetChanged();
                            sortOrder = false;
                            arrivalArrow.SetImageResource(Resource.Drawable.vectorDescendingArrow);
                        }
                        else
                        {
                            if (findTrainLocalObject != null && findTrainLocalObject.Count >= 1)
                            {
                                ascSortArrival(findTrainLocalObject);
                            }
                            else
                              if (findTrainGlobalObject != null)
                                ascSortArrival(findTrainGlobalObject);
                            if (recyclerview_adapter != null)
                                recyclerview_adapter.NotifyDataSetChanged();
                            sortOrder = true;
                            arrivalArrow.SetImageResource(Resource.Drawable.vectorAscendingArrow);
                        }
                        hideArrows(departureArrow, travelArrow);
                        showArrows(arrivalArrow);
                    }
                    catch (Exception ex)
                    {
                        NativeHelper.LogException("FindTrainResult arrivalButton findTrainGlobalObject--> " + JsonConvert.SerializeObject(findTrainGlobalObject) + "findTrainLocalObject--> " + JsonConvert.SerializeObject(findTrainLocalObject), ex);
                    }
                };

                travelButton = fragmentView.FindViewById<LinearLayout>(Resource.Id.travelButton);
                // Same toggle keyed on TravelTime, which is parsed as a decimal. A value such as
                // "5:30" would throw and end in the catch below.
                travelButton.Click += (object sender, EventArgs e) =>
                {
                    try
                    {
                        if (sortOrder)
                        {
                            if (findTrainLocalObject != null && findTrainLocalObject.Count >= 1)
                            {
                                descSortTravelTime(findTrainLocalObject);
                            }
                            else
                        if (findTrainGlobalObject != null)
                                descSortTravelTime(findTrainGlobalObject);
                            if (recyclerview_adapter != null)
                                recyclerview_adapter.NotifyDataSetChanged();
                            sortOrder = false;
                            travelArrow.SetImageResource(Resource.Drawable.vectorDescendingArrow);
                        }
                        else
                        {

                            if (findTrainLocalObject != null && findTrainLocalObject.Count >= 1)
                            {
                                ascSortTravelTime(findTrainLocalObject);
                            }
                            else
                               if (findTrainGlobalObject != null)
                                ascSortTravelTime(findTrainGlobalObject);

                            if (recyclerview_adapter != null)
                                recyclerview_adapter.NotifyDataSetChanged();
                            sortOrder = true;
                            travelArrow.SetImageResource(Resource.Drawable.vectorAscendingArrow);
                        }
                        hideArrows(departureArrow, arrivalArrow);
                        showArrows(travelArrow);
                    }
                    catch (Exception ex)
                    {
                        NativeHelper.LogException("FindTrainResult travelButton findTrainGlobalObject--> " + JsonConvert.SerializeObject(findTrainGlobalObject) + "findTrainLocalObject--> " + JsonConvert.SerializeObject(findTrainLocalObject), ex);
                    }

                };

                // Reads the arguments only while no filter model exists. After filtering, the
                // lists already in memory are kept.
                Bundle bundle = this.Arguments;
                try
                {
                    // Guards the only place the original search response is parsed, so a filtered
                    // return does not reset findTrainGlobalObject.
                    if (bundle != null && trainFilterModel == null)
                    {
                        // Expects a JSON serialization of SearchTrainMain under "findtrainresult".
                        // A missing key or bad JSON ends in the outer catch, which logs the whole
                        // bundle.
                        result = JsonConvert.DeserializeObject<SearchTrainMain>(bundle.GetString("findtrainresult"));

                        if (bundle.ContainsKey("findTrainParams"))
                        {
                            findTrainParams = JsonConvert.DeserializeObject<FindTrainParameter>(bundle.GetString("findTrainParams"));
                        }
                        // The date label shows only when the caller passes searchByDate true along
                        // with a "date" string in dd/MM/yyyy form. The picker below parses the
                        // label in that exact format.
                        if (bundle.ContainsKey("searchByDate"))
                        {
                            bool searchByDate = (bundle.GetBoolean("searchByDate"));
                            if (searchByDate)
                            {
                                searchDatetextView.Text = bundle.GetString("date");
                                searchDatetextView.Visibility = ViewStates.Visible;
                            }
                        }
                        else
                        {
                            searchDatetextView.Visibility = ViewStates.Gone;
                        }
                        // Builds the adapter only when at least one train came back. Otherwise it
                        // shows the empty-state text and leaves the adapter null.
                        if (result.Data != null && result.Data.Count >= 1)
                        {
                            try
                            {
                                findTrainGlobalObject = result.Data;

                                // With a single train, sorting is pointless, so the departure,
                                // arrival and travel sort bar is hidden.
                                if (findTrainGlobalObject.Count == 1)
                                {
                                    departureContainer.Visibility = ViewStates.Gone;
                                }
                                else
                                {
                                    departureContainer.Visibility = ViewStates.Visible;
                                }

                                // Find TrainResult
                                no_records_text.Visibility = ViewStates.Gone;
                                // Creates the adapter over the full list. Its constructor starts
                                // the background fare and seat lookup for these trains.
                                RecyclerView.LayoutManager mLayoutManagerleft = new LinearLayoutManager(this.Context, LinearLayoutManager.Vertical, false);
                                recyclerView.SetLayoutManager(mLayoutManagerleft);
                                recyclerview_adapter = new FindTrainResultAdapter(MainActivity.Current, findTrainGlobalObject);
                                recyclerView.SetAdapter(recyclerview_adapter);

                            }
                            catch (Exception ex)
                            {
                                Log.Info("error ", ex.ToString());
                                NativeHelper.LogException("FindTrainResult OnCreateView--> " + bundle.GetString("findtrainresult"), ex);
                            }
                        }
                        else
                        {
                            no_records_text.Visibility = ViewStates.Visible;
                        }
                    }
                }
                catch (Exception ex)
                {
                    NativeHelper.LogException("FindTrainResult OnCreateView-->" + bundle, ex);
                }
                // Opens a date picker seeded from the displayed date. Parsing needs exactly
                // dd/MM/yyyy; any other text throws and is logged with the label's content.
                searchDatetextView.Click += (object sender, EventArgs e) =>
                    {
                        try
                        {
                            // The month is passed minus one because DatePickerDialog counts months
                            // from zero. A label month of 3 opens the picker on index 2.
                            DateTime dt = DateTime.ParseExact(searchDatetextView.Text, "dd/MM/yyyy", null);
                            // Add Date picker and get the updated date, and call
                            DatePickerDialog datePicker = new DatePickerDialog(MainActivity.Current, OnDateSet, dt.Year, dt.Month-1, dt.Day);
                            // Sets the minimum one second before now, so earlier days cannot be
                            // picked while today stays selectable.
                            datePicker.DatePicker.MinDate = Java.Lang.JavaSystem.CurrentTimeMillis() - 1000;  
                           datePicker.Show();
                            
                        }
                        catch (Exception ex)
                        {
                            NativeHelper.LogException("FindTrainResult searchDatetextView" + searchDatetextView.Text, ex);
                        }
                    };

            }

            // Prefers the station names the user searched with. When either one is empty or the
            // parameters are missing, it falls back to the first train's station codes in the
            // response, when the response has any train.
            if (findTrainParams != null && findTrainParams.Source != "" && findTrainParams.Destination != "")
            {
                sourceDestination.Text = findTrainParams.Source + "->" + findTrainParams.Destination;
            }
            else if (result != null && result.Data != null && result.Data.Count >= 1)
            {
                sourceDestination.Text = result.Data[0].SourceStationCode + "->" + result.Data[0].DestinationStationCode;
            }
            // Count and visibility use the unfiltered response. When a filter model exists,
            // filterTrains below overwrites both with the filtered count.
            if (findTrainGlobalObject != null && findTrainGlobalObject.Count >= 1)
            {

                recyclerView.Visibility = ViewStates.Visible;
                no_records_text.Visibility = ViewStates.Gone;
                totalResults.Text = result.Data.Count.ToString() + " " + context.GetString(Resource.String.Results);

            }
            // Reclaims the shared activity toolbar each time the view is created, since other
            // fragments set their own title and color on it.
            var toolbar = MainActivity.Current.FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            if (null != toolbar)
            {

                MainActivity.Current.SetSupportActionBar(toolbar);
                toolbar.SetBackgroundColor(Color.ParseColor("#125073"));
                MainActivity.Current.SupportActionBar.Title = MainActivity.Current.GetString(Resource.String.FindTrainResultTitle);
                MainActivity.Current.SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            }



            // Runs last so the filtered list and adapter replace the unfiltered ones set above. It
            // does nothing while trainFilterModel is null.
            filterTrains();
            return fragmentView;
        }


        /// <summary>
        /// Shows the picked date, then splits it into day, month and year strings. Convert.ToString
        /// on an int adds no leading zeros, so a day of 5 goes out as "5". The search is started
        /// without being awaited, and it updates the list when it completes.
        /// </summary>
        private void OnDateSet(object sender, DatePickerDialog.DateSetEventArgs e)
        {

            searchDatetextView.Text = e.Date.ToString("dd/MM/yyyy");
            DateTime theDate = DateTime.ParseExact(e.Date.ToString("dd/MM/yyyy"), "dd/MM/yyyy", null);
            string day = Convert.ToString(theDate.Day);
            string month = Convert.ToString(theDate.Month);
            string year = Convert.ToString(theDate.Year);
            // Reuses the train number and stations of the original search, so only the date
            // changes.
            searchTrainDataAsync(day, month, year, findTrainParams.TrainNo, findTrainParams.Source, findTrainParams.Destination);
        }


        public override void OnResume()
        {
            base.OnResume();

        }

        /// <summary>
        /// Repeats the search for a new date and replaces the full list and adapter with the
        /// result. The progress bar is shown first and hidden once the response is back. An
        /// exception thrown before that point is logged, hides the progress bar and shows the
        /// empty-state text.
        /// </summary>
        private async Task searchTrainDataAsync(string day, string month, string year, string trainNo, string sourceStationCode, string destStationCode)
        {
            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBar1).Visibility = ViewStates.Visible;
            try
            {
                FindTrainInfo trainInfo = new FindTrainInfo();
                trainInfo.src_stncode = sourceStationCode;
                trainInfo.dstn_stncode = destStationCode;
                trainInfo.classopt = "ZZ";
                trainInfo.day = day;
                trainInfo.month = month;
                trainInfo.year = year;
                trainInfo.trnno = trainNo;


                string data = JsonConvert.SerializeObject(trainInfo);
                // The raw string from Process.Data must be a SearchTrainMain JSON. A parse failure
                // or a null result is caught and logged below.
                SearchTrainMain searchTrainResultData = JsonConvert.DeserializeObject<SearchTrainMain>(await processCall(160, data));
                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBar1).Visibility = ViewStates.Gone;
                // On success it overwrites findTrainGlobalObject and binds the new trains
                // directly. findTrainLocalObject is cleared so the sort buttons use the shown list.
                if (searchTrainResultData.Data != null && searchTrainResultData.Data.Count >= 1)
                {
                    try
                    {
                        findTrainGlobalObject = searchTrainResultData.Data;
                        findTrainLocalObject = null;

                        if (findTrainGlobalObject.Count == 1)
                        {
                            departureContainer.Visibility = ViewStates.Gone;
                        }
                        else
                        {
                            departureContainer.Visibility = ViewStates.Visible;
                        }
                        // Find TrainResult
                        no_records_text.Visibility = ViewStates.Gone;
                        recyclerView.Visibility = ViewStates.Visible;
                        // The header switches to the station codes of the first returned train,
                        // not the typed station names.
                        sourceDestination.Text = searchTrainResultData.Data[0].SourceStationCode + "->" + searchTrainResultData.Data[0].DestinationStationCode;
                        totalResults.Text = searchTrainResultData.Data.Count.ToString() + " " + context.GetString(Resource.String.Results);
                        RecyclerView.LayoutManager mLayoutManagerleft = new LinearLayoutManager(this.Context, LinearLayoutManager.Vertical, false);
                        recyclerView.SetLayoutManager(mLayoutManagerleft);
                        recyclerview_adapter = new FindTrainResultAdapter(MainActivity.Current, findTrainGlobalObject);
                        recyclerView.SetAdapter(recyclerview_adapter);

                    }
                    catch (Exception ex)
                    {
                        Log.Info("error ", ex.ToString());
                    }
                }
                else
                {
                    findTrainGlobalObject = null;
                    no_records_text.Visibility = ViewStates.Visible;
                    recyclerView.Visibility = ViewStates.Gone;
                    totalResults.Text = "0 " + context.GetString(Resource.String.Results);
                }
            }
            catch (Exception ex)
            {
                Log.Info("Exception ", ex.ToString());
                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBar1).Visibility = ViewStates.Gone;
                no_records_text.Visibility = ViewStates.Visible;
                recyclerView.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Runs the blocking Process.Data call on a pool thread. ConfigureAwait(true) resumes on
        /// the captured UI context, so callers can touch views after awaiting it.
        /// </summary>
        private async Task<string> processCall(int mode, string data)
        {

            return await Task.Run(() => RailApp.Helpers.Process.Data(mode, data)).ConfigureAwait(true);
        }
        /// <summary>
        /// Clears any items left by other fragments before inflating this screen's search menu, so
        /// items are not duplicated.
        /// </summary>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater menuInflater)
        {
            menu.Clear();
            menuInflater.Inflate(Resource.Menu.top_row_search_menu, menu);
            base.OnCreateOptionsMenu(menu, menuInflater);



        }

        /// <summary>
        /// The filter item opens FilterTrainsFragment with this fragment and its current model. The
        /// filter screen can then prefill its choices and write the new model back here. The home
        /// item returns to the first screen.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.Filter)
            {
                FilterTrainsFragment fragment = new FilterTrainsFragment();
                fragment.findTrainResult = this;
                fragment.trainFilterModel = trainFilterModel;
                MainActivity.Current.RunOnUiThread(() =>
                {
                    MainActivity.bringFragment(MainActivity.Current, fragment,true );
                });
                return true;
            }
            else if (item.ItemId == Resource.Id.ic_home)
            {

                MainActivity.Current.RunOnUiThread(() =>
                {
                    MainActivity.goBackToFirst(MainActivity.Current);
                });
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Shows the colored filter icon when the model holds any criteria and the plain icon
        /// otherwise. It hides the filter item entirely when the search returned zero or one train.
        /// </summary>
        public override void OnPrepareOptionsMenu(IMenu menu)
        {
            try
            {
                if (trainFilterModel != null)
                {
                    if (trainFilterModel.isSearchEmpty())
                    {
                        menu.FindItem(Resource.Id.Filter).SetIcon(Resource.Drawable.vectorFilterIcon);
                    }
                    else
                    {
                        menu.FindItem(Resource.Id.Filter).SetIcon(Resource.Drawable.vectorColorFilterIcon);
                    }
                }
                else
                {
                    menu.FindItem(Resource.Id.Filter).SetIcon(Resource.Drawable.vectorFilterIcon);
                }
                // Reads the count from the original response, so a filtered list that is empty
                // does not hide the filter item.
                if (result.Data.Count == 1 || result.Data.Count == 0)
                {
                    menu.FindItem(Resource.Id.Filter).SetVisible(false);
                }
            }
            catch (Exception ex)
            {
                Log.Info("Error ", ex.ToString());
            }
            base.OnPrepareOptionsMenu(menu);
        }


        /// <summary>
        /// The time sorts parse each HH:mm string on every comparison and compare as times of day.
        /// For example, "06:15" comes before "22:40" in ascending order. A value not in that form
        /// throws out of Sort.
        /// </summary>
        private void descSortDeparture(List<SearchTrainData> lst)
        {
            lst.Sort((x, y) => DateTime.ParseExact(y.DepartureTime, "HH:mm", null).CompareTo(DateTime.ParseExact(x.DepartureTime, "HH:mm", null)));
        }

        private void ascSortDeparture(List<SearchTrainData> lst)
        {
            lst.Sort((x, y) => DateTime.ParseExact(x.DepartureTime, "HH:mm", null).CompareTo(DateTime.ParseExact(y.DepartureTime, "HH:mm", null)));
        }

        private void descSortArrival(List<SearchTrainData> lst)
        {
            if (lst != null)
                lst.Sort((x, y) => DateTime.ParseExact(y.ArrivalTime, "HH:mm", null).CompareTo(DateTime.ParseExact(x.ArrivalTime, "HH:mm", null)));
        }

        private void ascSortArrival(List<SearchTrainData> lst)
        {
            if (lst != null)
                lst.Sort((x, y) => DateTime.ParseExact(x.ArrivalTime, "HH:mm", null).CompareTo(DateTime.ParseExact(y.ArrivalTime, "HH:mm", null)));
        }
        /// <summary>
        /// Orders by TravelTime parsed as a decimal, so "12.30" sorts as 12.30 and "9.45" as 9.45.
        /// descending puts the longer journey first.
        /// </summary>
        private void descSortTravelTime(List<SearchTrainData> lst)
        {
            lst.Sort((x, y) => decimal.Parse(y.TravelTime).CompareTo(decimal.Parse(x.TravelTime)));
        }

        private void ascSortTravelTime(List<SearchTrainData> lst)
        {
            lst.Sort((x, y) => decimal.Parse(x.TravelTime).CompareTo(decimal.Parse(y.TravelTime)));
        }


        /// <summary>
        /// Sets every given view to Gone. showArrows below is the counterpart that sets them
        /// Visible.
        /// </summary>
        private void hideArrows(params View[] views)
        {
            foreach (var view in views)
            {
                view.Visibility = ViewStates.Gone;
            }
        }

        private void showArrows(params View[] views)
        {
            foreach (var view in views)
            {
                view.Visibility = ViewStates.Visible;
            }
        }
        /// <summary>
        /// Turns a comma list of per-day flags into the names of the days marked Y, ignoring case,
        /// taking names from FilterTrainsFragment.days by position. For example, "Y,N,Y,N,N,N,N"
        /// yields days[0] and days[2]. The list needs at least as many entries as there are day
        /// names, or the index throws. An empty string returns null.
        /// </summary>
        public string[] getRunningDays(string runsOn)
        {

            if (runsOn != "")
            {
                string[] runningDays = runsOn.Split(',');
                List<string> result = new List<string>();
                for (int i = 0; i < FilterTrainsFragment.days.Length; i++)
                {
                    if (runningDays[i].Equals("Y", StringComparison.CurrentCultureIgnoreCase))
                    {
                        result.Add(FilterTrainsFragment.days[i]);
                    }
                }

                return result.ToArray();
            }
            else
            {
                return null;
            }

        }
        /// <summary>
        /// Rebuilds findTrainLocalObject from the full list using trainFilterModel and rebinds the
        /// adapter. A non-empty name or number text selects only on that text and skips every other
        /// criterion. Otherwise a train must pass each active criterion in turn: running day,
        /// class, pantry and train type. The result is then sorted by departure ascending.
        /// </summary>
        private void filterTrains()
        {
            bool isRunningDaySelected = false;
            try
            {
                // With no model, the list and adapter set up by OnCreateView stay as they are.
                if (trainFilterModel != null)
                {
                    if (findTrainGlobalObject != null)
                    {
                        System.Console.WriteLine("result " + findTrainGlobalObject);
                        findTrainLocalObject = new List<SearchTrainData>();
                        var stationName = trainFilterModel.trainNumberName;
                        for (int i = 0; i < findTrainGlobalObject.Count; i++)
                        {

                            SearchTrainData findTrain = findTrainGlobalObject[i];
                            // The name text matches anywhere in the train name, ignoring case, or
                            // as a prefix of the train number. For example, "120" matches train
                            // 12045 but not 31200.
                            if (stationName != "")
                            {
                                if (findTrain.TrainName.ToLower().Contains(stationName.Trim().ToLower()) || findTrain.TrainNumber.StartsWith(stationName.Trim()))
                                    findTrainLocalObject.Add(findTrain);

                            }
                            else
                            {
                                // Keeps the train if any of its running days is among the selected
                                // weekdays. A train whose RunsOn is empty gives null days and
                                // skips this check.
                                string[] days = getRunningDays(findTrain.RunsOn);

                                if (trainFilterModel.weekDays.Count > 0 && days != null)
                                {
                                    bool isWeekDayTrue = false;
                                    foreach (var day in days)
                                    {
                                        if (trainFilterModel.weekDays.Contains(day))
                                        {
                                            isWeekDayTrue = true;
                                            break;
                                        }
                                    }
                                    if (isWeekDayTrue == false)
                                    {
                                        continue;
                                    }
                                    isRunningDaySelected = true;
                                }
                                else
                                {
                                    isRunningDaySelected = true;
                                }

                                // Keeps the train if any of its classes is in the selected class
                                // set. Each class name comes from the TrainAvailableClasses of its
                                // ClassList entry.
                                if (trainFilterModel.classSet.Count > 0)
                                {
                                    bool isClassSelect = false;
                                    List<String> classList = new List<string>();
                                    for (int j = 0; j < findTrain.ClassList.Count; j++)
                                    {
                                        classList.Add(findTrain.ClassList[j].TrainAvailableClasses);
                                    }
                                    foreach (var className in classList)
                                    {
                                        if (trainFilterModel.classSet.Contains(className))
                                        {
                                            isClassSelect = true;
                                            break;
                                        }
                                    }
                                    if (isClassSelect == false)
                                    {
                                        continue;
                                    }
                                    isRunningDaySelected = true;
                                }
                                else
                                {
                                    isRunningDaySelected = true;
                                }
                                // With the pantry option on, only trains whose Pantry field is
                                // exactly "1" stay. With it off, pantry is not checked at all.
                                String pantry = "0";
                                if (trainFilterModel.pantry == true)
                                {
                                    pantry = "1";
                                }

                                if (trainFilterModel.pantry == true)
                                {
                                    if (trainFilterModel.pantry == false || (!pantry.Equals(findTrain.Pantry)))
                                    {
                                        continue;
                                    }
                                    isRunningDaySelected = true;
                                }
                                else
                                {
                                    isRunningDaySelected = true;
                                }
                                // With types selected, a train stays only if its TrainType is
                                // non-empty, is one of FilterTrainsFragment.trainTypes and is
                                // among the chosen types. The comparison is an exact whole-string
                                // match.
                                if (trainFilterModel.trainType.Count > 0)
                                {
                                    if (trainFilterModel.trainType.Count > 0 && findTrain.TrainType != "" && FilterTrainsFragment.trainTypes.Contains(findTrain.TrainType) && trainFilterModel.trainType.Contains(findTrain.TrainType))
                                    {
                                        isRunningDaySelected = true;
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                }
                                else
                                {
                                    isRunningDaySelected = true;
                                }


                                // Every branch above that does not continue sets the flag, so any
                                // train that reaches this point is added.
                                if (isRunningDaySelected)
                                {
                                    findTrainLocalObject.Add(findTrain);
                                }
                            }

                        }
                        Console.WriteLine("filter Data " + findTrainLocalObject);

                        // Filtered results always start in ascending departure order, with only
                        // the departure arrow showing.
                        ascSortDeparture(findTrainLocalObject);
                        hideArrows(arrivalArrow, travelArrow);
                        showArrows(departureArrow);
                        arrivalArrow.SetImageResource(Resource.Drawable.vectorAscendingArrow);

                        // The count shows the filtered total, which may be zero. In that case the
                        // list is hidden and the empty-state text shown.
                        totalResults.Text = findTrainLocalObject.Count.ToString() + " " + context.GetString(Resource.String.Results);

                        if (findTrainLocalObject.Count >= 1)
                        {

                            recyclerView.Visibility = ViewStates.Visible;
                            no_records_text.Visibility = ViewStates.Gone;
                            RecyclerView.LayoutManager recylerviewlayout = new LinearLayoutManager(Context, LinearLayoutManager.Vertical, false);
                            recyclerView.SetLayoutManager(recylerviewlayout);
                            recyclerview_adapter = new FindTrainResultAdapter(MainActivity.Current, findTrainLocalObject);
                            recyclerView.SetAdapter(recyclerview_adapter);

                        }
                        else
                        {
                            no_records_text.Visibility = ViewStates.Visible;
                            recyclerView.Visibility = ViewStates.Gone;
                        }
                    }
                }

            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                NativeHelper.LogException("FindTrainResult filterTrains", e);
            }
        }

        /// <summary>
        /// Binds one card per train and acts as the shared click listener for every card's buttons.
        /// It finds the row from the position stored in each button's Tag. The train list is
        /// static, so the latest adapter's list is what the static SearchOption callback reads.
        /// </summary>
        public class FindTrainResultAdapter : RecyclerView.Adapter, View.IOnClickListener
        {
            Context context;
            /// <summary>
            /// Static and overwritten by each new adapter. Positions in Tags and in
            /// adapterPositionLocal always index into the most recently created adapter's list.
            /// </summary>
            public static List<SearchTrainData> searchTrainList;
            SearchTrainMain searchTrainResultData;


            /// <summary>
            /// Takes the list straight from the response and keeps the response. Unlike the list
            /// constructor, it does not start the fare and seat lookup.
            /// </summary>
            public FindTrainResultAdapter(Context context, SearchTrainMain searchTrainResultData)
            {
                this.context = context;
                searchTrainList = searchTrainResultData.Data;
                this.searchTrainResultData = searchTrainResultData;
            }

            /// <summary>
            /// Starts seatDataAsync without awaiting it, so the cards first draw without fares.
            /// They refresh when that lookup calls NotifyDataSetChanged. Callers in this file pass
            /// only lists with at least one train, which the lookup needs for its first-entry
            /// station codes.
            /// </summary>
            public FindTrainResultAdapter(Context context, List<SearchTrainData> searchTrainResultData)
            {
                this.context = context;
                searchTrainList = searchTrainResultData;
                seatDataAsync();
            }


            public override int ItemCount
            {

                get
                {
                    return searchTrainList.Count;
                }
            }


            /// <summary>
            /// Fills a recycled card for one train. Every view whose look depends on the row is set
            /// again each time, because holders are reused across rows. Any exception leaves the
            /// card partly filled without being logged.
            /// </summary>
            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                var h = holder as MyView;
                try
                {
                    h.TrainName.Text = searchTrainList[position].TrainNumber + "  " + searchTrainList[position].TrainName;
                    h.From.Text = searchTrainList[position].DepartureTime + "  " + searchTrainList[position].From;
                    h.To.Text = searchTrainList[position].ArrivalTime + "  " + searchTrainList[position].To;
                    h.Distance.Text = searchTrainList[position].Distance;
                    h.Speed.Text = searchTrainList[position].Speed;
                    // Formats travel time from either "h.mm" or "h:mm". For example, "12.30" or
                    // "12:30" shows as "12hr 30min", while a value with neither separator, such as
                    // "7", is shown unchanged.
                    try
                    {
                        var travelTime = searchTrainList[position].TravelTime.Split('.');
                        if (travelTime.Length <= 1)
                        {
                            travelTime = searchTrainList[position].TravelTime.Split(':');
                        }
                        if (travelTime.Length > 1)
                        {
                            h.TravelTime.Text = String.Format("{0}hr {1}min", travelTime[0], travelTime[1]);
                        }
                        else
                        {
                            h.TravelTime.Text = searchTrainList[position].TravelTime;
                        }
                    }
                    catch (Exception e)
                    {
                        Log.Info("Error ", e.ToString());
                    }
                    // RunsOn needs at least seven comma entries. Entry i colors the day label
                    // whose view id is runsday[i]: "N" gets the plain stroke, and any other value
                    // gets the running-day stroke. Shorter lists leave the labels as the recycled
                    // card had them.
                    var runsDay = searchTrainList[position].RunsOn.Split(',');
                    var runsday = NativeHelper.runsday();
                    if (runsDay.Length >= 7)
                    {
                        for (int i = 0; i < 7; i++)
                        {
                            if (runsDay[i].Equals("N"))
                                h.sunmonLayout.FindViewById<Android.Widget.TextView>(runsday[i]).SetBackgroundResource(Resource.Drawable.textview_background_stroke);
                            else
                                h.sunmonLayout.FindViewById<Android.Widget.TextView>(runsday[i]).SetBackgroundResource(Resource.Drawable.textview_background_stroke_running_day);
                        }
                    }

                    // Both buttons are first enabled, then disabled only for passenger-only
                    // trains. The reset is needed because a recycled card may still show a
                    // previous row's disabled state.
                    disableEnablePassengerView(true, h.getAvailabilityContaine, h.fareEnquiryContaine);
                    if (searchTrainList[position].IsOnlyPassenger)
                    {
                        disableEnablePassengerView(false, h.getAvailabilityContaine, h.fareEnquiryContaine);
                    }

                    // Shows the train's classes in a three-column grid. Fare and seat values
                    // appear once seatDataAsync has filled them into the same ClassList objects.
                    if (searchTrainList[position].ClassList != null)
                    {
                        GridLayoutManager gmanager = new GridLayoutManager(context, 3);

                        h.fareAvailabilityContaine.SetLayoutManager(gmanager);
                        var fareAvailabilityAdapter = new SmallFareAdapter(searchTrainList[position].ClassList);

                        h.fareAvailabilityContaine.SetAdapter(fareAvailabilityAdapter);
                    }
                    // The pantry row appears only when Pantry is set. "0" gets the no-pantry
                    // text and picture and any other value gets the pantry text and meal picture.
                    if (searchTrainList[position].Pantry != null)
                    {
                        h.Pantry.Visibility = ViewStates.Visible;
                        if (searchTrainList[position].Pantry.Equals("0"))
                        {
                            h.Pantry.Text = context.GetString(Resource.String.pantryAbsent).Remove(context.GetString(Resource.String.pantryAbsent).Length - 1);
                            h.pantryPicture.SetImageResource(Resource.Drawable.vectorNoPantry);
                        }
                        else
                        {
                            h.Pantry.Text = context.GetString(Resource.String.pantryPresent).Remove(context.GetString(Resource.String.pantryPresent).Length - 1);
                            h.pantryPicture.SetImageResource(Resource.Drawable.vectorCovoyMealIcon);
                        }
                    }

                    // Stores the row position in each clickable view's Tag and makes the adapter
                    // their listener. OnClick and the Goto methods then read the row back from the
                    // Tag.
                    changeTrainTypeColor(searchTrainList[position], h.trainTypeImage);
                    h.getAvailabilityContaine.Tag = position;
                    h.getAvailabilityContaine.SetOnClickListener(this);
                    h.fareEnquiryContaine.Tag = position;
                    h.fareEnquiryContaine.SetOnClickListener(this);
                    h.GetPlatformLocator.Tag = position;
                    h.GetPlatformLocator.SetOnClickListener(this);
                    h.LiveStatusLinearLayout.Tag = position;
                    h.LiveStatusLinearLayout.SetOnClickListener(this);
                    h.GetRouteLinearLayout.Tag = position;
                    h.GetRouteLinearLayout.SetOnClickListener(this);
                    h.findOptions.Tag = position;
                    h.findOptions.SetOnClickListener(this);
                }
                catch (Exception)
                {
                }
            }


            /// <summary>
            /// Inflates a card and looks up its child views once, storing them in a MyView. This
            /// way OnBindViewHolder does not search the layout on every bind.
            /// </summary>
            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                View itemView = LayoutInflater.From(parent.Context).
                           Inflate(Resource.Layout.TrainResultListItem, parent, false);

                var trainNumNameTxtView = itemView.FindViewById<TextView>(Resource.Id.trainNameNum);
                var fromTxtView = itemView.FindViewById<TextView>(Resource.Id.from);
                var toTxtView = itemView.FindViewById<TextView>(Resource.Id.to);
                var distanceTxtView = itemView.FindViewById<TextView>(Resource.Id.distance);
                var speedTxtView = itemView.FindViewById<TextView>(Resource.Id.speed);
                var travelTimeTxtView = itemView.FindViewById<TextView>(Resource.Id.travelTime);
                var fareAvailabilityContaine = itemView.FindViewById<RecyclerView>(Resource.Id.fareAvailabilityContaine);
                var sunmonLayout = itemView.FindViewById<LinearLayout>(Resource.Id.sunmonLayout);


                var trainTypeImage = itemView.FindViewById<ImageView>(Resource.Id.trainTypeImage);
                var pantryTxtView = itemView.FindViewById<TextView>(Resource.Id.Pantry);
                var pantryPicterImgView = itemView.FindViewById<ImageView>(Resource.Id.pantryPicture);
                var getAvailabilityContaine = itemView.FindViewById<LinearLayout>(Resource.Id.getAvailabilityContaine);
                var fareEnquiryContaine = itemView.FindViewById<LinearLayout>(Resource.Id.fareEnquiryContaine);
                var GetPlatformLocator = itemView.FindViewById<LinearLayout>(Resource.Id.GetPlatformLocator);
                var LiveStatusLinearLayout = itemView.FindViewById<LinearLayout>(Resource.Id.LiveStatusLinearLayout);
                var GetRouteLinearLayout = itemView.FindViewById<LinearLayout>(Resource.Id.GetRouteLinearLayout);
                var findOptions = itemView.FindViewById<ImageView>(Resource.Id.findOptions);
                return new MyView(itemView)

                {
                    TrainName = trainNumNameTxtView,
                    From = fromTxtView,
                    To = toTxtView,
                    Distance = distanceTxtView,
                    Speed = speedTxtView,
                    TravelTime = travelTimeTxtView,
                    fareAvailabilityContaine = fareAvailabilityContaine,
                    sunmonLayout = sunmonLayout,
                    trainTypeImage = trainTypeImage,
                    Pantry = pantryTxtView,
                    pantryPicture = pantryPicterImgView,
                    getAvailabilityContaine = getAvailabilityContaine,
                    fareEnquiryContaine = fareEnquiryContaine,
                    GetPlatformLocator = GetPlatformLocator,
                    LiveStatusLinearLayout = LiveStatusLinearLayout,
                    GetRouteLinearLayout = GetRouteLinearLayout,
                    findOptions = findOptions
                };

            }
            private static async Task<string> LiveStatusCall(string trainNum)
            {
                return await Task.Run(() => LiveStatusHTTPCall.LiveStatusAsync(trainNum, DateTime.Today.ToString("dd-MM-yyyy"), "")).ConfigureAwait(true);
            }


            async void saveFairEnquiryDataAsync()
            {
                string data_ = JsonConvert.SerializeObject(new FareEnquiryData() { FareDataId = 3, train_no = "14033", quota = "GN", from_station = "SNP", to_station = "SVDK", age = "30", day = "20", month = "1", year = "2018", classes = "1A", coach = "1A,2A,3A,SL,", conc = "ZZZZZZ", runsday = "Y,Y,Y,Y,Y,Y,Y" });

                string resut_ = await processCall(902, data_);
                if (resut_ != "Error" && resut_ != "")
                {
                    FindFareRoot resut = JsonConvert.DeserializeObject<FindFareRoot>(resut_);
                    Android.Util.Log.Info("Resp", resut + "" ?? "");

                    FareResponse fare_response = resut.DataDisp;

                    Android.Util.Log.Info("Fare resp ", fare_response + "" ?? "");

                    List<FareList> finalfare = JsonConvert.DeserializeObject<FareRootObject>(fare_response.fare).Data.List;

                    Android.Util.Log.Info("Res ", finalfare + "" ?? "");
                }
            }

            /// <summary>
            /// Picks the type icon by substring. The checks run in order and later matches win, so
            /// "SUPERFAST EXPRESS" ends with the express icon. When none matches, the image is left
            /// as it was. A null TrainType throws and is caught.
            /// </summary>
            private void changeTrainTypeColor(SearchTrainData searchResult, ImageView trainImage)
            {
                List<String> trainTypes = new List<string>();
                trainTypes.Add("SUPERFAST");
                trainTypes.Add("EXPRESS");
                trainTypes.Add("PASSENGER");
                try
                {
                    var trainType = trainTypes[0];
                    if (searchResult.TrainType.Contains(trainType))
                    {
                        trainImage.SetImageResource(Resource.Drawable.vectorSuperFastIcon);
                        trainImage.Visibility = ViewStates.Visible;
                    }
                    trainType = trainTypes[1];
                    if (searchResult.TrainType.Contains(trainType))
                    {
                        trainImage.SetImageResource(Resource.Drawable.vectorExpressIcon);
                        trainImage.Visibility = ViewStates.Visible;
                    }
                    trainType = trainTypes[2];
                    if (searchResult.TrainType.Contains(trainType))
                    {
                        trainImage.SetImageResource(Resource.Drawable.vectorPassengerIcon);
                        trainImage.Visibility = ViewStates.Visible;
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                }
            }

            /// <summary>
            /// Passing true gives both buttons the normal background and enables them. Passing
            /// false gives them the disabled-border background and disables them, so they ignore
            /// taps.
            /// </summary>
            private void disableEnablePassengerView(bool disable, LinearLayout linearLayoutAvailability, LinearLayout linearLayoutFare)
            {
                if (disable)
                {
                    linearLayoutAvailability.SetBackgroundResource(Resource.Drawable.SeatAvailability_Fare_Background);
                    linearLayoutFare.SetBackgroundResource(Resource.Drawable.SeatAvailability_Fare_Background);
                    linearLayoutAvailability.Enabled = true;
                    linearLayoutFare.Enabled = true;
                }
                else
                {
                    linearLayoutAvailability.SetBackgroundResource(Resource.Drawable.disablebuttonwithborder);
                    linearLayoutFare.SetBackgroundResource(Resource.Drawable.disablebuttonwithborder);
                    linearLayoutAvailability.Enabled = false;
                    linearLayoutFare.Enabled = false;
                }

            }



            /// <summary>
            /// Routes a tap by the tapped view's id. The row comes from the position each Goto
            /// method reads out of the view's Tag.
            /// </summary>
            public void OnClick(View v)
            {
                if (v.Id == Resource.Id.getAvailabilityContaine)
                {
                    GotoSeatAvialability(v);
                }
                else if (v.Id == Resource.Id.fareEnquiryContaine)
                {
                    GotoFare(v);
                }
                else if (v.Id == Resource.Id.GetRouteLinearLayout)
                {
                    GotoRoute(v);
                }
                else if (v.Id == Resource.Id.GetPlatformLocator)
                {
                    GotoPlatformLoacator(v);
                }
                else if (v.Id == Resource.Id.LiveStatusLinearLayout)
                {
                    GoToLiveStatus(v);
                }
                else if (v.Id == Resource.Id.findOptions)
                {
                    GotoFindOptions(v);
                }
            }

            /// <summary>
            /// Opens the seat availability calendar for the tapped train, passing the whole train
            /// record as JSON under "findTrainResultTrainListObject".
            /// </summary>
            private void GotoSeatAvialability(View v)
            {
                Bundle bndl = new Bundle();
                // The Tag holds the int position set in OnBindViewHolder. It is read back through
                // its string form.
                int position = Convert.ToInt32(v.Tag.ToString());
                string searchTrainListString = JsonConvert.SerializeObject(searchTrainList[position]);
                bndl.PutString("findTrainResultTrainListObject", searchTrainListString);
                MainActivity.Current.RunOnUiThread(() =>
                {
                    MainActivity.bringFragment(MainActivity.Current, SeatAvailabilityCalendarFragment.newInstance(bndl), true);
                });
            }
            /// <summary>
            /// Opens the fare calendar with the same train JSON key the seat availability screen
            /// uses.
            /// </summary>
            private void GotoFare(View v)
            {
                Bundle bndl = new Bundle();
                int position = Convert.ToInt32(v.Tag.ToString());
                string searchTrainListString = JsonConvert.SerializeObject(searchTrainList[position]);
                bndl.PutString("findTrainResultTrainListObject", searchTrainListString);
                MainActivity.Current.RunOnUiThread(() =>
                {

                    MainActivity.bringFragment(MainActivity.Current, FareEnquiryCalendar.newInstance(bndl), true);
                });
            }

            /// <summary>
            /// Opens the more-options dialog for the tapped train. The row position is saved in the
            /// static adapterPositionLocal first, because the dialog answers through the static
            /// SearchOption, which has no other way to know the row.
            /// </summary>
            private void GotoFindOptions(View v)
            {
                int position = Convert.ToInt32(v.Tag.ToString());
                Bundle bundle = new Bundle();
                string searchTrainListString = JsonConvert.SerializeObject(searchTrainList[position]);
                bundle.PutString("data", searchTrainListString);
                adapterPositionLocal = position;
                moreOption = SearchOptions.NewInstance(bundle);
                moreOption.Show(MainActivity.Current.FragmentManager, "Share");
            }
            /// <summary>
            /// Builds a PopularTrains record for the live status screen, passing it as JSON along
            /// with the running-days string.
            /// </summary>
            private void GoToLiveStatus(View v)
            {
                int position = Convert.ToInt32(v.Tag.ToString());
                PopularTrains tn = new PopularTrains();
                tn.TrainNo = searchTrainList[position].TrainNumber;
                // Strips every "#" from the train name before handing it on.
                tn.TrainName = searchTrainList[position].TrainName.Replace("#", "");
                tn.Starts = searchTrainList[position].From;
                tn.Ends = searchTrainList[position].To;
                tn.SourceStationCode = searchTrainList[position].SourceStationCode;
                tn.DestinationStationCode = searchTrainList[position].DestinationStationCode;
                // Prefers RunsOnRoute when it has text and falls back to RunsOn otherwise.
                tn.RunsOn = !string.IsNullOrEmpty(searchTrainList[position].RunsOnRoute) ? searchTrainList[position].RunsOnRoute : searchTrainList[position].RunsOn;
                Bundle bndl = new Bundle();
                bndl.PutString("train_info", JsonConvert.SerializeObject(tn));
                bndl.PutString("runs_on", tn.RunsOn);


                MainActivity.Current.RunOnUiThread(() =>
                {
                    MainActivity.bringFragment(MainActivity.Current, LiveStatusFragment.newInstance(bndl), true);
                });
            }
            /// <summary>
            /// Passes the train's number and name, joined by two spaces, and its From station to
            /// the platform locator.
            /// </summary>
            private void GotoPlatformLoacator(View v)
            {
                int position = Convert.ToInt32(v.Tag.ToString());


                Bundle bndl = new Bundle();
                bndl.PutString("trainNameNum", searchTrainList[position].TrainNumber + "  " + searchTrainList[position].TrainName);
                bndl.PutString("fromStation", searchTrainList[position].From);

                MainActivity.Current.RunOnUiThread(() =>
                {
                    MainActivity.bringFragment(MainActivity.Current, RailApp.Droid.Fragments.LiveStationAndPlatform.PlatformLocator.newInstance(bndl), true);
                });
            }
            /// <summary>
            /// Fetches the route for the tapped train and opens the route list with the raw result
            /// under "route_data". The progress bar is shown while the call runs.
            /// </summary>
            private async void GotoRoute(View v)
            {
                int position = Convert.ToInt32(v.Tag.ToString());
                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBar1).Visibility = ViewStates.Visible;
                // The tapped view stays disabled for the whole await, so repeat taps cannot start
                // a second request. It is enabled again after the route screen is opened.
                v.Enabled = false;
                var getRouteString = await NativeHelper.processCall(156, searchTrainList[position].TrainNumber);

                Bundle bndl = new Bundle();
                bndl.PutString("route_data", getRouteString);

                MainActivity.bringFragment(MainActivity.Current, RailApp.Droid.Fragments.Route.RouteResultList.newInstance(bndl), true);

                v.Enabled = true;
            }

            /// <summary>
            /// Builds one request for all listed trains, sends it, and copies the returned fare and
            /// seat values into each train's matching ClassList entries. It then redraws the list.
            /// An "Error" response leaves the cards as they were.
            /// </summary>
            public async Task seatDataAsync()
            {
                string data = "";
                foreach (var item in searchTrainList)
                {
                    // TrainAvailableClasses must end with a comma, since the loop drops the last
                    // split entry. For example, "1A,2A,SL," gives "1A^2A^SL", which is added as
                    // "number_source_destination_18_1_1A^2A^SL~" for that train.
                    string[] classes = item.TrainAvailableClasses.Split(',');
                    string cl = "";
                    for (int i = 0; i < classes.Length - 1; i++)
                    {
                        cl += classes[i];
                        if (i != classes.Length - 2)
                        {
                            cl += "^";
                        }
                    }
                    data += item.TrainNumber + "_" + item.SourceStationCode + "_" + item.DestinationStationCode + "_18_1_" + cl + "~";
                }




                // The request's overall source and destination come from the first train, so the
                // list must not be empty here.
                string data_ = JsonConvert.SerializeObject(new TrainSeatData() { TrainOpt = data, Source = searchTrainList[0].SourceStationCode, Destination = searchTrainList[0].DestinationStationCode });

                string resut_ = await processCall(155, data_);
                if (resut_ != "Error")
                {
                    SeatClassRootObject resut = JsonConvert.DeserializeObject<SeatClassRootObject>(resut_);
                    if (resut.Status == true)
                    {
                        if (resut != null && resut.Data != null)
                        {
                            foreach (TrainSeatClassData item in resut.Data)
                            {
                                // Matches each returned item to a train by TrainNumber. Duplicate
                                // numbers in the list only ever update the first one.
                                var idx = searchTrainList.Where(w => w.TrainNumber == item.TrainNumber).FirstOrDefault();
                                // For trains whose type contains "Vande" or "Shatabdi", entries
                                // with class "GEN" are removed before fares are copied. They then
                                // no longer appear in the class grid.
                                if (idx != null && idx.ClassList != null && (idx.TrainType.Contains("Vande") || idx.TrainType.Contains("Shatabdi"))) idx.ClassList.RemoveAll(x => x.TrainAvailableClasses == "GEN");

                                if (idx != null && idx.ClassList != null)
                                {
                                    foreach (SearchTrainClassList tim in idx.ClassList)
                                    {
                                        // A class with no matching entry in the response keeps its
                                        // previous Fare and SeatAvail.
                                        var fareSeat = item.TrainSeat.Where(y => y.Class == tim.TrainAvailableClasses).FirstOrDefault();
                                        if (fareSeat != null)
                                        {
                                            tim.Fare = fareSeat.Fare;
                                            tim.SeatAvail = fareSeat.Seat;
                                        }

                                    }
                                }
                            }
                        }



                        // The changes were made to objects the cards already show, so a full
                        // redraw picks them up.
                        NotifyDataSetChanged();
                    }

                }
            }




            /// <summary>
            /// Same pattern as the fragment's processCall. The blocking call runs on a pool thread
            /// and resumes on the captured context.
            /// </summary>
            private async Task<string> processCall(int mode, string data)
            {
                return await Task.Run(() => RailApp.Helpers.Process.Data(mode, data)).ConfigureAwait(true);

            }

            /// <summary>
            /// The answer from the more-options dialog. It dismisses the dialog, then acts on the
            /// chosen label for the row in adapterPositionLocal of the static list. The label must
            /// match one of the literal strings below exactly; any other text only closes the
            /// dialog.
            /// </summary>
            public static void SearchOption(ShareData obj)
            {

                MainActivity.Current.RunOnUiThread(async () =>
                {

                    // This assumes GotoFindOptions has shown a dialog since startup; otherwise
                    // moreOption is null.
                    moreOption.Dismiss();

                    // The seat availability and fare branches send the same train JSON, under the
                    // same key, that GotoSeatAvialability and GotoFare use.
                    if (obj.Message == "Seat Availability")
                    {
                        Bundle bndl = new Bundle();
                        string searchTrainListString = JsonConvert.SerializeObject(searchTrainList[adapterPositionLocal]);
                        bndl.PutString("findTrainResultTrainListObject", searchTrainListString);
                        MainActivity.Current.RunOnUiThread(() =>
                        {
                            MainActivity.bringFragment(MainActivity.Current, SeatAvailabilityCalendarFragment.newInstance(bndl), true);

                        });
                    }
                    else if (obj.Message == "Fare")
                    {
                        Bundle bndl = new Bundle();
                        string searchTrainListString = JsonConvert.SerializeObject(searchTrainList[adapterPositionLocal]);
                        bndl.PutString("findTrainResultTrainListObject", searchTrainListString);
                        MainActivity.Current.RunOnUiThread(() =>
                        {

                            MainActivity.bringFragment(MainActivity.Current, FareEnquiryCalendar.newInstance(bndl), true);

                        });
                    }

                    else if (obj.Message == "Train Running Status")
                    {
                        PopularTrains tn = new PopularTrains();
                        tn.TrainNo = searchTrainList[adapterPositionLocal].TrainNumber;
                        tn.TrainName = searchTrainList[adapterPositionLocal].TrainName.Replace("#", "");
                        tn.Starts = searchTrainList[adapterPositionLocal].From;
                        tn.Ends = searchTrainList[adapterPositionLocal].To;
                        tn.SourceStationCode = searchTrainList[adapterPositionLocal].SourceStationCode;
                        tn.DestinationStationCode = searchTrainList[adapterPositionLocal].DestinationStationCode;
                        tn.RunsOn = !string.IsNullOrEmpty(searchTrainList[adapterPositionLocal].RunsOnRoute) ? searchTrainList[adapterPositionLocal].RunsOnRoute : searchTrainList[adapterPositionLocal].RunsOn;


                        Bundle bndl = new Bundle();
                        bndl.PutString("train_info", JsonConvert.SerializeObject(tn));
                        bndl.PutString("runs_on", tn.RunsOn);

                        MainActivity.Current.RunOnUiThread(() =>
                        {
                            MainActivity.bringFragment(MainActivity.Current, LiveStatusFragment.newInstance(bndl), true);

                        });
                    }
                    else if (obj.Message == "Offline Train Route")
                    {

                        // Unlike GotoRoute, this path has no view to disable while the route
                        // request runs.
                        MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBar1).Visibility = ViewStates.Visible;

                        var getRouteString = await NativeHelper.processCall(156, searchTrainList[adapterPositionLocal].TrainNumber);

                        Bundle bndl = new Bundle();
                        bndl.PutString("route_data", getRouteString);

                        MainActivity.bringFragment(MainActivity.Current, RailApp.Droid.Fragments.Route.RouteResultList.newInstance(bndl), true);

                    }
                    else if (obj.Message == "Platform Locator")
                    {

                        Bundle bndl = new Bundle();

                        bndl.PutString("fromStation", searchTrainList[adapterPositionLocal].From);
                        bndl.PutString("trainNameNum", searchTrainList[adapterPositionLocal].TrainNumber + "  " + searchTrainList[adapterPositionLocal].TrainName);
                        MainActivity.Current.RunOnUiThread(() =>
                        {
                            MainActivity.bringFragment(MainActivity.Current, RailApp.Droid.Fragments.LiveStationAndPlatform.PlatformLocator.newInstance(bndl), true);

                        });

                    }
                });
            }

            /// <summary>
            /// Holds the card's child views, which are assigned once in OnCreateViewHolder and
            /// reused on every bind.
            /// </summary>
            public class MyView : RecyclerView.ViewHolder
            {
                public View mainview { get; set; }
                public TextView TrainName { get; set; }
                public TextView From { get; set; }
                public TextView To { get; set; }
                public TextView Distance { get; set; }
                public TextView Speed { get; set; }
                public TextView TravelTime { get; set; }
                public TextView Pantry { get; set; }
                public ImageView trainTypeImage { get; set; }
                public ImageView pantryPicture { get; set; }
                public RecyclerView fareAvailabilityContaine { get; set; }
                public LinearLayout sunmonLayout { get; set; }
                public LinearLayout getAvailabilityContaine { get; set; }
                public LinearLayout fareEnquiryContaine { get; set; }
                public LinearLayout GetPlatformLocator { get; set; }
                public LinearLayout LiveStatusLinearLayout { get; set; }
                public LinearLayout GetRouteLinearLayout { get; set; }
                public ImageView findOptions { get; set; }

                /// <summary>
                /// Keeps the root view of the card in mainview alongside the base holder's own
                /// reference.
                /// </summary>
                public MyView(View view) : base(view)
                {
                    mainview = view;

                }

            }

        }


    }
}
