/*
 * Lists the alternative routes of one metro search and opens the chosen route's detail tabs. The
 * arguments carry the whole search result as JSON under findtrainresult. When it parses and its
 * Status is true, MetroTrainRouteAdapter shows one row per MetroDatum. A tap serializes the
 * MetroDatum at that position under SearchMetroRoute and hands it to MetroResultTabsFragment.
 */
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Newtonsoft.Json;
namespace RailApp.Droid.Fragments.Metro
{   
    public class MetroRouteFragment : Android.Support.V4.App.Fragment, MetroTrainRouteAdapter.IOnRecyclerItemClick
    {
        View fragmentView;
        AppCompatActivity activity;
        RecyclerView MetroRouteList;
        /// <summary>
        /// Kept after OnCreateView so OnItemClicked can look up the tapped route by position.
        /// </summary>
        RailApp.Services.MetroRootObject metroRootObject;

        //passing Bundle to Activity
        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle)
        {
            MetroRouteFragment fragment = new MetroRouteFragment();
            if ((bundle != null))
                fragment.Arguments = bundle;
            return fragment;
        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            activity = (AppCompatActivity)context;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (fragmentView == null)
            {
                fragmentView = inflater.Inflate(Resource.Layout.metro_staion_route, null);
                MetroRouteList = (RecyclerView)fragmentView.FindViewById(Resource.Id.routelist);
            }

            //getting data from bundle
            Bundle bundle = Arguments;
            if (bundle != null)
            {
                    metroRootObject = JsonConvert.DeserializeObject<Services.MetroRootObject>(bundle.GetString("findtrainresult"));
                if (metroRootObject != null)
                {
                    // A result with Status false, or one that does not parse, leaves the list
                    // without an adapter.
                    if (metroRootObject.Status == true)
                    {
                        setAdapterData(metroRootObject);
                    }
                }
            }


            //Title changes according to the source and destination
            var toolbar = MainActivity.Current.FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            if (toolbar != null)
            {
                MainActivity.Current.SetSupportActionBar(toolbar);
                toolbar.SetBackgroundColor(Android.Graphics.Color.ParseColor("#125073"));
                // The title uses the first route in Data, from its first stop to its last.
                if (metroRootObject != null && metroRootObject.Data != null && metroRootObject.Data.Any()
                    && metroRootObject.Data[0].Route != null && metroRootObject.Data[0].Route.Count > 0)
                    MainActivity.Current.SupportActionBar.Title = metroRootObject.Data[0].Route[0].StopName + " to " + metroRootObject.Data[0].Route[metroRootObject.Data[0].Route.Count - 1].StopName;
                MainActivity.Current.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            }

            return fragmentView;
        }

        public void OnItemClicked(int position)
        {            
            // position indexes metroRootObject.Data, the same list the adapter was built from.
            string selectedMetroRoute = JsonConvert.SerializeObject(metroRootObject.Data[position]);
            Bundle bundleData = new Bundle();
            bundleData.PutString("SearchMetroRoute", selectedMetroRoute);
            MainActivity.Current.RunOnUiThread(() =>
            {
                MainActivity.bringFragment(MainActivity.Current, MetroResultTabsFragment.newInstance(bundleData));
            });           
        }

        //Data for adapter from response
        private void setAdapterData(RailApp.Services.MetroRootObject MetroRootData)
        {
            Android.Support.V7.Widget.RecyclerView.LayoutManager layoutManager = new Android.Support.V7.Widget.LinearLayoutManager(Context, Android.Support.V7.Widget.LinearLayoutManager.Vertical, false);
            MetroRouteList.SetLayoutManager(layoutManager);
            MetroTrainRouteAdapter adapter = new MetroTrainRouteAdapter(MainActivity.Current, MetroRootData);
            MetroRouteList.SetAdapter(adapter);
            // This fragment is the row click listener, which leads to OnItemClicked.
            adapter.SetOnRecyclerItemClickListener(this);
        }
    }
}
