/*
 * Stand-in for the app's backend (continued): the form posts by mode= to siteUrlValue and the sync counters'
 * records (the bundled asset formats: RestUrls, RestRailwayMode, RestRailwayInfo, RestRailwayStations,
 * RestTrainList, RestMetroList), computed from the data set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Servers
{
	public partial class Backend
	{
		static readonly string[] RailClassOrder = { "1A", "2A", "3A", "CC", "FC", "SL", "2S", "3E", "GEN", "EA", "EC", "EV", "" };

		async Task<string> FormPost(Request r)
		{
			var fields = r.RawForm();
			string mode = (fields.TryGetValue("mode", out var m) ? m : "").Trim().ToLowerInvariant();
			string F(string key) => r.Field(key);
			if (RailApiModes.Contains(mode))
			{
				var copy = new Dictionary<string, string>(fields);
				if (!copy.ContainsKey("langcode")) copy["langcode"] = "en";
				return await AppParser.Run(copy, data.Settings.TryGetValue("ApiCaptchaUrl", out var captcha) ? captcha : "").ConfigureAwait(false);
			}
			switch (mode)
			{
				case "setting": return Setting(fields);
				case "routebynumber": return RouteByNumber(F("trnno").Length > 0 ? F("trnno") : F("trncode"));
				case "findtrain": return FindTrain(F("trnno"), F("trnname"), F("src_stncode"), F("dstn_stncode"), F("train_class"), F("day"), F("month"), F("year"));
				case "stationlist": return Envelope(true, "Success", data.Stations.Select(s => new { StationCode = s.Code, StationName = s.Name }));
				case "": return Envelope(false, "#Railways server is busy. Please try later.");
				default: return Envelope(false, "#Railways server is busy. Please try later.");
			}
		}

		static readonly object siteFolderLock = new object();

		/// <summary>The backend answers mode=setting with the app's own RailApi.ProcessSetting, which lists the site's
		/// files/ folders relative to the current directory: it runs in a folder holding this site's pages, and the
		/// site-relative File_Urls it gives are made absolute, as the app downloads and opens them directly.</summary>
		string Setting(Dictionary<string, string> fields)
		{
			string root = Path.Combine(Path.GetTempPath(), "railapp-standin-site", Environment.ProcessId.ToString(CultureInfo.InvariantCulture));
			var files = new List<(string Path, string Text)> { ("files/meal_menu/meal_menu.html", MealMenu()), ("files/refund_rules/refund_rules.html", RefundRules()) };
			files.AddRange(data.Classes.Where(c => c.Catering > 0).Select(c => ("files/menumeals/" + c.Code + ".png", "")));
			string reply;
			lock (siteFolderLock)
			{
				Directory.CreateDirectory(Path.Combine(root, "files", "railway_budget"));
				foreach (var f in files)
				{
					Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(root, f.Path)));
					File.WriteAllText(Path.Combine(root, f.Path), f.Text);
				}
				string cwd = Environment.CurrentDirectory;
				try
				{
					Environment.CurrentDirectory = root;
					reply = new RailApp.Services.RailApi(new Dictionary<string, string>(fields)).ProcessRequest().GetAwaiter().GetResult().Content.ReadAsStringAsync().GetAwaiter().GetResult();
				}
				finally { Environment.CurrentDirectory = cwd; }
			}
			var json = JObject.Parse(reply);
			foreach (var url in json.SelectTokens("Data.*[*].File_Url").OfType<JValue>().Where(u => ((string)u).StartsWith("/")))
				url.Value = SiteRoot + (string)url;
			return json.ToString(Newtonsoft.Json.Formatting.None);
		}

		static string TimeText(int minutes) => (minutes / 60).ToString("00") + ":" + (minutes % 60).ToString("00");

		string RouteByNumber(string trnno)
		{
			var t = data.Train(trnno);
			if (t == null) return Envelope(false, "Please enter a valid train number");
			int total = TravelMinutes(t, t.Source.Code, t.Destination.Code);
			var stops = t.Route.Select((s, i) =>
			{
				var st = data.Station(s.Code);
				int halt = string.IsNullOrEmpty(s.Arr) || string.IsNullOrEmpty(s.Dep) ? 0 : (int)((TimeSpan.Parse(s.Dep) - TimeSpan.Parse(s.Arr) + TimeSpan.FromDays(1)).TotalMinutes % 1440);
				return new
				{
					SerialNumber = (i + 1).ToString(), StationCode = s.Code, StationName = st?.Name ?? s.Code,
					ArrivalTime = s.Arr == "" ? "Source" : s.Arr, DepartureTime = s.Dep == "" ? "Destination" : s.Dep, HaltTime = halt.ToString(),
					Distance = s.Km.ToString(), PlatForm = s.Platform, AvgDelay = t.DelayBase.ToString(), Days = s.Day.ToString(),
					Lattitude = (st?.Lat ?? 0).ToString(CultureInfo.InvariantCulture), Longitude = (st?.Lon ?? 0).ToString(CultureInfo.InvariantCulture),
				};
			}).ToList();
			var route = new
			{
				TrainName = t.Name, TrainNumber = t.No, TrainType = t.Group, TrainGroup = t.Group, SpecialInfo = "", RunsOn = t.RunsYN,
				SourceStation = data.StationName(t.Source.Code), SourceStationCode = t.Source.Code,
				DestinationStation = data.StationName(t.Destination.Code), DestinationStationCode = t.Destination.Code,
				DepartureTime = t.Source.Dep, ArrivalTime = t.Destination.Arr, TotalTime = TimeText(total), Distance = t.Destination.Km.ToString(),
				Speed = (t.Destination.Km * 60 / Math.Max(1, total)).ToString(), Pantry = t.Pantry ? "1" : "0", BoardCatering = t.Catering ? "1" : "0", ECatering = "1",
				Coaches = string.Join(",", t.Coaches), Runsday = t.RunDaysText, TrainCode = t.No, RouteListObjectsList = stops,
			};
			return Envelope(true, "Success", route);
		}

		/// <summary>Trains by number, by name, or between two stations (optionally on a date and with a class), with fares and seats.</summary>
		string FindTrain(string trnno, string trnname, string src, string dst, string trainClass, string day, string month, string year)
		{
			List<(TrainInfo Train, Stop From, Stop To)> found;
			if (trnno.Length > 0) found = data.Trains.Where(t => t.No.StartsWith(trnno.Split('-')[0].Trim())).Select(t => (t, t.Source, t.Destination)).ToList();
			else if (trnname.Length > 0) found = data.Trains.Where(t => t.Name.IndexOf(trnname.Trim(), StringComparison.OrdinalIgnoreCase) >= 0).Select(t => (t, t.Source, t.Destination)).ToList();
			else found = data.TrainsBetween(src, dst).Select(t => (t, t.StopAt(src), t.StopAt(dst))).ToList();
			DateTime? date = day.Length > 0 && month.Length > 0 && !day.Equals("NaN", StringComparison.OrdinalIgnoreCase) ? Rail.DateFor(day, month, year) : (DateTime?)null;
			var list = new List<object>();
			foreach (var (t, a, b) in found)
			{
				if (date.HasValue && !t.RunsOn(Rail.StartFor(a, date.Value))) continue;
				if (trainClass.Length > 0 && !t.Classes.Contains(trainClass.Trim().ToUpperInvariant())) continue;
				int minutes = TravelMinutes(t, a.Code, b.Code);
				var journey = date ?? NextRun(t, a);
				string runsAtBoarding = string.Concat(Enumerable.Range(0, 7).Select(i => t.Runs[((i - (a.Day - 1)) % 7 + 7) % 7] == '1' ? "Y," : "N,"));
				list.Add(new
				{
					TrainNumber = t.No, TrainName = t.Name, From = data.StationName(a.Code), DepartureTime = a.Dep, To = data.StationName(b.Code), ArrivalTime = b.Arr,
					TravelTime = TimeText(minutes), RunsOn = runsAtBoarding, SourceStationCode = a.Code, DestinationStationCode = b.Code,
					TrainAvailableClasses = string.Concat(RailClassOrder.Where(c => t.Classes.Contains(c)).Select(c => c + ",")), TrainCode = t.No, TrainType = t.Group,
					SpecialInfo = "", Runsday = t.RunDaysText, Distance = (b.Km - a.Km) + " km", Speed = ((b.Km - a.Km) * 60 / Math.Max(1, minutes)) + " km/hr",
					Pantry = t.Pantry ? "1" : "0", BoardCatering = t.Catering ? "1" : "0", ECatering = "1", Day = a.Day.ToString(), Day1 = b.Day.ToString(), IsOnlyPassenger = false,
					ClassList = t.Classes.Select(c => new { TrainAvailableClasses = c, Fare = rail.FareTotal(t, a.Code, b.Code, c).ToString(), SeatAvail = rail.SeatStatus(t, a.Code, c, "GN", journey) }).ToList(),
				});
			}
			return list.Count > 0 ? Envelope(true, "Success", list) : Envelope(false, "No direct trains found", new object[0]);
		}

		static DateTime NextRun(TrainInfo t, Stop at)
		{
			var d = DataSet.Today;
			for (int i = 0; i < 8 && !t.RunsOn(Rail.StartFor(at, d)); i++) d = d.AddDays(1);
			return d;
		}

		// ---------------- sync counter records ----------------

		/// <summary>All records of one counter (each with DateUpdated), in the bundled asset formats.</summary>
		public IEnumerable<JObject> Records(string counter)
		{
			var updated = data.UpdatedDate;
			switch (counter)
			{
				case "geturls":
					return data.Urls.Select(u => JObject.FromObject(new
					{
						u.Id, u.Name, u.Url, u.Referer, u.Host, u.Origin, u.Method, u.Data, u.LocalParsing, Activated = true, Deleted = false, DateUpdated = data.UpdatedOf(u),
					}));
				case "getrailwaymode":
					return data.Modes.Select(x => JObject.FromObject(new { x.Id, x.Name, Activated = true, Deleted = false, DateUpdated = updated }));
				case "getrailwayinfo":
					return data.Info.Select(x => JObject.FromObject(new { x.Id, x.Code, x.Name, x.Mode, x.Sequence, x.Type, Activated = true, Deleted = false, DateUpdated = updated }));
				case "getstations":
					return data.Stations.Select((s, i) => JObject.FromObject(new
					{
						Id = (long)(i + 1), _id = (long)(i + 1), StationName = s.Name, StationCode = s.Code, StationNameAndCode = s.Name + "-" + s.Code,
						Latitude = s.Lat.ToString("0.0000", CultureInfo.InvariantCulture), Longitude = s.Lon.ToString("0.0000", CultureInfo.InvariantCulture), s.State, s.Zone,
						DisabledFrom = false, DisabledTo = false, Activated = true, Deleted = false, DateUpdated = updated,
					}));
				case "gettrains":
					return data.Trains.Select((t, i) => TrainRecord(t, i + 1, updated));
				case "gettraingroup":
					return data.Stations.Select((s, i) => JObject.FromObject(new { Id = (long)(i + 1), StnCode = s.Code, StationGroup = s.Code }));
				case "getmetros":
				{
					var result = new List<JObject>();
					long id = 0;
					foreach (var city in data.Metro)
					{
						var seen = new HashSet<string>();
						foreach (var line in city.Lines)
						{
							for (int i = 0; i < line.Stations.Count; i++)
							{
								var st = line.Stations[i];
								string name = (string)st[0];
								if (!seen.Add(name)) continue;
								bool junction = city.Lines.Count(l => l.Stations.Any(x => (string)x[0] == name)) > 1;
								id++;
								result.Add(JObject.FromObject(new
								{
									Id = id, _id = id, Station = name, Code = (string)st[1], Latitude = ((double)st[2]).ToString("0.0000", CultureInfo.InvariantCulture),
									Longitude = ((double)st[3]).ToString("0.0000", CultureInfo.InvariantCulture), IsJunction = junction ? 1L : 0L, xCord = (long)i, yCord = (long)line.Id,
									MetroType = ((MetroTypeName)city.Type).ToString(), Isactive = true, IsUnderGround = city.Underground.Contains(name) ? 1L : 0L, DateUpdated = updated,
								}));
							}
						}
					}
					return result;
				}
				default:
					return Enumerable.Empty<JObject>();
			}
		}

		/// <summary>The app's metro type names (Enums.MetroType), by number.</summary>
		enum MetroTypeName { DMRC = 1, BMRC = 2, JMRC = 3, CMRC = 4, KMRC = 5, MMRC = 6, HMRC = 7, KOMRC = 8, LMRC = 9, PMRC = 10 }

		JObject TrainRecord(TrainInfo t, long id, DateTime updated)
		{
			int total = TravelMinutes(t, t.Source.Code, t.Destination.Code);
			var stops = t.Route.Select(s =>
			{
				int halt = string.IsNullOrEmpty(s.Arr) || string.IsNullOrEmpty(s.Dep) ? 0 : (int)((TimeSpan.Parse(s.Dep) - TimeSpan.Parse(s.Arr) + TimeSpan.FromDays(1)).TotalMinutes % 1440);
				return s.Day + "^" + s.Km + "^" + s.Arr + "|" + s.Dep + "^" + halt + "^" + s.Platform;
			});
			return JObject.FromObject(new
			{
				Id = id, TrainNo = t.No, TrainCode = t.No, TrainName = t.Name, Coaches = string.Join(",", t.Coaches),
				SourceStationCode = t.Source.Code, Starts = data.StationName(t.Source.Code), DestinationStationCode = t.Destination.Code, Ends = data.StationName(t.Destination.Code),
				DepartureTime = t.Source.Dep, ArrivalTime = t.Destination.Arr, TrainTime = TimeText(total), TotalTime = TimeText(total).Replace(':', '.'),
				RunsOn = t.RunsYN + ",", Runsday = string.Join(" ", Enumerable.Range(0, 7).Where(i => t.Runs[i] == '1').Select(i => DataSet.DayNames[i])),
				SpecialInfo = "", TrainType = t.Group, Pantry = t.Pantry ? "1" : "0", BoardCatering = t.Catering ? "1" : "0", ECatering = "0",
				Distance = t.Destination.Km + " km", Speed = (int)Math.Round(t.Destination.Km * 60.0 / Math.Max(1, total), MidpointRounding.AwayFromZero) + " km/hr",
				TrainSRC = "," + string.Join(",", t.Route.Select(s => s.Code)) + ",", RinfoSourceStationCode = string.Join(",", t.Route.Select(s => data.StationName(s.Code))),
				DArriveDeparts = string.Join(",", stops), Trainclassesnum = string.Concat(RailClassOrder.Select(c => t.Classes.Contains(c) ? '1' : '0')), IsOnlyPassenger = false,
				Activated = true, Deleted = false, DateUpdated = updated,
			});
		}
	}
}
