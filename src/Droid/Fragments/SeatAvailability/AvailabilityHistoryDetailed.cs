  /*
   * Shows one saved seat-availability lookup by reading a JSON string from the fragment arguments,
   * deserializing it twice (the outer record, then its embedded data string), filling the header
   * labels and a RecyclerView with one row per travel date. The inflated view and its click
   * handlers are built once and kept in fields, so later calls to OnCreateView only redo the
   * toolbar setup. The route, fare and booking buttons each open another fragment through
   * MainActivity.bringFragment, passing their data as JSON strings in a Bundle. The options menu
   * adds share, which sends the deserialized availability data to a share dialog, and home, which
   * returns to the first screen.
   */
  using System;
using System.Collections.Generic;

using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

using AndroidFragment = Android.Support.V4.App.Fragment;
using Newtonsoft.Json;
using RailApp.Droid.Fragments.BookCancelTickets;
using RailApp.Droid.Fragments.FareEnquiry;
using RailApp.Droid.Fragments.Route;
using RailApp.Helpers;
using RailApp.Services;
using RailApp.Droid.Fragments.Utility;
using Android.Graphics;

namespace RailApp.Droid.Fragments.SeatAvailability
{
    /// <summary>
    /// The fields below are filled in OnCreateView and read later by the click handlers and the
    /// share menu item.
    /// </summary>
    public class AvailabilityHistoryDetailed : AndroidFragment
    {
        


        View fragmentView;
        public AppCompatActivity activity;

        RailApp.Helpers.SeatAvailability bundleData;
        SeatCalData seatCalData;

        TextView from, to, trainNumber;
        RecyclerView availabilityList;
        LinearLayout trainRoute;
        LinearLayout getFare;
        LinearLayout bookTicket;

        /// <summary>
        /// The cast throws InvalidCastException if the host is not an AppCompatActivity;
        /// HasOptionsMenu must be set for OnCreateOptionsMenu to be called for this fragment.
        /// </summary>
        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            this.activity = (AppCompatActivity)context;
            HasOptionsMenu = true;


        }

