/*
 * Lets a rider pick start and end stations for one metro network and searches for routes between
 * them. Tapping either station field opens an AutoMetroStationFragment picker, and its choice
 * comes back through OnMetroListClicked into whichever field was tapped; the fromStationClicked
 * flag carries that choice between the two calls. The search button checks both names and sends
 * them to the server through processCall on a background thread. On success it stores the names
 * per network in the app properties for the next visit and opens either a single-route screen or a
 * route-list screen. The nested adapters and filter supply the station suggestion lists, shown
 * either while typing or in a dialog.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Gms.Ads;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Newtonsoft.Json;
using RailApp.Droid.Fragments.SearchView;
using RailApp.Droid.Fragments.Utility;
using RailApp.Helpers;
using RailApp.Services;
using static Android.Resource;
using Application = RailApp.Helpers.Application;
using Process = RailApp.Helpers.Process;

namespace RailApp.Droid.Fragments.Metro
{
    /// <summary>
    /// Receives picker results as the IOnListItemClick listener and handles taps on both station
    /// fields itself as their click listener.
    /// </summary>
    public class FindMetroTrainChildFragment : Android.Support.V4.App.Fragment, AutoMetroStationFragment.IOnListItemClick, View.IOnClickListener
    {
        private View fragmentView;
        private ClearableAutoCompleteTextView edFROM_NAME, edTO_NAME;
        private Button getRoute;
        private ImageView swapStations, dropdownBtn_1, dropdownBtn_2;
        /// <summary>
        /// Read from the "metroType" argument and stays 0 when no arguments are passed; it is sent
        /// to the server and to the picker.
        /// </summary>
        private int metroType;

        /// <summary>
        /// Property keys are built per network, so metroType 3 gives "MetroTrainTo3" and
        /// "MetroTrainFrom3" and each network remembers its own last stations. They are set only
        /// when arguments exist.
        /// </summary>
        private string SharedPrefTo, SharedPrefFrom;
        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle)
        {
            FindMetroTrainChildFragment FTrainFragment = new FindMetroTrainChildFragment();
            if (bundle != null) { FTrainFragment.Arguments = bundle; };
            return FTrainFragment;
        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The inflated view is kept in a field and returned again when the view is recreated,
            // so view lookups and event handlers are attached only once per instance.
            if (fragmentView == null)
            {
                fragmentView = inflater.Inflate(Resource.Layout.Find_train, null);

                edFROM_NAME = (ClearableAutoCompleteTextView)fragmentView.FindViewById(Resource.Id.from_station);
                edTO_NAME = (ClearableAutoCompleteTextView)fragmentView.FindViewById(Resource.Id.to_station);
                getRoute = (Button)fragmentView.FindViewById(Resource.Id.btn_search);
                swapStations = (ImageView)fragmentView.FindViewById(Resource.Id.switchStations);
                swapStations.Click += (sender, e) => swapStationsClick(sender, e);
                var arguments = this.Arguments;
                if (arguments != null)
                {
                    metroType = arguments.GetInt("metroType");
                    SharedPrefTo = "MetroTrainTo" + metroType.ToString();
                    SharedPrefFrom = "MetroTrainFrom" + metroType.ToString();
                }
                getRoute.Click += (sender, e) => SearchButtonClick(sender, e);
                edFROM_NAME.SetOnClickListener(this);
                // The fields are not focusable, so a tap raises no keyboard and goes to OnClick,
                // which opens the station picker.
                edFROM_NAME.Focusable = false;
                edTO_NAME.SetOnClickListener(this);
                edTO_NAME.Focusable = false;
            }
            return fragmentView;
        }

        public override void OnResume()
        {
            base.OnResume();
        }

        /// <summary>
        /// Fetches the full station list for the network with mode 241 and shows it in a dialog
        /// with no title. Tapping a row writes that station's name, not its code, into autoText and
        /// closes the dialog.
        /// </summary>
        async void ShowMetroListAsync(int metroType, ClearableAutoCompleteTextView autoText)
        {
            var metreoSearchInfo = new MetroSearchHistory
            {
                MetroType = metroType
            };
            string jsonMetroInfo = JsonConvert.SerializeObject(metreoSearchInfo);

            var result = await processCall(241, jsonMetroInfo);
            var metroStationsInfo = JsonConvert.DeserializeObject<List<Rail_MetroList>>(result);

            Android.App.Dialog options_menu = new Android.App.Dialog(MainActivity.Current);
            options_menu.RequestWindowFeature((int)WindowFeatures.NoTitle);
            View menu_view = base.LayoutInflater.Inflate(Resource.Layout.listview_metrostations_view, null, false);

            ListView metroListView = (ListView)menu_view.FindViewById(Resource.Id.menuListView);

            CustomListAdapterDialog clad = new CustomListAdapterDialog(MainActivity.Current, metroStationsInfo);
            metroListView.Adapter = clad;
            metroListView.ItemClick += (sender, e) =>
            {
                // CustomListAdapterDialog.GetItem returns only the Station value.
                autoText.Text = clad.GetItem(e.Position).ToString();
                options_menu.Dismiss();
            };
            options_menu.SetContentView(menu_view);
            options_menu.Show();
        }

        /// <summary>
        /// Refills both fields with the stations saved by the last successful search for this
        /// network; a field with no saved value keeps its current text.
        /// </summary>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            if (Application.Current.Properties.ContainsKey(SharedPrefTo))
            {
                edTO_NAME.Text = Application.Current.Properties[SharedPrefTo].ToString();
            }
            if (Application.Current.Properties.ContainsKey(SharedPrefFrom))
            {
                edFROM_NAME.Text = Application.Current.Properties[SharedPrefFrom].ToString();
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            KeyboardUtils.HideKeyboard(edFROM_NAME, edTO_NAME);
        }

        /// <summary>
        /// Swaps the raw texts as they are, including empty ones.
        /// </summary>
        public void swapStationsClick(object sender, EventArgs e)
        {
            var tmp = edFROM_NAME.Text;
            edFROM_NAME.Text = edTO_NAME.Text;
            edTO_NAME.Text = tmp;
        }

        /// <summary>
        /// Looks up suggestions only once the text has two or more characters. The text goes out as
        /// StationFrom with mode 214, and each result becomes "Station-Code", so Station "Central"
        /// with Code "CEN" gives "Central-CEN", the form SearchAdapter splits on the hyphen. Any
        /// failure is swallowed, which leaves the field's previous adapter in place.
        /// </summary>
        async void FindMetroStationNameTextChange(object sender, TextChangedEventArgs e)
        {
            string txt_details = e.Text.ToString();

            if (txt_details.Length >= 2)
            {
                try
                {

                    var metreoSearchInfo = new MetroSearchHistory
                    {
                        MetroType = this.metroType,
                        StationFrom = txt_details
                    };

                    string jsonTrainInfo = JsonConvert.SerializeObject(metreoSearchInfo);

                    var result = await processCall(214, jsonTrainInfo);
                    var metroList = JsonConvert.DeserializeObject<List<Rail_MetroList>>(result);
                    List<string> items = new List<string>();
                    if (metroList != null)
                    {
                        if (metroList.Count > 0)
                        {
                            foreach (var it in metroList)
                            {
                                items.Add(it.Station + "-" + it.Code);
                            }
                        }
                    }
                    AutoCompleteTextView autoTextView = sender as AutoCompleteTextView;

                    // Each lookup gets a new adapter, so its filter takes its snapshot from this
                    // result set.
                    SearchAdapter adapter = new SearchAdapter(this.Context);
                    adapter.OriginalItems = items.ToArray();
                    autoTextView.Adapter = adapter;
                }
                catch (Exception)
                {
                }

            }
        }

        void SearchButtonClick(object sender, EventArgs e)
        {
            // The keyboard is hidden before validation, whether or not the search goes ahead.
            InputMethodManager imm = (InputMethodManager)MainActivity.Current.GetSystemService(Context.InputMethodService);
            imm.HideSoftInputFromWindow(edFROM_NAME.WindowToken, 0);
            string source = edFROM_NAME.Text.ToString();
            string destination = edTO_NAME.Text.ToString();
            // An empty start field is reported before an empty end field, so only one message
            // appears even when both are empty.
            if (source.Equals("") || destination.Equals(""))
            {
                if (source.Equals(""))
                {
                    NativeHelper.InitToast(this.Resources.GetString(Resource.String.EnterMetroStationNameStart), false);
                }
                else if (destination.Equals("", StringComparison.CurrentCultureIgnoreCase))
                {
                    NativeHelper.InitToast(this.Resources.GetString(Resource.String.EnterMetroStationNameEnd), false);
                }
                else
                {
                    NativeHelper.InitToast(this.Resources.GetString(Resource.String.EnterMetroStationNames), false);
                }
                return;
            }
            else if (source.ToLower().Equals(destination.ToLower()))
            {
                NativeHelper.InitToast(this.Resources.GetString(Resource.String.StartAndEndStationSameMetro), false);
                return;
            }

            SearchMetroTrainAsync(source, destination);

        }

        /// <summary>
        /// Disables the button and shows the shared progress bar for the whole request. Both are
        /// restored at the end, after whichever branch ran.
        /// </summary>
        async void SearchMetroTrainAsync(string source, string destination)
        {
            if (getRoute != null)
            {
                getRoute.Enabled = false;
            }
            var progress = MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.multi_progressBar);
            progress.Visibility = ViewStates.Visible;
            var metreoSearchInfo = new MetroSearchHistory
            {
                MetroType = metroType,
                StationFrom = source,
                StationTo = destination
            };
            string jsonMetroInfo = JsonConvert.SerializeObject(metreoSearchInfo);
            var result = await processCall(212, jsonMetroInfo);
            // processCall returning an empty string or the literal "Error" is treated as no
            // routes.
            if (result != "" && result != "Error")
            {
                var metroInfos = JsonConvert.DeserializeObject<MetroRootObject>(result);
                if (metroInfos.Status)
                {
                    // The stations are stored only after the server reports Status true, so a
                    // failed search leaves the remembered stations unchanged. Each key is updated
                    // if present or added if not, and then the properties are persisted.
                    if (Application.Current.Properties.ContainsKey(SharedPrefTo))
                    {
                        Application.Current.Properties[SharedPrefTo] = destination;
                    }
                    else
                    {
                        Application.Current.Properties.TryAdd(SharedPrefTo, destination);
                    }

                    if (Application.Current.Properties.ContainsKey(SharedPrefFrom))
                    {
                        Application.Current.Properties[SharedPrefFrom] = source;
                    }
                    else
                    {
                        Application.Current.Properties.TryAdd(SharedPrefFrom, source);
                    }

                    Application.Current.SavePropertiesAsync();
                    Bundle bndl = new Bundle();
                    bndl.PutString("findtrainresult", result);
                    // With no route, the no-routes message is shown. With one route, the route
                    // is serialized alone under "SearchMetroRoute" and the tabbed single-route
                    // screen opens. With more routes, the whole response goes under
                    // "findtrainresult" to the route list, so Data.Count 3 opens
                    // MetroRouteFragment with all three.
                    if (metroInfos.Data.Count == 0)
                    {
                        if (this.IsAdded)
                        {
                            NativeHelper.ShowToast(this.GetString(Resource.String.NoRoutesAvailable));
                        }
                    }
                    else if (metroInfos.Data.Count <= 1)
                    {
                        string resDirect = JsonConvert.SerializeObject(metroInfos.Data[0]);
                        Bundle bundleData = new Bundle();
                        bundleData.PutString("SearchMetroRoute", resDirect);
                        ((MainActivity)MainActivity.Current).RunOnUiThread(() =>
                        {
                            MainActivity.bringFragment(MainActivity.Current, MetroResultTabsFragment.newInstance(bundleData), true);
                        });
                    }
                    else
                    {
                        ((MainActivity)MainActivity.Current).RunOnUiThread(() =>
                        {
                            MainActivity.bringFragment(MainActivity.Current, MetroRouteFragment.newInstance(bndl), true);
                        });

                    }
                }
                else
                {
                    NativeHelper.ShowToast(metroInfos.Message);
                }
            }
            else
            {
                // GetString needs the fragment to be attached to its activity, so no toast is
                // shown once the user has left this screen.
                if (this.IsAdded)
                {
                    NativeHelper.ShowToast(this.GetString(Resource.String.NoRoutesAvailable));
                }

            }

            var progress_ = MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.multi_progressBar);
            progress_.Visibility = ViewStates.Gone;
            if (getRoute != null)
            {
                getRoute.Enabled = true;
            }
        }

        /// <summary>
        /// Runs Process.Data on the thread pool so the call does not block the UI.
        /// ConfigureAwait(true) resumes the caller on the captured UI context, which lets callers
        /// update views after the await.
        /// </summary>
        async System.Threading.Tasks.Task<string> processCall(int mode, string data)
        {
            return await System.Threading.Tasks.Task.Run(() => Process.Data(mode, data)).ConfigureAwait(true);

        }
        /// <summary>
        /// Shows a plain message dialog whose OK handler is empty, so tapping OK just closes it.
        /// </summary>
        void showDialog(string message)
        {
            Android.App.AlertDialog alert = new Android.App.AlertDialog.Builder(MainActivity.Current).Create();
            alert.SetMessage(message);
            alert.SetButton("OK", (c, ev) => { });
            alert.Show();
        }
        string metroStationName;
        /// <summary>
        /// Handles the picker's choice by keeping only the text before the first hyphen, so
        /// "Central-CEN" becomes "Central". The name goes to the start field if the last tap was on
        /// that field, and the flag is then reset; otherwise it goes to the end field.
        /// </summary>
        public void OnMetroListClicked(string data)
        {
            if(data.Contains("-"))
            {
                var sarray = data.Split('-', StringSplitOptions.None);
                metroStationName = sarray[0];
            }
            else
            {
                metroStationName = data;
            }

            if (metroStationName != null)
            {
                if (fromStationClicked && edFROM_NAME != null)
                {
                    edFROM_NAME.Text = metroStationName;
                    fromStationClicked = false;
                }
                else if (edTO_NAME != null)
                {
                    edTO_NAME.Text = metroStationName;
                }
            }
        }

        /// <summary>
        /// Set only when the start field is tapped and cleared once the picker's choice fills that
        /// field or the end field is tapped.
        /// </summary>
        bool fromStationClicked = false;
        public void OnClick(View v)
        {
            // Both branches open the same picker, passing the network as "metro_type" under the
            // tag "AutMetro"; they differ only in setting the flag.
            if (v.Id == Resource.Id.from_station)
            {
                fromStationClicked = true;
                Bundle extras = new Bundle();
                extras.PutInt("metro_type", this.metroType);
                var d = (MainActivity)MainActivity.Current;
                AutoMetroStationFragment f = AutoMetroStationFragment.newInstance(extras, this);
                f.Show(d.SupportFragmentManager, "AutMetro");
            }
            else if (v.Id == Resource.Id.to_station)
            {
                fromStationClicked = false;
                Bundle extras = new Bundle();
                extras.PutInt("metro_type", this.metroType);

                var d = (MainActivity)MainActivity.Current;
                AutoMetroStationFragment f = AutoMetroStationFragment.newInstance(extras, this);
                f.Show(d.SupportFragmentManager, "AutMetro");
            }
        }

        /// <summary>
        /// Backs the station-list dialog, where each row shows a station's code and name.
        /// </summary>
        public class CustomListAdapterDialog : BaseAdapter
        {
            List<Rail_MetroList> dataList;
            Context context;
            public CustomListAdapterDialog(Context context, List<Rail_MetroList> dataList)
            {
                this.dataList = dataList;

                this.context = context;
            }
            public override int Count
            {
                get { return dataList.Count; }
            }

            /// <summary>
            /// Returns only the station name, so a tapped row yields the name without its code.
            /// </summary>
            public override Java.Lang.Object GetItem(int position)
            {
                return dataList[position].Station;
            }

            public override long GetItemId(int position)
            {
                return position;
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                // A new row is inflated on every call; convertView is not reused.
                convertView = View.Inflate(context, Resource.Layout.sub_menu_list, null);

                TextView textViewCode = convertView.FindViewById<TextView>(Resource.Id.tvcode);
                TextView textViewName = convertView.FindViewById<TextView>(Resource.Id.tvName);
                textViewCode.Text = (dataList[position].Code);
                textViewName.Text = dataList[position].Station;
                return convertView;
            }
        }

        /// <summary>
        /// Backs typed suggestions, whose items are "Station-Code" strings narrowed by ArrayFilter.
        /// </summary>
        public class SearchAdapter : BaseAdapter, IFilterable
        {
            string[] items;
            ArrayFilter filter;
            Context context;

            public string[] OriginalItems
            {
                get
                {
                    return this.items;
                }
                set
                {
                    this.items = value;
                }
            }
            public SearchAdapter(Context context)
            {
                this.context = context;
            }
            public override int Count
            {
                get { return items.Length; }
            }

            /// <summary>
            /// Replaces " # " with a single space in the value handed back, so "A # B-X" becomes "A
            /// B-X"; null items are returned unchanged.
            /// </summary>
            public override Java.Lang.Object GetItem(int position)
            {
                return items[position]==null?items[position]: items[position].Replace(" # ", " ");
            }

            public override long GetItemId(int position)
            {
                return position;
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                convertView = View.Inflate(context, Resource.Layout.auto_text_row, null);

                TextView tcode = convertView.FindViewById<TextView>(Resource.Id.tvcode);
                TextView tname = convertView.FindViewById<TextView>(Resource.Id.tvName);
                // The text before the hyphen becomes the name and the text after it the code. With
                // no hyphen, the whole item is the name and the code view stays blank. Null items,
                // which the filter leaves after its matches, hide both views.
                if (items[position] != null)
                {
                    var arrd = items[position].Split('-', StringSplitOptions.None);
                    if (arrd.Length > 1)
                    {
                        tcode.Text = arrd[1];
                        tname.Text = arrd[0];
                    }
                    else
                    {
                        tname.Text = items[position];
                    }
                }
                else
                {
                    tcode.Visibility = ViewStates.Gone;
                    tname.Visibility = ViewStates.Gone;
                }

                return convertView;
            }
            public Filter Filter
            {
                get
                {
                    // The filter is built once, on first access, and copies OriginalItems at that
                    // moment. Later filtering always starts from that snapshot, even after
                    // PublishResults replaces the adapter's items.
                    if (filter == null)
                    {
                        filter = new ArrayFilter();
                        filter.OriginalData = this.OriginalItems;
                        filter.SAdapter = this;
                    }
                    return filter;
                }
            }
        }
        public class ArrayFilter : Filter
        {
            string[] originalData;
            SearchAdapter adapter;
            public string[] OriginalData
            {
                get
                {
                    return this.originalData;
                }
                set
                {
                    this.originalData = value;
                }
            }

            public SearchAdapter SAdapter
            {
                get
                {
                    return this.adapter;
                }
                set
                {
                    this.adapter = value;
                }
            }

            /// <summary>
            /// A null or empty constraint returns the whole snapshot. Otherwise only items that
            /// start with the constraint are kept, ignoring case: "ce" matches "Central-CEN" but
            /// not "Ascent-ASC". Matches are packed at the front of an array as long as the
            /// snapshot, the remaining slots stay null, and Count is set to that full length.
            /// </summary>
            protected override FilterResults PerformFiltering(Java.Lang.ICharSequence constraint)
            {
                FilterResults results = new FilterResults();
                if (constraint == null || constraint.Length() == 0)
                {
                    results.Values = OriginalData;
                    results.Count = OriginalData.Length;
                }
                else
                {
                    string[] values = new string[originalData.Length];
                    int count = 0;
                    foreach (string item in originalData)
                    {
                        if (item.ToUpperInvariant().StartsWith(constraint.ToString().ToUpperInvariant()))
                        {
                            values[count] = item;
                            count++;
                        }
                    }
                    results.Values = values;
                    results.Count = values.Length;
                }
                return results;
            }

            /// <summary>
            /// A count of zero marks the data invalid and keeps the current items. Otherwise the
            /// adapter's items become the filtered array and the list is refreshed.
            /// </summary>
            protected override void PublishResults(Java.Lang.ICharSequence constraint, FilterResults results)
            {
                if (results.Count == 0)
                {
                    SAdapter.NotifyDataSetInvalidated();
                    return;
                }
                SAdapter.OriginalItems = (string[])results.Values;
                SAdapter.NotifyDataSetChanged();
            }
        }

    }
}
