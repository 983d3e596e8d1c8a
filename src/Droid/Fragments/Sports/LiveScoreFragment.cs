/*
 * Shows a live cricket score summary for one match and refreshes it on demand. The match arrives
 * as a JSON Feed string under feedData in the arguments. Its Id is sent through processCall, and
 * SetData writes the returned score into the cached text views. The refresh button repeats the
 * same request, and the menu item opens ScoreCardFragment with the same arguments bundle. The
 * score area stays hidden until the first successful response.
 */
using System;
using Android.Graphics;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Text;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using RailApp.Helpers;
using RailApp.Services;


namespace RailApp.Droid.Fragments.Sports
{
    public class LiveScoreFragment : Fragment
    {
        private View fragmentView;
        private View container1;
        /// <summary>
        /// Text views for the two teams, for two batsmen and two bowlers with four stat fields each
        /// (V1 to V4), and for the summary lines. They are found once and reused on every refresh.
        /// </summary>
        private TextView errorMessage, title, teamOne, currentRunRate, strikeBatsman,
                        sbV1, sbV2, sbV3, sbV4, nonStrikeBatsman, nsbV1, nsbV2, nsbV3, nsbV4,
                        teamTwo, strikeBowler, sblV1, sblV2, sblV3, sblV4, nonStrikeBowler,
                        nsblV1, nsblV2, nsblV3, nsblV4, recentOvers, partnership, lastWkt;
        private LinearLayout gotoScoreBoard;
        private ProgressBar progressBar;
        private FloatingActionButton refreshScore;

        private Feed cricketFeed;
        private String testdata;
        /// <summary>
        /// Kept from Arguments so that the menu can pass the same bundle to ScoreCardFragment.
        /// </summary>
        private Bundle bundle;

        /// <summary>
        /// Without a bundle no feed is parsed, so OnCreateView makes no score request.
        /// </summary>
        public static Fragment newInstance(Bundle bundle)
        {
            LiveScoreFragment fragment = new LiveScoreFragment();
            if (bundle != null)
            {
                fragment.Arguments = bundle;
            }
            return fragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            HasOptionsMenu = true;
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The inflated view is cached. Only the first creation finds the views, parses the
            // feed, wires the refresh button and loads the score; later calls only detach the view
            // from its old parent.
            if (fragmentView == null)
            {
                fragmentView = inflater.Inflate(Resource.Layout.fragment_score_summary, container, false);


                progressBar = MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.loader);
                progressBar.Visibility = ViewStates.Visible;
                bundle = Arguments;
                errorMessage = (TextView)fragmentView.FindViewById(Resource.Id.errormessage);
                container1 = fragmentView.FindViewById(Resource.Id.container);
                // Hidden until GetData receives a usable score.
                container1.Visibility = ViewStates.Gone;
                refreshScore = (FloatingActionButton)fragmentView.FindViewById(Resource.Id.fab);
                title = (TextView)fragmentView.FindViewById(Resource.Id.Title);
                teamOne = (TextView)fragmentView.FindViewById(Resource.Id.TeamOne);
                currentRunRate = (TextView)fragmentView.FindViewById(Resource.Id.CurrentRunRate);
                strikeBatsman = (TextView)fragmentView.FindViewById(Resource.Id.StrikeBatsman);
                sbV1 = (TextView)fragmentView.FindViewById(Resource.Id.SbV1);
                sbV2 = (TextView)fragmentView.FindViewById(Resource.Id.SbV2);
                sbV3 = (TextView)fragmentView.FindViewById(Resource.Id.SbV3);
                sbV4 = (TextView)fragmentView.FindViewById(Resource.Id.SbV4);
                nonStrikeBatsman = (TextView)fragmentView.FindViewById(Resource.Id.NonStrikeBatsman);
                nsbV1 = (TextView)fragmentView.FindViewById(Resource.Id.NsbV1);
                nsbV2 = (TextView)fragmentView.FindViewById(Resource.Id.NsbV2);
                nsbV3 = (TextView)fragmentView.FindViewById(Resource.Id.NsbV3);
                nsbV4 = (TextView)fragmentView.FindViewById(Resource.Id.NsbV4);
                teamTwo = (TextView)fragmentView.FindViewById(Resource.Id.TeamTwo);
                strikeBowler = (TextView)fragmentView.FindViewById(Resource.Id.StrikeBowler);
                sblV1 = (TextView)fragmentView.FindViewById(Resource.Id.SblV1);
                sblV2 = (TextView)fragmentView.FindViewById(Resource.Id.SblV2);
                sblV3 = (TextView)fragmentView.FindViewById(Resource.Id.SblV3);
                sblV4 = (TextView)fragmentView.FindViewById(Resource.Id.SblV4);
                nonStrikeBowler = (TextView)fragmentView.FindViewById(Resource.Id.NonStrikeBowler);
                nsblV1 = (TextView)fragmentView.FindViewById(Resource.Id.NsblV1);
                nsblV2 = (TextView)fragmentView.FindViewById(Resource.Id.NsblV2);
                nsblV3 = (TextView)fragmentView.FindViewById(Resource.Id.NsblV3);
                nsblV4 = (TextView)fragmentView.FindViewById(Resource.Id.NsblV4);
                recentOvers = (TextView)fragmentView.FindViewById(Resource.Id.RecentOvers);
                partnership = (TextView)fragmentView.FindViewById(Resource.Id.Partnership);
                lastWkt = (TextView)fragmentView.FindViewById(Resource.Id.lastwkt);

                if (bundle != null)
                {
                    // The feed arrives as a JSON string and is deserialized here.
                    cricketFeed = JsonConvert.DeserializeObject<Feed>(bundle.GetString("feedData"));
                }

                if (cricketFeed != null)
                {
                    GetData();
                }

                // Each tap starts another GetData without waiting for the previous one, and
                // whichever request finishes hides the loader.
                refreshScore.Click += delegate (object s, EventArgs args) {
                    progressBar.Visibility = ViewStates.Visible;
                    GetData();
                };

            }
            else
            {
                ViewGroup parent = (ViewGroup)fragmentView.Parent;
                if (parent != null)
                    parent.RemoveView(fragmentView);
            }

