/*
 * Loads the fully cancelled trains for one date from a background data call, then fills a date
 * spinner, a count line and a card list, and filters that list as the user types in the toolbar
 * search. CancelledTrains sends each request through GetTrains, which also builds the spinner from
 * the first reply that carries drop-down data; picking a date in the spinner sends a new request
 * for that date. Every reply replaces trainList, which the search filter always reads, and
 * rebuilds the adapter. FullyllyCancelledAdapter draws each train as a card whose Tag holds its
 * row index, and a tap fetches that train's route and opens the route screen.
 */
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using HtmlAgilityPack;
using Newtonsoft.Json;
using RailApp.Droid.Fragments.Route;
using RailApp.Helpers;
using RailApp.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using static Android.Support.V7.Widget.SearchView;

namespace RailApp.Droid.Fragments.TrainCancelled
{
    /// <summary>
    /// The first tab of the cancelled-trains pager. Its view is inflated and the first request is
    /// sent only once per instance, because rootView is kept across OnCreateView calls.
    /// </summary>
    public class CancelledTrains : Fragment
    {
        View rootView;
        LinearLayout totaltrains_layout;
        private Context context;
        /// <summary>
        /// The RecyclerView of this instance's own view, set when the view is inflated.
        /// </summary>
        RecyclerView recyclerview;
        int latestRequest;
        Spinner datespinner;
        TextView numberOfTrains;
        TextView errorText;
        /// <summary>
        /// Full list from the latest reply. The search filter reads this rather than the list on
        /// screen, so deleting characters widens the results again. It is null until a reply
        /// arrives, and search does nothing while it is null.
        /// </summary>
        List<DivertedTrainList> trainList;
        /// <summary>
        /// Filled once, the first time a reply carries drop-down data, because stationAdapter is no
        /// longer null after that.
        /// </summary>
        List<string> dateList = new List<string>();
        ArrayAdapter<string> stationAdapter;
        private FullyllyCancelledAdapter recyclerview_adapter;
        public enum TrainType { FULLY_CANCELLED, PARTIALLY_CANCELLED };
        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            this.context = context;
        }

