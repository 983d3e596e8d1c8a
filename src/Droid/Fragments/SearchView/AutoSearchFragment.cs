/*
 * Shows a full-screen train search dialog with recent, popular and suggestion lists, and hands the
 * picked entry to a callback supplied by the caller. OnCreate sets the dialog theme. OnCreateView
 * inflates the layout once, loads the recent list from Process.Data in the background and the
 * popular list from NativeHelper synchronously, and wires the search box so that three or more
 * trimmed characters drive the suggestion adapter's filter. Every adapter reports clicks back to
 * this fragment through its IOnListItemClick interface, and each click handler hides the keyboard,
 * forwards the row string to onListItemClick and dismisses the dialog. Entries travel as single
 * strings whose fields are joined with hyphens and hash signs.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.Content;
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
    public class AutoSearchFragment : Android.Support.V4.App.DialogFragment, TrainNameNumAdapter.IOnListItemClick, RecentPopularTrainsAdapter.IOnListItemClick
    {
        /// <summary>
        /// Kept across OnCreateView calls; the null check there means the view lookups and list
        /// loading below run only on the first pass.
        /// </summary>
        View fragmentView = null;
        ListView recentlistView;
        ListView popularListView;
        ListView listView;
        List<string> filteredSuggestion = new List<string>();
        /// <summary>
        /// Suggestion adapter; its Filter is invoked by the query handler once the trimmed text has
        /// at least three characters.
        /// </summary>
        TrainNameNumAdapter adapter;
        /// <summary>
        /// Assigned by both SetPopularAdapater and SetRecentAdapater, so after loading it refers to
        /// the last one built, normally the recent adapter because its data arrives after an await.
        /// </summary>
        RecentPopularTrainsAdapter popularAdapter;
        LinearLayout recentContainer, popularContainer, suggestionContainer;
        TextView recentText;
        SV searchView;
        LinearLayout backBtn;
        /// <summary>
        /// Captured in OnCreateDialog and used by OnListItemClicked to close the window.
        /// </summary>
        private Dialog dialog;
        /// <summary>
        /// Set by newInstance; every click handler calls it, so it must be non-null before a row is
        /// tapped.
        /// </summary>
        public IOnListItemClick onListItemClick;
        /// <summary>
        /// Backing lists for the recent and popular adapters, filled once because their loaders run
        /// only on the first OnCreateView.
        /// </summary>
        List<string> recentList = new List<string>();
        List<string> popularList = new List<string>();

        /// <summary>
        /// Static factory: the Bundle becomes Arguments and the callback is stored in the field,
        /// not in the Bundle.
        /// </summary>
        public static AutoSearchFragment newInstance(Bundle bndl, IOnListItemClick onListItemClick)
        {
            AutoSearchFragment f = new AutoSearchFragment
            {
                Arguments = bndl,
                onListItemClick = onListItemClick
            };
            return f;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            // The Dialog already exists at this stage, so its window can take the slide animation
            // style here.
            Dialog.Window.Attributes.WindowAnimations = Resource.Style.SlideDialogAnimation;
        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Must run before the Dialog is built, because DialogFragment applies the style and
            // theme when it creates the Dialog.
            SetStyle(StyleNormal, Resource.Style.Custom_Theme_Dialog);
        }

        public override void OnStart()
        {
            base.OnStart();
        }
        
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (fragmentView == null)
            {
                fragmentView = inflater.Inflate(Resource.Layout.search_train, container, false);
                listView = (ListView)fragmentView.FindViewById(Resource.Id.suggestionLst);
                recentlistView = (ListView)fragmentView.FindViewById(Resource.Id.recentList);
                popularListView = (ListView)fragmentView.FindViewById(Resource.Id.popularList);
                popularContainer = (LinearLayout)fragmentView.FindViewById(Resource.Id.popularContainer);
                recentContainer = (LinearLayout)fragmentView.FindViewById(Resource.Id.recentContainer);
                suggestionContainer = (LinearLayout)fragmentView.FindViewById(Resource.Id.suggestionContainer);
                searchView = (SV)fragmentView.FindViewById(Resource.Id.searchView);
                backBtn = (LinearLayout)fragmentView.FindViewById(Resource.Id.backbtn);
                // SetReccentList returns at its first await, so SetPopularList and SetAdapter
                // finish first and the recent rows appear once the background call completes.
                SetReccentList();
                SetPopularList();
                SetAdapter(filteredSuggestion);
            }
            // Hides the keyboard before closing so it does not stay up after the dialog is gone;
            // no choice is reported to the caller.
            backBtn.Click += (sender, args) =>
            {
                InputMethodManager inputManager = (InputMethodManager)MainActivity.Current.GetSystemService(Context.InputMethodService);
                inputManager.HideSoftInputFromWindow(searchView.WindowToken, HideSoftInputFlags.None);
                Dismiss();
            };
            searchView.QueryHint = GetString(Resource.String.searchTrainHint);
            // Both calls keep the search field expanded with its text box showing instead of
            // collapsing to an icon.
            searchView.SetIconifiedByDefault(false);
            searchView.Iconified = false;
            // search_src_text, search_mag_icon and search_close_btn are the support SearchView's
            // own child views; the recolouring and icon swaps depend on those ids being present.
            TextView query = (TextView)((EditText)searchView.FindViewById(Resource.Id.search_src_text));
            query.SetTextColor(new Color(ContextCompat.GetColor(MainActivity.Current, Resource.Color.colorPrimary)));
            query.SetHintTextColor(new Color(ContextCompat.GetColor(MainActivity.Current, Resource.Color.colorAccent)));
            LinearLayout.LayoutParams searchIconParams = new LinearLayout.LayoutParams(
                      LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent);
            // SetMargins takes pixels, so the 8 top offset does not scale with screen density.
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
            // Empty text restores the popular view. One or two trimmed characters leave visibility
            // and suggestions unchanged. Three or more trimmed characters switch to the suggestion
            // list and filter it; for example "ab" does nothing, while " Abc " is trimmed and
            // lowercased to "abc" before filtering.
            searchView.QueryTextChange += (s, e) =>
            {
                // Tests the raw length, so a query of only spaces skips this branch and, trimmed
                // to length zero, also fails the next test, leaving the view as it was.
                if (e.NewText.Length == 0)
                {
                    //Hides soft keybaord
                    InputMethodManager inputManager = (InputMethodManager)MainActivity.Current.GetSystemService(Context.InputMethodService);
                    inputManager.HideSoftInputFromWindow(searchView.WindowToken, HideSoftInputFlags.None);
                    popularContainer.Visibility = ViewStates.Visible;
                    suggestionContainer.Visibility = ViewStates.Gone;
                    return;
                }
                // recentContainer is never touched here, so typing does not change its visibility.
                if (e.NewText.Trim().Length > 2)
                {
                    try
                    {
                    popularContainer.Visibility = ViewStates.Gone;
                    suggestionContainer.Visibility = ViewStates.Visible;
                        adapter.Filter.InvokeFilter(e.NewText.Trim().ToLower());
                    }
                    catch (Exception err) { Console.WriteLine(err); }
                }
            };
            return fragmentView;
        }
        /// <summary>
        /// Runs Process.Data on a thread-pool thread; ConfigureAwait(true) resumes on the captured
        /// context, so code after the await, such as adapter setup, runs back on the UI thread.
        /// </summary>
        private async Task<string> processCall(int mode, string data)
        {
            return await Task.Run(() => Process.Data(mode, data)).ConfigureAwait(true);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            dialog = base.OnCreateDialog(savedInstanceState);
            return dialog;
        }

        /// <summary>
        /// Parses the "pop_trains" text from NativeHelper.FileList synchronously and flattens each
        /// entry to a row string. Parse errors are only logged; if nothing was added, no adapter is
        /// attached and the popular container is left as the layout sets it.
        /// </summary>
        private void SetPopularList()
        {//Popular Trains
            try
            {
                var trainsLst = JsonConvert.DeserializeObject<List<PopularTrains>>(NativeHelper.FileList("pop_trains"));
                if (trainsLst != null && trainsLst.Count > 0)
                {
                    foreach (var x in trainsLst)
                    {
                        // Row format: name, start and end joined with hyphens, then train number,
                        // source code, destination code and RunsOn joined with '#'; fields X, P,
                        // Q, 101, S, D, R give "X-P-Q#101#S#D#R".
                        popularList.Add(x.TrainName + "-" + x.Starts + "-" + x.Ends+"#"+x.TrainNo+ "#" +x.SourceStationCode+"#"+x.DestinationStationCode+"#"+x.RunsOn);
                    }
                }
            }
            catch (Exception err)
            {
                Console.WriteLine(err);
            }
            if (popularList.Count > 0)
            {
                SetPopularAdapater(popularList);
            }
        }

        private void SetPopularAdapater(List<string>popularList)
        {
            popularAdapter = new RecentPopularTrainsAdapter(MainActivity.Current, popularList);
            popularListView.Adapter = popularAdapter;
            popularAdapter.SetRecentItemClicked(this);
        }

        /// <summary>
        /// async void, so OnCreateView does not wait for it; the recent list fills after the view
        /// has been returned.
        /// </summary>
        private async void SetReccentList()
        {//Recent Trains
            try
            {
                // Mode 402 with empty data; the reply is parsed as the same PopularTrains list
                // shape as the popular file.
                var trainsLst = JsonConvert.DeserializeObject<List<PopularTrains>>(await processCall(402, ""));
                if (trainsLst != null && trainsLst.Count > 0)
                {
                    foreach (var x in trainsLst)
                    {
                        recentList.Add(x.TrainName + "-" + x.Starts + "-" + x.Ends + "#" + x.TrainNo + "#" + x.SourceStationCode + "#" + x.DestinationStationCode+"#"+x.RunsOn);
                    }
                }
            }
            catch (Exception err)
            {
                Console.WriteLine(err);
            }
            if (recentList.Count > 0)
            {
                SetRecentAdapater(recentList);
            }
            else
            {
                // With no recent entries, including after a failed load, the whole recent section
                // is hidden.
                recentContainer.Visibility = ViewStates.Gone;
            }
        }

        
        private void SetRecentAdapater(List<string> recentList)
        {
            popularAdapter = new RecentPopularTrainsAdapter(MainActivity.Current, recentList);
            recentlistView.Adapter = popularAdapter;
            popularAdapter.SetRecentItemClicked(this);
        }

        private void SetAdapter(List<string> filteredSuggestion)
        {
            adapter = new TrainNameNumAdapter(MainActivity.Current, true);
            listView.Adapter = adapter;
            adapter.SetListItemClicked(this);
        }
        /// <summary>
        /// Hides the keyboard while searchView still has a window token, then notifies the caller
        /// and closes the dialog captured in OnCreateDialog.
        /// </summary>
        public void OnListItemClicked(string data)
        {
            InputMethodManager inputManager = (InputMethodManager)MainActivity.Current.GetSystemService(Context.InputMethodService);
            inputManager.HideSoftInputFromWindow(searchView.WindowToken, HideSoftInputFlags.None);
            onListItemClick.OnTrainListClicked(data);
            dialog.Dismiss();
        }

        /// <summary>
        /// Recent and popular taps follow the same sequence as OnListItemClicked but close through
        /// the fragment's Dismiss.
        /// </summary>
        public void OnRecentItemClicked(string data)
        {
            InputMethodManager inputManager = (InputMethodManager)MainActivity.Current.GetSystemService(Context.InputMethodService);
            inputManager.HideSoftInputFromWindow(searchView.WindowToken, HideSoftInputFlags.None);
            onListItemClick.OnTrainListClicked(data);
            Dismiss();
        }

        public void OnPopularItemClicked(string data)
        {
            InputMethodManager inputManager = (InputMethodManager)MainActivity.Current.GetSystemService(Context.InputMethodService);
            inputManager.HideSoftInputFromWindow(searchView.WindowToken, HideSoftInputFlags.None);
            onListItemClick.OnTrainListClicked(data);
            Dismiss();
        }

        /// <summary>
        /// Callback the host implements to receive the picked train row string.
        /// </summary>
        public interface IOnListItemClick
        {
            void OnTrainListClicked(string data);
        } 
    }
}
