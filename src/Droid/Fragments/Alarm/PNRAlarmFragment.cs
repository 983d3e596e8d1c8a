/*
 * Lets the user pick how long before boarding to be reminded of a booked ticket, saves that
 * reminder, and shows the saved reminders in a second tab. OnCreateView builds two views once and
 * hands them to ViewPagerAdapter. A tap on a lead time in the first view runs SetAlarmAsync, which
 * parses boarding date and time from the ticket JSON in the arguments, subtracts the lead time and
 * passes the new alarm to SaveAlarm. Saving and loading go through processCall on a worker thread,
 * and FillAlarmList rebuilds the list afterwards. The static adapter and views let ShowAlert and
 * DeleteClcikListener, which run without a fragment instance, delete rows from the list loaded
 * last.
 */
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using System;
using Android.Support.V4.Content;
using Android.Content;
using RailApp.Helpers;
using RailApp.Services;
using Newtonsoft.Json;
using System.Collections.Generic;
using Android.Support.V7.Widget;
using Android.Support.V7.App;
using Android.Content.PM;
using Java.Interop;

namespace RailApp.Droid.Fragments.Alarm
{

    public class PNRAlarmFragment : Fragment
    {

        private View fragmentView;
        private Context context;
        private Android.Support.V7.Widget.Toolbar toolbar;
        private Android.Support.V4.View.ViewPager viewPager;
        private Android.Support.Design.Widget.TabLayout tablayout;
        private View pnr_alarmView;
        private View pnr_alarmListView;
        private LocalBroadcastManager manager;
        private ListView listView;
        private TextView detailPnr;
        /// <summary>
        /// Arguments given to newInstance; InitializePNRAlarmView reads the "pnr" key and
        /// SetAlarmAsync the "object" key, which holds a serialized RestPnrStatus.
        /// </summary>
        private Bundle dataFromPNR;
        private alarm pnrAlarm;
        private AppCompatActivity appCompatActivity;
        private Android.Support.V7.App.ActionBar actionBar;
        private ListView list;
        private Android.Support.V7.Widget.RecyclerView alrmRecyclerView;
        /// <summary>
        /// Static, like relativeLayout1 and adapter, so the static delete path can reach the views
        /// and list of the fragment that last ran FillAlarmList.
        /// </summary>
        static TextView no_records_text;
        List<alarm> responselist;
        static View relativeLayout1;
        public static AlarmListAdapter adapter;
        private RecyclerView.LayoutManager recyclerview_layoutmanger;

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            // The host must be an AppCompatActivity or this cast throws; OnCreateView later
            // installs the toolbar as its support action bar.
            appCompatActivity = (AppCompatActivity)context;
            this.context = context;
        }
        public static Fragment newInstance(Bundle bundle)
        {
            var _PnrAlarmFragment = new PNRAlarmFragment();
            if (bundle != null)
            {
                _PnrAlarmFragment.Arguments = bundle;
            }
            return _PnrAlarmFragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Needed for the framework to call OnCreateOptionsMenu, which empties the menu while
            // this fragment shows.
            HasOptionsMenu = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The inflated view is kept across calls, so returning to the fragment reuses the
            // pages and tabs instead of inflating them again; only the toolbar setup below runs
            // every time.
            if (fragmentView == null)
            {
                // Must be set before the two Initialize calls, which both read it.
                dataFromPNR = Arguments;

                fragmentView = inflater.Inflate(Resource.Layout.fragment_pnralarm, null);
                viewPager = fragmentView.FindViewById<Android.Support.V4.View.ViewPager>(Resource.Id.viewPager);

                tablayout = fragmentView.FindViewById<Android.Support.Design.Widget.TabLayout>(Resource.Id.tabs);

                InitializePNRAlarmView();
                InitializePNRAlarmListView();

                // Both pages must exist before the adapter is built, since it holds the views
                // themselves; titles are in page order, new alarm first.
                viewPager.Adapter = new ViewPagerAdapter(pnr_alarmView, pnr_alarmListView, new string[] {
                    Resources.GetString(Resource.String.New_Alarm),
                    Resources.GetString(Resource.String.Alarms_List)
                });

                tablayout.SetupWithViewPager(viewPager);
            }
            // Applied on every call, so the title, colour and up arrow are set even when the
            // cached view is returned.
            toolbar = ((MainActivity)MainActivity.Current).FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            if (toolbar != null)
            {
                toolbar.SetBackgroundColor(Android.Graphics.Color.ParseColor("#125073"));
                appCompatActivity.SetSupportActionBar(toolbar);
                actionBar = appCompatActivity.SupportActionBar;
                actionBar.Title = Resources.GetString(Resource.String.Set_Reminder);
                actionBar.SetDisplayHomeAsUpEnabled(true);
            }
            return fragmentView;

        }
        void InitializePNRAlarmView()
        {
            pnr_alarmView = LayoutInflater.From(context).Inflate(Resource.Layout.pnr_alarm_list, null);
            listView = pnr_alarmView.FindViewById<ListView>(Resource.Id.dynamicList);

            // Rows come from the alarm_list string array, so the position mapping in the handler
            // below depends on that array's order.
            ArrayAdapter<string> adapter = new ArrayAdapter<string>(context, Resource.Layout.simple_list_item_1_white, Android.Resource.Id.Text1, Resources.GetStringArray(Resource.Array.alarm_list));
            listView.Adapter = adapter;
            listView.ItemClick += (sender, e) =>
            {
                // Each row position maps to a lead time before boarding, from 5 minutes at
                // position 0 to 60 days at position 10; a position past 10 does nothing.
                if (e.Position == 0)
                {
                    SetAlarmAsync(5, DaysHours.MINUTES);
                }
                else if (e.Position == 1)
                {
                    SetAlarmAsync(15, DaysHours.MINUTES);
                }
                else if (e.Position == 2)
                {
                    SetAlarmAsync(30, DaysHours.MINUTES);
                }
                else if (e.Position == 3)
                {
                    SetAlarmAsync(1, DaysHours.HOURS);
                }
                else if (e.Position == 4)
                {
                    SetAlarmAsync(5, DaysHours.HOURS);
                }
                else if (e.Position == 5)
                {
                    SetAlarmAsync(12, DaysHours.HOURS);
                }
                else if (e.Position == 6)
                {
                    SetAlarmAsync(1, DaysHours.DAYS);
                }
                else if (e.Position == 7)
                {
                    SetAlarmAsync(7, DaysHours.DAYS);
                }
                else if (e.Position == 8)
                {
                    SetAlarmAsync(15, DaysHours.DAYS);
                }
                else if (e.Position == 9)
                {
                    SetAlarmAsync(30, DaysHours.DAYS);
                }
                else if (e.Position == 10)
                {
                    SetAlarmAsync(60, DaysHours.DAYS);
                }
            };
            detailPnr = pnr_alarmView.FindViewById<TextView>(Resource.Id.pnr);
            // Requires newInstance to have been given a bundle; without one, dataFromPNR is null
            // here.
            detailPnr.Text = dataFromPNR.GetString("pnr");
        }
        void InitializePNRAlarmListView()
        {
            pnr_alarmListView = LayoutInflater.From(context).Inflate(Resource.Layout.alarm_list, null);
            no_records_text = pnr_alarmListView.FindViewById<TextView>(Resource.Id.no_records_text);
            relativeLayout1 = pnr_alarmListView.FindViewById<View>(Resource.Id.relativeLayout1);
            alrmRecyclerView = pnr_alarmListView.FindViewById<Android.Support.V7.Widget.RecyclerView>(Resource.Id.alarmRecyclerView);
            // Loads the saved reminders as soon as the list page is built, so the second tab is
            // filled before it is first shown.
            FillAlarmList();
        }
        void SetAlarmAsync(int time, DaysHours daysHours)
        {
            // The ticket is read back from the argument JSON on every tap, so the values used are
            // always those passed in.
            var data = JsonConvert.DeserializeObject<RestPnrStatus>(dataFromPNR.GetString("object"));

            string timec = "";

            // DD-MM-YYYY HH:MM  09-09-2021 12:30
            if (!string.IsNullOrEmpty(data.BoardingTime) && !string.IsNullOrEmpty(data.BoardingDate))
            {
                try
                {
                    DateTime Alarmdate;
                    // The date part may use slashes, dashes, or a month name followed by a comma,
                    // and the time must be 24-hour HH:mm; any other shape makes ParseExact throw,
                    // which the catch below logs with nothing saved.
                    string[] formatStrings = { "dd/MM/yyyy HH:mm", "dd-MM-yyyy HH:mm", "dd MMM, yyyy HH:mm" };
                    Alarmdate = DateTime.ParseExact(data.BoardingDate.Trim() + " " + data.BoardingTime.Trim(), formatStrings, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None);
                    // Kept as text so the log entry below shows the boarding time if a later step
                    // throws; it stays empty if parsing itself failed.
                    timec = Alarmdate.ToString();

                    // The lead time is subtracted from boarding: boarding at 12:30 with 1 hour
                    // gives 11:30 that day, and with 1 day gives 12:30 the day before.
                    if (daysHours == DaysHours.DAYS)
                    {
                        Alarmdate = Alarmdate.AddDays(-time);
                    }
                    else if (daysHours == DaysHours.HOURS)
                    {
                        Alarmdate = Alarmdate.AddHours(-time);
                    }
                    else if (daysHours == DaysHours.MINUTES)
                    {
                        Alarmdate = Alarmdate.AddMinutes(-time);
                    }
                    else if (daysHours == DaysHours.SECONDS)
                    {
                        Alarmdate = Alarmdate.AddSeconds(-time);
                    }

                    // A reminder is saved only when its time has not yet passed; choosing 12 hours
                    // when boarding is 3 hours away ends in the error toast.
                    if (DateTime.Now <= Alarmdate)
                    {
                        // sourcetime and destinationtime keep the ticket's raw text, while
                        // alarm_time is reformatted with a day name and a comma after the month,
                        // which AlarmListAdapter strips before display.
                        pnrAlarm = new alarm
                        {
                            sourcetime = data.BoardingDate + " " + data.BoardingTime,
                            destinationtime = data.ArrivalDate + " " + data.ArrivalTime,
                            alarmpnr = data.Pnr,
                            from_station = data.BoardingName,
                            to_station = data.DestinationName,
                            train_date = data.Date,
                            from_station_code = data.BoardingCode,
                            to_station_code = data.DestinationCode,
                            train_name = data.TrainName,
                            train_number = data.Number,
                            alarm_time = Alarmdate.ToString("ddd dd MMM, yyyy HH:mm")
                        };
                        SaveAlarm(pnrAlarm);
                    }
                    else
                    {
                        NativeHelper.ShowToast(Resources.GetString(Resource.String.datetime_error));
                    }
                }
                catch (Exception ex)
                {
                    NativeHelper.LogException("PNRAlarmFragment SetAlarm" + timec, ex);
                }
            }
            else
            {
                // Reached when either boarding field is empty; nothing is saved.
                NativeHelper.ShowToast("Boarding time not avialable");
            }
        }

