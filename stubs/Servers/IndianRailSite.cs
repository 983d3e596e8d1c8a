/*
 * Stand-in for www.indianrail.gov.in (the railway's booking-enquiry site): the PNR, fare, seat-availability and
 * train-schedule pages (cgi_bin/inet_*_cgi.cgi) the app fetches and RailApi parses, computed from the data set:
 * bookings, fares per km by class, seat status per date/class/quota.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Servers
{
	public class IndianRailSite
	{
		readonly DataSet data;
		readonly Rail rail;

		public IndianRailSite(DataSet data) { this.data = data; rail = new Rail(data); }

		public Task<Response> Handle(Request r)
		{
			string path = r.Path.ToLowerInvariant();
			var f = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			foreach (var kv in r.RawForm()) f[kv.Key] = Request.Decode(kv.Value).Trim();
			foreach (var kv in r.Query) if (!f.ContainsKey(kv.Key)) f[kv.Key] = kv.Value.Trim();
			string F(string key) => f.TryGetValue(key, out var v) ? v : "";
			Response response;
			if (path.Contains("pnstat")) response = Pnr(F("lccp_pnrno1"));
			else if (path.Contains("frenq")) response = Fare(F("lccp_trnno"), F("lccp_day"), F("lccp_month"), F("lccp_frclass1"), F("lccp_srccode"), F("lccp_dstncode"), F("lccp_classopt"), F("lccp_age"), F("lccp_conc"));
			else if (path.Contains("accavl")) response = Seat(F("lccp_trnno"), F("lccp_day"), F("lccp_month"), F("lccp_srccode"), F("lccp_dstncode"), F("lccp_class1"), F("lccp_quota"));
			else if (path.Contains("trnnum")) response = Schedule(F("lccp_trnname"));
			else if (path == "/" || path.EndsWith(".html")) response = Response.Html(Html.Page("Indian Railways", "<h1>Indian Railways passenger enquiry</h1><p>PNR status, fares, seat availability.</p>"));
			else response = null;
			return Task.FromResult(response);
		}

		static string D(DateTime d) => d.Day + "-" + d.Month.ToString().PadLeft(2) + "-" + d.Year;

		Response Pnr(string pnr)
		{
			var booking = data.Booking(pnr);
			if (pnr.Length != 10 || !pnr.All(char.IsDigit)) return Response.Html(Html.Page("PNR", "<h2>Please enter a valid PNR number</h2>"));
			if (booking == null) return Response.Html(Html.Page("PNR", "<h2>FLUSHED PNR / PNR NOT YET GENERATED</h2>"));
			var train = data.Train(booking.Train);
			var date = DataSet.Today.AddDays(booking.DayOffset);
			var board = train.StopAt(booking.Boarding) ?? train.StopAt(booking.From);
			var (arr, dep) = Rail.Scheduled(board, Rail.StartFor(board, date));
			bool charted = (dep ?? arr ?? date) < DataSet.Now.AddHours(4);
			var body = new StringBuilder("<h3>PNR Number: " + Html.E(booking.Pnr) + "</h3><table class=\"table_border\">");
			body.Append(Html.Row("Train Number", "Train Name", "Boarding Date", "From", "To", "Reserved Upto", "Boarding Point", "Class"));
			body.Append(Html.Row("*" + train.No, train.Name.ToUpperInvariant(), D(date), booking.From, booking.To, booking.To, booking.Boarding, " " + booking.Class));
			body.Append("</table><table class=\"table_border\">");
			body.Append(Html.Row("S. No.", "Booking Status (Coach No , Berth No., Quota)", "Current Status (Coach No , Berth No.)"));
			int total = 0;
			foreach (var p in rail.PnrStatus(booking))
			{
				body.Append(Html.Row(p.Name, p.Booking, p.Current));
				total += int.Parse(rail.Fare(train, booking.Boarding, booking.To, booking.Class, booking.Quota, p.Age, "NONE").Last().Right);
			}
			body.Append(Html.Row("Charting Status", charted ? "CHART PREPARED" : "CHART NOT PREPARED"));
			body.Append(Html.Row("Total Fare", total));
			body.Append("</table>");
			return Response.Html(Html.Page("PNR Enquiry", body.ToString()));
		}

		Response Fare(string trnno, string day, string month, string quota, string src, string dst, string cls, string ageText, string conc)
		{
			var train = data.Train(trnno);
			if (train == null) return Response.Html(Html.Page("Fare", "<h2>Please enter a valid train number</h2>"));
			if (train.IndexOf(src) < 0 || train.IndexOf(dst) <= train.IndexOf(src))
				return Response.Html(Html.Page("Fare", "<h2>Train " + Html.E(train.No) + " does not run from " + Html.E(src) + " to " + Html.E(dst) + "</h2>"));
			var date = Rail.DateFor(day, month);
			if ((quota == "TQ" || quota == "PT") && !rail.BookingOpen(quota, date))
				return Response.Html(Html.Page("Fare", "<h2>Date outside Tatkal ARP</h2>"));
			int.TryParse(ageText, out int age);
			if (age == 0) age = 30;
			var q = data.Quota(quota);
			int km = train.StopAt(dst).Km - train.StopAt(src).Km;
			var body = new StringBuilder("<table class=\"table_border\">");
			body.Append(Html.Row("Train Number", "Train Name", "Date", "From", "To", "Quota"));
			body.Append(Html.Row(train.No, train.Name.ToUpperInvariant(), D(date), src.ToUpperInvariant(), dst.ToUpperInvariant(), q.Code));
			body.Append("</table><table class=\"table_border\">");
			body.Append(Html.Row("Day", "Distance"));
			body.Append(Html.Row(date.ToString("ddd", CultureInfo.InvariantCulture), km));
			body.Append("</table><table class=\"table_border\">");
			foreach (var line in rail.Fare(train, src, dst, cls, q.Code, age, conc))
			{
				body.Append(Html.Row(line.Left, line.Right));
			}
			body.Append("</table>");
			return Response.Html(Html.Page("Fare Enquiry", body.ToString()));
		}

		Response Seat(string trnno, string day, string month, string src, string dst, string cls, string quota)
		{
			var train = data.Train(trnno);
			if (train == null) return Response.Html(Html.Page("Seat", "<h2>Please enter a valid train number</h2>"));
			var from = train.StopAt(src);
			if (from == null || train.IndexOf(dst) <= train.IndexOf(src))
				return Response.Html(Html.Page("Seat", "<h2>Train " + Html.E(train.No) + " does not run from " + Html.E(src) + " to " + Html.E(dst) + "</h2>"));
			var q = data.Quota(quota);
			var date = Rail.DateFor(day, month);
			if (!rail.BookingOpen(q.Code, date))
			{
				return Response.Html(Html.Page("Seat", q.Code == "TQ" || q.Code == "PT" ? "<h2>Date outside Tatkal ARP</h2>" : "<h2>Date outside Advance Reservation Period</h2>"));
			}
			cls = (cls ?? "").Trim().ToUpperInvariant();
			var body = new StringBuilder("<table class=\"table_border\">");
			body.Append(Html.Row("Train Number", "Train Name", "Date", "From", "To", "Quota"));
			body.Append(Html.Row(train.No, train.Name.ToUpperInvariant(), D(date), src.ToUpperInvariant(), dst.ToUpperInvariant(), q.Code + " - " + q.Name));
			body.Append("</table><table class=\"table_border\">");
			body.Append(Html.Row("S.No.", "Date (DD-MM-YYYY)", "Class - " + cls));
			int n = 0;
			// The next six days the train leaves the boarding station on, within the quota's booking window.
			for (var d = date; n < 6 && rail.BookingOpen(q.Code, d); d = d.AddDays(1))
			{
				if (!train.RunsOn(Rail.StartFor(from, d))) continue;
				body.Append(Html.Row(++n, D(d), rail.SeatStatus(train, src, cls, q.Code, d)));
			}
			body.Append("</table>");
			return Response.Html(Html.Page("Seat Availability", body.ToString()));
		}

		Response Schedule(string name)
		{
			var found = data.Trains.Where(t => name.Length > 0 && (t.No == name || t.Name.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0)).ToList();
			var body = new StringBuilder("<table class=\"table_border_both\">");
			body.Append(Html.Row("Train No", "Train Name", "Source", "Departure", "Destination", "Arrival"));
			foreach (var t in found)
			{
				body.Append(Html.Row(t.No, t.Name, t.Source.Code, t.Source.Dep, t.Destination.Code, t.Destination.Arr));
			}
			body.Append("</table>");
			return Response.Html(Html.Page("Train schedule", body.ToString()));
		}
	}
}
