/*
 * Shows the third- and fourth-innings scorecards of one cricket match as tabs. The match arrives
 * as a JSON Feed under the "feedData" argument. OnCreateView deserializes it, and GetData fetches
 * the full score for its Id off the UI thread through processCall. SetData then turns the result
 * into one ScoreCardDetail page per team inside a ViewPager bound to the TabLayout. The inflated
 * view is cached in a field, so coming back to the fragment reuses the existing pages instead of
 * fetching again; only the refresh button starts a new fetch. The progress bar belongs to the host
 * activity, not to this layout.
 */
using System.Collections.Generic;
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Newtonsoft.Json;
using Square.Picasso;
using Color = Android.Graphics.Color;
using RailApp.Services;
using RailApp.Helpers;
using System.Threading.Tasks;
using Android.Support.V4.App;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Fragment = Android.Support.V4.App.Fragment;
using FragmentManager = Android.Support.V4.App.FragmentManager;
using Android.Support.V7.Widget;
using Android.Support.V7.View;
using Android.Support.V7.Content.Res;
using Android.Support.V7.App;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace RailApp.Droid.Fragments.Sports
{
    public class ScoreCardThirdFourthInning : Android.Support.V4.App.Fragment
    {
        private TextView title;
        private TextView errorMessage;
        private ProgressBar progressBar;

        /// <summary>
        /// Match read from the arguments. Its Id keys every score request, so GetData is only
        /// started when this is not null.
        /// </summary>
        private Feed cricketFeed;

        private ViewPager viewPager;
        private TabLayout tablayout;
        private Button nextScoreButton;
        private Toolbar toolbar;
        private AppCompatActivity appCompatActivity;
        private Context context;

        private Bundle bundle;

        private View view;
        /// <summary>
        /// Holds the tabs. It stays Gone until the first successful fetch, and ShowErrorText hides
        /// it again.
        /// </summary>
        private View myContainer;
        private FloatingActionButton refreshScore;
        private string testdata ;
        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle)
        {
            var fragment = new ScoreCardThirdFourthInning();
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
            // The view is inflated only once per fragment instance. Later calls reuse it after
            // detaching it from its old parent.
            if (view == null)
            {

                view = inflater.Inflate(Resource.Layout.score_card_third_fourth_inn_layout, container, false);

                // The spinner is looked up on the host activity, so it is shared with other
                // screens and has to be hidden after each fetch.
                progressBar = MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBar1);
                progressBar.Visibility = ViewStates.Visible;

                errorMessage = (TextView)view.FindViewById(Resource.Id.error_message);


                title = (TextView)view.FindViewById(Resource.Id.title);

                nextScoreButton = (Button)view.FindViewById(Resource.Id.next_Score_Button);

                myContainer = view.FindViewById(Resource.Id.myContainer);
                myContainer.Visibility = ViewStates.Gone;
               
                nextScoreButton.Visibility = ViewStates.Gone;
                viewPager = (ViewPager)view.FindViewById(Resource.Id.view_pager_parent);
                tablayout = (TabLayout)view.FindViewById(Resource.Id.tabs);
               
                refreshScore = view.FindViewById<FloatingActionButton>(Resource.Id.InnerScoreRefresh);

                bundle = Arguments;
               

                if (bundle != null)
                { 
                    // Uses the same key the sports list writes when it opens a match. Without
                    // arguments, cricketFeed stays null and no request is made.
                    cricketFeed = JsonConvert.DeserializeObject<Feed>(bundle.GetString("feedData"));

                }

                if (cricketFeed != null)
                {
                    GetData();
                }
               

                // Refresh shows the spinner again, because GetData hides it at the end of both the
                // success and the failure path.
                refreshScore.Click += (s, args) =>
                {

                    if (cricketFeed == null)
                        return;
                    progressBar.Visibility = ViewStates.Visible;
                    GetData();
                };
            }
            else
            {
                // A View can have only one parent. Without this removal, the framework would throw
                // when the cached view is attached to the new container.
                var parent = (ViewGroup)view.Parent;
                if (parent != null)
                    parent.RemoveView(view);
            }
            MainActivity.Current.Title = MainActivity.Current.GetString(Resource.String.sports);
            // Runs on every OnCreateView, not only the first, so the shared toolbar is restyled
            // and retitled each time this screen comes back.
            var toolbar = MainActivity.Current.FindViewById<Toolbar>(Resource.Id.toolbar_history);
            if (toolbar != null)
            {
                toolbar.SetBackgroundColor(Color.ParseColor("#125073"));
                MainActivity.Current.SetSupportActionBar(toolbar);
                MainActivity.Current.SupportActionBar.Title = GetString(Resource.String.scorecard);
                MainActivity.Current.SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            }



            return view;
        }


        /// <summary>
        /// As an async void method, callers cannot await it or see its exceptions. A response whose
        /// raw text contains Status":false is treated as a failure by a plain substring test,
        /// before any parsing.
        /// </summary>
        private async void GetData()
        {

            var response = await processCall(178, cricketFeed.Id.ToString());
            if (!response.Contains("Status\":false"))
            {


                FullScoreRootObject responseData = JsonConvert.DeserializeObject<FullScoreRootObject>(response);

                SetData(responseData);

                if (myContainer.Visibility == ViewStates.Gone)
                {
                    myContainer.Visibility = ViewStates.Visible;
                }
                errorMessage.Visibility = ViewStates.Gone;
            }

            else
            {
                ShowErrorText(MainActivity.Current.GetString(Resource.String.no_match_found));
                NativeHelper.ShowToast(MainActivity.Current.GetString(Resource.String.some_api_error));
            }
            progressBar.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// A null or empty message keeps whatever text the error view already had. Either way the
        /// tabs are hidden.
        /// </summary>
        private void ShowErrorText(string errorMessageText)
        {
            errorMessage.Visibility = ViewStates.Visible;
            myContainer.Visibility = ViewStates.Gone;

            if (!TextUtils.IsEmpty(errorMessageText))
            {
                errorMessage.Text = errorMessageText;
            }
        }


        /// <summary>
        /// Runs the blocking Process.Data call on the thread pool. ConfigureAwait(true) resumes on
        /// the captured UI context, so callers can touch views after awaiting.
        /// </summary>
        private async Task<string> processCall(int mode, string data)
        {
            string response = await System.Threading.Tasks.Task.Run(() => RailApp.Helpers.Process.Data(mode, data)).ConfigureAwait(true);
            return response;
        }






        /// <summary>
        /// Builds a new adapter on each call, so a refresh replaces every page. The response is
        /// serialized back to JSON so each child page can receive the whole model as a Bundle
        /// string.
        /// </summary>
        void SetData(FullScoreRootObject response)
        {


            if (response != null)
            {

                var responseData = JsonConvert.SerializeObject(response);
                title.Text = response.Status;
                var fragments = new List<Fragment>();
                var titles = new List<string>();

                // The first tab is added when Team1 is set. It carries Team.THREE and is titled
                // with Team3.
                if (!TextUtils.IsEmpty(response.Team1))
                {
                    var bund = new Bundle();
                    bund.PutString("scoreCardModel", responseData);
                    bund.PutString("team", JsonConvert.SerializeObject(Services.Team.THREE));
                    fragments.Add(ScoreCardDetail.newInstance(bund));
                    titles.Add(response.Team3);
                }

                // The second tab is added when Team2 is set. It carries Team.FOUR and is titled
                // with Team4. Titles and fragments stay index-aligned because both lists grow
                // together.
                if (!TextUtils.IsEmpty(response.Team2))
                {
                    var bund1 = new Bundle();
                    bund1.PutString("scoreCardModel", responseData);
                    bund1.PutString("team", JsonConvert.SerializeObject(Services.Team.FOUR));
                    fragments.Add(ScoreCardDetail.newInstance(bund1));
                    titles.Add(response.Team4);
                }



                if (fragments.Count > 0)
                {
                    try
                    {
                        // ChildFragmentManager is used because the pages are nested inside this
                        // fragment.
                        viewPager.Adapter = new ScoreCardAdapter(ChildFragmentManager, fragments, titles);
                        tablayout.SetupWithViewPager(viewPager);

                        // With a single page, the tab indicator is hidden by giving it zero
                        // height.
                        if (fragments.Count == 1)
                        {
                            tablayout.SetSelectedTabIndicatorHeight(0);
                        }



                    }

                    catch (System.Exception e)
                    {
                        Console.WriteLine(e);
                           NativeHelper.LogException("ScoreCardThirdFourthInn SetData",e);
                    }
                }
            }


        }
    }
}