            // Runs on every view creation, so the title, toolbar colour and up button are set each
            // time. The toolbar title joins the two team names from the feed, as in "TeamA vs
            // TeamB".
            MainActivity.Current.Title = MainActivity.Current.GetString(Resource.String.livescore);
            var toolbar = MainActivity.Current.FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            if (toolbar != null)
            {
                toolbar.SetBackgroundColor(Color.ParseColor("#125073"));
                MainActivity.Current.SetSupportActionBar(toolbar);
                if (cricketFeed != null)
                    MainActivity.Current.SupportActionBar.Title = cricketFeed.Team1 + " vs " + cricketFeed.Team2;
                MainActivity.Current.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            }
            return fragmentView;
        }

        /// <summary>
        /// Sends the feed Id with mode 177. Failure is detected by searching the raw JSON for a
        /// false Status field before deserializing, so any other response, including one with no
        /// Status, is treated as a score.
        /// </summary>
        private async void GetData()
        {
            string response;
            response = await processCall(177, cricketFeed.Id.ToString());

            if (!response.Contains("Status\":false"))
            {
                var responseData = JsonConvert.DeserializeObject<ScoreRootObject>(response);
                SetData(responseData);
                errorMessage.Visibility = ViewStates.Gone;
                if (container1.Visibility == ViewStates.Gone)
                    container1.Visibility = ViewStates.Visible;
            }
            else
            {
                ShowErrorText(MainActivity.Current.GetString(Resource.String.nodata));
                NativeHelper.ShowToast(MainActivity.Current.GetString(Resource.String.server_down_error));
            }

            // Reached after either outcome, so the loader shown by OnCreateView or by the refresh
            // button is hidden.
            progressBar.Visibility = ViewStates.Gone;

        }

