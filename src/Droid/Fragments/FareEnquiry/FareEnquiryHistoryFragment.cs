/*
 * Lists the user's past fare lookups and lets them be cleared. OnCreateView starts a background
 * fetch through Process.Data and parses the JSON reply into FareEnquiryHistroy records. On the UI
 * thread it then hides the empty-history text and attaches a FindTrainHistoryAdapter that owns the
 * list. The options menu shows clear-all only while that adapter holds entries, and confirming
 * clear sends a delete-all call, empties the list and rebuilds the menu. The nested adapter parses
 * each record's data string as FareData, and one click handler serves delete, share and
 * open-detail, locating records through positions stored in view Tags.
 */
using System;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Support.V7.Widget;

using Android.Views;
using Android.Widget;
using Java.Lang;
using Java.Util;
using Newtonsoft.Json;

using RailApp.Droid.Fragments.FareEnquiry;
using RailApp.Droid.Fragments.Utility;
using RailApp.Helpers;
using RailApp.Services;
using static Android.Widget.CompoundButton;
using RailApp.Droid;
using RailApp.Droid.Fragments.SearchTrains;
using System.Collections.Generic;

namespace RailApp.Droid.Fragments.FareEnquiry
{
  public  class FareEnquiryHistoryFragment : Android.Support.V4.App.Fragment
    {
        View fragmentView;

        RecyclerView recyclerView;
        TextView emptyTextView;
        
        FindTrainHistoryAdapter recyclerview_adapter;
        
        /// <summary>
        /// Static, so it holds the activity most recently attached to any instance; the clear
        /// handler uses it to rebuild the options menu.
        /// </summary>
        public static Android.Support.V7.App.AppCompatActivity activity;
        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            activity = (Android.Support.V7.App.AppCompatActivity)context;

        }

