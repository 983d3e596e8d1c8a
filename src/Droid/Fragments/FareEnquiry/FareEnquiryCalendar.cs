/*
 * Lists a train's fares by quota and seat class, and fetches a detailed fare for a chosen cell.
 * The train arrives as JSON in the fragment arguments. Reference data from mode 20 fills the age
 * spinner and the quota codes, and each age selection reloads the fare grid through mode 901.
 * Tapping a class button works out the next running date, refreshes the rows for that row's quota,
 * and asks mode 902 for the fare. It then either updates the row in place or also opens
 * FareEnquiryHistoryDetailed. The fare rows, quota codes and selected age code are shared state
 * that these async handlers read and replace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using RailApp.Helpers;
using RailApp.Services;
using static Android.Webkit.WebStorage;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using RailApp.Droid.Fragments.Adapters;
using Android.Graphics;

using Android.Support.V4.App;
using Android.Views.Animations;
using Android.Support.V4.Content;
using RailApp.Droid.Fragments.Utility;
using Android.Content;
using Android.Text.Format;
using Newtonsoft.Json;
using Android.Util;
using static HtmlAgilityPack.HtmlWeb;

namespace RailApp.Droid.Fragments.FareEnquiry
{
    /// <summary>
    /// Registers itself with the adapter as click listener, so OnSeatClassButtonClicked receives
    /// the row position, the class tag and the tapped view.
    /// </summary>
    public class FareEnquiryCalendar : Fragment, FareCalendarAdapter.IOnRecyclerButtonClick
    {

        View fragmentView;
        /// <summary>
        /// Set only by the spinner handler; both fare requests send whatever value it holds at the
        /// time.
        /// </summary>
        string selectedAgeCode = "";
        public AppCompatActivity activity;
        Spinner ageSectionSpinner;
        /// <summary>
        /// ageData and ageCode are parallel arrays: the spinner shows ageData[i] and the handler
        /// sends ageCode[i]. quotaCode is indexed by fare row position.
        /// </summary>
        string[] ageData, ageCode, quotaCode, QuotaArr;
        SearchTrainData result;
        TextView[]  classNameTextView;
        LinearLayout seatClassLayout;
        RecyclerView FareEnquiryList, FareEnquiryDetailedList;
        FareCalendarAdapter fareCalAdapter;
        FareEnquiryResultListAdapter fareResultAdapter;
        /// <summary>
        /// Current fare rows, replaced by each mode 901 response and patched in place by
        /// modifyFareList; a row's position also indexes quotaCode.
        /// </summary>
        List<FareResponse> fareStatus;
        FareRootObject fareRoot;
        /// <summary>
        /// Counts consecutive failed detailed-fare lookups; reset to 0 on success or once the third
        /// failure has shown its toast.
        /// </summary>
        int ErrorCounter = 0;
        /// <summary>
        /// Travel date sent with the detailed fare request. getFareDate sets it only when the train
        /// has RunsOn data; otherwise it keeps its last value, which is DateTime.MinValue before
        /// any set.
        /// </summary>
        DateTime fareEnqDate;

        private RotateAnimation animation;

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            activity = (AppCompatActivity)context;
        }
        /// <summary>
        /// The bundle must carry the train as JSON under "findTrainResultTrainListObject", which
        /// OnCreateView parses.
        /// </summary>
        public static Fragment newInstance(Bundle bundle)
        {
            FareEnquiryCalendar fragment = new FareEnquiryCalendar();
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
        public enum QuotaValue
        {
            GN,
            TQ,
            PT
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The view and its data are built only once. When the fragment is shown again from the
            // back stack, the kept view is returned and only the toolbar, animation and toast are
            // redone.
            if (fragmentView == null)
            {
                fragmentView = inflater.Inflate(Resource.Layout.FareEnquiryCalendarLayout, null);
                ageSectionSpinner = (Spinner)fragmentView.FindViewById(Resource.Id.age_spinner);
                seatClassLayout = (LinearLayout)fragmentView.FindViewById(Resource.Id.seatClassLayout);
                FareEnquiryList = (RecyclerView)fragmentView.FindViewById(Resource.Id.FareEnquiryList);
                QuotaArr = Resources.GetStringArray(Resource.Array.quota_array);
                Bundle extras = this.Arguments;
                if (extras != null)
                {
                    try
                    {
                        // On a parse failure result stays null and the exception is only logged.
                        result = JsonConvert.DeserializeObject<SearchTrainData>(extras.GetString("findTrainResultTrainListObject"));
                    }
                    catch (Exception ex)
                    {
                        NativeHelper.LogException("Fare Enquiry Bundle", ex);
                    }
                }

                // getRailwaysData is async void and not awaited, so setHeader runs straight away
                // from result while the spinner fills later.
                getRailwaysData();
                setHeader();
            }
            // The toolbar belongs to the host activity, so it is reset on every display to show
            // this train's number and name.
            Android.Support.V7.Widget.Toolbar toolbar = MainActivity.Current.FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            if (toolbar != null)
            {
                MainActivity.Current.SetSupportActionBar(toolbar);
                toolbar.SetBackgroundColor(Color.ParseColor("#125073"));
                MainActivity.Current.SupportActionBar.Title = result != null ? result.TrainNumber + " " + result.TrainName : "";
                MainActivity.Current.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            }
            SetAnimation();
            NativeHelper.ShowToast(Resources.GetString(Resource.String.getFareEnquiryStr));
            return fragmentView;
        }

        private void SetAnimation()
        {
            // A full turn around the view's centre, repeated without end. It is started on a class
            // button as a busy indicator and stopped with ClearAnimation once the detailed fare
            // returns.
            animation = new RotateAnimation(0, 360, Dimension.RelativeToSelf, 0.5f, Dimension.RelativeToSelf, 0.5f)
            {
                RepeatCount = -1,
                Duration = 1500
            };
        }
        private async void getRailwaysData()
        {
            // Mode 20 returns the reference list as JSON. Age entries are those with ModeName
            // "AgeSelection", and quota entries are all entries with a nonzero Type, each kept in
            // response order.
            string railwaysDataJson = await processCall(20, "");
            List<RestRailwayInfo> railwaysReferenceData = CheckResponseType.IsJson(railwaysDataJson)
                    ? JsonConvert.DeserializeObject<List<RestRailwayInfo>>(railwaysDataJson) : null;
            if (railwaysReferenceData == null)
            {
                return;
            }
            List<RestRailwayInfo> ageSpinnerList = railwaysReferenceData.Where(x => x.ModeName == "AgeSelection").ToList();
            prepareAgeSpinnerData(ageSpinnerList);

            List<RestRailwayInfo> quotaDetails = railwaysReferenceData.Where(x => x.Type != 0).ToList();
            prepareQuotaCode(quotaDetails);

        }
        private async Task<string> processCall(int mode, string data)
        {
            // Process.Data runs on a pool thread; ConfigureAwait(true) resumes on the captured
            // context so callers can touch views after the await.
            var result = await Task.Run(() => RailApp.Helpers.Process.Data(mode, data)).ConfigureAwait(true);
            return result;
        }
        private void prepareAgeSpinnerData(List<RestRailwayInfo> ageSpinnerList)
        {
            // The arrays are sized only on the first call, and later calls write into them by
            // index, so this relies on the list length staying the same.
            if (ageData == null)
            {
                ageData = new string[ageSpinnerList.Count];
                ageCode = new string[ageSpinnerList.Count];
            }
            for (int i = 0; i < ageSpinnerList.Count; i++)
            {
                ageData[i] = ageSpinnerList[i].Name;
                ageCode[i] = ageSpinnerList[i].Code;
            }
            initAgeSpinner();
        }
        private void prepareQuotaCode(List<RestRailwayInfo> quotaDetails)
        {
            if (quotaCode == null)
            {
                quotaCode = new string[quotaDetails.Count];
            }
            for (int i = 0; i < quotaDetails.Count; i++)
            {
                quotaCode[i] = quotaDetails[i].Code;
            }
        }
        private void initAgeSpinner()
        {
            var arrayAdapter = new ArrayAdapter<string>(MainActivity.Current, Android.Resource.Layout.SimpleSpinnerItem, ageData);
            arrayAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            ageSectionSpinner.Adapter = arrayAdapter;
            // Android raises ItemSelected for the initial position after the adapter is set, so
            // the first fare load starts without user input.
            ageSectionSpinner.ItemSelected += (sender, e) =>
            {
                selectedAgeCode = ageCode[e.Position];
                // FareCallAsync is not awaited; the detailed list is cleared at once while the new
                // grid loads.
                FareCallAsync(result.TrainNumber, result.SourceStationCode, result.DestinationStationCode);
                if (fareResultAdapter != null)
                {
                    fareRoot.Data.List.Clear();
                    fareResultAdapter.NotifyDataSetChanged();
                }
            };
        }

        private void setHeader()
        {
            LinearLayout firstRowLayout = new LinearLayout(MainActivity.Current);
            firstRowLayout.Id = ViewIdGenerator.GenerateViewId();
            // The header has two weighted columns: 0.2 for the quota label and 0.8 for the class
            // names.
            LinearLayout.LayoutParams quotafirstRowParam = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.MatchParent);
            quotafirstRowParam.Weight = 0.2f;
            quotafirstRowParam.Gravity = GravityFlags.Center;
            firstRowLayout.LayoutParameters = quotafirstRowParam;

            LinearLayout secondRowLayout = new LinearLayout(MainActivity.Current);
            secondRowLayout.Id = ViewIdGenerator.GenerateViewId();
            LinearLayout.LayoutParams quotaSecondRowParam = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent);
            quotaSecondRowParam.Weight = 0.8f;
            secondRowLayout.LayoutParameters = quotaSecondRowParam;

            // For ClassList SL, 3A, GEN the header list is Quota, SL, 3A, because createListHeader
            // removes GEN. temp is then 3: "Quota" goes to the first column, and SL and 3A go to
            // the second.
            var headerNumber = createListHeader();
            int temp = 0;
            if(headerNumber.Contains("GEN"))
            {
                temp = headerNumber.Count-1;
            }
            else
            {
                temp= headerNumber.Count;
            }
            classNameTextView = new TextView[temp];
            for (int i = 0; i < temp; i++)
            {
                classNameTextView[i] = new TextView(MainActivity.Current);
                classNameTextView[i].Gravity = GravityFlags.CenterHorizontal;
                // All labels share the one LayoutParams instance with weight 0.8 inside the second
                // column.
                classNameTextView[i].LayoutParameters = quotaSecondRowParam;
                if (i == 0)
                {
                    classNameTextView[i].Text = headerNumber[i];
                }
                classNameTextView[i].SetTextColor(Color.White);
                classNameTextView[i].Text = headerNumber[i];
            }

            for (int j = 0; j < temp; j++)
            {
                if (j == 0)
                {
                    firstRowLayout.AddView((classNameTextView[j]));
                }
                else
                {
                    secondRowLayout.AddView((classNameTextView[j]));
                }
            }
            seatClassLayout.AddView(firstRowLayout);
            seatClassLayout.AddView(secondRowLayout);
        }
        private List<string> createListHeader()
        {
            List<string> arrayListHeader = new List<String>();
            arrayListHeader.Add("Quota");
            // With no ClassList the header holds only "Quota".
            if (result.ClassList != null)
            {
                for (int i = 0; i < result.ClassList.Count; i++)
                {
                    arrayListHeader.Add(result.ClassList[i].TrainAvailableClasses);
                }
            }
            arrayListHeader.RemoveAll(x=>x=="GEN");
            return arrayListHeader;
        }
        /// <summary>
        /// The type parameter is named String, so it stands for any element type rather than
        /// System.String. Only indexB is range-checked; an out-of-range indexB returns the list
        /// unchanged.
        /// </summary>
        public static List<String> Swap<String>(List<String> list, int indexA, int indexB)
        {
            if ((indexB > -1) && (indexB < list.Count))
            {
                String tmp = list[indexA];
                list[indexA] = list[indexB];
                list[indexB] = tmp;
            }
            return list;
        }
        private async void FareCallAsync(string trainNo, string source, string destination)
        {
            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.fabProgressBar).Visibility = ViewStates.Visible;
            // The grid load always asks for quota "GN" with the selected age. Rows for other
            // quotas are refreshed later in saveFairEnquiryDataAsync.
            string Preferences = JsonConvert.SerializeObject(new FareStatus()
            {
                TrainNumber = trainNo,
                Quota = "GN",
                Source = source,
                Destination = destination,
                age = selectedAgeCode
            });
            string fareStatusData = await processCall(901, Preferences);            
            if (CheckResponseType.IsJson(fareStatusData))
            {
                fareStatus = JsonConvert.DeserializeObject<List<FareResponse>>(fareStatusData);
            }
            // A null or empty response leaves the previous grid on screen; the progress bar is
            // hidden either way.
            if (fareStatus != null && fareStatus.Count >= 1)
            {
                loadFareData();
            }
            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.fabProgressBar).Visibility = ViewStates.Gone;
            Log.Info("Resp",fareStatusData);
        }
        private void loadFareData()
        {
            // A new layout manager and adapter are built on every load, so each change to
            // fareStatus is shown by rebinding the whole list.
            RecyclerView.LayoutManager layoutManager = new LinearLayoutManager(MainActivity.Current);
            FareEnquiryList.SetLayoutManager(layoutManager);
            fareCalAdapter = new FareCalendarAdapter(MainActivity.Current, result.ClassList, fareStatus);
            FareEnquiryList.SetAdapter(fareCalAdapter);
            fareCalAdapter.SetOnRecyclerButtonClickListener(this);
        }
        public void OnSeatClassButtonClicked(int position, string classTag, View view)
        {
            // Compares drawable classes, not instances. Buttons whose background has the same
            // class as ButtonHoverGlow spin themselves as the busy indicator, and others show the
            // shared progress bar. saveFairEnquiryDataAsync repeats the same test to undo it.
            if (view.Background.GetType() == ContextCompat.GetDrawable(MainActivity.Current, Resource.Drawable.ButtonHoverGlow).GetType())
            {
                view.StartAnimation(animation);
            }
            else
            {
                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.fabProgressBar).Visibility = ViewStates.Visible;
            }
            if (result.RunsOn != null)
            {
                fareEnqDate = getFareDate();

            }

            // position picks both the fare row and its quota code, so the rows are taken to follow
            // the order of the quota reference entries.
            saveFairEnquiryDataAsync(fareStatus[position].Id,result.TrainNumber, quotaCode[position],
                result.SourceStationCode, result.DestinationStationCode, 
                classTag, result.RunsOn, result.TrainAvailableClasses, view, position);
        }

        /// <summary>
        /// Returns the next date, counting from today, on which the train runs. Runsday is indexed
        /// by DayOfWeek, with Sunday as 0, and holds "Y" on running days.
        /// </summary>
        private DateTime getFareDate()
        {
            DateTime returnDate = DateTime.Today; // Initialized with today date

            String[] Runsday = Constants.GetSystemTypeRunsDay(result.RunsOn);
            DateTime today = DateTime.Today;
            int value = (int)today.DayOfWeek; // today's day index. start 0
            Console.WriteLine(value);
            bool found = false;
            // Without any "Y" the search would never end, so today is returned instead.
            if (Runsday.Contains("Y"))
            {
                do
                {
                    // Example: today is Thursday (4) and the train runs only Monday (index 1). i 4
                    // to 6 miss and move today to Sunday, and the for ends. The do restarts at i =
                    // 0, misses Sunday, and finds Monday at i = 1. i and today advance together,
                    // so Runsday[i] always describes today.
                    for (int i = value; i < 7; i++)
                    {
                        if (Runsday[i].Equals("Y"))
                        {
                            found = true;
                            break;
                        }
                        else
                        {
                            today = today.AddDays(1);
                            value = (int)today.DayOfWeek;
                        }
                    }
                } while (!found);
                Console.WriteLine(today);
                returnDate = today;
            }
            return returnDate;
        }

        /// <summary>
        /// Sends the detailed fare request for one quota row and class. It first re-fetches the
        /// fare rows for that quota through mode 901, then calls mode 902 with the FareEnquiryData
        /// JSON.
        /// </summary>
        private async void saveFairEnquiryDataAsync(int fareId, string trainNo, string quota, string from, string to, string cls, string runsOn, string availableCls, View view, int quotaPos)
        {
            var calendar = new FareEnquiryData()
            {
                FareDataId = fareId,
                train_no = trainNo,
                quota = quota,
                from_station = from,
                to_station = to,
                age = selectedAgeCode,
                day = fareEnqDate.Day.ToString(),
                month = fareEnqDate.Month.ToString(),
                year = fareEnqDate.Year.ToString(),
                classes = cls,
                coach = availableCls,
                conc = "ZZZZZZ",
                runsday = runsOn
            };

            string data = JsonConvert.SerializeObject(calendar);
            FareResponse fres = null;
            try
            {
                string Preferences = JsonConvert.SerializeObject(new FareStatus()
                {
                    TrainNumber = trainNo,
                    Quota = quota,
                    Source = from,
                    Destination = to,
                    age = selectedAgeCode
                });
                string fareStatusData = await processCall(901, Preferences);
                // A response that is not JSON leaves the old fareStatus in place.
                if (CheckResponseType.IsJson(fareStatusData))
                {
                    fareStatus = JsonConvert.DeserializeObject<List<FareResponse>>(fareStatusData);
                }
                var response = await processCall(902, data);
                // The fragment may have been removed during the awaits; the toasts, GetString and
                // screen changes are skipped then.
                if (this.IsAdded)
                {
                    // The service signals failure with "Error" or an empty string.
                    if (response != "Error" && response != "")
                    {
                        FindFareRoot fareData = JsonConvert.DeserializeObject<FindFareRoot>(response);
                        if (fareData.Status && fareData.DataDisp!=null)
                        {
                            FareResponse dispData = fareData.DataDisp;
                            Log.Info("Fare resp ", dispData?.ToString()??"");                            
                            // DataDisp.fare is itself a JSON string, parsed a second time into
                            // FareRootObject.
                            fareRoot = JsonConvert.DeserializeObject<FareRootObject>(dispData.fare);
                            Log.Info("Res ", fareRoot.Data.List?.ToString() ?? "");
                            if (fareRoot.Data != null)
                            {                                
                                if (fres != null)
                                {
                                    modifyFareList(dispData);
                                }
                                else
                                {
                                    // If the last list entry has RightPart "0", only the tapped
                                    // row is refreshed. Any other value also opens the detailed
                                    // screen, passing fareRoot.Data as JSON under "fare_data", the
                                    // key FareEnquiryHistoryDetailed reads, and the train under
                                    // "fareHistoryResult" for its seat availability button.
                                    if (fareRoot.Data.List[fareRoot.Data.List.Count - 1].RightPart == "0")
                                    {
                                        modifyFareList(dispData);
                                        ErrorCounter = 0;
                                    }
                                    else
                                    {
                                        Bundle bndl = new Bundle();
                                        bndl.PutString("fare_data", JsonConvert.SerializeObject(fareRoot.Data));
                                        bndl.PutString("fareHistoryResult", JsonConvert.SerializeObject(new FareEnquiryHistroy { train = result.TrainNumber + " " + result.TrainName, from_code = result.SourceStationCode, to_code = result.DestinationStationCode, runsday = result.RunsOn, coach = result.TrainAvailableClasses }));
                                        MainActivity.Current.RunOnUiThread(() =>
                                        {
                                            MainActivity.bringFragment(MainActivity.Current, FareEnquiryHistoryDetailed.newInstance(bndl), true);
                                        });
                                        modifyFareList(dispData);
                                        ErrorCounter = 0;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The service message is toasted on every third consecutive failure.
                            // One of the toasts below is shown on each failure as well.
                            ErrorCounter++;
                            if (ErrorCounter >= 3)
                            {
                                NativeHelper.ShowToast(fareData.Message);
                                ErrorCounter = 0;
                            }
                            // A message containing "Date outside Tatkal ARP" gets a fixed text. A
                            // missing DataDisp shows the service message, and a false Status with
                            // data present shows a generic server text.
                            if (fareData.Message.Contains("Date outside Tatkal ARP"))
                            {
                                NativeHelper.ShowToast("Date is outside of Tatkal!");
                            }
                            else if (fareData.DataDisp == null)
                            {
                                NativeHelper.ShowToast(fareData.Message);
                            }
                            else
                            {
                                NativeHelper.ShowToast("Internal Server Issue!");
                            }
                        }
                    }
                    else
                    {
                        NativeHelper.ShowToast(GetString(Resource.String.errrMsgFareEnquiry));
                    }
                }
                // Undoes whichever busy indicator OnSeatClassButtonClicked started, using the same
                // drawable class test.
                if (view.Background.GetType() == ContextCompat.GetDrawable(MainActivity.Current, Resource.Drawable.ButtonHoverGlow).GetType())
                {
                    view.ClearAnimation();
                }
                else
                {
                    MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.fabProgressBar).Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                // The catch path logs the request JSON and hides only the shared progress bar. It
                // toasts only on the third consecutive failure.
                NativeHelper.LogException("Find Fare Enquiry-->" + data, ex);

                ErrorCounter++;
                if (ErrorCounter >= 3)
                {
                    NativeHelper.ShowToast(GetString(Resource.String.errrMsgFareEnquiry));
                    ErrorCounter = 0;
                }
                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.fabProgressBar).Visibility = ViewStates.Gone;
            }
        }
        /// <summary>
        /// Replaces the row whose Id matches the returned fare and rebinds the list; with no match
        /// nothing changes.
        /// </summary>
        private void modifyFareList(FareResponse fareData)
        {
            int selIndex = -1;
            for (int i = 0; i < fareStatus.Count; i++)
            {
                if (fareStatus[i].Id == fareData.Id)
                {
                    selIndex = i;
                    break;
                }
            }
            if (selIndex != -1)
            {
                fareStatus[selIndex] = fareData;
                loadFareData();
            }
        }
    }
}
