/*
 * The two SQLite connections: appDb on RailwaysData.sqlite (reference data: urls, modes, info,
 * stations, train groups, trains, metro stations and the sync counters) and userDb on
 * UserData.sqlite (the user's PNRs, histories, alarms, passengers and caches), both in the app
 * data folder. Open runs once at start; it has NativeHelper.GetLocalFilePath make the reference
 * database on the first run and creates every table the queries use. CreateAppData builds the
 * reference database from the bundled lists; GetLocalFilePath calls it on the first run and again
 * when the app version changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using RailApp.Services;
using SQLite;

namespace RailApp.Helpers
{
	public partial class Database
	{
		public static SQLiteConnection appDb;
		public static SQLiteConnection userDb;
		public static readonly object locker = new object();

		public static void Open()
		{
			lock (locker)
			{
				// The folder may not exist yet where the app runs outside Android.
				string folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);
				string appPath = NativeHelper.GetLocalFilePath("RailwaysData.sqlite", false);
				if (appDb == null)
				{
					appDb = new SQLiteConnection(appPath);
				}
				if (userDb == null)
				{
					userDb = new SQLiteConnection(Path.Combine(folder, "UserData.sqlite"));
				}
				CreateAppTables();
				userDb.CreateTable<pnrstatus>();
				userDb.CreateTable<alarm>();
				userDb.CreateTable<SearchTrainHistory>();
				userDb.CreateTable<FareEnquiryHistroy>();
				userDb.CreateTable<SeatAvailability>();
				userDb.CreateTable<RouteHistory>();
				userDb.CreateTable<LiveStatusHistory>();
				userDb.CreateTable<CoachLocatorModel>();
				userDb.CreateTable<AlertAnnouncementData>();
				userDb.CreateTable<MetroSearchHistory>();
				userDb.CreateTable<UserInfo>();
				userDb.CreateTable<PassengerInfo>();
				userDb.CreateTable<AlarmInfo>();
				userDb.CreateTable<SeatStatus>();
				userDb.CreateTable<FareStatus>();
				userDb.CreateTable<PopularTrains>();
				userDb.CreateTable<PopularStations>();
			}
		}

		static void CreateAppTables()
		{
			appDb.CreateTable<GetUrls>();
			appDb.CreateTable<RailwayMode>();
			appDb.CreateTable<RailwayInfo>();
			appDb.CreateTable<RailwayStations>();
			appDb.CreateTable<Rail_TrainGroup>();
			appDb.CreateTable<Rail_TrainList>();
			appDb.CreateTable<Rail_MetroList>();
			appDb.CreateTable<Updated_Dates>();
		}

		/// <summary>
		/// Replaces the file at dbPath with a reference database filled from the bundled lists. Each
		/// sync counter starts one day after the newest record of its list, as StartSync moves it.
		/// </summary>
		public static void CreateAppData(string dbPath)
		{
			lock (locker)
			{
				if (appDb != null)
				{
					appDb.Close();
					appDb = null;
				}
				if (File.Exists(dbPath))
				{
					File.Delete(dbPath);
				}
				appDb = new SQLiteConnection(dbPath);
				CreateAppTables();

				var urls = JsonConvert.DeserializeObject<List<RestUrls>>(NativeHelper.FileList("geturls"));
				var modes = JsonConvert.DeserializeObject<List<RestRailwayMode>>(NativeHelper.FileList("getrailwaymode"));
				var infos = JsonConvert.DeserializeObject<List<RestRailwayInfo>>(NativeHelper.FileList("getrailwayinfo"));
				var stations = JsonConvert.DeserializeObject<List<RestRailwayStations>>(NativeHelper.FileList("getstations"));
				var trains = JsonConvert.DeserializeObject<List<RestTrainList>>(NativeHelper.FileList("gettrains"));
				var metros = JsonConvert.DeserializeObject<List<RestMetroList>>(NativeHelper.FileList("getmetros"));
				SaveUrlInfo(urls);
				SaveModeInfo(modes);
				SaveRailInfo(infos);
				SaveStationInfo(stations);
				SaveTrainGroupInfo(JsonConvert.DeserializeObject<List<RestTrainGroup>>(NativeHelper.FileList("gettraingroup")));
				SaveTrainInfo(trains);
				SaveMetroInfo(metros);

				var counters = new Dictionary<string, IEnumerable<DateTime>>
				{
					{ "UrlCounter", urls.Select(x => x.DateUpdated) },
					{ "ModeCounter", modes.Select(x => x.DateUpdated) },
					{ "InfoCounter", infos.Select(x => x.DateUpdated) },
					{ "StationCounter", stations.Select(x => x.DateUpdated) },
					{ "TrainCounter", trains.Select(x => x.DateUpdated) },
					{ "MetroCounter", metros.Select(x => x.DateUpdated) }
				};
				int id = 1;
				foreach (var counter in counters)
				{
					appDb.Insert(new Updated_Dates()
					{
						Id = id++,
						Name = counter.Key,
						Updated_Date = counter.Value.Any() ? counter.Value.Max().AddDays(1).ToString("yyyy-MM-dd HH:mm:ss.fff") : ""
					});
				}
			}
		}
	}
}
