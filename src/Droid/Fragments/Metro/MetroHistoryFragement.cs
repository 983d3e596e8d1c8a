/*
 * Shows the saved metro route searches for one city and lets the user reopen or delete them. The
 * fragment reads the city code from its arguments and fetches the history on a background task
 * through Process.Data. It deserializes the JSON into MetroSearchHistory records and hands them to
 * the nested MetroHistoryAdapter on the UI thread. The adapter is the click listener for every
 * row: it tells the delete button from the card by view Id, and finds the record through the list
 * position stored in each view's Tag at bind time. Reopening a search goes to either the route
 * list or the route detail tabs, depending on how many routes were saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.V7.App;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Threading.Tasks;
using RailApp.Droid.Fragments.Utility;
using RailApp.Services;
using RailApp.Helpers;

namespace RailApp.Droid.Fragments.Metro
{
    public class MetroHistoryFragement : Android.Support.V4.App.Fragment
    {
        /// <summary>
        /// Kept across OnCreateView calls, so returning to this fragment reuses the inflated layout
        /// and its child views instead of inflating again.
        /// </summary>
        View fragmentView;
        RecyclerView recyclerView;
        TextView emptyTextView;
        AppCompatActivity activity;
        /// <summary>
        /// City code from the arguments; it stays 0 when no bundle or no metroType key was passed,
        /// and is sent as text to the history query.
        /// </summary>
        int metroType;

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            // The hosting context must be an AppCompatActivity, since the cast throws for any
            // other context.
            activity = (AppCompatActivity)context;
        }

        //passing Bundle to Activity
        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle)
        {
            MetroHistoryFragement fragment = new MetroHistoryFragement();
            // A null bundle leaves Arguments unset, which OnCreateView treats as city code 0.
            if ((bundle != null))
                fragment.Arguments = bundle;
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
                fragmentView = inflater.Inflate(Resource.Layout.MetroHistory, null);
                recyclerView = (RecyclerView)fragmentView.FindViewById(Resource.Id.metro_history_recyclerview);
                emptyTextView = (TextView)fragmentView.FindViewById(Resource.Id.emptyView);
            }

            Bundle bundle = Arguments;
            if (bundle != null)
            {
                metroType = bundle.GetInt("metroType");
            }
            // Called on every OnCreateView, so the history is queried again each time the view is
            // shown, even when the layout is reused. It is not awaited: the layout is returned at
            // once and the list fills in when the query completes.
            setHistoryDataAsync(metroType);
            return fragmentView;
        }

        //method to fetch metro history from database and populate views
        private async void setHistoryDataAsync(int metroType)
        {
            // processCall awaits the background query with the captured context, so the rest of
            // this method continues on the UI thread.
            string responseString = await processCall((int)Process.CallAction.GET_METRO_HISTORY, Convert.ToString(metroType));
            try
            {
                // Only JSON responses are parsed. Any other text, or an empty list, leaves the
                // recycler without an adapter and the empty text as laid out.
                if (CheckResponseType.IsJson(responseString))
                {
                    List<MetroSearchHistory> metroHistoryList = JsonConvert.DeserializeObject<List<MetroSearchHistory>>(responseString);
                    if (metroHistoryList != null && metroHistoryList.Count > 0)
                    {
                        Activity.RunOnUiThread(() =>
                        {
                            if (metroHistoryList.Count >= 1)
                            {
                                emptyTextView.Visibility = ViewStates.Gone;
                            }

                            LinearLayoutManager LLM = new LinearLayoutManager(MainActivity.Current, LinearLayoutManager.Vertical, false);
                            // ReverseLayout together with StackFromEnd shows the rows in reverse
                            // order, starting at the top, so the last record in the returned list
                            // becomes the first row.
                            LLM.ReverseLayout = true;
                            LLM.StackFromEnd = true;
                            recyclerView.SetLayoutManager(LLM);
                            MetroHistoryAdapter adapter = new MetroHistoryAdapter(MainActivity.Current, metroHistoryList);
                            recyclerView.SetAdapter(adapter);
                        });
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Err " + e.ToString());
            }
        }

        /// <summary>
        /// Runs Process.Data on the thread pool so the query does not block the UI thread; mode
        /// selects the call action and data carries its argument.
        /// </summary>
        private async Task<string> processCall(int mode, string data)
        {
            var result = await Task.Run(() => { return Process.Data(mode, data); }).ConfigureAwait(true);
            return result;
        }
        /// <summary>
        /// Implements View.IOnClickListener itself, so one adapter instance is the listener for
        /// every row's delete button and card.
        /// </summary>
        public class MetroHistoryAdapter : RecyclerView.Adapter, View.IOnClickListener
        {
            Context context;
            List<MetroSearchHistory> metroHistoryList;
            private SearchTrainMain searchTrainResultData;
            private int listPosition;

            //passing adapter values
            public MetroHistoryAdapter(Context context, List<MetroSearchHistory> metroHistoryList)
            {
                this.context = context;
                this.metroHistoryList = metroHistoryList;
            }

            /// <summary>
            /// Holds the views found once in OnCreateViewHolder, so binding a recycled row needs no
            /// new FindViewById calls.
            /// </summary>
            public class MyView : RecyclerView.ViewHolder
            {
                public View mainview { get; set; }
                public TextView FromTextView { get; set; }
                public TextView ToTextView { get; set; }
                public ImageButton ButtonDELETE { get; set; }
                public CardView card_view { get; set; }
                public MyView(View view) : base(view)
                {
                    mainview = view;
                }
            }

            //count of metro list
            public override int ItemCount
            {
                get { return metroHistoryList.Count; }
            }

            //binding data's from the adapter to the recyclerview 
            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {

                MyView view = holder as MyView;
                listPosition = position;
                try
                {
                    view.FromTextView.Text = metroHistoryList[position].StationFrom;
                    view.ToTextView.Text = metroHistoryList[position].StationTo;
                    // The position goes into each clickable view's Tag, and OnClick reads it back
                    // to find the record. Rebinding after NotifyDataSetChanged rewrites it.
                    view.ButtonDELETE.Tag = position;
                    view.ButtonDELETE.SetOnClickListener(this);
                    view.card_view.Tag = position;
                    view.card_view.SetOnClickListener(this);
                }
                catch (Exception e)
                {
                }
            }

            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                var itemView = LayoutInflater.From(parent.Context).
                            Inflate(Resource.Layout.MetroHistoryAdapter, parent, false);

                TextView fromTextview = itemView.FindViewById<TextView>(Resource.Id.from_textview);
                TextView toTextview = itemView.FindViewById<TextView>(Resource.Id.to_textview);
                ImageButton buttonDELETE = itemView.FindViewById<ImageButton>(Resource.Id.delete_Button);
                CardView cardview = itemView.FindViewById<CardView>(Resource.Id.card_view);

                var vh = new MyView(itemView) { FromTextView = fromTextview, ToTextView = toTextview, ButtonDELETE = buttonDELETE, card_view = cardview };
                return vh;
            }

            public void OnClick(View v)
            {
                // Delete asks for confirmation first; only the Yes button changes anything, and No
                // just closes the dialog.
                if (v.Id == Resource.Id.delete_Button)
                {
                    Android.App.AlertDialog builder = new Android.App.AlertDialog.Builder(MainActivity.Current).Create();
                    builder.SetTitle(MainActivity.Current.GetString(Resource.String.confirm));
                    builder.SetMessage(MainActivity.Current.GetString(Resource.String.Text_DeleteRecentSearch));
                    builder.SetIcon(Android.Resource.Drawable.IcDialogAlert);
                    builder.SetButton(MainActivity.Current.GetString(Resource.String.Text_Yes), async delegate (object sender, DialogClickEventArgs e)
                    {
                        // The position is read when Yes is pressed, from the Tag written at the
                        // row's last bind.
                        int position = Convert.ToInt32(v.Tag.ToString());
                        // The database record is addressed by its Id, while the local entry is
                        // addressed by position. NotifyDataSetChanged then rebinds all rows so
                        // every Tag matches the shortened list; deleting row 2 of 5 moves rows 3
                        // and 4 to 2 and 3.
                        deleteHistoryById((int)Process.CallAction.DELETE_BY_ID, metroHistoryList[position].Id.ToString());
                        metroHistoryList.RemoveAt(position);
                        NotifyDataSetChanged();
                    });
                    builder.SetButton2(MainActivity.Current.GetString(Resource.String.Text_No), (object sender, DialogClickEventArgs e) => { });
                    builder.Show();
                }
                else if (v.Id == Resource.Id.card_view)
                {
                    int position = Convert.ToInt32(v.Tag.ToString());
                    // StationRoute holds the saved routes of the search as a JSON array of
                    // MetroDatum.
                    List<MetroDatum> metroRootObjectList = JsonConvert.DeserializeObject<List<MetroDatum>>(metroHistoryList[position].StationRoute);                
                    Bundle bndl = new Bundle();
                    // Wrapped like a fresh search result, with Status true so MetroRouteFragment
                    // shows it; source and destination ids are set to 0.
                    string sData = JsonConvert.SerializeObject(new MetroRootObject { SourceId = 0, DestinationId = 0, Data = metroRootObjectList, Status = true });
                    bndl.PutString("findtrainresult", sData);
                    // A single saved route goes straight to the detail tabs under the
                    // SearchMetroRoute key. Several routes open the route list with the
                    // findtrainresult bundle instead.
                    if (metroRootObjectList.Count == 0)
                        return;
                    if (metroRootObjectList.Count <= 1)
                    {                        
                        string searchTrainResult = JsonConvert.SerializeObject(metroRootObjectList[0]);
                        Bundle bundleData = new Bundle();
                        bundleData.PutString("SearchMetroRoute", searchTrainResult);
                        MainActivity.Current.RunOnUiThread(() =>
                        {
                            MainActivity.bringFragment(MainActivity.Current, MetroResultTabsFragment.newInstance(bundleData));
                        });
                        return;
                    }
                    else
                    {
                        MainActivity.Current.RunOnUiThread(() =>
                        {
                            MainActivity.bringFragment(MainActivity.Current, MetroRouteFragment.newInstance(bndl));
                        });
                    }
                }
            }

            //method to delete metro data from database
            private async Task<string> deleteHistoryById(int mode, string data)
            {
                // Same background call pattern as processCall, here with DELETE_BY_ID as the mode
                // and the record Id as data.
                var result = await Task.Run(() => { return Process.Data(mode, data); }).ConfigureAwait(true);              
                return result;
            }
        }
    }
}
