/*
 * Shows a train's live running status for one journey date. It binds the route stations to a list
 * and fills a collapsible bottom sheet with the next stop, the remaining distance, arrival times,
 * a progress bar and a delay banner. The field result holds the deserialized status, and
 * ResultBundle keeps the latest raw JSON under "LiveStatusData"; the map screen and the
 * date-resolving reload both read that JSON. Date picks, the refresh button and spinner position 0
 * all end in setDataAfterDateSelectedAsync, which fetches, rebinds the list and calls
 * setUpBottomSheetView; spinner position 1 fetches GPS-based data instead. OnCreateView must run
 * first, because every handler uses the views it assigns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Newtonsoft.Json;
using Org.Adw.Library.Widgets.Discreteseekbar;
using RailApp.Droid.Adapters;
using RailApp.Droid.Fragments.Utility;
using RailApp.Helpers;
using RailApp.Services;
using App = Android.App;
using Application = RailApp.Helpers.Application;

namespace RailApp.Droid.Fragments.LiveStatus
{
    /// <summary>
    /// Fragment that is also its own touch, click, animation and date-picker listener. All user
    /// input therefore arrives through OnTouch, OnClick and OnItemPicked, which dispatch on view
    /// ids or button ids.
    /// </summary>
    public class LiveStatusRunning : Android.Support.V4.App.Fragment, Animation.IAnimationListener, Android.Views.View.IOnTouchListener, View.IOnClickListener, LiveStatusDatePickerDialog.IOnLiveStatusDatePickerListner
    {
        /// <summary>
        /// Cached root view. OnCreateView inflates and wires everything only while this is null, so
        /// a return to the fragment reuses the same views and does not attach the event handlers a
        /// second time.
        /// </summary>
        private Android.Views.View fragmentView;

        /// <summary>
        /// Route list. Each load gives it a new LinearLayoutManager and a new
        /// LiveStatusRunningAdapter.
        /// </summary>
        private RecyclerView LiveStatusRecyclerView;

        /// <summary>
        /// Adapter for the current route. setUpBottomSheetView and setDelayStatus also use its time
        /// helpers, so it must be assigned before either of them runs.
        /// </summary>
        private LiveStatusRunningAdapter liveStatusAdapter;

        /// <summary>
        /// Holds "number name" text. setDataAfterDateSelectedAsync takes the train number back out
        /// of this text for every new request.
        /// </summary>
        private TextView TrainFullName;

        private FloatingActionButton refreshLiveStatus;

        /// <summary>
        /// Set in OnAttach, and used later for the cache directory, string resources and the share
        /// adapter.
        /// </summary>
        private Context context;

        /// <summary>
        /// The host activity, cast in OnAttach. OnResume uses it to rebuild the options menu.
        /// </summary>
        private AppCompatActivity appCompatActivity;

        /// <summary>
        /// Shows the journey date as "ddd, dd MMM yyyy". setDataAfterDateSelectedAsync and
        /// OnEditorAction parse this exact format back, so every writer of this text must use it.
        /// </summary>
        private TextView dateView;

        private TextView StatusMessage;

        /// <summary>
        /// Parent screen, stored only when newInstance was given exactly a LiveStatusFragment.
        /// OnStop raises a flag on it.
        /// </summary>
        private LiveStatusFragment livestatusFragment;

        /// <summary>
        /// Receives every touch of the refresh button in OnTouch. A reload starts only when it
        /// reports the touch sequence as handled.
        /// </summary>
        private Android.Views.GestureDetector gestureDetector;

        private float dX, dY;

        private int lastAction;

        /// <summary>
        /// Screen size in pixels, measured once in OnCreateView from the default display metrics.
        /// </summary>
        private double windowWidth, windowHight;

        /// <summary>
        /// The three date strings shown by ShowDatesDialog. OnListItemSelected indexes them by the
        /// clicked row.
        /// </summary>
        private string[] liveStatusDates;

        /// <summary>
        /// The date list dialog, kept so the cancel button and a row click can dismiss it.
        /// </summary>
        private App.AlertDialog alert;

        /// <summary>
        /// The fragment arguments. Key "LiveStatusData" holds the raw status JSON, and each
        /// successful date reload overwrites it, so the map and getRunningDateAsync always read the
        /// newest response.
        /// </summary>
        private Android.OS.Bundle ResultBundle;

        /// <summary>
        /// Creates the fragment. The exact type check means a subclass of LiveStatusFragment is not
        /// stored, and OnStop then skips the flag. A null bundle leaves Arguments unset, so
        /// OnCreateView shows today's date instead of the cached data.
        /// </summary>
        public static Android.Support.V4.App.Fragment newInstance(Android.OS.Bundle bundle, Android.Support.V4.App.Fragment livestatusFragment)
        {
            var liveStatusRunningFragment = new LiveStatusRunning();
            if (livestatusFragment.GetType() == typeof(LiveStatusFragment))
            {
                liveStatusRunningFragment.livestatusFragment = (LiveStatusFragment)livestatusFragment;
            }
            if (bundle != null)
            {
                liveStatusRunningFragment.Arguments = bundle;
            }
            return liveStatusRunningFragment;
        }

        /// <summary>
        /// Keeps the context and casts it to AppCompatActivity. A host of any other type throws
        /// here.
        /// </summary>
        public override void OnAttach(Android.Content.Context context)
        {
            base.OnAttach(context);
            this.context = context;
            appCompatActivity = (AppCompatActivity)context;
        }

        /// <summary>
        /// HasOptionsMenu makes the framework call OnCreateOptionsMenu, which adds the map action.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            HasOptionsMenu = true;
        }

        /// <summary>
        /// Builds the view the first time it is called, then returns the cached instance on later
        /// calls.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (fragmentView == null)
            {
                // Inflated without a parent; the returned view is attached by the framework.
                fragmentView = inflater.Inflate(Resource.Layout.layout_fragment_run_train_status, null);

                LiveStatusRecyclerView = (RecyclerView)fragmentView.FindViewById(Resource.Id.LiveStatusRecyclerView);
                dateView = (TextView)fragmentView.FindViewById(Resource.Id.DateView);
                TrainFullName = (TextView)fragmentView.FindViewById(Resource.Id.TrainName);
                StatusMessage = (TextView)fragmentView.FindViewById(Resource.Id.statusMessage);
                refreshLiveStatus = (FloatingActionButton)fragmentView.FindViewById(Resource.Id.refreshLiveStatus);

                DisplayMetrics displaymetrics = new DisplayMetrics();
                // GetSystemService returns a Java object, so JavaCast is needed to reach
                // IWindowManager and its default display.
                Android.Runtime.Extensions.JavaCast<IWindowManager>(this.Context.GetSystemService(Context.WindowService)).DefaultDisplay.GetMetrics(displaymetrics);
                windowHight = displaymetrics.HeightPixels;
                windowWidth = displaymetrics.WidthPixels;

                // The refresh button has no click handler. Its touches go to OnTouch, which passes
                // them to gestureDetector.
                refreshLiveStatus.SetOnTouchListener(this);
                gestureDetector = new Android.Views.GestureDetector(MainActivity.Current, new SingleTabConfirm());

                // The blink animation is loaded once. Its listener is this class, whose animation
                // callbacks do nothing.
                blinkAnim = AnimationUtils.LoadAnimation(MainActivity.Current, Resource.Animation.reverse_blink);
                blinkAnim.SetAnimationListener(this);

                appBar = (AppBarLayout)fragmentView.FindViewById(Resource.Id.appBar);

                bottomSlide = (LinearLayout)fragmentView.FindViewById(Resource.Id.bottomSlide);
                layoutBottomSheet = (LinearLayout)fragmentView.FindViewById(Resource.Id.layoutBottomSheet);
                share_bottom_sheet = (LinearLayout)fragmentView.FindViewById(Resource.Id.share_bottom_sheet);

                trainNameNum = (TextView)fragmentView.FindViewById(Resource.Id.trainNameNum);
                fromStation = (TextView)fragmentView.FindViewById(Resource.Id.fromStation);
                toStation = (TextView)fragmentView.FindViewById(Resource.Id.toStation);
                trainStatus = (TextView)fragmentView.FindViewById(Resource.Id.trainStatus);
                nextStop = (TextView)fragmentView.FindViewById(Resource.Id.nextStop);
                kmText = (TextView)fragmentView.FindViewById(Resource.Id.kmText);
                arrTimeText = (TextView)fragmentView.FindViewById(Resource.Id.arrTimeText);
                toReachStation = (TextView)fragmentView.FindViewById(Resource.Id.toReachStation);
                kmTextTo = (TextView)fragmentView.FindViewById(Resource.Id.kmTextTo);
                arrTimeTextTo = (TextView)fragmentView.FindViewById(Resource.Id.arrTimeTextTo);
                openColose = (ImageView)fragmentView.FindViewById(Resource.Id.openColose);

                delayText = (TextView)fragmentView.FindViewById(Resource.Id.delayText);
                discretebar = fragmentView.FindViewById<DiscreteSeekBar>(Resource.Id.discretebar);
                delayStatus = (LinearLayout)fragmentView.FindViewById(Resource.Id.delayStatus);
                shareImage = (ImageView)fragmentView.FindViewById(Resource.Id.shareImage);
                typeSpinner = (Spinner)fragmentView.FindViewById(Resource.Id.typeSpinner);
                imagePreview = (ImageView)fragmentView.FindViewById(Resource.Id.imagePreview);
                sharerecyclerview = (RecyclerView)fragmentView.FindViewById(Resource.Id.sharerecyclerview);

                // The share sheet starts collapsed. The shareImage click handler checks for this
                // state, so a tap while the sheet is open is ignored.
                shareBtmShtBehavior = BottomSheetBehavior.From(share_bottom_sheet);
                shareBtmShtBehavior.State = BottomSheetBehavior.StateCollapsed;
                shareBtmShtBehavior.SetBottomSheetCallback(new ShareBotomSheet(refreshLiveStatus));


                // The order matters here. The capture must be saved before ShareIt runs, because
                // ShareIt hands imagePath to the share adapter. The refresh button is hidden while
                // the share sheet is up.
                shareImage.Click += (s, args) =>
                {
                    if (shareBtmShtBehavior.State == BottomSheetBehavior.StateCollapsed)
                    {
                        var bitmap = TakeScreenShot(fragmentView);
                        SaveBitMap(bitmap);

                        ShareIt();
                        refreshLiveStatus.Visibility = ViewStates.Gone;
                    }
                };
                // Touches on the progress bar go to OnTouch, which consumes them. The bar only
                // displays the train's position and cannot be dragged.
                discretebar.SetOnTouchListener(this);
                // The main status sheet. Clicks on bottomSlide toggle it in OnClick; MyBotomSheet
                // is also given the header, the refresh button, the arrow icon and the app bar.
                sheetBehavior = BottomSheetBehavior.From(layoutBottomSheet);
                sheetBehavior.SetBottomSheetCallback(new MyBotomSheet(bottomSlide, refreshLiveStatus, openColose, appBar));

                bottomSlide.SetOnClickListener(this);

                // With arguments, the cached payload is drawn at once, and isFirstLoad makes the
                // first date reload expand the sheet if the train has passed its first station.
                // Without arguments, only today's date is shown.
                ResultBundle = Arguments;
                if (ResultBundle != null)
                {
                    SetOfflineData(ResultBundle);
                    isFirstLoad = true;
                }
                else
                {
                    dateView.Text = DateTime.Today.ToString("ddd, dd MMM yyyy");
                }
                // The date blinks to draw attention, and StopAnimation clears the blink after five
                // seconds.
                dateView.StartAnimation(blinkAnim);
                StopAnimation(dateView);
                // Selection is fixed at position 0 before the handler is attached. Android
                // spinners normally report their initial selection after layout, so this handler
                // usually runs once for position 0, which resolves the date and fetches the data.
                typeSpinner.SetSelection(0);
                typeSpinner.ItemSelected += Spinner_ItemSelectedAsync;

                // Opens the journey-date chooser with the origin station name and the shown date.
                // The source is left empty when the current status failed. The user's choice comes
                // back through OnItemPicked.
                dateView.Click += (s, args) =>
                {
                    var source = "";
                    if (result.Status)
                    {
                        source = result.Data.route[0].stationname;
                    }
                    var args1 = new Bundle();
                    args1.PutString("source", source);
                    args1.PutString("selectedDate", dateView.Text);
                    LiveStatusDatePickerDialog.NewInstance(args1, this).Show(((FragmentActivity)MainActivity.Current).SupportFragmentManager, "datePicker");
                };
            }

            return fragmentView;
        }

        /// <summary>
        /// The journey date from the arguments, in "dd-MM-yyyy" form.
        /// </summary>
        string SelectedDate = "";

        /// <summary>
        /// Draws the payload passed in the arguments without any network call. The JSON is read
        /// from the field ResultBundle, which OnCreateView sets to this same bundle just before the
        /// call. Any failure is logged and leaves the screen partly filled.
        /// </summary>
        private void SetOfflineData(Bundle resultBundle)
        {
            try
            {
                result = JsonConvert.DeserializeObject<LiveStatusRunningRoot>(ResultBundle.GetString("LiveStatusData"));
                // A stored date is converted from "dd-MM-yyyy" to the display format. Without one,
                // today's date is shown.
                if (ResultBundle.ContainsKey(SELECTEDDATE))
                {
                    SelectedDate = ResultBundle.GetString(SELECTEDDATE);
                    dateView.Text = DateTime.ParseExact(SelectedDate, "dd-MM-yyyy", null).ToString("ddd, dd MMM yyyy");
                }
                else
                {
                    dateView.Text = DateTime.Today.ToString("ddd, dd MMM yyyy");
                }
                // The train number and name are set before the status check, so they show even for
                // a failed status.
                TrainFullName.Text = result.Data.trainnumber + " " + result.Data.trainname;
                if (result.Status)
                {
                    // The runs-day strip is drawn in both branches. The message branch also fills
                    // StatusMessage.
                    if (result.Data.message != null)
                    {
                        StatusMessage.Text = result.Data.message;
                        SetupRunsday(fragmentView, result.Data.runson);
                    }
                    else
                    {
                        if (result.Data.runson != null)
                        {
                            SetupRunsday(fragmentView, result.Data.runson);
                        }
                    }
                    // Each load replaces both the layout manager and the adapter instead of
                    // updating the old adapter. The GPS and date reload paths repeat this
                    // sequence.
                    RecyclerView.LayoutManager layoutManager = new Android.Support.V7.Widget.LinearLayoutManager(MainActivity.Current, Android.Support.V7.Widget.LinearLayoutManager.Vertical, false);
                    LiveStatusRecyclerView.SetLayoutManager(layoutManager);
                    liveStatusAdapter = new LiveStatusRunningAdapter(MainActivity.Current, result.Data, LiveStatusRecyclerView);
                    LiveStatusRecyclerView.SetAdapter(liveStatusAdapter);
                    // TrainCurrentPos gives the index of the last arrived station. The list
                    // scrolls so that row is at the top, and only when it is above 0, so -1 and 0
                    // leave the list at its start.
                    if (TrainCurrentPos(result.Data.route) > 0)
                    {
                        ((LinearLayoutManager)LiveStatusRecyclerView.GetLayoutManager()).ScrollToPositionWithOffset(TrainCurrentPos(result.Data.route), 0);
                    }
                    appBar.SetExpanded(true, true);
                    // Runs after the adapter is set, because the bottom sheet shows delay details
                    // only when liveStatusAdapter is not null.
                    setUpBottomSheetView(result.Data);
                }
            }
            catch (Exception e)
            {
                NativeHelper.LogException("Live status Running ", e);
            }
        }

        /// <summary>
        /// Picks the journey date to show for today from the stored payload's run days and
        /// schedule, then either fetches that date or reports a future start. The flags from
        /// GetSystemTypeRunsDay are indexed by DayOfWeek and compared with "Y". Times are "HH:mm"
        /// strings joined to "dd-MM-yyyy" dates, and a parse failure is logged. Example: a train
        /// departing 22:00 on day 1 and arriving 06:00 on day 2 gives, on a run day, a window from
        /// today 22:00 to tomorrow 06:00.
        /// </summary>
        private void getRunningDateAsync(Android.OS.Bundle resultBundle)
        {
            LiveStatusRunningRoot liveStatusRunningRoot = JsonConvert.DeserializeObject<LiveStatusRunningRoot>(ResultBundle.GetString("LiveStatusData"));
            if (liveStatusRunningRoot.Status && liveStatusRunningRoot.Data != null)
            {

                // runson is preferred, with runsday as the fallback when runson is null.
                var systemResult = Constants.GetSystemTypeRunsDay(liveStatusRunningRoot.Data.runson == null ? liveStatusRunningRoot.Data.runsday : liveStatusRunningRoot.Data.runson);
                // The destination's day number is used as the count of calendar days the journey
                // spans. The destination date is the start date plus (day - 1).
                var trainRunningDaysFromSource = liveStatusRunningRoot.Data.route[liveStatusRunningRoot.Data.route.Count - 1].day;
                // DayOfWeek as a number, where Sunday is 0 and Saturday is 6, used to index the
                // run-day flags.
                var dayOfWeek = (int)DateTime.Today.DayOfWeek;

                // Case for today being a run day, where the start is assumed to be today.
                if (systemResult[dayOfWeek].Equals("Y"))
                {

                    try
                    {
                        var sourceinProcessedStartTime = DateTime.ParseExact(DateTime.Now.ToString("dd-MM-yyyy") + " " + liveStatusRunningRoot.Data.route[0].schdepdate, "dd-MM-yyyy HH:mm", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None);
                        // Formatting and re-parsing the current time cuts it to whole minutes, so
                        // it compares on the same footing as the schedule times.
                        var currentDate = DateTime.ParseExact(DateTime.Now.ToString("dd-MM-yyyy HH:mm"), "dd-MM-yyyy HH:mm", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None);
                        var destinationTime = DateTime.ParseExact(DateTime.Now.AddDays(trainRunningDaysFromSource - 1).ToString("dd-MM-yyyy") + " " + liveStatusRunningRoot.Data.route[liveStatusRunningRoot.Data.route.Count - 1].scharrdate, "dd-MM-yyyy HH:mm", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None);

                        // Today's instance is between departure and arrival, so today's date is
                        // shown.
                        if (currentDate > sourceinProcessedStartTime && currentDate < destinationTime)
                        {
                            isfutureTrain = false;
                            dateView.Text = currentDate.ToString("ddd, dd MMM yyyy");
                        }
                        else
                        {
                            isfutureTrain = false;
                            // Before today's departure, a train spanning several days may still be
                            // on an earlier run. Example: with day 2, departure 22:00 and arrival
                            // 06:00, at 03:00 the time is before 22:00 today and before 06:00
                            // tomorrow. GetTrainsPreRunningDay is then asked for an offset; a
                            // value above -1 is subtracted from today. Every other path in this
                            // branch shows today.
                            if (currentDate < sourceinProcessedStartTime)
                            {
                                if (trainRunningDaysFromSource > 1)
                                {
                                    if (currentDate < destinationTime)
                                    {
                                        var trainRunningBeforeSystemDate = Constants.GetTrainsPreRunningDay(systemResult, dayOfWeek, trainRunningDaysFromSource);
                                        if (trainRunningBeforeSystemDate > -1)
                                        {
                                            dateView.Text = currentDate.AddDays(-trainRunningBeforeSystemDate).ToString("ddd, dd MMM yyyy");
                                        }
                                        else
                                        {
                                            dateView.Text = currentDate.ToString("ddd, dd MMM yyyy");
                                        }
                                    }
                                    else
                                    {
                                        dateView.Text = currentDate.ToString("ddd, dd MMM yyyy");
                                    }
                                }
                                else
                                {
                                    dateView.Text = currentDate.ToString("ddd, dd MMM yyyy");
                                }
                            }
                            else if (currentDate > destinationTime)
                            {
                                dateView.Text = currentDate.ToString("ddd, dd MMM yyyy");
                            }
                        }
                    }
                    catch (Exception ex1)
                    {
                        NativeHelper.LogException("getRunningDateAsync ifpart" + liveStatusRunningRoot, ex1);
                    }
                }
                else
                {
                    // Today is not a run day, so the code looks back for an instance that started
                    // earlier. Its offset moves both ends of the window. Example: offset 1 with
                    // day 2 gives yesterday 22:00 to today 06:00.
                    try
                    {
                        var trainRunningBeforeSystemDate = Constants.GetTrainsPreRunningDay(systemResult, dayOfWeek, trainRunningDaysFromSource);
                        if (trainRunningBeforeSystemDate != -1)
                        {

                            var sourceinProcessedStartTime = DateTime.ParseExact(DateTime.Now.AddDays(-trainRunningBeforeSystemDate).ToString("dd-MM-yyyy") + " " + liveStatusRunningRoot.Data.route[0].schdepdate, "dd-MM-yyyy HH:mm", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None);
                            var currentDate = DateTime.ParseExact(DateTime.Now.ToString("dd-MM-yyyy HH:mm"), "dd-MM-yyyy HH:mm", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None);
                            var destinationTime = DateTime.ParseExact(DateTime.Now.AddDays(-trainRunningBeforeSystemDate + (trainRunningDaysFromSource - 1)).ToString("dd-MM-yyyy") + " " + liveStatusRunningRoot.Data.route[liveStatusRunningRoot.Data.route.Count - 1].scharrdate, "dd-MM-yyyy HH:mm", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None);

                            // Each outcome here shows that instance's start date. If the current
                            // minute equals the departure or arrival time exactly, no branch
                            // matches and the date text stays as it was.
                            if (currentDate > sourceinProcessedStartTime && currentDate < destinationTime)
                            {
                                dateView.Text = sourceinProcessedStartTime.ToString("ddd, dd MMM yyyy");
                                isfutureTrain = false;
                            }
                            else
                            {
                                if (currentDate < sourceinProcessedStartTime)
                                {
                                    dateView.Text = sourceinProcessedStartTime.ToString("ddd, dd MMM yyyy");
                                }
                                else if (currentDate > destinationTime)
                                {
                                    dateView.Text = sourceinProcessedStartTime.ToString("ddd, dd MMM yyyy");
                                }

                                isfutureTrain = false;
                            }
                        }
                        else
                        {
                            // No earlier instance is found, so the next run is looked up. A
                            // non-zero offset shows that future date and marks the train as
                            // future. Zero leaves both the date and isfutureTrain unchanged.
                            var upcomRunningTime = Constants.GetUpcomRunningDay(systemResult, dayOfWeek, trainRunningDaysFromSource);
                            if (upcomRunningTime != 0)
                            {
                                dateView.Text = DateTime.Now.AddDays(upcomRunningTime).ToString("ddd, dd MMM yyyy");
                                isfutureTrain = true;
                            }
                        }
                    }
                    catch (Exception ex2)
                    {
                        NativeHelper.LogException("getRunningDateAsync elsepart " + liveStatusRunningRoot, ex2);
                    }
                }
                // isfutureTrain is a field and keeps its previous value when no branch above set
                // it. A future train is not fetched: the loader is hidden and the start date is
                // shown in a toast.
                if (isfutureTrain == false)
                {

                    setDataAfterDateSelectedAsync();
                }
                else
                {
                    MainActivity.Current.FindViewById<Android.Widget.ProgressBar>(Resource.Id.progress_loader).Visibility = ViewStates.Gone;
                    NativeHelper.InitToast("Train will start running on " + dateView.Text, true);
                }
            }
            else
            {
                // A failed or empty stored payload only shows its message.
                NativeHelper.ShowToast(liveStatusRunningRoot.Message);

            }
        }

        /// <summary>
        /// Position 1 switches to GPS data. Position 0 resolves the date from the stored payload
        /// and fetches it. Other positions do nothing.
        /// </summary>
        private void Spinner_ItemSelectedAsync(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            Spinner spinner = (Spinner)sender;
            if (e.Position == 1)
            {
                GetSetGPSDataAsync();
            }
            else if (e.Position == 0 && ResultBundle != null)
            {
                MainActivity.Current.FindViewById<Android.Widget.ProgressBar>(Resource.Id.progress_loader).Visibility = ViewStates.Visible;
                getRunningDateAsync(ResultBundle);
            }
        }
        /// <summary>
        /// Fetches GPS-based status for the current train number. On success it replaces result, so
        /// sharing and the date chooser then use the GPS data. The await resumes on the UI thread,
        /// so the views can be updated directly.
        /// </summary>
        private async void GetSetGPSDataAsync()
        {
            MainActivity.Current.FindViewById<Android.Widget.ProgressBar>(Resource.Id.progress_loader).Visibility = ViewStates.Visible;
            var liveStatusRunningRoot = JsonConvert.DeserializeObject<LiveStatusRunningRoot>(await LiveStatusHTTPCall.LiveStatusGPSAsync(result.Data.trainnumber));
            if (liveStatusRunningRoot != null && liveStatusRunningRoot.Status)
            {
                result = liveStatusRunningRoot;
                RecyclerView.LayoutManager layoutManager = new Android.Support.V7.Widget.LinearLayoutManager(MainActivity.Current, Android.Support.V7.Widget.LinearLayoutManager.Vertical, false);
                LiveStatusRecyclerView.SetLayoutManager(layoutManager);
                liveStatusAdapter = new LiveStatusRunningAdapter(MainActivity.Current, result.Data, LiveStatusRecyclerView);
                LiveStatusRecyclerView.SetAdapter(liveStatusAdapter);
                if (TrainCurrentPos(result.Data.route) > 0)
                {
                    ((LinearLayoutManager)LiveStatusRecyclerView.GetLayoutManager()).ScrollToPositionWithOffset(TrainCurrentPos(result.Data.route), 0);
                }
                // Collapses the app bar so more of the route list is visible, unlike
                // SetOfflineData, which expands it.
                appBar.SetExpanded(false, true);
                setUpBottomSheetView(result.Data);
            }
            else
            {
                NativeHelper.InitToast(liveStatusRunningRoot?.Message ?? MainActivity.Current.GetString(Resource.String.server_down_error), true);
                // A failure shows the message and resets the spinner. Changing the selection back
                // to 0 raises ItemSelected, which falls back to the date-based reload.
                typeSpinner.SetSelection(0);
            }
            MainActivity.Current.FindViewById<Android.Widget.ProgressBar>(Resource.Id.progress_loader).Visibility = ViewStates.Gone;
        }
        /// <summary>
        /// Lists the apps that accept an ActionSend intent of this type in a four-column grid, then
        /// expands the share sheet. The adapter receives imagePath, the sheet behaviour, the
        /// refresh button and the current result.
        /// </summary>
        private void ShareIt()
        {
            var shareIntent = new Intent(Intent.ActionSend);
            shareIntent.SetType("application/image");

            IList<ResolveInfo> resInfoList = Activity.PackageManager.QueryIntentActivities(shareIntent, 0);
            sharerecyclerview.SetLayoutManager(new GridLayoutManager(MainActivity.Current, 4));
            recyclerview_adapter = new CustomShareAdapter(resInfoList, Context, imagePath, shareBtmShtBehavior, refreshLiveStatus, result);
            sharerecyclerview.SetAdapter(recyclerview_adapter);
            shareBtmShtBehavior.State = BottomSheetBehavior.StateExpanded;
        }
        /// <summary>
        /// Writes the capture into an "images" folder under the cache directory. Mkdir returns
        /// false when the folder already exists, which is harmless. The fixed file name means each
        /// share overwrites the previous image. Errors are logged and leave imagePath as it was
        /// before.
        /// </summary>
        private void SaveBitMap(Bitmap bitmap)
        {
            try
            {
                Java.IO.File cachePath = new Java.IO.File(context.CacheDir, "images");
                cachePath.Mkdir(); // don't forget to make the directory
                imagePath = cachePath + "/Train-Live-Status-Hotfoot.png";
                System.IO.FileStream stream = new System.IO.FileStream(imagePath, System.IO.FileMode.Create);
                // Compressed at quality 100 into the file stream, and also shown as the preview
                // inside the share sheet.
                bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
                imagePreview.SetImageBitmap(bitmap);
                stream.Close();
            }
            catch (Exception ex)
            {
                NativeHelper.LogException("Save ScreenShot", ex);
            }
        }
        /// <summary>
        /// Captures the whole window's root view, not only this fragment, so the app bar and the
        /// sheets are included. It enables the drawing cache and returns that cached bitmap.
        /// </summary>
        private Bitmap TakeScreenShot(View fragmentView)
        {
            View v1 = fragmentView.RootView;
            v1.DrawingCacheEnabled = true;
            Android.Graphics.Bitmap bitmap = v1.DrawingCache;

            return bitmap;
        }




        /// <summary>
        /// Index of the route entry flagged current, from FindIndex. It is -1 when no entry is
        /// flagged.
        /// </summary>
        int currentPos;
        LinearLayout bottomSlide, layoutBottomSheet, delayStatus, share_bottom_sheet;
        BottomSheetBehavior sheetBehavior, shareBtmShtBehavior;
        ImageView openColose;
        TextView trainNameNum, fromStation, toStation, trainStatus, nextStop, kmText, arrTimeText,
            toReachStation, kmTextTo, arrTimeTextTo, delayText;
        DiscreteSeekBar discretebar;
        AppBarLayout appBar;
        ImageView shareImage, imagePreview;
        string imagePath;
        Spinner typeSpinner;
        /// <summary>
        /// The payload behind the screen. It is replaced on the GPS path and read by the date
        /// chooser, the share adapter and the date reload's origin code.
        /// </summary>
        LiveStatusRunningRoot result;
        /// <summary>
        /// isfutureTrain is set by getRunningDateAsync. isFirstLoad is set when the fragment
        /// started with arguments and cleared after the first automatic expansion of the sheet.
        /// </summary>
        bool isfutureTrain, isFirstLoad;

        RecyclerView sharerecyclerview;
        RecyclerView.Adapter recyclerview_adapter;

        /// <summary>
        /// Fills the bottom sheet from one payload. The progress bar measures kilometres when the
        /// destination has a distance; otherwise it counts stations. Example: 10 stations with
        /// distance 0 give Max 9, and current index 4 gives progress 4. A destination at 850 km
        /// gives Max 850, and a current station at 320 gives progress 320.
        /// </summary>
        private void setUpBottomSheetView(LiveStatusRunningData data)
        {
            if (fragmentView != null)
            {

                if (data.route[data.route.Count - 1].distance == 0)
                {
                    discretebar.Max = data.route.Count - 1;
                }
                else
                {
                    discretebar.Max = data.route[data.route.Count - 1].distance;
                }
                trainNameNum.Text = data.trainnumber + " - " + data.trainname;

                // The status message is shortened for the sheet by relabelling its station prefix
                // and removing '#'. A message containing "Start" only loses the word before the
                // colon.
                if (!string.IsNullOrEmpty(data.message))
                {
                    if (data.message.Contains("Start"))
                    {
                        trainStatus.Text = data.message.Replace("station:", ": ").Replace("#", "");
                    }
                    else
                    {
                        trainStatus.Text = data.message.Replace("Last updated station:", "Arrived: ").Replace("Last station:", "Arrived: ").Replace("#", "");
                    }
                }
                // Station names are lower-cased, then title-cased with the current culture, so
                // "CENTRAL JUNCTION" becomes "Central Junction".
                fromStation.Text = System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(data.route[0].stationname.ToLower());
                toStation.Text = System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(data.route[data.route.Count - 1].stationname.ToLower());
                currentPos = data.route.FindIndex(x => x.current == true);
                // The destination is reached, so next stop, target, arrival times and full
                // progress all point at the last station, with 0 km left.
                if (data.route[data.route.Count - 1].arrived == true)
                {
                    nextStop.Text = System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(data.route[(data.route.Count - 1)].stationname.ToLower());
                    kmText.Text = (0).ToString() + "km - ";
                    arrTimeText.Text = data.route[(data.route.Count - 1)].actarrdate;
                    if (data.route[data.route.Count - 1].distance == 0)
                    {
                        discretebar.Progress = data.route.Count - 1;
                    }
                    else
                    {
                        discretebar.Progress = data.route[data.route.Count - 1].distance;
                    }
                    toReachStation.Text = System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(data.route[(data.route.Count - 1)].stationname.ToLower());
                    kmTextTo.Visibility = ViewStates.Gone;
                    arrTimeTextTo.Text = data.route[(data.route.Count - 1)].actarrdate;

                    // The delay is calculated only when the adapter exists, because setDelayStatus
                    // calls the adapter's time helpers. Otherwise the delay banner is hidden.
                    if (liveStatusAdapter != null)
                    {
                        setDelayStatus(data, (data.route.Count - 1));
                    }
                    else
                    {
                        delayStatus.Visibility = ViewStates.Gone;
                    }
                }
                else
                {
                    // In transit past the origin. The next stop is the entry after the current
                    // one, and its gap is the difference in cumulative distance. Example: current
                    // at 320 km and next at 365 km shows "45km - ". A gap of zero or less hides
                    // kmText. With currentPos of -1, or a null adapter and currentPos above 0,
                    // neither branch runs and the sheet keeps its earlier values.
                    if (liveStatusAdapter != null && currentPos > 0)
                    {
                        nextStop.Text = System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(data.route[(currentPos + 1)].stationname.ToLower());
                        if ((Convert.ToInt32(data.route[currentPos + 1].distance) - Convert.ToInt32(data.route[currentPos].distance)) > 0)
                        {
                            kmText.Text = (Convert.ToInt32(data.route[(currentPos + 1)].distance) - Convert.ToInt32(data.route[currentPos].distance)).ToString() + "km - ";
                        }
                        else
                        {
                            kmText.Visibility = ViewStates.Gone;
                        }
                        arrTimeText.Text = data.route[(currentPos + 1)].actarrdate;
                        if (data.route[data.route.Count - 1].distance == 0)
                        {
                            discretebar.Progress = currentPos;
                        }
                        else
                        {
                            discretebar.Progress = data.route[currentPos].distance;
                            // A current station with no distance would reset the bar to zero, so
                            // the previous station's distance is used. Example: distances 300, 0
                            // at currentPos 2 give progress 300.
                            if (discretebar.Progress == 0 && currentPos != 0)
                            {
                                try
                                {
                                    var prevDistance = data.route[currentPos - 1].distance;
                                    discretebar.Progress = data.route[currentPos - 1].distance;
                                }
                                catch (Exception ex)
                                {
                                    discretebar.Progress = data.route[currentPos].distance;
                                }
                            }
                        }
                        // The delay is reported at the station before the current one.
                        setDelayStatus(data, currentPos - 1);
                        toReachStation.Text = System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(data.route[data.route.Count - 1].stationname.ToLower());
                        // Remaining distance to the destination. Example: 850 - 320 shows "530km -
                        // ". It is hidden when nothing remains.
                        if ((Convert.ToInt32(data.route[data.route.Count - 1].distance) - Convert.ToInt32(data.route[currentPos].distance)) > 0)
                        {
                            kmTextTo.Visibility = ViewStates.Visible;
                            kmTextTo.Text = (Convert.ToInt32(data.route[data.route.Count - 1].distance) - Convert.ToInt32(data.route[currentPos].distance)).ToString() + "km - ";
                        }
                        else
                        {
                            kmTextTo.Visibility = ViewStates.Gone;
                        }
                        arrTimeTextTo.Text = data.route[data.route.Count - 1].actarrdate;

                    }
                    else if (currentPos == 0)
                    {
                        nextStop.Text = System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(data.route[(currentPos + 1)].stationname.ToLower());
                        if (Convert.ToInt32(data.route[currentPos + 1].distance - Convert.ToInt32(data.route[currentPos].distance)) > 0)
                        {
                            kmText.Text = Convert.ToInt32(data.route[(currentPos + 1)].distance - Convert.ToInt32(data.route[currentPos].distance)).ToString() + "km - ";
                            arrTimeText.Text = data.route[(currentPos + 1)].actarrdate;
                        }
                        else
                        {
                            kmText.Visibility = ViewStates.Gone;
                            arrTimeText.Visibility = ViewStates.Gone;
                        }
                        if (data.route[data.route.Count - 1].distance == 0)
                        {
                            discretebar.Progress = currentPos;
                        }
                        else
                        {
                            discretebar.Progress = data.route[currentPos].distance;
                        }

                        setDelayStatus(data, (currentPos));
                        toReachStation.Text = System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(data.route[(data.route.Count - 1)].stationname.ToLower());
                        kmTextTo.Visibility = ViewStates.Visible;
                        kmTextTo.Text = Convert.ToInt32(data.route[data.route.Count - 1].distance).ToString() + "km - ";
                        arrTimeTextTo.Text = data.route[(data.route.Count - 1)].actarrdate;

                    }
                }
            }
        }

        /// <summary>
        /// Shows the delay banner for one route entry. It needs non-empty scharr, scharrdate and
        /// actarrdate, and is hidden otherwise. Usable arrival times give a delay amount from the
        /// adapter, and the colour comes from SetIsEarly on the same times. At position 0
        /// departure times are used, because the origin has no arrival. Entries without usable
        /// arrival data fall back to departure times, and show a delay only at position 0.
        /// </summary>
        private void setDelayStatus(LiveStatusRunningData liveStatusData, int position)
        {
            if (!string.IsNullOrEmpty(liveStatusData.route[position].scharr) && !string.IsNullOrEmpty(liveStatusData.route[position].scharrdate) && !string.IsNullOrEmpty(liveStatusData.route[position].actarrdate))
            {
                // Entries with a blank scharr, or either date equal to the literal "U.A.", take
                // the departure-based fallback branch below.
                if (liveStatusData.route[position].scharr.Trim() != "" && liveStatusData.route[position].scharrdate != "U.A." && liveStatusData.route[position].actarrdate != "U.A.")
                {
                    if (position == 0)
                    {
                        var arrivalData = liveStatusAdapter.calculateArrivalTime(liveStatusData.route[position].schdepdate, liveStatusData.route[position].actdepdate);

                        delayStatus.Visibility = ViewStates.Visible;
                        if (liveStatusAdapter.SetIsEarly(liveStatusData.route[position].schdepdate, liveStatusData.route[position].actdepdate))
                        {
                            delayStatus.SetBackgroundColor(Color.ParseColor("#009688"));

                        }
                        else
                        {
                            delayStatus.SetBackgroundColor(Color.ParseColor("#ff500f"));
                        }
                        delayText.Text = liveStatusAdapter.CalculateDelayHours(arrivalData, false) + " at " + liveStatusData.route[position].stationname;
                    }
                    else
                    {
                        // Entries whose scharr is "RT" are handled in the else branch. There the
                        // arguments to calculateArrivalTime are swapped, and a zero result shows
                        // the on-time string instead of a delay.
                        if (liveStatusData.route[position].scharr != "RT")
                        {
                            var arrivalData = liveStatusAdapter.calculateArrivalTime(liveStatusData.route[position].scharrdate, liveStatusData.route[position].actarrdate);

                            delayStatus.Visibility = ViewStates.Visible;
                            if (liveStatusAdapter.SetIsEarly(liveStatusData.route[position].scharrdate, liveStatusData.route[position].actarrdate))
                            {
                                delayStatus.SetBackgroundColor(Color.ParseColor("#009688"));
                            }
                            else
                            {
                                delayStatus.SetBackgroundColor(Color.ParseColor("#ff500f"));
                            }
                            delayText.Text = liveStatusAdapter.CalculateDelayHours(arrivalData, false) + " at " + liveStatusData.route[position].stationname;
                        }
                        else
                        {
                            var arrivalData = liveStatusAdapter.calculateArrivalTime(liveStatusData.route[position].actarrdate, liveStatusData.route[position].scharrdate);

                            if (arrivalData == 0)
                            {
                                delayStatus.SetBackgroundColor(Color.ParseColor("#009688"));
                                delayStatus.Visibility = ViewStates.Visible;
                                delayText.Text = context.GetString(Resource.String.train_arrived_in_time);
                            }
                            else
                            {
                                delayText.Text = "Reached " + liveStatusAdapter.CalculateBeforeHours(arrivalData) + " at " + liveStatusData.route[position].stationname;
                                delayStatus.Visibility = ViewStates.Visible;
                                delayStatus.SetBackgroundColor(Color.ParseColor("#009688"));
                            }
                        }
                    }

                }
                else
                {
                    // Fallback: only the origin with a non-zero departure difference shows a
                    // delay. Otherwise the text is cleared, and the banner keeps whatever
                    // visibility it had.
                    var arrivalData = liveStatusAdapter.calculateArrivalTime(liveStatusData.route[position].schdepdate, liveStatusData.route[position].actdepdate);
                    if (position == 0 && arrivalData != 0)

                    {
                        delayStatus.SetBackgroundColor(Color.ParseColor("#ff500f"));
                        delayStatus.Visibility = ViewStates.Visible;
                        delayText.Text = liveStatusAdapter.CalculateDelayHours(arrivalData, false) + " at " + liveStatusData.route[position].stationname;
                    }
                    else
                    {
                        delayText.Text = "";
                    }
                }
            }
            else
            {
                delayStatus.Visibility = ViewStates.Gone;
            }
        }
        /// <summary>
        /// Arguments key holding the journey date as "dd-MM-yyyy".
        /// </summary>
        string SELECTEDDATE = "selected_date";

        /// <summary>
        /// Runs on the UI context. After five seconds it stops the blink started in OnCreateView.
        /// Nothing is scheduled when no view is given.
        /// </summary>
        private async void StopAnimation(TextView dateView)
        {
            if (dateView != null)
            {
                await Task.Delay(5000);
                dateView.ClearAnimation();
            }
        }

        Animation blinkAnim;

        /// <summary>
        /// Colours the seven day circles from comma-separated flags. Entry i maps to the i-th id
        /// from NativeHelper.runsday(). "N" shows the grey circle and any other value the active
        /// one. Example: "Y,N,Y,Y,Y,Y,Y" greys only the second circle. With fewer than seven
        /// entries nothing changes.
        /// </summary>
        private void SetupRunsday(View view, string rundays)
        {
            var daysResource = NativeHelper.runsday();
            var arraydays = rundays.Split(',');
            if(arraydays.Length >= 7)
            for (var i = 0; i < 7; i++)
            {
                if (arraydays[i].Equals("N"))
                {
                    view.FindViewById<TextView>(daysResource[i]).SetBackgroundResource(Resource.Drawable.circle_days_gray);
                }
                else
                {
                    view.FindViewById<TextView>(daysResource[i]).SetBackgroundResource(Resource.Drawable.circle_days);
                }
            }
        }
        /// <summary>
        /// Invalidating the menu makes the activity rebuild it, so this fragment's map action is
        /// present after resuming.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            appCompatActivity.InvalidateOptionsMenu();
        }

        /// <summary>
        /// Reads the two characters that start three after the last "by", that is, just after "by
        /// ". Example: "late by 15 minutes" reads "15", which is at least 1, so it returns true.
        /// </summary>
        private bool isTrainDelayed(string message)
        {
            var startpos = message.LastIndexOf("by");
            var endpos = message.IndexOf("minutes");
            if (Convert.ToInt32(message.Substring(startpos + 3, 2)) >= 1)
            {
                return true;
            }
            return false;

        }

        /// <summary>
        /// Joins the first letter of each day code, each followed by a space. Example: codes "MON"
        /// and "TUE" give "M T ".
        /// </summary>
        private string calcRunDays(List<LiveStatusRunday> rundays)
        {
            string days = "";
            foreach (var day in rundays)
            {
                days += day.code[0].ToString() + " ";
            }
            return days;
        }

        /// <summary>
        /// The parent is flagged before the base stop runs, which it can check when it is shown
        /// again.
        /// </summary>
        public override void OnStop()
        {
            if (livestatusFragment != null)
            {
                livestatusFragment.backfromLiveStatusRunning = true;
            }
            base.OnStop();
        }

        /// <summary>
        /// Counts the leading run of arrived stations and returns the index of the last one.
        /// Example: arrived flags T, T, F give 1. Five stations that have all arrived give 4. A
        /// first station not yet arrived, or an empty route, gives -1. Callers scroll only when the
        /// result is above 0.
        /// </summary>
        private int TrainCurrentPos(List<LiveStatusRunningRoute> route)
        {
            int i = 0;
            var isThere = false;
            foreach (var item in route)
            {
                if (!item.arrived)
                {
                    isThere = true;
                    break;
                }
                i++;
            }
            if (isThere || i == route.Count)
            {
                return (i - 1);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Lists yesterday, today and tomorrow as "dd-MM-yyyy" in an alert. A tap goes to
        /// OnListItemSelected and cancel simply dismisses the alert.
        /// </summary>
        private void ShowDatesDialog()
        {

            App.AlertDialog.Builder buildingAlertDialog = new App.AlertDialog.Builder(MainActivity.Current);
            alert = buildingAlertDialog.Create();
            var v = LayoutInflater.Inflate(Resource.Layout.custom_alert_list_layout, null);
            alert.SetView(v);
            alert.SetTitle(MainActivity.Current.GetString(Resource.String.alert_selectDate));
            liveStatusDates = getLiveStatusDates();
            ListView lvStateList = (ListView)v.FindViewById(Resource.Id.lvList);
            ArrayAdapter<string> stationListAdapter = new ArrayAdapter<string>(context, Resource.Layout.simple_list_item, liveStatusDates);
            lvStateList.Adapter = stationListAdapter;
            lvStateList.ItemClick += OnListItemSelected;
            alert.SetButton2(MainActivity.Current.GetString(Resource.String.cancel), (c, ev) =>
            {
                alert.Dismiss();
            });
            alert.SetCancelable(true);
            alert.Show();

        }

        /// <summary>
        /// Copies the chosen string into the date view, closes the dialog and reloads with the
        /// loader shown.
        /// </summary>
        private void OnListItemSelected(object sender, AdapterView.ItemClickEventArgs e)
        {
            MainActivity.Current.FindViewById<Android.Widget.ProgressBar>(Resource.Id.progress_loader).Visibility = ViewStates.Visible;
            dateView.Text = liveStatusDates[e.Position];
            alert.Dismiss();
            MainActivity.Current.FindViewById<Android.Widget.ProgressBar>(Resource.Id.progress_loader).Visibility = ViewStates.Visible;
            setDataAfterDateSelectedAsync();
        }

        /// <summary>
        /// Fetches status for the shown date and redraws the list and sheet. A response of "" or
        /// "Error" skips the redraw. Parsing or binding failures are logged together with the raw
        /// response. Whatever the outcome, the shown date is saved under "TrainSearchedDate" and
        /// the loader is hidden at the end.
        /// </summary>
        private async void setDataAfterDateSelectedAsync()
        {
            DateTime result1 = DateTime.ParseExact(dateView.Text, "ddd, dd MMM yyyy", null);
            var selectedDate = result1.ToString("dd-MM-yyyy");
            // The origin code comes from the first route entry of result, and the train number
            // comes from the title text.
            var response = (await LiveStatusCall(GetTrainNameNumber.getTrainNumberFromTrainFullName(TrainFullName.Text), selectedDate, result.Data.route[0].stationcode));
            if (response != "" && response != "Error")
            {
                try
                {
                    var liveStatusRunningRoot = JsonConvert.DeserializeObject<LiveStatusRunningRoot>(response);
                    if (liveStatusRunningRoot.Data != null)
                    {
                        // The raw JSON is stored back into the arguments, so the map and later
                        // date resolution read this response.
                        ResultBundle.PutString("LiveStatusData", response);
                        StatusMessage.Text = liveStatusRunningRoot.Data.message;
                        RecyclerView.LayoutManager layoutManager = new Android.Support.V7.Widget.LinearLayoutManager(MainActivity.Current, Android.Support.V7.Widget.LinearLayoutManager.Vertical, false);
                        LiveStatusRecyclerView.SetLayoutManager(layoutManager);
                        liveStatusAdapter = new LiveStatusRunningAdapter(MainActivity.Current, liveStatusRunningRoot.Data, LiveStatusRecyclerView);
                        LiveStatusRecyclerView.SetAdapter(liveStatusAdapter);
                        if (TrainCurrentPos(liveStatusRunningRoot.Data.route) > 0)
                        {
                            ((LinearLayoutManager)LiveStatusRecyclerView.GetLayoutManager()).ScrollToPositionWithOffset(TrainCurrentPos(liveStatusRunningRoot.Data.route), 0);
                        }
                        appBar.SetExpanded(false, true);
                        setUpBottomSheetView(liveStatusRunningRoot.Data);
                    }
                    else
                    {
                        NativeHelper.ShowToast(liveStatusRunningRoot.Message);
                    }
                }
                catch (Exception e)
                {
                    // Serializing the string quotes and escapes it, so the whole response fits
                    // inside the log message.
                    var serializedData = JsonConvert.SerializeObject(response);
                    NativeHelper.LogException("LiveStatusRunning setDataAfterDateSelectedAsync-->" + serializedData, e);
                }
            }
            // The date is stored whether or not the fetch succeeded. The save is started without
            // being awaited.
            if (Application.Current.Properties.ContainsKey("TrainSearchedDate"))
            {
                Application.Current.Properties["TrainSearchedDate"] = this.dateView.Text;
                Application.Current.SavePropertiesAsync();
            }
            else
            {
                Application.Current.Properties.TryAdd("TrainSearchedDate", this.dateView.Text);
                Application.Current.SavePropertiesAsync();
            }

            // On the first load only, the sheet expands if the train has moved past its origin.
            // currentPos is the value set by the latest setUpBottomSheetView call.
            if (currentPos > 0 && isFirstLoad)
            {
                sheetBehavior.State = BottomSheetBehavior.StateExpanded;
                isFirstLoad = false;
            }
            MainActivity.Current.FindViewById<Android.Widget.ProgressBar>(Resource.Id.progress_loader).Visibility = ViewStates.Gone;
        }
        /// <summary>
        /// Runs the request on the thread pool. Task.Run unwraps the inner task, and
        /// ConfigureAwait(true) returns to the caller's context, so callers can update views after
        /// awaiting.
        /// </summary>
        private async Task<string> LiveStatusCall(string trainNum, string date, string sourcestationcode)
        {
            var result = await Task.Run(() =>
            {
                return LiveStatusHTTPCall.LiveStatusAsync(trainNum, date, sourcestationcode);
            }).ConfigureAwait(true);
            return result;
        }
        private void setAdapter()
        {

        }
        /// <summary>
        /// Yesterday, today and tomorrow as "dd-MM-yyyy" strings, in that order.
        /// </summary>
        private String[] getLiveStatusDates()
        {
            string[] dateArr = new string[3];
            dateArr[0] = DateTime.Now.AddDays(-1).ToString("dd-MM-yyyy");
            dateArr[1] = DateTime.Now.ToString("dd-MM-yyyy");
            dateArr[2] = DateTime.Now.AddDays(1).ToString("dd-MM-yyyy");

            return dateArr;
        }

        /// <summary>
        /// Adds this screen's items, including the map action, to the activity menu.
        /// </summary>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater menuInflater)
        {
            base.OnCreateOptionsMenu(menu, menuInflater);
            menuInflater.Inflate(Resource.Menu.live_status_running_menu, menu);
        }

        /// <summary>
        /// The map action opens the route map with the current arguments, which hold the latest
        /// JSON. Returning true marks the item as handled.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.action_stop)
            {
                MainActivity.Current.RunOnUiThread(() =>
                {
                    MainActivity.bringFragment(MainActivity.Current, LiveStatusRunningMap.newInstance(ResultBundle), true, null);
                });
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Opens the platform calendar preset to the shown date. Month is reduced by 1 because the
        /// picker's months start at 0. Selection is limited to 7 days back, widened by one second,
        /// up to 7 days ahead. The result comes to OnDateSet.
        /// </summary>
        public bool OnEditorAction()
        {
            DateTime result = DateTime.ParseExact(dateView.Text, "ddd, dd MMM yyyy", null);
            var dialog = new DatePickerDialog(MainActivity.Current, OnDateSet, result.Year, result.Month - 1, result.Day);
            dialog.DatePicker.MinDate = ((DateTimeOffset)DateTimeOffset.Now.AddDays(-7)).ToUnixTimeMilliseconds() - 1000;
            dialog.DatePicker.MaxDate = ((DateTimeOffset)DateTimeOffset.Now.AddDays(7)).ToUnixTimeMilliseconds();
            dialog.Show();
            return false;
        }

        /// <summary>
        /// A date more than 8 days back or more than 7 days ahead resets the display to today and
        /// does not fetch. Any other date is shown and fetched.
        /// </summary>
        private void OnDateSet(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            if (e.Date < DateTime.Now.AddDays(-8) || e.Date > (DateTime.Now.AddDays(7)))
            {
                dateView.Text = DateTime.Now.ToString("ddd, dd MMM yyyy");
                NativeHelper.ShowToast("Invalid date selected");
            }
            else
            {
                MainActivity.Current.FindViewById<Android.Widget.ProgressBar>(Resource.Id.progress_loader).Visibility = ViewStates.Visible;
                dateView.Text = e.Date.ToString("ddd, dd MMM yyyy");
                setDataAfterDateSelectedAsync();
            }
        }

        /// <summary>
        /// The listener callbacks required by IAnimationListener have no work to do.
        /// </summary>
        public void OnAnimationEnd(Animation animation)
        {
            return;
        }

        public void OnAnimationRepeat(Animation animation)
        {
            return;
        }

        public void OnAnimationStart(Animation animation)
        {
            return;
        }

        /// <summary>
        /// Every touch on the refresh button is consumed. Only a touch that gestureDetector reports
        /// as handled reloads, using the mode the spinner shows: 0 for date and 1 for GPS. Touches
        /// on the progress bar are consumed as well, and all other views get false.
        /// </summary>
        public bool OnTouch(View v, MotionEvent ev)
        {
            switch (v.Id)
            {
                case Resource.Id.refreshLiveStatus:
                    if (gestureDetector.OnTouchEvent(ev))
                    {
                        MainActivity.Current.FindViewById<Android.Widget.ProgressBar>(Resource.Id.progress_loader).Visibility = ViewStates.Visible;
                        if (typeSpinner.SelectedItemPosition == 0)
                        {
                            setDataAfterDateSelectedAsync();
                        }
                        else if (typeSpinner.SelectedItemPosition == 1)
                        {
                            GetSetGPSDataAsync();
                        }
                        return true;
                    }
                    else
                    {
                        return true;
                    }
                case Resource.Id.discretebar:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Toggles the status sheet. Expanding swaps in the close icon, collapses the app bar and
        /// disables refresh, and collapsing reverses all three.
        /// </summary>
        public void OnClick(View v)
        {
            if (v.Id == Resource.Id.bottomSlide)
            {
                if (sheetBehavior.State != BottomSheetBehavior.StateExpanded)
                {
                    sheetBehavior.State = BottomSheetBehavior.StateExpanded;
                    openColose.SetImageDrawable(ContextCompat.GetDrawable(MainActivity.Current, Resource.Drawable.close));
                    appBar.SetExpanded(false, true);
                    refreshLiveStatus.Enabled = false;
                }
                else
                {
                    sheetBehavior.State = BottomSheetBehavior.StateCollapsed;
                    openColose.SetImageDrawable(ContextCompat.GetDrawable(MainActivity.Current, Resource.Drawable.up_arrow));
                    appBar.SetExpanded(true, true);
                    refreshLiveStatus.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Handles ids from LiveStatusDatePickerDialog. 1 opens the calendar. 2 to 5 set two days
        /// ago, yesterday, today and tomorrow, then reload with the loader shown. Other ids are
        /// ignored.
        /// </summary>
        public void OnItemPicked(int buttonId)
        {
            switch (buttonId)
            {
                case 1:
                    OnEditorAction();
                    break;
                case 2:
                    if (dateView != null)
                    {
                        dateView.Text = DateTime.Now.AddDays(-2).ToString("ddd, dd MMM yyyy");
                        MainActivity.Current.FindViewById<Android.Widget.ProgressBar>(Resource.Id.progress_loader).Visibility = ViewStates.Visible;
                        setDataAfterDateSelectedAsync();
                    }
                    break;
                case 3:
                    if (dateView != null)
                    {
                        dateView.Text = DateTime.Now.AddDays(-1).ToString("ddd, dd MMM yyyy");
                        MainActivity.Current.FindViewById<Android.Widget.ProgressBar>(Resource.Id.progress_loader).Visibility = ViewStates.Visible;
                        setDataAfterDateSelectedAsync();
                    }
                    break;
                case 4:
                    if (dateView != null)
                    {
                        dateView.Text = DateTime.Now.ToString("ddd, dd MMM yyyy");
                        MainActivity.Current.FindViewById<Android.Widget.ProgressBar>(Resource.Id.progress_loader).Visibility = ViewStates.Visible;
                        setDataAfterDateSelectedAsync();
                    }
                    break;
                case 5:
                    if (dateView != null)
                    {
                        dateView.Text = DateTime.Now.AddDays(1).ToString("ddd, dd MMM yyyy");
                        MainActivity.Current.FindViewById<Android.Widget.ProgressBar>(Resource.Id.progress_loader).Visibility = ViewStates.Visible;
                        setDataAfterDateSelectedAsync();
                    }
                    break;
            }
        }
    }
}
