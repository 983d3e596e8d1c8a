/*
 * Loads one match's scorecard and shows it as tabs, one per team. ScoreCardFragment reads the
 * selected feed from its arguments and fetches the scorecard on a worker thread through
 * Process.Data. On success it hands the parsed model to SetData, which builds a ScoreCardDetail
 * for each named team and installs them in a ViewPager through ScoreCardAdapter. The refresh
 * button repeats the same fetch, and the next button opens the third-and-fourth-innings screen
 * with the same arguments. The progress bar belongs to the activity; it is shown before each fetch
 * and hidden when the fetch ends.
 */
using System;
using Android.OS;
using Android.App;
using Android.Content;
using Android.Views;
using System.Collections.Generic;
using Android.Widget;
using System.Threading.Tasks;
using Android.Support.V4.App;
using Android.Support.Design.Widget;
using Android.Support.V7.Widget;
using Android.Support.V4.View;
using Newtonsoft.Json;
using HtmlAgilityPack;
using RailApp.Helpers;
using RailApp.Services;
using Process = RailApp.Helpers.Process;
using Android.Support.V7.App;
using Android.Text;
using Android.Graphics;

namespace RailApp.Droid.Fragments.Sports
{
    /// <summary>
    /// Needs arguments with "feedData" holding a JSON Feed. Without them no fetch is made and the
    /// content container stays hidden.
    /// </summary>
    public class ScoreCardFragment : Android.Support.V4.App.Fragment
    {
        TextView title;
        TextView errorMessage;
        ProgressBar progressBar;
        Feed cricketFeed;

        ViewPager viewPager;
        TabLayout tablayout;
        Button nextScoreButton;
        Android.Support.V7.Widget.Toolbar toolbar;
        AppCompatActivity appCompatActivity;
        Context context;
        Bundle bundle;
        /// <summary>
        /// Cached root view, so the fetch and click handlers are set up once per fragment instance.
        /// </summary>
        View view;
        View myContainer;
        FloatingActionButton refreshScore;
        String testdata;

        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle)
        {
            var fragment = new ScoreCardFragment();
            if (bundle != null)
            {
                fragment.Arguments = bundle;
            }
            return fragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Handlers are attached only inside this branch. Attaching them on every call would
            // add another handler each time the view is recreated.
            if (view == null)
            {
                view = inflater.Inflate(Resource.Layout.fragment_score_card, container, false);
                // The progress bar is found through MainActivity.Current, not inside this
                // fragment's view.
                progressBar = MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.game_progress_bar);
                progressBar.Visibility = ViewStates.Visible;
                errorMessage = (TextView)view.FindViewById(Resource.Id.error_message);
                title = (TextView)view.FindViewById(Resource.Id.toolbar_title);
                nextScoreButton = (Button)view.FindViewById(Resource.Id.ngBtn);
                refreshScore = (FloatingActionButton)view.FindViewById(Resource.Id.refresh_score);
                viewPager = (ViewPager)view.FindViewById(Resource.Id.viewPager);
                tablayout = (TabLayout)view.FindViewById(Resource.Id.tabs);
                myContainer =  view.FindViewById(Resource.Id.model_container);
                // The content stays hidden until a successful fetch makes it visible.
                myContainer.Visibility = ViewStates.Gone;

                bundle = Arguments;
                if (bundle != null)
                {
                    cricketFeed = JsonConvert.DeserializeObject<Feed>(bundle.GetString("feedData"));
                }
                if (cricketFeed != null)
                {
                    GetData();
                }

                // Passes the original arguments on, so the next screen receives the same feedData.
                nextScoreButton.Click += delegate
                {
                    //third-fourth inning
                    MainActivity.bringFragment(MainActivity.Current, ScoreCardThirdFourthInning.newInstance(bundle), true, null);
                };

                // Shows the progress bar again; GetData hides it when it finishes, on success or
                // on error.
                refreshScore.Click += delegate {
                    progressBar.Visibility = ViewStates.Visible;
                    GetData();
                };
            }
            else
            {
                // Detaches the cached view from its old parent before it is returned for
                // reattachment.
                var parent = (ViewGroup)view.Parent;
                if (parent != null)
                {
                    parent.RemoveView(view);
                }
            }
            // Runs on every call, including when the cached view is returned, so the title and
            // toolbar are set again each time this screen comes back.
            MainActivity.Current.Title = MainActivity.Current.GetString(Resource.String.scorecard);

