/*
 * Station arrival alarm: the user picks a station and a distance, and the phone rings once it comes
 * within that distance of the station. Like the ticket reminder screen it has two tabs, a form for
 * a new alarm and the list of saved alarms. The station comes from the station search dialog and
 * is stored by the name-and-code text of its station record, which is how the alarm finds the
 * station's coordinates. Saving (mode 227) stores the alarm and sets its geofence, the list comes
 * from mode 228, a list row can be loaded back into the form for editing (mode 229) or deleted
 * (mode 230), and all alarms can be deleted at once (mode 231). Every one of these calls answers
 * the list of saved alarms, which the second tab then shows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using RailApp.Droid.Fragments.SearchView;
using RailApp.Droid.Fragments.Utility;
using RailApp.Helpers;

namespace RailApp.Droid.Fragments.Alarm
{
    public class AlarmStationFragment : Android.Support.V4.App.Fragment, AutoStationSearchFragment.IOnListItemClick, View.IOnClickListener, AlarmStationListAdapter.IOnAlarmClick
    {
        private View fragmentView;
        private Context context;
        private AppCompatActivity appCompatActivity;
        private Android.Support.V4.View.ViewPager viewPager;
        private Android.Support.Design.Widget.TabLayout tablayout;
        private View newAlarmView;
        private View alarmListView;
        private TextView stationName;
        private Spinner distanceSpinner;
        private Button saveButton;
        private TextView emptyText;
        private RecyclerView alarmRecyclerView;
        private Button deleteAllButton;
        private AlarmStationListAdapter adapter;
        /// <summary>
        /// Entries of the alarm_station_distances array, for example "5 km"; the number before
        /// the space is the distance saved.
        /// </summary>
        private string[] distances;
        /// <summary>
        /// StationNameAndCode of the picked station, empty until a station is picked.
        /// </summary>
        private string selectedStation = "";
        /// <summary>
        /// The alarm loaded for editing; null while the form makes a new alarm.
        /// </summary>
        private AlarmInfo editAlarm;

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            appCompatActivity = (AppCompatActivity)context;
            this.context = context;
        }

        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle)
        {
            var fragment = new AlarmStationFragment();
            if (bundle != null)
            {
                fragment.Arguments = bundle;
            }
            return fragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            HasOptionsMenu = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (fragmentView == null)
            {
                fragmentView = inflater.Inflate(Resource.Layout.fragment_pnralarm, null);
                viewPager = fragmentView.FindViewById<Android.Support.V4.View.ViewPager>(Resource.Id.viewPager);
                tablayout = fragmentView.FindViewById<Android.Support.Design.Widget.TabLayout>(Resource.Id.tabs);

                InitializeNewAlarmView();
                InitializeAlarmListView();

                viewPager.Adapter = new ViewPagerAdapter(newAlarmView, alarmListView, new string[] {
                    Resources.GetString(Resource.String.New_Alarm),
                    Resources.GetString(Resource.String.Alarms_List)
                });
                tablayout.SetupWithViewPager(viewPager);
            }

            var toolbar = MainActivity.Current.FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            if (toolbar != null)
            {
                toolbar.SetBackgroundColor(Android.Graphics.Color.ParseColor("#125073"));
                appCompatActivity.SetSupportActionBar(toolbar);
                appCompatActivity.SupportActionBar.Title = Resources.GetString(Resource.String.alarm_station_title);
                appCompatActivity.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            }
            return fragmentView;
        }

        private void InitializeNewAlarmView()
        {
            newAlarmView = LayoutInflater.From(context).Inflate(Resource.Layout.alarm_station, null);
            stationName = newAlarmView.FindViewById<TextView>(Resource.Id.alarmStationName);
            distanceSpinner = newAlarmView.FindViewById<Spinner>(Resource.Id.alarmStationDistance);
            saveButton = newAlarmView.FindViewById<Button>(Resource.Id.alarmStationSave);

            distances = Resources.GetStringArray(Resource.Array.alarm_station_distances);
            distanceSpinner.Adapter = new ArrayAdapter<string>(context, Android.Resource.Layout.SimpleSpinnerItem, distances);
            ResetForm();

            stationName.SetOnClickListener(this);
            saveButton.SetOnClickListener(this);
        }

        private void InitializeAlarmListView()
        {
            alarmListView = LayoutInflater.From(context).Inflate(Resource.Layout.alarm_station_list, null);
            emptyText = alarmListView.FindViewById<TextView>(Resource.Id.alarmStationEmpty);
            alarmRecyclerView = alarmListView.FindViewById<RecyclerView>(Resource.Id.alarmStationRecyclerView);
            deleteAllButton = alarmListView.FindViewById<Button>(Resource.Id.alarmStationDeleteAll);
            deleteAllButton.SetOnClickListener(this);
            alarmRecyclerView.SetLayoutManager(new LinearLayoutManager(context, LinearLayoutManager.Vertical, false));
            LoadAlarmsAsync();
        }

        public void OnClick(View v)
        {
            if (v.Id == Resource.Id.alarmStationName)
            {
                AutoStationSearchFragment.newInstance(null, this).Show(MainActivity.Current.SupportFragmentManager, "AutoSearch");
            }
            else if (v.Id == Resource.Id.alarmStationSave)
            {
                SaveAlarmAsync();
            }
            else if (v.Id == Resource.Id.alarmStationDeleteAll)
            {
                ShowDeleteAlert(Resources.GetString(Resource.String.alarm_station_delete_all_msg), async () => ShowAlarms(await processCall(231, "")));
            }
        }

        /// <summary>
        /// The dialog hands back "Name#CODE". The station record with that code gives the
        /// name-and-code text the alarm is saved under; without one the field keeps its text and
        /// nothing is picked.
        /// </summary>
        public async void OnListItemClicked(string data)
        {
            try
            {
                var station = RecentSearch.GetPopStationObj(data);
                string reply = await processCall(21, station.StationCode);
                if (NativeHelper.IsJson(reply))
                {
                    var record = JsonConvert.DeserializeObject<List<RailwayStations>>(reply)
                        .FirstOrDefault(x => string.Equals(x.StationCode, station.StationCode, StringComparison.OrdinalIgnoreCase));
                    if (record != null)
                    {
                        selectedStation = record.StationNameAndCode;
                        stationName.Text = selectedStation;
                    }
                }
            }
            catch (Exception ex)
            {
                NativeHelper.LogException("AlarmStationFragment OnListItemClicked", ex);
            }
        }

        private async void SaveAlarmAsync()
        {
            if (string.IsNullOrEmpty(selectedStation))
            {
                NativeHelper.ShowToast(Resources.GetString(Resource.String.alarm_station_select_msg));
                return;
            }

            AlarmInfo alarm = new AlarmInfo
            {
                StationNameAndCode = selectedStation,
                Distance = distances[distanceSpinner.SelectedItemPosition].Split(' ')[0]
            };
            // An edited alarm keeps its id, so it is updated in place, and its saved time, which
            // the update would otherwise overwrite with nothing.
            if (editAlarm != null)
            {
                alarm.Id = editAlarm.Id;
                alarm.DateTime = editAlarm.DateTime;
            }

            string reply = await processCall(227, JsonConvert.SerializeObject(alarm));
            if (NativeHelper.IsJson(reply))
            {
                NativeHelper.ShowToast(Resources.GetString(Resource.String.alarm_saved_successfully));
                ResetForm();
                ShowAlarms(reply);
            }
            else
            {
                LoadAlarmsAsync();
            }
            viewPager.SetCurrentItem(1, true);
        }

        /// <summary>
        /// Empties the form for a new alarm; the distance starts at the array's third entry.
        /// </summary>
        private void ResetForm()
        {
            editAlarm = null;
            selectedStation = "";
            stationName.Text = "";
            distanceSpinner.SetSelection(Math.Min(2, distances.Length - 1));
            saveButton.Text = Resources.GetString(Resource.String.alarm_station_save);
        }

        private async void LoadAlarmsAsync()
        {
            ShowAlarms(await processCall(228, ""));
        }

        /// <summary>
        /// Shows a reply of the alarm calls: a JSON list fills the list, an empty list or any
        /// other reply shows the empty message.
        /// </summary>
        private void ShowAlarms(string reply)
        {
            List<AlarmInfo> alarms = null;
            try
            {
                if (NativeHelper.IsJson(reply))
                {
                    alarms = JsonConvert.DeserializeObject<List<AlarmInfo>>(reply);
                }
            }
            catch (Exception ex)
            {
                NativeHelper.LogException("AlarmStationFragment ShowAlarms", ex);
            }

            if (alarms != null && alarms.Count > 0)
            {
                emptyText.Visibility = ViewStates.Gone;
                alarmRecyclerView.Visibility = ViewStates.Visible;
                deleteAllButton.Visibility = ViewStates.Visible;
                adapter = new AlarmStationListAdapter(context, alarms);
                adapter.SetOnAlarmClickListener(this);
                alarmRecyclerView.SetAdapter(adapter);
            }
            else
            {
                emptyText.Visibility = ViewStates.Visible;
                alarmRecyclerView.Visibility = ViewStates.Gone;
                deleteAllButton.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Loads the stored alarm (mode 229) into the form and shows the form; saving then updates
        /// that alarm.
        /// </summary>
        public async void OnEditClick(AlarmInfo alarm)
        {
            try
            {
                string reply = await processCall(229, JsonConvert.SerializeObject(alarm));
                AlarmInfo stored = NativeHelper.IsJson(reply) ? JsonConvert.DeserializeObject<AlarmInfo>(reply) : null;
                if (stored == null)
                {
                    LoadAlarmsAsync();
                    return;
                }
                editAlarm = stored;
                selectedStation = stored.StationNameAndCode;
                stationName.Text = selectedStation;
                int pos = Array.FindIndex(distances, x => x.Split(' ')[0] == stored.Distance);
                if (pos >= 0)
                {
                    distanceSpinner.SetSelection(pos);
                }
                saveButton.Text = Resources.GetString(Resource.String.alarm_station_update);
                viewPager.SetCurrentItem(0, true);
            }
            catch (Exception ex)
            {
                NativeHelper.LogException("AlarmStationFragment OnEditClick", ex);
            }
        }

        public void OnDeleteClick(AlarmInfo alarm)
        {
            ShowDeleteAlert(Resources.GetString(Resource.String.are_you_sure_want_to_delete_this_alarm), async () =>
            {
                // An alarm being edited that is deleted can no longer be updated.
                if (editAlarm != null && editAlarm.Id == alarm.Id)
                {
                    ResetForm();
                }
                ShowAlarms(await processCall(230, alarm.Id.ToString()));
            });
        }

        private void ShowDeleteAlert(string message, Action onYes)
        {
            var builder = new Android.App.AlertDialog.Builder(MainActivity.Current).Create();
            builder.SetTitle(Resources.GetString(Resource.String.delete_alarm));
            builder.SetMessage(message);
            builder.SetIcon(Resource.Drawable.icon);
            builder.SetButton(Resources.GetString(Resource.String.Yes), (c, ev) =>
            {
                onYes();
            });
            builder.SetButton2(Resources.GetString(Resource.String.No), (c, ev) =>
            {
            });
            builder.Show();
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater menuInflater)
        {
            menu.Clear();
            base.OnCreateOptionsMenu(menu, menuInflater);
        }

        private async Task<string> processCall(int mode, string data)
        {
            return await Task.Run(() => RailApp.Helpers.Process.Data(mode, data)).ConfigureAwait(true);
        }
    }
}