        /// <summary>
        /// The bundle is attached only when non-null; otherwise Arguments stays null.
        /// </summary>
        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle)
        {
            FareEnquiryHistoryFragment fragment = new FareEnquiryHistoryFragment();
            if (bundle != null)
            {
                fragment.Arguments = bundle;
            }
            return fragment;
        }


        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Needed for the system to call OnCreateOptionsMenu and OnPrepareOptionsMenu for this
            // fragment.
            HasOptionsMenu = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
                
                
            

            // The inflated view is kept in a field and reused when the view is created again. The
            // fetch below runs on every call, though, so the list is reloaded each time the view
            // is shown.
            if (fragmentView == null)
            {
                fragmentView = inflater.Inflate(Resource.Layout.fare_enquiry_search_layout, null);
                recyclerView = (RecyclerView)fragmentView.FindViewById(Resource.Id.fareEnquiryHistoryRecyclerView);
                emptyTextView = (TextView)fragmentView.FindViewById(Resource.Id.fareEnquiryEmptyHistoryTextView);
                

            }

            HasOptionsMenu = true;
            // The task is started and not awaited, so OnCreateView returns the view at once and
            // the list appears when the fetch finishes. Views are touched only inside
            // RunOnUiThread.
            Task.Run(async () =>
            {
                string response = await processCall((int)Enums.FUNCTION_ID.FETCH_FARE_ENQUIRY_RECORDS, "");
                try
                {

                    // A reply that is not JSON is ignored: no adapter is set, the empty text keeps
                    // its state and the clear item stays hidden.
                    if (CheckResponseType.IsJson(response))
                    {

                        List<FareEnquiryHistroy> fareHistoryResponse = JsonConvert.DeserializeObject<List<FareEnquiryHistroy>>(response);

                        List<FareEnquiryHistroy> fareHistoryResponseList = new List<FareEnquiryHistroy>();
                        // A null or empty list leaves recyclerview_adapter null, which
                        // OnPrepareOptionsMenu reads as no history.
                        if (fareHistoryResponse!= null && fareHistoryResponse.Count > 0)
                        {

                            // Copies into a fresh list, which the adapter then owns and changes in
                            // place on delete and clear.
                            foreach (FareEnquiryHistroy item in fareHistoryResponse)
                            {

                                fareHistoryResponseList.Add(item);
                            }


                            // Activity is read on the worker thread. If it is null because the
                            // fragment has detached, the NullReferenceException lands in the catch
                            // below and is only logged.
                            Activity.RunOnUiThread(() =>
                            {
                                if (fareHistoryResponseList.Count >= 1)
                                {

                                    emptyTextView.Visibility = ViewStates.Gone;

                                }


                                // A new layout manager and adapter are created on each fetch,
                                // replacing any earlier adapter and its list.
                                RecyclerView.LayoutManager recyclerViewLayout = new LinearLayoutManager(MainActivity.Current, LinearLayoutManager.Vertical, false);
                                recyclerView.SetLayoutManager(recyclerViewLayout);

                                recyclerview_adapter = new FindTrainHistoryAdapter(MainActivity.Current, fareHistoryResponseList);

                                recyclerView.SetAdapter(recyclerview_adapter);
                                Activity?.InvalidateOptionsMenu();



                            });


                        }




                    }
                }
                catch (System.Exception e)
                {

                    // Errors from parsing or from posting to the UI thread are logged and
                    // otherwise dropped.
                    Console.WriteLine("Err " + e.ToString());
                }


                return;
            }).ConfigureAwait(true);

            return fragmentView;
        }

        /// <summary>
        /// Runs the blocking Process.Data call on a thread-pool thread and returns its string
        /// reply; mode selects the operation from Enums.FUNCTION_ID.
        /// </summary>
        async Task<string> processCall(int mode, string data)
        {
            return await Task.Run(() =>
            {
                return RailApp.Helpers.Process.Data(mode, data);
            }).ConfigureAwait(true);
        }






        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater menuInflater)
        {
            base.OnCreateOptionsMenu(menu, menuInflater);

            menuInflater.Inflate(Resource.Menu.clear_menu, menu);
        }
     


        public override bool OnOptionsItemSelected(IMenuItem item)
        {

            // Returns true to mark the click handled; other items go to the base class.
            if (item.ItemId == Resource.Id.clear_all_item)
            {
                ClearFindTrainChildHistoryAsync();
                return true;
            }


            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Called when the menu is built and after each InvalidateOptionsMenu. The home item is
        /// always hidden. The clear item is shown only when an adapter exists with at least one
        /// entry, which also keeps the clear handler from reaching a null adapter.
        /// </summary>
        public override void OnPrepareOptionsMenu(IMenu menu)
        {

            var item = menu.FindItem(Resource.Id.clear_all_item);
            var homeItem = menu.FindItem(Resource.Id.home_item);
            homeItem.SetVisible(false);

            if (recyclerview_adapter != null && recyclerview_adapter.seatTrainHistoryList.Count > 0)
            {
                item.SetVisible(true);

            }
            else
            {
                item.SetVisible(false);
            }



        }


        /// <summary>
        /// Asks for confirmation before clearing the whole history; the No button does nothing
        /// beyond closing the dialog.
        /// </summary>
        private void ClearFindTrainChildHistoryAsync()
        {

            // Yes/no dialog
            Android.App.AlertDialog confirmAlert = new Android.App.AlertDialog.Builder(MainActivity.Current).Create();

            confirmAlert.SetTitle(MainActivity.Current.GetString(Resource.String.dialog_delete_title));
            confirmAlert.SetMessage(MainActivity.Current.GetString(Resource.String.dialog_message));
            confirmAlert.SetIcon(Resource.Mipmap.ic_warning_black_24dp);


            confirmAlert.SetButton(MainActivity.Current.GetString(Resource.String.yes), async (c, ev) =>
            {
                // Ok clicked
                deleteHistoryCall((int)Enums.FUNCTION_ID.DELETE_FARE_ENQUIRY_RECORDS, "");
                // The delete call is not awaited, so the local list is emptied at once without
                // waiting for or checking the reply. InvalidateOptionsMenu then makes
                // OnPrepareOptionsMenu hide the clear item, since the list is now empty.
                recyclerview_adapter.seatTrainHistoryList.Clear();
                recyclerview_adapter.NotifyDataSetChanged();
                activity.InvalidateOptionsMenu();



            });
            confirmAlert.SetButton2(MainActivity.Current.GetString(Resource.String.no), (c, ev) =>
            {
                // nothing
            });

            confirmAlert.Show();


        }


        /// <summary>
        /// Same background wrapper as processCall, used here for the delete-all request.
        /// </summary>
        private async Task<string> deleteHistoryCall(int mode, string data)
        {
            return await Task.Run(() =>
            {
                return RailApp.Helpers.Process.Data(mode, data);
            }).ConfigureAwait(true);
        }


        /// <summary>
        /// Binds one card per stored lookup. It also acts as the click listener for every card's
        /// delete button, share button and card body.
        /// </summary>
        public class FindTrainHistoryAdapter : RecyclerView.Adapter, View.IOnClickListener
        {


            Context context;


            /// <summary>
            /// Public because the fragment reads its count for the menu and clears it in place.
            /// </summary>
            public List<FareEnquiryHistroy> seatTrainHistoryList;
            SearchTrainMain searchTrainResultData;

            int listPosition;




            public FindTrainHistoryAdapter(Context context, List<FareEnquiryHistroy> seatTrainHistoryData)
            {
                this.context = context;
                this.seatTrainHistoryList = seatTrainHistoryData;


            }


            public override int ItemCount
            {
                get { return seatTrainHistoryList.Count; }
            }

            public class MyView : RecyclerView.ViewHolder
            {
                public View mainview { get; set; }
                public TextView FromTextView { get; set; }
                public TextView ToTextView { get; set; }
                public TextView ClassTextView { get; set; }
                public TextView QuotaTextView { get; set; }
                public TextView DateTextView { get; set; }
                public TextView DistanceTextView { get; set; }
                public TextView TotalAmtTextView { get; set; }

                public ImageButton ButtonDELETE { get; set; }
                public ImageButton ButtonShare { get; set; }

                public CardView card_view { get; set; }


                public MyView(View view) : base(view)
                {
                    mainview = view;
                }
            }

            /// <summary>
            /// The record's data string is parsed as FareData on every bind. This parse sits before
            /// the try, so malformed data is not caught by it.
            /// </summary>
            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                MyView view = holder as MyView;

                listPosition = position;

                FareData jsonObject = JsonConvert.DeserializeObject<FareData>(seatTrainHistoryList[position].data);

                try
                {

                    view.DateTextView.Text = jsonObject.TrainNumber;

                    view.FromTextView.Text = jsonObject.Source;
                    view.ToTextView.Text = jsonObject.Destination;

                    // QuotaCode is split on '-': the part before the first dash goes to the class
                    // view and the part after it to the quota view, so "A-B" gives "A" and "B". A
                    // code without a dash leaves the quota view empty.
                    string[] quotaParts = jsonObject.QuotaCode.Split('-');
                    view.ClassTextView.Text = quotaParts[0];
                    view.QuotaTextView.Text = quotaParts.Length > 1 ? quotaParts[1] : "";

                    view.DistanceTextView.Text = jsonObject.Distance;

                    view.TotalAmtTextView.Text = getTotalFare(jsonObject.List);
                  
                    // Each clickable view carries its current position in Tag for OnClick to read
                    // back; rebinding after a change refreshes these tags.
                    view.ButtonDELETE.Tag = position;
                    view.ButtonDELETE.SetOnClickListener(this);


                    view.ButtonShare.Tag = position;
                    view.ButtonShare.SetOnClickListener(this);

                    view.card_view.Tag = position;
                    view.card_view.SetOnClickListener(this);
                }
                catch (System.Exception e)
                {

                }

            }

            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                View itemView = LayoutInflater.From(parent.Context)
                .Inflate(Resource.Layout.fare_history_item_layout, parent, false);
                TextView from = itemView.FindViewById<TextView>(Resource.Id.fareHistoryFromTextView);
                TextView to = itemView.FindViewById<TextView>(Resource.Id.fareHistoryToTextView);
                TextView classTxt = itemView.FindViewById<TextView>(Resource.Id.fareHistoryClassTextView);
                TextView date = itemView.FindViewById<TextView>(Resource.Id.fareHistorytrainNoTextView);
                TextView distance = itemView.FindViewById<TextView>(Resource.Id.fareHistoryDistanceTextView);
                TextView totalAmt = itemView.FindViewById<TextView>(Resource.Id.historyTotalAmtTextView);

                TextView quota = itemView.FindViewById<TextView>(Resource.Id.fareHistoryQuotaTextView);

                ImageButton buttonDelete = itemView.FindViewById<ImageButton>(Resource.Id.seatHistoryDeleteButton);
                ImageButton shareBtn = itemView.FindViewById<ImageButton>(Resource.Id.historyShare);
                CardView cardView = itemView.FindViewById<CardView>(Resource.Id.cardViewId);



                MyView vh = new MyView(itemView)
                {
                    FromTextView = from,
                    ToTextView = to,
                    ClassTextView = classTxt,
                    DateTextView = date,
                    DistanceTextView = distance,
                    TotalAmtTextView = totalAmt,
                    ButtonDELETE = buttonDelete,
                    ButtonShare = shareBtn,
                    card_view = cardView,
                    QuotaTextView = quota
                };
                return vh;
            }

            /// <summary>
            /// Returns the RightPart of the first entry whose LeftPart is exactly "Total Fare", or
            /// an empty string when none matches; the detail adapters return "0" instead. Example:
            /// ("Base Fare","100"), ("Total Fare","120") gives "120".
            /// </summary>
            private string getTotalFare(List<FareList> fareList)
            {
              

                foreach (FareList fareListItem in fareList)
                {
                    if (fareListItem.LeftPart.Equals("Total Fare"))
                    {
                        return fareListItem.RightPart;
                    }
                }

                return "";






            }


            /// <summary>
            /// Tells the three clickable views apart by resource id and finds the record through
            /// the position in the clicked view's Tag.
            /// </summary>
            public void OnClick(View v)
            {
                if (v.Id == Resource.Id.seatHistoryDeleteButton)
                {



                    Android.App.AlertDialog confirmAlert = new Android.App.AlertDialog.Builder(MainActivity.Current).Create();

                    confirmAlert.SetTitle(MainActivity.Current.GetString(Resource.String.dialog_delete_title));
                    confirmAlert.SetMessage(MainActivity.Current.GetString(Resource.String.dialog_message));
                    confirmAlert.SetIcon(Resource.Mipmap.ic_warning_black_24dp);


                    confirmAlert.SetButton(MainActivity.Current.GetString(Resource.String.yes), async (c, ev) =>
                    {
                        // Ok clicked
                        int tagPostion = Convert.ToInt32(v.Tag.ToString());

                        // The position is read when Yes is pressed. The row's record Id goes to
                        // the single-row delete call, which is not awaited, and the entry is
                        // removed locally at once. NotifyDataSetChanged rebinds all rows so later
                        // tags match the shifted positions; deleting position 1 of 3 moves the old
                        // position 2 to 1.
                        deleteHistoryById((int)Enums.FUNCTION_ID.DELETE_ROW_FARE_ENQUIRY_RECORD, seatTrainHistoryList[tagPostion].Id.ToString());
                        seatTrainHistoryList.RemoveAt(tagPostion);
                        NotifyDataSetChanged();

                    });
                    confirmAlert.SetButton2(MainActivity.Current.GetString(Resource.String.no), (c, ev) =>
                    {
                        // nothing
                    });

                    confirmAlert.Show();

                }

                else if (v.Id == Resource.Id.historyShare)
                {

                    int sharePosition = Convert.ToInt32(v.Tag.ToString());

                    Bundle bndl = new Bundle();
                    // Passes the record's raw data JSON string, unchanged, under "share_msg" to
                    // the share dialog.
                    bndl.PutString("share_msg", seatTrainHistoryList[sharePosition].data);

                    ShareFragmentFare.NewInstance(bndl).Show(MainActivity.Current.FragmentManager, "Share");


                }
                else if (v.Id == Resource.Id.cardViewId)
                {

                    int pos = Convert.ToInt32(v.Tag.ToString());
                    var responseFareHistory = seatTrainHistoryList[pos];

                    Bundle bndl = new Bundle();
                    // The whole record, not only its data string, is serialized and passed under
                    // "fareHistoryResult" to the detail fragment, and its data string (the FareData
                    // JSON) under "fare_data", the key the detail reads the fare from.
                    string jsonString = JsonConvert.SerializeObject(responseFareHistory);

                    bndl.PutString("fareHistoryResult", jsonString);
                    bndl.PutString("fare_data", responseFareHistory.data);

             

                    MainActivity.Current.RunOnUiThread(() =>
                    {
                        MainActivity.bringFragment(MainActivity.Current, FareEnquiryHistoryDetailed.newInstance(bndl), true, null);

                    });


                }

            }



            /// <summary>
            /// Background wrapper for the single-row delete; the caller does not read its reply.
            /// </summary>
            private async Task<string> deleteHistoryById(int mode, string data)
            {



                return await Task.Run(() =>
                {

                    return RailApp.Helpers.Process.Data(mode, data);

                }).ConfigureAwait(true);


            }



        }




    }
}
