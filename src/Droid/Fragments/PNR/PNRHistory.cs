/*
 * Lists past booking status lookups in a RecyclerView, with upcoming trips first and earlier ones
 * after. setupRecyclerView fetches the stored history through processCall, parses it and passes it
 * to filterPNRHistory. filterPNRHistory deletes entries from the listed years, splits and sorts
 * the rest by boarding date, and flags the first row of each group. The adapter is then built and
 * scrolled to the shared static position, which getRecyclerItemPos and the notification path set
 * from a booking number. The options menu clears all entries or opens the abbreviations screen,
 * and a row's refresh button looks its booking up again and opens the result screen.
 */
using Android.App;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Android.App.Job;
using Android.Support.V7.App;
using Android.Content;
using System.Linq;
using System;
using Android.Support.V7.Widget;
using Android.Graphics;
using System.Collections.Generic;
using RailApp.Helpers;
using Android.Graphics.Drawables;
using Android.Support.Design.Widget;
using RailApp.Services;
using Android.Support.V4.Content;
using RailApp.Droid.Fragments.Utility;
using Newtonsoft.Json;
using Android.Preferences;
using Java.Util;
using Android.Gms.Location;
using Android.Locations;
using Android.Gms.Common.Apis;
using Android.OS.Storage;
using Square.Picasso;
using static RailApp.Droid.Fragments.PNR.PNRMain;
using Android.Gms.Maps.Model;
using Android.Gms.Ads;
using System.Threading.Tasks;

namespace RailApp.Droid.Fragments.PNR
{
    public class PNRHistory : Android.Support.V4.App.Fragment, RecyclerAdapter.IOnRecyclerButtonClick
    {
        /// <summary>
        /// Holds the parsed history. filterPNRHistory replaces it with the ordered list, and the
        /// adapter is built from it.
        /// </summary>
        private List<RestPnrFetch> list;
        private double autodelLimit = -120.0;
        private Context context;
        private RecyclerAdapter recyclerview_adapter;
        /// <summary>
        /// Static so that the static SetEmptyHistory can switch between the list and the
        /// empty-history text; each OnViewCreated points both at the newest view.
        /// </summary>
        private static Android.Support.V7.Widget.RecyclerView recyclerview;
        private static Android.Widget.TextView textView;
        private Android.Support.V7.App.AppCompatActivity appCompatActivity;
        private Android.Widget.ProgressBar progressBar;

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            this.context = context;
            appCompatActivity = (Android.Support.V7.App.AppCompatActivity)context;
        }

        static Android.OS.Bundle bundle = new Android.OS.Bundle();
        /// <summary>
        /// Index of the row to scroll to, shared by all instances. It is set from a matching
        /// booking number and read when the adapter is created. Nothing here resets it, so it keeps
        /// its last value between visits.
        /// </summary>
        static int position = 0;

        /// <summary>
        /// With a pnr_Number in the bundle, this also starts getRecyclerItemPos on the new
        /// instance, which loads the history in the background and stores the index of the matching
        /// row in position.
        /// </summary>
        public static Android.Support.V4.App.Fragment newInstance(Bundle bndl)
        {
            var f = new PNRHistory();
            if (bndl != null)
            {
                f.Arguments = bndl;
                if (bndl.GetString("pnr_Number") != null)
                {
                    f.getRecyclerItemPos(bndl.GetString("pnr_Number"));
                }
            }
            return f;
        }

