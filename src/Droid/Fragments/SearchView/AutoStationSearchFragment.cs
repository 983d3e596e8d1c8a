/*
 * Shows a full-screen station search dialog that works like the train search. The recent list
 * comes from a background Process.Data call, the popular list comes from NativeHelper, and typed
 * text of three or more trimmed characters filters a StationNameCodeAdapter. All three adapters
 * call back into this fragment, which hides the keyboard, passes the row string to the caller's
 * IOnListItemClick and dismisses itself. Station rows are the name with " - " collapsed to "-",
 * then '#' and the station code.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Newtonsoft.Json;
using RailApp.Droid.Adapters;
using RailApp.Helpers;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SV = Android.Support.V7.Widget.SearchView;

namespace RailApp.Droid.Fragments.SearchView
{
    public class AutoStationSearchFragment : Android.Support.V4.App.DialogFragment, StationNameCodeAdapter.IOnListItemClick, RecentPopularStationAdapter.IOnListItemClick
    {
        /// <summary>
        /// Kept across OnCreateView calls; only the first call inflates it, finds the child views
        /// and loads the lists.
        /// </summary>
        View fragmentView = null;
        ListView recentlistView;
        ListView popularListView;
        ListView listView;
        SV searchView;
        List<string> filteredSuggestion = new List<string>();
        LinearLayout recentContainer, popularContainer, suggestionContainer;
        /// <summary>
        /// Suggestion adapter driven by the query handler's filter calls.
        /// </summary>
        StationNameCodeAdapter stationNameCode;
        /// <summary>
        /// Assigned by both SetPopAdapter and SetRecentAdapter, so after loading it refers to the
        /// last one built, normally the recent adapter because its data arrives after an await.
        /// </summary>
        RecentPopularStationAdapter recPopStationAdapter;
        LinearLayout backBtn;
        List<string> recentList = new List<string>();
        List<string> popularList = new List<string>();
        /// <summary>
        /// Private, so newInstance is the only way to supply it; every click handler calls it.
        /// </summary>
        private IOnListItemClick onListItemClick;
        
        /// <summary>
        /// Static factory: the Bundle becomes Arguments and the callback goes into the private
        /// field.
        /// </summary>
        public static AutoStationSearchFragment newInstance(Bundle bndl, IOnListItemClick onListItemClick)
        {
            AutoStationSearchFragment f = new AutoStationSearchFragment
            {
                Arguments = bndl,
                onListItemClick = onListItemClick
            };
            return f;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            // Sets the window's slide animation once the Dialog has been created.
            Dialog.Window.Attributes.WindowAnimations = Resource.Style.SlideDialogAnimation;
        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Called before the Dialog is built so the custom theme is applied to it.
            SetStyle(StyleNormal, Resource.Style.Custom_Theme_Dialog);
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (fragmentView == null)
            {
                // Inflated with no parent, so the layout root's own layout parameters are not
                // resolved against a container.
                fragmentView = inflater.Inflate(Resource.Layout.search_train, null);
                listView = (ListView)fragmentView.FindViewById(Resource.Id.suggestionLst);
                recentlistView = (ListView)fragmentView.FindViewById(Resource.Id.recentList);
                popularListView = (ListView)fragmentView.FindViewById(Resource.Id.popularList);
                popularContainer = (LinearLayout)fragmentView.FindViewById(Resource.Id.popularContainer);
                recentContainer = (LinearLayout)fragmentView.FindViewById(Resource.Id.recentContainer);
                suggestionContainer = (LinearLayout)fragmentView.FindViewById(Resource.Id.suggestionContainer);
                searchView = (SV)fragmentView.FindViewById(Resource.Id.searchView);
                backBtn = (LinearLayout)fragmentView.FindViewById(Resource.Id.backbtn);
                // SetReccentList yields at its await, so the popular list and the suggestion
                // adapter are ready before the recent rows arrive.
                SetReccentList();
                SetPopularList();
                SetSearchResultAdapter(filteredSuggestion);
            }
            // Closes the dialog after hiding the keyboard, without reporting a choice.
            backBtn.Click += (sender, args) =>
            {
                InputMethodManager inputManager = (InputMethodManager)MainActivity.Current.GetSystemService(Context.InputMethodService);
                inputManager.HideSoftInputFromWindow(searchView.WindowToken, HideSoftInputFlags.None);
                Dismiss();
            };
            searchView.QueryHint = GetString(Resource.String.stationNameHint);
            searchView.SetIconifiedByDefault(false);
            searchView.Iconified = false;
            TextView query = (TextView)((EditText)searchView.FindViewById(Resource.Id.search_src_text));
            query.SetTextColor(new Color(ContextCompat.GetColor(MainActivity.Current, Resource.Color.colorPrimary)));
            query.SetHintTextColor(new Color(ContextCompat.GetColor(MainActivity.Current, Resource.Color.colorAccent)));
            LinearLayout.LayoutParams searchIconParams = new LinearLayout.LayoutParams(
                      LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent);
            // Margins are in pixels, so the icons sit 8 pixels lower at every screen density.
            searchIconParams.SetMargins(0, 8, 0, 0);
            ImageView searcIcon = (ImageView)searchView.FindViewById(Resource.Id.search_mag_icon);
            searcIcon.SetImageDrawable(ContextCompat.GetDrawable(MainActivity.Current, Resource.Drawable.ss_startprimary));
            searcIcon.LayoutParameters = searchIconParams;
            LinearLayout.LayoutParams closeIconParams = new LinearLayout.LayoutParams(
                      LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent);
            closeIconParams.SetMargins(0, 8, 0, 0);
            ImageView closeIcon = (ImageView)searchView.FindViewById(Resource.Id.search_close_btn);
            closeIcon.SetImageDrawable(ContextCompat.GetDrawable(MainActivity.Current, Resource.Drawable.ss_closeprimary));
            closeIcon.LayoutParameters = closeIconParams;
            // Empty text hides the keyboard and shows popular stations. Fewer than three trimmed
            // characters change nothing. Three or more trimmed characters, lowercased, go to the
            // station filter; for example "de" is ignored and "Del " becomes "del".
            searchView.QueryTextChange += (s, e) =>
            {
                if (e.NewText.Length == 0)
                {
                    //Hides soft keybaord
                    InputMethodManager inputManager = (InputMethodManager)MainActivity.Current.GetSystemService(Context.InputMethodService);
                    inputManager.HideSoftInputFromWindow(searchView.WindowToken, HideSoftInputFlags.None);
                    popularContainer.Visibility = ViewStates.Visible;
                    suggestionContainer.Visibility = ViewStates.Gone;
                    return;
                }
                // Any exception from the visibility changes or the filter is only logged, and the
                // typed text stays as it is.
                if (e.NewText.Trim().Length > 2)
                {
                    try
                    {
                    popularContainer.Visibility = ViewStates.Gone;
                    suggestionContainer.Visibility = ViewStates.Visible;
                        stationNameCode.Filter.InvokeFilter(e.NewText.Trim().ToLower());
                    }
                    catch (Exception err) { Console.WriteLine(err); }
                }
            };
            return fragmentView;
        }
        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            return base.OnCreateDialog(savedInstanceState);
        }

        private void SetSearchResultAdapter(List<string> filteredSuggestion)
        {
            stationNameCode = new StationNameCodeAdapter(MainActivity.Current, true);
            listView.Adapter = stationNameCode;
            stationNameCode.SetListItemClicked(this);
        }

        /// <summary>
        /// Parses the "pop_stations" text from NativeHelper.FileList synchronously. A failed or
        /// empty parse leaves popularList empty, so no adapter is attached and the popular
        /// container stays as laid out.
        /// </summary>
        private void SetPopularList()
        {//Popular Stations
            try
            {
                var trainsLst = JsonConvert.DeserializeObject<List<PopularStations>>(NativeHelper.FileList("pop_stations"));
                if (trainsLst != null && trainsLst.Count > 0)
                {
                    foreach (var x in trainsLst)
                    {
                        // Turns " - " into "-" inside the name before appending '#' and the code;
                        // a name "A - B" with code "C" becomes "A-B#C".
                        popularList.Add(x.StationName.Replace(" - ","-") + "#" + x.StationCode);
                    }
                }
            }
            catch (Exception err)
            {
                Console.WriteLine(err);
            }
            if (popularList.Count > 0)
            {
                SetPopAdapter(popularList);
            }
        }
        /// <summary>
        /// async void: runs synchronously until the await, then continues on the UI thread once
        /// Process.Data returns.
        /// </summary>
        private async void SetReccentList()
        {//Recent Stations
            try
            {
                // Mode 405 with empty data; the reply is read as the same PopularStations JSON
                // shape as the popular list.
                var trainsLst = JsonConvert.DeserializeObject<List<PopularStations>>(await processCall(405, ""));
                if (trainsLst != null && trainsLst.Count > 0)
                {
                    foreach (var x in trainsLst)
                    {
                        recentList.Add(x.StationName.Replace(" - ", "-") + "#" + x.StationCode);
                    }
                }
            }
            catch (Exception err)
            {
                Console.WriteLine(err);
            }
            if (recentList.Count > 0)
            {
                SetRecentAdapter(recentList);
            }
            else
            {
                // No recent stations, including after a failed call, hides the recent section.
                recentContainer.Visibility = ViewStates.Gone;
            }
        }


        private void SetPopAdapter(List<string> popularList)
        {
            recPopStationAdapter = new RecentPopularStationAdapter(MainActivity.Current, popularList);
            popularListView.Adapter = recPopStationAdapter;
            recPopStationAdapter.SetRecentItemClicked(this);
        }

        private void SetRecentAdapter(List<string> recentList)
        {
            recPopStationAdapter = new RecentPopularStationAdapter(MainActivity.Current, recentList);
            recentlistView.Adapter = recPopStationAdapter;
            recPopStationAdapter.SetRecentItemClicked(this);
        }

        /// <summary>
        /// Suggestion-row tap: hides the keyboard while the search view is still attached, notifies
        /// the caller, then dismisses the fragment.
        /// </summary>
        public void OnListItemClicked(string data)
        {
            InputMethodManager inputManager = (InputMethodManager)MainActivity.Current.GetSystemService(Context.InputMethodService);
            inputManager.HideSoftInputFromWindow(searchView.WindowToken, HideSoftInputFlags.None);
            onListItemClick?.OnListItemClicked(data);
            Dismiss();
        }
        /// <summary>
        /// Recent and popular station rows arrive here; the handling matches OnListItemClicked.
        /// </summary>
        public void OnStationListClicked(string data)
        {
            InputMethodManager inputManager = (InputMethodManager)MainActivity.Current.GetSystemService(Context.InputMethodService);
            inputManager.HideSoftInputFromWindow(searchView.WindowToken, HideSoftInputFlags.None);
            onListItemClick?.OnListItemClicked(data);
            Dismiss();
        }

        /// <summary>
        /// Host-side callback that receives the picked station row string.
        /// </summary>
        public interface IOnListItemClick
        {
            void OnListItemClicked(string data);
        }
        /// <summary>
        /// Moves Process.Data off the UI thread and, through ConfigureAwait(true), resumes on the
        /// captured UI context so the caller can touch views after awaiting.
        /// </summary>
        private async Task<string> processCall(int mode, string data)
        {
            return await Task.Run(() => Process.Data(mode, data)).ConfigureAwait(true);
        }
    }
}
