/*
 * Writers of the user's saved lookups in userDb (PNRs, train searches, fare and seat enquiries,
 * routes, alarms, live-status searches, coach layouts) and the deletes of the reference rows that
 * the sync removes from appDb. As in the other Save methods, a row that matches the saved one on
 * its key fields is updated in place, keeping its Id, and anything else is inserted.
 */
using System.Linq;

namespace RailApp.Helpers
{
	public partial class Database
	{
		public static void DeletePnrStatus(long pnr)
		{
			if (userDb != null)
			{
				var exist = userDb.Table<pnrstatus>().Where(x => x.Pnr == pnr).ToList();
				foreach (pnrstatus item in exist)
				{
					userDb.Delete(item);
				}
			}
		}

		/// <summary>
		/// A search is the same when stations, class and date match.
		/// </summary>
		public static void SaveSearchTrainHistory(SearchTrainHistory obj)
		{
			if (userDb != null)
			{
				var exist = userDb.Table<SearchTrainHistory>().Where(x => x.SourceStationCode == obj.SourceStationCode && x.DestinationStationCode == obj.DestinationStationCode
					&& x.Class == obj.Class && x.Date == obj.Date).FirstOrDefault();
				if (exist != null)
				{
					obj.Id = exist.Id;
					userDb.Update(obj);
				}
				else
				{
					userDb.Insert(obj);
				}
			}
		}

		public static void DeleteSearchTrainHistory(int Id)
		{
			if (Id > 0 && userDb != null)
			{
				var exist = userDb.Table<SearchTrainHistory>().Where(x => x.Id == Id).FirstOrDefault();
				if (exist != null)
				{
					userDb.Delete(exist);
				}
			}
		}

		public static void DeleteAllSearchTrainHistory()
		{
			if (userDb != null)
			{
				var exist = userDb.Table<SearchTrainHistory>().ToList();
				foreach (SearchTrainHistory item in exist)
				{
					userDb.Delete(item);
				}
			}
		}

		/// <summary>
		/// An enquiry is the same when train, stations, class, quota and date match.
		/// </summary>
		public static void SaveFareEnquiryHistory(FareEnquiryHistroy obj)
		{
			if (userDb != null)
			{
				var exist = userDb.Table<FareEnquiryHistroy>().Where(x => x.train == obj.train && x.from_code == obj.from_code && x.to_code == obj.to_code
					&& x.classopt == obj.classopt && x.quota == obj.quota && x.date == obj.date).FirstOrDefault();
				if (exist != null)
				{
					obj.Id = exist.Id;
					userDb.Update(obj);
				}
				else
				{
					userDb.Insert(obj);
				}
			}
		}

		/// <summary>
		/// A lookup is the same when train, stations, class, quota and date match.
		/// </summary>
		public static void SaveSeatAvailability(SeatAvailability obj)
		{
			if (userDb != null)
			{
				var exist = userDb.Table<SeatAvailability>().Where(x => x.train_number == obj.train_number && x.from_code == obj.from_code && x.to_code == obj.to_code
					&& x.classopt == obj.classopt && x.quota == obj.quota && x.date == obj.date).FirstOrDefault();
				if (exist != null)
				{
					obj.Id = exist.Id;
					userDb.Update(obj);
				}
				else
				{
					userDb.Insert(obj);
				}
			}
		}

		/// <summary>
		/// One route per train, the key DeleteRouteHistory and RouteHistoryByNumber use.
		/// </summary>
		public static void SaveRouteHistory(RouteHistory obj)
		{
			if (userDb != null)
			{
				var exist = userDb.Table<RouteHistory>().Where(x => x.TrainNumber == obj.TrainNumber).FirstOrDefault();
				if (exist != null)
				{
					obj.Id = exist.Id;
					userDb.Update(obj);
				}
				else
				{
					userDb.Insert(obj);
				}
			}
		}

		/// <summary>
		/// Returns the alarm's id, which is also the id of its scheduled notification. An alarm is
		/// the same when PNR and time match, the pair DeleteAlarm looks up. Returns 0 when userDb is
		/// not open.
		/// </summary>
		public static long SaveAlarm(alarm obj)
		{
			long reminderId = 0;
			if (userDb != null)
			{
				var exist = userDb.Table<alarm>().Where(x => x.alarmpnr == obj.alarmpnr && x.alarm_time == obj.alarm_time).FirstOrDefault();
				if (exist != null)
				{
					obj.id = exist.id;
					userDb.Update(obj);
				}
				else
				{
					// Insert writes the new id back to obj.
					userDb.Insert(obj);
				}
				reminderId = obj.id;
			}
			return reminderId;
		}

		public static void SaveLiveStatusHistory(LiveStatusHistory obj)
		{
			if (userDb != null)
			{
				var exist = userDb.Table<LiveStatusHistory>().Where(x => x.TrainNumber == obj.TrainNumber).FirstOrDefault();
				if (exist != null)
				{
					obj.Id = exist.Id;
					userDb.Update(obj);
				}
				else
				{
					userDb.Insert(obj);
				}
			}
		}

		public static void SaveCoachLocatorModel(CoachLocatorModel obj)
		{
			if (userDb != null)
			{
				var exist = userDb.Table<CoachLocatorModel>().Where(x => x.TrainNumber == obj.TrainNumber).FirstOrDefault();
				if (exist != null)
				{
					obj.Id = exist.Id;
					userDb.Update(obj);
				}
				else
				{
					userDb.Insert(obj);
				}
			}
		}

		/// <summary>
		/// Modes and info entries are found by the server Id kept as text in ModeId and InfoId,
		/// as SaveRailwayMode and SaveRailwayInfo store them.
		/// </summary>
		public static void DeleteRailwayMode(long Id)
		{
			if (Id > 0 && appDb != null)
			{
				string modeId = Id.ToString();
				var item = appDb.Table<RailwayMode>().Where(x => x.ModeId == modeId).FirstOrDefault();
				if (item != null)
				{
					appDb.Delete(item);
				}
			}
		}

		public static void DeleteRailwayInfo(long Id)
		{
			if (Id > 0 && appDb != null)
			{
				string infoId = Id.ToString();
				var item = appDb.Table<RailwayInfo>().Where(x => x.InfoId == infoId).FirstOrDefault();
				if (item != null)
				{
					appDb.Delete(item);
				}
			}
		}

		public static void DeleteRailwayStation(long Id)
		{
			if (Id > 0 && appDb != null)
			{
				var item = appDb.Table<RailwayStations>().Where(x => x.Id == Id).FirstOrDefault();
				if (item != null)
				{
					appDb.Delete(item);
				}
			}
		}
	}
}
