/*
 * Fills the route detail tab of MetroResultTabsFragment: a header with fare, travel time, stop
 * count, interchanges and an optional concession fare, and a list of the route's stops. The
 * MetroDatum comes as JSON under SearchMetroRoute in the arguments. SetHeaderData fills the header
 * views, and setAdapterData hands the same object to MetroStationRouteDetailAdapter for the stop
 * list.
 */
using System;
using System.Linq;
using System.Text;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using RailApp.Services;
using Newtonsoft.Json;

namespace RailApp.Droid.Fragments.Metro
{
    public class MetroStationRouteDetail : Android.Support.V4.App.Fragment
    {
        View fragmentView;
        RecyclerView stattionDetailListView;
        TextView rupeeTextView;
        TextView minTextView;
        TextView interchangeTextView;
        TextView StationTextView;
        TextView interchangeView;
        TextView concTextView;
        TextView concview;
        ImageView rupee;
        LinearLayout con_mainView;
        MetroDatum Data;

        //passing Bundle to Activity
        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle)
        {
            MetroStationRouteDetail fragment = new MetroStationRouteDetail();
            if ((bundle != null))
                fragment.Arguments = bundle;
            return fragment;
        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Views are found once and reused when the fragment's view is created again.
            if (fragmentView == null)
            {
                fragmentView = inflater.Inflate(Resource.Layout.metro_routedetail_main, null);
                stattionDetailListView = (RecyclerView)fragmentView.FindViewById(Resource.Id.stationDetail_Listview);
                rupeeTextView = (TextView)fragmentView.FindViewById(Resource.Id.text_rupee);
                minTextView = (TextView)fragmentView.FindViewById(Resource.Id.text_min);
                interchangeTextView = (TextView)fragmentView.FindViewById(Resource.Id.text_interChnage);
                StationTextView = (TextView)fragmentView.FindViewById(Resource.Id.text_Station);
                interchangeView = (TextView)fragmentView.FindViewById(Resource.Id.view_summary8);
                concTextView = (TextView)fragmentView.FindViewById(Resource.Id.constTextVeiw);
                concview = (TextView)fragmentView.FindViewById(Resource.Id.view_summary12);
                rupee = (ImageView)fragmentView.FindViewById(Resource.Id.rupee);
                con_mainView = (LinearLayout)fragmentView.FindViewById(Resource.Id.constview);
            }

            //setting data for metro route detail
            interchangeTextView.Visibility = ViewStates.Gone;
            interchangeView.Visibility = ViewStates.Gone;

            //getting data from bundle
            Bundle bundle = Arguments;
            if (bundle != null)
            {
                Data = JsonConvert.DeserializeObject<Services.MetroDatum>(bundle.GetString("SearchMetroRoute"));
                // Header and list are both filled only when the route parses.
                if (Data != null)
                {
                    SetHeaderData(Data);
                    setAdapterData(Data);
                }
            }

            //Title changes according to the source and destination
            var toolbar = MainActivity.Current.FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            if (toolbar != null)
            {
                MainActivity.Current.SetSupportActionBar(toolbar);
                toolbar.SetBackgroundColor(Android.Graphics.Color.ParseColor("#125073"));
                // Sets the same first-to-last-stop title as the parent tabs fragment.
                MainActivity.Current.SupportActionBar.Title = Data.Route[0].StopName + " to " + Data.Route[Data.Route.Count - 1].StopName;
                MainActivity.Current.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            }
            return fragmentView;

        }

        //basic Adapter data for recyclerview
        private void setAdapterData(MetroDatum MetroData)
        {
            Android.Support.V7.Widget.RecyclerView.LayoutManager layoutManager = new Android.Support.V7.Widget.LinearLayoutManager(Context, Android.Support.V7.Widget.LinearLayoutManager.Vertical, false);
            stattionDetailListView.SetLayoutManager(layoutManager);
            MetroStationRouteDetailAdapter adapter = new MetroStationRouteDetailAdapter(MainActivity.Current, MetroData);
            stattionDetailListView.SetAdapter(adapter);
        }

        //Binding data to views
        private void SetHeaderData(MetroDatum Data)
        {
            // Fare and time are shown as plain numbers converted to text.
            rupeeTextView.Text = Convert.ToString(Data.TotalFare);
            minTextView.Text = Convert.ToString(Data.time);
            //Binding Data to the float type interchange
            if (Data.Junctions != 0)
            {
                // A non-zero junction count shows the count and its label, so 2 shows "2"; zero
                // hides both.
                interchangeTextView.Text = Convert.ToString(Data.Junctions);
                interchangeTextView.Visibility = ViewStates.Visible;
                interchangeView.Visibility = ViewStates.Visible;
            }
            else
            {
                interchangeTextView.Visibility = ViewStates.Gone;
                interchangeView.Visibility = ViewStates.Gone;
            }
            StationTextView.Text = Convert.ToString(Data.Stops);
            // The concession row appears only for a concession fare of 1 or more. Below that its
            // views keep the visibility set in the layout, so 0 leaves them as inflated.
            if (Data.ConcFare >= 1)
            {
                con_mainView.Visibility = ViewStates.Visible;
                rupee.Visibility = ViewStates.Visible;
                concview.Visibility = ViewStates.Visible;
                concTextView.Visibility = ViewStates.Visible;
                concTextView.Text = Convert.ToString(Data.ConcFare);
            }
        }
    }
}
