/*
 * Shows a station list for the train number passed in Arguments as "trno". populate first sends a
 * fixed FindTrainInfo query through Process.Data with mode 160, and its first result is used only
 * when trno is empty. It then fetches that train's data with mode 65, strips edge commas with
 * trimSourceCommas and hands the list to LiveStatusGPSAdaper. All of these calls run synchronously
 * inside OnViewCreated.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Support.V7.Widget;
using Newtonsoft.Json;
using RailApp.Services;
using Android.Graphics;
using RailApp.Helpers;
using Fragment = Android.Support.V4.App.Fragment;

namespace RailApp.Droid.Fragments.LiveStatus
{
    public class LiveStatusGPSFragment : Fragment
    {
        RecyclerView recyclerview;
        RecyclerView.LayoutManager recyclerview_layoutmanger;
        RecyclerView.Adapter recyclerview_adapter;
        Context cntx;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        public static Fragment newInstance(Bundle bundle)
        {
            LiveStatusGPSFragment fragment = new LiveStatusGPSFragment();

            if (bundle != null)
            {
                fragment.Arguments = bundle;
            }

            return fragment;
        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);

            cntx = context;
        }

        /// <summary>
        /// Sets a fixed title, hides the activity progress bar and, when the toolbar exists, makes
        /// it the action bar with an up button.
        /// </summary>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            MainActivity.Current.Title = "Live Status - GPS";

            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressbarmain).Visibility = ViewStates.Gone;

            Android.Support.V7.Widget.Toolbar toolbar = MainActivity.Current.FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbargeneralsettings);
            if (toolbar != null)
            {
                toolbar.SetBackgroundColor(Color.ParseColor("#125073"));
                MainActivity.Current.SetSupportActionBar(toolbar);
                MainActivity.Current.SupportActionBar.Title = MainActivity.Current.Title;
                MainActivity.Current.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            }
            // A missing "trno" gives null, and num.Equals in populate then throws.
            string tnum = Arguments.GetString("trno");
            populate(tnum, view);
        }

        private void populate(string num, View view)
        {
            string find_train = JsonConvert.SerializeObject(new FindTrainInfo() { classopt = "ZZ", From = "New Delhi-NDLS", To = "Mumbai - All Stations", dstn_stncode = "BCT", src_stncode = "NDLS" });

            var all = Process.Data(160, find_train);

            // The Data part of ResultData is serialized again and parsed as a list of
            // searchTrainResponse, turning its untyped shape into the typed list.
            List<searchTrainResponse> responseTrains = JsonConvert.DeserializeObject<List<searchTrainResponse>>(JsonConvert.SerializeObject((JsonConvert.DeserializeObject<ResultData>(all).Data)));

            string data = "";
            if (num.Equals(""))
            {
                data = Process.Data(65, responseTrains[0].TrainNumber);
            }
            else
            {
                data = Process.Data(65, num);
            }

            List<LiveStatusResponse> results = trimSourceCommas(JsonConvert.DeserializeObject<List<LiveStatusResponse>>(data));

            recyclerview = view.FindViewById<RecyclerView>(Resource.Id.recyclerview);
            recyclerview_layoutmanger = new LinearLayoutManager(cntx, LinearLayoutManager.Vertical, false);
            recyclerview.SetLayoutManager(recyclerview_layoutmanger);
            recyclerview_adapter = new LiveStatusGPSAdaper(results);
            recyclerview.SetAdapter(recyclerview_adapter);
        }
        /// <summary>
        /// Strips one leading and one trailing comma from the first response's TrainSRC, so the
        /// adapter's comma count matches the stations.
        /// </summary>
        private List<LiveStatusResponse> trimSourceCommas(List<LiveStatusResponse> ls)
        {
            if (ls[0].TrainSRC[0] == ',')
            {
                ls[0].TrainSRC = ls[0].TrainSRC.Substring(1, ls[0].TrainSRC.Length - 1);
            }

            if (ls[0].TrainSRC[ls[0].TrainSRC.Length - 1] == ',')
            {
                ls[0].TrainSRC = ls[0].TrainSRC.Substring(0, ls[0].TrainSRC.Length - 1);
            }
            return ls;
        }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
        // Inflated with no parent root, so the layout's root layout attributes are not resolved
        // against a container.
        View v = inflater.Inflate(Resource.Layout.livestatusgps, null);
        return v;
    }
}
}
