/*
 * Lists saved seat-availability searches fetched from the backend with mode 40 and shows them as
 * cards, one per record. The options menu offers a delete-all action (mode 49) after a
 * confirmation dialog; it is shown only while the adapter holds entries. The nested adapter
 * handles each card's buttons itself: delete removes one record by Id (mode 42), share opens a
 * dialog with the record's raw data, and tapping the card opens a detail screen with the whole
 * record. The fragment and the adapter share the adapter's list; the fragment reads its count for
 * the menu and clears it on delete-all.
 */
using System;
using System.Collections.Generic;
using RailApp.Helpers;
using RailApp.Services;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Android.Support.V7.Widget;
using Android.Widget;
using RailApp.Droid.Fragments.Utility;

namespace RailApp.Droid.Fragments.SeatAvailability
{
    public class SeatAvailabilityHistoryFragment : Android.Support.V4.App.Fragment
    {
        Android.Views.View fragmentView;
        private Android.Support.V7.Widget.RecyclerView recyclerView;
        private TextView emptyTextView;

        FindTrainHistoryAdapter recyclerview_adapter;
        /// <summary>
        /// Static, so it holds the activity of whichever instance attached last; delete-all uses it
        /// to rebuild the menu.
        /// </summary>
        public static Android.Support.V7.App.AppCompatActivity activity;

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            activity = (Android.Support.V7.App.AppCompatActivity)context;
        }

        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle)
        {
            SeatAvailabilityHistoryFragment trainLiveStatusHistoryFragment = new SeatAvailabilityHistoryFragment();
            if (bundle != null)
            {
                trainLiveStatusHistoryFragment.Arguments = bundle;
            }
            return trainLiveStatusHistoryFragment;
        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Needed so the options menu callbacks below reach this fragment.
            HasOptionsMenu = true;
        }

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (fragmentView == null)
            {
                fragmentView = inflater.Inflate(Resource.Layout.find_train_history, null);
                recyclerView = (Android.Support.V7.Widget.RecyclerView)fragmentView.FindViewById(Resource.Id.find_train_list1);
                emptyTextView = (TextView)fragmentView.FindViewById(Resource.Id.emptyTextView);
            }
              HasOptionsMenu = true;
            // The history load runs off the UI thread with an empty body; all view changes are
            // posted back with RunOnUiThread.
            Task.Run(async () =>
            {

                var result = await processCall(40, "");
                try
                {
                    if (CheckResponseType.IsJson(result))
                    {
                        List<RailApp.Helpers.SeatAvailability> seatHistoryData = JsonConvert.DeserializeObject<List<RailApp.Helpers.SeatAvailability>>(result);
                        var seatAvailabilityResponseList = new List<RailApp.Helpers.SeatAvailability>();

                        // With no records the adapter is never set. emptyTextView then stays
                        // visible and recyclerview_adapter stays null, which keeps the delete item
                        // hidden.
                        if (seatHistoryData != null && seatHistoryData.Count > 0)
                        {
                            foreach (var data1 in seatHistoryData)
                            {
                                seatAvailabilityResponseList.Add(data1);
                            }
                            Activity.RunOnUiThread(() =>
                            {
                                if (seatAvailabilityResponseList.Count >= 1)
                                {
                                    emptyTextView.Visibility = ViewStates.Gone;
                                }
                                RecyclerView.LayoutManager layoutManager = new LinearLayoutManager(MainActivity.Current, RecyclerView.Vertical, false);
                                recyclerView.SetLayoutManager(layoutManager);

                                recyclerview_adapter = new FindTrainHistoryAdapter(MainActivity.Current, seatAvailabilityResponseList);

                                recyclerView.SetAdapter(recyclerview_adapter);
                                Activity?.InvalidateOptionsMenu();
                            });

                        }
                    }
                }
                    catch(Exception e)
                {
                    System.Console.WriteLine("Err "+e);
                }
                

            }).ConfigureAwait(true);
            return fragmentView;
        }
        /// <summary>
        /// Passes mode and body to Process.Data on a thread-pool thread.
        /// </summary>
        private async Task<string> processCall(int mode, string data)
        {
            return await Task.Run(() => Process.Data(mode, data)).ConfigureAwait(true);

        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater menuInflater)
        {
            base.OnCreateOptionsMenu(menu, menuInflater);
            menuInflater.Inflate(Resource.Menu.delete_history, menu);
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.delete_history)
            {
                ClearFindTrainChildHistoryAsync();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Search is always hidden here. Delete-all is shown only once an adapter exists with at
        /// least one entry.
        /// </summary>
        public override void OnPrepareOptionsMenu(IMenu menu)
        {
            IMenuItem deleteHistory = menu.FindItem(Resource.Id.delete_history);
            IMenuItem search = menu.FindItem(Resource.Id.search);
            search.SetVisible(false);
            if (recyclerview_adapter != null && recyclerview_adapter.seatTrainHistoryList.Count > 0)
            {
                deleteHistory.SetVisible(true);
            }
            else
            {
                deleteHistory.SetVisible(false);
            }
        }
        /// <summary>
        /// Asks for confirmation first. On Yes, the mode 49 request is started without waiting, the
        /// local list is cleared at once, and the menu is rebuilt so the delete item disappears.
        /// Reached only through that menu item, which is visible only when the adapter exists.
        /// </summary>
        private void ClearFindTrainChildHistoryAsync()
        {
            Android.App.AlertDialog alert = new Android.App.AlertDialog.Builder(MainActivity.Current).Create();
            alert.SetTitle(MainActivity.Current.GetString(Resource.String.Delete_History));
            alert.SetMessage(MainActivity.Current.GetString(Resource.String.Delete_History_Message));
            alert.SetIcon(Resource.Drawable.rate);
            alert.SetButton(MainActivity.Current.GetString(Resource.String.Yes_Key), async (c, ev) =>
            {
                deleteHistoryCall(49, "");//Delete Search History mode
                recyclerview_adapter.seatTrainHistoryList.Clear();
                recyclerview_adapter.NotifyDataSetChanged();
                activity.InvalidateOptionsMenu();
            });

            alert.SetButton2(MainActivity.Current.GetString(Resource.String.No_Cancel_Key), (c, ev) =>
            {
            });
            alert.Show();

        }

        private async Task<string> deleteHistoryCall(int mode, string data)
        {
            return await Task.Run(() => Process.Data(mode, data)).ConfigureAwait(true);
        }


        /// <summary>
        /// Shows one card per record and acts as the single click listener for every card and
        /// button. seatTrainHistoryList is the same list the fragment counts and clears.
        /// </summary>
        public class FindTrainHistoryAdapter : Android.Support.V7.Widget.RecyclerView.Adapter, Android.Views.View.IOnClickListener
        {
            Context context;
            public List<RailApp.Helpers.SeatAvailability> seatTrainHistoryList;
            public class MyView : Android.Support.V7.Widget.RecyclerView.ViewHolder
            {
                public View mainview { get; set; }
                public TextView FromTextView { get; set; }
                public TextView ToTextView { get; set; }

                public TextView ClassTextView { get; set; }
                public TextView QuotaTextView { get; set; }
                public TextView DateTextView { get; set; }
                public ImageButton ButtonDELETE { get; set; }
                public ImageButton ButtonShare { get; set; }
                public Android.Support.V7.Widget.CardView card_view { get; set; }
                public MyView(View view) : base(view)
                {
                    mainview = view;
                }
            }
            SearchTrainMain searchTrainResultData;

            public FindTrainHistoryAdapter(Context context, List<RailApp.Helpers.SeatAvailability> seatTrainHistoryData)
            {
                this.context = context;
                this.seatTrainHistoryList = seatTrainHistoryData;
            }

            /// <summary>
            /// Position of the last bound row; used only as the share index when the share button
            /// carries no Tag.
            /// </summary>
            private int listPosition;
            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                MyView view = holder as MyView;
                listPosition = position;
                // Each record's data field is a JSON string for a SeatDataAR. The top text view,
                // pnrNoTextView (held as DateTextView), shows the train number.
                SeatDataAR searchHistory = JsonConvert.DeserializeObject<SeatDataAR>(seatTrainHistoryList[position].data);
                try
                {
                    view.DateTextView.Text = searchHistory.TrainNumber;
                    view.FromTextView.Text = searchHistory.Source;
                    view.ToTextView.Text = searchHistory.Destination;
                    view.ClassTextView.Text = searchHistory.ClassOne;
                    view.QuotaTextView.Text = searchHistory.TrainQuota;

                    // OnClick finds the record through the row position stored in each Tag, and
                    // every rebind refreshes these Tags.
                    view.ButtonDELETE.Tag = position;
                    view.ButtonDELETE.SetOnClickListener(this);

                    view.ButtonShare.Tag = position;
                    view.ButtonShare.SetOnClickListener(this);

                    view.card_view.Tag = position;
                    view.card_view.SetOnClickListener(this);

                }
                catch (Exception ex)
                {

                }
            }

            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                // Views are looked up once here and kept on the holder, so binding does no
                // lookups.
                View mainview = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.seat_history_cardview, parent, false);
                TextView pnrNoTextView = mainview.FindViewById<TextView>(Resource.Id.pnrNoTextView);
                TextView fromTextView = mainview.FindViewById<TextView>(Resource.Id.fromTextView);
                TextView toTextView = mainview.FindViewById<TextView>(Resource.Id.toTextView);
                TextView classTextView = mainview.FindViewById<TextView>(Resource.Id.classTextView);
                TextView quotaTextView = mainview.FindViewById<TextView>(Resource.Id.quotaTextView);
                ImageButton btnDelete = mainview.FindViewById<ImageButton>(Resource.Id.buttonDelete);
                ImageButton btnShare = mainview.FindViewById<ImageButton>(Resource.Id.buttonShare);
                Android.Support.V7.Widget.CardView card_view = mainview.FindViewById<Android.Support.V7.Widget.CardView>(Resource.Id.card_view);
                MyView view = new MyView(mainview) { FromTextView = fromTextView, ToTextView = toTextView, ClassTextView = classTextView, DateTextView = pnrNoTextView, ButtonDELETE = btnDelete,ButtonShare=btnShare, card_view = card_view,QuotaTextView= quotaTextView };
                return view;
            }


            public override int ItemCount
            {
                get
                {
                    return seatTrainHistoryList.Count;
                }
            }

            /// <summary>
            /// The three checks compare view ids and are independent; each one reads the row index
            /// from the clicked view's Tag.
            /// </summary>
            public void OnClick(View v)
            {
                if (v.Id == Resource.Id.buttonDelete)
                {
                    Android.App.AlertDialog alert = new Android.App.AlertDialog.Builder(MainActivity.Current).Create();
                    alert.SetTitle(MainActivity.Current.GetString(Resource.String.Delete_History));
                    alert.SetMessage(MainActivity.Current.GetString(Resource.String.Delete_History_Message));
                    alert.SetIcon(Resource.Drawable.rate);
                    alert.SetButton(MainActivity.Current.GetString(Resource.String.Yes_Key), async (c, ev) =>
                    {
                        // The Tag is read when Yes is pressed. NotifyDataSetChanged then rebinds
                        // every row, so later rows get Tags that again match their list index. For
                        // example, deleting index 1 of 3 makes the old index 2 row rebind with Tag
                        // 1.
                        int recordid = Convert.ToInt32(v.Tag.ToString());
                        // The mode 42 request with the record Id is started without waiting, and
                        // the row is removed locally whatever its outcome.
                        deleteHistoryById(42, seatTrainHistoryList[recordid].Id.ToString());
                        seatTrainHistoryList.RemoveAt(recordid);
                        NotifyDataSetChanged();
                    });

                    alert.SetButton2(MainActivity.Current.GetString(Resource.String.No_Cancel_Key), (c, ev) =>
                    {
                    });
                    alert.Show();
                }


                if (v.Id == Resource.Id.buttonShare)
                {
                    int shareId = v.Tag != null ? Convert.ToInt32(v.Tag.ToString()) : listPosition;
                    Bundle bundle = new Bundle();
                    // The record's raw data JSON string is handed to the share dialog under
                    // "share_msg".
                    bundle.PutString("share_msg", seatTrainHistoryList[shareId].data);
                    ShareFragmentSeatAvailability share = ShareFragmentSeatAvailability.NewInstance(bundle);
                    share.Show(MainActivity.Current.FragmentManager, "Share");

                }



                if (v.Id == Resource.Id.card_view)
                {
                    int brechId = Convert.ToInt32(v.Tag.ToString());
                    Bundle bndl = new Bundle();
                    // The whole record is serialized, not only its data field, and passed to the
                    // detail screen under "seatHistoryResult".
                    string result = JsonConvert.SerializeObject(seatTrainHistoryList[brechId]);
                    bndl.PutString("seatHistoryResult", result);

                    MainActivity.Current.RunOnUiThread(() =>
                    {
                        MainActivity.bringFragment(MainActivity.Current, AvailabilityHistoryDetailed.newInstance(bndl), true, null);
                    });
                }
            }


            /// <summary>
            /// Same thread-pool call to Process.Data as the fragment's; here it is used with mode
            /// 42 and a record Id.
            /// </summary>
            private async Task<string> deleteHistoryById(int mode, string data)
            {
                return await Task.Run(() => Process.Data(mode, data)).ConfigureAwait(true);
            }
        }

    }


}
