/*
 * Fetches the cab offers for the "cabsType" argument and shows them in two lists, one of
 * CabCategory and one of CabProduct. OnCreateView inflates the layout once, wires the refresh
 * button and starts findCabsResultAsync. That method shows the activity's progress bar, runs
 * RailApp.Helpers.Process.Data with mode 222 and the lower-cased cab type on a worker thread, and
 * parses the returned JSON into CabResponse. Entries with a negative eta are dropped before each
 * list gets a new OlaCabsListingAdapter or UberCabsListingAdapter. The refresh button and the
 * action_refresh menu item both repeat the same fetch.
 */
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Android.Support.Design.Widget;
using Newtonsoft.Json;
using RailApp.Helpers;
using RailApp.Services;
using Square.Picasso;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace RailApp.Droid.Fragments.Cabs
{
    public class OlaUberFragment : Android.Support.V4.App.Fragment
    {
        View fragmentView;
        string cabType;
        CabResponse cabResponseData;
        RecyclerView recyclerView, recyclerView1;
        LinearLayout olaView, uberView;
        TextView address;
        LinearLayout cabsTypeLayout;

        FloatingActionButton refresh_ola_uber;
        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle)
        {
           Android.Support.V4.App.Fragment fragment = new OlaUberFragment();
            if (bundle != null)
                fragment.Arguments = bundle;
            return fragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Needed so the fragment takes part in the options menu and OnOptionsItemSelected
            // receives the refresh item.
            HasOptionsMenu = true;
        }

        public override View OnCreateView(LayoutInflater inflater, Android.Views.ViewGroup container, Bundle savedInstanceState)
        {
            // The view and its child references are cached, so later OnCreateView calls on this
            // instance reuse them.
            if (fragmentView == null)
            {
                fragmentView = inflater.Inflate(Resource.Layout.cab_ola_uber_list, null);
                recyclerView = (RecyclerView)fragmentView.FindViewById(Resource.Id.ola_date);
                recyclerView1 = (RecyclerView)fragmentView.FindViewById(Resource.Id.uber_date);
                olaView =(LinearLayout)fragmentView.FindViewById(Resource.Id.ola_view);
                uberView = (LinearLayout)fragmentView.FindViewById(Resource.Id.uber_view);
                address = (TextView)fragmentView.FindViewById(Resource.Id.location_address);
                cabsTypeLayout = (LinearLayout)fragmentView.FindViewById(Resource.Id.cabs_type_layout);

                refresh_ola_uber = (FloatingActionButton)fragmentView.FindViewById(Resource.Id.refresh_ola_uber);

                // Each tap reruns the whole fetch and rebuilds both lists with fresh adapters.
                refresh_ola_uber.Click += delegate
                {
                    findCabsResultAsync();
                };
            }

            Bundle args = Arguments;
            if (args != null)
            {
                cabType = (args.GetString("cabsType"));
            }

            // Starts the first load every time the view is created.
            findCabsResultAsync();
            return fragmentView;
        }


        /// <summary>
        /// After the await, execution resumes on the UI thread because processCall keeps the
        /// captured context, so views are touched directly below.
        /// </summary>
        private async void findCabsResultAsync()
        {
            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBar).Visibility = ViewStates.Visible;
            // cabType comes from the bundle and is lower-cased before sending, so the argument
            // must be present.
            string resultCode = await processCall(222, cabType.ToLower());
            // Parsing and UI updates are skipped when the result is empty or the literal "Error",
            // or when the fragment is no longer added to its activity by the time the call
            // returns.
            if (!string.IsNullOrEmpty(resultCode) && resultCode != "Error" && IsAdded)
            {
                cabResponseData = JsonConvert.DeserializeObject<CabResponse>(resultCode);
                if (cabResponseData.Status)
                {
                    if (cabResponseData != null)
                    {
                        // A non-empty address is shown above the lists; an empty one hides the
                        // address view.
                        if(cabResponseData.Address != "")
                        {
                            address.Text = cabResponseData.Address;
                            address.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            address.Visibility = ViewStates.Gone;
                        }
                        if (cabResponseData.Data.categories != null || cabResponseData.Data.products != null)
                        {
                            if (cabResponseData.Data.categories != null)
                            {
                                // Example: etas 3, -1 and 7 keep only 3 and 7. The filtered list
                                // is stored back into the response before it is bound.
                                cabResponseData.Data.categories = cabResponseData.Data.categories.Where(x => x.eta >= 0).ToList();
                                setOlaCabsListData(cabResponseData.Data.categories);
                                olaView.Visibility = ViewStates.Visible;
                            }

                            // Products are shown whenever they are non-null, independent of
                            // categories.
                            if (cabResponseData.Data.products != null)
                            {
                                cabResponseData.Data.products = cabResponseData.Data.products.Where(x => x.eta >= 0).ToList();
                                setUberCabsListData(cabResponseData.Data.products);
                                uberView.Visibility =ViewStates.Visible;
                            }
                        }
                        else
                        {
                            // With neither categories nor products, the whole cab type layout is hidden.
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
                    // A response whose Status is false shows the generic no-data toast.
                    NativeHelper.ShowToast(GetString(Resource.String.nodatatxt));
                }

            }

            // Hides the shared progress bar that was shown at the start of the fetch.
            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBar).Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Runs the blocking Process.Data call on a thread-pool thread. ConfigureAwait(true)
        /// returns to the caller's context so the result can update views.
        /// </summary>
        private async Task<string> processCall(int mode, string data)
        {
            return await Task.Run(

                () =>
                {
                    return RailApp.Helpers.Process.Data(mode, data);
                }).ConfigureAwait(true);
        }

        /// <summary>
        /// Each call creates a new layout manager and adapter, replacing whatever the first list
        /// showed before.
        /// </summary>
        private void setOlaCabsListData(List<CabCategory> cabData)
        { 
            // Setup your LayoutManager
            RecyclerView.LayoutManager mLayoutManager = new LinearLayoutManager(MainActivity.Current, LinearLayoutManager.Vertical, false);
            recyclerView.SetLayoutManager(mLayoutManager);

            // Create your Adapter
            OlaCabsListingAdapter mAdapter = new OlaCabsListingAdapter(MainActivity.Current, cabData);

            // Attach your Adapter to your RecyclerView
            recyclerView.SetAdapter(mAdapter);
        }

        /// <summary>
        /// Same as setOlaCabsListData but for the second list, using UberCabsListingAdapter.
        /// </summary>
        private void setUberCabsListData(List<CabProduct> cabData)
        {
            // Setup your LayoutManager
            RecyclerView.LayoutManager mLayoutManager = new LinearLayoutManager(MainActivity.Current, LinearLayoutManager.Vertical, false);
            recyclerView1.SetLayoutManager(mLayoutManager);


            // Create your Adapter
            UberCabsListingAdapter mAdapter = new UberCabsListingAdapter(MainActivity.Current, cabData);

            // Attach your Adapter to your RecyclerView
            recyclerView1.SetAdapter(mAdapter);
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater menuInflater)
        {
            base.OnCreateOptionsMenu(menu, menuInflater);
        }

        public override bool
            OnOptionsItemSelected(IMenuItem item)
        {
            // Only action_refresh is handled here; every other item goes to the base class.
            if (item.ItemId == Resource.Id.action_refresh)
            {
                findCabsResultAsync();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }
    }
}
