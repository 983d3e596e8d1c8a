/*
 * Reads and writes two SQLite-net connections: appDb holds server-supplied reference data
 * (stations, modes, info entries, URL entries), and userDb holds the user's histories, alarms,
 * coach positions and PNR status. Every method checks its connection for null first. If it is
 * null, writers do nothing and readers return null, so callers must tell a null result apart from
 * an empty list. The bulk Save…Info methods insert only activated, undeleted rows inside one
 * transaction, while the single-item Save… methods look up an existing row and then update it or
 * insert a new one. AddColumn and DropTable change the userDb schema, and any error they hit is
 * logged and swallowed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RailApp.Helpers;
using RailApp.Services;
using SQLite;
using Newtonsoft.Json;

namespace RailApp.Helpers
{
	public partial class Database
	{
		/// <summary>
		/// Lowercases the input and takes the first station whose code starts with it or whose
		/// combined name-and-code contains it, so "ndl" matches a code "NDLS". It returns an empty
		/// string when nothing matches and null when appDb is not open. A null stationName throws
		/// at ToLower.
		/// </summary>
		public static string GetStationCode(string stationName)
		{
			if (appDb != null)
			{
				stationName = stationName.ToLower();
				var station = appDb.Table<RailwayStations>().Where(x => x.StationCode.ToLower().StartsWith(stationName) 
					|| x.StationNameAndCode.ToLower().Contains(stationName)).FirstOrDefault();
				return station != null ? station.StationCode : string.Empty;
			}
			return null;
		}

		public static List<RailwayStations> GetStationByCodes(string stncode)
		{
			if (appDb != null)
			{
				// The test runs in the reverse direction: a station is returned when its code
				// occurs anywhere inside stncode. So "NDLS,BCT" yields both stations, and a code
				// that is a substring of a longer code in the string also matches.
				return (appDb.Table<RailwayStations>().Where(x => stncode.Contains(x.StationCode))).ToList();
			}
			return null;
		}

		/// <summary>
		/// Like the other history readers below, this returns rows with higher Ids first.
		/// </summary>
		public static List<SearchTrainHistory> SearchTrainHistoryList()
		{
			if (userDb != null)
			{
				return userDb.Table<SearchTrainHistory>().OrderByDescending(x => x.Id).ToList();
			}
			return null;
		}

		public static List<FareEnquiryHistroy> FareEnquiryHistoryList()
		{
			if (userDb != null)
			{
				return userDb.Table<FareEnquiryHistroy>().OrderByDescending(x => x.Id).ToList();
			}
			return null;
		}

		public static List<SeatAvailability> SeatAvailabilityList()
		{
			if (userDb != null)
			{
				return userDb.Table<SeatAvailability>().OrderByDescending(x => x.Id).ToList();
			}
			return null;
		}

		public static List<RouteHistory> RouteHistoryList()
		{
			if (userDb != null)
			{
				return userDb.Table<RouteHistory>().OrderByDescending(x => x.Id).ToList();
			}
			return null;
		}
		public static RouteHistory RouteHistoryByNumber(string Train_Number)
		{
			if (userDb != null)
			{
				// Both sides are lowercased, so the train number matches exactly but ignores case.
				// A null argument throws here.
				Train_Number = Train_Number.ToLower();
				return userDb.Table<RouteHistory>().Where(x => x.TrainNumber.ToLower() == Train_Number).FirstOrDefault();
			}
			return null;
		}

		public static List<alarm> AlarmList()
		{
			if (userDb != null)
			{
				return userDb.Table<alarm>().OrderByDescending(x => x.id).ToList();
			}
			return null;
		}

        public static List<LiveStatusHistory> LiveStatusHistoryList()
        {
            if (userDb != null)
            {
                // No ordering is applied here, unlike the other history readers.
                return userDb.Table<LiveStatusHistory>().ToList();
            }
            return null;
        }

        public static List<CoachLocatorModel> CoachLocatorModelList()
        {
            if (userDb != null)
            {
                return userDb.Table<CoachLocatorModel>().OrderByDescending(x => x.Id).ToList();
            }
            return null;
        }

		/// <summary>
		/// Wraps the name in double quotes and doubles any quote inside it, so SQLite reads it as
		/// one identifier: my"tab becomes "my""tab". A null name becomes "".
		/// </summary>
		static string QuoteIdentifier(string name)
		{
			return "\"" + (name ?? string.Empty).Replace("\"", "\"\"") + "\"";
		}

        public static void AddColumn(string table, string column, bool IsString)
		{
			if (userDb != null)
			{
				try
				{
					bool IsColumnExist = false;
					var ColumnList = userDb.Query<RestColumn>(string.Format("PRAGMA table_info({0})", QuoteIdentifier(table)));
					// A missing table gives an empty list, so the ALTER still runs, fails, and
					// lands in the catch below.
					if (ColumnList != null && ColumnList.Count > 0)
					{
						var IsColumnExistObj = ColumnList.Where(x => (x.name.ToLower() == column.ToLower())).FirstOrDefault();
						if (IsColumnExistObj != null)
							IsColumnExist = true;
					}
					if (!IsColumnExist && IsString)
					{
						userDb.Execute(string.Format("alter table {0} add column {1} text default '';", QuoteIdentifier(table), QuoteIdentifier(column)));
					}
					if (!IsColumnExist && !IsString)
					{
						userDb.Execute(string.Format("alter table {0} add column {1} int default 0;", QuoteIdentifier(table), QuoteIdentifier(column)));
					}
				}
				catch (Exception ex)
				{
					// Errors are logged and not rethrown, so an upgrade keeps going past a failed
					// column.
					NativeHelper.LogException("DatabaseAddColumn", ex);
				}
			}
		}

		/// <summary>
		/// Errors, such as dropping a table that does not exist, are logged and swallowed.
		/// </summary>
		public static void DropTable(string table)
		{
			if (userDb != null)
			{
				try
				{
					userDb.Execute(string.Format("drop table {0}", QuoteIdentifier(table)));
				}
				catch (Exception ex)
				{
					NativeHelper.LogException("DatabaseDropTable", ex);
				}
			}
		}
		#region RailwayMode
		/// <summary>
		/// Rows inside RunInTransaction are stored together: an exception rolls the whole batch
		/// back and propagates. Plain Insert is used, so existing rows are not replaced.
		/// </summary>
		public static void SaveModeInfo(List<RestRailwayMode> modes)
		{
			if (appDb != null)
			{
				appDb.RunInTransaction(() =>
				{
					foreach (var mode in modes)
					{
						if (mode.Activated && !mode.Deleted)
						{
							RailwayMode obj = new RailwayMode();
							// Convert.ToInt64 on a bool gives 1 or 0, the form in which the flags
							// are stored.
							obj.Activated = Convert.ToInt64(mode.Activated);
							obj.Deleted = Convert.ToInt64(mode.Deleted);
							obj.ModeId = mode.Id.ToString();
							obj.Name = mode.Name;
							obj.Id = mode.Id;
							appDb.Insert(obj);
						}
					}
				});
				appDb.Commit();
			}
		}
		/// <summary>
		/// Upserts one mode, keyed on ModeId, which is the server Id as text. Unlike the bulk save,
		/// this one keeps deactivated or deleted modes and stores their flags as given.
		/// </summary>
		public static void SaveRailwayMode(RestRailwayMode obj)
		{
			if (appDb != null)
			{
				bool IsUpdate = false;
				string modeId = obj.Id.ToString();
				RailwayMode item = appDb.Table<RailwayMode>().Where(x => x.ModeId == modeId).FirstOrDefault();
				if(item != null)
				{
					IsUpdate = true;
				} else
				{
					item = new RailwayMode();
				}
				item.Activated = Convert.ToInt64(obj.Activated);
				item.Deleted = Convert.ToInt64(obj.Deleted);
				item.ModeId = obj.Id.ToString();
				item.Name = obj.Name;
				item.Id = obj.Id;
				if(IsUpdate)
				{
					appDb.Update(item);
				}else
				appDb.Insert(item);
			}
		}
		#endregion

		#region RailwayInfo
		/// <summary>
		/// Same batch rule as SaveModeInfo: only rows with Activated true and Deleted false are
		/// inserted. Mode and Sequence are stored as strings.
		/// </summary>
		public static void SaveRailInfo(List<RestRailwayInfo> infos)
		{
			if (appDb != null)
			{
				appDb.RunInTransaction(() =>
				{
					foreach (var obj in infos)
					{
						if (obj.Activated && !obj.Deleted)
						{
							RailwayInfo item = new RailwayInfo();
							item.Activated = Convert.ToInt64(obj.Activated);
							item.Deleted = Convert.ToInt64(obj.Deleted);
							item.Code = obj.Code;
							item.Mode = obj.Mode.ToString();
							item.Sequence = obj.Sequence.ToString();
							item.Type = obj.Type;
							item.InfoId = obj.Id.ToString();
							item.Name = obj.Name;
							item.Id = obj.Id;
							appDb.Insert(item);
						}
					}
				});
				appDb.Commit();
			}
		}
		/// <summary>
		/// Upserts one info entry keyed on InfoId, which is the server Id as text. Flags are stored
		/// whatever their value.
		/// </summary>
		public static void SaveRailwayInfo(RestRailwayInfo obj)
		{
			if (appDb != null)
			{
				bool IsUpdate = false;
				string infoId = obj.Id.ToString();
				RailwayInfo item = appDb.Table<RailwayInfo>().Where(x => x.InfoId == infoId).FirstOrDefault();
				if (item != null)
				{
					IsUpdate = true;
				}
				else
				{
					item = new RailwayInfo();
				}
				item.Activated = Convert.ToInt64(obj.Activated);
				item.Deleted = Convert.ToInt64(obj.Deleted);
				item.Code = obj.Code;
				item.Mode = obj.Mode.ToString();
				item.Sequence = obj.Sequence.ToString();
				item.Type = obj.Type;
				item.InfoId = obj.Id.ToString();
				item.Name = obj.Name;
				item.Id = obj.Id;
				if (IsUpdate)
				{
					appDb.Update(item);
				}
				else
					appDb.Insert(item);
			}
		}
		#endregion

		#region RailwayStation
		/// <summary>
		/// Inserts only active, undeleted stations in one transaction. Both Id and _id receive the
		/// server Id.
		/// </summary>
		public static void SaveStationInfo(List<RestRailwayStations> infos)
		{
			if (appDb != null)
			{
				appDb.RunInTransaction(() =>
				{
					foreach (var obj in infos)
					{
						if (obj.Activated && !obj.Deleted)
						{
							RailwayStations item = new RailwayStations();
							item.StationName = obj.StationName;
							item.StationCode = obj.StationCode;
							item.StationNameAndCode = obj.StationNameAndCode;
							item.Latitude = obj.Latitude;
							item.Longitude = obj.Longitude;
							item.State = obj.State;
							item.Zone = obj.Zone;
							item.Id = obj.Id;
							item._id = obj.Id;
							appDb.Insert(item);
						}
					}
				});
				appDb.Commit();
			}
		}
		public static void SaveRailwayStation(RestRailwayStations obj)
		{
			if (appDb != null)
			{
				bool IsUpdate = false;
				// An existing row is found either by Id or by identical StationNameAndCode. Its
				// fields are then overwritten, Id and _id included.
				RailwayStations item = appDb.Table<RailwayStations>().Where(x => x.Id == obj.Id || x.StationNameAndCode == obj.StationNameAndCode).FirstOrDefault();
				if (item != null)
				{
					IsUpdate = true;
				}
				else
				{
					item = new RailwayStations();
				}
				item.StationName = obj.StationName;
				item.StationCode = obj.StationCode;
				item.StationNameAndCode = obj.StationNameAndCode;
				item.Latitude = obj.Latitude;
				item.Longitude = obj.Longitude;
				item.State = obj.State;
				item.Zone = obj.Zone;
				item.Id = obj.Id;
				item._id = obj.Id;
				if (IsUpdate)
				{
					appDb.Update(item);
				}
				else
					appDb.Insert(item);
			}
		}
		#endregion

		#region GetUrls
		/// <summary>
		/// Bulk insert of active, undeleted URL entries in one transaction, with every field copied
		/// over unchanged.
		/// </summary>
		public static void SaveUrlInfo(List<RestUrls> urls)
		{
			if (appDb != null)
			{
				appDb.RunInTransaction(() =>
				{
					foreach (var obj in urls)
					{
						if (obj.Activated && !obj.Deleted)
						{
							GetUrls u = new GetUrls();
							u.Id = obj.Id;
							u.Activated = Convert.ToInt64(obj.Activated);
							u.Data = obj.Data;
							u.Deleted = Convert.ToInt64(obj.Deleted);
							u.Host = obj.Host;
							u.Method = obj.Method;
							u.Name = obj.Name;
							u.Origin = obj.Origin;
							u.Referer = obj.Referer;
							u.Url = obj.Url;
							u.LocalParsing = obj.LocalParsing;
							appDb.Insert(u);
						}
					}
				});
				appDb.Commit();
			}
		}
		public static void SaveRailwayUrls(RestUrls obj)
		{
			if (appDb != null)
			{
				bool IsUpdate = false;
				// Unlike modes and info entries, URL entries are matched on the numeric Id
				// directly.
				var item = appDb.Table<GetUrls>().Where(x => x.Id == obj.Id).FirstOrDefault();
				if (item != null)
				{
					IsUpdate = true;
				}
				else
				{
					item = new GetUrls();
				}
				item.Id = obj.Id;
				item.Activated = Convert.ToInt64(obj.Activated);
				item.Data = obj.Data;
				item.Deleted = Convert.ToInt64(obj.Deleted);
				item.Host = obj.Host;
				item.Method = obj.Method;
				item.Name = obj.Name;
				item.Origin = obj.Origin;
				item.Referer = obj.Referer;
				item.Url = obj.Url;
				item.LocalParsing = obj.LocalParsing;
				if (IsUpdate)
				{
					appDb.Update(item);
				}
				else
					appDb.Insert(item);
			}
		}
		public static void DeleteRailwayUrls(long Id)
		{
			// Ids of zero or less are ignored. A missing row is a no-op.
			if (Id > 0 && appDb != null)
			{
				var item = appDb.Table<GetUrls>().Where(x => x.Id == Id).FirstOrDefault();
				if (item != null)
				{
					appDb.Delete(item);
				}
			}
		}
		public static GetUrls FetchRailwayUrlData(string name)
		{
			if (appDb != null)
			{
				// Matches the name ignoring case and returns the first row found, or null.
				return appDb.Table<GetUrls>().Where(x => x.Name.ToLower() == name.ToLower()).FirstOrDefault();
			}
			return null;
		}
		#endregion

		#region pnrstatus
		/// <summary>
		/// Keyed on Pnr. An existing row is overwritten with the new values, but it keeps its
		/// stored _id. An unknown Pnr is inserted as given.
		/// </summary>
		public static void SavePnrStatus(pnrstatus obj)
		{
			if (userDb != null)
			{
				var item = userDb.Table<pnrstatus>().Where(x => x.Pnr == obj.Pnr).FirstOrDefault();
				if (item != null)
				{
					long id = item._id;
					// The JSON round trip copies every serialisable field of obj into a new
					// object. Setting _id on the copy then points Update at the stored row and
					// leaves the caller's obj untouched.
					item = JsonConvert.DeserializeObject<pnrstatus>(JsonConvert.SerializeObject(obj));
                    item._id = id;
					userDb.Update(item);
				}
				else
				{
					userDb.Insert(obj);
				}
			}
		}
		#endregion
	}
}
