/*
 * Shows cabs of the type given in the "cabsType" argument, fetching as soon as the view is created
 * and again from the floating refresh button or the refresh menu item. findCabsResultAsync sends
 * the lower-cased type through processCall, drops entries with a negative eta, and fills the
 * RecyclerView from either categories or products. openApp launches the installed cab app when the
 * package manager has a launch intent for it, and otherwise opens its store page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Locations;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Provider;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V7.Widget;

using RailApp.Droid.Fragments.Utility;
using RailApp.Services;
using RailApp.Helpers;

using Newtonsoft.Json;

namespace RailApp.Droid.Fragments.Cabs
{
    public class CabsFragmentStation : Android.Support.V4.App.Fragment
    {
        private View fragmentView;
        string cabType;
        CabResponse cabResponseData;
        private RecyclerView recyclerView;
        TextView address;
        Button btnOpenapp;
        ImageView cabTypeImgView;
        TextView cabNameText;
        FloatingActionButton refreshCab;

        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle)
        {
            CabsFragmentStation fragment = new CabsFragmentStation();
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

            // The inflated view is kept in fragmentView, so the widget lookups run only on the
            // first view creation.
            if (fragmentView == null)
            {
                fragmentView = inflater.Inflate(Resource.Layout.cabsStationLayout, null);
                recyclerView = (RecyclerView)fragmentView.FindViewById(Resource.Id.rvCabsListing);
                address = (TextView)fragmentView.FindViewById(Resource.Id.address);
                btnOpenapp = (Button)fragmentView.FindViewById(Resource.Id.btnOpenapp);
                cabTypeImgView = (ImageView)fragmentView.FindViewById(Resource.Id.uberTypeImgView);
                cabNameText = (TextView)fragmentView.FindViewById(Resource.Id.uberTypeName);
                refreshCab = (FloatingActionButton)fragmentView.FindViewById(Resource.Id.fab_charts);

                btnOpenapp.Click += (sender, e) =>
                {
                    openApp(cabType);
                };

                // The floating button and the refreshCab menu item both rerun the same fetch.
                refreshCab.Click += (o, e) =>
                {
                    findCabsResultAsync();
                };
            }

            Bundle tmpBundle = Arguments;
            if (tmpBundle != null)
            {
                // cabType must be non-null, because findCabsResultAsync lowercases it. It is read
                // here before the first fetch below.
                cabType = tmpBundle.GetString("cabsType");
            }
            setCabIcon(cabType);
            // Every view creation starts a fetch, so returning to this fragment reloads the list.
            findCabsResultAsync();
            return fragmentView;
        }

        //API call
        private async void findCabsResultAsync()
        {
            // Shows the shared MainActivity progress bar for the request; the end of the method
            // hides it.
            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.activityIndicator).Visibility = ViewStates.Visible;
            // The request carries only the lower-cased cab type, so "Uber" is sent as "uber".
            string content = await processCall((int)DataFetch.CabsFetchStationData, cabType.ToLower());
            if (content != "")
            {
                cabResponseData = JsonConvert.DeserializeObject<CabResponse>(content);
                if (cabResponseData.Status)
                {
                    if (cabResponseData != null)
                    {
                        if (cabResponseData.Address != "")
                        {
                            address.Text = cabResponseData.Address;
                            address.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            address.Visibility = ViewStates.Gone;
                        }

                        // categories takes precedence over products. When both are null, the
                        // previous list remains.
                        if (cabResponseData.Data.categories != null)
                        {
                            // Entries with a negative eta are dropped before display, so etas 3,
                            // -1, 7 leave 3 and 7. The filtered list is also written back into
                            // cabResponseData.
                            cabResponseData.Data.categories = cabResponseData.Data.categories.Where(x => x.eta >= 0).ToList();
                            setOlaCabsListData(cabResponseData.Data.categories);
                        }
                        else if (cabResponseData.Data.products != null)
                        {
                            cabResponseData.Data.products = cabResponseData.Data.products.Where(x => x.eta >= 0).ToList();
                            setUberCabsListData(cabResponseData.Data.products);
                        }
                    }
                }
                else
                {
                    NativeHelper.ShowToast(cabResponseData.Message);
                }
            }
            else
            {
                // Resources needs the fragment to be attached, so the error toast is skipped when
                // the fetch finishes after the fragment was removed.
                if (IsAdded)
                    NativeHelper.ShowToast(Resources.GetString(Resource.String.msg_data_fetch_error));
            }
            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.activityIndicator).Visibility = ViewStates.Gone;
        }

        private async System.Threading.Tasks.Task<string> processCall(int mode, string data)
        {
            // The blocking call runs on a pool thread, and ConfigureAwait(true) brings the
            // continuation back to the UI context for the view updates that follow.
            string content = await Task.Run(() => { return Helpers.Process.Data(mode, data); }).ConfigureAwait(true);
            return content;
        }

        private void setOlaCabsListData(List<CabCategory> cabData)
        {
            // Each call builds a new layout manager and adapter, replacing any list shown before.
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

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater menuInflater)
        {
            base.OnCreateOptionsMenu(menu, menuInflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.nav_back)
            {
                // Going back is posted to the UI thread through MainActivity.goBack.
                MainActivity.Current.RunOnUiThread(() =>
                {
                    MainActivity.goBack(MainActivity.Current);
                });
                return true;
            }
            else if (item.ItemId == Resource.Id.refreshCab)
            {
                findCabsResultAsync();
                return true;
            }

            // Any other item falls through to the base handling.
            return base.OnOptionsItemSelected(item);
        }

        //Open App
        private void openApp(string type)
        {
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
                    // Prefers launching the installed app. GetLaunchIntentForPackage gives null
                    // when no launchable package has that name, and the market-scheme store page
                    // is used instead.
                    intent = MainActivity.Current.PackageManager.GetLaunchIntentForPackage(aapPkg);
                    if (intent == null)
                    {
                        intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + aapPkg));
                    }
                }
                catch (ActivityNotFoundException)
                {
                    // The lookup above does not throw this; the https store link is used when
                    // StartActivity below throws ActivityNotFoundException.
                    intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=" + aapPkg));
                }
            }

            try
            {
                StartActivity(intent);
            }
            catch (ActivityNotFoundException)
            {
                StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=" + aapPkg)));
            }
        }

        //Set Icon Image
        private void setCabIcon(string type)
        {
            // The comparison is case-sensitive and matches only "ola" and "Uber". Other spellings
            // keep the layout's default image, while the label still shows the raw type.
            cabNameText.Text = type + " Cabs";
            if (type == "ola")
            {
                cabTypeImgView.SetImageResource(Resource.Drawable.ola);
            }
            else if (type == "Uber")
            {
                cabTypeImgView.SetImageResource(Resource.Drawable.uber);
            }
        }
    }
}