        /// <summary>
        /// A non-empty reply from the save call counts as success and shows a toast; either way the
        /// list is reloaded and the pager moves to the list tab at index 1.
        /// </summary>
        async void SaveAlarm(alarm data)
        {
            string takeData = JsonConvert.SerializeObject(data);
            string result = await processCall(71, takeData);
            if (!result.Equals(""))
            {
                NativeHelper.ShowToast(Resources.GetString(Resource.String.alarm_saved_successfully));
            }
            pnrAlarm = null;
            FillAlarmList();
            viewPager.SetCurrentItem(1, true);
        }
        async void FillAlarmList()
        {
            // The reply is used as the list when its first non-space character is { or [; any
            // other reply text is shown to the user in place of the list.
            string takeList = await processCall(70, "");
            if (IsJson(takeList))
            {
                no_records_text.Visibility = Android.Views.ViewStates.Gone;
                relativeLayout1.Visibility = Android.Views.ViewStates.Visible;

                responselist = JsonConvert.DeserializeObject<List<alarm>>(takeList);
                // A new layout manager and adapter are made on each load and the static adapter is
                // replaced, so later deletes act on this list.
                recyclerview_layoutmanger = new LinearLayoutManager(Context, LinearLayoutManager.Vertical, false);
                alrmRecyclerView.SetLayoutManager(recyclerview_layoutmanger);
                adapter = new AlarmListAdapter(context, responselist);
                alrmRecyclerView.SetAdapter(adapter);

            }
            else
            {
                no_records_text.Visibility = Android.Views.ViewStates.Visible;
                relativeLayout1.Visibility = Android.Views.ViewStates.Gone;
                no_records_text.Text = takeList.ToString();
            }
        }

