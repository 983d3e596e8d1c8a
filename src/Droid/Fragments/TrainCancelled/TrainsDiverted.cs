/*
 * Lists the trains diverted on a chosen day, following the same flow as the partially cancelled
 * screen but with type code "ED" and a TrainsDiverteddAdapter. OnCreateView inflates the view once
 * and starts a fetch for today. GetTrains sends the request on a worker thread and, back on the UI
 * thread, fills the date spinner from the first reply and shows the train list. Each spinner
 * choice reloads trainList for that date. The toolbar search filters trainList by name or number
 * on every keystroke and shows either the matches or an error text.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Android.OS;
using RailApp.Helpers;
using RailApp.Services;

namespace RailApp.Droid.Fragments.TrainCancelled
{

    public class TrainsDiverted : Android.Support.V4.App.Fragment
    {
        private View rootView;
        private Context context;
        private List<DivertedTrainList> trainList;
        private LinearLayout totaltrains_layout;
        private TrainsDiverteddAdapter recyclerview_adapter;
        /// <summary>
        /// The RecyclerView of this instance's own view, set when the view is inflated.
        /// </summary>
        private RecyclerView recyclerview;
        private int latestRequest;
        private Spinner datespinner;
        private TextView numberOfTrains;
        /// <summary>
        /// Spinner dates, added once by SetSpinnerAdapter1.
        /// </summary>
        List<string> dateList = new List<string>();
        private TextView errorText;
        /// <summary>
        /// Null until the spinner is filled; GetTrains checks it so the spinner is filled only
        /// once.
        /// </summary>
        private ArrayAdapter<string> stationAdapter;
        /// <summary>
        /// Static, so this holds the host of the most recently attached TrainsDiverted.
        /// </summary>
        public static AppCompatActivity activity;
        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            activity = (AppCompatActivity)context;
            this.context = context;
        }

        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle)
        {

            TrainsDiverted TrainsDivertedFragment = new TrainsDiverted();
            if (bundle != null)
            {
                TrainsDivertedFragment.Arguments = bundle;
            }
            return TrainsDivertedFragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Needed for OnCreateOptionsMenu to run and wire the search box.
            HasOptionsMenu = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The view is built and data fetched only on the first call. A later call returns the
            // same view after detaching it from any old container, because a view with a parent
            // cannot be added again.
            if (rootView == null)
            {
                rootView = inflater.Inflate(Resource.Layout.search_cancelled_train, container, false);
                recyclerview = rootView.FindViewById<RecyclerView>(Resource.Id.recyclerview_cancelled);
                datespinner = rootView.FindViewById<Spinner>(Resource.Id.day_spinner);
                numberOfTrains = rootView.FindViewById<TextView>(Resource.Id.number_of_trains);
                errorText = rootView.FindViewById<TextView>(Resource.Id.errorText);
                totaltrains_layout = rootView.FindViewById<LinearLayout>(Resource.Id.totaltrains_layout);

                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressbar).Visibility = ViewStates.Visible;
                datespinner.ItemSelected += Spinner_ItemSelected;
                // Request for today, written as two-digit day, abbreviated month in the current
                // culture and four-digit year, separated by hyphens.
                CancelledTrainData cancelledTrainData = new CancelledTrainData() { Type = "ED", Date = DateTime.Now.ToString("dd-MMM")+"-"+DateTime.Now.Year.ToString() };
                GetTrains(cancelledTrainData);
            }
            else
            {
                ViewGroup parent = (ViewGroup)rootView.Parent;
                if (parent != null)
                    parent.RemoveView(rootView);
            }

            return rootView;
        }
        private async void GetTrains(CancelledTrainData cancelledTrainData)
        {
            int requestNumber = ++latestRequest;

            try
            {
                var data = Newtonsoft.Json.JsonConvert.SerializeObject(cancelledTrainData);
                // The request runs on a thread-pool thread; ConfigureAwait(true) brings the
                // continuation back to the UI thread for the view updates.
                string call = await processCall(78, data);
                // A reply that arrives after the fragment is detached is ignored, since GetString
                // and the views need an attached fragment. A reply to an older request is ignored too.
                if (IsAdded && requestNumber == latestRequest)
                {
                    // A reply of "Error" or an empty string is treated as failure; a null reply
                    // throws and is logged by the catch block.
                    if (!call.Equals("Error") && !call.Equals(""))
                    {
                        var result = Newtonsoft.Json.JsonConvert.DeserializeObject<DivertedRootObject>(call);
                        // The spinner is filled only from the first reply that has Data, whatever
                        // its Status; later dates do not rebuild it.
                        if (stationAdapter == null)
                        {
                            if (result.Data != null)
                            {
                                SetSpinnerAdapter1(result.Data.DropDownData);
                            }
                        }
                        if (result.Status)
                        {
                            if (result.Data.TrainList != null && result.Data.TrainList.Count > 0)
                            {
                                trainList = result.Data.TrainList;
                                // e.g. 5 trains produce "5 " followed by the lowercased
                                // diverted_trains string.
                                numberOfTrains.Text = result.Data.TrainList.Count.ToString() + " " + GetString(Resource.String.diverted_trains).ToLower();
                                totaltrains_layout.Visibility = ViewStates.Visible;
                                HideTrainSearchError();
                                SetAdapter(trainList);
                                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressbar).Visibility = ViewStates.Gone;
                            }
                            else
                            {
                                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressbar).Visibility = ViewStates.Gone;
                                numberOfTrains.Text = "No "+ GetString(Resource.String.diverted_trains).ToLower();
                                // A null or empty list still goes to SetAdapter, which clears rows
                                // from an earlier date because the adapter counts it as zero.
                                trainList = result.Data.TrainList;
                                SetAdapter(trainList);
                            }

                        }
                        else
                        {
                            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressbar).Visibility = ViewStates.Gone;
                            RailApp.Helpers.NativeHelper.ShowToast(result.Message);
                        }
                    }
                    else
                    {
                        MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressbar).Visibility = ViewStates.Gone;
                        RailApp.Helpers.NativeHelper.ShowToast(MainActivity.Current.GetString(Resource.String.result_fail));
                    }
                }


            }
            catch (Exception e)
            {
                // Errors from parsing or the views are printed and logged; the screen keeps its
                // previous content.
                Console.WriteLine(e);
                NativeHelper.LogException("DivertedTrains GetTrains", e);

            }
        }

        async System.Threading.Tasks.Task<string> processCall(int mode, string data)
        {
            return await System.Threading.Tasks.Task.Run(() => RailApp.Helpers.Process.Data(mode, data)
                ).ConfigureAwait(true);
        }

        private void SetSpinnerAdapter1(List<DivertedDropDownData> dropDownData)
        {
            int pos = 0;
            if (datespinner != null)
            {
                // Throws on a null dropDownData; the exception is caught in GetTrains.
                foreach (var item in dropDownData)
                {
                    dateList.Add(item.fulldate);
                    if (item.selected)
                    {
                        // Later flagged items overwrite pos, so the last one wins; if none is
                        // flagged the first date is selected.
                        pos = dropDownData.IndexOf(item);
                    }

                }
                stationAdapter = new ArrayAdapter<string>(MainActivity.Current, Resource.Layout.simple_spinner_item, dateList);
                datespinner.Adapter = stationAdapter;
                // The spinner reports this selection through Spinner_ItemSelected, which loads
                // that date.
                datespinner.SetSelection(pos);
            }
        }
 
        private void Spinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressbar).Visibility = ViewStates.Visible;
            Spinner spinner = (Spinner)sender;
            // The server's own fulldate string is sent back as the request date.
            var date = spinner.GetItemAtPosition(e.Position).ToString();
            CancelledTrainData cancelledTrainData = new CancelledTrainData() { Type = "ED", Date = date };
            GetTrains(cancelledTrainData);
            datespinner.SetSelection(e.Position);
        }
        private void SetAdapter(List<DivertedTrainList> trainsList)
        {

            // Each call builds a new layout manager and adapter, so the list restarts at the top
            // after a reload or a search keystroke.
            RecyclerView.LayoutManager layoutManager = new LinearLayoutManager(this.Context, LinearLayoutManager.Vertical, false);
            recyclerview.SetLayoutManager(layoutManager);
            recyclerview_adapter = new TrainsDiverteddAdapter(trainsList);
            recyclerview.SetAdapter(recyclerview_adapter);
        }

        private void ShowTrainSearchError(string v)
        {
            errorText.Visibility = ViewStates.Visible;
            errorText.Text = v;
            recyclerview.Visibility = ViewStates.Gone;
        }

        private void HideTrainSearchError()
        {
            errorText.Visibility = ViewStates.Gone;
            recyclerview.Visibility = ViewStates.Visible;
        }
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater menuInflater)
        {
            base.OnCreateOptionsMenu(menu, menuInflater);
            // Clears items from the host or an earlier screen before inflating main, so they are
            // not doubled.
            menu.Clear();
            menuInflater.Inflate(Resource.Menu.main, menu);
            IMenuItem searchItem = menu.FindItem(Resource.Id.menu_search);
            var searchView = MenuItemCompat.GetActionView(searchItem).JavaCast<Android.Support.V7.Widget.SearchView>();
            searchView.QueryHint = GetString(Resource.String.search);
            searchView.QueryTextChange += (s, e) =>
            {
                // Typing before the first reply arrives does nothing.
                if (trainList != null)
                {
                    // Matches always come from the full trainList, so each keystroke filters
                    // afresh.
                    var filter = e.NewText.Trim().ToLower();

                    List<DivertedTrainList> matchingTrains = new List<DivertedTrainList>();
                    foreach (var item in trainList)
                    {
                        // Case-insensitive substring on the name and prefix on the number: query
                        // "16" matches "16031" but not "21603". An empty query keeps all trains.
                        if (item.TrainName.ToLower().Contains(filter) || item.TrainNumber.StartsWith(filter))
                        {
                            matchingTrains.Add(item);
                        }

                    }
                    if (matchingTrains.Count != 0)
                    {
                        HideTrainSearchError();
                        SetAdapter(matchingTrains);
                    }
                    else
                    {
                        // When nothing matches, the list is hidden behind the error text but the
                        // adapter stays unchanged.
                        ShowTrainSearchError(GetString(Resource.String.no_trains));

                    }
                }
            };
            searchView.QueryTextSubmit += (s, e) =>
            {
                // Stops the SearchView's default submit action; the list is already filtered as
                // the text changes.
                e.Handled = true;
            };
        }
        /// <summary>
        /// Rebuilding the options menu on resume reattaches the search handler to this fragment's
        /// trainList.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            MainActivity.Current.InvalidateOptionsMenu();
        }
    }
}