        public override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            HasOptionsMenu = true;

        }

        public override void OnViewCreated(View view, Bundle bndl)
        {
            try
            {
                // The progress bar belongs to the activity and is shared across screens, so it is
                // hidden when this view appears.
                progressBar = MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progress_bar);
                progressBar.Visibility = ViewStates.Gone;
                recyclerview = (Android.Support.V7.Widget.RecyclerView)view.FindViewById(Resource.Id.recycler_view);
                textView = (TextView)view.FindViewById(Resource.Id.no_prev_data);
                var fl_Frame = MainActivity.Current.FindViewById<FrameLayout>(Resource.Id.flFrame);

                // The list is loaded only when the activity frame already holds a child view. A
                // null Arguments takes the plain load path; otherwise the bundle goes to the
                // notification path.
                if (fl_Frame != null && fl_Frame.ChildCount > 0)
                {
                    bndl = Arguments;
                    if (bndl == null)
                    {
                        setupRecyclerView(null);
                    }
                    else
                    {
                        setupRecyclerView(bndl);
                    }

                }
            }
            catch (Exception ex)
            {
                NativeHelper.LogException("PNR History OnViewCreated", ex);
            }
        }

        /// <summary>
        /// Callers can't await this async void method. Views are updated after the awaited fetch
        /// resumes on the UI thread. Without a bundle, the list opens at the current position. With
        /// a bundle, loading happens only when it has a fromNotif key, and that key's value picks
        /// the row to scroll to.
        /// </summary>
        private async void setupRecyclerView(Bundle bundle)
        {
            if (bundle == null)
            {
                try
                {

                    // Rebuilds the options menu so that OnPrepareOptionsMenu checks again whether
                    // its items should show.
                    if (appCompatActivity != null)
                        appCompatActivity.InvalidateOptionsMenu();

                    // The result of mode 11 is parsed as the list of past lookups. A reply that
                    // doesn't start with [ or { counts as no history and shows the empty text.
                    string data = await processCall(11, "");
                    if (IsJson(data))
                    {
                        textView.Visibility = ViewStates.Gone;
                        recyclerview.Visibility = ViewStates.Visible;
                        list = JsonConvert.DeserializeObject<List<RestPnrFetch>>(data);
                        // filterPNRHistory writes its result back into list instead of returning
                        // it, so the adapter below must be built from list after this call.
                        await filterPNRHistory(list);
                        WrapContentLinearLayoutManager mLayoutManager = new WrapContentLinearLayoutManager(Context, LinearLayoutManager.Vertical, false);
                        recyclerview.SetLayoutManager(mLayoutManager);
                        // The adapter is given position as well as being scrolled to it.
                        recyclerview_adapter = new RecyclerAdapter(list, Context, position);

                        recyclerview.SetAdapter(recyclerview_adapter);
                        recyclerview.ScrollToPosition(position);
                        recyclerview_adapter.NotifyDataSetChanged();
                        recyclerview_adapter.SetOnRecyclerButtonClickListener(this);
                    }
                    else
                    {
                        textView.Visibility = ViewStates.Visible;
                        recyclerview.Visibility = ViewStates.Gone;
                    }
                }
                catch (Exception ex)
                {
                    NativeHelper.LogException("PNR History setupRecyclerView", ex);
                }
            }
            else
            {
                progressBar.Visibility = ViewStates.Visible;
                if (bundle.GetString("fromNotif") != null)
                {
                    try
                    {
                        if (appCompatActivity != null)
                            appCompatActivity.InvalidateOptionsMenu();

                        string data = await processCall(11, "");
                        if (!data.Equals("") && IsJson(data))
                        {
                            textView.Visibility = ViewStates.Gone;
                            recyclerview.Visibility = ViewStates.Visible;
                            list = JsonConvert.DeserializeObject<List<RestPnrFetch>>(data);
                            await filterPNRHistory(list);
                            // There is no break, so if the same booking number appears twice, the
                            // last matching index wins. For example, a number at indexes 1 and 4
                            // of list leaves position at 4.
                            for (int j = 0; j < list.Count; j++)
                            {
                                if (list[j].Data.Pnr.Equals(bundle.GetString("fromNotif")))
                                {
                                    position = j;
                                }
                            }
                            WrapContentLinearLayoutManager mLayoutManager = new WrapContentLinearLayoutManager(Context, LinearLayoutManager.Vertical, false);
                            recyclerview.SetLayoutManager(mLayoutManager);
                            recyclerview_adapter = new RecyclerAdapter(list, Context, position);

                            recyclerview.SetAdapter(recyclerview_adapter);
                            recyclerview.ScrollToPosition(position);
                            recyclerview_adapter.NotifyDataSetChanged();
                            recyclerview_adapter.SetOnRecyclerButtonClickListener(this);
                            progressBar.Visibility = ViewStates.Gone;
                        }
                        else
                        {
                            textView.Visibility = ViewStates.Visible;
                            recyclerview.Visibility = ViewStates.Gone;
                            progressBar.Visibility = ViewStates.Gone;
                        }
                    }
                    catch (Exception ex)
                    {
                        NativeHelper.LogException("PNR History setupRecyclerView else", ex);
                    }
                }
            }
        }

        /// <summary>
        /// Loads and filters the history the same way as setupRecyclerView but builds no adapter.
        /// It only stores in the static position the index of the row whose booking number matches,
        /// for a later list setup to scroll to. It also switches the static list and empty-text
        /// views.
        /// </summary>
        private async void getRecyclerItemPos(string pnrNumber)
        {
            try
            {
                string data = await processCall(11, "");
                if (IsJson(data))
                {
                    textView.Visibility = ViewStates.Gone;
                    recyclerview.Visibility = ViewStates.Visible;
                    list = JsonConvert.DeserializeObject<List<RestPnrFetch>>(data);
                    await filterPNRHistory(list);
                    for (int j = 0; j < list.Count; j++)
                    {
                        if (list[j].Data.Pnr.Equals(pnrNumber))
                        {
                            position = j;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                NativeHelper.LogException("PNR History getRecyclerItemPos", ex);
            }
        }

        /// <summary>
        /// Works in three steps. First, entries whose boarding date string ends in one of the three
        /// listed years are deleted one by one through mode 15 and dropped from the rest. Next,
        /// dates are parsed as dd MMM, yyyy in invariant culture when the string has a comma, or as
        /// dd-MM-yyyy otherwise. Entries dated today or later form the upcoming group, sorted
        /// ascending. Earlier ones form the previous group, sorted ascending, with undated entries
        /// added at its end. Last, the groups are flagged and joined.
        /// </summary>
        private async Task filterPNRHistory(List<RestPnrFetch> unfilterdItem)
        {
            try
            {
                if (unfilterdItem != null && unfilterdItem.Count > 0)
                {

                    // The length must exceed 4 before the last four characters are taken, so a
                    // shorter string never reaches Substring with a negative start.
                    List<RestPnrFetch> deletableList = unfilterdItem.Where(
                                            (RestPnrFetch x) => !string.IsNullOrEmpty(x.Data.BoardingDate)
                                            && (x.Data.BoardingDate.Length > 4
                                            && (x.Data.BoardingDate.Substring(x.Data.BoardingDate.Length - 4).Equals("2017")
                                            || x.Data.BoardingDate.Substring(x.Data.BoardingDate.Length - 4).Equals("2016")
                                            || x.Data.BoardingDate.Substring(x.Data.BoardingDate.Length - 4).Equals("2015")))
                                           ).ToList();

                    List<RestPnrFetch> unfilterdItem2;

                    if (deletableList.Count > 0)
                    {

                        // The old entries leave the working list before their deletions run. Each
                        // deletion is awaited in turn, so they run one at a time.
                        unfilterdItem2 = unfilterdItem.Except(deletableList).ToList();
                        for (int j = 0; j < deletableList.Count; j++)
                        {
                            await processCall(15, deletableList[j].Data.Pnr);
                           
                        }
                    }
                    else
                    {
                        unfilterdItem2 = unfilterdItem;
                    }

                    if (unfilterdItem2 != null && unfilterdItem2.Count > 0)
                    {
                        // Example relative to today: entries dated tomorrow, yesterday and next
                        // week, plus one with no date, give upcoming [tomorrow, next week] and
                        // previous [yesterday, undated]. A date string in neither format makes
                        // ParseExact throw, which sends the method to the catch block.
                        List<RestPnrFetch> filteredItem = unfilterdItem2.Where((RestPnrFetch x) => !string.IsNullOrEmpty(x.Data.BoardingDate) && (x.Data.BoardingDate.Contains(",") ? (System.DateTime.ParseExact(x.Data.BoardingDate, "dd MMM, yyyy", System.Globalization.CultureInfo.InvariantCulture) >= DateTime.Today) : System.DateTime.ParseExact(x.Data.BoardingDate, "dd-MM-yyyy", null) >= DateTime.Today)).ToList().OrderBy((RestPnrFetch x) => (x.Data.BoardingDate.Contains(",") ? DateTime.ParseExact(x.Data.BoardingDate, "dd MMM, yyyy", System.Globalization.CultureInfo.InvariantCulture) : System.DateTime.ParseExact(x.Data.BoardingDate, "dd-MM-yyyy", null))).ToList();
                        List<RestPnrFetch> unfilteredPrev = unfilterdItem2.Where((RestPnrFetch x) => string.IsNullOrEmpty(x.Data.BoardingDate) || (x.Data.BoardingDate.Contains(",") ? (System.DateTime.ParseExact(x.Data.BoardingDate, "dd MMM, yyyy", System.Globalization.CultureInfo.InvariantCulture) < DateTime.Today) : System.DateTime.ParseExact(x.Data.BoardingDate, "dd-MM-yyyy", null) < DateTime.Today)).ToList();
                        List<RestPnrFetch> filteredPrev = unfilteredPrev.Where((RestPnrFetch x) => !string.IsNullOrEmpty(x.Data.BoardingDate)).ToList().OrderBy((RestPnrFetch x) => (x.Data.BoardingDate.Contains(",") ? DateTime.ParseExact(x.Data.BoardingDate, "dd MMM, yyyy", System.Globalization.CultureInfo.InvariantCulture) : System.DateTime.ParseExact(x.Data.BoardingDate, "dd-MM-yyyy", null))).ToList();

                        filteredPrev.AddRange(unfilteredPrev.Where((RestPnrFetch x) => string.IsNullOrEmpty(x.Data.BoardingDate)));

                        // Every entry in the earlier group is marked isPrevious; only the first
                        // row of each group gets the flag marking where that group starts.
                        for (int j = 0; j < filteredPrev.Count; j++)
                        {
                            filteredPrev[j].isPrevious = true;
                        }

                        if (filteredPrev.Count > 0)
                        {
                            filteredPrev[0].firstPreviousTrip = true;
                        }

                        if (filteredItem.Count > 0)
                        {
                            filteredItem[0].firstUpcomingTrip = true;
                        }

                        // Upcoming rows come first, then earlier ones. list is replaced only when
                        // this merged result has entries; otherwise it keeps its value from before
                        // the call.
                        filteredItem.AddRange(filteredPrev);

                        if (filteredItem.Count > 0)
                        {
                            list = filteredItem;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure, list keeps its unsorted value. The log message carries each entry's
                // booking number and boarding date as a JSON array, so the date that failed to
                // parse can be found.
                if (unfilterdItem != null && unfilterdItem.Count > 0)
                {
                    List<string> arr = new List<string>();
                    foreach (RestPnrFetch obj in unfilterdItem)
                    {
                        arr.Add(obj.Data.Pnr + "," + obj.Data.BoardingDate);
                    }
                    string json = JsonConvert.SerializeObject(arr);
                    NativeHelper.LogException("PNR History filterPNRHistory " + json, ex);
                }
                else
                {
                    NativeHelper.LogException("PNR History filterPNRHistory ", ex);
                }
            }
        }

        /// <summary>
        /// Runs the blocking Process.Data on a thread pool thread. ConfigureAwait(true) resumes on
        /// the captured context, so callers on the UI thread can touch views after awaiting. Modes
        /// used here: 11 with empty data gives the history, 15 gets a booking number when an entry
        /// is deleted, and 10 gives the lookup result for one number.
        /// </summary>
        private async Task<string> processCall(int mode, string data)
        {
            return await Task.Run(() =>
            {
                return RailApp.Helpers.Process.Data(mode, data);
            }).ConfigureAwait(true);
        }

        private void OnTabSelected(object sender, Android.App.ActionBar.TabEventArgs e)
        {

        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
                                          Bundle savedInstanceState)
        {

            return inflater.Inflate(RailApp.Droid.Resource.Layout.layout_pnr_history, container, false);
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater menuInflater)
        {
            // Clearing first means only this fragment's menu items are shown while the history is
            // visible.
            menu.Clear();
            menuInflater.Inflate(Resource.Menu.pnr_history, menu);
            base.OnCreateOptionsMenu(menu, menuInflater);
        }

        public override void OnPrepareOptionsMenu(IMenu menu)
        {

            // Both items show only when an adapter exists and the shared RecyclerAdapter.Mitems
            // has entries. Each InvalidateOptionsMenu call in this class runs this check again.
            IMenuItem menuClearAll = menu.FindItem(Resource.Id.clear_all);
            IMenuItem menuBtnAbbre = menu.FindItem(Resource.Id.local_agent);
            if (recyclerview_adapter != null && RecyclerAdapter.Mitems.Count > 0)
            {
                menuClearAll.SetVisible(true);
                menuBtnAbbre.SetVisible(true);
                
            } else
            {
                menuClearAll.SetVisible(false);
                menuBtnAbbre.SetVisible(false);
      
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {

            if (item.ItemId == Resource.Id.clear_all)
            {
                ClearFindTrainChildHistoryAsync();
                return true;
            } else if (item.ItemId == Resource.Id.local_agent)
            {
                // Opens the abbreviations screen on the UI thread, via MainActivity.bringFragment.
                MainActivity.Current.RunOnUiThread(() =>
                {
                    MainActivity.bringFragment(MainActivity.Current, AbbreviationsSELROVEX.newInstance(null), true, null);
                });
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Asks for confirmation first; only the yes button deletes anything, and no closes the
        /// dialog.
        /// </summary>
        private void ClearFindTrainChildHistoryAsync()
        {
            Android.App.AlertDialog dialog = new Android.App.AlertDialog.Builder(context).Create();
            dialog.SetTitle(MainActivity.Current.GetString(Resource.String.warning));
            dialog.SetMessage(MainActivity.Current.GetString(Resource.String.deletePnrHistory));
            dialog.SetIcon(Resource.Drawable.warning_icon);
            dialog.SetButton(MainActivity.Current.GetString(Resource.String.yes), async (c, ev) =>
            {
                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progress_bar).Visibility = ViewStates.Visible;

                // This takes the same list object as RecyclerAdapter.Mitems, so the Clear below
                // empties Mitems too.
                List<RestPnrFetch> deletableList = RecyclerAdapter.Mitems;
                string result = "";

                if (recyclerview_adapter != null && deletableList != null)
                {
                    // Entries are deleted one at a time. An empty reply stops the loop and leaves
                    // the later entries in place, and result then holds that empty reply, which
                    // selects the error path.
                    for (int j = 0; j < deletableList.Count; j++)
                    {
                        result = await processCall(15, deletableList[j].Data.Pnr);
                        if (result.Equals(""))
                        {
                            break;
                        }

                    }
                    // IsAdded keeps views from being touched if the fragment was detached while
                    // the deletions ran.
                    if (IsAdded)
                    {
                        if (!result.Equals(""))
                        {
                            deletableList.Clear();
                            // A new adapter over the emptied list, at position 0, replaces the old
                            // one. The menu rebuild then hides both items if Mitems is empty.
                            recyclerview_adapter = new RecyclerAdapter(deletableList, Context, 0);
                            recyclerview.SetAdapter(recyclerview_adapter);
                            recyclerview_adapter.SetOnRecyclerButtonClickListener(this);
                            appCompatActivity.InvalidateOptionsMenu();
                            SetEmptyHistory();

                            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progress_bar).Visibility = ViewStates.Gone;

                        }
                        else
                        {
                            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progress_bar).Visibility = ViewStates.Gone;
                            NativeHelper.ShowToast(GetString(Resource.String.something_wrong));
                        }
                    }


                }
            });

            dialog.SetButton2(MainActivity.Current.GetString(Resource.String.no), (c, ev) =>
            {

            });

            dialog.Show();
        }

        /// <summary>
        /// Static, so the empty message can be shown without an instance. It does nothing until a
        /// view has set both static views.
        /// </summary>
        public static void SetEmptyHistory()
        {
            if (recyclerview != null && textView != null)
            {
                recyclerview.Visibility = ViewStates.Gone;
                textView.Visibility = ViewStates.Visible;
            }
        }

        public bool IsJson(string jsonData)
        {
            // Only the first non-blank character is checked: "  [..." trims to "[", IndexOfAny
            // returns 0 and the string counts as JSON, while "Error" gives -1 and blank input
            // returns false early.
            if (string.IsNullOrWhiteSpace(jsonData))
                return false;
            return jsonData.Trim().Substring(0, 1).IndexOfAny(new[] { '[', '{' }) == 0;
        }

        public void OnRefreshButtonClicked(string PnrNumber, View view)
        {
            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progress_bar).Visibility = ViewStates.Visible;
            // The button stays disabled until RefreshPNR finishes, so repeated taps don't start
            // parallel lookups for the same row.
            view.Enabled = false;
            RefreshPNR(PnrNumber, view);
        }

        /// <summary>
        /// A reply of "Error" or an empty reply shows nothing. A parsed reply with Status false
        /// shows its Message as a toast; otherwise the raw reply is passed as pnr_data to
        /// PNRResult, which is opened on the UI thread. The progress bar is hidden at the end in
        /// every case, including after a logged exception.
        /// </summary>
        private async void RefreshPNR(string pnrNumber, View view)
        {
            string pnrData = await processCall(10, pnrNumber);
            try
            {
                if (!pnrData.Equals("Error") && !pnrData.Equals(""))
                {
                    pnrRootObject obj = JsonConvert.DeserializeObject<pnrRootObject>(pnrData);
                    if (obj.Status == false)
                    {
                        NativeHelper.ShowToast(obj.Message);
                    }
                    else
                    {
                        Bundle bundle = new Bundle();
                        bundle.PutString("pnr_data", pnrData);

                        MainActivity.Current.RunOnUiThread(() =>
                        {
                            MainActivity.bringFragment(MainActivity.Current, PNRResult.newInstance(bundle), true, null);
                        });
                    }
                }
                view.Enabled = true;
            }

            catch (Exception ex)
            {
                NativeHelper.LogException("PNRHistory refreshPNR-->" + pnrData, ex);
            }
            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progress_bar).Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Only rebuilds the menu, so OnPrepareOptionsMenu can hide its items once no entries
        /// remain.
        /// </summary>
        public void OnPreUpComingDelete()
        {
            appCompatActivity.InvalidateOptionsMenu();
        }
    }
}
