/*
 * Reply models of the entertainment screens: the cricket feed, live score and scorecard (modes
 * 176-178), the movie list and details (modes 243-245), the game tiles and the social posts.
 * Member names follow the JSON the backend sends, so some are lower case.
 */
using System.Collections.Generic;
using RailApp.Droid.Fragments.Sports;

namespace RailApp.Services
{
    /// <summary>
    /// The getcricketnews reply; without Feeds, Message tells why.
    /// </summary>
    public class FeedRootObject
    {
        public string Message { get; set; }
        public List<Feed> Feeds { get; set; }
    }

    /// <summary>
    /// A news item, or a match card when Id is not 0 (Id is the match id of the score calls).
    /// </summary>
    public class Feed
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
        public string ImageURL { get; set; }
        public string URL { get; set; }
        public string PublishDate { get; set; }
        public string MatchDate { get; set; }
        public string MatchNumber { get; set; }
        public string MatchPlace { get; set; }
        public string MatchStart { get; set; }
        public string MatchTime { get; set; }
        public string Score1 { get; set; }
        public string Score2 { get; set; }
        public string Status { get; set; }
        public string Team1 { get; set; }
        public string Team2 { get; set; }
    }

    /// <summary>
    /// The getlivescore reply. Status is the title text of the match state.
    /// </summary>
    public class ScoreRootObject
    {
        public string Status { get; set; }
        public string Team1 { get; set; }
        public string Team2 { get; set; }
        public string Score1 { get; set; }
        public string Score2 { get; set; }
        public string CurrentRunRate { get; set; }
        public ScoreBatsman StrikeBatsman { get; set; }
        public ScoreBatsman NonStrikeBatsman { get; set; }
        public ScoreBatsman StrikeBowler { get; set; }
        public ScoreBatsman NonStrikeBowler { get; set; }
        public string LastWicket { get; set; }
        public string Partnership { get; set; }
        public string PreviousOvers { get; set; }
    }

    /// <summary>
    /// The getscorecard reply, numbered by innings: Batsman1 and Bowler2 are the first innings,
    /// and innings 3 and 4 stay null until they are played.
    /// </summary>
    public class FullScoreRootObject
    {
        public string Status { get; set; }
        public string Team1 { get; set; }
        public string Team2 { get; set; }
        public string Team3 { get; set; }
        public string Team4 { get; set; }
        public string Score1 { get; set; }
        public string Score2 { get; set; }
        public string Score3 { get; set; }
        public string Score4 { get; set; }
        public List<ScoreBatsman> Batsman1 { get; set; }
        public List<ScoreBatsman> Batsman2 { get; set; }
        public List<ScoreBatsman> Batsman3 { get; set; }
        public List<ScoreBatsman> Batsman4 { get; set; }
        public List<ScoreBatsman> Bowler1 { get; set; }
        public List<ScoreBatsman> Bowler2 { get; set; }
        public List<ScoreBatsman> Bowler3 { get; set; }
        public List<ScoreBatsman> Bowler4 { get; set; }
        public string Extras1 { get; set; }
        public string Extras2 { get; set; }
        public string Extras3 { get; set; }
        public string Extras4 { get; set; }
        public string FOW1 { get; set; }
        public string FOW2 { get; set; }
        public string FOW3 { get; set; }
        public string FOW4 { get; set; }
        public string DNB1 { get; set; }
        public string DNB2 { get; set; }
        public string DNB3 { get; set; }
        public string DNB4 { get; set; }
    }

    /// <summary>
    /// A batsman or bowler line (Name and the figures V1 to V7) in the score replies, and a row of
    /// the scorecard list. Rows of type FIFTH carry scoreCardModel and team instead of figures.
    /// </summary>
    public class ScoreBatsman
    {
        public string Name { get; set; }
        public string V1 { get; set; }
        public string V2 { get; set; }
        public string V3 { get; set; }
        public string V4 { get; set; }
        public string V5 { get; set; }
        public string V6 { get; set; }
        public string V7 { get; set; }
        public ScoreCardViewTypes scoreCardViewTypes { get; set; }
        public Team team { get; set; }
        public FullScoreRootObject scoreCardModel { get; set; }
    }

    /// <summary>
    /// The innings a scorecard page shows.
    /// </summary>
    public enum Team
    {
        ONE,
        TWO,
        THREE,
        FOUR
    }

    /// <summary>
    /// The filtermovie and nowplaying replies; without results, Message tells why.
    /// </summary>
    public class VideoObject
    {
        public string Message { get; set; }
        public List<results> results { get; set; }
    }

    public class results
    {
        public int id { get; set; }
        public string title { get; set; }
        public string poster_path { get; set; }
        public string backdrop_path { get; set; }
        public string overview { get; set; }
        public double vote_average { get; set; }
        public string genrename { get; set; }
        public string original_language { get; set; }
        public string release_date { get; set; }
    }

    /// <summary>
    /// The moviedetails reply; the screens read element 0 of data.
    /// </summary>
    public class MovieDeailObject
    {
        public List<MovieDetailData> data { get; set; }
    }

    public class MovieDetailData
    {
        /// <summary>
        /// Minutes.
        /// </summary>
        public int runtime { get; set; }
        public MovieCastList casts { get; set; }
    }

    public class MovieCastList
    {
        public List<Cast> cast { get; set; }
    }

    public class Cast
    {
        public string name { get; set; }
        public string Profile_path { get; set; }
    }

    /// <summary>
    /// A game tile; Name is its text and the title of the game page.
    /// </summary>
    public class GameObject
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// A gettwitters post; Url opens in the web page screen, with Activated as its isSELROVEX.
    /// </summary>
    public class SocialRootObject
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string ImageUrl { get; set; }
        public string Url { get; set; }
        public bool Activated { get; set; }
    }
}
