/*
 * Runs the route search screen, where the query box never takes typed input: tapping it opens a
 * search dialog, and the chosen train is written into it by OnTrainListClicked or OnHistoryClick.
 * Tapping search sends the first word of the query to NativeHelper.processCall, wraps a lone JSON
 * object in brackets, and deserializes a list of RouteObjects. Several results are listed here
 * through routeSearchAdapter, and the box text is saved under "SearchedRoute". A single result
 * opens RouteResultList with the item serialized under "route_data", and the row click in
 * routeSearchAdapter.MyView opens the same screen the same way. Recent searches come from
 * setupHistoryView and are shown by TrainsHistoryAdaper, whose callbacks lead back into this
 * fragment.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Android.OS;
using Android.App;
using Android.Text;
using HtmlAgilityPack;
using Android.Support.V4.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Util;
using Android.Support.Design.Widget;
using Android.Support.V7.Widget;
using Android.Graphics;
using Android.Locations;
using RailApp.Droid.Fragments.SearchView;
using Android.Gms.Ads;
using System.Net.Http;
using Java.IO;
using System.Net.Http.Headers;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Android.Provider;
using RailApp.Helpers;
using RailApp.Services;
using RailApp.Droid.Fragments.Utility;
using RailApp.Droid.Adapters;

namespace RailApp.Droid.Fragments.Route
{
    /// <summary>
    /// Takes three kinds of callback: a pick from AutoSearchFragment, a tap on the query box, and a
    /// tap on a history row from TrainsHistoryAdaper.
    /// </summary>
    public class RouteSearch : Android.Support.V4.App.Fragment,
        AutoSearchFragment.IOnListItemClick, Android.Views.View.IOnClickListener, TrainsHistoryAdaper.IOnRecyclerButtonClick
    {
        /// <summary>
        /// One field serves both the result list and the history list, because the search click and
        /// setupHistoryView each reassign it. Whichever of them ran last holds the reference.
        /// </summary>
        RecyclerView recyclerview;
        RecyclerView.LayoutManager recyclerview_layoutmanger;
        TrainsHistoryAdaper recyclerview_adapter2;
        RecyclerView.Adapter recyclerview_adapter;


        private bool chk = true;

        Android.Widget.Button clr;
        AutoCompleteTextView actv;
        /// <summary>
        /// Holds the last train picked from the search dialog or the history list. Once it is set,
        /// every later search tap also sends it with mode 401.
        /// </summary>
        PopularTrains newTrainText = null;
        Android.Widget.Button searchBtn;
        TextView updateText;
        TextView updateButton;
        Android.Widget.LinearLayout updateView;


        /// <summary>
        /// The bundle is attached only when it is non-null, so otherwise Arguments stays null.
        /// </summary>
        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle)
        {
            RouteSearch fragment = new RouteSearch();
            if (bundle != null)
            {
                fragment.Arguments = bundle;
            }

            return fragment;
        }


        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.RouteSearchfragment, container, false);
        }

        /// <summary>
        /// Wires the whole screen after inflation. An exception anywhere in this body is logged,
        /// and the steps after it are skipped, including the history load at the end.
        /// </summary>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            try
            {
                ((MainActivity)MainActivity.Current).Title = ((MainActivity)MainActivity.Current).Resources.GetString(Resource.String.route);
                // The progress bar belongs to the activity and is shared with other screens, so it
                // is hidden on entry in case an earlier screen left it showing.
                Android.Widget.ProgressBar progressBar = ((MainActivity)MainActivity.Current).FindViewById<Android.Widget.ProgressBar>(Resource.Id.progressbar);
                progressBar.Visibility = ViewStates.Gone;
                Android.Support.V7.Widget.Toolbar toolbar = ((MainActivity)MainActivity.Current).FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);

                if (toolbar != null)
                {
                    toolbar.SetBackgroundColor(Android.Graphics.Color.ParseColor("#125073"));
                    MainActivity.Current.SetSupportActionBar(toolbar);
                    MainActivity.Current.SupportActionBar.Title = ((MainActivity)MainActivity.Current).Title;
                    MainActivity.Current.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                }

                clr = view.FindViewById<Android.Widget.Button>(Resource.Id.clr);
                clr.Visibility = ViewStates.Gone;
                // Clears the query box by looking it up again in this fragment's own view.
                clr.Click += delegate
                {
                    view.FindViewById<Android.Widget.AutoCompleteTextView>(Resource.Id.autoComplete).Text = "";
                };

                view.FindViewById<Android.Widget.TextView>(Resource.Id.chartText).Text = GetString(Resource.String.routeSearchText);
                FrameLayout frameLayout = ((MainActivity)MainActivity.Current).FindViewById<FrameLayout>(Resource.Id.fragContainer);
                updateText = (TextView)view.FindViewById(Resource.Id.updateText);
                updateButton = (TextView)view.FindViewById(Resource.Id.updateBtn);
                updateView = (Android.Widget.LinearLayout)view.FindViewById(Resource.Id.updateView);

                // The update banner's button opens the store. NativeHelper.ShowUpdateText below
                // fills the banner's text and view.
                updateButton.Click += (object sender, EventArgs e) =>
                {
                    NativeHelper.GoTOPlayStore();
                };

                // The query box and the search button are found in the last child of the
                // activity's fragment container, not in view. If the container is missing or
                // empty, actv stays null and the search button gets no handler.
                if (frameLayout != null)
                {
                    if (frameLayout.ChildCount > 0)
                    {
                        var fragmentView = frameLayout.GetChildAt(frameLayout.ChildCount - 1);
                        if (fragmentView != null)
                        {
                            actv = fragmentView.FindViewById<Android.Widget.AutoCompleteTextView>(Resource.Id.autoComplete);

                            // Restores the last saved query text when this screen opens again.
                            if (RailApp.Helpers.Application.Current.Properties.ContainsKey("SearchedRoute"))
                            {
                                actv.Text = RailApp.Helpers.Application.Current.Properties["SearchedRoute"].ToString();
                            }

                            // Focusable is false, so tapping the box does not raise the keyboard.
                            // The tap goes to OnClick, which opens the search dialog instead.
                            actv.Threshold = 1;
                            actv.SetOnClickListener(this);
                            actv.Focusable = false;

                            // After a suggestion is picked, the soft keyboard is hidden.
                            actv.ItemClick += (object s, AdapterView.ItemClickEventArgs ar) =>
                            {
                                ((Android.Views.InputMethods.InputMethodManager)MainActivity.Current.GetSystemService(Context.InputMethodService)).HideSoftInputFromWindow(actv.WindowToken, 0);
                            };


                            searchBtn = fragmentView.FindViewById<Android.Widget.Button>(Resource.Id.searchBtn);
                            searchBtn.Click += async delegate
                            {
                                try
                                {
                                    ((Android.Views.InputMethods.InputMethodManager)MainActivity.Current.GetSystemService(Context.InputMethodService)).HideSoftInputFromWindow(actv.WindowToken, 0);
                                    string query = fragmentView.FindViewById<Android.Widget.EditText>(Resource.Id.autoComplete).Text;

                                    // An empty query only shows the "enter input" toast. The
                                    // newTrainText step after this block still runs.
                                    if (!TextUtils.IsEmpty(query.ToString()))
                                    {
                                        progressBar = ((MainActivity)MainActivity.Current).FindViewById<Android.Widget.ProgressBar>(Resource.Id.progressbar);
                                        progressBar.Visibility = ViewStates.Visible;

                                        searchBtn.Enabled = false;
                                        // Only the first space-separated word is sent. For
                                        // example, "12345 AAA-BBB Name" sends "12345", which is
                                        // the train number at the front of the text that
                                        // OnTrainListClicked and OnHistoryClick write.
                                        string t = query.ToString().Split(' ')[0];
                                        string result = await NativeHelper.processCall(156, t);

                                        // A single-object reply such as {…} becomes [{…}], so both
                                        // reply shapes deserialize as a list. Reading result[0] on
                                        // an empty reply throws, and the catch below handles it.
                                        if(result[0] != '[')
                                        {
                                            result = "[" + result + "]";
                                        }
                                        var rs = JsonConvert.DeserializeObject<List<RouteObjects>>(result);
                                        // The Status of the first element alone decides whether
                                        // the whole reply counts as a hit.
                                        if (rs[0].Status)
                                        {
                                            // More than one item is shown as a list on this
                                            // screen. Exactly one item skips the list and opens
                                            // the detail screen directly.
                                            if (rs.Count > 1)
                                            {
                                                recyclerview = view.FindViewById<RecyclerView>(Resource.Id.routeRecycler);
                                                recyclerview_layoutmanger = new LinearLayoutManager(Context, LinearLayoutManager.Vertical, false);
                                                recyclerview.SetLayoutManager(recyclerview_layoutmanger);
                                                recyclerview_adapter = new routeSearchAdapter(rs, Context);
                                                recyclerview.SetAdapter(recyclerview_adapter);

                                                progressBar.Visibility = ViewStates.Gone;
                                                // Saves the full text of the box, not the trimmed
                                                // word, so the whole line is restored on the next
                                                // visit. SavePropertiesAsync is not awaited.
                                                if (RailApp.Helpers.Application.Current.Properties.ContainsKey("SearchedRoute"))
                                                {
                                                    RailApp.Helpers.Application.Current.Properties["SearchedRoute"] = actv.Text;
                                                    RailApp.Helpers.Application.Current.SavePropertiesAsync();
                                                }
                                                else
                                                {
                                                    RailApp.Helpers.Application.Current.Properties.TryAdd("SearchedRoute", actv.Text);
                                                    RailApp.Helpers.Application.Current.SavePropertiesAsync();
                                                }																	 
                                            }
                                            else
                                            {
                                                // RouteResultList reads the single result back from
                                                // the "route_data" string. MyView's click handler
                                                // uses the same key.
                                                Bundle b = new Bundle();
                                                b.PutString("route_data", JsonConvert.SerializeObject(rs[0]));

                                                MainActivity.Current.RunOnUiThread(() =>
                                                {
                                                    MainActivity.bringFragment(MainActivity.Current, RouteResultList.newInstance(b), true, null);
                                                });
                                            }
                                            
                                            // Re-enables the button on both success paths, whether
                                            // a list or the detail screen was shown.
                                            searchBtn.Enabled = true;
                                        }
                                        else
                                        {
                                            searchBtn.Enabled = true;
                                            progressBar = ((MainActivity)MainActivity.Current).FindViewById<Android.Widget.ProgressBar>(Resource.Id.progressbar);
                                            progressBar.Visibility = ViewStates.Gone;
                                            NativeHelper.ShowToast(MainActivity.Current.GetString(Resource.String.noresults));
                                        }
                                    }
                                    else
                                    {
                                        NativeHelper.InitToast(GetString(Resource.String.enterinput));
                                    }

                                    // Runs after every tap once a train has been picked, even
                                    // after an empty query or a failed lookup. Its reply is
                                    // discarded.
                                    if(newTrainText != null)
                                    {
                                       await processCall(401, JsonConvert.SerializeObject(newTrainText));
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Any failure in the handler ends here, including bad JSON, an
                                    // empty list or a null progressBar. It shows a toast and hides
                                    // the progress bar.
                                    searchBtn.Enabled = true;
                                    NativeHelper.InitToast(GetString(Resource.String.noresultsfound));
                                    progressBar.Visibility = ViewStates.Gone;
                                }

                            };
                        }
                    }
                }
                view.ViewTreeObserver.AddOnGlobalLayoutListener(new AdmobKeyboardListener());
                NativeHelper.ShowUpdateText(updateText, updateView);
                // Because setupHistoryView is async void, it returns here at its first await. The
                // history list fills in later, outside this try block.
                setupHistoryView(view);

            }
            catch (Exception e)
            {
                NativeHelper.LogException("RouteSearch OnViewCreated", e);
            }

        }

        /// <summary>
        /// Runs the blocking Process.Data call on a worker thread. ConfigureAwait(true) brings the
        /// continuation back to the caller's context, so callers can touch views after the await.
        /// </summary>
        private async Task<string> processCall(int mode, string data)
        {
            return await Task.Run(() => RailApp.Helpers.Process.Data(mode, data)).ConfigureAwait(true);
        }
        /// <summary>
        /// Shows the clear button while the box holds at least one character and hides it when the
        /// box is empty.
        /// </summary>
        void AutoCompleteTextChange(object sender, TextChangedEventArgs e)
        {
            if (e.Text.ToString().Length > 0)
            {
                clr.Visibility = ViewStates.Visible;
            }
            else
            {
                clr.Visibility = ViewStates.Gone;
            }

        }
        /// <summary>
        /// Hides the keyboard that belongs to the query box when the fragment is destroyed.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            KeyboardUtils.HideKeyboard(actv);
        }
        /// <summary>
        /// Strips one leading comma and one trailing comma from the first item's TrainSRC. For
        /// example, ",AAA,BBB," becomes "AAA,BBB". Only ls[0] is changed, and the list is returned
        /// as it was passed in.
        /// </summary>
        List<LiveStatusResponse> trimSourceCommas(List<LiveStatusResponse> ls)
        {
            if (ls[0].TrainSRC[0] == ',')
            {
                ls[0].TrainSRC = ls[0].TrainSRC.Substring(1, ls[0].TrainSRC.Length - 1);
            }
            if (ls[0].TrainSRC[ls[0].TrainSRC.Length - 1] == ',')
            {
                ls[0].TrainSRC = ls[0].TrainSRC.Substring(0, ls[0].TrainSRC.Length - 1);
            }
            return ls;
        }

        public override void OnResume()
        {
            base.OnResume();
        }

        /// <summary>
        /// Only taps on the query box are handled. They open AutoSearchFragment as a dialog, with
        /// this fragment as the listener for its pick.
        /// </summary>
        public void OnClick(View v)
        {
            if (v.Id == Resource.Id.autoComplete)
            {
                var newFragment = AutoSearchFragment.newInstance(null, this);

                newFragment.Show(((FragmentActivity)MainActivity.Current).SupportFragmentManager, "datePicker");

            }
        }

        /// <summary>
        /// RecentSearch.GetPopTrainsObj turns the dialog's string into a PopularTrains. The box
        /// then shows "number start-end name", for example "12345 AAA-BBB Name", so the search
        /// sends the number. If actv is null, nothing is written, but newTrainText is still set.
        /// </summary>
        public void OnTrainListClicked(string data)
        {
            newTrainText = RecentSearch.GetPopTrainsObj(data);
            if(newTrainText != null && actv != null)
            {
                actv.Text = newTrainText.TrainNo + " " +newTrainText.Starts + "-" + newTrainText.Ends + " " + newTrainText.TrainName;
            }

         }

        /// <summary>
        /// Asks for recent searches with mode 402. If the reply is not JSON, or it holds an empty
        /// list, the tRecycler list stays in whatever visibility the layout gave it.
        /// </summary>
        public async void setupHistoryView(View viewx)
        {
            string result = await processCall(402, "");

            if(NativeHelper.IsJson(result.ToString()))
            {
                var activity = MainActivity.Current;
                var ls = JsonConvert.DeserializeObject<List<PopularTrains>>(result);

                if(ls.Count > 0)
                {
                    recyclerview = viewx.FindViewById<RecyclerView>(Resource.Id.tRecycler);
                    recyclerview.Visibility = ViewStates.Visible;
                    recyclerview_layoutmanger = new LinearLayoutManager(activity, LinearLayoutManager.Vertical, false);
                    recyclerview.SetLayoutManager(recyclerview_layoutmanger);
                    recyclerview_adapter2 = new TrainsHistoryAdaper(ls, activity,viewx);
                    recyclerview_adapter2.SetOnRecyclerButtonClickListener(this);
                    recyclerview.SetAdapter(recyclerview_adapter2);
                }
            }
        }

        public void OnDeleteClick()
        {
        }

        /// <summary>
        /// Fills the box in the same "number start-end name" format as OnTrainListClicked. The pick
        /// is kept only when the box exists.
        /// </summary>
        public void OnHistoryClick(PopularTrains data)
        {
            if(actv != null)
            {
                newTrainText = data;
                actv.Text = data.TrainNo + " " + data.Starts + "-" + data.Ends + " " + data.TrainName;
            }
        }
    }

    /// <summary>
    /// Shows each RouteObjects item as a row with its number and name, its type, and its source and
    /// destination codes.
    /// </summary>
    internal class routeSearchAdapter : Android.Support.V7.Widget.RecyclerView.Adapter
    {
        Context context;
        List<RouteObjects> response;
        public routeSearchAdapter(List<RouteObjects> response, Context context)
        {
            this.response = response;
            this.context = context;
        }
        public override int ItemCount
        {
            get { return response.Count; }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            MyView view = holder as MyView;

            // A row whose Data is null is left exactly as the recycled view already was.
            if(response[position].Data != null)
            {
                // For example, train number 12345 with name Name shows as "12345 (Name)".
                view.Title.Text = response[position].Data.TrainNumber + " (" + response[position].Data.TrainName + ")";
                view.TrainType.Text = response[position].Data.TrainType;
                view.SrcDstn.Text = response[position].Data.SourceStationCode + " - " + response[position].Data.DestinationStationCode;
                // The ll block of routeListItem is always hidden in this list.
                view.Ll.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Colours seven day markers from the comma-separated RunsOn string, pairing entry k with
        /// the k-th view id from NativeHelper.runsday(). An entry equal to "N" gets cycle_green and
        /// any other entry gets cycle_red. With fewer than seven entries, no marker is touched.
        /// </summary>
        private void SetupRunsday(View view, RouteObjects res)
        {
            string runsOn = res.Data.RunsOn;

            int[] runsDays = NativeHelper.runsday();
            string[] run = runsOn.Split(',');

            if (run.Length >= 7)
            {
                for (int k = 0; k < 7; k++)
                {
                    if (run[k].Equals("N"))
                    {
                        view.FindViewById<TextView>(runsDays[k]).SetBackgroundResource(Resource.Drawable.cycle_green);

                    }
                    else
                    {
                        view.FindViewById<TextView>(runsDays[k]).SetBackgroundResource(Resource.Drawable.cycle_red);
                    }
                }
            }
        }

       


        /// <summary>
        /// The holder receives the adapter's list, so its click handler can look up the tapped item
        /// without going back through the adapter.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).
                       Inflate(Resource.Layout.routeListItem, parent, false);

            var Title = itemView.FindViewById<Android.Widget.TextView>(Resource.Id.Title);
            var TrainType = itemView.FindViewById<Android.Widget.TextView>(Resource.Id.TrainType);
            var SrcDstn = itemView.FindViewById<Android.Widget.TextView>(Resource.Id.SrcDstn);
            var Ll =  itemView.FindViewById<Android.Widget.LinearLayout>(Resource.Id.ll);
            
            MyView vh = new MyView(itemView, response) { Title = Title,TrainType =TrainType,SrcDstn=SrcDstn,Ll = Ll};

            return vh;
        }

        public class MyView : RecyclerView.ViewHolder
        {
            public View mainview { get; set; }
            public TextView Title { get; set; }
            public TextView TrainType { get; set; }
            public TextView SrcDstn { get; set; }
            public LinearLayout Ll { get; set; }
            
            
            /// <summary>
            /// AdapterPosition can fall outside the list, for example -1 while a row is unbound.
            /// Any such position falls back to the first item, so a tap then opens item 0.
            /// </summary>
            public MyView(View view, List<RouteObjects> response) : base(view)
            {
                mainview = view;

                mainview.Click += delegate
                {
                    int pos = AdapterPosition;
                    if (pos < 0 || pos >= response.Count)
                    {
                        pos = 0;
                    }

                    Bundle b = new Bundle();
                    // Uses the same "route_data" key that the single-result path in RouteSearch
                    // uses, so RouteResultList reads both the same way.
                    b.PutString("route_data", Newtonsoft.Json.JsonConvert.SerializeObject(response[pos]));

                    MainActivity.Current.RunOnUiThread(() =>
                    {
                        MainActivity.bringFragment(MainActivity.Current, Route.RouteResultList.newInstance(b), true, null);
                    });


                };
            }
        }
    }
}
