/*
 * Stand-in (replaces the outside servers' databases): the small data set every server stand-in answers from,
 * loaded from the embedded Data/dataset.json (stations, trains with routes and run days, classes and fares per km,
 * quotas, bookings, exceptional trains per day, metro lines, matches, movies, places, photos, cabs, posts), plus
 * the clock the stand-ins use.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Servers
{
	public class StationInfo
	{
		public string Code, Name, State, Zone;
		public double Lat, Lon;
	}

	/// <summary>One stop: [code, arrival, departure, day, km, platform]; "" arrival at the source, "" departure at the end.</summary>
	public class Stop
	{
		public string Code, Arr, Dep, Platform;
		public int Day, Km;
	}

	public class TrainInfo
	{
		public string No, Name, Type, Group;
		/// <summary>Seven 0/1 flags, Monday first.</summary>
		public string Runs;
		public List<string> Classes = new List<string>();
		public bool Pantry, Catering;
		public int DelayBase;
		public List<string> Coaches = new List<string>();
		[JsonIgnore] public List<Stop> Route = new List<Stop>();
		[JsonProperty("stops")] public List<JArray> StopsRaw { set { Route = value.Select(a => new Stop { Code = (string)a[0], Arr = (string)a[1], Dep = (string)a[2], Day = (int)a[3], Km = (int)a[4], Platform = (string)a[5] }).ToList(); } }

		public Stop StopAt(string code) => Route.FirstOrDefault(s => string.Equals(s.Code, code, StringComparison.OrdinalIgnoreCase));
		public int IndexOf(string code) => Route.FindIndex(s => string.Equals(s.Code, code, StringComparison.OrdinalIgnoreCase));
		public Stop Source => Route[0];
		public Stop Destination => Route[Route.Count - 1];
		/// <summary>Runs on the date it starts from its source (Monday-first flags).</summary>
		public bool RunsOn(DateTime start) => Runs[((int)start.DayOfWeek + 6) % 7] == '1';
		/// <summary>"Daily" or "Mon Wed Thu Sun".</summary>
		public string RunDaysText => Runs == "1111111" ? "Daily" : string.Join(" ", Enumerable.Range(0, 7).Where(i => Runs[i] == '1').Select(i => DataSet.DayNames[i]));
		/// <summary>"Y,N,Y,..." Monday first.</summary>
		public string RunsYN => string.Join(",", Runs.Select(c => c == '1' ? "Y" : "N"));
		/// <summary>Superfast trains (Rajdhani, Shatabdi, SF) carry the superfast charge.</summary>
		public bool Superfast => Type == "RAJ" || Type == "SHTB" || Type == "SF";
		public string TypeName => Type switch { "RAJ" => "Rajdhani", "SHTB" => "Shatabdi", "SF" => "Superfast", _ => "Express" };
	}

	public class ClassInfo
	{
		public string Code, Name;
		public double PerKm;
		public int Reservation, Superfast, TatkalPct, TatkalMin, TatkalMax, Catering, Berths;
		public bool Gst;
	}

	public class QuotaInfo
	{
		public string Code, Name;
		public double Share;
		public int OpenDays;
	}

	public class Passenger
	{
		public string Name, Gender, Booking, Coach;
		public int Age, Berth, Position;
	}

	public class Booking
	{
		public string Pnr, Train, From, To, Boarding, Class, Quota;
		public int DayOffset, BookedDaysAgo;
		public List<Passenger> Passengers = new List<Passenger>();
	}

	public class TrainException
	{
		public string Train, Type, From, To, Via;
		public List<int> Days = new List<int>();
		public int Delay;
	}

	public class MetroLine
	{
		public int Id;
		public string Name, Color, ColorCode;
		public double Minutes;
		/// <summary>[name, code, lat, lon, km from the previous station]</summary>
		public List<JArray> Stations = new List<JArray>();
	}

	public class MetroCity
	{
		public int Type;
		public string City;
		public double FarePerKm;
		public int MinFare, MaxFare;
		public List<string> Underground = new List<string>();
		public List<MetroLine> Lines = new List<MetroLine>();
	}

	public class Innings
	{
		public string Team, Fow, Dnb;
		public int Extras;
		/// <summary>[name, dismissal, runs, balls, fours, sixes]</summary>
		public List<JArray> Batsmen = new List<JArray>();
		/// <summary>[name, overs, maidens, runs, wickets]</summary>
		public List<JArray> Bowlers = new List<JArray>();
	}

	public class Match
	{
		public int Id, DayOffset;
		public string Team1, Team2, Place, Number, Start, Status;
		public List<Innings> Innings = new List<Innings>();
	}

	public class NewsItem { public string Title, Content; public int DayOffset; }

	public class Movie
	{
		public int Id, DayOffset, Runtime;
		public string Title, Overview, Genre, Language;
		public double Vote;
		public bool NowPlaying;
		public List<string> Cast = new List<string>();
	}

	public class Place
	{
		public string Id, Name, Vicinity, Phone, Website;
		public List<string> Types = new List<string>();
		public double Lat, Lon, Rating;
	}

	public class Photo { public double Lat, Lon; public string Caption, File; }

	public class CabProduct
	{
		public string Provider, Id, Name;
		public int Capacity, PerKm, Base;
		public List<double[]> Positions = new List<double[]>();
	}

	public class Post { public string Name, Description, Page; public int DayOffset; }
	public class Notice { public int Id, DayOffset; public string Message, Type, Page; }
	public class FeedbackSeed { public int Rating; public string Welcome, Reply; }
	public class VersionInfo { public string Version, WhatNew; }

	public class UrlRecord
	{
		public long Id;
		public string Name, Url, Referer, Host, Origin, Method, Data;
		public int LocalParsing;
		/// <summary>"yyyy-MM-dd HH:mm:ss" when the record changed after the data set's date (null: the data set's date).</summary>
		public string Updated;
	}

	public class ModeRecord { public long Id; public string Name; }
	public class InfoRecord { public long Id; public string Code, Name, Mode, Sequence; public long Type; }

	public class DataSet
	{
		public static readonly string[] DayNames = { "Mon", "Tue", "Wed", "Thu", "Fri", "Sat", "Sun" };

		public string Updated;
		public List<StationInfo> Stations = new List<StationInfo>();
		public List<TrainInfo> Trains = new List<TrainInfo>();
		public List<ClassInfo> Classes = new List<ClassInfo>();
		public List<QuotaInfo> Quotas = new List<QuotaInfo>();
		public Dictionary<string, int> Concessions = new Dictionary<string, int>();
		public int SeniorAge = 60;
		public List<Booking> Bookings = new List<Booking>();
		public List<TrainException> Exceptions = new List<TrainException>();
		public List<MetroCity> Metro = new List<MetroCity>();
		public List<Match> Matches = new List<Match>();
		public List<NewsItem> News = new List<NewsItem>();
		public List<Movie> Movies = new List<Movie>();
		public List<Place> Places = new List<Place>();
		public List<Photo> Photos = new List<Photo>();
		public List<CabProduct> Cabs = new List<CabProduct>();
		public List<Post> Twitters = new List<Post>();
		public List<Notice> Notifications = new List<Notice>();
		public FeedbackSeed Feedback = new FeedbackSeed();
		public List<string> Games = new List<string>();
		public List<VersionInfo> Versions = new List<VersionInfo>();
		public Dictionary<string, string> Settings = new Dictionary<string, string>();
		public List<UrlRecord> Urls = new List<UrlRecord>();
		public List<ModeRecord> Modes = new List<ModeRecord>();
		public List<InfoRecord> Info = new List<InfoRecord>();

		/// <summary>Reads the embedded data set.</summary>
		public static DataSet Load()
		{
			using var stream = typeof(DataSet).Assembly.GetManifestResourceStream("Servers.dataset.json")
				?? throw new InvalidOperationException("dataset.json is not embedded");
			using var reader = new StreamReader(stream);
			return JsonConvert.DeserializeObject<DataSet>(reader.ReadToEnd());
		}

		/// <summary>The date the records were last changed (the sync counters hand out records newer than a device's date).</summary>
		public DateTime UpdatedDate => DateTime.ParseExact(Updated, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
		public DateTime UpdatedOf(UrlRecord u) => u.Updated == null ? UpdatedDate : DateTime.ParseExact(u.Updated, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
		/// <summary>The newest change of any record (a device synced before it needs a sync).</summary>
		public DateTime LatestUpdate => Urls.Select(UpdatedOf).Append(UpdatedDate).Max();

		/// <summary>
		/// The stand-ins' clock: the machine's local time, taken as Indian time, so that "today" is the day the app's
		/// own screens (DateTime.Now) call today.
		/// </summary>
		public static DateTime Now => DateTime.Now;
		public static DateTime Today => Now.Date;

		public StationInfo Station(string code) => Stations.FirstOrDefault(s => string.Equals(s.Code, code?.Trim(), StringComparison.OrdinalIgnoreCase));
		public string StationName(string code) => Station(code)?.Name ?? code;
		public TrainInfo Train(string no)
		{
			no = (no ?? "").Trim();
			int dash = no.IndexOf('-');
			if (dash > 0) no = no.Substring(0, dash).Trim();
			return Trains.FirstOrDefault(t => t.No == no);
		}
		public ClassInfo Class(string code) => Classes.FirstOrDefault(c => string.Equals(c.Code, code?.Trim(), StringComparison.OrdinalIgnoreCase));
		public QuotaInfo Quota(string code) => Quotas.FirstOrDefault(q => string.Equals(q.Code, code?.Trim(), StringComparison.OrdinalIgnoreCase)) ?? Quotas[0];
		public Booking Booking(string pnr) => Bookings.FirstOrDefault(b => b.Pnr == (pnr ?? "").Trim());

		/// <summary>Trains calling at both stations, from before to (in that order).</summary>
		public IEnumerable<TrainInfo> TrainsBetween(string from, string to)
			=> Trains.Where(t => t.IndexOf(from) >= 0 && t.IndexOf(to) > t.IndexOf(from));

		/// <summary>Great-circle distance in km.</summary>
		public static double Km(double lat1, double lon1, double lat2, double lon2)
		{
			double r = 6371.0, dLat = (lat2 - lat1) * Math.PI / 180, dLon = (lon2 - lon1) * Math.PI / 180;
			double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1 * Math.PI / 180) * Math.Cos(lat2 * Math.PI / 180) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
			return r * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
		}

		/// <summary>A stable small number from text (the stand-ins' "randomness" is a function of the request).</summary>
		public static int Hash(string text)
		{
			unchecked
			{
				int h = 17;
				foreach (char c in text ?? "") h = h * 31 + c;
				return h & 0x7fffffff;
			}
		}
	}
}
