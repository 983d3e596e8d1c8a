/*
 * Shows the trains that are partially cancelled on a chosen day and lets the user narrow the list
 * from the toolbar search box. OnCreateView builds the view once. GetTrains then sends a JSON
 * request with type code "EPC" on a worker thread and, back on the UI thread, fills the date
 * spinner from the first reply and hands the train list to a fresh PartiallyCancelledAdapter.
 * Picking a date in the spinner runs GetTrains again for that date, which replaces trainList. The
 * search handler filters trainList on every keystroke and swaps in a new adapter, or shows the
 * error text when nothing matches.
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
using RailApp.Services;

namespace RailApp.Droid.Fragments.TrainCancelled
{

    public class PartiallyCancelled : Android.Support.V4.App.Fragment
    {
        private View rootView;
        private LinearLayout totaltrains_layout;
        public Context context;
        private List<DivertedTrainList> trainList;
        private PartiallyCancelledAdapter recyclerview_adapter;
        /// <summary>
        /// Each PartiallyCancelled instance keeps its own RecyclerView reference, set when it
        /// inflates its view in OnCreateView.
        /// </summary>
        private RecyclerView recyclerview;
        private int latestRequest;
        private Spinner datespinner;
        private TextView numberOfTrains;
        private TextView errorText;
        private AppCompatActivity activity;
        /// <summary>
        /// Date strings shown in the spinner; SetSpinnerAdapter1 fills this only once, from the
        /// first reply that carries dropdown data.
        /// </summary>
        List<string> dateList = new List<string>();
        /// <summary>
        /// Stays null until the spinner is filled; GetTrains checks for null so the spinner is
        /// filled only once.
        /// </summary>
        private ArrayAdapter<string> stationAdapter;
        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            // The cast throws InvalidCastException if the host is not an AppCompatActivity.
            activity = (AppCompatActivity)context;
            this.context = context;
        }

        /// <summary>
        /// A null bundle leaves Arguments unset rather than assigning an empty bundle.
        /// </summary>
        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle)
        {

            PartiallyCancelled PartiallyCancelledFragment = new PartiallyCancelled();
            if (bundle != null)
            {
                PartiallyCancelledFragment.Arguments = bundle;
            }
            return PartiallyCancelledFragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Without this the fragment's OnCreateOptionsMenu is never called and the search box
            // is not wired.
            HasOptionsMenu = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The inflated view is kept on the fragment, so a later OnCreateView call, for example
            // after returning from the back stack, reuses it and does not fetch again.
            if (rootView == null)
            {
                rootView = inflater.Inflate(Resource.Layout.search_cancelled_train, container, false);
                recyclerview = rootView.FindViewById<RecyclerView>(Resource.Id.recyclerview_cancelled);
                datespinner = rootView.FindViewById<Spinner>(Resource.Id.day_spinner);
                totaltrains_layout = rootView.FindViewById<LinearLayout>(Resource.Id.totaltrains_layout);
                numberOfTrains = rootView.FindViewById<TextView>(Resource.Id.number_of_trains);
                numberOfTrains.Selected = true;
                errorText = rootView.FindViewById<TextView>(Resource.Id.errorText);
                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressbar).Visibility = ViewStates.Visible;
                datespinner.ItemSelected += Spinner_ItemSelected;
                // Today's date as day, abbreviated month and four-digit year joined with hyphens;
                // the month name follows the current culture.
                CancelledTrainData cancelledTrainData = new CancelledTrainData() { Type = "EPC", Date = DateTime.Now.ToString("dd-MMM") + "-" + DateTime.Now.Year.ToString() };
                GetTrains(cancelledTrainData);
            }
            else
            {
                // A reused view may still be attached to its previous container, and adding a view
                // that already has a parent throws, so it is detached first.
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
                // Process.Data runs on a thread-pool thread; ConfigureAwait(true) resumes on the
                // UI thread so the view updates below are allowed.
                string call = await processCall(75, data);
                // The fragment may have been detached while the request ran; GetString and the
                // views need it attached, so a late reply is dropped, as is a reply to an older
                // request.
                if (IsAdded && requestNumber == latestRequest)
                {
                    // "Error" and an empty string are treated as failed replies; a null reply
                    // throws here and lands in the catch block.
                    if (!call.Equals("Error") && !call.Equals(""))
                    {
                        var result = Newtonsoft.Json.JsonConvert.DeserializeObject<DivertedRootObject>(call);
                        // Only the first reply fills the spinner, even when its Status is false;
                        // later replies for other dates leave its list and selection alone.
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
                                // e.g. 3 trains gives "3 " followed by the two lowercased resource
                                // strings separated by a space.
                                numberOfTrains.Text = result.Data.TrainList.Count.ToString() + " " + GetString(Resource.String.andslashortrains).ToLower() + " " + GetString(Resource.String.cancelled).ToLower();
                                totaltrains_layout.Visibility = ViewStates.Visible;
                                HideTrainSearchError();
                                SetAdapter(trainList);
                                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressbar).Visibility = ViewStates.Gone;
                            }
                            else
                            {
                                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressbar).Visibility = ViewStates.Gone;
                                // The list here is null or empty; SetAdapter still installs it so
                                // rows from an earlier date disappear, since the adapter reports 0
                                // items for either.
                                trainList = result.Data.TrainList;
                                numberOfTrains.Text = "No " + GetString(Resource.String.andslashortrains).ToLower() + " " + GetString(Resource.String.cancelled).ToLower();
                                totaltrains_layout.Visibility = ViewStates.Visible;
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
                // Exceptions from parsing, the spinner or the views are printed and logged; the
                // screen keeps whatever it showed before.
                Console.WriteLine(e);
                RailApp.Helpers.NativeHelper.LogException("PartiallyCancelledTrains GetTrains", e);
            }
        }

        async System.Threading.Tasks.Task<string> processCall(int mode, string data)
        {
            // Wraps the blocking Process.Data call so it does not run on the UI thread.
            return await System.Threading.Tasks.Task.Run(() => RailApp.Helpers.Process.Data(mode, data)
                ).ConfigureAwait(true);
        }

        private void SetSpinnerAdapter1(List<DivertedDropDownData> dropDownData)
        {
            int pos = 0;
            if (datespinner != null)
            {
                // A null dropDownData throws here; the exception reaches the catch in GetTrains.
                foreach (var item in dropDownData)
                {
                    dateList.Add(item.fulldate);
                    if (item.selected)
                    {
                        // Each flagged item overwrites pos, so the last flagged item decides the
                        // starting selection; with none flagged the first date is selected.
                        pos = dropDownData.IndexOf(item);
                    }

                }
                stationAdapter = new ArrayAdapter<string>(MainActivity.Current, Resource.Layout.simple_spinner_item, dateList);
                datespinner.Adapter = stationAdapter;
                // The spinner reports this selection through Spinner_ItemSelected, which loads
                // trains for that date.
                datespinner.SetSelection(pos);
            }
        }
        private void Spinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressbar).Visibility = ViewStates.Visible;
            Spinner spinner = (Spinner)sender;
            // The spinner item is the fulldate string from the server, so it is sent back
            // unchanged as the request date.
            var date = spinner.GetItemAtPosition(e.Position).ToString();
            CancelledTrainData cancelledTrainData = new CancelledTrainData() { Type = "EPC", Date = date };
            GetTrains(cancelledTrainData);
            datespinner.SetSelection(e.Position);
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
        private void SetAdapter(List<DivertedTrainList> trainsList)
        {

            // A new layout manager and adapter are created on each call, so every reload or search
            // keystroke rebuilds the list from the top.
            RecyclerView.LayoutManager layoutManager = new LinearLayoutManager(this.Context, LinearLayoutManager.Vertical, false);
            recyclerview.SetLayoutManager(layoutManager);
            recyclerview_adapter = new PartiallyCancelledAdapter(trainsList);
            recyclerview.SetAdapter(recyclerview_adapter);
        }


        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater menuInflater)
        {
            base.OnCreateOptionsMenu(menu, menuInflater);
            // Clearing first keeps items from the host or an earlier fragment from being doubled
            // when main is inflated.
            menu.Clear();
            menuInflater.Inflate(Resource.Menu.main, menu);
            IMenuItem searchItem = menu.FindItem(Resource.Id.menu_search);
            var searchView = MenuItemCompat.GetActionView(searchItem).JavaCast<Android.Support.V7.Widget.SearchView>();
            searchView.QueryHint = GetString(Resource.String.search);
            searchView.QueryTextChange += (s, e) =>
            {
                // Before the first reply trainList is null and typing does nothing.
                if (trainList != null)
                {
                    // Filtering always starts from the full trainList, not the previous result, so
                    // deleting characters widens the list again.
                    var filter = e.NewText.Trim().ToLower();

                    List<DivertedTrainList> matchingTrains = new List<DivertedTrainList>();
                    foreach (var item in trainList)
                    {
                        // Names match by case-insensitive substring and numbers by prefix: "12"
                        // matches number "12345" but not "41234", and "exp" matches a name
                        // containing "Express". An empty query matches every train.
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
                        // The adapter is left as it was; only the error text is shown and the list
                        // hidden until a later query matches.
                        ShowTrainSearchError(GetString(Resource.String.no_trains));

                    }
                }
            };
            searchView.QueryTextSubmit += (s, e) =>
            {
                // Marks submit as handled so the SearchView takes no default action; filtering
                // already happened on each change.
                e.Handled = true;
            };
        }
        /// <summary>
        /// Invalidating the menu makes OnCreateOptionsMenu run again, so the search box is rebound
        /// to this fragment's train list.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            MainActivity.Current.InvalidateOptionsMenu();
        }
    }
}
