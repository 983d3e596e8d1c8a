/*
 * Shows one booking's status from the JSON passed by PNRMain under "pnr_data", as a single-item
 * list in a RecyclerView. OnViewCreated sets the toolbar, parses the argument and hands a
 * one-element list to SetRecyclerViewData. The adapter reports refresh taps back through
 * OnRefreshButtonClicked, and RefreshPNR then fetches the status again with mode 10 and rebuilds
 * the list. The options menu leads to the first screen or the abbreviations page, and the
 * toolbar's navigation icon goes back one step.
 */
using System;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Android.Support.V7.Widget;
using Newtonsoft.Json;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using RailApp.Helpers;
using RailApp.Services;
using System.Threading.Tasks;
using Android.Support.V7.App;
using Android.Graphics;

namespace RailApp.Droid.Fragments.PNR
{
    /// <summary>
    /// Acts as its own toolbar navigation listener and as the adapter's refresh-button callback.
    /// </summary>
    class PNRResult : Android.Support.V4.App.Fragment, Android.Views.View.IOnClickListener, RecyclerAdapter.IOnRecyclerButtonClick
    {

        private RecyclerView recyclerview;
        /// <summary>
        /// Cached so that later OnCreateView calls return the same inflated layout instead of
        /// inflating a new one.
        /// </summary>
        private View rootView;

        private AppCompatActivity appCompatActivity;

        private string pnrNumber;

       

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);

