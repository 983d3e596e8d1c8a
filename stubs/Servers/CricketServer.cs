/*
 * Stand-in for the cricket and movie backend (cric_siteurlValue = http://cric.raillinks.example/api/):
 * getcricketnews, getlivescore, getscorecard, geturlcontent, filtermovie, nowplaying, moviedetails, computed from
 * the data set's matches (innings with batsmen and bowlers) and movies (with cast).
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Servers
{
	public class CricketServer
	{
		public const string HostName = "cric.raillinks.example";
		const string Root = "http://cric.raillinks.example";
		readonly DataSet data;
		public CricketServer(DataSet data) { this.data = data; }

		static string Json(object value) => JsonConvert.SerializeObject(value, Formatting.None);
		static Response Fail(string message) => Response.Json(Json(new { Status = false, Message = message }));

		public Task<Response> Handle(Request r)
		{
			string endpoint = r.Path.StartsWith("/api/", StringComparison.OrdinalIgnoreCase) ? r.Path.Substring(5).Trim('/').ToLowerInvariant() : "";
			int.TryParse(r.Q("matchId"), out int matchId);
			Response response = endpoint switch
			{
				"getcricketnews" => Response.Json(News()),
				"getlivescore" => LiveScore(matchId),
				"getscorecard" => ScoreCard(matchId),
				"geturlcontent" => UrlContent(r.Q("Url")),
				"filtermovie" => Movies(r.Field("Query"), false),
				"nowplaying" => Movies(r.Field("Query"), true),
				"moviedetails" => MovieDetails(r.Field("MovieId")),
				_ => r.Path.StartsWith("/images/") ? Response.Text("image " + r.Path, "text/plain") : null,
			};
			return Task.FromResult(response);
		}

		// ---------------- cricket ----------------

		static int Runs(Innings i) => i.Batsmen.Sum(b => (int)b[2]) + i.Extras;
		static int Wickets(Innings i) => i.Batsmen.Count(b => !((string)b[1]).Equals("not out", StringComparison.OrdinalIgnoreCase));
		/// <summary>Overs bowled, in cricket notation (6.3 = six overs and three balls), summed by balls.</summary>
		static string Overs(Innings i)
		{
			int balls = i.Bowlers.Sum(b => { double o = (double)b[1]; return (int)o * 6 + (int)Math.Round((o - (int)o) * 10); });
			return (balls / 6) + (balls % 6 > 0 ? "." + balls % 6 : "");
		}
		static double OversValue(Innings i) { var o = Overs(i).Split('.'); return int.Parse(o[0]) + (o.Length > 1 ? int.Parse(o[1]) / 6.0 : 0); }
		static string Score(Innings i) => i == null ? "" : Runs(i) + "/" + Wickets(i) + " (" + Overs(i) + " ov)";
		static string TeamScore(Match m, string team) => string.Join(" & ", m.Innings.Where(i => i.Team == team).Select(i => Runs(i) + "/" + Wickets(i)));

		string News()
		{
			var feeds = new List<object>();
			foreach (var m in data.Matches.OrderByDescending(m => m.DayOffset))
			{
				var date = DataSet.Today.AddDays(m.DayOffset);
				feeds.Add(new
				{
					m.Id, Title = m.Team1 + " vs " + m.Team2 + ", " + m.Number, Content = m.Status, ImageURL = Root + "/images/match-" + m.Id + ".png",
					PublishDate = date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), MatchDate = date.ToString("dd MMM yyyy", CultureInfo.InvariantCulture),
					MatchNumber = m.Number, MatchPlace = m.Place, MatchStart = m.Start, MatchTime = m.Start + " IST",
					Score1 = TeamScore(m, m.Team1), Score2 = TeamScore(m, m.Team2), m.Status, m.Team1, m.Team2,
				});
			}
			int n = 0;
			foreach (var item in data.News.OrderByDescending(x => x.DayOffset))
			{
				n++;
				feeds.Add(new
				{
					Id = 0, item.Title, item.Content, ImageURL = Root + "/images/news-" + n + ".png", URL = Root + "/api/geturlcontent?Url=" + Uri.EscapeDataString(item.Title),
					PublishDate = DataSet.Today.AddDays(item.DayOffset).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
					MatchDate = "", MatchNumber = "", MatchPlace = "", MatchStart = "", MatchTime = "", Score1 = "", Score2 = "", Status = "", Team1 = "", Team2 = "",
				});
			}
			return Json(new { Message = "Success", Feeds = feeds });
		}

		static JObject Batsman(JArray b) => new JObject { ["Name"] = (string)b[0], ["V1"] = b[2].ToString(), ["V2"] = b[3].ToString(), ["V3"] = b[4].ToString(), ["V4"] = b[5].ToString() };
		static JObject Bowler(JArray b) => new JObject { ["Name"] = (string)b[0], ["V1"] = ((double)b[1]).ToString(CultureInfo.InvariantCulture), ["V2"] = b[2].ToString(), ["V3"] = b[3].ToString(), ["V4"] = b[4].ToString() };

		Response LiveScore(int matchId)
		{
			var m = data.Matches.FirstOrDefault(x => x.Id == matchId);
			if (m == null) return Fail("Match not found");
			var current = m.Innings.Last();
			var notOut = current.Batsmen.Where(b => ((string)b[1]).Equals("not out", StringComparison.OrdinalIgnoreCase)).ToList();
			var bowlers = current.Bowlers.OrderByDescending(b => (double)b[1]).ToList();
			var outs = current.Batsmen.Where(b => !notOut.Contains(b)).ToList();
			var empty = new JObject { ["Name"] = "", ["V1"] = "", ["V2"] = "", ["V3"] = "", ["V4"] = "" };
			double overs = OversValue(current);
			var result = new JObject
			{
				["Status"] = m.Status,
				["Team1"] = m.Team1,
				["Team2"] = m.Team2,
				["Score1"] = string.Join(" & ", m.Innings.Where(i => i.Team == m.Team1).Select(Score)),
				["Score2"] = string.Join(" & ", m.Innings.Where(i => i.Team == m.Team2).Select(Score)),
				["CurrentRunRate"] = overs > 0 ? (Runs(current) / overs).ToString("0.00", CultureInfo.InvariantCulture) : "0.00",
				["StrikeBatsman"] = notOut.Count > 0 ? Batsman(notOut[0]) : empty,
				["NonStrikeBatsman"] = notOut.Count > 1 ? Batsman(notOut[1]) : empty,
				["StrikeBowler"] = bowlers.Count > 0 ? Bowler(bowlers[0]) : empty,
				["NonStrikeBowler"] = bowlers.Count > 1 ? Bowler(bowlers[1]) : empty,
				["LastWicket"] = outs.Count > 0 ? (string)outs.Last()[0] + " " + outs.Last()[2] + " (" + outs.Last()[3] + ") " + (string)outs.Last()[1] : "",
				["Partnership"] = notOut.Count > 1 ? (notOut.Sum(b => (int)b[2])) + " (" + notOut.Sum(b => (int)b[3]) + ")" : "",
				["PreviousOvers"] = current.Fow,
			};
			return Response.Json(Json(result));
		}

		Response ScoreCard(int matchId)
		{
			var m = data.Matches.FirstOrDefault(x => x.Id == matchId);
			if (m == null) return Fail("Match not found");
			var card = new JObject { ["Status"] = m.Status };
			for (int n = 1; n <= 4; n++)
			{
				var inn = m.Innings.Count >= n ? m.Innings[n - 1] : null;
				card["Team" + n] = inn?.Team ?? "";
				card["Score" + n] = Score(inn);
				// An innings not played yet is null (the app shows the Next button only when Batsman3 is set).
				card["Batsman" + n] = inn == null ? JValue.CreateNull() : new JArray(inn.Batsmen.Select(b => new JObject
				{
					["Name"] = (string)b[0], ["V1"] = (string)b[1], ["V2"] = b[2].ToString(), ["V3"] = b[3].ToString(), ["V4"] = b[4].ToString(), ["V5"] = b[5].ToString(),
					["V6"] = (int)b[3] > 0 ? ((int)b[2] * 100.0 / (int)b[3]).ToString("0.00", CultureInfo.InvariantCulture) : "0.00", ["V7"] = "",
				}));
				// BowlerN holds the bowling of team N, i.e. the figures in the other side's innings (1↔2, 3↔4).
				int other = n % 2 == 1 ? n + 1 : n - 1;
				var against = m.Innings.Count >= other ? m.Innings[other - 1] : null;
				card["Bowler" + n] = new JArray((against?.Bowlers ?? new List<JArray>()).Select(b => new JObject
				{
					["Name"] = (string)b[0], ["V1"] = ((double)b[1]).ToString(CultureInfo.InvariantCulture), ["V2"] = b[2].ToString(), ["V3"] = b[3].ToString(), ["V4"] = b[4].ToString(),
					["V5"] = "0", ["V6"] = "0", ["V7"] = (double)b[1] > 0 ? ((int)b[3] / (double)b[1]).ToString("0.00", CultureInfo.InvariantCulture) : "0.00",
				}));
				card["Extras" + n] = inn != null ? inn.Extras.ToString() : "";
				card["FOW" + n] = inn?.Fow ?? "";
				card["DNB" + n] = inn?.Dnb ?? "";
			}
			return Response.Json(Json(card));
		}

		Response UrlContent(string url)
		{
			var match = data.News.FirstOrDefault(n => url.Contains(Uri.EscapeDataString(n.Title)) || url.Contains(n.Title));
			return Response.Html(Html.Page(match?.Title ?? "News", "<h1>" + Html.E(match?.Title ?? url) + "</h1><p>" + Html.E(match?.Content ?? "") + "</p>"));
		}

		// ---------------- movies ----------------

		object MovieRow(Movie m) => new
		{
			id = m.Id, title = m.Title, poster_path = Root + "/images/movie-" + m.Id + "-poster.jpg", backdrop_path = Root + "/images/movie-" + m.Id + "-backdrop.jpg",
			overview = m.Overview, vote_average = m.Vote, genrename = m.Genre, original_language = m.Language,
			release_date = DataSet.Today.AddDays(m.DayOffset).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
		};

		Response Movies(string query, bool nowPlaying)
		{
			query = (query ?? "").Trim();
			var found = data.Movies.Where(m => nowPlaying ? m.NowPlaying && (query.Length == 0 || m.Title.IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0)
				: query.Length > 0 && (m.Title.IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0 || m.Cast.Any(c => c.IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0)))
				.OrderBy(m => m.DayOffset > 0).ThenByDescending(m => m.Vote).Select(MovieRow).ToList();
			// No match is an empty list (the screens show no suggestions), not a failure.
			return Response.Json(Json(new { Message = found.Count == 0 ? (query.Length == 0 ? "No movies playing now" : "No movie found for " + query) : "Success", results = found }));
		}

		Response MovieDetails(string idText)
		{
			int.TryParse(idText, out int id);
			var m = data.Movies.FirstOrDefault(x => x.Id == id);
			if (m == null) return Fail("Movie not found");
			return Response.Json(Json(new
			{
				Message = "Success",
				data = new[] { new { id = m.Id, title = m.Title, runtime = m.Runtime, casts = new { cast = m.Cast.Select((c, i) => new { name = c, Profile_path = Root + "/images/cast-" + m.Id + "-" + (i + 1) + ".jpg" }) } } },
			}));
		}
	}
}
