/*
 * Stand-in for enquiry.indianrail.gov.in (the railway's running-status site): the xyzabc pages RailApi fetches
 * (e_index.jsp cookies, SelectedTrain, FullRunning, LiveStation, Cancelled/PartCancelled/Diverted/Rescheduled
 * trains) and the mntes pages the app posts to (MntesServlet: TrainsAtStationC, ShowRunC, FindStationList,
 * FindTrain, ExcpTrains), shaped as the app's parsers read them and computed from the data set and the clock.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Servers
{
	public class EnquirySite
	{
		readonly DataSet data;
		readonly Rail rail;
		int session;

		public EnquirySite(DataSet data) { this.data = data; rail = new Rail(data); }

		public Task<Response> Handle(Request r)
		{
			string path = r.Path.ToLowerInvariant();
			Response response = path switch
			{
				"/xyzabc/e_index.jsp" or "/xyzabc/" or "/xyzabc" => Index(),
				"/xyzabc/selectedtrain" => SelectedTrain(r.Q("trainNo")),
				"/xyzabc/fullrunning" or "/xyzabc/selecteddateoftrain" => FullRunning(r.Q("trainNo"), r.Q("startDate"), r.Q("journeyStn")),
				"/xyzabc/livestation" => LiveStation(r.Q("stnCode"), r.Q("withinHrs")),
				"/xyzabc/cancelledtrains" => Exceptions("EC"),
				"/xyzabc/partcancelledtrains" => Exceptions("EPC"),
				"/xyzabc/divertedtrains" => Exceptions("ED"),
				"/xyzabc/rescheduledtrains" => Exceptions("ER"),
				"/mntes/mntesservlet" or "/mntes/q" => Mntes(r),
				_ => path.StartsWith("/ntes") ? Response.Html(Html.Page("National Train Enquiry System",
					"<h1>National Train Enquiry System</h1><form><input id=\"trainInput\"><input id=\"passThrStn\"><input id=\"trainStartDate\"></form>")) : null,
			};
			return Task.FromResult(response);
		}

		Response Index()
		{
			int n = System.Threading.Interlocked.Increment(ref session);
			var response = Response.Html(Html.Page("National Train Enquiry System", "<h1>National Train Enquiry System</h1><p>Spot your train.</p>"));
			response.Headers["Set-Cookie"] = "JSESSIONID=NTES" + n.ToString("D6") + "; Path=/xyzabc; HttpOnly\nSERVERID=enquiry" + (n % 4) + "; Path=/";
			return response;
		}

		Response SelectedTrain(string trainNo)
		{
			var train = data.Train(trainNo);
			if (train == null) return Html.ErrorPage("Train " + trainNo + " not found");
			return Response.Html(Html.Page("Select date", "<div class=\"w3-container\"><b>" + Html.E(train.No + " " + train.Name) + "</b> <font class=\"w3-text-grey\">["
				+ Html.E(train.Source.Code) + "]</font></div><p>Starts from " + Html.E(data.StationName(train.Source.Code)) + "</p>"));
		}

		static string HHmm(DateTime? t) => t.HasValue ? t.Value.ToString("HH:mm", CultureInfo.InvariantCulture) : "";

		string TrainDetail(TrainInfo train)
			=> "<div id=\"trainDetailDiv\"><div><div><label>Train</label><span>" + Html.E(train.No) + "</span></div><div>" + Html.E(train.Name)
			 + "</div></div><div><div><label>Type</label><span>" + Html.E(train.TypeName) + "</span></div><div><label>Runs on</label><span>"
			 + Html.E(train.RunDaysText) + "</span></div></div></div>";

		/// <summary>The running table of one run (start date = the date the train leaves its source).</summary>
		Response FullRunning(string trainNo, string startDate, string journeyStn)
		{
			var train = data.Train(trainNo);
			if (train == null) return Html.ErrorPage("Train " + trainNo + " not found");
			var start = Rail.ParseDate(startDate);
			var body = new StringBuilder(TrainDetail(train));
			if (start == null || !train.RunsOn(start.Value))
			{
				body.Append("<h3>Train does not run on " + Html.E(startDate) + "</h3>");
				return Response.Html(Html.Page("Running status", body.ToString()));
			}
			var now = DataSet.Now;
			var run = rail.Run(train, start.Value, now);
			int current = Rail.Current(run);
			// A run that has reached its destination has no current-position arrow.
			bool reached = run[run.Count - 1].Arrived;
			body.Append("<table id=\"fullRunningDataTbl\"><tr><th>S.No</th><th>Station</th><th>Day</th><th>Sch Arr</th><th>Sch Dep</th><th>Act/Exp Arr</th><th>Arr Status</th><th>Act/Exp Dep</th><th>Dep Status</th><th>Km</th><th>PF</th></tr>");
			foreach (var rs in run)
			{
				bool first = rs.Index == 0, last = rs.Index == run.Count - 1;
				string location = (rs.Index == current && !reached ? "<img src=\"imgs/green-down-arrow.png\">" : "") + rs.Stop.Km;
				body.Append(Html.RawRow(
					(rs.Index + 1).ToString(),
					Html.E(data.StationName(rs.Stop.Code) + " [" + rs.Stop.Code + "]"),
					rs.Stop.Day.ToString(),
					first ? "Source" : HHmm(rs.SchArr),
					last ? "Destination" : HHmm(rs.SchDep),
					first ? "Source" : HHmm(rs.ActArr),
					first ? "Source" : Rail.DelayText(rs.ArrDelay),
					last ? "Destination" : HHmm(rs.ActDep),
					last ? "Destination" : Rail.DelayText(rs.DepDelay),
					location,
					Html.E(rs.Stop.Platform)));
			}
			body.Append("</table>");
			string info = current < 0 ? "Yet to start from " + data.StationName(train.Source.Code)
				: current == run.Count - 1 && run[current].Arrived ? "Reached destination"
				: "Last location " + data.StationName(run[current].Stop.Code);
			body.Append("<p>" + Html.E(info) + " (" + Html.E(journeyStn) + ")</p>");
			return Response.Html(Html.Page("Running status of " + train.No, body.ToString()));
		}

		/// <summary>One train at one station on its way, for the station boards.</summary>
		class Due
		{
			public TrainInfo Train;
			public RunStop Stop;
			public DateTime When;
		}

		/// <summary>Trains due at a station (expected arrival or departure from now on), soonest first.</summary>
		List<Due> DueAt(string stnCode, double hours)
		{
			var now = DataSet.Now;
			var due = new List<Due>();
			foreach (var train in data.Trains)
			{
				int idx = train.IndexOf(stnCode);
				if (idx < 0) continue;
				for (int back = -1; back <= 3; back++)
				{
					var start = DataSet.Today.AddDays(-back);
					if (!train.RunsOn(start)) continue;
					var rs = rail.Run(train, start, now)[idx];
					var when = rs.ActDep ?? rs.ActArr ?? start;
					if (when >= now.AddMinutes(-5) && when <= now.AddHours(hours))
					{
						due.Add(new Due { Train = train, Stop = rs, When = when });
					}
				}
			}
			return due.OrderBy(d => d.When).ToList();
		}

		/// <summary>
		/// The station board: trains due in the next withinHrs hours. The stand-in's timetable is small, so the board
		/// looks at least a day ahead.
		/// </summary>
		Response LiveStation(string stnCode, string withinHrs)
		{
			var station = data.Station(stnCode);
			if (station == null) return Html.ErrorPage("Station " + stnCode + " not found");
			double hours = Math.Max(24, double.TryParse(withinHrs, out var h) ? h : 4);
			var body = new StringBuilder("<h3>" + Html.E(station.Name + " [" + station.Code + "]") + "</h3><table id=\"liveStnTrnsDataTbl\">");
			// The parser skips the first three rows that have cells.
			body.Append(Html.Row("Trains at " + station.Name)).Append(Html.Row("Within " + hours + " hrs")).Append(Html.Row("Updated " + DataSet.Now.ToString("dd-MMM HH:mm", CultureInfo.InvariantCulture)));
			int n = 0;
			foreach (var d in DueAt(station.Code, hours))
			{
				bool first = d.Stop.Index == 0, last = d.Stop.Index == d.Train.Route.Count - 1;
				body.Append(Html.Row(++n, d.Train.No, d.Train.Name, d.Train.Source.Code, d.Train.Destination.Code,
					first ? "Source" : HHmm(d.Stop.ActArr), first ? "" : Rail.DelayText(d.Stop.ArrDelay),
					last ? "Destination" : HHmm(d.Stop.ActDep), last ? "" : Rail.DelayText(d.Stop.DepDelay)));
			}
			body.Append("</table>");
			return Response.Html(Html.Page("Live station " + station.Code, body.ToString()));
		}

		/// <summary>
		/// Exceptional trains of one kind (EC cancelled, EPC partially cancelled, ED diverted, ER rescheduled) for the
		/// days around today, one row per train and start date ("5 Mar").
		/// </summary>
		Response Exceptions(string type)
		{
			string tableId = type == "EC" ? "fullCncldTrnsTblId" : "partialCncldTrnsTblId";
			var body = new StringBuilder("<table id=\"" + tableId + "\"><tr><th>S.No</th><th>Train</th><th>Name</th><th>Start Date</th><th>Type</th><th>From</th><th>To</th>"
				+ (type == "EC" ? "" : type == "ER" ? "<th>Rescheduled</th><th>Delay</th>" : "<th>From</th><th>To</th>") + "</tr>");
			int n = 0;
			foreach (var row in ExceptionRows(type))
			{
				body.Append(Html.Row(new object[] { ++n }.Concat(row).ToArray()));
			}
			body.Append("</table>");
			return Response.Html(Html.Page("Exceptional trains", body.ToString()));
		}

		/// <summary>Rows [no, name, start date "d MMM", type, src, dst, (from/new time), (to/delay)].</summary>
		IEnumerable<object[]> ExceptionRows(string type)
		{
			foreach (var ex in data.Exceptions.Where(e => e.Type == type))
			{
				var train = data.Train(ex.Train);
				if (train == null) continue;
				foreach (int offset in ex.Days.OrderBy(d => d))
				{
					var start = DataSet.Today.AddDays(offset);
					var cells = new List<object> { train.No, train.Name.ToUpperInvariant(), start.ToString("d MMM", CultureInfo.InvariantCulture), train.Type, train.Source.Code, train.Destination.Code };
					if (type == "EPC" || type == "ED")
					{
						cells.Add(ex.From);
						cells.Add(ex.To);
					}
					else if (type == "ER")
					{
						var (_, dep) = Rail.Scheduled(train.Source, start);
						cells.Add(dep.Value.AddMinutes(ex.Delay).ToString("HH:mm", CultureInfo.InvariantCulture));
						cells.Add(Rail.DelayText(ex.Delay));
					}
					yield return cells.ToArray();
				}
			}
		}

		/// <summary>The mntes pages the app posts to (their text is forwarded to the backend).</summary>
		Response Mntes(Request r)
		{
			var form = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			foreach (var kv in r.RawForm()) form[kv.Key] = Request.Decode(kv.Value);
			string sub = r.Q("subAction");
			if (sub.Length == 0 && form.TryGetValue("subAction", out var s)) sub = s;
			string F(string key) => form.TryGetValue(key, out var v) ? v.Trim() : "";
			switch (sub.ToLowerInvariant())
			{
				case "trainsatstationc":
				{
					string code = F("jFromStationInput").Replace("-", "").Trim();
					if (code.Contains(" ")) code = code.Substring(code.LastIndexOf(' ') + 1);
					return LiveStation(code, F("nHr"));
				}
				case "showrunc":
				{
					var train = data.Train(F("trainNo"));
					var date = Rail.ParseDate(F("jDate")) ?? DataSet.Today;
					string stn = F("jStation").Split('#')[0];
					var stop = train?.StopAt(stn);
					return FullRunning(F("trainNo"), (stop != null ? Rail.StartFor(stop, date) : date).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture), stn);
				}
				case "findstationlist":
				{
					var train = data.Train(F("trainNo"));
					if (train == null) return Html.ErrorPage("Train not found");
					var body = new StringBuilder("<form><select id=\"jStation\" name=\"jStation\"><option value=\"\">Select station</option>");
					foreach (var stop in train.Route)
					{
						body.Append("<option title=\"" + Html.E(train.RunDaysText) + "\" value=\"" + Html.E(stop.Code) + "#false\">" + Html.E(data.StationName(stop.Code)) + "</option>");
					}
					body.Append("</select></form>");
					return Response.Html(Html.Page("Select station", body.ToString()));
				}
				case "findtrain":
				{
					string q = F("trainNo");
					var found = data.Trains.Where(t => q.Length > 0 && (t.No.StartsWith(q) || t.Name.IndexOf(q, StringComparison.OrdinalIgnoreCase) >= 0)).ToList();
					var body = new StringBuilder("<table>" + Html.Row("Click on Train no. for Running Status") + Html.Row("Search: " + q) + Html.HeadRow("Train No", "Name", "Type", "Src/Des").Replace("th>", "td>"));
					foreach (var t in found)
					{
						body.Append(Html.Row(t.No, t.Name, t.TypeName, t.Source.Code + "/" + t.Destination.Code));
					}
					body.Append("</table>");
					if (found.Count == 0) body.Append("<table><tr><td id=\"divMessageText\">No train found for " + Html.E(q) + "</td></tr></table>");
					return Response.Html(Html.Page("Find train", body.ToString()));
				}
				case "show":
				{
					string type = F("excpType");
					if (type.Length == 0) type = F("cancelType");
					var date = Rail.ParseDate(F("excpDateType"));
					var body = new StringBuilder("<table id=\"excpTrains\">");
					foreach (var row in ExceptionRows(type == "" ? "EC" : type))
					{
						if (date == null || Rail.ParseDate(((string)row[2]).Replace(' ', '-') + "-" + DataSet.Today.Year) == date) body.Append(Html.Row(row));
					}
					body.Append("</table>");
					return Response.Html(Html.Page("Exceptional trains", body.ToString()));
				}
				default:
					return Html.ErrorPage("Unknown request");
			}
		}
	}
}