            // The cast requires the host context to be an AppCompatActivity; any other host throws
            // here.
            appCompatActivity = (AppCompatActivity)context;
        }

        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle)
        {
            PNRResult fragment = new PNRResult();
            if (bundle != null)
            {
                fragment.Arguments = bundle;
            }
            return fragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            // HasOptionsMenu, set next, makes Android call OnCreateOptionsMenu and
            // OnOptionsItemSelected for this fragment.
            base.OnCreate(savedInstanceState);
            // has options menu
            HasOptionsMenu = true;
           
        }


        public override void OnViewCreated(View view, Bundle bndl)
        {

            try
            {
                // Title and progress-bar state belong to the activity, so each result screen
                // resets them when it appears.
                MainActivity.Current.Title = MainActivity.Current.GetString(Resource.String.key_title_pnr_status);
                // progress bar
                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progress_bar).Visibility = ViewStates.Gone;

                // toolbar

                Android.Support.V7.Widget.Toolbar toolbar = MainActivity.Current.FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                if (toolbar != null)
                {
                    toolbar.SetBackgroundColor(Color.ParseColor("#125073"));
                    MainActivity.Current.SetSupportActionBar(toolbar);
                    MainActivity.Current.SupportActionBar.Title = MainActivity.Current.Title;
                    MainActivity.Current.SupportActionBar.SetDisplayHomeAsUpEnabled(true);

                }

                // Called outside the null check above, so it relies on the toolbar being present.
                // Taps on the navigation icon arrive in OnClick.
                toolbar.SetNavigationOnClickListener(this);

                // state page get
                FrameLayout parentFrame = (FrameLayout)MainActivity.Current.FindViewById(Resource.Id.container);
                if (parentFrame != null)
                {
                    if (parentFrame.ChildCount > 0)
                    {

                        // The method's bundle parameter is replaced by Arguments, because the data
                        // comes from newInstance, not saved state.
                        bndl = Arguments;
                        if (bndl != null)
                        {
                            // parse result
                            pnrRootObject result = JsonConvert.DeserializeObject<pnrRootObject>(bndl.GetString("pnr_data"));

                            // The status response is wrapped in a RestPnrFetch so it matches the
                            // item type the RecyclerAdapter takes. Only its Data is copied.
                            RestPnrFetch r = new RestPnrFetch();
                            r.Data = result.Data;


                            pnrNumber = r.Data.Pnr;

                            

                            // recyclerview.

                            List<RestPnrFetch> tempList = new List<RestPnrFetch>();
                            tempList.Add(r);

                            recyclerview = view.FindViewById<RecyclerView>(Resource.Id.recyclerView_pnr);
                            // Must come after recyclerview is found, because SetRecyclerViewData
                            // uses the field directly.
                            SetRecyclerViewData(tempList);

                        }
                    }



                }
            }
            catch(Exception e)
            {
                NativeHelper.LogException("PNR Result OnViewCreated", e);
            }
        }

        private async Task<string> processCall(int mode, String data)
        {
            return await Task.Run<string>(() =>
            {
                return Helpers.Process.Data(mode, data);
            }).ConfigureAwait(true);
        }

        private void OnTabSelected(object sender, global::Android.App.ActionBar.TabEventArgs e)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // recycler_view

            if (rootView == null)
                rootView = inflater.Inflate(Resource.Layout.fragment_pnr_result, container, false);
            else
            {
                // A reused view may still be attached to its old container, and Android allows a
                // view only one parent. Detaching it first lets the new container accept it.
                var p = (ViewGroup)rootView.Parent;
                if (p != null)
                    p.RemoveView(rootView);
            }
            return rootView;
        }

        public override async void OnStop()
        {
            base.OnStop();
        }


        // on xamarine toolbar Fragment Options Menu


        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater menuInflater)
        {
            // Clearing first stops items from earlier fragments from staying next to the journey
            // menu.
            menu.Clear();

            menuInflater.Inflate(Resource.Menu.journey_menu, menu);
            base.OnCreateOptionsMenu(menu, menuInflater);
        }


        public override bool OnOptionsItemSelected(IMenuItem item)
        {

            // Home returns to the first screen; abbreviations pushes a new fragment. Anything else
            // goes to the base handler.
            if (item.ItemId == Resource.Id.action_home)
            {



                MainActivity.Current.RunOnUiThread(() =>
                {
                    MainActivity.goBackToFirst(MainActivity.Current);
                });
                return true;
            }

            else
                if (item.ItemId == Resource.Id.action_abbrevation)
            {
                MainActivity.Current.RunOnUiThread(() =>
                {
                    MainActivity.bringFragment(MainActivity.Current, AbbreviationsSELROVEX.newInstance(null), true, null);
                });

                return true;
            }


            return base.OnOptionsItemSelected(item);


        }


       

        public void OnClick(View v)
        {
            MainActivity.Current.RunOnUiThread(() =>
            {
                // Runs for the toolbar's navigation icon, the only view registered with this
                // listener in the shown code.
                MainActivity.goBack(MainActivity.Current);
            });
        }


        // this adapter's interface methods

        public void OnRefreshButtonClicked(String PnrNumber, View view)
        {
            // show progress dialog


            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progress_bar).Visibility = ViewStates.Visible;

            // The tapped view stays disabled while the request runs. Only the failed-request
            // branch of RefreshPNR enables it again.
            view.Enabled = false;
            RefreshPNR(PnrNumber, view);
        }

        private async void RefreshPNR(String pnrNumber, View view)
        {
            // The await comes before the try, so only errors after the response arrives are caught
            // and logged with that response.
            string response = await processCall(10, pnrNumber);

            try
            {

                // "Error" or an empty string counts as a failed request, the same rule PNRMain
                // uses.
                if (response != "Error" && response != "")
                {

                    //deserialise
                    pnrRootObject StatusResult = JsonConvert.DeserializeObject<pnrRootObject>(response);

                    // check status
                    if (StatusResult.Status)
                    {
                        // deserialise
                        pnrRootObject aa = JsonConvert.DeserializeObject<pnrRootObject>(response);

                        // progress dissmiss
                        MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progress_bar).Visibility = ViewStates.Gone;

                        // null
                        if (aa.Data == null)
                        {

                            // A true Status with no Data shows the server's Message as a short
                            // toast, and the list is left unchanged.
                            MainActivity.Current.RunOnUiThread(() =>
                            {
                                Toast.MakeText(MainActivity.Current, aa.Message, ToastLength.Short).Show();

                            });

                        }
                        else
                        {
                            // sucess
                            RestPnrFetch r = new RestPnrFetch();
                            r.Data = aa.Data;

                            pnrNumber = r.Data.Pnr;

                            

                            // recyclerview.

                            List<RestPnrFetch> tempList = new List<RestPnrFetch>();
                            tempList.Add(r);

                            // Builds a fresh layout manager and adapter around the new one-item
                            // list, replacing what was shown.
                            SetRecyclerViewData(tempList);
                        }


                    }
                    else
                    {

                        // progress dissmiss
                        MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progress_bar).Visibility = ViewStates.Gone;

                        Helpers.NativeHelper.ShowToast(StatusResult.Message);
                    }

                    


                }
                else
                {
                    // Only this failure branch re-enables the tapped view and hides the progress
                    // bar here.
                    view.Enabled = true;

                    // progress dissmiss
                    MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progress_bar).Visibility = ViewStates.Gone;
                }
            }
            catch (Exception e)
            {
                NativeHelper.LogException("PNRResult refreshPNR-->" + response, e);
            }


        }


        // set data to adapter
        private void SetRecyclerViewData(List<RestPnrFetch> list)
        {
            // A vertical, non-reversed list, created again on every call.
            RecyclerView.LayoutManager rcLayoutManager = new LinearLayoutManager(Context, LinearLayoutManager.Vertical, false); ;
            recyclerview.SetLayoutManager(rcLayoutManager);


            // This fragment registers as the click listener, so refresh taps on the new adapter's
            // items come back to OnRefreshButtonClicked.
            var adapter = new RecyclerAdapter(list, Context, 0);
            adapter.SetOnRecyclerButtonClickListener(this);
            recyclerview.SetAdapter((RecyclerView.Adapter)adapter);
        }

        public void OnPreUpComingDelete()
        {

        }
    }
}
