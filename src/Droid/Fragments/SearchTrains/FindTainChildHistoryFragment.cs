/*
 * Loads the saved train searches on a background task through Helpers.Process.Data, parses the
 * JSON reply into SearchTrainHistory rows and, back on the UI thread, attaches a vertical list
 * whose adapter owns that row list. The options menu reads the adapter's row count, so the clear
 * item only shows when there are rows. Clearing all rows asks for confirmation, sends the
 * delete-all mode, empties the shared list and invalidates the menu so the item hides again. Each
 * row stores its position in the Tag of its buttons and card. One click handler reads that Tag to
 * delete a row by its Id, share it as JSON or reopen its stored result.
 */
using Android.OS;
using Android.Views;
using RailApp.Droid.Fragments.Utility;
using System;
using System.Collections.Generic;
using HtmlAgilityPack;
using Android.Widget;
using Android.Graphics;
using Newtonsoft.Json;
using System.Threading.Tasks;
using Android.Support.V7.App;
using Android.Views.Animations;
using System.Net.Http;
using Android.App;
using RailApp.Helpers;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Content;
using Android.Text;
using RailApp.Services;

namespace RailApp.Droid.Fragments.SearchTrains
{
    public class FindTainChildHistoryFragment : Android.Support.V4.App.Fragment
    {
        View fragmentView;
        RecyclerView recyclerView;
        TextView emptyTextView;
        FindTrainHistoryAdapter recyclerview_adapter;
        /// <summary>
        /// Static and set on every attach, so it holds the most recently attached activity; the
        /// clear-all handler uses it to rebuild the options menu.
        /// </summary>
        public static AppCompatActivity activity;
        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            activity = (AppCompatActivity)context;
        }

        /// <summary>
        /// A null bundle leaves Arguments unset instead of assigning null.
        /// </summary>
        public static Android.Support.V4.App.Fragment newInstance(Android.OS.Bundle bundle)
        {
            FindTainChildHistoryFragment fragment = new FindTainChildHistoryFragment();

            if (bundle != null)
            {
                fragment.Arguments = bundle;
            }

            return fragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Without this flag the fragment's OnCreateOptionsMenu and OnPrepareOptionsMenu are
            // never called.
            HasOptionsMenu = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The inflated view is kept in a field and reused when the view is recreated, so the
            // lookups below run only once per fragment instance.
            if (fragmentView == null)
            {
                fragmentView = inflater.Inflate(Resource.Layout.recyclerview_findtrain_history_parent, null);
                recyclerView = fragmentView.FindViewById<RecyclerView>(Resource.Id.recyclerView_findTrainHistory);
                emptyTextView = fragmentView.FindViewById<TextView>(Resource.Id.textView_empty_history);

            }
            HasOptionsMenu = true;
            // The history is fetched again every time OnCreateView runs, and a new adapter
            // replaces the old one. The view is returned at once, so the empty-history text stays
            // visible until rows arrive.
            Task.Run(async () =>
            {
                string response = await processCall((int)RailApp.Services.MODES.FINDTRAINCHILD_History, "");
                try
                {
                    // A reply that CheckResponseType.IsJson rejects is ignored, which leaves the
                    // empty text showing and no adapter attached.
                    if (CheckResponseType.IsJson(response))
                    {
                        List<SearchTrainHistory> searchTrainResponseHistory = JsonConvert.DeserializeObject<List<SearchTrainHistory>>(response);
                        List<SearchTrainHistory> searchTrainResponseList = new List<SearchTrainHistory>();

                        // For a null or empty list no adapter is set, so OnPrepareOptionsMenu sees
                        // a null adapter and keeps the clear item hidden.
                        if (searchTrainResponseHistory != null && searchTrainResponseHistory.Count > 0)
                        {
                            foreach (SearchTrainHistory arrival in searchTrainResponseHistory)
                            {
                                searchTrainResponseList.Add(arrival);
                            }
                            // View changes must run on the UI thread because this code runs on a
                            // thread-pool task.
                            Activity.RunOnUiThread(() =>
                            {
                                if (searchTrainResponseList.Count >= 1)
                                {
                                    emptyTextView.Visibility = ViewStates.Gone;
                                }

                                RecyclerView.LayoutManager mLayoutManager;
                                mLayoutManager = new LinearLayoutManager(MainActivity.Current, LinearLayoutManager.Vertical, false);
                                recyclerView.SetLayoutManager(mLayoutManager);

                                // The adapter keeps this same list object. Clearing all rows and
                                // deleting one row both change it in place, and the menu reads its
                                // Count.
                                recyclerview_adapter = new FindTrainHistoryAdapter(MainActivity.Current, searchTrainResponseList);
                                recyclerView.SetAdapter(recyclerview_adapter);
                                Activity?.InvalidateOptionsMenu();


                            });
                        }
                    }
                }
                catch (Exception e)
                {
                    // Parsing or view errors are only written to the console; the screen stays as
                    // it was.
                    Console.WriteLine("Err " + e.ToString());

                }
            }).ConfigureAwait(true);
            return fragmentView;
        }