        /// <summary>
        /// A null bundle leaves Arguments unset, and OnCreateView then skips loading any
        /// availability data.
        /// </summary>
        public static AndroidFragment newInstance(Bundle bundle)
        {
            var fragment = new AvailabilityHistoryDetailed();
            if (bundle != null)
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
            // The view is inflated only the first time; when the fragment returns from the back
            // stack the cached view is reused, so the click handlers below are attached only once.
            if (this.fragmentView == null)
            {
                this.fragmentView = inflater.Inflate(Resource.Layout.layout_availability_history_detailed, null);
                from = (TextView)fragmentView.FindViewById(Resource.Id.availability_history_detailed_from);
                to = (TextView)fragmentView.FindViewById(Resource.Id.availability_history_detailed_to);
                trainNumber = (TextView)fragmentView.FindViewById(Resource.Id.availability_history_detailed_train_number);
                availabilityList = (RecyclerView)fragmentView.FindViewById(Resource.Id.availability_history_detailed_list);
                bookTicket = (LinearLayout)fragmentView.FindViewById(Resource.Id.bookTicketLayout);
                trainRoute = (LinearLayout)fragmentView.FindViewById(Resource.Id.availability_history_detailed_train_route);
                getFare = (LinearLayout)fragmentView.FindViewById(Resource.Id.availability_history_detailed_train_gif);
                var bundle = Arguments;

                if (bundle != null)
                {
                    // The outer record is read from the "seatHistoryResult" string, and its data
                    // member is itself a JSON string that is deserialized a second time into
                    // SeatCalData.
                    bundleData = JsonConvert.DeserializeObject<RailApp.Helpers.SeatAvailability>(
                                       bundle.GetString("seatHistoryResult"));
                    seatCalData = JsonConvert.DeserializeObject<SeatCalData>(bundleData.data);
                    // The labels and the list are filled only when the per-date list is present;
                    // otherwise they keep the layout's defaults.
                    if (seatCalData.availabilityListObjects != null)
                    {
                        trainNumber.Text = seatCalData.TrainNumber;
                        from.Text = seatCalData.Source;
                        to.Text = seatCalData.Destination;
                        RecyclerView.LayoutManager layoutManager = new LinearLayoutManager(MainActivity.Current, LinearLayoutManager.Vertical, false);
                        availabilityList.SetLayoutManager(layoutManager);
                        // Every row shows the same class heading, ClassOne, next to its own date
                        // and status.
                        SeatHistoryDetailedAdapter adapter = new SeatHistoryDetailedAdapter(MainActivity.Current, seatCalData.availabilityListObjects, seatCalData.ClassOne);
                        availabilityList.SetAdapter(adapter);

                    }
                }


                // The progress bar is shown before the route lookup is awaited, and its result
                // string is handed unchanged to the route list under the key "route_data".
                trainRoute.Click += async (object sender, EventArgs e) =>
                {
                    MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progress).Visibility = ViewStates.Visible;
                    

                    // The train number is first extracted from the full train name stored in
                    // TrainNumber.
                    string routeData = await NativeHelper.processCall(156, GetTrainNameNumber.getTrainNumberFromTrainFullName(seatCalData.TrainNumber));
                    Bundle routeBundle = new Bundle();
                    routeBundle.PutString("route_data", routeData);
                    MainActivity.bringFragment(MainActivity.Current, RouteResultList.newInstance(routeBundle), true, null);
                };


                // Booking opens the login screen with no arguments, so nothing from this lookup is
                // passed on.
                bookTicket.Click += (sender, e) =>
                {
                    MainActivity.Current.RunOnUiThread(() => {

                        MainActivity.bringFragment(MainActivity.Current, BookTicketLogin.newInstance(null), true, null);

                    });






                };

                // Builds the fare-enquiry input from both deserialized objects: names and stations
                // come from seatCalData, while station codes, running days and coaches come from
                // bundleData.
                getFare.Click += (sender, e) =>
                {
                    var searchTrainData = new SearchTrainData();
                    searchTrainData.TrainNumber = GetTrainNameNumber.getTrainNumberFromTrainFullName((seatCalData.TrainNumber));
                    // TrainName gets the full stored name, while TrainNumber above gets only the
                    // number extracted from it.
                    searchTrainData.TrainName = (seatCalData.TrainNumber);
                    searchTrainData.From = (seatCalData.Source);
                    searchTrainData.To = (seatCalData.Destination);
                    searchTrainData.RunsOn = bundleData.train_runsday;
                    searchTrainData.SourceStationCode = bundleData.from_code;
                    searchTrainData.DestinationStationCode = bundleData.to_code;
                    searchTrainData.TrainAvailableClasses = bundleData.coach;

                    // The running days are copied into both RunsOn and Runsday.
                    searchTrainData.Runsday = bundleData.train_runsday; //Runs On
                    // When coach is null, ClassList is left unset and only the raw coach string
                    // travels in TrainAvailableClasses.
                    if (bundleData.coach != null)
                    {
                        // The coach string is split on commas into the class entries used by the
                        // fare calendar.
                        string[] traincl = bundleData.coach.Split(',');
                        List<SearchTrainClassList> stcl = new List<SearchTrainClassList>();
                        for (int i = 0; i < traincl.Length - 1; i++)
                        {
                            SearchTrainClassList sct = new SearchTrainClassList();
                            sct.TrainAvailableClasses = traincl[i];
                            stcl.Add(sct);
                        }
                        searchTrainData.ClassList = stcl;
                    }
                    var bndl = new Bundle();
                    // The fare calendar receives the whole object as JSON under the key
                    // "findTrainResultTrainListObject".
                    var msg = JsonConvert.SerializeObject(searchTrainData);
                    bndl.PutString("findTrainResultTrainListObject", msg);

                    MainActivity.Current.RunOnUiThread(() =>
                    {
                        MainActivity.bringFragment(MainActivity.Current, FareEnquiryCalendar.newInstance(bndl), true, null);
                    });


                };
            }

