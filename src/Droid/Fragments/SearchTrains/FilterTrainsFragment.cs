/*
 * Lets the user narrow train search results by days of running, travel class, train type, pantry
 * car and a train number or name. Day and class choices live in static lists, so they carry over
 * between instances of this screen until a reset clears them. Train type and pantry choices are
 * instance state. The caller sets the public findTrainResult and trainFilterModel fields before
 * the view is created. OnCreateView restores earlier choices from trainFilterModel and paints
 * every toggle from current state. Applying builds a fresh TrainFilterModel and stores it on
 * findTrainResult before navigating back. Resetting clears the state here and on findTrainResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using RailApp.Droid.Adapters;
using RailApp.Droid.Fragments.Utility;
using RailApp.Helpers;
using RailApp.Services;
using Process = RailApp.Helpers.Process;
using Android.Text;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace RailApp.Droid.Fragments.SearchTrains
{
    public class FilterTrainsFragment : Android.Support.V4.App.Fragment, View.IOnClickListener
    {
        private View fragmentView;
        private LinearLayout daysContainer, classContainer, superfast, express, passenger;
        private ImageView superfastImage, expressImage, passengerImage, pantry;

        /// <summary>
        /// A day's position in this array is also its child index in daysContainer and the Tag of
        /// its cell. Only the first letter is shown on screen.
        /// </summary>
        public static string[] days =
        {
            "Mon",
            "Tue",
            "Wed",
            "Thu",
            "Fri",
            "Sat",
            "Sun"
        };

        /// <summary>
        /// Static so the static ClassesViewClick and changeColorClasses can index it. ClassHolder
        /// reloads it from resources on each call.
        /// </summary>
        private static string[] fareCodesArray;
        /// <summary>
        /// Only indices 0 to 2 are read. Each setTrainsType call appends the three names in the
        /// same order, so those indices always hold SUPERFAST, EXPRESS and PASSENGER.
        /// </summary>
        public static List<string> trainTypes = new List<string>();
        private Android.Support.V7.App.AppCompatActivity appCompatActivity;
        private Android.Support.V7.App.ActionBar actionBar;
        /// <summary>
        /// Selected days are stored by their entries in days, for example "Wed". Like classList,
        /// the list is static and holds its values until refreshScreen clears it.
        /// </summary>
        public static List<string> daysList = new List<string>();
        public static List<string> classList = new List<string>();
        private Context context;
        private ClearableAutoCompleteTextView trainsSearch;
        /// <summary>
        /// The caller sets both public fields. OnCreateView reads trainFilterModel to restore
        /// choices. applyFilterAndExit and refreshScreen write their results to findTrainResult.
        /// </summary>
        public TrainFilterModel trainFilterModel;
        public FindTrainResult findTrainResult;
        private bool pantryAvailable;
        private bool filterChanged;

        /// <summary>
        /// A null bundle leaves Arguments unset.
        /// </summary>
        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle)
        {
            FilterTrainsFragment fragment = new FilterTrainsFragment();
            if (bundle != null)
            {
                fragment.Arguments = bundle;
            }
            return fragment;
        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            // The host must be an AppCompatActivity, or this cast throws.
            appCompatActivity = (AppCompatActivity)context;
            this.context = context;
            HasOptionsMenu = true;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            HasOptionsMenu = true;
        }

        /// <summary>
        /// trainType holds the types selected on this screen. OnCreateView may replace it with a
        /// copy of the restored model's list. traingfullName collects "number name" strings built by
        /// createTrainFullName.
        /// </summary>
        private List<string> trainType = new List<string>(), traingfullName = new List<string>();

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The view is inflated only once and reused on later OnCreateView calls. The widget
            // fields below therefore stay bound to the same views.
            if (fragmentView == null)
            {
                fragmentView = inflater.Inflate(Resource.Layout.onTrainFilter, null);

                daysContainer = (LinearLayout)fragmentView.FindViewById(Resource.Id.days_container);
                classContainer = (LinearLayout)fragmentView.FindViewById(Resource.Id.fareCodes_container);
                superfast = (LinearLayout)fragmentView.FindViewById(Resource.Id.superfast);
                express = (LinearLayout)fragmentView.FindViewById(Resource.Id.express);
                passenger = (LinearLayout)fragmentView.FindViewById(Resource.Id.passenger);
                pantry = (ImageView)fragmentView.FindViewById(Resource.Id.pantry);

                superfastImage = (ImageView)fragmentView.FindViewById(Resource.Id.superfastImage);
                expressImage = (ImageView)fragmentView.FindViewById(Resource.Id.expressImage);
                passengerImage = (ImageView)fragmentView.FindViewById(Resource.Id.passengerImage);

                trainsSearch = (ClearableAutoCompleteTextView)fragmentView.FindViewById(Resource.Id.trainsDropdown);
                // Suggestions start after a single typed character.
                trainsSearch.Threshold = 1;
                var n_adapter = new TrainNameNumAdapter(Context, trainsSearch);
                trainsSearch.Adapter = n_adapter;

            }

            // Cleared on every view creation, so Apply builds a new model unless Reset is
            // confirmed in this visit and nothing is chosen after it.
            if (findTrainResult != null)
            {
                findTrainResult.isFilterReset = false;
            }

            superfast.SetOnClickListener(this);
            express.SetOnClickListener(this);
            passenger.SetOnClickListener(this);
            pantry.SetOnClickListener(this);

            // setTrainsType must run before changeTrainTypeColor, which indexes trainTypes.
            // DaysContainerHolder and ClassHolder paint their cells from the static lists as they
            // stand.
            setTrainsType();
            DaysContainerHolder();
            ClassHolder();
            createTrainFullName();
            // Pantry, train type and search text are restored here. Days and classes come back
            // from the static lists instead.
            if (trainFilterModel != null)
            {
                pantryAvailable = trainFilterModel.pantry;
                if (trainFilterModel.trainType != null)
                {
                    trainType = new List<string>(trainFilterModel.trainType);
                }

                trainsSearch.Text = trainFilterModel.trainNumberName;
            }
            setPantry();
            changeTrainTypeColor();

            Toolbar toolbar_container = MainActivity.Current.FindViewById<Toolbar>(Resource.Id.toolbar_main);
            if (toolbar_container != null)
            {
                MainActivity.Current.SetSupportActionBar(toolbar_container);
                // The shared activity toolbar is restyled and retitled every time this view is
                // shown.
                toolbar_container.SetBackgroundColor(Color.ParseColor("#125073"));
                MainActivity.Current.SupportActionBar.Title = MainActivity.Current.GetString(Resource.String.filterTrains);
                MainActivity.Current.SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            }


            return fragmentView;
        }

        /// <summary>
        /// Backs an autocomplete field with a string array. OriginalItems must be set before the
        /// list is shown, because Count and GetView read it directly.
        /// </summary>
        public class SearchAdapter : BaseAdapter, IFilterable
        {
            string[] items;

            public string[] OriginalItems
            {
                get { return items; }
                set { items = value; }
            }

            ArrayFilter filterr;

            Context context;
            public SearchAdapter(Context context)
            {
                this.context = context;

            }

            public override int Count
            {
                get
                {
                    return items.Length;
                }
            }

            public override Java.Lang.Object GetItem(int position)
            {
                return items[position];
            }

            public override long GetItemId(int position)
            {
                return position;
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                // A new row is inflated on every call, and convertView is never reused.
                convertView = View.Inflate(context, Resource.Layout.dropdown_element, null);
                convertView.FindViewById<TextView>(Resource.Id.item_text).Text = items[position];
                return convertView;
            }

            /// <summary>
            /// The filter is built once and copies the array reference held at that moment. Later
            /// changes to OriginalItems, including those made by PublishResults, do not change what
            /// the filter searches.
            /// </summary>
            public Filter Filter
            {
                get
                {
                    if (filterr == null)
                    {
                        filterr = new ArrayFilter();
                        filterr.OriginalData = OriginalItems;
                        filterr.SAdapter = this;
                    }
                    return filterr;
                }
            }


        }

        public class ArrayFilter : Filter
        {
            string[] originalData;
            SearchAdapter adapter;

            public string[] OriginalData
            {
                get { return originalData; }
                set { originalData = value; }
            }

            public SearchAdapter SAdapter
            {
                get { return adapter; }
                set { adapter = value; }
            }

            /// <summary>
            /// An empty or null constraint returns the full list. Otherwise the result holds the
            /// entries that start with the constraint, ignoring case. Example: for "12951 # A",
            /// "12952 # B" and "22951 # C" with constraint "129", the first two match, and the
            /// buffer of 3 is cut to 2.
            /// </summary>
            protected override FilterResults PerformFiltering(Java.Lang.ICharSequence constraint)
            {
                FilterResults result = new FilterResults();
                if (constraint == null || constraint.Length() == 0)
                {
                    result.Values = OriginalData;
                    result.Count = OriginalData.Length;
                }
                else
                {

                    string[] filtered = new string[originalData.Length];
                    int indx = 0;

                    foreach (string item in originalData)
                    {
                        if (item.ToUpperInvariant().StartsWith(constraint.ToString().ToUpperInvariant()))
                        {
                            filtered[indx] = item;
                            indx++;
                        }
                    }

                    Array.Resize(ref filtered, indx);
                    result.Values = filtered;
                    result.Count = filtered.Length;
                }
                return result;
            }

            /// <summary>
            /// With no matches, the adapter is invalidated and its items stay as they were.
            /// Otherwise the adapter switches to the filtered array.
            /// </summary>
            protected override void PublishResults(Java.Lang.ICharSequence constraint, FilterResults results)
            {
                if (results.Count == 0)
                {
                    SAdapter.NotifyDataSetInvalidated();
                }
                else
                {
                    SAdapter.OriginalItems = (string[])results.Values;
                    SAdapter.NotifyDataSetChanged();
                }
            }

        }


        /// <summary>
        /// Queries Process.Data with mode 151 only once the text reaches 3 characters. It turns
        /// each result into a "number # name" entry and replaces the sender's adapter with a new
        /// SearchAdapter over them. Any failure, including a bad response, is only logged.
        /// </summary>
        private async void FindTrainNoNameTextChange(object sender, TextChangedEventArgs e)
        {
            string data = e.Text.ToString();
            if (data.Length >= 3)
            {
                try
                {
                    string response = await processCall(151, data);
                    List<LiveStatusResponse> lstobj = JsonConvert.DeserializeObject<List<LiveStatusResponse>>(response);
                    List<string> trainsArray = new List<string>();
                    if (lstobj != null && lstobj.Count > 0)
                    {
                        foreach (var item in lstobj)
                        {
                            trainsArray.Add(item.TrainNo + " # " + item.TrainName);
                        }
                    }

                    AutoCompleteTextView senderview = sender as AutoCompleteTextView;
                    var adapter = new SearchAdapter(Context);
                    adapter.OriginalItems = trainsArray.ToArray();
                    senderview.Adapter = adapter;

                }
                catch (Exception ex)
                {
                    Log.Info("error ", ex.ToString());
                }
            }
        }

        /// <summary>
        /// Runs Process.Data on a thread-pool thread. ConfigureAwait(true) resumes on the captured
        /// context, so the caller can touch views after the await.
        /// </summary>
        private async System.Threading.Tasks.Task<string> processCall(int mode, string data)
        {
            return await System.Threading.Tasks.Task.Run(() => { return Process.Data(mode, data); }).ConfigureAwait(true);
        }

        private void setTrainsType()
        {
            trainTypes.Add("SUPERFAST");
            trainTypes.Add("EXPRESS");
            trainTypes.Add("PASSENGER");
        }

        /// <summary>
        /// Needs daysContainer to have seven LinearLayout children, each with a TextView as its
        /// first child. The Tag set here is the index OnClick uses to find the day.
        /// </summary>
        public void DaysContainerHolder()
        {
            for (var i = 0; i < 7; i++)
            {
                TextView Day = (TextView)((LinearLayout)((LinearLayout)daysContainer).GetChildAt(i)).GetChildAt(0);
                changeColor(Day, i);
                Day.Text = days[i].Substring(0, 1);
                Day.Tag = i;
                Day.SetOnClickListener(this);
            }
        }

        public void ClassHolder()
        {
            // classContainer needs at least as many child cells as the train_class array has
            // entries, or GetChildAt returns null for the extra indices.
            fareCodesArray = context.Resources.GetStringArray(Resource.Array.train_class);
            for (var i = 0; i < fareCodesArray.Length; i++)
            {
                TextView classsets = (TextView)((LinearLayout)((LinearLayout)classContainer).GetChildAt(i)).GetChildAt(0);
                changeColorClasses(classsets, i);
                classsets.Text = fareCodesArray[i];
                classsets.Tag = i;
                // Each call attaches a new listener. The listener toggles that code in the static
                // classList and repaints the cell.
                classsets.SetOnClickListener(new ClassesViewClick());
            }
        }

        /// <summary>
        /// A static nested class, so it can reach only the static fareCodesArray and classList.
        /// </summary>
        private class ClassesViewClick : Java.Lang.Object, View.IOnClickListener
        {
            public void OnClick(View v)
            {
                int i = (int)v.Tag;
                if (classList.Contains(fareCodesArray[i]))
                {
                    classList.Remove(fareCodesArray[i]);
                }
                else
                {
                    classList.Add(fareCodesArray[i]);
                }

                changeColorClasses(v, i);
            }
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater menuInflater)
        {
            // Clearing first drops any items already in the menu, so only the filter menu is
            // shown.
            menu.Clear();
            menuInflater.Inflate(Resource.Menu.menu_filter, menu);
            base.OnCreateOptionsMenu(menu, menuInflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The exit option asks for confirmation. Yes applies the filter and leaves. No clears
            // the data of the model already on findTrainResult, then goes back.
            if (item.ItemId == Resource.Id.exitOption)
            {

                Android.App.AlertDialog alert = new Android.App.AlertDialog.Builder(MainActivity.Current).Create();
                alert.SetMessage(GetString(Resource.String.areyousureapply));
                alert.SetIcon(Resource.Drawable.ic_disha);
                alert.SetButton((MainActivity.Current).GetString(Resource.String.yes),
                    delegate
                    {
                        applyFilterAndExit();
                    });
                alert.SetButton2((MainActivity.Current).GetString(Resource.String.no),
                    delegate
                    {
                        if (findTrainResult != null && findTrainResult.trainFilterModel != null)
                        {
                            findTrainResult.trainFilterModel.clearData();
                        }
                        MainActivity.Current.RunOnUiThread(() => MainActivity.goBack(MainActivity.Current));
                    });

                alert.Show();

                return true;
            }
            else if (item.ItemId == Resource.Id.resetOption)
            {
                Android.App.AlertDialog alert = new Android.App.AlertDialog.Builder(MainActivity.Current).Create();
                alert.SetMessage(GetString(Resource.String.areyousurereset));
                alert.SetIcon(Resource.Drawable.ic_disha);
                alert.SetButton((MainActivity.Current).GetString(Resource.String.yes),
                    delegate
                    {
                        refreshScreen();
                    });
                alert.SetButton2((MainActivity.Current).GetString(Resource.String.no),
                    delegate
                    {

                    });

                alert.Show();
                return true;
            }
            else if (item.ItemId == Resource.Id.applyOption)
            {
                applyFilterAndExit();
                return true;
            }
            else
            {
                return base.OnOptionsItemSelected(item);
            }

        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Hides the soft keyboard that the search field may have opened before the screen goes
            // away.
            KeyboardUtils.HideKeyboard(trainsSearch);
        }

        public override void OnPrepareOptionsMenu(IMenu menu)
        {
        }

        /// <summary>
        /// A grey border marks a selected day and a white border an unselected one. The same rule
        /// is used for classes and pantry.
        /// </summary>
        private void changeColor(View view, int i)
        {
            if (daysList.Contains(days[i]))
            {
                view.SetBackgroundResource(Resource.Drawable.grey_border);
            }
            else
            {
                view.SetBackgroundResource(Resource.Drawable.white_border);
            }
        }

        private static void changeColorClasses(View view, int i)
        {
            if (classList.Contains(fareCodesArray[i]))
            {
                view.SetBackgroundResource(Resource.Drawable.grey_border);
            }
            else
            {
                view.SetBackgroundResource(Resource.Drawable.white_border);
            }
        }

        /// <summary>
        /// Paints the pantry toggle from pantryAvailable, so callers must set that flag first.
        /// </summary>
        public void setPantry()
        {
            filterChanged = true;
            if (pantryAvailable)
            {
                pantry.SetBackgroundResource(Resource.Drawable.grey_border);
            }
            else
            {
                pantry.SetBackgroundResource(Resource.Drawable.white_border);
            }

        }

        /// <summary>
        /// Builds a new model unless Reset has been confirmed in this visit and nothing has been
        /// chosen since; then the null model that refreshScreen left on findTrainResult is kept.
        /// The train number is taken from the search text by GetTrainNameNumber. Day, class and
        /// type selections are copied, so later toggles change nothing until the next Apply.
        /// </summary>
        private void applyFilterAndExit()
        {
            if (!findTrainResult.isFilterReset || daysList.Count > 0 || classList.Count > 0 || trainType.Count > 0 || pantryAvailable || trainsSearch.Text.ToString() != "")
            {
                TrainFilterModel trainFilterModel = new TrainFilterModel();
                var TrainNumber = GetTrainNameNumber.getTrainNumberFromTrainFullName(trainsSearch.Text.ToString());
                trainFilterModel.trainNumberName = TrainNumber;
                trainFilterModel.classSet = new List<string>(classList);
                trainFilterModel.weekDays = new List<string>(daysList);
                trainFilterModel.pantry = pantryAvailable;
                trainFilterModel.trainType = new List<string>(trainType);
#pragma warning disable CS0618 
                if (findTrainResult != null)
                {
                    findTrainResult.trainFilterModel = trainFilterModel;
                    // The results screen keeps its view and filters it, as after any Apply.
                    findTrainResult.isFilterReset = false;
                }
#pragma warning restore CS0618 
            }

            // Navigation back is posted to the UI thread, because this runs from dialog callbacks
            // as well as menu clicks.
            MainActivity.Current.RunOnUiThread(() => MainActivity.goBack(MainActivity.Current));
        }

        /// <summary>
        /// Clears the filter state both here and on findTrainResult, including
        /// findTrainLocalObject. The lists are emptied before DaysContainerHolder, ClassHolder and
        /// changeTrainTypeColor run, so every cell repaints as unselected.
        /// </summary>
        private void refreshScreen()
        {
#pragma warning disable CS0618 
            findTrainResult.isFilterReset = true;
            trainFilterModel = null;
            findTrainResult.trainFilterModel = null;
            findTrainResult.findTrainLocalObject = null;
#pragma warning restore CS0618 

            trainsSearch.Text = "";
            pantryAvailable = false;

            if (daysList.Count >= 1)
            {
                daysList.Clear();
            }

            DaysContainerHolder();

            if (classList.Count >= 1)
            {
                classList.Clear();
            }

            ClassHolder();
            setPantry();

            trainType.Clear();
            changeTrainTypeColor();

        }

        /// <summary>
        /// Handles train type and pantry toggles and the exit option. Any other view is treated as
        /// a day cell and read through the Tag set in DaysContainerHolder. Example: the first tap
        /// on the cell tagged 2 adds "Wed" to daysList and paints it grey. A second tap removes it
        /// and paints it white.
        /// </summary>
        public void OnClick(View v)
        {
            var flag = true;
            var id = v.Id;
            if (id == Resource.Id.superfast)
            {
                var str = trainTypes[0];
                if (trainType.Contains(str))
                {
                    trainType.Remove(str);
                }
                else
                {
                    trainType.Add(str);
                }
                changeTrainTypeColor();
                flag = false;
            }
            else if (id == Resource.Id.express)
            {
                var str = trainTypes[1];
                if (trainType.Contains(str))
                {
                    trainType.Remove(str);
                }
                else
                {
                    trainType.Add(str);
                }
                changeTrainTypeColor();
                flag = false;

            }
            else if (id == Resource.Id.passenger)
            {
                var str = trainTypes[2];
                if (trainType.Contains(str))
                {
                    trainType.Remove(str);
                }
                else
                {
                    trainType.Add(str);
                }
                changeTrainTypeColor();
                flag = false;
            }
            else if (id == Resource.Id.pantry)
            {
                pantryAvailable = !pantryAvailable;
                setPantry();
                flag = false;
            }
            else if (id == Resource.Id.exitOption)
            {
                Android.App.AlertDialog alert = new Android.App.AlertDialog.Builder(MainActivity.Current).Create();
                alert.SetMessage(GetString(Resource.String.areyousureapply));
                alert.SetIcon(Resource.Drawable.ic_disha);
                alert.SetButton((MainActivity.Current).GetString(Resource.String.yes),
                    delegate
                    {
                        applyFilterAndExit();
                    });
                alert.SetButton2((MainActivity.Current).GetString(Resource.String.no),
                    delegate
                    {
                        if (findTrainResult != null && findTrainResult.trainFilterModel != null)
                        {
                            findTrainResult.trainFilterModel.clearData();
                        }
                        MainActivity.Current.RunOnUiThread(() => MainActivity.goBack(MainActivity.Current));
                    });

                alert.Show();
                flag = false;
            }
            // flag stays true only when no other branch matched.
            if (flag)
            {
                var index = (int)v.Tag;
                Log.Info("Tag ", index.ToString() ?? "");
                if (daysList.Contains(days[index]))
                {
                    daysList.Remove(days[index]);
                }
                else
                {
                    daysList.Add(days[index]);
                }
                changeColor(v, index);
            }
        }

        /// <summary>
        /// Adds one "number name" entry for each train in findTrainGlobalObject. The list is never
        /// cleared, so each call appends again.
        /// </summary>
        private void createTrainFullName()
        {
            if (findTrainResult != null && findTrainResult.findTrainGlobalObject != null)
            {
                for (int i = 0; i < findTrainResult.findTrainGlobalObject.Count; i++)
                {
                    traingfullName.Add(findTrainResult.findTrainGlobalObject[i].TrainNumber + " " + findTrainResult.findTrainGlobalObject[i].TrainName);
                }
            }
        }

        /// <summary>
        /// Sets each type icon to its selected or unselected image, based on whether trainType
        /// contains the matching name from trainTypes.
        /// </summary>
        private void changeTrainTypeColor()
        {
            var str = trainTypes[0];
            filterChanged = true;
            if (trainType.Contains(str))
            {
                superfastImage.SetImageResource(Resource.Drawable.ic_super_selected);
            }
            else
            {
                superfastImage.SetImageResource(Resource.Drawable.ic_super_unselected);
            }
            str = trainTypes[1];
            if (trainType.Contains(str))
            {
                expressImage.SetImageResource(Resource.Drawable.ic_express_selected);
            }
            else
            {
                expressImage.SetImageResource(Resource.Drawable.ic_express_unselected);
            }
            str = trainTypes[2];
            if (trainType.Contains(str))
            {
                passengerImage.SetImageResource(Resource.Drawable.ic_passenger_selected);
            }
            else
            {
                passengerImage.SetImageResource(Resource.Drawable.ic_passenger_unselected);
            }
        }
    }
}