        public static Fragment newInstance(Bundle bundle)
        {
            CancelledTrains fragment = new CancelledTrains();
            if (bundle != null)
                fragment.Arguments = bundle;
            return fragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Needed so OnCreateOptionsMenu runs and the search item appears.
            HasOptionsMenu = true;
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Reusing the cached view keeps the loaded list and avoids a second request when the
            // fragment's view is recreated, for example when returning from the route screen.
            if (rootView == null)
            {
                rootView = inflater.Inflate(Resource.Layout.cancelled_trains, container, false);

                recyclerview = rootView.FindViewById<RecyclerView>(Resource.Id.recycler_view);
                datespinner = rootView.FindViewById<Spinner>(Resource.Id.datespinner);
                totaltrains_layout = rootView.FindViewById<LinearLayout>(Resource.Id.totaltrains_layout);
                numberOfTrains = rootView.FindViewById<TextView>(Resource.Id.numberOfTrains);
                errorText = rootView.FindViewById<TextView>(Resource.Id.errorText);
                // The shared progress bar is shown here and hidden by each reply branch of
                // GetTrains.
                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressbar).Visibility = ViewStates.Visible;

                datespinner.ItemSelected += Spinner_ItemSelected;
                var revertTrainHead = new CancelledTrainData { Type = "EC" };
                // Requests today's date as the day, the current culture's abbreviated month name
                // and the four-digit year, joined by hyphens. Later requests use the spinner's own
                // text instead.
                revertTrainHead.Date = DateTime.Now.ToString("dd-MMM") + "-" + DateTime.Now.Year.ToString();
                var cancelledTrainData = revertTrainHead;
                GetTrains(cancelledTrainData);
            }
            return rootView;
        }

        /// <summary>
        /// This is async void, so the caller does not wait, and every exception is caught and
        /// logged here rather than thrown to the caller.
        /// </summary>
        private async void GetTrains(CancelledTrainData cancelledTrainData)
        {
            int requestNumber = ++latestRequest;

            try
            {
                string json = JsonConvert.SerializeObject(cancelledTrainData);

                string json_Data = await processCall(74, json);

                // The reply can arrive after the fragment has been removed, so GetString and the
                // views are only touched while it is still added. A reply to an older request is
                // ignored too.
                if (IsAdded && requestNumber == latestRequest)
                {
                    // The literal Error and an empty reply are both treated as failure and shown
                    // as a generic error toast.
                    if (!json_Data.Equals("Error") && !json_Data.Equals(""))
                    {
                        DivertedRootObject divertedRootObject = JsonConvert.DeserializeObject<DivertedRootObject>(json_Data);
                        // The spinner is built from the first reply that has Data. Later replies
                        // leave the existing dates alone.
                        if (stationAdapter == null && divertedRootObject.Data != null)
                            SetSpinnerAdapter1(divertedRootObject.Data.DropDownData);

                        if (divertedRootObject.Status)
                        {
                            if (divertedRootObject.Data.TrainList != null && divertedRootObject.Data.TrainList.Count > 0)
                            {
                                trainList = divertedRootObject.Data.TrainList;
                                if (IsAdded)
                                {
                                    // Example: a list of 12 gives 12 followed by the lower-cased
                                    // trains_cancelled string.
                                    numberOfTrains.Text = divertedRootObject.Data.TrainList.Count + " " + GetString(Resource.String.trains_cancelled).ToLower();
                                }
                                totaltrains_layout.Visibility = ViewStates.Visible;
                                HideTrainSearchError();
                                SetAdapter(trainList);
                                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressbar).Visibility = ViewStates.Gone;
                            }
                            else
                            {
                                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressbar).Visibility = ViewStates.Gone;
                                // An empty or null list still rebuilds the adapter, so the
                                // previous date's cards disappear. ItemCount treats null as zero.
                                trainList = divertedRootObject.Data.TrainList;
                                numberOfTrains.Text = "No " + GetString(Resource.String.trains_cancelled).ToLower();
                                totaltrains_layout.Visibility = ViewStates.Visible;
                                SetAdapter(trainList);
                            }
                        }
                        else
                        {
                            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressbar).Visibility = ViewStates.Gone;
                            // A false Status shows the server's Message and keeps whatever list
                            // was already on screen.
                            NativeHelper.ShowToast(divertedRootObject.Message);
                        }
                    }
                    else
                    {
                        MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressbar).Visibility = ViewStates.Gone;
                        NativeHelper.ShowToast(MainActivity.Current.GetString(Resource.String.error_getting_data));
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                NativeHelper.LogException("CancelledTrains GetTrains", ex);
            }
        }

        /// <summary>
        /// Runs the blocking Helpers.Process.Data call on a thread-pool thread.
        /// ConfigureAwait(true) resumes on the captured context, so GetTrains can update views
        /// after the await.
        /// </summary>
        async Task<string> processCall(int mode, string data)
        {
            return await Task.Run(() =>
            {
                return Helpers.Process.Data(mode, data);
            }).ConfigureAwait(true);
        }

        /// <summary>
        /// If several entries are flagged selected, the last one wins; if none is flagged, index 0
        /// is used. Nothing happens when the spinner is missing, and stationAdapter then stays
        /// null.
        /// </summary>
        private void SetSpinnerAdapter1(List<DivertedDropDownData> dropDownData)
        {
            int selectedIndex = 0;
            if (datespinner != null)
            {
                foreach (DivertedDropDownData dropDownD in dropDownData)
                {
                    int index = dropDownData.IndexOf(dropDownD);
                    dateList.Add(dropDownD.fulldate);

                    if (dropDownD.selected)
                        selectedIndex = index;
                }
                stationAdapter = new ArrayAdapter<string>(MainActivity.Current, Resource.Layout.support_simple_spinner_dropdown_item, dateList);
                datespinner.Adapter = stationAdapter;
                // Selecting an entry can raise ItemSelected, which requests the trains for that
                // date.
                datespinner.SetSelection(selectedIndex);
            }
        }

        private void Spinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressbar).Visibility = ViewStates.Visible;
            var spinner = (Spinner)sender;
            string spinnerValue = spinner.GetItemAtPosition(e.Position).ToString();
            // The request keeps the same Type as the first call and takes the spinner's text as
            // its Date.
            CancelledTrainData cancelledTrainData = new CancelledTrainData { Type = "EC", Date = spinnerValue };
            GetTrains(cancelledTrainData);
            datespinner.SetSelection(e.Position);

        }

        /// <summary>
        /// Hides the list rather than clearing it, so the last matching results come back when
        /// HideTrainSearchError runs.
        /// </summary>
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

        /// <summary>
        /// Builds a fresh layout manager and adapter on every call, so each reply or search
        /// keystroke replaces the whole list and resets its scroll position.
        /// </summary>
        private void SetAdapter(List<DivertedTrainList> trainsList)
        {
            RecyclerView.LayoutManager recyclerLayoutmanager = new LinearLayoutManager(Context, LinearLayoutManager.Vertical, false);
            recyclerview.SetLayoutManager(recyclerLayoutmanager);
            recyclerview_adapter = new FullyllyCancelledAdapter(trainsList);
            recyclerview.SetAdapter(recyclerview_adapter);
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater menuInflater)
        {
            base.OnCreateOptionsMenu(menu, menuInflater);
            // Clears items added by the activity or by other fragments, so only the search item
            // shows.
            menu.Clear();
            menuInflater.Inflate(Resource.Menu.menu_search_train, menu);
            var item = menu.FindItem(Resource.Id.action_search);
            var searchView = (Android.Support.V7.Widget.SearchView)MenuItemCompat.GetActionView(item);
            searchView.QueryHint = GetString(Resource.String.search_train_hint_text);
            searchView.QueryTextChange += (s, e) =>
            {
                if (trainList != null)
                {
                    // Example: typing " 12" gives the query 12, which keeps trains whose
                    // lower-cased name contains 12 or whose number starts with 12. An empty query
                    // keeps every train, since every string contains the empty string.
                    String query = e.NewText.Trim().ToLower();
                    List<DivertedTrainList> filteredList = new List<DivertedTrainList>();
                    foreach (DivertedTrainList deallocatedTrain in trainList)
                    {
                        if (deallocatedTrain.TrainName.ToLower().Contains(query) || deallocatedTrain.TrainNumber.StartsWith(query))
                        {
                            filteredList.Add(deallocatedTrain);
                        }
                    }
                    // When nothing matches, the previous adapter stays but is hidden behind the
                    // no_train_found message.
                    if (filteredList.Count != 0)
                    {
                        HideTrainSearchError();
                        SetAdapter(filteredList);
                    }
                    else
                    {
                        ShowTrainSearchError(GetString(Resource.String.no_train_found));
                    }
                }
            };
            searchView.QueryTextSubmit += (s, e) =>
            {
                // Marks submit as handled, because filtering already happens on every text change.
                e.Handled = true;
            };
        }


    }

    /// <summary>
    /// Acts as both the list adapter and the click listener for every card, and finds the tapped
    /// train through the card's Tag.
    /// </summary>
    public class FullyllyCancelledAdapter : RecyclerView.Adapter, View.IOnClickListener
    {
        List<DivertedTrainList> trainList;

        public FullyllyCancelledAdapter(List<DivertedTrainList> trainList)
        {
            this.trainList = trainList;
        }

        /// <summary>
        /// A null list shows zero rows.
        /// </summary>
        public override int ItemCount => trainList?.Count ?? 0;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            ViewHolder h = holder as ViewHolder;
            try
            {
                h.TrainNumberWithName.Text = trainList[position].TrainNumber + " " + trainList[position].TrainName;
                h.Source.Text = trainList[position].Source;
                h.Destination.Text = trainList[position].Destination;
                h.StartTime.Text = trainList[position].Time;
                // The row index stored here is read back in goToRouteAsync. It indexes this
                // adapter's list, which may be a filtered copy.
                h.Card_View.Tag = position;
                h.Card_View.SetOnClickListener(this);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                NativeHelper.LogException("CancelledTrainsAdapter OnBindViewHolder", ex);
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemview = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.train_search_item, parent, false);
            TextView trainName = itemview.FindViewById<TextView>(Resource.Id.trainName);
            TextView trainSource = itemview.FindViewById<TextView>(Resource.Id.trainSource);
            TextView trainDestination = itemview.FindViewById<TextView>(Resource.Id.trainDestination);
            TextView startTime = itemview.FindViewById<TextView>(Resource.Id.startTime);

            var availablityClass = itemview.FindViewById<LinearLayout>(Resource.Id.availablity_class);
            var availablityQuota = itemview.FindViewById<LinearLayout>(Resource.Id.availablity_quota);
            // The availability class and quota sections of the row layout are hidden in this list.
            availablityClass.Visibility = ViewStates.Gone;
            availablityQuota.Visibility = ViewStates.Gone;

            var Card_View = itemview.FindViewById<Android.Support.V7.Widget.CardView>(Resource.Id.Card_View);
            return new ViewHolder(itemview) { TrainNumberWithName = trainName, Source = trainSource, Destination = trainDestination, StartTime = startTime, Card_View = Card_View };
        }

        public void OnClick(View v)
        {
            if (v.Id == Resource.Id.Card_View)
                goToRouteAsync(v);
        }

        /// <summary>
        /// Disables the tapped card while the route request for the train number runs, so repeated
        /// taps do not start parallel requests. A true Status passes the raw reply as route_data to
        /// the route screen; otherwise the progress bar is hidden and the reply's Message is shown.
        /// </summary>
        private async void goToRouteAsync(View v)
        {
            int position = Convert.ToInt32(v.Tag?.ToString() ?? "");
            string trainNo = trainList[position].TrainNumber;
            v.Enabled = false;
            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressbar).Visibility = ViewStates.Visible;
            try
            {

            string responseRAW = await NativeHelper.processCall(156, trainNo);
            if (JsonConvert.DeserializeObject<RouteObjects>(responseRAW).Status)
            {
                Bundle bundle = new Bundle();
                bundle.PutString("route_data", responseRAW);
                MainActivity.bringFragment(MainActivity.Current, RouteResultList.newInstance(bundle), true);
            }
            else
            {
                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressbar).Visibility = ViewStates.Gone;
                NativeHelper.ShowToast(JsonConvert.DeserializeObject<RouteObjects>(responseRAW).Message);
            }
            }
            catch (Exception ex)
            {
                NativeHelper.LogException("CancelledTrainsAdapter goToRouteAsync", ex);
                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressbar).Visibility = ViewStates.Gone;
                NativeHelper.ShowToast(MainActivity.Current.GetString(Resource.String.anyError));
            }
            v.Enabled = true;
        }

        /// <summary>
        /// Holds the row views found once in OnCreateViewHolder, so binding does not search the
        /// layout again.
        /// </summary>
        public class ViewHolder : RecyclerView.ViewHolder
        {

            public int position;
            public View Mainview { get; set; }
            public TextView TrainNumberWithName { get; set; }
            public TextView Source { get; set; }
            public TextView Destination { get; set; }
            public TextView StartTime { get; set; }
            public Android.Support.V7.Widget.CardView Card_View { get; set; }

            public ViewHolder(View mainview) : base(mainview)
            {
                Mainview = mainview;
            }
        }
    }
}