        public static void SetEmptyListView()
        {
            no_records_text.Visibility = Android.Views.ViewStates.Gone;
            relativeLayout1.Visibility = Android.Views.ViewStates.Visible;

        }


        /// <summary>
        /// Runs Process.Data on a thread-pool thread so the UI is not blocked; ConfigureAwait(true)
        /// resumes on the caller's context, which lets callers on the UI thread touch views after
        /// the await.
        /// </summary>
        static async System.Threading.Tasks.Task<string> processCall(int mode, string data)
        {
            var result = await System.Threading.Tasks.Task.Run(() =>
            {
                return Process.Data(mode, data);
            }).ConfigureAwait(true);
            return result;
        }
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater menuInflater)
        {
            // Clears any items already in the menu so none show while this fragment is visible.
            menu.Clear();
            base.OnCreateOptionsMenu(menu, menuInflater);
        }
        /// <summary>
        /// Checks only the first non-blank character: "  [..." and "{..." pass, while null, empty
        /// or plain text fail; the rest of the text is not validated.
        /// </summary>
        public bool IsJson(string jsonData)
        {
            string trimmed = jsonData?.Trim();
            return !string.IsNullOrEmpty(trimmed) && trimmed.Substring(0, 1).IndexOfAny(new char[] { '{', '[' }) == 0;
        }

        /// <summary>
        /// Static so DeleteClcikListener can call it; resources come through MainActivity.Current
        /// because there is no fragment instance here.
        /// </summary>
        public static void ShowAlert(View v)
        {
            var builder = new Android.App.AlertDialog.Builder(MainActivity.Current).Create();
            builder.SetTitle(MainActivity.Current.Resources.GetString(Resource.String.delete_alarm));
            builder.SetMessage(MainActivity.Current.Resources.GetString(Resource.String.are_you_sure_want_to_delete_this_alarm));
            builder.SetIcon(Resource.Drawable.icon);
            builder.SetButton(MainActivity.Current.Resources.GetString(Resource.String.Yes), async (c, ev) =>
            {
                // The row position was stored in the button's Tag by
                // AlarmListAdapter.OnBindViewHolder.
                int pos = Convert.ToInt32(v.Tag);
                string takeData = JsonConvert.SerializeObject(adapter.dataList[pos]);
                // The item goes to the delete call first; it is removed locally only after that
                // call returns and only if the position is still in range, and
                // NotifyDataSetChanged rebinds every row so the Tags again match positions.
                await processCall(72, takeData);
                
                if(pos>-1 && pos< adapter.dataList.Count)
                { adapter.dataList.RemoveAt(pos); }
                
                adapter.NotifyDataSetChanged();
            });
            // Choosing No just closes the dialog.
            builder.SetButton2(MainActivity.Current.Resources.GetString(Resource.String.No), (c, ev) =>
            {
            });
            builder.Show();
        }

        /// <summary>
        /// Shared by every row's delete button; it reacts only to the deleteBtn id and leaves
        /// confirmation and removal to ShowAlert.
        /// </summary>
        public class DeleteClcikListener : Java.Lang.Object, View.IOnClickListener
        {
            public void OnClick(View v)
            {
                if (v.Id == (Resource.Id.deleteBtn))
                {
                    ShowAlert(v);
                    if (adapter.dataList.Count < 1)
                    {
                        SetEmptyListView();
                    }
                }
            }
        }

        /// <summary>
        /// Unit in which SetAlarmAsync subtracts the chosen lead time.
        /// </summary>
        private enum DaysHours
        {
            DAYS,
            HOURS,
            MINUTES,
            SECONDS
        }
    }
}
