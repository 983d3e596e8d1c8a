/*
 * Takes a source and a destination station, suggests station names while the user types, and opens
 * the route results. Each of the two AutoCompleteTextViews calls stnChange on every text change.
 * From three characters on, that asks ApiDataAsync for matching stations and installs a fresh
 * SearchAdapter. The submit button calls RouteFinderAsync, which serializes both names into a
 * RoutePlan_Object and sends it through processCall; on a usable reply it opens
 * RoutePlannerDetailFragment with the raw JSON. processCall runs RailApp.Helpers.Process.Data off
 * the UI thread, and the shared progress bar in MainActivity shows while a route lookup runs.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using Square.Picasso;
using static Android.Widget.CompoundButton;
using RailApp.Services;
using RailApp.Helpers;
using System.Threading.Tasks;
using Android.Views.InputMethods;
using Android.Text;
using RailApp.Droid.Fragments.routePlanner;

namespace RailApp.Droid.Fragments.routePlanner
{
    public class RoutePlannerFragment : Android.Support.V4.App.Fragment
    {
        View viewx;
        AppCompatActivity appCompatActivity;

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            appCompatActivity = (AppCompatActivity) context;
        }

        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle)
        {
            RoutePlannerFragment fragment = new RoutePlannerFragment();
            if (bundle != null)
            {
                fragment.Arguments = bundle;
            }
            return fragment;
        }

        

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.route_planner_layout, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            try
            {
                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBar1).Visibility = Android.Views.ViewStates.Gone;

                viewx = view;
                var mainFrame = MainActivity.Current.FindViewById<FrameLayout>(Resource.Id.frameLayout);
                if (mainFrame != null && mainFrame.ChildCount > 0 && mainFrame.GetChildAt(mainFrame.ChildCount - 1) != null)
                {

                    var AutoCompleteStation = view.FindViewById<AutoCompleteTextView>(Resource.Id.autoCompleteTextView1);
                    AutoCompleteStation.TextChanged += stnChange;
                    // Picking a suggestion hides the soft keyboard for this field's window.
                    AutoCompleteStation.ItemClick += delegate(object s,AdapterView.ItemClickEventArgs ar)
                    {
                        var im = (InputMethodManager)MainActivity.Current.GetSystemService(Context.InputMethodService);
                        im.HideSoftInputFromWindow(AutoCompleteStation.WindowToken,HideSoftInputFlags.None);
                    };

                    var AutoCompleteDestt = view.FindViewById<AutoCompleteTextView>(Resource.Id.autoCompleteTextView2);
                    AutoCompleteDestt.TextChanged += stnChange;
                    AutoCompleteDestt.ItemClick += delegate (object s, AdapterView.ItemClickEventArgs ar)
                    {
                        var im = (InputMethodManager)MainActivity.Current.GetSystemService(Context.InputMethodService);
                        im.HideSoftInputFromWindow(AutoCompleteDestt.WindowToken, HideSoftInputFlags.None);
                    };

                    var but = view.FindViewById<Button>(Resource.Id.submitBtn);

                    // Both trimmed names must be longer than three characters, e.g. "PUNE" passes
                    // and "PUN" does not. Otherwise the tap does nothing.
                    but.Click += delegate (object s, EventArgs args)
                    {
                        if (AutoCompleteStation.Text.Trim().Length > 3 && AutoCompleteDestt.Text.Trim().Length > 3)
                        {
                            // The task is discarded, so the handler returns at once;
                            // RouteFinderAsync logs its own exceptions and hides the progress bar.
                            _ = RouteFinderAsync(AutoCompleteStation.Text.Trim(), AutoCompleteDestt.Text.Trim());
                        }
                    };
                }
            }
            catch (Exception e)
            {
                NativeHelper.LogException("Error", e);
            }
        }

        async Task RouteFinderAsync(string source,string dest)
        {
            RoutePlan_Object routePlan_Object = new RoutePlan_Object();
            routePlan_Object.fromStation = source;
            routePlan_Object.tostation = dest;

            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBar1).Visibility = Android.Views.ViewStates.Visible;
            try
            {
            // processCall resumes on the captured context, so the progress bar and toast below run
            // in the context where the click was handled.
            string callResult = await processCall(239, JsonConvert.SerializeObject(routePlan_Object));
            if (NativeHelper.IsJson(callResult.ToString()))
            {
                // A JSON reply containing Status":false counts as no route and shows the m59
                // toast. A reply that is not JSON shows nothing and only hides the progress bar.
                if (!callResult.Contains(@"Status"":false"))
                {
                    var responseResults = JsonConvert.DeserializeObject<List<RouteDetailObject>>(callResult);
                    if (responseResults.Count >= 1)
                    {
                        Bundle args = new Bundle();
                        // The raw reply is passed on, not the parsed list.
                        // RoutePlannerDetailFragment parses it again from "route_data".
                        args.PutString("route_data", callResult);
                        MainActivity.Current.RunOnUiThread(() =>
                        {
                            MainActivity.bringFragment(MainActivity.Current, RoutePlannerDetailFragment.newInstance(args), true, null);
                        });
                        
                    }
                }
                else
                {
                    NativeHelper.ShowToast(GetString(Resource.String.m59));
                }
            }
            }
            catch (Exception e)
            {
                NativeHelper.LogException("Error", e);
            }
            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBar1).Visibility = Android.Views.ViewStates.Gone;
        }

        async Task<List<string>> ApiDataAsync(string data)
        {
            string ab = await processCall(237, data);

            // Stays null when the reply is not JSON or parses to null. stnChange then keeps the
            // current suggestions.
            List<string> stnList = null;
            if (NativeHelper.IsJson(ab.ToString()))
            {
                var responseResults = JsonConvert.DeserializeObject<List<RoutePlanObject>>(ab);

                if (responseResults != null)
                {
                    stnList = new List<string>();
                    foreach (RoutePlanObject item in responseResults)
                    {
                        stnList.Add(item.Station);
                    }
                }
            }
            return stnList;
        }

        async Task<string> processCall(int mode, string data)
        {
            // Task.Run keeps the blocking Process.Data call off the UI thread.
            // ConfigureAwait(true) resumes on the captured context afterwards.
            return await Task.Run(() => RailApp.Helpers.Process.Data(mode, data)).ConfigureAwait(true);
        }

        /// <summary>
        /// An async void event handler: each keystroke past two characters starts its own lookup,
        /// and whichever lookup finishes last sets the adapter.
        /// </summary>
        private async void stnChange(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Suggestions start at three characters, e.g. "Pu" makes no call and "Pun" does.
                if (e.Text.ToString().Length > 2)
                {
                    List<string> stnList = await ApiDataAsync(e.Text.ToString());
                    if(stnList != null)
                    {
                        AutoCompleteTextView AutoCompleteStation = sender as AutoCompleteTextView;
                        // Each result installs a new SearchAdapter, so its filter starts from this
                        // result's station list.
                        AutoCompleteStation.Adapter = new SearchAdapter(Context)
                        {
                            OriginalItems = stnList.ToArray()
                        };
                    }
                    
                }
            }
            catch (Exception)
            {

            }
        }

        
    }
}
