/*
 * Lets the user pick a station, lists the trains due there, and opens a chosen train's route.
 * Tapping the station field opens AutoStationSearchFragment, whose choice comes back through
 * OnListItemClicked and is written into the field. The search button then runs
 * SearchTrainsAtStation, which fetches the station's trains off the UI thread, keeps them in
 * statusList and shows them through LiveStationAdapter. The toolbar search box filters statusList
 * by train name or number and swaps in a new adapter for the matches. Tapping a card in
 * LiveStationAdapter fetches that train's route and shows it in RouteResultList.
 */
using System;
using Android.Runtime;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Java.Lang;
using Newtonsoft.Json;
using RailApp.Droid.Fragments.Route;
using RailApp.Droid.Fragments.SearchView;
using RailApp.Droid.Fragments.Utility;
using RailApp.Helpers;
using RailApp.Services;
using Exception = System.Exception;      

namespace RailApp.Droid.Fragments.LiveStationAndPlatform
{
    /// <summary>
    /// Implements IOnListItemClick so it can be the listener handed to AutoStationSearchFragment.
    /// Implements View.IOnClickListener so one OnClick serves both the station field and the search
    /// button.
    /// </summary>
    public class LiveStationStatus : Android.Support.V4.App.Fragment, AutoStationSearchFragment.IOnListItemClick, View.IOnClickListener
    {
        private Context context;
        private View rootView;
        private AutoCompleteTextView stationCode;
        TextView numberOfTrains, errorText;
        RecyclerView recyclerView;
        ProgressBar progressBar;
        private LiveStationAdapter recyclerview_adapter;
        /// <summary>
        /// Full result of the last successful search; null until a search succeeds. The filter
        /// always works from this list, so clearing the query restores every train.
        /// </summary>
        List<LiveStation> statusList;
        /// <summary>
        /// Station last chosen in the search dialog; null until then, and once set it is sent after
        /// each search.
        /// </summary>
        PopularStations stationNameCode;
        LinearLayout textViewContainer;
        /// <summary>
        /// Code kept for selections whose name already contains a dash, because the code cannot
        /// then be split out of the field text.
        /// </summary>
        string allStationCode;
        TextView updateText, updateButton;
        LinearLayout updateView;

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            this.context = context;
        }
        /// <summary>
        /// Arguments are set only when a bundle is given; otherwise Arguments stays null.
        /// </summary>
        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle)
        {
            var fragment = new LiveStationStatus();
            if (bundle != null)
                fragment.Arguments = bundle;

            return fragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Needed for OnCreateOptionsMenu to be called, which adds the train filter.
            HasOptionsMenu = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The inflated view is kept and returned again when the same fragment instance
            // recreates its view, so the shown list survives. It must first be removed from its
            // old parent, because an Android view can have only one parent.
            if (rootView == null)
            {   
                rootView = inflater.Inflate(Resource.Layout.live_station_main, container, false);
            }
            else
            {
                ViewGroup parent = (ViewGroup)rootView.Parent;
                if (parent != null)
                    parent.RemoveView(rootView);

            }
            return rootView;
        }
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            try
            {
                MainActivity.Current.Title = MainActivity.Current.GetString(Resource.String.liveStationResultsTitle);
                // The progress bar and toolbar belong to the hosting activity, not to this
                // fragment's layout, so they are found through MainActivity.Current.
                progressBar = MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBar);
                progressBar.Visibility = ViewStates.Gone;
                Android.Support.V7.Widget.Toolbar toolbar = MainActivity.Current.FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                if (toolbar != null)
                {
                    toolbar.SetBackgroundColor(Android.Graphics.Color.ParseColor("#125073"));
                    MainActivity.Current.SetSupportActionBar(toolbar);
                    MainActivity.Current.SupportActionBar.Title = MainActivity.Current.Title;
                    MainActivity.Current.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                }

                // View here is the fragment's root, the same view that is passed in as view.
                numberOfTrains = (TextView)View.FindViewById(Resource.Id.numberOfTrains);
                errorText = (TextView)View.FindViewById(Resource.Id.errorText);
                recyclerView = (RecyclerView)View.FindViewById(Resource.Id.recyclerView);
                textViewContainer = (LinearLayout)View.FindViewById(Resource.Id.textViewContainer);

                //Update layout
                updateText = (TextView)view.FindViewById(Resource.Id.uv_update_text);
                updateButton = (TextView)view.FindViewById(Resource.Id.uv_update_button);
                updateView = (LinearLayout)view.FindViewById(Resource.Id.uv_main_layout);
                stationCode = (AutoCompleteTextView)View.FindViewById(Resource.Id.editText);
                stationCode.SetOnClickListener(this);
                // Not focusable, so a tap on the field fires OnClick and opens the station dialog
                // instead of the keyboard.
                stationCode.Focusable = false;

                //Update Button Actions
                updateButton.Click += (object sender, System.EventArgs e) =>
                {
                    NativeHelper.GoTOPlayStore();
                };

                //Intializing update layout
                NativeHelper.ShowUpdateText(updateText, updateView);

                // Choosing a suggestion closes the soft keyboard.
                stationCode.ItemClick += (s, ar) =>
                {
                    ((InputMethodManager)MainActivity.Current.GetSystemService(Context.InputMethodService))
                        .HideSoftInputFromWindow(stationCode.WindowToken, 0);
                };
                view.FindViewById<Button>(Resource.Id.searchButton).SetOnClickListener(this);
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e);
                NativeHelper.LogException("LiveStationStatus OnViewCreated", e);
            }
            
        }

        /// <summary>
        /// Called for both the full list and filtered subsets. Each call builds a fresh layout
        /// manager and adapter over the given list, so adapter positions index into that list.
        /// </summary>
        private void SetAdapter(List<LiveStation> statusList)
        {
            Android.Support.V7.Widget.RecyclerView.LayoutManager layout_manager
                = new Android.Support.V7.Widget.LinearLayoutManager(Context, Android.Support.V7.Widget.LinearLayoutManager.Vertical, false);
            recyclerView.SetLayoutManager(layout_manager);
            recyclerview_adapter = new LiveStationAdapter(statusList);
            recyclerView.SetAdapter(recyclerview_adapter);
            numberOfTrains.Visibility = ViewStates.Visible;
            this.progressBar.Visibility = ViewStates.Gone;
        }

        async Task<string> processCall(int mode, string data)
        {
            // Process.Data runs on a pool thread. ConfigureAwait(true) resumes on the captured UI
            // context, so callers can update views after the await.
            return await Task.Run(() => Helpers.Process.Data(mode, data)).ConfigureAwait(true);
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater menuInflater)
        {
            base.OnCreateOptionsMenu(menu, menuInflater);
            // Cleared first so that items added by the activity or by an earlier inflation are not
            // shown twice.
            menu.Clear();
            menuInflater.Inflate(Resource.Menu.search_menu, menu);
            var searchItem = menu.FindItem(Resource.Id.search);
            var searchView = MenuItemCompat.GetActionView(searchItem).JavaCast<Android.Support.V7.Widget.SearchView>();

            var searchView2 = (Android.Support.V7.Widget.SearchView)MenuItemCompat.GetActionView(searchItem);

            searchView2.QueryHint = GetString(Resource.String.searchStations);

            // Filters on every keystroke, but only after a search has filled statusList. The query
            // is trimmed and lower-cased. A train matches if its lower-cased name contains the
            // query or its number starts with it, so "12" matches number 12951 and any name
            // containing 12. An empty query matches every train. With no match, the error text is
            // shown in place of the list. The train count is not changed for filtered results.
            searchView2.QueryTextChange += (s, e) =>
            {
                if (statusList != null)
                {
                    string q = e.NewText.Trim().ToLower();
                    List<LiveStation> filteredList = new List<LiveStation>();
                    foreach (var item in statusList)
                    {
                        if (item.TrainName.ToLower().Contains(q) || item.TrainNumber.StartsWith(q))
                        {
                            filteredList.Add(item);
                        }
                    }
                    if (filteredList.Count > 0)
                    {
                        HideTrainSearchError();
                        SetAdapter(filteredList);
                    }
                    else
                    {
                        ShowTrainSearchError(GetString(Resource.String.trainNotInList));
                    }
                }
            };
            searchView2.QueryTextSubmit += (s, e) =>
            {
                // Marked handled so the SearchView takes no default action on submit; filtering
                // has already happened as the text changed.
                e.Handled = true;
            };
        }
        /// <summary>
        /// The error text and the list are shown alternately; HideTrainSearchError reverses this.
        /// </summary>
        private void ShowTrainSearchError(string v)
        {
            this.errorText.Visibility = ViewStates.Visible;
            this.errorText.Text = v;
            this.recyclerView.Visibility = ViewStates.Gone;
        }
        private void HideTrainSearchError()
        {
            this.errorText.Visibility = ViewStates.Gone;
            this.recyclerView.Visibility = ViewStates.Visible;
        }
        /// <summary>
        /// Receives the dialog's selection. A name that already contains a dash is shown as it is,
        /// with its code kept in allStationCode. Otherwise the field shows the name, a dash and the
        /// code. For example, StationName "Central" and StationCode "CTL" give "Central-CTL", from
        /// which the search later takes "CTL".
        /// </summary>
        public void OnListItemClicked(string data)
        {
            stationNameCode = RecentSearch.GetPopStationObj(data);
            if (stationNameCode != null && stationCode != null)
            {
                if (stationNameCode.StationName.Contains('-'))
                {
                    stationCode.Text = stationNameCode.StationName;
                    allStationCode = stationNameCode.StationCode;
                }
                else
                {
                    stationCode.Text = stationNameCode.StationName + "-" + stationNameCode.StationCode;
                }
            }
        }

        public override void OnResume()
        {
            base.OnResume();
        }

        /// <summary>
        /// Dispatches by view id. The dialog gets this fragment as its listener, so the pick lands
        /// in OnListItemClicked.
        /// </summary>
        public void OnClick(View v)
        {
            if (v.Id == Resource.Id.editText)
            {
                AutoStationSearchFragment.newInstance(null, this).Show(MainActivity.Current.SupportFragmentManager, "AutoSearch");
            }
            if (v.Id == Resource.Id.searchButton)
            {
                SearchTrainsAtStation();
            }
        }

        /// <summary>
        /// async void: nothing awaits it, so every failure has to be caught inside.
        /// </summary>
        private async void SearchTrainsAtStation()
        {
            if (!stationCode.Text.ToString().Equals("") && !TextUtils.IsEmpty(stationCode.Text.ToString()))
            {
                this.progressBar.Visibility = ViewStates.Visible;
                ((InputMethodManager)MainActivity.Current.GetSystemService(Context.InputMethodService))
                        .HideSoftInputFromWindow(stationCode.WindowToken, 0);
                string stncode = "";
                try
                {
                    // Names that contain a dash were stored whole, with the code in
                    // allStationCode. Any other text is split on dashes and the second part is
                    // taken as the code.
                    if (stationNameCode != null && stationNameCode.StationName.Contains('-'))
                    {
                        stncode = allStationCode;
                    }
                    else
                    {
                        stncode = stationCode.Text.ToString().Split('-')[1];
                    }
                    // Requests mode 73 with the station code. A reply of "Error" or an empty
                    // string counts as failure and shows the generic error toast.
                    var response = await processCall(73, stncode);
                    if (!response.Equals("Error") && !response.Equals(""))
                    {
                        LiveStationRootObject rslts = JsonConvert.DeserializeObject<LiveStationRootObject>(response);
                        // Trains are shown only when Status is true and Data is non-null, and
                        // Result supplies the count text. Otherwise the server's Message is shown
                        // as a toast.
                        if (rslts.Status && rslts.Data != null)
                        {
                            this.statusList = rslts.Data;
                            this.numberOfTrains.Text = rslts.Result.ToString();
                            HideTrainSearchError();
                            SetAdapter(statusList);
                        }
                        else
                        {
                            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBar).Visibility = ViewStates.Gone;
                            NativeHelper.ShowToast(rslts.Message);
                        }
                    }
                    else
                    {
                        MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBar).Visibility = ViewStates.Gone;
                        NativeHelper.ShowToast(MainActivity.Current.GetString(Resource.String.anyError));
                    }

                    // Once a station has been chosen in the dialog, it is sent serialized with
                    // mode 404 after every search, whether or not the search succeeded.
                    if (stationNameCode != null)
                    {
                        await processCall(404, JsonConvert.SerializeObject(stationNameCode));
                    }
                }
                catch (Exception e)
                {
                    System.Console.WriteLine(e);
                    NativeHelper.LogException("LiveStationStatus SearchbtnClick", e);
                }
            }
            else
            {
                // With an empty field there is only a toast and no request.
                NativeHelper.InitToast(this.Resources.GetString(Resource.String.missing_data_toast), false);
            }
        }
    }

    /// <summary>
    /// Shows one card per LiveStation with arrival and departure times and delays; the adapter
    /// itself handles card taps.
    /// </summary>
    public class LiveStationAdapter : RecyclerView.Adapter, View.IOnClickListener
    {
        public class ViewHolder : RecyclerView.ViewHolder
        {
            public int position;
            public View Mainview { get; set; }
            public TextView TrainNumberWithName { get; set; }
            public TextView SourceDestination { get; set; }
            public TextView DelayArrival { get; set; }
            public TextView ScheduleArrival { get; set; }
            public TextView ExpectedArrival { get; set; }
            public TextView DelayDeparture { get; set; }
            public TextView ScheduleDeparture { get; set; }
            public TextView ExpectedDeparture { get; set; }
            public CardView Card_View { get; set; }

            public ViewHolder(View mainview) : base(mainview)
            {
                Mainview = mainview;
            }

        }
        /// <summary>
        /// The list that positions refer to, which may be a filtered subset of the fragment's
        /// results.
        /// </summary>
        public List<LiveStation> statusList;
        public LiveStationAdapter(List<LiveStation> statusList)
        {
            this.statusList = statusList;
        }
        public override int ItemCount
        {
            get
            {
                return statusList.Count;
            }
        }
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var myHolder = holder as ViewHolder;
            try
            {
                myHolder.TrainNumberWithName.Text = statusList[position].TrainNumber + " " + statusList[position].TrainName;
                myHolder.SourceDestination.Text = statusList[position].SrcDstn;
                myHolder.DelayArrival.Text = statusList[position].ArrDelay;
                myHolder.ScheduleArrival.Text = statusList[position].SchArr;
                myHolder.ExpectedArrival.Text = statusList[position].ExpArr;
                myHolder.DelayDeparture.Text = statusList[position].DepDelay;
                myHolder.ScheduleDeparture.Text = statusList[position].SchDep;
                myHolder.ExpectedDeparture.Text = statusList[position].ExpDep;

                // The position is stored on the card at every bind, so a recycled card always
                // carries the row it currently shows. OnClick reads it back, so no listener per
                // row is needed.
                myHolder.Card_View.Tag = position;
                myHolder.Card_View.SetOnClickListener(this);
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e);
                NativeHelper.LogException("LiveStationStatusAdapter OnBindViewHolder", e);
            }
        }
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).
                        Inflate(Resource.Layout.live_station_tile, parent, false);

            TextView TrainNumberWithName = itemView.FindViewById<TextView>(Resource.Id.TrainNoWithName);
            TextView SourceDestination = itemView.FindViewById<TextView>(Resource.Id.SourceDestination);
            TextView DelayArrival = itemView.FindViewById<TextView>(Resource.Id.DelayArrival);
            TextView ScheduleArrival = itemView.FindViewById<TextView>(Resource.Id.ScheduleArrival);
            TextView ExpectedArrival = itemView.FindViewById<TextView>(Resource.Id.ExpectedArrival);
            TextView DelayDeparture = itemView.FindViewById<TextView>(Resource.Id.DelayDeparture);
            TextView ScheduleDeparture = itemView.FindViewById<TextView>(Resource.Id.ScheduleDeparture);
            TextView ExpectedDeparture = itemView.FindViewById<TextView>(Resource.Id.ExpectedDeparture);
            CardView Card_View = itemView.FindViewById<CardView>(Resource.Id.card_view);


            ViewHolder myview = new ViewHolder(itemView) {
                TrainNumberWithName = TrainNumberWithName,
                SourceDestination = SourceDestination,
                DelayArrival = DelayArrival,
                ScheduleArrival = ScheduleArrival,
                ExpectedArrival = ExpectedArrival,
                DelayDeparture = DelayDeparture,
                ScheduleDeparture = ScheduleDeparture,
                ExpectedDeparture = ExpectedDeparture,
                Card_View = Card_View
            };

            return myview;
        }
        public void OnClick(View v)
        {
            if (v.Id == Resource.Id.card_view)
            {
                goToRouteAsync(v);
            }
        }

        private async void goToRouteAsync(View v)
        {
            // Tag holds the position set in OnBindViewHolder and is turned back into an int
            // through its string form.
            int adapterposition = Convert.ToInt32(v.Tag?.ToString() ?? "");
            var tcode = statusList[adapterposition].TrainNumber;

            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBar).Visibility = ViewStates.Visible;
            try
            {
            // Fetches the train's route with mode 156. On success the raw JSON, not the parsed
            // object, is passed to RouteResultList under "route_data", and the fragment is opened
            // through bringFragment.
            var resultString = await NativeHelper.processCall(156, tcode);

            var routeResp = JsonConvert.DeserializeObject<RailApp.Services.RouteObjects>(resultString);
            if (routeResp.Status)
            {
                Bundle bundle = new Bundle();
                bundle.PutString("route_data", resultString);
                var routefrag = RouteResultList.newInstance(bundle);

                MainActivity.bringFragment(MainActivity.Current, routefrag, true);
            }
            else
            {
                // On failure the progress bar is hidden and the server's message is shown as a
                // toast.
                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBar).Visibility = ViewStates.Gone;
                NativeHelper.ShowToast(routeResp.Message);
            }
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e);
                NativeHelper.LogException("LiveStationStatusAdapter goToRouteAsync", e);
                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBar).Visibility = ViewStates.Gone;
                NativeHelper.ShowToast(MainActivity.Current.GetString(Resource.String.anyError));
            }
        }
    }
}
