/*
 * Shows the detailed fare passed as JSON under "fare_data", in a list whose buttons lead on to the
 * train's route, seat availability or booking. The adapter reports taps through OnButtonClicked
 * with the clicked view, and the view's Id picks the destination. Each destination is a new
 * fragment built from a Bundle and opened with MainActivity.bringFragment.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Opengl;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using static Android.Webkit.WebStorage;
using Android.App;
using RailApp.Droid.Fragments.Adapters;
using RailApp.Helpers;
using Android.Support.V4.Util;
using Android.Media;
using Newtonsoft.Json;
using RailApp.Services;
using RailApp.Droid.Fragments.Utility;
using System.Threading.Tasks;
using RailApp.Droid.Fragments.Route;
using RailApp.Droid.Fragments.SeatAvailability;
using RailApp.Droid.Fragments.BookCancelTickets;

namespace RailApp.Droid.Fragments.FareEnquiry
{
    /// <summary>
    /// Registers itself with the adapter as click listener for the route, seat availability and
    /// booking buttons.
    /// </summary>
    public class FareEnquiryHistoryDetailed : Android.Support.V4.App.Fragment , FareEnquiryHistoryDetailedAdapter.IOnRecyclerButtonClick
    {
        View fragmentView;
        AppCompatActivity activity;
        RecyclerView FareHistoryDetailed;
        Helpers.FareEnquiryHistroy bundleData;
        FareData bundleDataSub;
        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            activity = (AppCompatActivity)context;
        }
        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle)
        {
            FareEnquiryHistoryDetailed fragment = new FareEnquiryHistoryDetailed();
            if (fragment != null)
            {
                fragment.Arguments = bundle;
            }
            return fragment;
        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The view is inflated only once, but the adapter is rebuilt from Arguments every time
            // OnCreateView runs, so coming back to this screen redraws the same fare.
            if (fragmentView == null)
            {
                fragmentView = inflater.Inflate(Resource.Layout.FareEnquiryHistoryDetailedLayout, null);
                FareHistoryDetailed = (RecyclerView)fragmentView.FindViewById(Resource.Id.FareHistoryDetailed);
            }
            Bundle extras = this.Arguments;
            if (extras != null)
            {
                bundleDataSub = JsonConvert.DeserializeObject<FareData>(extras.GetString("fare_data"));
                bundleData = JsonConvert.DeserializeObject<Helpers.FareEnquiryHistroy>(extras.GetString("fareHistoryResult", "null"));
                // A null FareData leaves the list empty, but the toolbar is still set.
                if (bundleDataSub != null)
                {
                    RecyclerView.LayoutManager layoutManager = new LinearLayoutManager(MainActivity.Current);
                    FareHistoryDetailed.SetLayoutManager(layoutManager);
                    FareEnquiryHistoryDetailedAdapter adap = new FareEnquiryHistoryDetailedAdapter(MainActivity.Current, bundleDataSub);
                    FareHistoryDetailed.SetAdapter(adap);
                    adap.SetOnRecyclerButtonClickListener(this);
                }

            }
            Android.Support.V7.Widget.Toolbar toolbar = MainActivity.Current.FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            if (toolbar != null)
            {
                MainActivity.Current.SetSupportActionBar(toolbar);
                toolbar.SetBackgroundColor(Color.ParseColor("#125073"));
                MainActivity.Current.SupportActionBar.Title = GetString(Resource.String.fareDetails);
                MainActivity.Current.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            }
            return fragmentView;
        }


        public void OnButtonClicked(View v, int position)
        {
            if (v.Id == Resource.Id.btn_Route)
            {
                // The route lookup is not awaited; only the train number taken from TrainNumber is
                // sent.
                getTrainRouteAsync(GetTrainNameNumber.getTrainNumberFromTrainFullName(bundleDataSub.TrainNumber));
            }
            else if (v.Id == Resource.Id.SeatAvailabilityBtn)
            {
                // Rebuilds the train object for the seat availability screen under the same
                // "findTrainResultTrainListObject" key that FareEnquiryCalendar reads. The source
                // and destination codes are copied into both pairs of fields.
                SearchTrainData data = new SearchTrainData();
                data.TrainNumber = GetTrainNameNumber.getTrainNumberFromTrainFullName(bundleData.train);
                data.TrainName = bundleData.train;
                data.From = bundleData.from_code;
                data.To = bundleData.to_code;
                data.RunsOn = bundleData.runsday;
                data.SourceStationCode = bundleData.from_code;
                data.DestinationStationCode = bundleData.to_code;
                data.Runsday = bundleData.runsday;
                if (bundleData.coach != "")
                {
                    // The last piece after splitting is always dropped, so a trailing comma is
                    // expected: "SL,3A," gives SL and 3A, while "SL,3A" gives only SL.
                    string[] tempArray = bundleData.coach.Split(',');
                    List<SearchTrainClassList> tempList = new List<SearchTrainClassList>();
                    for (int j = 0; j < tempArray.Length - 1; j++)
                    {
                        SearchTrainClassList tempObj = new SearchTrainClassList();
                        tempObj.TrainAvailableClasses = tempArray[j];
                        tempList.Add(tempObj);
                    }
                    data.ClassList = tempList;
                }
                MainActivity.Current.RunOnUiThread(() =>
                {
                    Bundle bndl = new Bundle();
                    string newList = JsonConvert.SerializeObject(data);
                    bndl.PutString("findTrainResultTrainListObject", newList);
                    MainActivity.bringFragment(MainActivity.Current, SeatAvailabilityCalendarFragment.newInstance(bndl), true);
                });
            }
            else if (v.Id == Resource.Id.bookNow)
            {
                // Booking starts from the login screen with no arguments.
                MainActivity.Current.RunOnUiThread(() =>
                {
                    MainActivity.bringFragment(MainActivity.Current, BookTicketLogin.newInstance(null), true);
                });
            }

        }

        private async Task getTrainRouteAsync(string trainNumber)
        {
            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.fabProgressBar).Visibility = ViewStates.Visible;
            // Mode 156 returns the route as JSON, which is passed on unparsed under "route_data".
            // The progress bar shown above is not hidden in this method.
            string routeJsonStr = await NativeHelper.processCall(156, trainNumber);
            Bundle bndl = new Bundle();
            bndl.PutString("route_data", routeJsonStr);
            MainActivity.bringFragment(MainActivity.Current, RouteResultList.newInstance(bndl), true);
        }

        private async Task<string> processCall(int mode, string data)
        {
            // Runs the blocking Process.Data on a pool thread and resumes on the captured context.
            var result = await Task.Run(() => RailApp.Helpers.Process.Data(mode, data)).ConfigureAwait(true);
            return result;
        }
    }
}