        /// <summary>
        /// Runs the blocking Helpers.Process.Data call on the thread pool and returns its raw
        /// string reply.
        /// </summary>
        async Task<string> processCall(int mode, string data)
        {

            string response = await Task.Run(() =>
            {
                return Helpers.Process.Data(mode, data);
            }).ConfigureAwait(true);
            return response;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater menuInflater)
        {
            base.OnCreateOptionsMenu(menu, menuInflater);
            menuInflater.Inflate(Resource.Menu.menu_clear_history, menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.action_delete)
            {
                ClearFindTrainChildHistoryAsync();
                return true;
            }
            else
            {
                return base.OnOptionsItemSelected(item);
            }
        }


        public override void OnPrepareOptionsMenu(IMenu menu)
        {
            var clear = menu.FindItem(Resource.Id.action_delete);
            // The share item is always hidden on this tab. The clear item is shown only when at
            // least one row is loaded.
            menu.FindItem(Resource.Id.action_share).SetVisible(false);

            if (recyclerview_adapter != null && recyclerview_adapter.searchTrainHistoryList.Count > 0)
            {
                clear.SetVisible(true);
            }
            else
            {
                clear.SetVisible(false);
            }


        }

        /// <summary>
        /// Nothing is sent until the user presses OK; Cancel just closes the dialog.
        /// </summary>
        void ClearFindTrainChildHistoryAsync()
        {

            Android.App.AlertDialog alert = new Android.App.AlertDialog.Builder(MainActivity.Current).Create();
            alert.SetTitle(MainActivity.Current.GetString(Resource.String.warning));
            alert.SetMessage(MainActivity.Current.GetString(Resource.String.history_delete_warning));
            alert.SetIcon(Resource.Drawable.warning);
            alert.SetButton(MainActivity.Current.GetString(Resource.String.ok), async (c, ev) =>
            {
                // The delete-all request carries empty data, and the local list is cleared right
                // away without waiting for the reply.
                deleteHistoryCall((int)RailApp.Services.MODES.FINDTRAINCHILD_HISTORY_DELETEALL, "");
                recyclerview_adapter.searchTrainHistoryList.Clear();
                recyclerview_adapter.NotifyDataSetChanged();
                // Rebuilding the menu runs OnPrepareOptionsMenu again; it now sees zero rows and
                // hides the clear item.
                activity.InvalidateOptionsMenu();

            });
            alert.SetButton2(MainActivity.Current.GetString(Resource.String.cancel), (c, ev) =>
            {
            });
            alert.Show();
        }
        async Task<string> deleteHistoryCall(int mode, string data)
        {

            string response = await Task.Run(() =>
            {
                return Helpers.Process.Data(mode, data);
            }).ConfigureAwait(true);
            return response;
        }

        /// <summary>
        /// The adapter is its own click listener, so every button and card in every row uses the
        /// single OnClick below.
        /// </summary>
        public class FindTrainHistoryAdapter : RecyclerView.Adapter, View.IOnClickListener
        {

            /// <summary>
            /// Holds the row's subviews so that binding does not need to look them up again.
            /// </summary>
            public class MyView : RecyclerView.ViewHolder
            {
                public View mainview { get; set; }
                public TextView FromTextView { get; set; }
                public TextView ToTextView { get; set; }
                public TextView ClassTextView { get; set; }
                public TextView DateTextView { get; set; }
                public ImageButton ButtonDELETE { get; set; }
                public ImageButton ButtonShare { get; set; }
                public CardView card_view { get; set; }
                public MyView(View view) : base(view)
                {

                    mainview = view;
                }

            }
            Context context;
            public List<SearchTrainHistory> searchTrainHistoryList;
            SearchTrainMain searchTrainResultData;
            int listPosition;
            public FindTrainHistoryAdapter(Context context, List<SearchTrainHistory> searchTrainHistoryData)
            {
                this.context = context;
                searchTrainHistoryList = searchTrainHistoryData;

            }
            public override int ItemCount
            {
                get { return searchTrainHistoryList.Count; }
            }
            /// <summary>
            /// Fills the row's text and stores the row position in the Tag of each clickable view.
            /// For example, the third row tags its delete button, share button and card with 2.
            /// </summary>
            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                MyView view = holder as MyView;

                listPosition = position;
                try
                {
                    view.FromTextView.Text = searchTrainHistoryList[position].SourceStation;
                    view.ToTextView.Text = searchTrainHistoryList[position].DestinationStation;
                    view.ClassTextView.Text = searchTrainHistoryList[position].Class;
                    // Only an empty Date string falls back to the template text; any other value
                    // is shown as it is.
                    if (searchTrainHistoryList[position].Date != "")
                    {
                        view.DateTextView.Text = searchTrainHistoryList[position].Date;

                    }
                    else
                    {
                        view.DateTextView.Text = context.GetString(Resource.String.template_all_classes);
                    }



                    view.ButtonDELETE.Tag = position;
                    view.ButtonDELETE.SetOnClickListener(this);

                    view.ButtonShare.Tag = position;
                    view.ButtonShare.SetOnClickListener(this);

                    view.card_view.Tag = position;
                    view.card_view.SetOnClickListener(this);

                }
                catch (Exception e)
                {
                }
            }

            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                View itemView = LayoutInflater.From(parent.Context).
                            Inflate(Resource.Layout.list_findtrain_history, parent, false);

