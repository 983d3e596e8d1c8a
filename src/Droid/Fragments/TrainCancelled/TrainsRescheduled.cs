/*
 * Fetches the trains rescheduled for a date and shows them in a list, with a date dropdown and a
 * search box. OnCreateView builds the view once and requests the current date. GetTrains sends the
 * request off the UI thread through processCall, fills the dropdown from the first usable response
 * and hands the train list to SetAdapter. Choosing a date repeats the request for that date, while
 * the search box filters the last fetched list in memory without a new request.
 * TrainsRescheduledAdapter draws one card per train; a tap requests that train's route and opens
 * RouteResultList with the raw response.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using RailApp.Droid.Fragments.Route;
using RailApp.Helpers;
using RailApp.Services;
using static RailApp.Helpers.NativeHelper;

namespace RailApp.Droid.Fragments.TrainCancelled
{
    /// <summary>
    /// Keeps the fetched list in trainList so the search can filter it, and keeps the dropdown's
    /// adapter in stationAdapter, whose presence marks the dropdown as already built.
    /// </summary>
    public class TrainsRescheduled : Fragment
    {
        private View rootView;
        private LinearLayout totaltrains_layout;
        private Context context;
        private List<TrainList> trainList;
        private TrainsRescheduledAdapter recyclerview_adapter;
        /// <summary>
        /// The RecyclerView of this instance's own view, set when the view is inflated.
        /// </summary>
        private RecyclerView recyclerview;
        private int latestRequest;
        private Spinner datespinner;
        private TextView numberOfTrains, errorText;
        private ArrayAdapter<string> stationAdapter;
        /// <summary>
        /// Filled from the server's dropdown entries; SetSpinnerAdapter1 only appends, so the
        /// stationAdapter guard in GetTrains keeps entries from being added twice.
        /// </summary>
        private List<string> dateList = new List<string>();

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            this.context = context;
        }

        /// <summary>
        /// A null bundle leaves Arguments unset; this fragment reads no arguments itself.
        /// </summary>
        public static Fragment newInstance(Bundle bundle)
        {
            TrainsRescheduled fragment = new TrainsRescheduled();
            if (bundle != null)
            {
                fragment.Arguments = bundle;
            }
            return fragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Needed so that OnCreateOptionsMenu is called and the search box appears.
            HasOptionsMenu = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The inflated view is kept across view re-creation, so the loaded list and dropdown
            // survive a return to this screen; only the first creation fetches data.
            if (rootView == null)
            {
                rootView = inflater.Inflate(Resource.Layout.trains_cancelled_listview, container, false);
                recyclerview = rootView.FindViewById<RecyclerView>(Resource.Id.trainrecycler);
                datespinner = rootView.FindViewById<Spinner>(Resource.Id.datespinner);
                totaltrains_layout = rootView.FindViewById<LinearLayout>(Resource.Id.totaltrainslayout);
                numberOfTrains = rootView.FindViewById<TextView>(Resource.Id.numberoftrains);
                errorText = rootView.FindViewById<TextView>(Resource.Id.errormessage);
                // The loader belongs to the activity, not this fragment, and stays visible until
                // GetTrains hides it.
                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.loader).Visibility = ViewStates.Visible;
                datespinner.ItemSelected += Spinner_ItemSelected;
                // The first request uses the current date as day, abbreviated month name and
                // four-digit year joined by hyphens, with the month name following the current
                // culture; the Type value is sent unchanged in every request.
                CancelledTrainData cancelledtrain = new CancelledTrainData()
                {
                    Type = "ER",
                    Date = DateTime.Now.ToString("dd-MMM") + "-" + DateTime.Now.Year.ToString()
                };
                GetTrains(cancelledtrain);
            }
            else
            {
                // A view can have only one parent, so the cached view is detached from its
                // previous container before it is returned for reattachment.
                ViewGroup parent = (ViewGroup)rootView.Parent;
                if (parent != null)
                {
                    parent.RemoveView(rootView);
                }


            }
            return rootView;
        }

        /// <summary>
        /// Declared async void, so callers cannot await it; any exception is caught and logged here
        /// instead of being thrown.
        /// </summary>
        private async void GetTrains(CancelledTrainData cancelledTrainData)
        {
            int requestNumber = ++latestRequest;

            try
            {
                var json = JsonConvert.SerializeObject(cancelledTrainData);
                string response;                
                // Mode 77 selects the request inside Process.Data. The await resumes on the UI
                // thread, so the code below can touch views.
                response = await processCall(77, json);

                // The response may arrive after the user has left the screen, so GetString and the
                // views are used only while the fragment is still attached. A reply to an older
                // request is ignored too.
                if (IsAdded && requestNumber == latestRequest)
                {
                    // The helper reports failure with the literal "Error" or with an empty string;
                    // both lead to the server-down toast.
                    if (!response.Equals("Error") && !response.Equals(""))
                    {

                        ResObject ResTrainData = JsonConvert.DeserializeObject<ResObject>(response);
                        // The dropdown is built only from the first response that carries Data.
                        // Later responses, including those for other dates, leave it unchanged.
                        if (stationAdapter == null && ResTrainData.Data != null)
                        {
                            SetSpinnerAdapter1(ResTrainData.Data.DropDownData);
                        }
                        
                        if (ResTrainData.Status)
                        {
                            if (ResTrainData.Data.TrainList != null && ResTrainData.Data.TrainList.Count > 0)
                            {
                                trainList = ResTrainData.Data.TrainList;
                                // The label is the count followed by the trains and were strings.
                                // For example, 12 trains give "12", a space, the trains text, a
                                // space and the lower-cased were text.
                                numberOfTrains.Text = ResTrainData.Data.TrainList.Count.ToString() + " " + GetString(Resource.String.trains) + " " + GetString(Resource.String.were).ToLower();
                                totaltrains_layout.Visibility = ViewStates.Visible;
                                HideTrainSearchError();
                                SetAdapter(trainList);

                                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.loader).Visibility = ViewStates.Gone;

                            }
                            else
                            {
                                // An empty list still replaces the adapter, so the previous date's
                                // results are cleared and the label shows a count of 0; the count
                                // layout's visibility is not changed in this branch.
                                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.loader).Visibility = ViewStates.Gone;

                                trainList = ResTrainData.Data.TrainList ?? new List<TrainList>();
                                numberOfTrains.Text = trainList.Count.ToString() + " " + GetString(Resource.String.trains) + " " + GetString(Resource.String.were).ToLower();
                                SetAdapter(trainList);
                            }
                        }
                        else
                        {
                            // A false Status carries a server message, which is shown as a toast
                            // while the previous list stays on screen.
                            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.loader).Visibility = ViewStates.Gone;
                            NativeHelper.ShowToast(ResTrainData.Message);
                        }
                    }
                    else
                    {
                        MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.loader).Visibility = ViewStates.Gone;
                        NativeHelper.ShowToast(MainActivity.Current.GetString(Resource.String.server_down_error));
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                LogException("TrainsRescheduled GetTrains", e);
            }
        }

       
        /// <summary>
        /// Runs the blocking Process.Data call on a thread-pool thread; ConfigureAwait(true)
        /// returns to the captured UI context for the caller.
        /// </summary>
        private async System.Threading.Tasks.Task<string> processCall(int mode, string data)
        {
            string result = await System.Threading.Tasks.Task.Run(() => RailApp.Helpers.Process.Data(mode, data)).ConfigureAwait(true);
            return result;
        }

        /// <summary>
        /// Adds each entry's fulldate to dateList and selects the last entry flagged selected, or
        /// the first entry if none is flagged. For example, with three entries where only the
        /// second is flagged, selectedpos becomes 1. Does nothing if the spinner was not found.
        /// </summary>
        private void SetSpinnerAdapter1(List<DropDownData> dropDownData)
        {
            var selectedpos = 0;
            if (datespinner != null)
            {
                foreach (var i in dropDownData)
                {
                    dateList.Add(i.fulldate);

                    if (i.selected)
                    {
                        selectedpos = dropDownData.IndexOf(i);
                    }
                }

                stationAdapter = new ArrayAdapter<string>(MainActivity.Current, Resource.Layout.spinner_item, dateList);
                datespinner.Adapter = stationAdapter;
                datespinner.SetSelection(selectedpos);
            }
        }

        /// <summary>
        /// Sends the selected text back as the date, so the request uses exactly the server's own
        /// fulldate string.
        /// </summary>
        private void Spinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.loader).Visibility = ViewStates.Visible;
            var spinner = (Spinner)sender;
            var day_r = spinner.GetItemAtPosition(e.Position).ToString();


            CancelledTrainData cancelledtrain = new CancelledTrainData()
            {
                Type = "ER",
                Date = day_r
                
            };
            GetTrains(cancelledtrain);
            datespinner.SetSelection(e.Position);

        }

        /// <summary>
        /// Replaces any existing menu items with the search menu and filters trainList as the user
        /// types.
        /// </summary>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater menuInflater)
        {
            base.OnCreateOptionsMenu(menu, menuInflater);
            menu.Clear();
            menuInflater.Inflate(Resource.Menu.searchmenu, menu);
            var search = menu.FindItem(Resource.Id.menu_search);
            var searchView = MenuItemCompat.GetActionView(search).JavaCast<Android.Support.V7.Widget.SearchView>();
            var searchV = (Android.Support.V7.Widget.SearchView)MenuItemCompat.GetActionView(search);
            searchV.QueryHint = GetString(Resource.String.searchtrainname);
            searchV.QueryTextChange += (s, e) =>
            {
                if (trainList != null)
                {
                    // Matching uses the trimmed, lower-cased text: a train matches if its
                    // lower-cased name contains the text or its number starts with it. Typing 12
                    // keeps trains whose number begins with 12 and trains whose name contains 12;
                    // an empty query matches every train and so restores the full list.
                    var searchtext = e.NewText.Trim().ToLower();
                    List<TrainList> searchList = new List<TrainList>();
                    foreach (TrainList Dataitems in trainList)
                    {
                        if (Dataitems.TrainName.ToLower().Contains(searchtext) || Dataitems.TrainNumber.StartsWith(searchtext))
                        {
                            searchList.Add(Dataitems);
                        }
                    }
                    // When nothing matches, the list is hidden behind the no-data message but the
                    // adapter is left as it was; the next query with matches shows the list again.
                    if (searchList.Count != 0)
                    {
                        HideTrainSearchError();
                        SetAdapter(searchList);
                    }
                    else
                    {
                        ShowTrainSearchError(GetString(Resource.String.nodata));
                    }

                }
            };
            searchV.QueryTextSubmit += (s, e) =>
            {
                // Marking submit as handled stops the search view from acting on Enter, because
                // filtering has already run on each text change.
                e.Handled = true;
            };
        }

        /// <summary>
        /// Creates a new layout manager and a new adapter on every call instead of updating the
        /// existing adapter's list.
        /// </summary>
        private void SetAdapter(List<TrainList> trainsList)
        {

            RecyclerView.LayoutManager mLayoutManager = new LinearLayoutManager(Context, LinearLayoutManager.Vertical, false);
            recyclerview.SetLayoutManager(mLayoutManager);
            recyclerview_adapter = new TrainsRescheduledAdapter(trainsList);
            recyclerview.SetAdapter(recyclerview_adapter);
        }

        /// <summary>
        /// Hides the list while the message is shown; HideTrainSearchError reverses both changes.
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
    }

    /// <summary>
    /// When the action view collapses, runs the adapter's filter with an empty string. Both
    /// callbacks return true so that expand and collapse go ahead.
    /// </summary>
    public class SearchViewExpandListener : Java.Lang.Object, MenuItemCompat.IOnActionExpandListener
    {
        private readonly IFilterable _adapter;

        public SearchViewExpandListener(IFilterable adapter)
        {
            _adapter = adapter;
        }

        public bool OnMenuItemActionCollapse(IMenuItem item)
        {
            _adapter.Filter.InvokeFilter(string.Empty);
            return true;
        }

        public bool OnMenuItemActionExpand(IMenuItem item)
        {
            return true;
        }
    }

    /// <summary>
    /// The adapter is its own click listener for every card and uses the position stored in the
    /// card's Tag to find the tapped train.
    /// </summary>
    public class TrainsRescheduledAdapter : RecyclerView.Adapter, View.IOnClickListener
    {
        /// <summary>
        /// Holds the list passed in. The search passes a new filtered list each time, so the
        /// fragment's full list is not changed.
        /// </summary>
        public List<TrainList> trainList;


        public TrainsRescheduledAdapter(List<TrainList> trainList)
        {
            this.trainList = trainList;
        }

        public override int ItemCount
        {
            get { return trainList.Count; }
        }

        /// <summary>
        /// StartDate is shown together with a departure time that Database looks up by train
        /// number. An exception is logged, and the row keeps whatever text its views already had.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var viewHolder = holder as ViewHolder;
            try
            {
                viewHolder.TrainNumberWithName.Text = trainList[position].TrainNumber + " " + trainList[position].TrainName;
                viewHolder.Source.Text = trainList[position].Source;
                viewHolder.Destination.Text = trainList[position].Destination;
                viewHolder.StartDate.Text = trainList[position].StartDate + " " + Database.GetTrainDepartureTime(trainList[position].TrainNumber);
                viewHolder.RescheduledDate.Text = trainList[position].StartDate + " " + trainList[position].ResDate;
                viewHolder.Delay.Text = trainList[position].Delay;
                // goToRouteAsync reads the tag back. The listener is set on every bind because
                // card views are reused for other positions.
                viewHolder.Card_View.Tag = position;
                viewHolder.Card_View.SetOnClickListener(this);

            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                LogException("TrainsRescheduledAdapter OnBindViewHolder", e);
            }


        }

        private string CalculateRescheduleTime(String startTime, string totalDelay)
        {
            try
            {
                if (totalDelay.Contains("hrs") && totalDelay.Contains(":"))
                {
                    totalDelay = totalDelay.Remove(totalDelay.Length - 3);
                }
                else if (totalDelay.Contains("min"))
                {
                    totalDelay = "00:" + totalDelay.Remove(totalDelay.Length - 3);
                }
                else
                {
                    if (totalDelay.Contains("hrs"))
                    {
                        totalDelay = totalDelay.Remove(totalDelay.Length - 3) + ":00";
                    }
                    if (totalDelay.Contains("hr"))
                    {
                        totalDelay = totalDelay.Remove(totalDelay.Length - 2) + ":00";
                    }
                }
                var stime = Convert.ToDateTime(startTime);
                DateTime time;
                time = new DateTime();
                time = Convert.ToDateTime(totalDelay);
                var durly = stime - time;
                var splitHrMin = durly.ToString().Split(':');
                return splitHrMin[0] + ":" + splitHrMin[1];
            }
            catch (Exception e)
            {
                LogException("Rescheduled Date" + startTime + " " + totalDelay, e);
            }
            return null;
        }

        /// <summary>
        /// Finds each child view once per inflated card and keeps it on the ViewHolder, so binding
        /// only has to set text.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            //Setup your layout here
            View itemView = LayoutInflater.From(parent.Context).
                        Inflate(Resource.Layout.cancelledtrains_listview_items, parent, false);


            TextView trainnumberwithname = itemView.FindViewById<TextView>(Resource.Id.trainnumberwithname);
            TextView source = itemView.FindViewById<TextView>(Resource.Id.source);
            TextView destination = itemView.FindViewById<TextView>(Resource.Id.destination);
            TextView startDate = itemView.FindViewById<TextView>(Resource.Id.startDate);
            TextView rescheduledDate = itemView.FindViewById<TextView>(Resource.Id.rescheduledDate);
            TextView delay = itemView.FindViewById<TextView>(Resource.Id.delay);

            CardView card_view = itemView.FindViewById<CardView>(Resource.Id.card_view);


            return new ViewHolder(itemView)
            {
                TrainNumberWithName = trainnumberwithname,
                Source = source,
                Destination = destination,
                StartDate = startDate,
                RescheduledDate = rescheduledDate,
                Delay = delay,
                Card_View = card_view

            };
        }

        public class ViewHolder : RecyclerView.ViewHolder
        {
            public int position;
            public View Mainview { get; set; }
            public TextView TrainNumberWithName { get; set; }
            public TextView Source { get; set; }
            public TextView Destination { get; set; }
            public TextView StartDate { get; set; }
            public TextView RescheduledDate { get; set; }
            public TextView Delay { get; set; }
            public CardView Card_View { get; set; }
            public ViewHolder(View mainview)
                   : base(mainview)
            {
                Mainview = mainview;
            }
        }

        public void OnClick(View v)
        {
            // Only taps on the card itself start the route lookup.
            if (v.Id == Resource.Id.card_view)
            {
                goToRouteAsync(v);
            }
        }

        /// <summary>
        /// Converts the Tag back into the list index and sends mode 156 with that train number. On
        /// success it opens the route screen with the raw JSON under route_data. The card is
        /// disabled while the request runs, so repeated taps do not start more requests, and it is
        /// enabled again after either outcome.
        /// </summary>
        private async void goToRouteAsync(View v)
        {
            var pos = Convert.ToInt32(v.Tag?.ToString() ?? "");
            var trainNo = trainList[pos].TrainNumber;
            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.loader).Visibility = ViewStates.Visible;
            v.Enabled = false;            
            try
            {
            var response = await NativeHelper.processCall(156, trainNo);
            var routeResponse = JsonConvert.DeserializeObject<RouteObjects>(response);
            if (routeResponse.Status)
            {                
                Bundle bundle = new Bundle();
                bundle.PutString("route_data", response);
                MainActivity.bringFragment(MainActivity.Current, RouteResultList.newInstance(bundle), true);
            }
            else
            {                
                // Only the failure path hides the loader here; the server's message is shown as a
                // toast.
                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.loader).Visibility = ViewStates.Gone;
                NativeHelper.ShowToast(routeResponse.Message);
            }
            }
            catch (Exception e)
            {
                LogException("TrainsRescheduledAdapter goToRouteAsync", e);
                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.loader).Visibility = ViewStates.Gone;
                NativeHelper.ShowToast(MainActivity.Current.GetString(Resource.String.anyError));
            }
            v.Enabled = true;            

        }
    }
}
