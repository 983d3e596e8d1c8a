/*
 * Stand-in (replaces the railway's own systems behind its enquiry sites): the rules the railway stand-ins compute
 * their pages from: timetable times per start date, a per-train delay rule per date (running status), seat status
 * per date/class/quota from the booked share of each train, fares per km by class with charges and concessions,
 * and PNR status from the bookings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Servers
{
	/// <summary>One stop of one run: scheduled and expected/actual times, delays, reached or not.</summary>
	public class RunStop
	{
		public Stop Stop;
		public int Index;
		public DateTime? SchArr, SchDep, ActArr, ActDep;
		public int ArrDelay, DepDelay;
		public bool Arrived, Departed;
	}

	public class Rail
	{
		readonly DataSet data;
		public Rail(DataSet data) { this.data = data; }

		static TimeSpan Time(string hhmm) => TimeSpan.ParseExact(hhmm, @"hh\:mm", CultureInfo.InvariantCulture);

		/// <summary>Scheduled arrival/departure of each stop for a run starting (from its source) on startDate.</summary>
		public static (DateTime? Arr, DateTime? Dep) Scheduled(Stop stop, DateTime startDate)
		{
			var day = startDate.Date.AddDays(stop.Day - 1);
			DateTime? arr = string.IsNullOrEmpty(stop.Arr) ? null : day + Time(stop.Arr);
			DateTime? dep = null;
			if (!string.IsNullOrEmpty(stop.Dep))
			{
				dep = day + Time(stop.Dep);
				if (arr.HasValue && dep < arr) dep = dep.Value.AddDays(1);
			}
			return (arr, dep);
		}

		/// <summary>The run's delay rule: a late start of a few minutes, growing with distance, the same for the same train and date.</summary>
		public int DelayAt(TrainInfo train, DateTime startDate, Stop stop, bool departure)
		{
			int h = DataSet.Hash(train.No + startDate.ToString("yyyyMMdd", CultureInfo.InvariantCulture));
			int start = h % (train.DelayBase / 2 + 1);
			double perKm = (h / 7 % (train.DelayBase + 1)) / 400.0;
			int delay = start + (int)Math.Round(stop.Km * perKm);
			// A longer halt lets the train make up a little time.
			if (departure && !string.IsNullOrEmpty(stop.Arr) && stop.Km > 0) delay = Math.Max(0, delay - 2);
			return delay;
		}

		/// <summary>The run of the train that started on startDate, with its progress at the given moment.</summary>
		public List<RunStop> Run(TrainInfo train, DateTime startDate, DateTime now)
		{
			var result = new List<RunStop>();
			for (int i = 0; i < train.Route.Count; i++)
			{
				var stop = train.Route[i];
				var (arr, dep) = Scheduled(stop, startDate);
				var rs = new RunStop { Stop = stop, Index = i, SchArr = arr, SchDep = dep };
				rs.ArrDelay = arr.HasValue ? DelayAt(train, startDate, stop, false) : 0;
				rs.DepDelay = dep.HasValue ? DelayAt(train, startDate, stop, true) : 0;
				rs.ActArr = arr?.AddMinutes(rs.ArrDelay);
				rs.ActDep = dep?.AddMinutes(rs.DepDelay);
				if (rs.ActDep.HasValue && rs.ActArr.HasValue && rs.ActDep < rs.ActArr) rs.ActDep = rs.ActArr;
				rs.Arrived = (rs.ActArr ?? rs.ActDep) <= now;
				rs.Departed = rs.ActDep.HasValue && rs.ActDep <= now;
				result.Add(rs);
			}
			return result;
		}

		/// <summary>Index of the last stop the run has reached (-1 before it starts).</summary>
		public static int Current(List<RunStop> run) => run.FindLastIndex(r => r.Arrived || r.Departed);

		/// <summary>"RT", "25 min", "1:05 hrs": the enquiry sites' delay text.</summary>
		public static string DelayText(int minutes)
		{
			if (minutes <= 0) return "RT";
			if (minutes < 60) return minutes + " min";
			return (minutes / 60) + ":" + (minutes % 60).ToString("00") + " hrs";
		}

		/// <summary>The start date of the run that is at a stop on the given day (for a day-2 stop, the day before).</summary>
		public static DateTime StartFor(Stop stop, DateTime dayAtStop) => dayAtStop.Date.AddDays(1 - stop.Day);

		// ---------------- seats ----------------

		public int Coaches(TrainInfo train, string cls)
		{
			string prefix = cls switch { "1A" => "H", "2A" => "A", "3A" => "B", "SL" => "S", "CC" => "C", "EC" => "E", "2S" => "D", _ => "?" };
			return train.Coaches.Count(c => c.StartsWith(prefix) && c.Length > 1 && char.IsDigit(c[1]));
		}

		/// <summary>Booked share of the train on that date: higher close to the date and at weekends.</summary>
		double Demand(TrainInfo train, string cls, DateTime date)
		{
			int daysAhead = (date.Date - DataSet.Today).Days;
			double weekend = date.DayOfWeek == DayOfWeek.Friday || date.DayOfWeek == DayOfWeek.Saturday || date.DayOfWeek == DayOfWeek.Sunday ? 0.1 : 0;
			double noise = DataSet.Hash(train.No + cls + date.ToString("yyyyMMdd", CultureInfo.InvariantCulture)) % 16 / 100.0;
			return Math.Max(0.05, 1.0 - daysAhead / 25.0 + weekend + noise);
		}

		/// <summary>
		/// Seat status for a journey date (the date at the boarding station), class and quota, in the seat page's form:
		/// "AVAILABLE-0012", "RAC 5", "GNWL 23/WL 15", or a status word: TRAIN DEPARTED, CHART PREPARED, CLASS NOT EXIST,
		/// NOT AVAILABLE. raw = the seat host's form (AVAILABLE12, RAC 5, WL 23, TRAINDEPARTED, ...).
		/// </summary>
		public string SeatStatus(TrainInfo train, string from, string cls, string quotaCode, DateTime journeyDate, bool raw = false)
		{
			cls = (cls ?? "").Trim().ToUpperInvariant();
			if (!train.Classes.Contains(cls)) return raw ? "CLASSNOTEXIST" : "CLASS NOT EXIST";
			var stop = train.StopAt(from) ?? train.Source;
			var start = StartFor(stop, journeyDate);
			if (!train.RunsOn(start)) return raw ? "NOT AVAILABLE" : "NOT AVAILABLE";
			var (arr, dep) = Scheduled(stop, start);
			var leaves = dep ?? arr ?? start;
			var now = DataSet.Now;
			if (leaves < now) return raw ? "TRAINDEPARTED" : "TRAIN DEPARTED";
			if (leaves < now.AddHours(4)) return raw ? "CHARTINGDONE" : "CHART PREPARED";
			var quota = data.Quota(quotaCode);
			var ci = data.Class(cls);
			int capacity = (int)Math.Round(Coaches(train, cls) * (ci?.Berths ?? 64) * quota.Share);
			int fromBookings = data.Bookings.Where(b => b.Train == train.No && b.Class == cls && b.Quota == quota.Code
				&& DataSet.Today.AddDays(b.DayOffset) == journeyDate.Date).Sum(b => b.Passengers.Count);
			int booked = (int)Math.Round(capacity * Demand(train, cls, journeyDate)) + fromBookings;
			if (booked < capacity)
			{
				int left = capacity - booked;
				return raw ? "AVAILABLE" + left : "AVAILABLE-" + left.ToString("0000");
			}
			int over = booked - capacity;
			bool hasRac = cls == "SL" || cls == "3A" || cls == "2A";
			int racSlots = hasRac ? Math.Max(2, capacity / 10) : 0;
			if (over < racSlots) return raw ? "RAC " + (over + 1) : "RAC " + (over + 1);
			int wl = over - racSlots + 1;
			string prefix = quota.Code == "GN" ? "GN" : quota.Code;
			return raw ? "WL " + wl : prefix + "WL " + (wl + (int)(wl * 1.4)) + "/WL " + wl;
		}

		/// <summary>Whether the quota's booking window is open for that journey date.</summary>
		public bool BookingOpen(string quotaCode, DateTime journeyDate)
		{
			int daysAhead = (journeyDate.Date - DataSet.Today).Days;
			return daysAhead >= 0 && daysAhead <= data.Quota(quotaCode).OpenDays;
		}

		// ---------------- fares ----------------

		public class FareLine { public string Left, Right; }

		/// <summary>
		/// The fare breakdown for a journey: base fare = rate per km of the class × distance (concession by age or
		/// concession code), reservation, superfast, Tatkal, catering charges and GST for AC classes; the last line is
		/// the total. A class the train lacks gives a total of 0.
		/// </summary>
		public List<FareLine> Fare(TrainInfo train, string from, string to, string cls, string quotaCode, int age, string conc)
		{
			cls = (cls ?? "").Trim().ToUpperInvariant();
			var lines = new List<FareLine> { new FareLine { Left = "Class", Right = cls } };
			var ci = data.Class(cls);
			int i1 = train.IndexOf(from), i2 = train.IndexOf(to);
			if (ci == null || !train.Classes.Contains(cls) || i1 < 0 || i2 <= i1)
			{
				lines.Add(new FareLine { Left = "Base Fare", Right = "0" });
				lines.Add(new FareLine { Left = "Total Fare", Right = "0" });
				return lines;
			}
			int km = train.Route[i2].Km - train.Route[i1].Km;
			int full = (int)Math.Round(ci.PerKm * km);
			int concPct = 0;
			if (!string.IsNullOrEmpty(conc) && data.Concessions.TryGetValue(conc.Trim().ToUpperInvariant(), out int byCode)) concPct = byCode;
			if (concPct == 0 && age >= data.SeniorAge) concPct = data.Concessions.TryGetValue("SRCTZN", out int sr) ? sr : 40;
			if (concPct == 0 && age >= 5 && age <= 11) concPct = data.Concessions.TryGetValue("CHILD", out int ch) ? ch : 50;
			if (age > 0 && age < 5) return new List<FareLine> { lines[0], new FareLine { Left = "Base Fare", Right = "0" }, new FareLine { Left = "Total Fare", Right = "0" } };
			var quota = data.Quota(quotaCode);
			// Tatkal tickets carry no concession.
			if (quota.Code == "TQ" || quota.Code == "PT") concPct = 0;
			int baseFare = full - full * concPct / 100;
			int tatkal = 0;
			if (quota.Code == "TQ" || quota.Code == "PT")
			{
				tatkal = Math.Min(ci.TatkalMax, Math.Max(ci.TatkalMin, full * ci.TatkalPct / 100));
				if (quota.Code == "PT") tatkal *= 2;
			}
			int sf = train.Superfast ? ci.Superfast : 0;
			int catering = train.Catering ? ci.Catering : 0;
			int gst = ci.Gst ? (int)Math.Round((baseFare + ci.Reservation + sf + tatkal) * 0.05) : 0;
			int total = baseFare + ci.Reservation + sf + tatkal + catering + gst;
			if (total % 5 != 0) total += 5 - total % 5;
			lines.Add(new FareLine { Left = "Base Fare", Right = baseFare.ToString() });
			lines.Add(new FareLine { Left = "Reservation Charge", Right = ci.Reservation.ToString() });
			lines.Add(new FareLine { Left = "Superfast Charge", Right = sf.ToString() });
			if (tatkal > 0) lines.Add(new FareLine { Left = "Tatkal Charge", Right = tatkal.ToString() });
			if (catering > 0) lines.Add(new FareLine { Left = "Catering Charge", Right = catering.ToString() });
			lines.Add(new FareLine { Left = "GST", Right = gst.ToString() });
			if (concPct > 0) lines.Add(new FareLine { Left = "Concession", Right = concPct + "%" });
			lines.Add(new FareLine { Left = "Total Fare", Right = total.ToString() });
			return lines;
		}

		/// <summary>Total fare of a class between two stations (0 when the train lacks it).</summary>
		public int FareTotal(TrainInfo train, string from, string to, string cls, string quota = "GN", int age = 30)
			=> int.Parse(Fare(train, from, to, cls, quota, age, "NONE").Last().Right);

		// ---------------- PNR ----------------

		public class PassengerStatus { public string Name, Booking, Current; public int Age; public string Gender; }

		/// <summary>Booking and current status per passenger: waitlisted and RAC passengers move up as cancellations come in.</summary>
		public List<PassengerStatus> PnrStatus(Booking booking)
		{
			var train = data.Train(booking.Train);
			int progress = booking.BookedDaysAgo * (DataSet.Hash(booking.Pnr) % 3 + 1) / 4;
			int racSlots = 8;
			var result = new List<PassengerStatus>();
			int n = 0;
			foreach (var p in booking.Passengers)
			{
				n++;
				var ps = new PassengerStatus { Name = p.Name, Age = p.Age, Gender = p.Gender };
				string coach0 = train?.Coaches.FirstOrDefault(c => Coaches(train, booking.Class) > 0 && CoachClass(c) == booking.Class) ?? "";
				if (p.Booking == "CNF")
				{
					ps.Booking = p.Coach + " , " + p.Berth + "," + booking.Quota;
					ps.Current = "CNF";
				}
				else if (p.Booking == "RAC")
				{
					ps.Booking = "RAC " + p.Position + "," + booking.Quota;
					int pos = p.Position - progress;
					ps.Current = pos > 0 ? "RAC " + pos : "CNF " + coach0 + " " + (10 + DataSet.Hash(booking.Pnr + n) % 60);
				}
				else
				{
					ps.Booking = "W/L " + p.Position + "," + booking.Quota + "WL";
					int pos = p.Position - progress;
					if (pos > 0) ps.Current = "W/L " + pos;
					else if (racSlots + pos > 0) ps.Current = "RAC " + (racSlots + pos);
					else ps.Current = "CNF " + coach0 + " " + (10 + DataSet.Hash(booking.Pnr + n) % 60);
				}
				result.Add(ps);
			}
			return result;
		}

		/// <summary>Class of a coach by its code letter (H1 → 1A, A2 → 2A, B3 → 3A, S4 → SL, C1 → CC, E1 → EC).</summary>
		public static string CoachClass(string coach)
		{
			if (string.IsNullOrEmpty(coach) || coach.Length < 2 || !char.IsDigit(coach[1])) return "";
			return coach[0] switch { 'H' => "1A", 'A' => "2A", 'B' => "3A", 'S' => "SL", 'C' => "CC", 'E' => "EC", 'D' => "2S", _ => "" };
		}

		/// <summary>The date (dd-MM-yyyy etc.) a request names, in several of the forms the app sends.</summary>
		public static DateTime? ParseDate(string text)
		{
			if (string.IsNullOrWhiteSpace(text)) return null;
			text = text.Trim().Replace(" ", "");
			string[] formats = { "dd-MM-yyyy", "d-M-yyyy", "dd/MM/yyyy", "d/M/yyyy", "dd-MMM-yyyy", "d-MMM-yyyy", "yyyy-MM-dd", "dd-MMM", "d-MMM" };
			if (DateTime.TryParseExact(text, formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d)) return d.Date;
			return null;
		}

		/// <summary>The journey date for a day and month (this year, or next year when that date has passed by months).</summary>
		public static DateTime DateFor(string day, string month, string year = null)
		{
			var today = DataSet.Today;
			if (!int.TryParse(day, out int d) || !int.TryParse(month, out int m)) return today;
			int y = today.Year;
			if (!string.IsNullOrEmpty(year) && int.TryParse(year, out int yy)) y = yy;
			else if (today.Month > 4 && m < today.Month - 4) y++;
			try { return new DateTime(y, m, d); } catch (ArgumentOutOfRangeException) { return today; }
		}
	}
}
