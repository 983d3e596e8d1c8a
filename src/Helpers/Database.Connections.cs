/*
 * The two SQLite connections: appDb on RailwaysData.sqlite (reference data: urls, modes, info,
 * stations, train groups, trains, metro stations and the sync counters) and userDb on
 * UserData.sqlite (the user's PNRs, histories, alarms, passengers and caches), both in the app
 * data folder. Open runs once at start; it has NativeHelper.GetLocalFilePath copy the bundled
 * reference database on the first run and creates the user tables. The first sync
 * (Database.StartSync) creates the reference tables and fills them from the bundled lists.
 */
using System;
using System.IO;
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
	}
}