                TextView textview_from = itemView.FindViewById<TextView>(Resource.Id.textView_From);
                TextView textView_To = itemView.FindViewById<TextView>(Resource.Id.textView_To);
                TextView textView_Class = itemView.FindViewById<TextView>(Resource.Id.textView_Class);
                TextView textView_Date = itemView.FindViewById<TextView>(Resource.Id.textView_Date);

                ImageButton button_delete = itemView.FindViewById<ImageButton>(Resource.Id.imageButton_Delete);
                ImageButton button_share = itemView.FindViewById<ImageButton>(Resource.Id.imageButton_Share);

                CardView card_view = itemView.FindViewById<CardView>(Resource.Id.card_find_train_history);
                MyView viewHolder =

                     new MyView(itemView) { FromTextView = textview_from, ToTextView = textView_To, ClassTextView = textView_Class, DateTextView = textView_Date, ButtonDELETE = button_delete, ButtonShare = button_share, card_view = card_view };
                return viewHolder;
            }

            /// <summary>
            /// Chooses the action by the id of the clicked view; the row index always comes from
            /// that view's Tag.
            /// </summary>
            public void OnClick(View v)
            {
                if (v.Id == Resource.Id.imageButton_Delete)
                {
                    Android.App.AlertDialog alert = new Android.App.AlertDialog.Builder(MainActivity.Current).Create();
                    alert.SetTitle(MainActivity.Current.GetString(Resource.String.warning));
                    alert.SetMessage(MainActivity.Current.GetString(Resource.String.history_delete_warning));
                    alert.SetIcon(Resource.Drawable.warning);
                    alert.SetButton(MainActivity.Current.GetString(Resource.String.ok), async (c, ev) =>
                    {

                        // The Tag is read when OK is pressed, so the position is the one from the
                        // row's latest binding.
                        int position = Convert.ToInt32(v.Tag?.ToString() ?? "");
                        // The server deletes by the row's Id, and the row at the same index is
                        // removed locally. NotifyDataSetChanged rebinds every row, which resets
                        // the Tags: removing index 1 of 3 makes the former index 2 rebind with Tag
                        // 1.
                        deleteHistoryById((int)RailApp.Services.MODES.FINDTRAINCHILD_HISTORY_DELETE_ID, searchTrainHistoryList[position].Id.ToString());
                        searchTrainHistoryList.RemoveAt(position);
                        NotifyDataSetChanged();

                    });
                    alert.SetButton2(MainActivity.Current.GetString(Resource.String.cancel), (c, ev) =>
                    {
                    });
                    alert.Show();
                }
                else if (v.Id == Resource.Id.imageButton_Share)
                {
                    int position = Convert.ToInt32(v.Tag?.ToString() ?? "");
                    Bundle bundle = new Bundle();
                    // The whole history entry is serialized to JSON and handed to the share dialog
                    // under the "share_msg" key.
                    String share_msg = JsonConvert.SerializeObject(searchTrainHistoryList[position]);

                    bundle.PutString("share_msg", share_msg);
                    ShareFragmentSearchTrain shareFragment = ShareFragmentSearchTrain.NewInstance(bundle);
                    // The dialog is shown with MainActivity.Current.FragmentManager, not this
                    // fragment's child manager.
                    shareFragment.Show(MainActivity.Current.FragmentManager, "Share");

                }
                else if (v.Id == Resource.Id.card_find_train_history)
                {

                    int position = Convert.ToInt32(v.Tag?.ToString() ?? "");

                    Bundle bndl = new Bundle();

                    // The stored Result string is passed unchanged, together with the source and
                    // destination station codes serialized as a FindTrainParameter.
                    bndl.PutString("findtrainresult", searchTrainHistoryList[position].Result);
                    FindTrainParameter findData = new FindTrainParameter { Source = searchTrainHistoryList[position].SourceStationCode, Destination = searchTrainHistoryList[position].DestinationStationCode };
                    var findTrainParams = JsonConvert.SerializeObject(findData);
                    bndl.PutString("findTrainParams", findTrainParams);

                    MainActivity.Current.RunOnUiThread(() =>
                    {

                        MainActivity.bringFragment(MainActivity.Current, FindTrainResult.newInstance(bndl), true);
                    });
                }


            }
            /// <summary>
            /// Works the same way as processCall: it runs the blocking request on the thread pool
            /// and returns the raw reply.
            /// </summary>
            async Task<string> deleteHistoryById(int mode, string data)
            {

                string response = await Task.Run(() =>
                {
                    return Helpers.Process.Data(mode, data);
                }).ConfigureAwait(true);
                return response;
            }
        }
    }
}
