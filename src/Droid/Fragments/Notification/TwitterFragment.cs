/*
 * Loads social posts into a list the first time the tab becomes visible. UserVisibleHint is
 * overridden so that a change from hidden to visible starts GetTwitterData once the view exists;
 * before that, OnCreateView checks the hint itself. GetTwitterData calls processCall with mode 173
 * on a worker thread and treats "Error", non-JSON replies and replies containing a false Status as
 * no data. A non-empty list of SocialRootObject is handed to SocialTwitterAdapter, and the view is
 * built once and kept in rootView.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using RailApp.Droid.Fragments.Utility;
using RailApp.Helpers;
using RailApp.Services;
using static Android.Support.V7.Widget.RecyclerView;

namespace RailApp.Droid.Fragments.Notification
{
    public class TwitterFragment : Android.Support.V4.App.Fragment
    {
        View rootView;
        RecyclerView recyclerview;
        RecyclerView.LayoutManager recyclerview_layoutmanger;
        SocialTwitterAdapter recyclerview_adapter;
        bool _UserVisibleHint;

        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle)
        {
            var fragment = new TwitterFragment();
            if (bundle != null)
            {
                fragment.Arguments = bundle;
            }
            // The hint starts false, so the pager's first visible signal counts as a change.
            fragment._UserVisibleHint = false;
            return fragment;
        }
        public override bool UserVisibleHint
        {
            get
            {
                return _UserVisibleHint;
            }

            // Only a change from false to true is acted on and recorded. Once the hint is true,
            // setting false is ignored, so later returns to this tab do not reload. For example,
            // if the first true arrives before OnCreateView, rootView is null, so only the flag is
            // set, and OnCreateView then loads the data.
            set
            {
                if (!_UserVisibleHint && value)
                {
                    if(rootView != null)
                    {
                        GetTwitterData();
                    }
                    else
                    {
                        OnCreate(null);
                    }
                    
                    _UserVisibleHint = value;
                }
            }
        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (rootView == null)
            {
                rootView = inflater.Inflate(Resource.Layout.ZaltevanRecycleFragment, container, false);
                recyclerview = rootView.FindViewById<RecyclerView>(Resource.Id.zaltevanRecycler);
                // This covers the case where the tab became visible before its view existed.
                if (UserVisibleHint)
                {
                    GetTwitterData();
                }
            }

            return rootView;
        }

        async void GetTwitterData()
        {
            try
            {
                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressbar).Visibility = ViewStates.Visible;
                // The reply string is also written to the Android log under the "Res " tag.
                string result = await processCall(173, "");
               Android.Util.Log.Info("Res ", result);
                // The fragment may have been detached while the call ran, and GetString needs it
                // to be attached. The progress bar is hidden either way.
                if (IsAdded)
                {
                    if (result.Equals("Error"))
                    {
                        NativeHelper.ShowToast(GetString(Resource.String.noresults));
                    }
                    else if (CheckResponseType.IsJson(result))
                    {
                        // Plain text matching on the reply decides the outcome. Any reply
                        // containing Status":false is reported as no results, even if it also
                        // holds posts.
                        if (!result.Contains("Status\":false"))
                        {
                            var prdList = JsonConvert.DeserializeObject<List<SocialRootObject>>(result);
                            // An empty list leaves the recycler without an adapter and shows no
                            // toast.
                            if(prdList.Count > 0)
                            {
                                SetAdapterData(prdList);
                            }
                        }
                        else
                        {
                            NativeHelper.ShowToast(GetString(Resource.String.noresults));
                        }
                    }
                    
                }
                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressbar).Visibility = ViewStates.Gone;
            }
            catch(Exception err)
            {
                System.Console.WriteLine(err);
                NativeHelper.LogException("TwitterFragment GetSocialData", err);
                var progressBar = MainActivity.Current?.FindViewById<ProgressBar>(Resource.Id.progressbar);
                if (progressBar != null)
                {
                    progressBar.Visibility = ViewStates.Gone;
                }
            }
            

        }

        private void SetAdapterData(List<SocialRootObject> response)
        {
            // A new layout manager and adapter are created on every load, replacing any list that
            // was shown before.
            recyclerview_layoutmanger = new LinearLayoutManager(Context, LinearLayoutManager.Vertical, false);
            recyclerview.SetLayoutManager(recyclerview_layoutmanger);
            recyclerview_adapter = new SocialTwitterAdapter(response, Context);
            recyclerview.SetAdapter(recyclerview_adapter);
        }

        /// <summary>
        /// Runs the blocking Process.Data on a worker thread and resumes on the caller's context,
        /// so GetTwitterData can update views after the await.
        /// </summary>
        private async Task<string> processCall(int mode, string data)
        {
            return await Task.Run(() => RailApp.Helpers.Process.Data(mode, data)).ConfigureAwait(true);
        }
    }
}
