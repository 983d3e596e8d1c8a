/*
 * Binds a mixed list of Feed items to two card layouts: a feed with a non-zero Id becomes a match
 * score card, and one with Id zero becomes a news card. GetItemViewType picks the type,
 * OnCreateViewHolder inflates the matching layout and caches its child views in a holder, and
 * OnBindViewHolder fills them and stores the item position in the card's Tag. The adapter itself
 * is the click listener for both cards. OnClick reads the Tag back and opens either the live score
 * screen, for matches that have started, or an HTML page for news. Binding and clicking work out
 * the start time the same way.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using Square.Picasso;
using Fragment = Android.Support.V4.App.Fragment;
using Newtonsoft.Json.Linq;
using System.ComponentModel;
using Android.Content;
using Android.OS;
using Android.App;
using DateTime = System.DateTime;
using RailApp.Helpers;
using RailApp.Services;
using Java.IO;
using RailApp.Droid.Fragments.Sports;

namespace RailApp.Droid.Fragments.Sports
{
    class SportsFragmentAdapter : Android.Support.V7.Widget.RecyclerView.Adapter, Android.Views.View.IOnClickListener
	{
        /// <summary>
        /// View type codes returned by GetItemViewType and matched again in OnCreateViewHolder.
        /// </summary>
        private const int NEWS_FEED = 0;
        private const int SCORE_FEED = 1;

        /// <summary>
        /// Kept by reference and never modified here. ItemCount and every lookup by position read
        /// it directly.
        /// </summary>
        private List<Feed> cric_data;
        private Context context;
        public SportsFragmentAdapter(Context context, List<Feed> cric_data)
        {
            this.context = context;
                this.cric_data = cric_data;

            
        }
        /// <summary>
        /// Holder for a score card. Its views are assigned through the initializer in
        /// OnCreateViewHolder, so none are looked up during binding.
        /// </summary>
        public class SportsScore : RecyclerView.ViewHolder
        {

            public View mainview { get; set; }
            public Android.Support.V7.Widget.CardView Container_Score { get; set; }
            public TextView Title { get; set; }
            public TextView MatchNumber { get; set; }
            public TextView TeamA { get; set; }
            public TextView TeamB { get; set; }
            public TextView TeamAScore { get; set; }
            public TextView TeamBScore { get; set; }
            public TextView ScoreProvider { get; set; }
            public TextView MatchDate { get; set; }
            public TextView MatchPlace { get; set; }
            public TextView MatchStart { get; set; }
            public ImageView GotoNext { get; set; }
            public ImageView UserImage { get; set; }
            public LinearLayout ScoreContainer { get; set; }
            public TextView ScoreScheduleText { get; set; }
            public SportsScore(View view) : base(view)
            {
                mainview = view;


            }
        }

        /// <summary>
        /// Holder for a news card, filled the same way as SportsScore.
        /// </summary>
        public class SportsNews : RecyclerView.ViewHolder
        {

            public View mainview { get; set; }
            public Android.Support.V7.Widget.CardView Container { get; set; }
            public TextView Title_News { get; set; }
            public TextView PublishData { get; set; }
            public ImageView UserImage_News { get; set; }
            public SportsNews(View view) : base(view)
            {
                mainview = view;


            }
        }

        public override int ItemCount
        {
            get { return cric_data.Count; }
        }

        /// <summary>
        /// Id is the only switch: any non-zero value gets the score layout, even for an item
        /// without scores.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            if (cric_data[position].Id != 0) { return SCORE_FEED; } else { return NEWS_FEED; }

        }

        public override void OnBindViewHolder(Android.Support.V7.Widget.RecyclerView.ViewHolder holder, int position)
        {
            // The holder's exact type decides which branch binds. OnCreateViewHolder fixed that
            // type from the view type of this same position.
            if (holder.GetType() == typeof(SportsScore))
            {

                var SportsScore = holder as SportsScore;
                // The time text is split on the literal IST and only the part before it is kept,
                // e.g. "7:30 PM IST" gives "7:30 PM". That part is joined to MatchDate, parsed
                // with the current culture, formatted and parsed back. A string that does not
                // parse throws here and stops binding.
                string[] data = new System.Text.RegularExpressions.Regex("IST").Split(cric_data[position].MatchTime);
                var a_data2 = DateTime.ParseExact(DateTime.Parse(cric_data[position].MatchDate + " " + data[0].ToString().Trim()).ToString("MM/dd/yyyy hh:mm:ss tt"), "MM/dd/yyyy hh:mm:ss tt", null);
               
                // A start time at or before now marks the match as started: the arrow shows.
                // OnClick opens live scores only in the same case.
                if (a_data2 <= DateTime.Now)
                {
                    SportsScore.GotoNext.Visibility = ViewStates.Visible;
                }
                else
                {
                    SportsScore.GotoNext.Visibility = ViewStates.Gone;
                }
               

                // When any image URL is present, the card shows the bundled Flag drawable; the URL
                // itself is not loaded.
                if (!string.IsNullOrEmpty(cric_data[position].ImageURL))
                {
                    Picasso.With(context).Load(Resource.Drawable.Flag).Into(SportsScore.UserImage);
                }
                SportsScore.Title.Text = cric_data[position].Title;
                SportsScore.MatchNumber.Text = cric_data[position].MatchNumber;


                // Scores are shown when Score1 is not empty. Otherwise the texts are cleared,
                // because recycled holders would keep an earlier item's values, and the row is
                // made Invisible so it still takes its space.
                if (!cric_data[position].Score1.Equals("") && !cric_data[position].Equals(""))
                {
                    SportsScore.ScoreContainer.Visibility = ViewStates.Visible;
                    SportsScore.TeamA.Text = cric_data[position].Team1;
                    SportsScore.TeamB.Text = cric_data[position].Team2;

                    SportsScore.TeamAScore.Text = cric_data[position].Score1;
                    SportsScore.TeamBScore.Text = cric_data[position].Score2;
                }
                else
                {
                    SportsScore.TeamA.Text = "";
                    SportsScore.TeamB.Text = "";

                    SportsScore.TeamAScore.Text = "";
                    SportsScore.TeamBScore.Text = "";
                    SportsScore.ScoreContainer.Visibility = ViewStates.Invisible;
                }

                // Status, MatchStart and Content each toggle their own view. Status and MatchStart
                // are hidden when empty, Content when null.
                if (!cric_data[position].Status.Equals(""))
                {
                    SportsScore.ScoreProvider.Visibility = ViewStates.Visible;
                    SportsScore.ScoreProvider.Text = cric_data[position].Status;
                }
                else
                {
                    SportsScore.ScoreProvider.Visibility = ViewStates.Gone;
                }


                if (cric_data[position].Content != null)
                {
                    SportsScore.ScoreScheduleText.Visibility = ViewStates.Visible;
                    SportsScore.ScoreScheduleText.Text = cric_data[position].Content;
                }
                else
                {
                    SportsScore.ScoreScheduleText.Visibility = ViewStates.Gone;
                }

                if (!cric_data[position].MatchStart.Equals(""))
                {
                    SportsScore.MatchStart.Visibility = ViewStates.Visible;
                    SportsScore.MatchStart.Text = cric_data[position].MatchStart;
                }
                else
                {
                    SportsScore.MatchStart.Visibility = ViewStates.Gone;
                }

                // MatchTime is shown whole here, including the IST suffix that was dropped for
                // parsing.
                SportsScore.MatchDate.Text = cric_data[position].MatchDate + " " + cric_data[position].MatchTime; ;
                SportsScore.MatchPlace.Text = cric_data[position].MatchPlace.Trim();

                // The position is boxed into a Java object so OnClick can find the item. Each
                // re-bind overwrites it, so a recycled card always points at its current item.
                SportsScore.Container_Score.Tag = (Java.Lang.Object)position;
                SportsScore.Container_Score.SetOnClickListener(this);
            }
            else if (holder.GetType() == typeof(SportsNews))
            {
                var SportsNews = holder as SportsNews;
                // News images load from the item's URL through Picasso. Without a URL, the image
                // view is removed from the layout so no stale picture stays.
                if (!string.IsNullOrEmpty(cric_data[position].ImageURL))
                {
                    SportsNews.UserImage_News.Visibility = ViewStates.Visible;
                    Picasso.With(context).Load(cric_data[position].ImageURL).Into(SportsNews.UserImage_News);
                }
                else
                {
                    SportsNews.UserImage_News.Visibility = ViewStates.Gone;

                }
                SportsNews.Title_News.Text = cric_data[position].Title;
                SportsNews.PublishData.Text = cric_data[position].PublishDate;

                SportsNews.Container.Tag = (Java.Lang.Object)position;
                SportsNews.Container.SetOnClickListener(this);
            }
        }

        /// <summary>
        /// GetItemViewType produces only NEWS_FEED and SCORE_FEED, so the final null return is
        /// reached only for some other type value.
        /// </summary>
        public override Android.Support.V7.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
          {
              if (viewType == NEWS_FEED)
              { 
                   // The parent is passed with attachToRoot false. The card gets the list's layout
                   // params, but the RecyclerView adds it itself.
                   var parentview_news = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.news_feed, parent, false);
                   Android.Support.V7.Widget.CardView Container_news = parentview_news.FindViewById<Android.Support.V7.Widget.CardView>(Resource.Id.card_view);
                   TextView Title_News = parentview_news.FindViewById<TextView>(Resource.Id.title);
                   TextView PublishData= parentview_news.FindViewById<TextView>(Resource.Id.PubDate);
                   ImageView UserImage_News = parentview_news.FindViewById<ImageView>(Resource.Id.UserImg);
                          
                   return new SportsNews(parentview_news)
                   {
                       Container = Container_news,
                       Title_News = Title_News,
                       PublishData = PublishData,
                       UserImage_News = UserImage_News,

                   };

          }else if(viewType == SCORE_FEED)
              {
                var parentview = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.score_feed, parent, false);
                Android.Support.V7.Widget.CardView Container_score = parentview.FindViewById<Android.Support.V7.Widget.CardView>(Resource.Id.cric_view);
                TextView Title = parentview.FindViewById<TextView>(Resource.Id.title);
                  TextView MatchNumber = parentview.FindViewById<TextView>(Resource.Id.MatchNumber);
                  TextView TeamA = parentview.FindViewById<TextView>(Resource.Id.TeamA);
                  TextView TeamB = parentview.FindViewById<TextView>(Resource.Id.TeamB);
                  TextView TeamAScore = parentview.FindViewById<TextView>(Resource.Id.ScoreTeamA);
                  TextView TeamBScore = parentview.FindViewById<TextView>(Resource.Id.ScoreTeamB);
                  TextView ScoreProvider = parentview.FindViewById<TextView>(Resource.Id.ScoreProvider);
                  TextView MatchDate = parentview.FindViewById<TextView>(Resource.Id.MatchDate);
                  TextView MatchPlace = parentview.FindViewById<TextView>(Resource.Id.MatchPlace);
                  ImageView UserImage = parentview.FindViewById<ImageView>(Resource.Id.UserImg);
                  TextView MatchStart = parentview.FindViewById<TextView>(Resource.Id.MatchStart);

                  ImageView GotoNext = parentview.FindViewById<ImageView>(Resource.Id.GotoNext);
                   LinearLayout ScoreContainer = parentview.FindViewById<LinearLayout>(Resource.Id.ScoreContainer);
                    TextView ScoreScheduleText = parentview.FindViewById<TextView>(Resource.Id.ScoreScheduleText);



                    return new SportsScore(parentview)
                  {
                      Container_Score = Container_score,
                      Title = Title,
                      MatchNumber = MatchNumber,
                      TeamA = TeamA,
                      TeamB = TeamB,
                      TeamAScore = TeamAScore,
                      TeamBScore = TeamBScore,
                      ScoreProvider = ScoreProvider,
                      MatchDate = MatchDate,
                      MatchPlace = MatchPlace,
                      UserImage = UserImage,
                      MatchStart = MatchStart,
                      GotoNext = GotoNext,
                      ScoreContainer = ScoreContainer,
                      ScoreScheduleText = ScoreScheduleText

                  };
              }

              return null;
          }



  /// <summary>
  /// Each card id routes to its own screen. Both cases use the Tag set during binding, so a click
  /// always refers to the item last bound into that card.
  /// </summary>
  public void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.cric_view:
                    // Repeats the start-time calculation from binding. Tapping a match that has
                    // not started does nothing.
                    string[] data = new System.Text.RegularExpressions.Regex("IST").Split(cric_data[Convert.ToInt32(v.Tag)].MatchTime);
                    var a_data2 = DateTime.ParseExact(DateTime.Parse(cric_data[Convert.ToInt32(v.Tag)].MatchDate + " " + data[0].ToString().Trim()).ToString("MM/dd/yyyy hh:mm:ss tt"), "MM/dd/yyyy hh:mm:ss tt", null);
                    if (a_data2 <= DateTime.Now)
                    {
                    // The whole Feed is passed as JSON under "feedData", the key the score screens
                    // deserialize.
                    string cricketDatasss = JsonConvert.SerializeObject(cric_data[Convert.ToInt32(v.Tag)]);
                   
                    var args = new Bundle();
                    args.PutString("feedData", cricketDatasss);
                    MainActivity.bringFragment(MainActivity.Current,LiveScoreFragment.newInstance(args), true);

                }
                    
                    break;
                    case Resource.Id.card_view:

                    // News items open in HtmlFragment with the item's URL and title. No Bundle is
                    // passed, only this request object.
                    HTML_RequestData data1 = new HTML_RequestData();
                    data1.URL = cric_data[Convert.ToInt32(v.Tag)].URL;
                    data1.Title = cric_data[Convert.ToInt32(v.Tag)].Title;
                    data1.isSELROVEX = true;

                    MainActivity.bringFragment(MainActivity.Current, HtmlFragment.newInstance(null, data1), true);
                    break;
            }
        }

       
    }
}
