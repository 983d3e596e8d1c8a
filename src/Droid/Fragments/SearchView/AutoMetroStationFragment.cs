/*
 * Shows a full-screen dialog for picking a metro station. It offers two lists: every station for
 * the given metro type, fetched once when the view is created, and a suggestion list filtered as
 * the user types. OnCreateView reads "metro_type", inflates and styles the views once, and wires
 * the search and back handlers. OnViewCreated then fills both lists. Typing hides the all-stations
 * panel and filters MetroStationAdapter; clearing the box brings the panel back. A tap in either
 * list passes the row's station text to IOnListItemClick, hides the keyboard and dismisses the
 * dialog.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Newtonsoft.Json;
using RailApp.Droid.Adapters;
using RailApp.Helpers;

namespace RailApp.Droid.Fragments.SearchView
{
    public class AutoMetroStationFragment : Android.Support.V4.App.DialogFragment
    {
        private View fragmentView;
        /// <summary>
        /// listView shows the filtered suggestions through MetroStationAdapter, and alllistView
        /// shows the full list through CustomListAdapterDialog.
        /// </summary>
        private ListView listView, alllistView;
        private MetroStationAdapter metroStationAdapter;
        /// <summary>
        /// Read from the "metro_type" argument; stays 0 when no bundle was given. It is passed to
        /// both the suggestion adapter and the all-stations request.
        /// </summary>
        private int metroType;
        private List<string> filteredSuggestion = new List<String>();
        private List<string> recentList = new List<String>();
        private List<string> popularList = new List<String>();

        /// <summary>
        /// Receives the text of the station the user tapped, in either list.
        /// </summary>
        public interface IOnListItemClick
        {
            void OnMetroListClicked(String data);
        }

        /// <summary>
        /// Set only by newInstance. When it is null, taps in either list do nothing and the dialog
        /// stays open.
        /// </summary>
        public IOnListItemClick onListItemClick;
        private LinearLayout recentContainer, popularContainer, suggestionContainer;
        private TextView popularText;
        private Android.Support.V7.Widget.SearchView searchView;
        private LinearLayout backBtn;

        /// <summary>
        /// The bundle is optional; without one, Arguments stays unset and metroType keeps its
        /// default of 0.
        /// </summary>
        public static AutoMetroStationFragment newInstance(Bundle bundle, IOnListItemClick onListItemClick)
        {
            AutoMetroStationFragment f = new AutoMetroStationFragment();
            if (bundle != null)
            {
                f.Arguments = bundle;
            }

            f.onListItemClick = onListItemClick;
            return f;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            // The Dialog exists only after OnCreateDialog has run, which happens before this
            // callback, so its window can be given the enter/exit animation here.
            Dialog.Window.Attributes.WindowAnimations = Resource.Style.DialogAnimation;

        }


        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The fullscreen style makes the dialog cover the whole screen instead of floating as
            // a small window.
            SetStyle((int)DialogFragmentStyle.Normal, Resource.Style.fullscreen);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            Bundle bundle = this.Arguments;
            if (bundle != null)
            {
                metroType = bundle.GetInt("metro_type");
            }


            // The view and all its references are built only on the first call. Later calls reuse
            // them, so the styling below runs once.
            if (fragmentView == null)
            {
                fragmentView = inflater.Inflate(Resource.Layout.FullScreenDialog, null);
                listView = ((ListView)fragmentView.FindViewById(Resource.Id.allStationLst));
                alllistView = ((ListView)fragmentView.FindViewById(Resource.Id.lst_all));
                popularContainer = ((LinearLayout) fragmentView.FindViewById(Resource.Id.popularContainer));
                searchView = (Android.Support.V7.Widget.SearchView)fragmentView.FindViewById(Resource.Id.simpleSearchView);
                backBtn = (LinearLayout)fragmentView.FindViewById(Resource.Id.back_btn);
                recentContainer = (LinearLayout) fragmentView.FindViewById(Resource.Id.recentContainer);
                // The recent panel is always hidden. The popular panel is reused to hold the full
                // station list, so its heading is changed to "All Stations".
                recentContainer.Visibility = ViewStates.Gone;
                popularText = (TextView) fragmentView.FindViewById(Resource.Id.popularTextView);
                popularText.Text = "All Stations";
                suggestionContainer = ((LinearLayout) fragmentView.FindViewById(Resource.Id.suggestionContainer));

                searchView.QueryHint = GetString(Resource.String.the_search_to_options_search);
                // Both settings keep the search field expanded, so the text box is ready for input
                // as soon as the dialog opens.
                searchView.SetIconifiedByDefault(false);
                searchView.Iconified = false;

                // The SearchView's inner text box is found by the support library's view id, so
                // its text and hint colours can be set from app colours.
                EditText searchEditText = (EditText)searchView.FindViewById(Resource.Id.search_src_text);
                searchEditText.SetTextColor(new Color(ContextCompat.GetColor(MainActivity.Current, Resource.Color.ClrTextPrimary)));
                searchEditText.SetHintTextColor(new Color(ContextCompat.GetColor(MainActivity.Current, Resource.Color.white)));

                // -2 is WRAP_CONTENT for both width and height. The 8-pixel top margin moves the
                // icon down.
                var param = new LinearLayout.LayoutParams(-2, -2);
                param.SetMargins(0, 8, 0, 0);
                // Despite the variable name, this is the search_button icon; it gets the app's
                // search drawable.
                ImageView close = (ImageView)searchView.FindViewById(Resource.Id.search_button);
                close.SetImageDrawable(ContextCompat.GetDrawable(MainActivity.Current, Resource.Drawable.search_icon));
                close.LayoutParameters = param;


                var param1 = new LinearLayout.LayoutParams(-2, -2);
                // The search_close_btn icon is replaced with the back-arrow drawable and gets the
                // same top margin.
                ImageView searchHintIcon = (ImageView)searchView.FindViewById(Resource.Id.search_close_btn);
                searchHintIcon.SetImageDrawable(ContextCompat.GetDrawable(MainActivity.Current, Resource.Drawable.search_back_btn_icon));
                param1.SetMargins(0, 8, 0, 0);
                searchHintIcon.LayoutParameters = param1;


            }


            searchView.QueryTextChange += (s, e) =>
            {
                // An empty query hides the keyboard, hides the suggestions and shows the full list
                // again. It returns without filtering.
                if (e.NewText.Length == 0)
                {
                    InputMethodManager imm = (InputMethodManager)MainActivity.Current.GetSystemService(Context.InputMethodService);
                    imm.HideSoftInputFromWindow(searchView.WindowToken, HideSoftInputFlags.None);
                    suggestionContainer.Visibility = ViewStates.Gone;
                    popularContainer.Visibility = ViewStates.Visible;

                    return;
                }

                // Any exception from filtering, for example while metroStationAdapter is not yet
                // assigned, is written to the console. The panels stay switched to the suggestion
                // view.
                try
                {
                    popularContainer.Visibility = ViewStates.Gone;
                    suggestionContainer.Visibility = ViewStates.Visible;
                    // The query is trimmed and lowercased before filtering, so "  Central "
                    // becomes "central".
                    metroStationAdapter.Filter.InvokeFilter(e.NewText.Trim().ToLower());
                }
                catch (Exception e1)
                {
                    Console.WriteLine(e1);
                }
            };





            // The keyboard is hidden before dismissing so it does not stay open over the screen
            // underneath.
            backBtn.Click += (object sender, EventArgs args) =>
            {
                InputMethodManager imm = (InputMethodManager)MainActivity.Current.GetSystemService(Context.InputMethodService);
                imm.HideSoftInputFromWindow(searchView.WindowToken, HideSoftInputFlags.None);
                Dismiss();
            };

            return fragmentView;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            return base.OnCreateDialog(savedInstanceState);
        }

        /// <summary>
        /// The all-stations request starts first; it returns to this method at its first await, and
        /// the suggestion adapter is then set up at once.
        /// </summary>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {

            SetAllStationList();
            SetSuggetionList();
        }

        private void SetSuggetionList()
        {
            metroStationAdapter = new MetroStationAdapter(MainActivity.Current, metroType);
            listView.Adapter = metroStationAdapter;
            listView.ItemClick += (object sender, AdapterView.ItemClickEventArgs e) =>
            {

                if (onListItemClick != null)
                {
                    // GetItem(...).ToString() gives the text handed to the callback.
                    onListItemClick.OnMetroListClicked(metroStationAdapter.GetItem(e.Position).ToString());
                    InputMethodManager imm = (InputMethodManager)MainActivity.Current.GetSystemService(Context.InputMethodService);
                    imm.HideSoftInputFromWindow(searchView.WindowToken, HideSoftInputFlags.None);
                    Dismiss();
                }
            };
        }

        /// <summary>
        /// Runs as async void: OnViewCreated continues at the await. The adapter is attached later,
        /// on the UI thread, once the response arrives.
        /// </summary>
        private async void SetAllStationList()
        {
            MetroSearchHistory inputModel = new MetroSearchHistory { MetroType = metroType };
            string jsonData = JsonConvert.SerializeObject(inputModel);

            // The request body is the serialized MetroSearchHistory carrying only the chosen
            // MetroType, sent with mode 241.
            string response = await processCall(241, jsonData);
            // The response is expected to be a JSON array of Rail_MetroList entries.
            List<Rail_MetroList> rail_metroLists = JsonConvert.DeserializeObject<List<Rail_MetroList>>(response);
            CustomListAdapterDialog clad = new CustomListAdapterDialog(MainActivity.Current, rail_metroLists);
            alllistView.Adapter = clad;
            alllistView.ItemClick += (object sender, AdapterView.ItemClickEventArgs e) =>
            {

                if (onListItemClick != null)
                {
                    // clad.GetItem returns the row's Station string, so the callback gets the
                    // station name.
                    onListItemClick.OnMetroListClicked(clad.GetItem(e.Position).ToString());
                    InputMethodManager imm = (InputMethodManager)MainActivity.Current.GetSystemService(Context.InputMethodService);
                    imm.HideSoftInputFromWindow(searchView.WindowToken, HideSoftInputFlags.None);
                    Dismiss();
                }
            };
        }

        /// <summary>
        /// Runs the blocking Process.Data call on a thread-pool thread so the UI thread stays free.
        /// ConfigureAwait(true) resumes callers on the captured UI context, so they can touch views
        /// after awaiting.
        /// </summary>
        private async Task<String> processCall(int mode, String data)
        {
            return await Task.Run(() =>
                {
                    return Process.Data(mode, data);
                }
            ).ConfigureAwait(continueOnCapturedContext: true);
        }
    }

    /// <summary>
    /// Row adapter over the caller's list of Rail_MetroList. Each row shows the station name and
    /// its code.
    /// </summary>
    public class CustomListAdapterDialog : BaseAdapter
    {
        private List<Rail_MetroList> dataList;
        private Context context;
        public CustomListAdapterDialog(Context context, List<Rail_MetroList> dataList)
        {
            this.dataList = dataList;
            this.context = context;
        }

        public override int Count => this.dataList.Count;

        public override Java.Lang.Object GetItem(int position)
        {
            // Returns the Station string, which is converted to a Java object. ToString on it
            // therefore yields the station name.
            return this.dataList[position].Station;
        }

        public override long GetItemId(int position)
        {
            // The id is simply the row position.
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A new row is inflated on every call, whatever convertView holds.
            convertView = View.Inflate(context, Resource.Layout.locationitem, null);
            TextView StationName = convertView.FindViewById<TextView>(Resource.Id.dailectLocationName);
            TextView StationCode = convertView.FindViewById<TextView>(Resource.Id.dailectLocationType);

            // Code goes into the dailectLocationType text view and Station into
            // dailectLocationName.
            StationCode.Text = this.dataList[position].Code;
            StationName.Text = this.dataList[position].Station;

            return convertView;
        }
    }
}
