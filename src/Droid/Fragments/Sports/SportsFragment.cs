/*
 * Lists cricket matches and sports news in a vertical RecyclerView. GetSportsData requests the
 * feed list off the UI thread, checks the raw string, deserializes it and hands the Feeds to a new
 * SportsFragmentAdapter. The same call runs when the view is first built, when the refresh button
 * is tapped and whenever the page becomes the visible one again. The inflated view is cached, so
 * the list and its click handler are set up only once per instance.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Android.Support.V7.App;
using Fragment = Android.Support.V4.App.Fragment;
using Newtonsoft.Json;
using System.Threading.Tasks;
using Android.App;
using Square.Picasso;
using Newtonsoft.Json.Linq;

using Toolbar = Android.Support.V7.Widget.Toolbar;
using FragmentManager = Android.Support.V4.App.FragmentManager;
using DateTime = System.DateTime;
using CultureInfo = System.Globalization.CultureInfo;
using RailApp.Droid;
using RailApp.Helpers;
using RailApp.Services;

namespace RailApp.Droid.Fragments.Sports
{
   public class SportsFragment : Android.Support.V4.App.Fragment
    {

        /// <summary>
        /// Created once. SetMenuVisibility also checks it, to skip refreshes before the view
        /// exists.
        /// </summary>
        private View rootView;
        private Android.Support.V7.Widget.RecyclerView recyclerview;
        private Android.Support.V7.Widget.RecyclerView.LayoutManager recyclerview_layoutmanger;
       private SportsFragmentAdapter recyclerview_adapter;


        private ProgressBar progressBar;

        private bool _UserVisibleHint;
        private FloatingActionButton refresh_sports;
        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle)
        {
            var fragment = new SportsFragment();
            if (bundle != null)
            {
                fragment.Arguments = bundle;
            }
            fragment._UserVisibleHint = false;
            return fragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override void OnHiddenChanged(bool hidden)
        {
            base.OnHiddenChanged(hidden);

        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (rootView == null)
            {
                rootView = inflater.Inflate(Resource.Layout.sports_list, container, false);
                recyclerview = rootView.FindViewById<Android.Support.V7.Widget.RecyclerView>(Resource.Id.recyclerview);

                progressBar = MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBar1);
                refresh_sports = rootView.FindViewById<FloatingActionButton>(Resource.Id.refresh_sports);
                  // Fetches immediately on first creation. Later returns rely on SetMenuVisibility
                  // or the refresh button.
                  GetSportsData();

                refresh_sports.Click += delegate
                {
                      GetSportsData();
                };
            }


            return rootView;
        }
        
        /// <summary>
        /// As an async void method it has its own try/catch, so a failed request or bad JSON ends
        /// in a toast rather than an unobserved exception.
        /// </summary>
        private async void GetSportsData()
        {
           
            try
            {

                progressBar.Visibility = ViewStates.Visible;
                var response = await processCall(176, "");
                // A response counts as data only if it is not the literal "Error", is not empty
                // and passes NativeHelper.IsJson. Otherwise the raw response string itself is
                // shown as the toast.
                if (response != "Error" && !string.IsNullOrEmpty(response) && NativeHelper.IsJson(response))
                {
                    FeedRootObject sports = JsonConvert.DeserializeObject<FeedRootObject>(response);
                    // A parsed object without Feeds is expected to carry the server's Message,
                    // which is shown to the user instead.
                    if (sports.Feeds != null)
                    {
                        SetAdapterData(sports.Feeds);

                    }
                    else
                    {
                        NativeHelper.ShowToast(sports.Message);
                    }

                }
                else
                {
                    NativeHelper.ShowToast(response);
                }


                progressBar.Visibility = ViewStates.Gone;
            }
            catch (Exception e)
            {
                progressBar.Visibility = ViewStates.Gone;
                NativeHelper.ShowToast("Internal Server Error!");
            }
        }

        /// <summary>
        /// Builds a fresh layout manager and adapter on every call, so each refresh replaces the
        /// whole list and its scroll position. Orientation 1 is LinearLayoutManager's vertical
        /// value.
        /// </summary>
        private void SetAdapterData(List<Feed> response)
        {
                recyclerview_layoutmanger = new Android.Support.V7.Widget.LinearLayoutManager(this.Context, 1, false);
                recyclerview.SetLayoutManager(recyclerview_layoutmanger);
                recyclerview_adapter = new SportsFragmentAdapter(this.Context, response);
                recyclerview.SetAdapter(recyclerview_adapter);
        }

        private async Task<string> processCall(int mode, string data)
        {
            string response = await System.Threading.Tasks.Task.Run(() => RailApp.Helpers.Process.Data(mode, data)).ConfigureAwait(true);
            return response;
        }

        /// <summary>
        /// Pager adapters call this when the page becomes the current one. The rootView check stops
        /// a fetch before OnCreateView has found the RecyclerView and the progress bar.
        /// </summary>
        public override void SetMenuVisibility(bool menuVisible)
        {

            if (menuVisible && rootView != null )
            {
                    GetSportsData();
            }
        }



    }
}
