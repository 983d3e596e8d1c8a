/*
 * Lets the user type a place, suggests stations while typing, and on search asks the backend for
 * cabs of the type given in the "cabsType" argument for that text. Each edit of two or more
 * characters runs a station lookup through processCall and installs a fresh SearchAdapter, whose
 * ArrayFilterr narrows suggestions by prefix. The search button serializes a CabData holding the
 * typed text and cab type, awaits processCall, and fills the RecyclerView from either the
 * categories or the products list of the CabResponse. processCall runs the blocking
 * Helpers.Process.Data call off the UI thread and resumes on it, which every handler relies on
 * before touching views.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

using Android.Views;
using Android.App;
using Android.Content;
using Android.Locations;
using Android.Runtime;
using Android.Widget;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Util;
using Android.Views.InputMethods;

using RailApp.Droid.Fragments.Utility;
using RailApp.Helpers;
using RailApp.Services;

using Newtonsoft.Json;

namespace RailApp.Droid.Fragments.Cabs
{
    public class CabsFragmentLocation : Android.Support.V4.App.Fragment
    {
        private View fragmentView;
        private RecyclerView recyclerView;
        ClearableAutoCompleteTextView stationName;
        Button btnSearch;
        string cabType;
        /// <summary>
        /// Holds the last parsed response; each search replaces it.
        /// </summary>
        CabResponse cabResponseData;
        TextView address;
        Button btnOpenapp;
        ImageView cabTypeImgView;
        TextView cabNameText;
        LinearLayout cabsTypeLayout;

        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle)
        {
            CabsFragmentLocation fragment = new CabsFragmentLocation();
            // A null bundle leaves Arguments unset, so cabType stays null. openApp needs a
            // non-null cabType to call ToLower, so callers should pass "cabsType".
            if (bundle != null)
            {
                fragment.Arguments = bundle;
            }
            return fragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            HasOptionsMenu = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The inflated view is kept in fragmentView, so a recreated view reuses the same
            // widgets and the lookups below run only once.
            bool newView = fragmentView == null;
            if (newView)
            {
                fragmentView = inflater.Inflate(Resource.Layout.cabsLocationLayout, null);
                recyclerView = (RecyclerView)fragmentView.FindViewById(Resource.Id.rvCabsListing);
                stationName = (ClearableAutoCompleteTextView)fragmentView.FindViewById(Resource.Id.autoCompleteTextView1);
                btnSearch = (Button)fragmentView.FindViewById(Resource.Id.btnFind);
                address = (TextView)fragmentView.FindViewById(Resource.Id.address);
                btnOpenapp = (Button)fragmentView.FindViewById(Resource.Id.btnOpenapp);
                cabTypeImgView = (ImageView)fragmentView.FindViewById(Resource.Id.uberTypeImgView);
                cabNameText = (TextView)fragmentView.FindViewById(Resource.Id.uberTypeName);
                cabsTypeLayout = (LinearLayout)fragmentView.FindViewById(Resource.Id.cabsTypeLayout);
            }

            // The dropdown may open after one character, while FindStationNameCodeTextChange only
            // queries once there are two.
            stationName.Threshold = 1;
            if (newView)
            {
                stationName.TextChanged += FindStationNameCodeTextChange;
                stationName.ItemClick += (s, ar) =>
                {
                    // Picking a suggestion closes the soft keyboard tied to the field's window.
                    InputMethodManager imm = (InputMethodManager)MainActivity.Current.GetSystemService(Context.InputMethodService);
                    imm.HideSoftInputFromWindow(stationName.WindowToken, 0);
                };

                btnSearch.Click += (sender, e) =>
                {
                    // An empty field shows a prompt and sends no request.
                    if (stationName.Text == "")
                    {
                        NativeHelper.ShowToast(Resources.GetString(Resource.String.cab_txt_enter_location));
                        return;
                    }
                    findCabsResultAsync();
                };
            }

            Bundle tmpBundlea = Arguments;
            if (tmpBundlea != null)
            {
                // Read again on each view creation. It stays null when no arguments were given.
                cabType = tmpBundlea.GetString("cabsType");
            }
            if (newView)
            {
                btnOpenapp.Click += (sender, e) =>
                {
                    openApp(cabType);
                };
            }

            // Sets the header label and icon from the cab type before any search runs.
            setCabIcon(cabType);
            
            return fragmentView;
        }


        public override void OnDestroy()
        {
            base.OnDestroy();
            KeyboardUtils.HideKeyboard(stationName);
        }
        //Open App
        private void openApp(string type)
        {
            // Matching is case-insensitive. A type other than the two recognised strings leaves
            // the package empty, which gives a store link with no id.
            string aapPkg = "";
            if (type.ToLower() == "ola")
            {
                aapPkg = "com.olacabs.customer";
            }
            if (type.ToLower() == "uber")
            {
                aapPkg = "com.ubercab";
            }

            Intent intent = null;
            if (intent == null)
            {
                try
                {
                    // The intent here always targets the store listing through the market scheme,
                    // not an installed app. The https link is used only if starting this intent
                    // throws ActivityNotFoundException.
                    intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + aapPkg));
                    StartActivity(intent);
                }
                catch (ActivityNotFoundException)
                {
                    intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=" + aapPkg));
                    StartActivity(intent);
                }
            }
        }

        //Find cabs result
        private async void findCabsResultAsync()
        {
            CabData cabData = new CabData();
            // Address carries the raw field text, including a suggestion picked from the dropdown.
            cabData.Address = stationName.Text;
            cabData.Type = cabType;
            // The progress bar belongs to MainActivity and is shared with other screens. It is
            // hidden again at the end of this method.
            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.activityIndicator).Visibility = ViewStates.Visible;
            string cabs = JsonConvert.SerializeObject(cabData);
            // processCall resumes on the UI thread, so the view updates after this await run where
            // Android permits them. An empty string from the service counts as a fetch failure.
            string content = await processCall((int)DataFetch.CabsDataFetchWithAddress, cabs);
            if (content != "")
            {
                cabResponseData = JsonConvert.DeserializeObject<CabResponse>(content);
                // A false Status shows the response's Message as a toast and leaves the current
                // list unchanged.
                if (cabResponseData == null || cabResponseData.Status)
                {
                    if (cabResponseData != null)
                    {
                        cabsTypeLayout.Visibility = ViewStates.Visible;
                        // The address row is shown only for a non-empty Address, so a result
                        // without one hides the address from an earlier search.
                        if (cabResponseData.Address != "")
                        {
                            address.Text = cabResponseData.Address;
                            address.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            address.Visibility = ViewStates.Gone;
                        }

                        // categories is checked first. products is used only when categories is
                        // null, and if both are null the previous list stays on screen.
                        if (cabResponseData.Data.categories != null)
                        {
                            setOlaCabsListData(cabResponseData.Data.categories);
                        }
                        else if (cabResponseData.Data.products != null)
                        {
                            setUberCabsListData(cabResponseData.Data.products);
                        }
                    }
                    else
                    {
                        cabsTypeLayout.Visibility = ViewStates.Gone;
                    }
                }
                else
                {
                    NativeHelper.ShowToast(cabResponseData.Message);
                }
            }
            else
            {
                NativeHelper.ShowToast(Resources.GetString(Resource.String.msg_data_fetch_error));
            }
            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.activityIndicator).Visibility = ViewStates.Gone;
        }

        private void setOlaCabsListData(List<CabCategory> cabData)
        {
            // Each call builds a new layout manager and adapter, replacing whatever list was shown
            // before.
            RecyclerView.LayoutManager mLayoutManager = new LinearLayoutManager(MainActivity.Current, LinearLayoutManager.Vertical, false);
            recyclerView.SetLayoutManager(mLayoutManager);
            OlaCabsListingAdapter mAdapter = new OlaCabsListingAdapter(MainActivity.Current, cabData);
            recyclerView.SetAdapter(mAdapter);
        }

        private void setUberCabsListData(List<CabProduct> cabData)
        {
            RecyclerView.LayoutManager mLayoutManager = new LinearLayoutManager(MainActivity.Current, LinearLayoutManager.Vertical, false);
            recyclerView.SetLayoutManager(mLayoutManager);
            UberCabsListingAdapter mAdapter = new UberCabsListingAdapter(MainActivity.Current, cabData);
            recyclerView.SetAdapter(mAdapter);
        }

        /// <summary>
        /// Runs on every edit of the field. Being async void, it lets typing continue while the
        /// lookup is pending.
        /// </summary>
        private async void FindStationNameCodeTextChange(object sender, TextChangedEventArgs e)
        {
            string input = e.Text.ToString();

            // Shorter input is ignored: "N" triggers nothing, while "Ne" sends "Ne" to the lookup.
            if (input.Length >= 2)
            {
                try
                {
                    // Any failure in the lookup or in parsing is swallowed, which leaves the
                    // previous suggestions in place.
                    List<RestRailwayStations> stationNameList = JsonConvert.DeserializeObject<List<RestRailwayStations>>(await processCall((int)DataFetch.stationNameCodeFetch, input));
                    List<string> list = new List<string>();
                    if (stationNameList != null && stationNameList.Count > 0)
                    {
                        foreach (RestRailwayStations station in stationNameList)
                        {
                            // StationNameAndCode strings become the suggestions. A null or empty
                            // result produces an adapter with no items.
                            list.Add(station.StationNameAndCode);
                        }
                    }

                    AutoCompleteTextView auto_stationNameCode = sender as AutoCompleteTextView;
                    // A new adapter per edit also means a new ArrayFilterr, which takes this list
                    // as its full data.
                    auto_stationNameCode.Adapter = new SearchAdapter(this.Context) { OriginalItems = list.ToArray() };
                }
                catch (Exception)
                {
                }
            }

        }

        private async System.Threading.Tasks.Task<string> processCall(int mode, string data)
        {
            // The blocking call runs on a pool thread. ConfigureAwait(true) returns to the
            // captured UI context, so callers can update views right after the await.
            string content = await Task.Run(() => { return Helpers.Process.Data(mode, data); }).ConfigureAwait(true);
            return content;
        }

        private void setCabIcon(string type)
        {

            cabNameText.Text = type + " Cabs";
            if (type == "ola")
            {
                cabTypeImgView.SetImageResource(Resource.Drawable.ola);
            }
            else if (type == "uber")
            {
                cabTypeImgView.SetImageResource(Resource.Drawable.uber);
            }
        }

        /// <summary>
        /// Feeds station suggestions to the autocomplete field. Filtering replaces items, while the
        /// filter keeps its own full list.
        /// </summary>
        public class SearchAdapter : BaseAdapter, IFilterable
        {
            private string[] items;
            private ArrayFilterr filterr;
            private Context context;

            public string[] OriginalItems
            {
                get { return items; }
                set { items = value; }
            }

            public SearchAdapter(Context context)
            {
                this.context = context;
            }

            public override int Count
            {
                get
                {
                    // items must be set before the widget asks for Count. The text-change handler
                    // always sets it when creating the adapter.
                    return items.Length;
                }
            }

            public override Java.Lang.Object GetItem(int position)
            {
                // The autocomplete widget converts the returned item into the text placed in the
                // field, so choosing "ABC # DEF" inserts "ABC DEF".
                return items[position] == null ? items[position] : items[position].Replace(" # ", " ");
            }

            public override long GetItemId(int position)
            {
                return position;
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                // A fresh row is inflated every time, and the passed convertView is not reused.
                convertView = View.Inflate(context, Resource.Layout.autocompleteListItem, null);
                TextView txtStationCode = convertView.FindViewById<TextView>(Resource.Id.txtStationCode);
                TextView txtName = convertView.FindViewById<TextView>(Resource.Id.txtName);

                if (items[position] != null)
                {
                    // Splits on '-': the first part becomes the name and the second the code.
                    // "Foo-BAR" gives name "Foo" and code "BAR"; any later parts are dropped, and
                    // text without '-' fills only the name.
                    string[] arr = items[position].Split('-');
                    if (arr.Length > 1)
                    {
                        txtStationCode.Text = arr[1];
                        txtName.Text = arr[0];
                    }
                    else
                    {
                        txtName.Text = items[position];
                    }
                }
                else
                {
                    // Null slots come from ArrayFilterr's padded results and are drawn with both
                    // texts hidden.
                    txtStationCode.Visibility = ViewStates.Gone;
                    txtName.Visibility = ViewStates.Gone;
                }

                return convertView;
            }

            public Filter Filter
            {
                get
                {
                    // Created once per adapter. It captures OriginalItems at that moment, so later
                    // narrowing of items does not shrink the data it filters from.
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

        public class ArrayFilterr : Filter
        {
            private string[] originalData;

            public string[] OriginalData
            {
                get { return originalData; }
                set { originalData = value; }
            }

            private SearchAdapter adapter;
            public SearchAdapter SAdapter
            {
                get { return adapter; }
                set { adapter = value; }
            }

            /// <summary>
            /// Android runs this on a worker thread. Matches are case-insensitive prefix matches:
            /// with data ["ABC","XYZ","ABD"] and "ab", the result is ["ABC","ABD",null] with Count
            /// 3.
            /// </summary>
            protected override FilterResults PerformFiltering(Java.Lang.ICharSequence constraint)
            {
                FilterResults filterResults = new FilterResults();

                if (constraint == null || constraint.Length() == 0)
                {
                    // An empty constraint restores the full captured list.
                    filterResults.Values = OriginalData;
                    filterResults.Count = OriginalData.Length;
                }
                else {
                    // The result array keeps the original length. Matches are packed at the front
                    // and the remaining slots stay null.
                    string[] originalData2 = new string[originalData.Length];
                    int pos = 0;
                    foreach(string s in originalData)
                    {
                        if(s.ToUpperInvariant().StartsWith(constraint.ToString().ToUpperInvariant()))
                        {
                            originalData2[pos] = s;
                            pos++;
                        }
                    }

                    filterResults.Values = originalData2;
                    filterResults.Count = originalData2.Length;
                }

                return filterResults;
            }

            protected override void PublishResults(Java.Lang.ICharSequence constraint, FilterResults results)
            {
                // Count is zero only when the captured list is empty, since results keep its
                // length. In that case the adapter is marked invalid instead of being given new
                // items.
                if (results.Count == 0)
                {
                    SAdapter.NotifyDataSetInvalidated();
                }
                else {
                    // Replaces the visible items with the filtered array, null padding included.
                    SAdapter.OriginalItems = (string[])results.Values;
                    SAdapter.NotifyDataSetChanged();
                }
            }
        }
    }
}