            var toolbar = MainActivity.Current.FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.mToolbar);
            if (toolbar != null)
            {
                toolbar.SetBackgroundColor(Color.ParseColor("#125073"));
                MainActivity.Current.SetSupportActionBar(toolbar);
                MainActivity.Current.SupportActionBar.Title = GetString(Resource.String.cricket);
                MainActivity.Current.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            }

            return view;
        }

        /// <summary>
        /// The caller does not wait for this async void method; view updates run after the await,
        /// once the reply is in.
        /// </summary>
        private async void GetData()
        {
            // Sends request mode 178 with the feed id as text. The call runs on a worker thread so
            // the UI thread is not blocked.
            var responseData = await processCall(178, cricketFeed.Id.ToString());
            // A reply counts as failed if it contains a false Status field or is exactly "Error";
            // anything else is parsed as the scorecard.
            if (!responseData.Contains("Status\":false") && responseData != "Error")
            {
                var response = JsonConvert.DeserializeObject<FullScoreRootObject>(responseData);
                SetData(response);
                errorMessage.Visibility = ViewStates.Gone;
                if (myContainer.Visibility == ViewStates.Gone)
                {
                    myContainer.Visibility = ViewStates.Visible;
                }
            }
            else
            {
                ShowErrorText(MainActivity.Current.GetString(Resource.String.error_404));
                NativeHelper.ShowToast(MainActivity.Current.GetString(Resource.String.service_down));
            }
            progressBar.Visibility = ViewStates.Gone;
        }

        private async Task<String> processCall(int mode, string data)
        {            
            // ConfigureAwait(true) resumes on the captured context, so GetData can touch views
            // after the await.
            return await Task.Run<string>(() =>
            {
                return Process.Data(mode, data);
            }).ConfigureAwait(true);
        }

        private void ShowErrorText(string errorMessageText)
        {
            errorMessage.Visibility = ViewStates.Visible;
            // Hides the content so an older scorecard is not shown next to the error.
            myContainer.Visibility = ViewStates.Gone;
            if (!TextUtils.IsEmpty(errorMessageText))
            {
                errorMessage.Text = errorMessageText;
            }
        }

        private void SetData(FullScoreRootObject response)
        {
            if (response != null)
            {
                // The whole model is serialized once, and the same JSON goes into every tab's
                // bundle; each ScoreCardDetail deserializes its own copy.
                var strData = JsonConvert.SerializeObject(response);
                // A non-null Batsman3 is taken to mean a third innings exists, so the button to
                // that screen is shown.
                if (response.Batsman3 != null)
                {
                    nextScoreButton.Visibility = ViewStates.Visible;
                }
                else
                {
                    nextScoreButton.Visibility = ViewStates.Gone;
                }
                title.Text = response.Status;
                List<Android.Support.V4.App.Fragment> fragments = new List<Android.Support.V4.App.Fragment>();
                List<string> titles = new List<string>();

                // A tab is added only for a team with a name. Titles and fragments are added
                // together, so index i matches in both lists.
                if (!TextUtils.IsEmpty(response.Team1))
                {
                    Bundle bundle = new Bundle();
                    bundle.PutString("scoreCardModel", strData);
                    bundle.PutString("team", JsonConvert.SerializeObject(Team.ONE));
                    fragments.Add(ScoreCardDetail.newInstance(bundle));
                    titles.Add(response.Team1);
                }
                if (!TextUtils.IsEmpty(response.Team2))
                {
                    Bundle bundle = new Bundle();
                    bundle.PutString("scoreCardModel", strData);
                    bundle.PutString("team", JsonConvert.SerializeObject(Team.TWO));
                    fragments.Add(ScoreCardDetail.newInstance(bundle));
                    titles.Add(response.Team2);
                }
                
                if (fragments.Count > 0)
                {
                    try
                    {
                        // ChildFragmentManager nests the tab fragments under this fragment.
                        viewPager.Adapter = new ScoreCardAdapter(ChildFragmentManager, fragments, titles);
                        tablayout.SetupWithViewPager(viewPager);

                        // With only one tab, the tab indicator is hidden by setting its height to
                        // 0.
                        if (fragments.Count == 1)
                        {
                            tablayout.SetSelectedTabIndicatorHeight(0);
                        }
                    }
                    catch(Exception ex)
                    {
                        System.Console.WriteLine(ex);
                        NativeHelper.LogException("ScoreCardFragment SetData", ex);
                    }
                }
            }
        }
    }

    ///////////////////////////////////////////////
    //viewaPdater adapter -- IT USES FRAGMENT ////
    ///////////////////////////////////////////////

    class ScoreCardAdapter : FragmentPagerAdapter
    {
        List<Android.Support.V4.App.Fragment> fragments;
        List<String> titles;
        

        /// <summary>
        /// fragments and titles must have the same length and order, since GetPageTitleFormatted
        /// indexes titles with the page position.
        /// </summary>
        public ScoreCardAdapter(Android.Support.V4.App.FragmentManager fragmentManager, List<Android.Support.V4.App.Fragment> fragments, List<string> titles) : base(fragmentManager)
        {
            this.fragments = fragments;
            this.titles = titles;
        }

        public override int Count
        {
            get
            {
                return fragments.Count;
            }
        }

        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            if (titles != null)
            {
                return new Java.Lang.String(titles[position]);
            }
            return base.GetPageTitleFormatted(position);
        }

        /// <summary>
        /// Returns the instance made in SetData, not a new one.
        /// </summary>
        public override Android.Support.V4.App.Fragment GetItem(int position)
        {
            return fragments[position];
        }

        /// <summary>
        /// Ties each page's id to its fragment instance, so fragments from an earlier adapter are
        /// not reused for these pages.
        /// </summary>
        public override long GetItemId(int position)
        {
            return fragments[position].GetHashCode();
        }
    }
}
