/*
 * Stand-in for the app's own backend (http://api.raillinks.example, siteUrlValue = /api/rail3x/): the sync
 * (mainsync, checksync and the counter endpoints geturls/getrailwaymode/getrailwayinfo/getstations/gettrains/
 * getmetros), updatetoken, the form posts by mode= (page-parsing modes handed to the app's own parser RailApi, as
 * the real backend does; the others computed here), the path endpoints (PNR, feedback, trip routes, photos,
 * notifications, posts, versions, games) and the site's pages (Games, refund rules, meal menu, posts).
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Servers
{
	public partial class Backend
	{
		public const string HostName = "api.raillinks.example";
		public const string SiteRoot = "http://api.raillinks.example";
		public const string ApiBase = SiteRoot + "/api/rail3x/";
		const string ApiPath = "/api/rail3x/";

		readonly DataSet data;
		readonly Rail rail;
		/// <summary>Push tokens by device (updatetoken).</summary>
		public ConcurrentDictionary<string, string> Tokens { get; } = new ConcurrentDictionary<string, string>();
		/// <summary>PNRs each device follows (updatepnr adds, deletepnr removes).</summary>
		public ConcurrentDictionary<string, HashSet<string>> DevicePnrs { get; } = new ConcurrentDictionary<string, HashSet<string>>();
		/// <summary>Feedback thread by device: (message, time, from admin).</summary>
		readonly ConcurrentDictionary<string, List<(string Message, DateTime When, bool Admin)>> feedback = new ConcurrentDictionary<string, List<(string, DateTime, bool)>>();
		readonly ConcurrentDictionary<string, int> ratings = new ConcurrentDictionary<string, int>();

		/// <summary>Form modes whose parser is the app's RailApi (the backend hands the fields to it).</summary>
		static readonly HashSet<string> RailApiModes = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			"pnrstatus", "fareenq", "seatavailability", "stationstatus", "livestatus", "livestatus_trainroute", "livestatus_currentroute",
			"canceledtrain", "rescheduled", "diverted", "filtertrain", "filter_trainname", "train_seat", "coachlocator", "platform_locator",
			"findingroute", "platform", "refundcalculator", "check", "get_version",
		};

		public Backend(DataSet data) { this.data = data; rail = new Rail(data); }

		static string Json(object value) => JsonConvert.SerializeObject(value, Formatting.None);
		/// <summary>Reply stamps are Indian time, as the railway backend writes them.</summary>
		static DateTime Ist => DateTime.UtcNow.AddMinutes(330);
		static string SyncDate => Ist.ToString("dd-MM-yyyy HH:mm:ss", CultureInfo.InvariantCulture);
		static string Envelope(bool status, string message, object payload = null)
			=> Json(new { Status = status, Message = message, Data = payload, SyncDate });

		public async Task<Response> Handle(Request r)
		{
			string path = r.Path;
			if (path.StartsWith(ApiPath, StringComparison.OrdinalIgnoreCase))
			{
				string endpoint = path.Substring(ApiPath.Length).Trim('/').ToLowerInvariant();
				if (endpoint.Length == 0)
				{
					return Response.Json(await FormPost(r));
				}
				return Endpoint(endpoint, r);
			}
			return Pages(r);
		}

		JObject Body(Request r)
		{
			try { return string.IsNullOrWhiteSpace(r.Body) ? new JObject() : JObject.Parse(r.Body); }
			catch (JsonException) { return new JObject(); }
		}

		static string S(JObject o, string key) => o.Properties().FirstOrDefault(p => p.Name.Equals(key, StringComparison.OrdinalIgnoreCase))?.Value?.ToString() ?? "";

		/// <summary>The device's last sync date from a RequestWrapper (MinValue when absent: everything is newer).</summary>
		static DateTime SyncDateOf(JObject o)
		{
			string text = S(o, "SyncDate");
			if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d)) return d;
			if (DateTime.TryParseExact(text, new[] { "dd-MM-yyyy HH:mm:ss", "yyyy-MM-dd HH:mm:ss.fff", "yyyy-MM-dd HH:mm:ss" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out d)) return d;
			return DateTime.MinValue;
		}

		Response Endpoint(string endpoint, Request r)
		{
			var body = Body(r);
			string device = S(body, "DeviceId");
			switch (endpoint)
			{
				case "mainsync": return Response.Json(MainSync());
				case "checksync": return Response.Json(CheckSync(body));
				case "geturls":
				case "getrailwaymode":
				case "getrailwayinfo":
				case "getstations":
				case "gettrains":
				case "getmetros":
				{
					var since = SyncDateOf(body);
					var records = Records(endpoint).Where(x => (DateTime)x["DateUpdated"] > since).ToList();
					return Response.Json(Json(records));
				}
				case "gettraingroup":
					return Response.Json(Json(Records(endpoint)));
				case "updatetoken":
				{
					string token = S(body, "DeviceToken");
					if (token.Length == 0) token = S(body, "Token");
					if (device.Length == 0 || token.Length == 0) return Response.Json(Envelope(false, "DeviceId and token are required"));
					Tokens[device] = token;
					return Response.Json(Envelope(true, "Success"));
				}
				case "deletepnr":
				case "updatepnr":
				{
					var pnrs = S(body, "PNR").Split('^', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Trim()).ToList();
					if (pnrs.Count == 0) return Response.Json(Envelope(false, "PNR is required"));
					var set = DevicePnrs.GetOrAdd(device, _ => new HashSet<string>());
					lock (set)
					{
						foreach (var p in pnrs)
						{
							if (endpoint == "deletepnr") set.Remove(p); else set.Add(p);
						}
					}
					return Response.Json(Envelope(true, endpoint == "deletepnr" ? "PNR deleted" : "PNR saved", pnrs));
				}
				case "getfeedback": return Response.Json(GetFeedback(device));
				case "updatefeedback": return Response.Json(UpdateFeedback(device, S(body, "Message"), S(body, "Rating")));
				case "gettriproute": return Response.Json(TripRoute(r.Field("FromStation"), r.Field("ToStation")));
				case "triproutesearch": return Response.Json(TripRouteSearch(r.Field("FromStation")));
				case "instagramlatlong": return Response.Json(Photos(r.Field("Latitude"), r.Field("Longitude"), r.Field("Counter")));
				case "getnotifications": return Response.Json(Notifications(body));
				case "getsocials": return Response.Json(Socials());
				case "gettwitters": return Response.Json(Twitters());
				case "getversions": return Response.Json(Json(data.Versions.Select(v => new { VersionNum = v.Version, v.WhatNew, Activated = true })));
				case "getgames": return Response.Json(Json(data.Games.Select(g => new { Name = g, Url = SiteRoot + "/Games/" + g + "/index.html", Activated = true })));
				case "captcha": return Response.Json(Json(new { Status = true, Value = (DataSet.Hash(device + DataSet.Today) % 90000 + 10000).ToString() }));
				default: return Response.NotFound(endpoint);
			}
		}

		// ---------------- sync ----------------

		string MainSync()
		{
			var settings = new JObject();
			foreach (var kv in data.Settings) settings[kv.Key] = kv.Value;
			var sync = new JObject
			{
				["Url"] = ApiBase,
				["Response"] = JObject.FromObject(new
				{
					UrlCounter = "geturls",
					ModeCounter = "getrailwaymode",
					InfoCounter = "getrailwayinfo",
					StationCounter = "getstations",
					TrainCounter = "gettrains",
					MetroCounter = "getmetros",
					Timeout = int.Parse(data.Settings.TryGetValue("GlobalTimeout", out var t) ? t : "30"),
				}),
				["ServerDate"] = Ist.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture),
			};
			return Json(new JObject
			{
				["Status"] = true,
				["Message"] = "Success",
				["Data"] = new JObject { ["Settings"] = settings, ["Sync"] = sync },
				["SyncDate"] = SyncDate,
			});
		}

		/// <summary>WithUpdate "1" when the device's data is older than the data set's, else "0".</summary>
		string CheckSync(JObject body)
		{
			bool stale = SyncDateOf(body) < data.LatestUpdate;
			return Json(new
			{
				Status = true,
				Message = "Success",
				Data = new { WithUpdate = stale ? "1" : "0", WithMode = data.Settings.TryGetValue("WithMode", out var m) ? m : "0" },
				SyncDate,
			});
		}

		// ---------------- feedback ----------------

		List<(string Message, DateTime When, bool Admin)> Thread(string device)
			=> feedback.GetOrAdd(device ?? "", _ => new List<(string, DateTime, bool)> { (data.Feedback.Welcome, DataSet.Now.AddDays(-1), true) });

		string GetFeedback(string device)
		{
			var thread = Thread(device);
			lock (thread)
			{
				return Json(new
				{
					Rating = ratings.TryGetValue(device ?? "", out var rating) ? rating : data.Feedback.Rating,
					FeedbackDetail = thread.Select(m => new { m.Message, DateDisplayed = m.When.ToString("dd MMM yyyy, hh:mm tt", CultureInfo.InvariantCulture), IsAdmin = m.Admin }).ToList(),
				});
			}
		}

		/// <summary>Stores the device's message and rating and adds the support desk's reply; answers true/false.</summary>
		string UpdateFeedback(string device, string message, string ratingText)
		{
			if (string.IsNullOrWhiteSpace(message)) return "false";
			int.TryParse(ratingText, out int rating);
			var thread = Thread(device);
			lock (thread)
			{
				var now = DataSet.Now;
				thread.Add((message.Trim(), now, false));
				string reply = data.Feedback.Reply + (rating >= 4 ? " Glad you like the app (" + rating + "/5)." : rating > 0 ? " We are sorry about your " + rating + "/5 experience and will look into it." : "");
				thread.Add((reply, now.AddSeconds(1), true));
			}
			if (rating > 0) ratings[device ?? ""] = rating;
			return "true";
		}

		// ---------------- trip planner, photos, posts ----------------

		StationInfo FindStation(string text)
		{
			text = (text ?? "").Trim();
			if (text.Contains("-")) text = text.Substring(text.LastIndexOf('-') + 1).Trim();
			return data.Station(text) ?? data.Stations.FirstOrDefault(s => s.Name.Equals(text, StringComparison.OrdinalIgnoreCase))
				?? data.Stations.FirstOrDefault(s => text.Length > 2 && s.Name.StartsWith(text, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>Ways to travel between two stations: the fastest and cheapest trains, by road and by bus.</summary>
		string TripRoute(string fromText, string toText)
		{
			var from = FindStation(fromText);
			var to = FindStation(toText);
			if (from == null || to == null || from == to) return Envelope(false, "Please choose two different stations");
			double road = DataSet.Km(from.Lat, from.Lon, to.Lat, to.Lon) * 1.25;
			var options = new List<object>();
			var trains = data.TrainsBetween(from.Code, to.Code).ToList();
			foreach (var t in trains.OrderBy(t => TravelMinutes(t, from.Code, to.Code)).Take(2))
			{
				string cls = t.Classes.Last();
				options.Add(new { FromStation = from.Name, ToStation = to.Name, RouteHours = Hours(TravelMinutes(t, from.Code, to.Code)), RoutePrice = "Rs " + rail.FareTotal(t, from.Code, to.Code, cls), Mode = "Train " + t.No + " " + t.Name + " (" + cls + ")" });
			}
			options.Add(new { FromStation = from.Name, ToStation = to.Name, RouteHours = Hours(road / 55 * 60), RoutePrice = "Rs " + (int)(road * 12), Mode = "Cab" });
			options.Add(new { FromStation = from.Name, ToStation = to.Name, RouteHours = Hours(road / 45 * 60), RoutePrice = "Rs " + (int)(road * 1.6), Mode = "Bus" });
			if (road > 400) options.Add(new { FromStation = from.Name, ToStation = to.Name, RouteHours = Hours(road / 600 * 60 + 150), RoutePrice = "Rs " + (int)(2500 + road * 3), Mode = "Flight" });
			else options.Add(new { FromStation = from.Name, ToStation = to.Name, RouteHours = Hours(road / 70 * 60), RoutePrice = "Rs " + (int)(road * 7), Mode = "Self drive" });
			string text = trains.Count > 0 ? trains.Count + " direct train(s) from " + from.Name + " to " + to.Name : "No direct train from " + from.Name + " to " + to.Name + "; by road " + (int)road + " km";
			return Json(new[] { new { RouteText = text, TravelRouteDetail = options } });
		}

		static int TravelMinutes(TrainInfo t, string from, string to)
		{
			var (_, dep) = Rail.Scheduled(t.StopAt(from), DataSet.Today);
			var (arr, _) = Rail.Scheduled(t.StopAt(to), DataSet.Today);
			return (int)(arr.Value - dep.Value).TotalMinutes;
		}

		static string Hours(double minutes) => ((int)minutes / 60) + "h " + ((int)minutes % 60) + "m";

		string TripRouteSearch(string text)
		{
			text = (text ?? "").Trim();
			var found = data.Stations.Where(s => text.Length > 0 && (s.Name.StartsWith(text, StringComparison.OrdinalIgnoreCase) || s.Code.StartsWith(text, StringComparison.OrdinalIgnoreCase)))
				.Select(s => new { Station = s.Name + " - " + s.Code });
			return Json(found);
		}

		/// <summary>Photos within 25 km of the point, nearest first, 10 a page (Counter = page).</summary>
		string Photos(string latText, string lonText, string counter)
		{
			if (!double.TryParse(latText, NumberStyles.Float, CultureInfo.InvariantCulture, out double lat) && !double.TryParse(latText, out lat)
				|| !double.TryParse(lonText, NumberStyles.Float, CultureInfo.InvariantCulture, out double lon) && !double.TryParse(lonText, out lon))
			{
				return Json(new { Message = "Location is required", data = new { edge_location_to_media = new object[0] } });
			}
			int.TryParse(counter, out int page);
			var near = data.Photos.Select(p => (p, km: DataSet.Km(lat, lon, p.Lat, p.Lon))).Where(x => x.km <= 25).OrderBy(x => x.km).Skip(page * 10).Take(10)
				.Select(x => new { thumbnail_src = SiteRoot + "/photos/" + x.p.File + "-thumb.jpg", display_url = SiteRoot + "/photos/" + x.p.File + ".jpg", displaytext = x.p.Caption, distance = Math.Round(x.km, 1) }).ToList();
			return Json(new { Message = near.Count > 0 ? "Success" : "No photos near this place", data = new { edge_location_to_media = near } });
		}

		string Notifications(JObject body)
		{
			var since = SyncDateOf(body);
			var list = data.Notifications.Select(n => new
			{
				n.Id, Activated = true, DateTime = DataSet.Today.AddDays(n.DayOffset).AddHours(9).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture), Deleted = false,
				ImagePath = SiteRoot + "/images/" + n.Page + ".png", n.Message, Page = n.Page, PushTime = DataSet.Today.AddDays(n.DayOffset).AddHours(9).ToString("dd-MM-yyyy HH:mm", CultureInfo.InvariantCulture),
				n.Type, Url = SiteRoot + "/posts/" + n.Page, txt = n.Message, img = SiteRoot + "/images/" + n.Page + ".png", When = DataSet.Today.AddDays(n.DayOffset),
			}).Where(n => n.When > since).Select(n => new { n.Id, n.Activated, n.DateTime, n.Deleted, n.ImagePath, n.Message, n.Page, n.PushTime, n.Type, n.Url, n.txt, n.img });
			return Json(list);
		}

		string Socials() => Json(new[]
		{
			new { Name = "Facebook", Url = "https://www.facebook.com/pg/exampletrainapp/posts/", ImageUrl = SiteRoot + "/images/facebook.png", Activated = true },
			new { Name = "Twitter", Url = "https://twitter.com/exampletrainapp", ImageUrl = SiteRoot + "/images/twitter.png", Activated = true },
		});

		string Twitters() => Json(data.Twitters.OrderByDescending(p => p.DayOffset).Select(p => new
		{
			p.Name, Description = p.Description + " (" + DataSet.Today.AddDays(p.DayOffset).ToString("dd MMM", CultureInfo.InvariantCulture) + ")",
			ImageUrl = SiteRoot + "/images/" + p.Page + ".png", Url = SiteRoot + "/posts/" + p.Page, Activated = true,
		}));

		// ---------------- site pages ----------------

		Response Pages(Request r)
		{
			var parts = r.Path.Trim('/').Split('/');
			if (parts.Length == 3 && parts[0].Equals("Games", StringComparison.OrdinalIgnoreCase) && parts[2].Equals("index.html", StringComparison.OrdinalIgnoreCase))
			{
				var game = data.Games.FirstOrDefault(g => g.Equals(parts[1], StringComparison.OrdinalIgnoreCase));
				if (game == null) return Response.NotFound(r.Path);
				return Response.Html(Html.Page(game, "<h1>" + Html.E(game) + "</h1><canvas id=\"game\" width=\"320\" height=\"480\"></canvas><p>Tap to play " + Html.E(game) + ".</p>"));
			}
			if (r.Path.Equals("/files/refund_rules/refund_rules.html", StringComparison.OrdinalIgnoreCase)) return Response.Html(RefundRules());
			if (r.Path.Equals("/files/meal_menu/meal_menu.html", StringComparison.OrdinalIgnoreCase)) return Response.Html(MealMenu());
			if (parts.Length == 2 && parts[0] == "posts")
			{
				var post = data.Twitters.FirstOrDefault(p => p.Page == parts[1]);
				var notice = data.Notifications.FirstOrDefault(n => n.Page == parts[1]);
				if (post == null && notice == null) return Response.NotFound(r.Path);
				string text = post?.Description ?? notice.Message;
				return Response.Html(Html.Page(post?.Name ?? notice.Type, "<h1>" + Html.E(post?.Name ?? notice.Type) + "</h1><p>" + Html.E(text) + "</p>"));
			}
			if (parts[0] == "images" || parts[0] == "photos" || r.Path.StartsWith("/files/menumeals/", StringComparison.OrdinalIgnoreCase))
			{
				// Pictures the data names (post images, photos, meal charts): a small drawing with the picture's name.
				return Response.Text("<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"320\" height=\"200\"><text x=\"10\" y=\"100\">" + Html.E(parts[parts.Length - 1]) + "</text></svg>", "image/svg+xml");
			}
			if (r.Path == "/" || r.Path == "/index.html") return Response.Html(Html.Page("RailLinks", "<h1>RailLinks</h1>"));
			return Response.NotFound(r.Path);
		}

		string RefundRules()
		{
			var rows = new StringBuilder("<table><tr><th>Class</th><th>More than 48 hours</th><th>48 to 12 hours</th><th>12 to 4 hours</th></tr>");
			foreach (var c in data.Classes)
			{
				int flat = c.Code switch { "1A" => 240, "EC" => 240, "2A" => 200, "3A" => 180, "CC" => 180, "SL" => 120, _ => 60 };
				rows.Append(Html.Row(c.Code + " - " + c.Name, "Rs " + flat, "25% of fare (min Rs " + flat + ")", "50% of fare (min Rs " + flat + ")"));
			}
			return Html.Page("Refund rules", "<h1>Refund rules</h1>" + rows + "</table><p>No refund once the chart is prepared for confirmed tickets.</p>");
		}

		string MealMenu()
		{
			var rows = new StringBuilder("<table><tr><th>Class</th><th>Catering charge</th></tr>");
			foreach (var c in data.Classes.Where(c => c.Catering > 0)) rows.Append(Html.Row(c.Code + " - " + c.Name, "Rs " + c.Catering));
			return Html.Page("Meal menu", "<h1>Meal menu</h1>" + rows + "</table><p>Breakfast, lunch, evening tea and dinner are served on Rajdhani and Shatabdi trains.</p>");
		}
	}
}
