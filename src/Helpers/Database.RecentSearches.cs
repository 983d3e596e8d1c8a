/*
 * Keeps the user's recent train and station searches in userDb, and reads departure times from
 * appDb. Rows with IsPopular false are recent searches and rows with IsPopular true are popular
 * stations. The save methods insert a new row or refresh the timestamp of an existing one, and the
 * delete methods then use that timestamp to keep only the seven newest. PerformDbOperation creates
 * any missing tables, which the other userDb queries need before they can run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Android.Content;
using SQLite;
using RailApp.Services;

namespace RailApp.Helpers
{
    public partial class Database
    {
		#region Recent Popular Train And Stations

		/// <summary>
		/// Looks for an existing match by TrainNo among recent rows only. A popular row with the
		/// same number is ignored, so a separate recent row gets inserted. A match only has its
		/// DateTime refreshed, and its name, stations and RunsOn stay as first saved.
		/// </summary>
		public static void SaveRecentSearchTrains(PopularTrains recentTrain)
		{
			if (userDb != null)
			{
				var trainExists = userDb.Table<PopularTrains>().Where(x => x.TrainNo == recentTrain.TrainNo && x.IsPopular == false).FirstOrDefault();
				if (trainExists == null)
				{
					// Copies fields into a new object rather than inserting the argument, so the
					// caller's Id, IsPopular and DateTime are never used.
					trainExists = new PopularTrains();
					trainExists.TrainName = recentTrain.TrainName;
					trainExists.TrainNo = recentTrain.TrainNo;
					trainExists.Starts = recentTrain.Starts;
					trainExists.Ends = recentTrain.Ends;
					trainExists.SourceStationCode = recentTrain.SourceStationCode;
					trainExists.DestinationStationCode = recentTrain.DestinationStationCode;
					trainExists.RunsOn = recentTrain.RunsOn;
					trainExists.IsPopular = false;
					trainExists.DateTime = DateTime.Now;
					userDb.Insert(trainExists);
				}
				else
				{
					trainExists.DateTime = DateTime.Now;
					userDb.Update(trainExists);
				}
			}
		}

		public static void PerformDeletePopularTrains()
		{
			if (userDb != null)
			{
				int num_limit = 7;
				// Newest first, so indexes 0 to 6 survive. For example, with 10 recent rows,
				// indexes 7, 8 and 9 are deleted, which are the three oldest.
				List<PopularTrains> recentStationSearch_List = userDb.Table<PopularTrains>().Where(x => x.IsPopular == false).OrderByDescending(x => x.DateTime).ToList();
				if (recentStationSearch_List.Count > num_limit)
				{
					for (int i = 0; i < recentStationSearch_List.Count; i++)
					{
						if (i > num_limit - 1 && i < recentStationSearch_List.Count)
						{
							userDb.Execute("Delete From PopularTrains Where Id = ?", recentStationSearch_List[i].Id);
						}
					}
				}
			}
		}

		public static List<PopularStations> PopularStationList()
		{
			if (userDb != null)
			{
				// Unordered; gives null rather than an empty list when userDb is null.
				return userDb.Table<PopularStations>().Where(x => x.IsPopular == true).ToList();
			}
			return null;
		}


		public static List<PopularStations> RecentStationsList()
		{
			if (userDb != null)
			{
				return userDb.Table<PopularStations>().Where(x => x.IsPopular == false).OrderByDescending(h => h.DateTime).ToList();
			}
			return null;
		}


		public static void SaveRecentSearchStations(PopularStations recentTrain)
		{
			if (userDb != null)
			{
				// Matches on StationName, not StationCode, so the same code under two names gives
				// two rows.
				var stationExists = userDb.Table<PopularStations>().Where(x => x.StationName == recentTrain.StationName && x.IsPopular == false).FirstOrDefault();
				if (stationExists == null)
				{
					stationExists = new PopularStations();
					stationExists.StationName = recentTrain.StationName;
					stationExists.StationCode = recentTrain.StationCode;
					stationExists.IsPopular = false;
					stationExists.DateTime = DateTime.Now;
					userDb.Insert(stationExists);
				}
				else
				{
					stationExists.DateTime = DateTime.Now;
					userDb.Update(stationExists);
				}
			}
		}

		public static void PerformDeletePopularStations()
		{
			if (userDb != null)
			{
				int num_limit = 7;
				// Same seven-row limit and newest-first trimming as for trains, applied to the
				// station table.
				List<PopularStations> recentStationSearch_List = userDb.Table<PopularStations>().Where(x => x.IsPopular == false).OrderByDescending(x => x.DateTime).ToList();
				if (recentStationSearch_List.Count > num_limit)
				{
					for (int i = 0; i < recentStationSearch_List.Count; i++)
					{
						if (i > num_limit - 1 && i < recentStationSearch_List.Count)
						{
							userDb.Execute("Delete From PopularStations Where Id = ?", recentStationSearch_List[i].Id);
						}
					}
				}
			}
		}



		#endregion


		#region Performance Database Operation


		public static void PerformDbOperation()
        {          
               if (userDb != null)
               {
				   // Table names are compared in lower case, so a table created with different
				   // casing still counts as existing.
				   var masterTables = userDb.Table<sqlite_master>().Where(x => x.type.ToLower() == "table").ToList();
					string[] createTables = new string[] { "PopularStations", "PopularTrains" };
					if (masterTables != null)
					{
						foreach (var item in createTables)
						{
							var master = masterTables.Where(x => x.name.ToLower() == item.ToLower()).FirstOrDefault();
							if (master == null)
							{
								string createtableQuery = null;
								if (item == "PopularStations")
								{
									createtableQuery = "CREATE TABLE PopularStations (Id INTEGER primary key AUTOINCREMENT, StationName TEXT, StationCode TEXT, IsPopular boolean,DateTime DateTime)";
									userDb.Execute(createtableQuery);
								}
								else if (item == "PopularTrains")
								{
									// This schema has no RunsOn column. The AddColumn call below
									// handles it, and runs on every call, even when the table
									// already existed.
									createtableQuery = "CREATE TABLE PopularTrains (Id INTEGER primary key AUTOINCREMENT, TrainName TEXT, TrainNo TEXT, Starts TEXT,Ends TEXT, SourceStationCode TEXT, DestinationStationCode TEXT, IsPopular boolean,DateTime DateTime)";
									userDb.Execute(createtableQuery);
								}
							}
						}
					}
					AddColumn("PopularTrains", "RunsOn", true);
				}

        }

		public static string GetTrainDepartureTime(string trainNum)
        {
			if (appDb != null)
            {
				// The train number is matched exactly as text. Returns the first row's
				// DepartureTime, or null if no row matches.
				var trainData = appDb.Table<Rail_TrainList>().Where(x => x.TrainNo == trainNum).ToList();
				return trainData.Select(x => x.DepartureTime).FirstOrDefault();
			}
			return null;
        }

        #endregion
    }



}
