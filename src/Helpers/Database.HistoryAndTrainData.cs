/*
 * Static helpers over two shared SQLite-net connections: userDb holds per-user history, alarms,
 * notifications and metro searches, and appDb holds train, train-group and metro-station reference
 * data. Every method checks its connection first and, when it is null, does nothing, returning 0
 * or null where a value is expected. Deletes look up matching rows and remove them one at a time.
 * Bulk saves insert mapped rows inside RunInTransaction, while single saves look a row up by key
 * and then choose Update or Insert. Both connections must be open before these calls have any
 * effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RailApp.Services;
using SQLite;

namespace RailApp.Helpers
{
	public partial class Database
	{
		 
		/// <summary>
		/// Loads the whole table into memory and then deletes row by row, so each row costs its own
		/// statement; SQLite-net's Delete(object) removes a row by its primary key.
		/// </summary>
		public static void DeleteAllFareHistory()
		{
			if (userDb != null)
			{
				var exist = userDb.Table<FareEnquiryHistroy>().ToList();
				if (exist != null)
				{
					foreach (FareEnquiryHistroy item in exist)
					{
						userDb.Delete(item);
					}
				}
			}
		}
		 
		/// <summary>
		/// Same row-by-row clearing as the fare history, applied to the SeatAvailability table.
		/// </summary>
		public static void DeleteAllSeatHistory()
		{
			if (userDb != null)
			{
				var exist = userDb.Table<SeatAvailability>().ToList();
				if (exist != null)
				{
					foreach (SeatAvailability item in exist)
					{
						userDb.Delete(item);
					}
				}
			}
		}

		/// <summary>
		/// DeleteFareEnquiryHistory
		/// </summary>
		/// <param name="Id">Id for delete</param>
		public static void DeleteFareEnquiryHistory(int Id)
		{
			// An Id of zero or below returns without querying; DeleteSeatAvailability below has no
			// such guard and queries for any Id.
			if (Id > 0)
			{
				if (userDb != null)
				{
					// FirstOrDefault means at most one row is removed per call, and a missing Id
					// is silently ignored.
					var exist = userDb.Table<FareEnquiryHistroy>().Where(x => x.Id == Id).FirstOrDefault();
					if (exist != null)
					{
						userDb.Delete(exist);
					}
				}
			}
		}

		/// <summary>
		/// DeleteSeatAvailability
		/// </summary>
		/// <param name="Id">Id for delete</param>
		public static void DeleteSeatAvailability(int Id)
		{
			if (userDb != null)
			{
				var exist = userDb.Table<SeatAvailability>().Where(x => x.Id == Id).FirstOrDefault();
				if (exist != null)
				{
					userDb.Delete(exist);
				}
			}
		}

		/// <summary>
		/// DeleteRouteHistory
		/// </summary>
		/// <param name="obj">Object to delete from Table</param>
		public static void DeleteRouteHistory(RouteHistory obj)
		{
			if (userDb != null)
			{
				// Only TrainNumber is compared, so the first stored row for that train is deleted
				// whatever the other fields of obj hold; obj must not be null, because the filter
				// reads obj.TrainNumber.
				var exist = userDb.Table<RouteHistory>().Where(x => x.TrainNumber == obj.TrainNumber).FirstOrDefault();
				if (exist != null)
				{
					userDb.Delete(exist);
				}
			}
		}
		 
		public static void DeleteAllRouteHistory()
		{
			if (userDb != null)
			{
				var exist = userDb.Table<RouteHistory>().ToList();
				if (exist != null)
				{
					foreach (RouteHistory item in exist)
					{
						userDb.Delete(item);
					}
				}
			}
		}

		/// <summary>
		/// DeleteAlarm
		/// </summary>
		public static long DeleteAlarm(alarm obj)
		{
			// Stays 0 when there is no connection or no match, so 0 tells the caller that nothing
			// was deleted.
			long reminderId = 0;
			if (userDb != null)
			{
				// An alarm matches only when both its PNR and its time are equal; if several rows
				// match, only the first is removed and its id returned.
				var exist = userDb.Table<alarm>().Where(x => x.alarmpnr == obj.alarmpnr && x.alarm_time == obj.alarm_time).FirstOrDefault();
				if (exist != null)
				{
					reminderId = exist.id;
					userDb.Delete(exist);
				}
			}
			return reminderId;
		}

		/// <summary>
		/// DeleteLiveStatusHistory
		/// </summary>
		/// <param name="obj">Object to delete from Table</param>
		public static void DeleteLiveStatusHistory(LiveStatusHistory obj)
		{
			if (userDb != null)
			{
				// Deletes the first live-status row with the same TrainNumber, by the same rule as
				// DeleteRouteHistory.
				var exist = userDb.Table<LiveStatusHistory>().Where(x => x.TrainNumber == obj.TrainNumber).FirstOrDefault();
				if (exist != null)
				{
					userDb.Delete(exist);
				}
			}
		}
		 
		public static void DeleteAllLiveStatusHistory()
		{
			if (userDb != null)
			{
				var exist = userDb.Table<LiveStatusHistory>().ToList();
				if (exist != null)
				{
					foreach (LiveStatusHistory item in exist)
					{
						userDb.Delete(item);
					}
				}
			}
		}

		/// <summary>
		/// DeleteCoachLocatorModel
		/// </summary>
		/// <param name="obj">Object to delete from Table</param>
		public static void DeleteCoachLocatorModel(CoachLocatorModel obj)
		{
			if (userDb != null)
			{
				// Coach-locator rows are also matched on TrainNumber alone; at most one is deleted
				// per call.
				var exist = userDb.Table<CoachLocatorModel>().Where(x => x.TrainNumber == obj.TrainNumber).FirstOrDefault();
				if (exist != null)
				{
					userDb.Delete(exist);
				}
			}
		}

#region "App Data"
		/// <summary>
		/// Empties six reference tables one after another, outside any transaction, so a failure
		/// partway leaves the earlier tables already cleared. Rail_TrainGroup, which
		/// SaveTrainGroupInfo fills, is not among them.
		/// </summary>
		public static void DeleteAllData()
		{
			if (appDb != null)
			{
				appDb.DeleteAll<GetUrls>();
				appDb.DeleteAll<RailwayMode>();
				appDb.DeleteAll<RailwayInfo>();
				appDb.DeleteAll<RailwayStations>();
				appDb.DeleteAll<Rail_TrainList>();
				appDb.DeleteAll<Rail_MetroList>();
			}
		}
		#endregion

		#region "Notification"


		/// <summary>
		/// Fetch List of Notification.
		/// </summary>
		public static List<AlertAnnouncementData> FetchNotification(int mode)
		{
			// Returns null only when userDb is missing; otherwise it returns a list, which is
			// empty when nothing is stored.
			if (userDb != null)
			{
				List<AlertAnnouncementData> notification = null;
				// In Alerts mode the explicit column list leaves out Image and Img, so those
				// properties keep their defaults and the stored image data is not loaded. Sorting
				// is done in memory: newest PushTime first, with ties going to the higher Id.
				if (mode == (int)AD_Mode.Alerts)
				{
					notification = userDb.Query<AlertAnnouncementData>("Select Id,DateTime,_id,Message,Page,PushTime,Type,Url,txt from AlertAnnouncementData").OrderByDescending(x => x.PushTime).ThenByDescending(x => x.Id).ToList();
				}
				else
				{
					// Every other mode reads all columns, including Img, with the same
					// newest-first ordering.
					notification = userDb.Table<AlertAnnouncementData>().OrderByDescending(x => x.PushTime).ThenByDescending(x => x.Id).ToList();
				}
				return notification;
			}
			return null;
		}

		/// <summary>
		/// Save For Notification.
		/// </summary>
		/// <param name="obj">Object to Save in Table</param>
		/// <param name="ImagePath">Image path to save image</param>
		public static void SaveNotification(AlertAnnouncementData obj, string ImagePath)
		{
			if (userDb != null)
			{
				// Duplicates are detected by _id. A notification that is already stored is never
				// updated, so a repeated push is dropped.
				var exist = userDb.Table<AlertAnnouncementData>().Where(x => x._id == obj._id).FirstOrDefault();

				if (exist == null)
				{
					if (!string.IsNullOrEmpty(obj.Image))
					{
						// Removes every occurrence of ImagePath from the image URL to form the
						// name passed on; for example, Image "base/pics/a.png" with ImagePath
						// "base/" gives "pics/a.png". The result of RailPost.GetImageData is
						// stored in Img before the insert.
						string saveImage = obj.Image.Replace(ImagePath, "");
						obj.Img = RailPost.GetImageData(obj.Image, saveImage);
					}
					userDb.Insert(obj);
				}
			}
		}

		/// <summary>
		/// Delete For All Notification.
		/// </summary>
		public static void DeleteNotification()
		{
			if (userDb != null)
			{
				var exist = userDb.Table<AlertAnnouncementData>().ToList();
				if (exist != null)
				{
					foreach (AlertAnnouncementData item in exist)
					{
						userDb.Delete(item);
					}
				}
			}
		}

		#endregion

		#region "Train Info"

		/// <summary>
		/// Insert or Update TrainGroup List
		/// </summary>
		public static void SaveTrainGroupInfo(List<RestTrainGroup> trainGroups)
		{
			if (appDb != null)
			{
				// All inserts are committed together, or rolled back together if any of them
				// throws. Rows are only inserted, never updated.
				appDb.RunInTransaction(() =>
				{
					foreach (RestTrainGroup train in trainGroups)
					{
						Rail_TrainGroup t = new Rail_TrainGroup
						{
							Id = train.Id,
							StnCode = train.StnCode,
							StationGroup = train.StationGroup
						};
						appDb.Insert(t);
					}
				});
				appDb.Commit();
			}
		}

		/// <summary>
		/// Insert or Update Train List 
		/// </summary>
		/// <param name="trains">List of RestTrainList from REST API</param>
		public static void SaveTrainInfo(List<RestTrainList> trains)
		{
			if (appDb != null)
			{
				appDb.RunInTransaction(() =>
				{
					foreach (RestTrainList train in trains)
					{
						// Trains that are inactive or flagged deleted are skipped. Any row already
						// stored for them is left untouched.
						if (train.Activated && !train.Deleted)
						{
							// Copies the REST fields one for one. A field added to both types must
							// also be added here and in SaveTrainList.
							Rail_TrainList t = new Rail_TrainList
							{
								Id = train.Id,
								TrainNo = train.TrainNo,
								TrainCode = train.TrainCode,
								TrainName = train.TrainName,
								Coaches = train.Coaches,
								SourceStationCode = train.SourceStationCode,
								Starts = train.Starts,
								DestinationStationCode = train.DestinationStationCode,
								Ends = train.Ends,
								DepartureTime = train.DepartureTime,
								ArrivalTime = train.ArrivalTime,
								TrainTime = train.TrainTime,
								TotalTime = train.TotalTime,
								RunsOn = train.RunsOn,
								Runsday = train.Runsday,
								SpecialInfo = train.SpecialInfo,
								TrainType = train.TrainType,
								Pantry = train.Pantry,
								BoardCatering = train.BoardCatering,
								ECatering = train.ECatering,
								Distance = train.Distance,
								Speed = train.Speed,
								TrainSRC = train.TrainSRC,
								RinfoSourceStationCode = train.RinfoSourceStationCode,
								DArriveDeparts = train.DArriveDeparts,
								Trainclassesnum = train.Trainclassesnum,
								IsOnlyPassenger = train.IsOnlyPassenger
							};
							appDb.Insert(t);
						}
					}
				});
				appDb.Commit();
			}
		}

		/// <summary>
		/// Insert or Update Train List
		/// </summary>
		/// <param name="obj">Object to Save in Table</param>
		public static void SaveTrainList(RestTrainList obj)
		{
			if (appDb != null)
			{
				bool isUpdate = false;
				// The lookup on Id decides between Update and Insert. All fields are copied in
				// both cases, so the stored row always ends up mirroring obj exactly.
				var exist = appDb.Table<Rail_TrainList>().Where(x => x.Id == obj.Id).FirstOrDefault();
				if (exist != null)
				{
					isUpdate = true;
				}
				else
				{
					exist = new Rail_TrainList();
				}
				exist.Id = obj.Id;
				exist.TrainNo = obj.TrainNo;
				exist.TrainCode = obj.TrainCode;
				exist.TrainName = obj.TrainName;
				exist.Coaches = obj.Coaches;
				exist.SourceStationCode = obj.SourceStationCode;
				exist.Starts = obj.Starts;
				exist.DestinationStationCode = obj.DestinationStationCode;
				exist.Ends = obj.Ends;
				exist.DepartureTime = obj.DepartureTime;
				exist.ArrivalTime = obj.ArrivalTime;
				exist.TrainTime = obj.TrainTime;
				exist.TotalTime = obj.TotalTime;
				exist.RunsOn = obj.RunsOn;
				exist.Runsday = obj.Runsday;
				exist.SpecialInfo = obj.SpecialInfo;
				exist.TrainType = obj.TrainType;
				exist.Pantry = obj.Pantry;
				exist.BoardCatering = obj.BoardCatering;
				exist.ECatering = obj.ECatering;
				exist.Distance = obj.Distance;
				exist.Speed = obj.Speed;
				exist.TrainSRC = obj.TrainSRC;
				exist.RinfoSourceStationCode = obj.RinfoSourceStationCode;
				exist.DArriveDeparts = obj.DArriveDeparts;
				exist.Trainclassesnum = obj.Trainclassesnum;
				exist.IsOnlyPassenger = obj.IsOnlyPassenger;

				// Update writes the existing row by its primary key, while Insert adds the freshly
				// built row.
				if (isUpdate)
				{
					appDb.Update(exist);
				}
				else
				{
					appDb.Insert(exist);
				}
			}
		}

		/// <summary>
		/// Delete For Train.
		/// </summary>
		/// <param name="Id">Id for delete</param>
		public static void DeleteTrainList(long Id)
		{
			// Non-positive Ids return at once; otherwise at most the first row with that Id is
			// deleted.
			if (Id > 0)
			{
				if (appDb != null)
				{
					var exist = appDb.Table<Rail_TrainList>().Where(x => x.Id == Id).FirstOrDefault();
					if (exist != null)
					{
						appDb.Delete(exist);
					}
				}
			}
		}
		#endregion

		#region "Metro List"

		/// <summary>
		/// Insert or Update Metro List Stations
		/// </summary>
		public static void SaveMetroInfo(List<RestMetroList> metros)
		{
			if (appDb != null)
			{
				appDb.RunInTransaction(() =>
				{
					foreach (RestMetroList metro in metros)
					{
						// Only active stations are inserted, so rows from this bulk path always
						// store Isactive as true. SaveMetroList copies whatever flag it receives.
						if (metro.Isactive)
                        {
                            Rail_MetroList t = new Rail_MetroList
                            {
                                Id = metro.Id,
                                _id = metro._id,
                                Station = metro.Station,
                                Code = metro.Code,
                                Latitude = metro.Latitude,
                                Longitude = metro.Longitude,
                                IsJunction = metro.IsJunction,
                                xCord = metro.xCord,
                                yCord = metro.yCord,
                                MetroType = metro.MetroType,
                                Isactive = metro.Isactive,
                                IsUnderGround=metro.IsUnderGround

                            };
                            // Insert is used even if a station with this Id is already stored; the
                            // bulk path never updates.
                            appDb.Insert(t);
                        }
					}
				});
				appDb.Commit();
			}
		}

		/// <summary>
		/// Insert or Update Metro List
		/// </summary>
		/// <param name="obj">Object to Save in Table</param>
		public static void SaveMetroList(RestMetroList obj)
		{
			if (appDb != null)
			{
				bool isUpdate = false;
				// Same update-or-insert by Id as SaveTrainList, copying all twelve station fields.
				var exist = appDb.Table<Rail_MetroList>().Where(x => x.Id == obj.Id).FirstOrDefault();
				if (exist != null)
				{
					isUpdate = true;
				}
				else
				{
					exist = new Rail_MetroList();
				}

				exist.Id = obj.Id;
				exist._id = obj._id;
				exist.Station = obj.Station;
				exist.Code = obj.Code;
				exist.Latitude = obj.Latitude;
				exist.Longitude = obj.Longitude;
				exist.IsJunction = obj.IsJunction;
				exist.xCord = obj.xCord;
				exist.yCord = obj.yCord;
				exist.MetroType = obj.MetroType;
				exist.Isactive = obj.Isactive;
				exist.IsUnderGround = obj.IsUnderGround;

				if (isUpdate)
				{
					appDb.Update(exist);
				}
				else
				{
					appDb.Insert(exist);
				}
			}
		}

		/// <summary>
		/// Delete For Metro Station.
		/// </summary>
		/// <param name="Id">Id for delete</param>
		public static void DeleteMetroList(long Id)
		{
			if (Id > 0)
			{
				if (appDb != null)
				{
					// A missing station is ignored. An Id of zero or below never reaches the
					// query.
					var exist = appDb.Table<Rail_MetroList>().Where(x => x.Id == Id).FirstOrDefault();
					if (exist != null)
					{
						appDb.Delete(exist);
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// Insert Or Update Metro Route History
		/// </summary>
		/// <param name="obj">Object to save.</param>
		public static void SaveMetroRoute(MetroSearchHistory obj)
		{
			if (userDb != null)
			{
				bool isUpdate = false;
				// Station names are compared after ToLower, so a search for "North" to "Central"
				// finds a stored "NORTH" to "central" row. Both station names in obj must be
				// non-null, or ToLower throws.
				var exist = userDb.Table<MetroSearchHistory>().Where(x => x.StationFrom.ToLower() == obj.StationFrom.ToLower() && x.StationTo.ToLower() == obj.StationTo.ToLower()).FirstOrDefault();
				if (exist != null)
				{
					isUpdate = true;
				}
				else
				{
					exist = new MetroSearchHistory();
				}

				// On a match, the stored names take the casing of the latest search, and the route
				// and metro type are replaced by the new values.
				exist.StationFrom = obj.StationFrom;
				exist.StationTo = obj.StationTo;
				exist.StationRoute = obj.StationRoute;
				exist.MetroType = obj.MetroType;


				// An existing pair is rewritten in place, so each station pair appears at most
				// once when saved through this method.
				if (isUpdate)
				{
					userDb.Update(exist);
				}
				else
				{
					userDb.Insert(exist);
				}
			}
		}
	}
}