            // This runs on every OnCreateView, including reuse of the cached view, so the toolbar
            // colour, title and up button are restored whenever the fragment is shown again.
            var cToolbar = MainActivity.Current.FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);

            if (cToolbar != null)
            {
                MainActivity.Current.SetSupportActionBar(cToolbar);
                cToolbar.SetBackgroundColor(Color.ParseColor("#125073"));
                MainActivity.Current.SupportActionBar.Title = MainActivity.Current.GetString(Resource.String.common_my_trains);
                MainActivity.Current.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            }

            return fragmentView;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // Clearing first drops menu items added by other fragments, so only this fragment's
            // share and home items appear.
            menu.Clear();
            inflater.Inflate(Resource.Menu.final_swipe_menu, menu);
            base.OnCreateOptionsMenu(menu, inflater);
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Share serializes seatCalData, not the outer record, into "share_msg" and shows the
            // dialog with the tag "Share" through the activity's FragmentManager.
            if (item.ItemId == Resource.Id.menu_share)
            {
                var bndl = new Bundle();
                var msg = JsonConvert.SerializeObject(seatCalData);
                bndl.PutString("share_msg", msg);

                var transaction = ShareFragmentSeatAvailability.NewInstance(bndl);
                transaction.Show(MainActivity.Current.FragmentManager, "Share");
                return true;
            }
            else if (item.ItemId == Resource.Id.menu_home)
            {
                // Home clears the navigation back to the first screen; both handled items return
                // true so the event stops here.
                MainActivity.Current.RunOnUiThread(() =>
                {
                    MainActivity.goBackToFirst(MainActivity.Current);
                });
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Binds each availability entry to one row; the list passed in is used directly, and the
        /// class heading is the same for every row.
        /// </summary>
        public class SeatHistoryDetailedAdapter : RecyclerView.Adapter
        {
            private Context context;
            private List<SeatAvailabilityListObject> seatStatusData;
            private string seatClass;

            public SeatHistoryDetailedAdapter(Context context, List<SeatAvailabilityListObject> seatStatusData, string seatClass)
            {
                this.context = context;
                this.seatStatusData = seatStatusData;
                this.seatClass = seatClass;
            }



            public override int ItemCount
            {
                get
                {
                    // The adapter is only created when the list is non-null, so Count is not read
                    // on a null list from this fragment.
                    return seatStatusData.Count;
                }
            }
            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                MyView myHolder = holder as MyView;

                // Any exception while binding is logged under the tag "Exc", and that row keeps
                // whatever text it showed before.
                try
                {
                    myHolder.trainDepartureDate.Text = seatStatusData[position].TrainDateOfDeparture;
                    myHolder.trainStatus.Text = seatStatusData[position].TrainStatus;
                    myHolder.trainClassHeading.Text = seatClass;
                }
                catch (Exception ex)
                {
                    Android.Util.Log.Info("Exc", ex.ToString());
                }
            }

            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                // Inflating with the parent but attachToRoot false keeps the row's layout
                // parameters while leaving the attaching to the RecyclerView.
                View itemView = LayoutInflater.From(parent.Context).
                            Inflate(Resource.Layout.layout_track_coach_row_detail, parent, false);

                TextView trainDepartureDate = itemView.FindViewById<TextView>(Resource.Id.layout_track_coach_detail_train_date);
                TextView trainClassHeading = itemView.FindViewById<TextView>(Resource.Id.layout_track_coach_detail_train_class);
                TextView trainStatus = itemView.FindViewById<TextView>(Resource.Id.layout_track_coach_detail_train_status);


                // The three TextViews are looked up once per created row and stored in the holder,
                // so binding does not search the view tree again.
                return new MyView(itemView) { trainDepartureDate = trainDepartureDate, trainClassHeading = trainClassHeading, trainStatus = trainStatus };
            }

            /// <summary>
            /// Holds the row's root view and its date, class and status labels for reuse across
            /// binds.
            /// </summary>
            public class MyView : RecyclerView.ViewHolder

            {
                public View mainview { get; set; }

                public TextView trainDepartureDate { get; set; }


                public TextView trainClassHeading { get; set; }
                public TextView trainStatus { get; set; }

                public MyView(View view) : base(view)

                {
                    mainview = view;
                }
            }

        }
    }

}