        /// <summary>
        /// A null response leaves every view unchanged. A missing batsman or bowler skips that
        /// block, so its views keep the values from the previous refresh. The asterisk marks the
        /// striker and the current bowler.
        /// </summary>
        private void SetData(ScoreRootObject response)
        {
            if (response != null)
            {
                title.Text = response.Status;
                teamOne.Text = string.Format("{0} {1}", response.Team1, response.Score1);
                teamTwo.Text = string.Format("{0} {1}", response.Team2, response.Score2);
                currentRunRate.Text = string.Format("CRR:{0}", response.CurrentRunRate);
                if(response.StrikeBatsman != null)
                {
                    strikeBatsman.Text = response.StrikeBatsman.Name + "*";
                    sbV1.Text = response.StrikeBatsman.V1;
                    sbV2.Text = response.StrikeBatsman.V2;
                    sbV3.Text = response.StrikeBatsman.V3;
                    sbV4.Text = response.StrikeBatsman.V4;
                }
                if (response.NonStrikeBatsman != null)
                {
                    nonStrikeBatsman.Text = response.NonStrikeBatsman.Name;
                    nsbV1.Text = response.NonStrikeBatsman.V1;
                    nsbV2.Text = response.NonStrikeBatsman.V2;
                    nsbV3.Text = response.NonStrikeBatsman.V3;
                    nsbV4.Text = response.NonStrikeBatsman.V4;
                }
                if (response.StrikeBowler != null)
                {
                    strikeBowler.Text = response.StrikeBowler.Name + "*";
                    sblV1.Text = response.StrikeBowler.V1;
                    sblV3.Text = response.StrikeBowler.V2;
                    sblV2.Text = response.StrikeBowler.V3;
                    sblV4.Text = response.StrikeBowler.V4;
                }
                if (response.NonStrikeBowler != null)
                {
                    nonStrikeBowler.Text = response.NonStrikeBowler.Name;
                    nsblV1.Text = response.NonStrikeBowler.V1;
                    nsblV3.Text = response.NonStrikeBowler.V2;
                    nsblV2.Text = response.NonStrikeBowler.V3;
                    nsblV4.Text = response.NonStrikeBowler.V4;
                }
                recentOvers.Text = string.Format("Recent Overs: {0}", response.PreviousOvers);
                partnership.Text = string.Format("Partnership: {0}", response.Partnership);
                lastWkt.Text =  string.Format("Last Wkt: {0}", response.LastWicket);
            }

        }

        /// <summary>
        /// Moves the blocking Process.Data call off the UI thread and resumes on the UI context, so
        /// GetData can update views.
        /// </summary>
        private async System.Threading.Tasks.Task<string> processCall(int v, string v1)
        {
            string result = await System.Threading.Tasks.Task.Run(() => RailApp.Helpers.Process.Data(v, v1)).ConfigureAwait(true);
            return result;
        }

        /// <summary>
        /// An empty message still shows the error view and hides the score, but keeps the previous
        /// error text.
        /// </summary>
        void ShowErrorText(string errorMessageText)
        {
            errorMessage.Visibility = ViewStates.Visible;
            container1.Visibility = ViewStates.Gone;
            if (!TextUtils.IsEmpty(errorMessageText))
            {
                errorMessage.Text = errorMessageText;
            }
        }

        /// <summary>
        /// Clears existing items so only the launch item shows, labels its action view Score, and
        /// on tap opens ScoreCardFragment with the same arguments bundle. The base call runs after
        /// the menu is built.
        /// </summary>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater menuInflater)
        {
            
            menu.Clear();
            menuInflater.Inflate(Resource.Menu.launchmenu, menu);
            var launchItem = menu.FindItem(Resource.Id.action_launch);
            TextView launchtext = (TextView)launchItem.ActionView.FindViewById(Resource.Id.hint);
            launchtext.Text = "Score";
            launchItem.ActionView.Click += (object sender, EventArgs args) =>
            {
                MainActivity.bringFragment(MainActivity.Current, ScoreCardFragment.newInstance(bundle),true);
            };
            base.OnCreateOptionsMenu(menu, menuInflater);
        }
    }
}
