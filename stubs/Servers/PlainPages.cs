/*
 * Stand-in for the plain web pages the app opens or probes: www.google.com (the connectivity probe), the booking
 * site www.selrovex.co.in (train search, login, complaint pages), the social pages (facebook, twitter), the speed
 * test pages, the store pages (play.google.com, apps.example with the version the app compares), and the places'
 * websites.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Servers
{
	public class PlainPages
	{
		public static readonly string[] Hosts =
		{
			"www.google.com", "google.com", "www.selrovex.co.in", "selrovex.co.in", "www.facebook.com", "m.facebook.com", "twitter.com", "mobile.twitter.com",
			"www.zpeed.in", "fast.com", "play.google.com", "apps.example", "places.example",
		};

		readonly DataSet data;
		public PlainPages(DataSet data) { this.data = data; }

		public Task<Response> Handle(Request r)
		{
			string host = r.Host.ToLowerInvariant();
			string path = r.Path;
			Response response;
			if (host.EndsWith("google.com") && host != "play.google.com")
			{
				response = Response.Html(Html.Page("Google", "<h1>Google</h1><form action=\"/search\"><input name=\"q\"></form>"));
			}
			else if (host.EndsWith("selrovex.co.in"))
			{
				response = Selrovex(path);
			}
			else if (host == "apps.example" || host == "play.google.com")
			{
				var v = data.Versions.Last();
				string changes = string.Concat(v.WhatNew.Split('.', StringSplitOptions.RemoveEmptyEntries).Select(c => "<div class=\"recent-change\">" + Html.E(c.Trim()) + "</div>"));
				response = Response.Html(Html.Page("RailLinks app", "<h1>RailLinks</h1><div itemprop=\"softwareVersion\"> " + Html.E(v.Version) + " </div><h2>What's new</h2>" + changes));
			}
			else if (host.Contains("facebook") || host.Contains("twitter"))
			{
				var posts = string.Concat(data.Twitters.OrderByDescending(p => p.DayOffset).Select(p => "<article><h3>" + Html.E(p.Name) + "</h3><p>" + Html.E(p.Description) + "</p></article>"));
				response = Response.Html(Html.Page(host.Contains("facebook") ? "Facebook" : "Twitter", "<h1>exampletrainapp</h1>" + posts));
			}
			else if (host == "www.zpeed.in" || host == "fast.com")
			{
				response = Response.Html(Html.Page("Speed test", "<h1>Internet speed</h1><div id=\"speed-value\">" + (40 + DataSet.Hash(DataSet.Now.ToString("yyyyMMddHHmm")) % 60) + "</div><div id=\"speed-units\">Mbps</div>"));
			}
			else
			{
				var place = data.Places.FirstOrDefault(p => p.Website.EndsWith(path));
				response = place == null ? Response.NotFound(path) : Response.Html(Html.Page(place.Name, "<h1>" + Html.E(place.Name) + "</h1><p>" + Html.E(place.Vicinity) + "</p><p>" + Html.E(place.Phone) + "</p>"));
			}
			return Task.FromResult(response);
		}

		Response Selrovex(string path)
		{
			string p = path.ToLowerInvariant();
			if (p.Contains("complaint")) return Response.Html(Html.Page("Rail complaint", "<h1>Register a complaint</h1><form><input id=\"pnr\"><textarea id=\"complaint\"></textarea><button>Submit</button></form>"));
			if (p.Contains("track")) return Response.Html(Html.Page("Track complaint", "<h1>Track your complaint</h1><form><input id=\"refno\"><button>Track</button></form>"));
			if (p.Contains("login")) return Response.Html(Html.Page("Login", "<h1>Login</h1><form><input id=\"userId\"><input id=\"pwd\" type=\"password\"><button>Sign in</button></form>"));
			if (p.EndsWith(".js")) return Response.Text("/* booking site script */", "application/javascript");
			if (p.Contains("trainbetweenstns")) return Response.Html(Html.Page("Trains between stations", "<h1>Book</h1><form id=\"passengerForm\"><input name=\"passengerName\"><input name=\"passengerAge\"></form>"));
			// The train search page: the stations of the data set as the booking form's choices.
			var options = string.Concat(data.Stations.Select(s => "<option value=\"" + s.Code + "\">" + Html.E(s.Name + " - " + s.Code) + "</option>"));
			return Response.Html(Html.Page("Book ticket", "<h1>Book your ticket</h1><form id=\"train-search\"><select id=\"origin\">" + options + "</select><select id=\"destination\">" + options + "</select><input id=\"jDate\" type=\"date\"><button>Search</button></form>"));
		}
	}
}
