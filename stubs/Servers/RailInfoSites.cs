/*
 * Stand-ins for the other railway information sites RailApi reads: indiarailinfo.com (train and station lists,
 * train pages with route, services and coach order, station departures/arrivals with platforms), erail.in (the
 * '^'/'~' train records and route records) and the seat host at the fixed IP 203.0.113.10 (AVL_Request). Pages are
 * shaped as RailApi's parsers read them and computed from the data set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Servers
{
	public class IndiaRailInfoSite
	{
		readonly DataSet data;
		public IndiaRailInfoSite(DataSet data) { this.data = data; }

		public Task<Response> Handle(Request r)
		{
			string path = r.Path;
			var parts = path.Trim('/').Split('/');
			Response response = null;
			if (path.StartsWith("/shtml/list.shtml", StringComparison.OrdinalIgnoreCase))
			{
				var q = r.RawQuery.Split('/');
				string what = q.Length > 1 ? Request.Decode(q[1]) : "";
				if (q[0].Equals("LappGetTrainList", StringComparison.OrdinalIgnoreCase)) response = TrainList(what);
				else if (q[0].Equals("LappGetStationList", StringComparison.OrdinalIgnoreCase)) response = StationList(what);
			}
			else if ((parts[0] == "departures" || parts[0] == "arrivals") && parts.Length > 1)
			{
				response = Board(parts[1], parts[0] == "departures", parts.Length > 2 && int.TryParse(parts[2], out int p) ? p : 0);
			}
			else if (parts[0] == "train" && parts.Length > 1)
			{
				response = TrainPage(parts[1], parts.Length > 3 ? parts[2] : null, parts.Length > 3 ? parts[3] : null);
			}
			else if (parts[0] == "search" && parts.Length > 3)
			{
				response = Search(parts[1], parts[3]);
			}
			else if (path == "/")
			{
				response = Response.Html(Html.Page("India Rail Info", "<h1>India Rail Info</h1>"));
			}
			return Task.FromResult(response);
		}

		Response TrainList(string q)
		{
			var body = new StringBuilder("<table>");
			foreach (var t in data.Trains.Where(t => q.Length > 0 && (t.No.StartsWith(q) || t.Name.IndexOf(q, StringComparison.OrdinalIgnoreCase) >= 0)))
			{
				body.Append("<tr class=\"rowM1\">" + "<td>" + t.No + "</td><td>" + t.No + "</td><td>" + Html.E(t.Name) + "</td></tr>");
			}
			return Response.Html(Html.Page("Trains", body.Append("</table>").ToString()));
		}

		Response StationList(string q)
		{
			var found = data.Stations.Where(s => q.Length > 0 && (s.Code.Equals(q, StringComparison.OrdinalIgnoreCase) || s.Name.IndexOf(q, StringComparison.OrdinalIgnoreCase) >= 0)).ToList();
			var body = new StringBuilder("<table class=\"dropdowntable\">");
			foreach (var s in found) body.Append("<tr class=\"rowM1\"><td>" + s.Code + "</td><td>" + s.Code + "</td><td>" + Html.E(s.Name) + "</td></tr>");
			return Response.Html(Html.Page("Stations", body.Append("</table>").ToString()));
		}

		/// <summary>Departures (or arrivals) at a station with the platform of each train, 50 a page.</summary>
		Response Board(string code, bool departures, int page)
		{
			var station = data.Station(code);
			if (station == null) return Html.ErrorPage("Station not found");
			var rows = data.Trains.Select(t => (t, s: t.StopAt(code))).Where(x => x.s != null && (departures ? !string.IsNullOrEmpty(x.s.Dep) : !string.IsNullOrEmpty(x.s.Arr)))
				.OrderBy(x => departures ? x.s.Dep : x.s.Arr).ToList();
			var body = new StringBuilder("<div class=\"listingcapsulehalf\"><h2>" + (departures ? "Departures" : "Arrivals") + " at " + Html.E(station.Name) + "</h2></div><table class=\"srhres\">");
			body.Append(Html.Row("Train", "Name", "From/To", "Time", "PF"));
			foreach (var (t, s) in rows.Skip(page * 50).Take(50))
			{
				body.Append(Html.Row(t.No, t.Name, t.Source.Code + "/" + t.Destination.Code, departures ? s.Dep : s.Arr, s.Platform));
			}
			body.Append("</table>");
			if (rows.Count > (page + 1) * 50) body.Append("<p>the next 50 Trains will appear below</p>");
			return Response.Html(Html.Page("Station board", body.ToString()));
		}

		/// <summary>
		/// A train's page: summary (travel time, distance, speed between the two stations when the address names them),
		/// services, coach order, run days and full route.
		/// </summary>
		Response TrainPage(string no, string src, string dst)
		{
			var t = data.Train(no);
			if (t == null) return Html.ErrorPage("Train not found");
			var a = (src != null ? t.StopAt(src) : null) ?? t.Source;
			var b = (dst != null ? t.StopAt(dst) : null) ?? t.Destination;
			if (t.IndexOf(b.Code) <= t.IndexOf(a.Code)) { a = t.Source; b = t.Destination; }
			const string gap = "&nbsp;&nbsp;&nbsp;&nbsp;";
			var coaches = new StringBuilder();
			int pos = 0;
			foreach (var c in t.Coaches) coaches.Append("<div><div>" + (++pos) + "</div><div>" + Html.E(c) + "</div></div>");
			string Mark(bool has) => has ? "&#10003;" : "&#10007;";
			string services = Mark(t.Pantry) + "Pantry Car&nbsp;" + Mark(t.Catering) + "On-board Catering&nbsp;" + Mark(true) + "E-Catering";
			var body = new StringBuilder("<div id=\"Div\"><div><h1>" + Html.E(t.No + " " + t.Name) + "</h1></div><div><p>" + Html.E(t.TypeName) + "</p></div><div><table>");
			body.Append("<tr><td>" + Html.E(t.Name) + "</td></tr><tr><td>" + Html.E(t.RunDaysText) + "</td></tr><tr><td><div class=\"rake\">" + coaches + "</div></td></tr>");
			body.Append("<tr><td>" + services + "</td></tr><tr><td>Classes: " + string.Join(" ", t.Classes) + "</td></tr><tr><td>Distance: " + t.Destination.Km + " km</td></tr>");
			body.Append("<tr><td><div>Coach Position</div><div>" + coaches + "</div></td></tr></table></div></div>");
			string days = string.Concat(new[] { 6, 0, 1, 2, 3, 4, 5 }.Select(i => "<td>" + (t.Runs[i] == '1' ? "SMTWTFS"[(i + 1) % 7].ToString() : "&#160;") + "</td>"));
			var (_, dep) = Rail.Scheduled(a, DataSet.Today);
			var (arr, _) = Rail.Scheduled(b, DataSet.Today);
			var travel = arr.Value - dep.Value;
			int km = b.Km - a.Km;
			string summary = "Travel time: " + (int)travel.TotalHours + "h " + travel.Minutes + "m" + gap + "Classes: " + string.Join(" ", t.Classes) + gap + "Distance: " + km + " km" + gap
				+ "Speed: " + (int)Math.Round(km / Math.Max(0.1, travel.TotalHours)) + " km/hr";
			int days2 = b.Day - a.Day;
			body.Append("<div class=\"listingcapsulehalf\"><table><tr><td>" + Html.E(t.No + " " + t.Name) + "</td></tr><tr><td>" + summary + "</td></tr><tr><td>Route</td></tr>");
			body.Append("<tr><td>Type: " + Html.E(t.TypeName) + "</td><td><a>" + a.Code + "/" + Html.E(data.StationName(a.Code)) + "</a><span>" + a.Dep + "</span><div>Platform#" + Html.E(a.Platform) + "</div></td><td><a>"
				+ b.Code + "/" + Html.E(data.StationName(b.Code)) + "</a><span>" + b.Arr + (days2 > 0 ? " +" + days2 : "") + "</span><div>Platform#" + Html.E(b.Platform) + "</div><table class=\"deparrgrid\"><tr>" + days + "</tr></table></td></tr></table></div>");
			body.Append("<table class=\"newschtable\">");
			int n = 0;
			foreach (var s in t.Route)
			{
				int halt = string.IsNullOrEmpty(s.Arr) || string.IsNullOrEmpty(s.Dep) ? 0 : (int)((TimeSpan.Parse(s.Dep) - TimeSpan.Parse(s.Arr) + TimeSpan.FromDays(1)).TotalMinutes % 1440);
				body.Append("<tr class=\"darkrow\">" + string.Concat(new object[] { ++n, "", s.Code, data.StationName(s.Code), "", "", s.Arr.Replace(':', '.'), t.DelayBase + " min",
					s.Dep.Replace(':', '.'), "", halt > 0 ? halt + "m" : "", s.Platform, s.Day, s.Km }.Select(c => "<td>" + Html.E(c) + "</td>")) + "</tr>");
			}
			body.Append("</table>");
			return Response.Html(Html.Page(t.No + " " + t.Name, body.ToString()));
		}

		Response Search(string from, string to)
		{
			var body = new StringBuilder("<table class=\"srhres\"><tr><th>Train</th></tr>");
			foreach (var t in data.TrainsBetween(from, to))
			{
				var a = t.StopAt(from);
				var b = t.StopAt(to);
				var cells = new string[19];
				for (int i = 0; i < cells.Length; i++) cells[i] = "<td></td>";
				cells[0] = "<td title=\"" + Html.E(t.Name) + "\">" + t.No + "</td>";
				cells[2] = "<td title=\"" + Html.E(t.TypeName) + "\">" + Html.E(t.Type) + "</td>";
				cells[4] = "<td title=\"" + Html.E(data.StationName(a.Code)) + " (" + a.Code + ")\">" + a.Code + "</td>";
				cells[6] = "<td>" + a.Dep + "</td>";
				cells[8] = "<td title=\"" + Html.E(data.StationName(b.Code)) + " (" + b.Code + ")\">" + b.Code + "</td>";
				cells[10] = "<td>" + b.Arr + "</td>";
				cells[17] = "<td>" + (b.Km - a.Km) + "</td>";
				body.Append("<tr>" + string.Concat(cells) + "</tr>");
			}
			return Response.Html(Html.Page("Search", body.Append("</table>").ToString()));
		}
	}

	public class ErailSite
	{
		readonly DataSet data;
		readonly Rail rail;
		public ErailSite(DataSet data) { this.data = data; rail = new Rail(data); }

		static readonly string[] ClassOrder = { "1A", "2A", "3A", "CC", "FC", "SL", "2S", "3E", "GEN", "EA", "EC", "EV", "" };

		public Task<Response> Handle(Request r)
		{
			string path = r.Path.ToLowerInvariant();
			Response response = null;
			if (path == "/rail/gettrains.aspx")
			{
				if (r.Q("TrainNo").Length > 0)
				{
					var t = data.Train(r.Q("TrainNo"));
					response = Response.Text(t == null ? "No direct trains found" : "~~~~~^" + Record(t, t.Source.Code, t.Destination.Code));
				}
				else
				{
					var trains = data.TrainsBetween(r.Q("Station_From"), r.Q("Station_To")).ToList();
					response = Response.Text(trains.Count == 0 ? "~~~~~No direct trains found" : "~~~~~" + string.Concat(trains.Select(t => "^" + Record(t, r.Q("Station_From"), r.Q("Station_To")))));
				}
			}
			else if (path == "/data.aspx" && r.Q("Action").Equals("TRAINROUTE", StringComparison.OrdinalIgnoreCase))
			{
				var t = data.Train(r.Q("Data1"));
				response = Response.Text(t == null ? "" : "~~" + string.Concat(t.Route.Select((s, i) =>
				{
					var st = data.Station(s.Code);
					int halt = string.IsNullOrEmpty(s.Arr) || string.IsNullOrEmpty(s.Dep) ? 0 : (int)((TimeSpan.Parse(s.Dep) - TimeSpan.Parse(s.Arr) + TimeSpan.FromDays(1)).TotalMinutes % 1440);
					var f = new string[16];
					f[0] = (i + 1).ToString(); f[1] = s.Code; f[2] = st?.Name ?? s.Code; f[3] = (s.Arr == "" ? "First" : s.Arr.Replace(':', '.'));
					f[4] = s.Dep == "" ? "Last" : s.Dep.Replace(':', '.'); f[5] = halt.ToString(); f[6] = s.Km.ToString();
					f[14] = (st?.Lat ?? 0).ToString(CultureInfo.InvariantCulture); f[15] = (st?.Lon ?? 0).ToString(CultureInfo.InvariantCulture);
					return "^" + string.Join("~", f.Select(x => x ?? ""));
				})));
			}
			else if (path == "/")
			{
				response = Response.Html(Html.Page("erail", "<h1>Trains between stations</h1>"));
			}
			return Task.FromResult(response);
		}

		/// <summary>One '~' record of a train between two of its stations (fields as RailApi reads them).</summary>
		string Record(TrainInfo t, string from, string to)
		{
			var a = t.StopAt(from) ?? t.Source;
			var b = t.StopAt(to) ?? t.Destination;
			var f = Enumerable.Repeat("", 61).ToArray();
			f[0] = t.No; f[1] = t.Name; f[2] = data.StationName(t.Source.Code); f[3] = t.Source.Code; f[4] = data.StationName(t.Destination.Code); f[5] = t.Destination.Code;
			f[6] = data.StationName(a.Code); f[7] = a.Code; f[8] = data.StationName(b.Code); f[9] = b.Code;
			f[10] = a.Dep.Replace(':', '.'); f[11] = b.Arr.Replace(':', '.');
			var (_, dep) = Rail.Scheduled(a, DataSet.Today);
			var (arr, _) = Rail.Scheduled(b, DataSet.Today);
			var travel = arr.Value - dep.Value;
			f[12] = ((int)travel.TotalHours).ToString("00") + "." + travel.Minutes.ToString("00");
			// Run days at the boarding station, Monday first.
			f[13] = string.Concat(Enumerable.Range(0, 7).Select(i => t.Runs[((i - (a.Day - 1)) % 7 + 7) % 7]));
			f[21] = string.Concat(ClassOrder.Select(c => t.Classes.Contains(c) ? '1' : '0'));
			var groups = Enumerable.Repeat("0", 14).ToArray();
			for (int j = 0; j < ClassOrder.Length; j++)
			{
				if (!t.Classes.Contains(ClassOrder[j])) continue;
				int x = j == 4 ? 5 : j + 2;
				if (x < groups.Length) groups[x] = rail.FareTotal(t, a.Code, b.Code, ClassOrder[j]) + ",0";
			}
			f[41] = string.Join(":", groups);
			f[32] = t.Group; f[50] = t.Group; f[33] = t.No; f[35] = t.Pantry ? "1" : "0";
			int km = b.Km - a.Km;
			f[39] = km.ToString();
			f[40] = travel.TotalHours > 0 ? ((int)(km / travel.TotalHours)).ToString() : "0";
			f[59] = string.Join(",", t.Coaches);
			f[60] = "0";
			return string.Join("~", f);
		}
	}

	/// <summary>The seat host at the fixed IP the code names (never reached outside: the proxy answers for it).</summary>
	public class SeatHost
	{
		public const string HostName = "203.0.113.10";
		readonly DataSet data;
		readonly Rail rail;
		public SeatHost(DataSet data) { this.data = data; rail = new Rail(data); }

		/// <summary>AVL_Request?Key=trn_src_dst_CLS_QUOTA_day-month~...: one "key^STATUS^time" record per key.</summary>
		public Task<Response> Handle(Request r)
		{
			if (!r.Path.Equals("/AVL_Request", StringComparison.OrdinalIgnoreCase)) return Task.FromResult<Response>(null);
			var sb = new StringBuilder("AVL");
			foreach (var key in r.Q("Key").Split('~', StringSplitOptions.RemoveEmptyEntries))
			{
				var k = key.Split('_');
				string status = "NOT AVAILABLE";
				var train = k.Length > 5 ? data.Train(k[0]) : null;
				if (train != null)
				{
					var dm = k[5].Split('-');
					var date = Rail.DateFor(dm[0], dm.Length > 1 ? dm[1] : "");
					status = rail.SeatStatus(train, k[1], k[3], k[4], date, raw: true);
				}
				sb.Append('~').Append(key).Append('^').Append(status).Append('^').Append(DataSet.Now.ToString("HH:mm", CultureInfo.InvariantCulture));
			}
			// A trailing separator keeps the record count the parser needs for a single key.
			sb.Append('~');
			return Task.FromResult(Response.Text(sb.ToString()));
		}
	}
}
