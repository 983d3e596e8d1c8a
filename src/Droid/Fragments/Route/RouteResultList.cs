/*
 * Shows a train's route as a list. It reads the route JSON from the arguments under "route_data"
 * and fills the header with the train number and name. It marks the run days and catering
 * services, then hands the route to a RecyclerView adapter. It also takes over the activity
 * toolbar and supplies an options menu whose items open a map of the same route or the live
 * running status. The parsed response is kept in res, which the live status action reads later, so
 * that action only has data after OnViewCreated has parsed it.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using RailApp.Droid.Fragments.LiveStatus;
using RailApp.Droid.Fragments.Utility;
using RailApp.Helpers;
using RailApp.Services;
using Toolbar = Android.Support.V7.Widget.Toolbar;
using ActionBar = Android.Support.V7.App.ActionBar;

namespace RailApp.Droid.Fragments.Route
{
    public class RouteResultList : Android.Support.V4.App.Fragment
    {
        bool chk = true;
        RecyclerView recyclerview;
        RecyclerView.LayoutManager recyclerview_layoutmanger;
        RecyclerView.Adapter recyclerview_adapter;
        Button clr;
        /// <summary>
        /// The parsed route, set in OnViewCreated and read by GoToLiveStatus; it stays null if view
        /// setup never reached parsing.
        /// </summary>
        RouteObjects res;
        Toolbar toolBar;
        AppCompatActivity appCompatActivity;
        ActionBar actionBar;
        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            // The host must be an AppCompatActivity, since the cast throws otherwise; it is used
            // to install the toolbar as the support action bar.
            appCompatActivity = (AppCompatActivity)context;
        }

        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle)
        {
            RouteResultList newFragment = new RouteResultList();
            if (bundle != null)
            {
                newFragment.Arguments = bundle;
            }
            return newFragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Without this flag, Android does not call this fragment's OnCreateOptionsMenu and
            // OnOptionsItemSelected.
            HasOptionsMenu = true;
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.result_list, container, false);


        }

        /// <summary>
        /// Sets up the shared activity chrome first and then the route content. Everything runs in
        /// one try block, so any failure, such as a missing view or unparsable arguments, is logged
        /// and leaves the screen partly filled.
        /// </summary>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            try
            {

                MainActivity.Current.Title = MainActivity.Current.Resources.GetString(Resource.String.route_details_title);
                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.pb1).Visibility = ViewStates.Gone;
                // The toolbar belongs to the activity. It is recoloured and registered again as
                // the support action bar so the title and the up arrow apply to this screen.
                toolBar = MainActivity.Current.FindViewById<Toolbar>(Resource.Id.toolbar);
                if (toolBar != null)
                {
                    toolBar.SetBackgroundColor(Android.Graphics.Color.ParseColor("#125073"));
                    appCompatActivity.SetSupportActionBar(toolBar);
                    actionBar = appCompatActivity.SupportActionBar;

                    actionBar.Title = MainActivity.Current.Resources.GetString(Resource.String.route_details_title);
                    actionBar.SetDisplayHomeAsUpEnabled(true);
                }

                FrameLayout framelayout = (FrameLayout)((Activity)MainActivity.Current).FindViewById(Resource.Id.fragment_container);
                if (framelayout != null)
                {
                    // Route content is filled only when the activity's fragment container already
                    // holds a child view; otherwise the list stays empty.
                    if (framelayout.ChildCount > 0)
                    {
                        if (framelayout.GetChildAt(framelayout.ChildCount - 1) != null)
                        {

                            string data = Arguments.GetString("route_data", "");
                            res = JsonConvert.DeserializeObject<RouteObjects>(Arguments.GetString("route_data", ""));
                            // SetupRunsday runs before anything else reads res because it strips
                            // quote marks from RunsOn in place. That cleaned value is what
                            // GoToLiveStatus later passes on.
                            SetupRunsday(view, res);
                            view.FindViewById<TextView>(Resource.Id.rs_train_name).Text = res.Data.TrainNumber + " " + res.Data.TrainName;
                            recyclerview = view.FindViewById<RecyclerView>(Resource.Id.recycler_list);
                            recyclerview_layoutmanger = new Android.Support.V7.Widget.LinearLayoutManager(Context, LinearLayoutManager.Vertical, false);
                            recyclerview.SetLayoutManager(recyclerview_layoutmanger);
                            // The adapter receives the whole response and reads its stop list
                            // itself.
                            recyclerview_adapter = new RouteListAdapter(Context, res);
                            recyclerview.SetAdapter(recyclerview_adapter);

                        }
                    }
                }
                view.ViewTreeObserver.AddOnGlobalLayoutListener(new AdmobKeyboardListener());
            }
            catch (Exception ex)
            {
                NativeHelper.LogException("RouteResult OnViewCreated", ex);
            }


        }


        /// <summary>
        /// Marks the seven run-day views and the three service icons. RunsOn is a comma-separated
        /// list whose first seven entries map, in order, to the view ids returned by
        /// NativeHelper.runsday(). An entry of exactly "N" gets the not-running background and
        /// anything else the running one. Example: "Y,N,Y,Y,Y,Y,Y" marks only the second day view
        /// as not running. With fewer than seven entries the day views keep their layout
        /// backgrounds. Without data or RunsOn, the whole extra info block is hidden.
        /// </summary>
        void SetupRunsday(View view, RouteObjects res)
        {
            if (res != null && res.Data != null && res.Data.RunsOn != null)
            {
                res.Data.RunsOn = res.Data.RunsOn.Replace("\"", "");
                int[] runsday = NativeHelper.runsday();
                string[] runsday_splitted = res.Data.RunsOn.Split(',');
                if (runsday_splitted.Length >= 7)
                {
                    for (int i = 0; i < 7; i++)
                    {
                        if (runsday_splitted[i].Equals("N"))
                        {
                            view.FindViewById<TextView>(runsday[i]).SetBackgroundResource(Resource.Drawable.not_runsday);
                        }
                        else
                        {
                            view.FindViewById<TextView>(runsday[i]).SetBackgroundResource(Resource.Drawable.runsday);
                        }
                    }
                }
                // Each service flag switches its icon only when it equals "1"; other values leave
                // the layout image. Pantry drives services_catering, BoardCatering drives
                // services_pantry and ECatering drives services_emicart.
                if (!string.IsNullOrEmpty(res.Data.Pantry))
                {
                    if (res.Data.Pantry.Equals("1"))
                    {
                        view.FindViewById<ImageView>(Resource.Id.services_catering).SetImageResource(Resource.Drawable.services_catering_yes);
                    }
                }
                if (!string.IsNullOrEmpty(res.Data.BoardCatering))
                {
                    if (res.Data.BoardCatering.Equals("1"))
                    {
                        view.FindViewById<ImageView>(Resource.Id.services_pantry).SetImageResource(Resource.Drawable.services_pante_yes);
                    }
                }
                if (!string.IsNullOrEmpty(res.Data.ECatering))
                {
                    if (res.Data.ECatering.Equals("1"))
                    {
                        view.FindViewById<ImageView>(Resource.Id.services_emicart).SetImageResource(Resource.Drawable.services_emicart_yes);
                    }
                }
            }
            else
            {
                ((Android.Widget.LinearLayout)view.FindViewById<LinearLayout>(Resource.Id.extra_info_container)).Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Runs the live status request on the thread pool for the given train and today's date
        /// formatted as dd-MM-yyyy; ConfigureAwait(true) resumes on the captured context.
        /// </summary>
        private async Task<string> LiveStatusCall(string trainNum)
        {

            return await Task.Run(() => LiveStatusHTTPCall.LiveStatusAsync(trainNum, DateTime.Today.ToString("dd-MM-yyyy"), "")).ConfigureAwait(true);
        }
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater menuInflater)
        {
            // Clearing first drops items already in the menu, so only the fragment_details items
            // show.
            menu.Clear();
            menuInflater.Inflate(Resource.Menu.fragment_details, menu);
            base.OnCreateOptionsMenu(menu, menuInflater);
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.action_livestatus)
            {
                GoToLiveStatus();
                return true;
            }
            else if (item.ItemId == Resource.Id.action_map)
            {
                // The map fragment receives this fragment's own Arguments, so it parses the same
                // "route_data" string.
                MainActivity.Current.RunOnUiThread(() => { MainActivity.bringFragment(MainActivity.Current, RouteMap.newInstance(Arguments), true); });
                return true;
            }



            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Copies the non-empty route fields into a PopularTrains object, removing "#" from the
        /// name. It then opens the live status screen with that object serialized under
        /// "train_info" and RunsOn under "runs_on". Nothing happens while res is null, and errors
        /// are logged together with the route data.
        /// </summary>
        private void GoToLiveStatus()
        {
            try
            {
                if (res != null)
                {
                    PopularTrains info = new PopularTrains();
                    if (!string.IsNullOrEmpty(res.Data.TrainNumber))
                    {
                        info.TrainNo = res.Data.TrainNumber;
                    }
                    if (!string.IsNullOrEmpty(res.Data.TrainName))
                    {
                        info.TrainName = res.Data.TrainName.Replace("#", "");
                    }
                    if (!string.IsNullOrEmpty(res.Data.SourceStation))
                    {
                        info.Starts = res.Data.SourceStation;
                    }
                    if (!string.IsNullOrEmpty(res.Data.DestinationStation))
                    {
                        info.Ends = res.Data.DestinationStation;
                    }
                    if (!string.IsNullOrEmpty(res.Data.SourceStationCode))
                    {
                        info.SourceStationCode = res.Data.SourceStationCode;
                    }
                    if (!string.IsNullOrEmpty(res.Data.DestinationStationCode))
                    {
                        info.DestinationStationCode = res.Data.DestinationStationCode;
                    }
                    if (!string.IsNullOrEmpty(res.Data.RunsOn))
                    {
                        info.RunsOn = res.Data.RunsOn;
                    }
                    Bundle b = new Bundle();
                    b.PutString("train_info", JsonConvert.SerializeObject(info));
                    b.PutString("runs_on", res.Data.RunsOn);
                    MainActivity.Current.RunOnUiThread(() =>
                            {

                                MainActivity.bringFragment(MainActivity.Current, LiveStatusFragment.newInstance(b), true);
                            });

                }
            }
            catch (Exception ex)
            {
                NativeHelper.LogException("RouteResultList GotoLiveStatus-->" + JsonConvert.SerializeObject(res.Data), ex);
            }
        }


    }
}
