/*
 * Shows per-date seat availability for one train, built from a SearchTrainData JSON passed in the
 * fragment arguments. OnCreateView parses that JSON, turns RunsOn into weekday numbers, builds the
 * class header row and fills the quota spinner. Choosing a quota fetches the whole calendar with
 * mode 247 and keeps only dates on which the train runs. Tapping a class button in a row calls
 * back into OnSeatClassButtonClicked, which requests that class and date with mode 246, rebuilds
 * the list from the reply and scrolls back to the tapped row. These paths share filterResult,
 * runningDaysNum, quota_codes and the spinner selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Newtonsoft.Json;
using RailApp.Droid.Fragments.Utility;
using RailApp.Helpers;
using RailApp.Services;
using static Android.Views.ViewGroup;
using Fragment = Android.Support.V4.App.Fragment;

namespace RailApp.Droid.Fragments.SeatAvailability
{
    internal class SeatAvailabilityCalendarFragment : Fragment, SeatAvailabilityCalendarAdapter.IOnRecyclerButtonClick
    {
        Android.Views.View fragmentView;
        /// <summary>
        /// Static, so every instance sees the activity of whichever instance attached last.
        /// </summary>
        public static Android.Support.V7.App.AppCompatActivity activity;
        SearchTrainData result;
        private Android.Support.V7.Widget.RecyclerView seatAvailabilityList;
        SeatAvailabilityCalendarAdapter seatCalAdapter = null;
        List<int> runningDaysNum;
        char[] runningDays;
        /// <summary>
        /// Positions reported by the adapter index into this list, so it must be the same list the
        /// current adapter was built from.
        /// </summary>
        List<SeatStatus> filterResult;//filter result according to running days first
        /// <summary>
        /// Row position of the last tapped button. It is passed to findSeatAvailabilityAsync for
        /// the scroll-back and reset to 0 as soon as that call starts.
        /// </summary>
        int sctollPosition;
        public TextView[] classNameTextView;
        private LinearLayout seatClassLayout;

        private Spinner stationQuota;
        string[] class_codes;
        string[] class_name;
        string[] quota_codes;
        string[] quota_name;
        /// <summary>
        /// Counts failed seat requests. An error toast is shown only once the count reaches three,
        /// and the count resets after a toast or a successful reply.
        /// </summary>
        int ErrorCounter=0;
        /// <summary>
        /// Spinning effect for class buttons drawn with the search_button background; created in
        /// SetAnimation before any button can be tapped.
        /// </summary>
        RotateAnimation animation;

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            activity = (Android.Support.V7.App.AppCompatActivity)context;
        }

        /// <summary>
        /// Arguments are attached only when a bundle is given; without one, OnCreateView leaves
        /// result null.
        /// </summary>
        public static Fragment newInstance(Bundle bundle)
        {
            SeatAvailabilityCalendarFragment searchTrainViewFragment = new SeatAvailabilityCalendarFragment();
            if (bundle != null)
            {


                searchTrainViewFragment.Arguments = bundle;
            }

            return searchTrainViewFragment;
        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The inflated view is kept in a field so a re-created view reuses it instead of
            // inflating again.
            if (fragmentView == null)
            {
                fragmentView = inflater.Inflate(Resource.Layout.seat_availability_calendar, null);
                seatAvailabilityList = (Android.Support.V7.Widget.RecyclerView)fragmentView.FindViewById(Resource.Id.seat_availability_list);
                seatClassLayout = (LinearLayout)fragmentView.FindViewById(Resource.Id.seat_class_layout);
                stationQuota = (Spinner)fragmentView.FindViewById(Resource.Id.stationQuota);
            }


            Bundle bundle = Arguments;
            Database.RailwayModeList();

            if (bundle != null)
            {
                try
                {
                    // findRunDayValues needs result, and runningDaysNum must exist before any
                    // fetched list is filtered. A parse failure is logged and leaves result null,
                    // so the title is blank and the quota arrays are not loaded.
                    result = JsonConvert.DeserializeObject<SearchTrainData>(bundle.GetString("findTrainResultTrainListObject"));
                    findRunDayValues();

                }
                catch (Exception e)
                {
                    NativeHelper.LogException("Seat availability Bundle", e);
                }

            }


            Android.Support.V7.Widget.Toolbar seatToolBar = MainActivity.Current.FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.main_toolbar);
            if (seatToolBar != null)
            {
                MainActivity.Current.SetSupportActionBar(seatToolBar);
                seatToolBar.SetBackgroundColor(Color.ParseColor("#125073"));
                MainActivity.Current.SupportActionBar.Title = result != null ? result.TrainNumber + " " + result.TrainName : "";
                MainActivity.Current.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            }
            if (result != null)
            {
                setHeader();
            }
            SetAnimation();

            // Quota codes and names are parallel arrays: the spinner shows quota_name, and the
            // selected index picks the matching entry from quota_codes.
            if (result != null && IsAdded)
            {
                quota_codes = Resources.GetStringArray(Resource.Array.quota_codes);
                quota_name = Resources.GetStringArray(Resource.Array.quota_name);
            }
            ArrayAdapter<string> quotaDataAdapter = new ArrayAdapter<string>((Context)MainActivity.Current, Android.Resource.Layout.SimpleSpinnerItem, (IList<string>)quota_name);
            quotaDataAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            stationQuota.Adapter = (ISpinnerAdapter)quotaDataAdapter;

            // Android's Spinner also reports its initial selection, so this handler performs the
            // first calendar load for the default quota.
            stationQuota.ItemSelected += (sender, e) =>
             {
                 FareEnquiryData jsonData = new FareEnquiryData()
                 {
                     train_no = result.TrainNumber,
                     quota = quota_codes[e.Position],
                     from_station = result.SourceStationCode,
                     to_station = result.DestinationStationCode
                 };
                 var data = JsonConvert.SerializeObject(jsonData);
                 // The backend request and the JSON parse run off the UI thread; only the
                 // filtering and the adapter work are posted back to it.
                 Task.Run(async () =>
                 {
                   try
                   {
                     var response = await processCall(247, data);
                     List<SeatStatus> seatResults = JsonConvert.DeserializeObject<List<SeatStatus>>(response);


                     Activity.RunOnUiThread(() =>
                     {
                         // Keeps only dates whose weekday number appears in runningDaysNum. The
                         // zero placeholders never match, because FindRunningDays returns 1 to 7.
                         filterResult = seatResults.Where(x => runningDaysNum.Contains(FindRunningDays(x.Date))).ToList();

                         Android.Support.V7.Widget.RecyclerView.LayoutManager layoutManager = new Android.Support.V7.Widget.LinearLayoutManager(MainActivity.Current, Android.Support.V7.Widget.RecyclerView.Vertical, false);
                         seatAvailabilityList.SetLayoutManager(layoutManager);

                         // A new adapter is created on every load, so the click listener has to be
                         // registered again each time.
                         seatCalAdapter = new SeatAvailabilityCalendarAdapter(MainActivity.Current, result.ClassList, filterResult);
                         seatAvailabilityList.SetAdapter(seatCalAdapter);
                         seatCalAdapter.SetOnRecyclerButtonClickListener(this);
                     });
                   }
                   catch (Exception ex)
                   {
                       NativeHelper.LogException("Seat availability calendar load", ex);
                       MainActivity.Current.RunOnUiThread(() =>
                       {
                           if (IsAdded) { NativeHelper.ShowToast(GetString(Resource.String.Seat_fetch_fail)); }
                       });
                   }
                 }).ConfigureAwait(true);
             };


            if (IsAdded)
            {
                NativeHelper.ShowToast(Resources.GetString(Resource.String.Seat_Avaliablity));
            }

            return fragmentView;
        }

        private void setQuotaData()
        {
        }
        /// <summary>
        /// RunsOn is split on commas, and only the first character of each entry is kept, one slot
        /// per weekday starting with Monday. The loop stops one short of the split length, so the
        /// last split entry is not copied. Slots that are never written keep '\0' and count as not
        /// running.
        /// </summary>
        private void findRunDayValues()
        {
            runningDaysNum = new List<int>();
            runningDays = new char[7];
            string[] runningDaysArray = result.RunsOn.Split(',');

            for (int i = 0; i < runningDaysArray.Length - 1; i++)
            {
                runningDays[i] = runningDaysArray[i].ToCharArray()[0];
            }

            findRunningDays();
        }
        /// <summary>
        /// Always adds seven entries: day number i + 1 where slot i is 'Y', and 0 otherwise. For
        /// example, slots Y,N,Y,N,N,N,Y give [1,0,3,0,0,0,7], which matches Monday, Wednesday and
        /// Sunday.
        /// </summary>
        private void findRunningDays()
        {
            for (int i = 0; i <= 6; i++)
            {
                if (runningDays[i] == 'Y')
                {
                    runningDaysNum.Add(i + 1);
                }
                else
                {
                    runningDaysNum.Add(0);
                }

            }

        }
        /// <summary>
        /// Converts a "d-M-yyyy" date to the same numbering as runningDaysNum, Monday 1 through
        /// Sunday 7. DayOfWeek gives 0 for Sunday, so that case becomes 7. A date that does not
        /// match the pattern throws FormatException.
        /// </summary>
        private int FindRunningDays(string date)
        {
            var dt = DateTime.ParseExact(date, "d-M-yyyy", null);
            int day = (int)dt.DayOfWeek;
            if (day == 0)
            {
                return 7;
            }
            else
            {
                return day;
            }
        }

        /// <summary>
        /// Passes mode and the JSON body to Process.Data on a thread-pool thread. This fragment
        /// uses 247 for the quota calendar and 246 for a single class and date.
        /// </summary>
        async Task<string> processCall(int mode, string data)
        {
            return await Task.Run(() => Process.Data(mode, data)).ConfigureAwait(true);
        }

        /// <summary>
        /// Builds the column header. The first name, "Day/Date", goes into a left column weighted
        /// 0.2, and each class name goes into a right column weighted 0.8. Runs on every
        /// OnCreateView and replaces the contents of seatClassLayout with both layouts.
        /// </summary>
        private void setHeader()
        {
            LinearLayout leftLayout = new LinearLayout(MainActivity.Current);
            leftLayout.Id = ViewIdGenerator.GenerateViewId();
            LinearLayout.LayoutParams leftparams = new LinearLayout.LayoutParams(0, LinearLayout.LayoutParams.MatchParent);
            leftparams.Weight = .2f;
            leftparams.Gravity = GravityFlags.Center;
            leftLayout.LayoutParameters = leftparams;

            LinearLayout rightLayout = new LinearLayout(MainActivity.Current);
            rightLayout.Id = ViewIdGenerator.GenerateViewId();
            LinearLayout.LayoutParams rightParams = new LinearLayout.LayoutParams(0, LinearLayout.LayoutParams.WrapContent);
            rightParams.Weight = .8f;
            rightLayout.LayoutParameters = rightParams;

            List<string> names = createListHeader();

            int textViewsCount = 0;
            if (names.Contains("GEN"))
            {
                textViewsCount = names.Count - 1;
            }
            else
            {
                textViewsCount = names.Count;
            }
            classNameTextView = new TextView[textViewsCount];

            for (int a = 0; a < textViewsCount; a++)
            {
                classNameTextView[a] = new TextView(MainActivity.Current);
                classNameTextView[a].Gravity = GravityFlags.CenterHorizontal;
                classNameTextView[a].SetPadding((int)MainActivity.Current.Resources.GetDimension(Resource.Dimension.calendarActivityPadding), 0, (int)MainActivity.Current.Resources.GetDimension(Resource.Dimension.calendarActivityPadding), 0);
                // All class labels share the single rightParams instance, so each takes a 0.8
                // weight inside the right layout.
                classNameTextView[a].LayoutParameters = rightParams;

                if (a == 0)
                {
                    classNameTextView[a].Text = names[a];
                }

                classNameTextView[a].SetTextColor(Color.White);
                classNameTextView[a].Text = names[a];


            }

            //add textview to LinearLayout
            for (int a = 0; a < textViewsCount; a++)
            {
                if (a == 0)
                {
                    leftLayout.AddView(classNameTextView[a]);
                }
                else
                {
                    rightLayout.AddView(classNameTextView[a]);
                }
            }

            seatClassLayout.RemoveAllViews();
            seatClassLayout.AddView(leftLayout);
            seatClassLayout.AddView(rightLayout);
        }
        /// <summary>
        /// Header names in display order: "Day/Date" first, then each class from result.ClassList,
        /// with every "GEN" entry dropped. Requires result to be set.
        /// </summary>
        public List<string> createListHeader()
        {
            List<string> names = new List<string>();
            names.Add("Day/Date");
            for (int i = 0; i < result.ClassList.Count; i++)
            {
                names.Add(result.ClassList[i].TrainAvailableClasses);

            }
            names.RemoveAll(x => x == "GEN");

            return names;
        }
        /// <summary>
        /// Swaps two entries in place and returns the same list; nothing happens when indexB is out
        /// of range. The type parameter is named String, so it shadows System.String inside this
        /// method.
        /// </summary>
        public static List<String> Swap<String>(List<String> list, int indexA, int indexB)
        {
            if (indexB > -1 && indexB < list.Count)
            {
                String tmp = list[indexA];
                list[indexA] = list[indexB];
                list[indexB] = tmp;
            }

            return list;
        }

        /// <summary>
        /// Callback from the adapter. The button's background picks the busy indicator: a button
        /// whose background has the search_button drawable's type spins in place, and any other
        /// button shows the main progress bar. findSeatAvailabilityAsync later stops the same
        /// indicator using the same test.
        /// </summary>
        public void OnSeatClassButtonClicked(int position, string classTag,Android.Views.View view)
        {
            try
            {
                sctollPosition = position;
                if (view.Background.GetType() == Android.Support.V4.Content.ContextCompat.GetDrawable(MainActivity.Current, Resource.Drawable.search_button).GetType())
                {
                    view.StartAnimation(this.animation);
                }
                else
                {
                    MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressMain).Visibility = ViewStates.Visible;
                }
                
                // position indexes filterResult to find the row's date. The call is not awaited,
                // so the next line runs as soon as the request starts.
                findSeatAvailabilityAsync(classTag, DateTime.ParseExact(filterResult[position].Date, "d-M-yyyy", null),sctollPosition,view);
                sctollPosition = 0;
            }
            catch (Exception ex)
            {
                NativeHelper.LogException("Find Seat Call Start",ex);
            }
        }

        /// <summary>
        /// Declared async void, so callers cannot await it and every exception has to be caught
        /// inside. The quota comes from the spinner's current selection.
        /// </summary>
        public async void findSeatAvailabilityAsync(string cls, DateTime date, int scrollPosition,Android.Views.View view)
        {

            string response = "";
            string data = "";
            try
            {
                FareEnquiryData jsonObject = new FareEnquiryData()
                {
                    train_no = result.TrainNumber,
                    day = date.Day+"",
                    month = Convert.ToString(date.Month),
                    year = Convert.ToString(date.Year),
                    quota = quota_codes[stationQuota.SelectedItemPosition],
                    from_station = result.SourceStationCode,
                    to_station = result.DestinationStationCode,
                    classes = cls,
                    coach = result.TrainAvailableClasses,
                    runsday = result.RunsOn
                };
                data = JsonConvert.SerializeObject(jsonObject);
                response = await processCall(246, data);
                // If the fragment was detached while waiting, the reply is ignored, but the busy
                // indicator is still cleared below.
                if (IsAdded)
                {
                    if (NativeHelper.IsJson(response))
                    {
                        // A reply with Status false, an empty reply or "Error" counts as a
                        // failure. The server message is shown only from the third failure on, and
                        // only when the reply looks like a plain message, with no Data field and
                        // no HTML meta tag.
                        if (response.Contains("Status\":false") || response == "" || response == "Error")
                        {
                            ErrorCounter++;
                            if (ErrorCounter >= 3 && (response != "Error" && response != "" && !response.Contains("Data\":") && !response.Contains("<meta")))
                            {
                                NativeHelper.ShowToast(JsonConvert.DeserializeObject<MetroRootObject>(response).Message);
                                ErrorCounter = 0;
                            }
                        }
                        else
                        {
                            // A reply without Status true is taken to be the seat list itself. The
                            // local named result shadows the field, so the train data is reached
                            // through this.result.
                            if (!response.Contains("Status\":true"))
                            {
                                Android.Util.Log.Info("Seat Resp", response);
                                var result = JsonConvert.DeserializeObject<List<SeatStatus>>(response);
                                filterResult = result.Where(x => runningDaysNum.Contains(FindRunningDays(x.Date))).ToList();

                                Android.Support.V7.Widget.RecyclerView.LayoutManager layoutManager = new Android.Support.V7.Widget.LinearLayoutManager(MainActivity.Current, Android.Support.V7.Widget.RecyclerView.Vertical, false);
                                seatAvailabilityList.SetLayoutManager(layoutManager);

                                seatCalAdapter = new SeatAvailabilityCalendarAdapter(MainActivity.Current, this.result.ClassList, filterResult);
                                seatAvailabilityList.SetAdapter(seatCalAdapter);
                                seatCalAdapter.SetOnRecyclerButtonClickListener(this);
                                // Rebuilding the adapter resets the scroll, so the list is moved
                                // back to the row that was tapped.
                                seatAvailabilityList.ScrollToPosition(scrollPosition);
                                ErrorCounter = 0;
                            }
                            else
                            {
                                // Status true without a seat list: a message-only reply shows its
                                // Message, and otherwise known texts inside the reply choose a
                                // fixed toast.
                                if (!response.Contains("Data\":") && !response.Contains("<meta"))
                                {
                                    NativeHelper.ShowToast(JsonConvert.DeserializeObject<MetroRootObject>(response).Message);
                                }
                                else if (response.Contains("Date outside Tatkal ARP"))
                                {
                                    NativeHelper.ShowToast("Date is outside of Tatkal!");
                                }
                                else if (response.Contains("Please enter a valid train number"))
                                {
                                    MetroRootObject result = JsonConvert.DeserializeObject<MetroRootObject>(response);
                                    NativeHelper.ShowToast("Train is Partially Cancelled!");
                                }
                                else
                                {
                                    NativeHelper.ShowToast("Internal Server Issue!");
                                }
                            }
                        }
                    }
                }              

                // Uses the same background test as OnSeatClassButtonClicked, so the indicator that
                // was started is the one that is stopped.
                if (view.Background.GetType() == Android.Support.V4.Content.ContextCompat.GetDrawable(MainActivity.Current,Resource.Drawable.search_button).GetType())
                {
                    view.ClearAnimation();
                }
                else
                {
                    MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressMain).Visibility = ViewStates.Gone;
                }
            }
            catch (Exception e)
            {
                // Any exception, including a parse failure, counts toward the three-failure toast.
                // The main progress bar is hidden, and the request body and reply are logged.
                ErrorCounter++;
                if (ErrorCounter >= 3)
                {
                    if (IsAdded) { NativeHelper.ShowToast(GetString(Resource.String.Seat_fetch_fail)); };
                    ErrorCounter = 0;
                }
              

                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressMain).Visibility = ViewStates.Gone;
                NativeHelper.LogException("SeatAvalabilityCalendatfragmenr findSeatAvailabilityAsync-->"+data+"-->"+response, e);
            }

        }


        private void SetAnimation()
        {
            // One full turn about the view's centre every 1.5 seconds. RepeatCount -1 repeats it
            // until ClearAnimation is called.
            animation = new RotateAnimation(0f,360f, Dimension.RelativeToSelf, .5f, Dimension.RelativeToSelf, .5f);
            animation.RepeatCount = -1;
            animation.Duration = 1500;
        }

    }
}
