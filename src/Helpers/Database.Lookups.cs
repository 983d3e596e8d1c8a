/*
 * Provides static lookups over two SQLite connections: appDb holds reference data on trains,
 * stations and railway modes, and userDb holds saved PNR records. Every query first checks that
 * its connection is set, and returns null rather than an empty list when it is not, so callers
 * must test for null. GetPnrDetail builds journey details for one booking. It uses GetTrainSearch
 * to find the train, GetStnIndex to place the two stations on its route, then reads per-station
 * fields from the route to work out times, halts, platforms, distance, arrival date and coach
 * position.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using RailApp.Services;
using SQLite;
using static RailApp.Services.RestRailwayInfo;

namespace RailApp.Helpers
{
	public partial class Database
	{
		/// <summary>
		/// Null or empty input gives DateTime.MinValue. Any other text must match the millisecond
		/// format exactly, or ParseExact throws a FormatException.
		/// </summary>
		public static DateTime ConvertStringToDateTime(string datetime)
		{
			DateTime mxdatetime = DateTime.MinValue;
			if (!string.IsNullOrEmpty(datetime))
			{
				mxdatetime = DateTime.ParseExact(datetime, "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
			}
			return mxdatetime;
		}

		public static void ConfigureSync()
		{
			if (appDb != null && userDb != null)
			{
			}
		}
		public static List<pnrstatus> PnrStatusList()
		{
			if (userDb != null)
			{
				return userDb.Table<pnrstatus>().ToList();
			}
			else
			{
				return null;
			}
		}
		/// <summary>
		/// Returns a partly filled result rather than throwing. An empty boarding date, or no route
		/// containing both stations, gives an empty SearchResult, and any exception leaves the
		/// fields set so far with CoachPosition "N/A".
		/// </summary>
		public static SearchResult GetPnrDetail(string trainNo, string boardingDate, string classCode, string fromStation, string toStation, List<CurrentStatus> booking)
		{
			SearchResult pnr = new();
			try
			{
				if (string.IsNullOrEmpty(boardingDate))
					return pnr;

				// Dates are read as day-month-year, so "05-03-2024" is the fifth of March whatever
				// the device culture.
				var dtfo = new DateTimeFormatInfo
				{
					FullDateTimePattern = "dd-MM-yyyy HH:mm",
					ShortDatePattern = "dd-MM-yyyy"
				};
				DateTime dt = DateTime.Parse(boardingDate, dtfo, DateTimeStyles.None);

				// TrainSRC holds station codes separated by commas, with extra commas at the ends,
				// so it is trimmed before splitting. The filter keeps only trains whose route
				// contains both stations, which makes both indexes below at least 1.
				var allRoute = GetTrainSearch(trainNo).Where(trn => trn.TrainNo == trainNo
															&& trn.TrainSRC.Trim(',').Split(',').Contains(fromStation)
															&& trn.TrainSRC.Trim(',').Split(',').Contains(toStation))
									.Select(trn => new RouteObject()
									{
										TrainName = trn.TrainName,
										TrainNumber = trn.TrainNo,
										TrainCode = trn.TrainCode,
										DepartureTime = trn.DepartureTime,
										ArrivalTime = trn.ArrivalTime,
										RunsOn = trn.RunsOn,
										TrainType = trn.TrainType,
										TrainGroup = trn.TrainType,
										SpecialInfo = trn.SpecialInfo,
										Runsday = trn.Runsday,
										Pantry = trn.Pantry,
										BoardCatering = Convert.ToString(trn.BoardCatering),
										ECatering = Convert.ToString(trn.ECatering),
										Speed = trn.Speed.Replace("km/hr", "").Trim(),
										TrainSrc = trn.TrainSRC.Trim(','),
										RinfoSourceStationCode = trn.RinfoSourceStationCode,
										DArriveDeparts = trn.DArriveDeparts,
										SourceStationCode = Convert.ToString(GetStnIndex(trn.TrainSRC.Trim(','), fromStation)),
										DestinationStationCode = Convert.ToString(GetStnIndex(trn.TrainSRC.Trim(','), toStation)),
										Coaches = trn.Coaches,
									});

				RouteObject? route = allRoute.FirstOrDefault();
				if (route != null)
				{
					int startCode = Convert.ToInt32(route.SourceStationCode);
					int destCode = Convert.ToInt32(route.DestinationStationCode);
					string[] boardingStation = route.RinfoSourceStationCode.Split(',');
					string[] trainStaions = route.DArriveDeparts.Split(',');

					// The indexes are 1-based, so a Length of at least the index keeps index - 1
					// inside both arrays.
					if (trainStaions.Length >= startCode && trainStaions.Length >= destCode && boardingStation.Length >= startCode && boardingStation.Length >= destCode)
					{
						// Each DArriveDeparts entry splits on '^': field 1 is cumulative distance,
						// field 2 is "arrival|departure", field 3 is halt minutes and field 4 is
						// the platform.
						string[] boardingArrivalDepart = trainStaions[startCode - 1].Split('^');
						string[] destinationArrivalDepart = trainStaions[destCode - 1].Split('^');
						pnr.Number = route.TrainNumber;
						pnr.TrainName = route.TrainName;
						pnr.Pantry = route.Pantry;
						pnr.TrainType = Enums.GetTrainType(route.TrainType.ToUpper(), route.TrainGroup.ToUpper());
						pnr.BoardingDate = boardingDate;
						pnr.BoardingCode = fromStation;
						pnr.BoardingName = boardingStation[startCode - 1];
						// Boarding uses the departure half of the time pair, and the arrival
						// station below uses the arrival half.
						pnr.BoardingTime = boardingArrivalDepart[2].Split('|').Length > 1 ? boardingArrivalDepart[2].Split('|')[1] : "00:00";
						dt = DateTime.Parse(pnr.BoardingDate + " " + pnr.BoardingTime, dtfo, DateTimeStyles.None);
						// A halt of zero or empty marks the first station on the route. The same
						// check at the arrival station marks the last.
						if (!string.IsNullOrEmpty(boardingArrivalDepart[3]) && boardingArrivalDepart[3] != "0")
						{
							pnr.DepartureHaltTime = boardingArrivalDepart[3] + " mins halt";
						}
						else
						{
							pnr.DepartureHaltTime = "Start";
						}
						pnr.DeparturePlatform = boardingArrivalDepart[4];
						var dis = Math.Abs(Convert.ToDecimal(destinationArrivalDepart[1]) - Convert.ToDecimal(boardingArrivalDepart[1]));
						var tspeed = Convert.ToDecimal(route.Speed);
						// Arrival date is estimated from average speed, not from the timetable.
						// For example, 300 km at 60 km/hr is 5 hours, so a 22:00 boarding gives an
						// arrival date one day later.
						double hour = (double)(dis / tspeed);
						DateTime at = dt.AddHours(hour);
						pnr.ArrivalDate = at.ToString("dd-MM-yyyy");
						pnr.DestinationCode = toStation;
						pnr.DestinationName = boardingStation[destCode - 1];
						pnr.ArrivalTime = destinationArrivalDepart[2].Split('|').Length > 1 ? destinationArrivalDepart[2].Split('|')[0] : "00:00";
						if (!string.IsNullOrEmpty(destinationArrivalDepart[3]) && destinationArrivalDepart[3] != "0")
						{
							pnr.ArrivalHaltTime = destinationArrivalDepart[3] + " mins halt";
						}
						else
						{
							pnr.ArrivalHaltTime = "End";
						}
						pnr.ArrivalPlatform = destinationArrivalDepart[4];
						// Distances under 1000 km keep three decimals, and longer ones are rounded
						// to whole kilometres.
						if (dis < 1000)
						{
							pnr.TravelDistance = Math.Round(dis, 3).ToString() + " km";
						}
						else
						{
							pnr.TravelDistance = Math.Round(dis, 0).ToString() + " km";
						}

						string[] coachPositions = route.Coaches.Split(',');
						// Only confirmed passengers count. If several are confirmed, the last one
						// sets the position, and if none are, CoachPosition keeps its default.
						foreach (CurrentStatus book in booking)
						{
							if (!book.Status.Contains("WL") && !book.Status.Contains("RAC") && !book.Status.Contains("Cancelled"))
							{


								var coachSeat = book.Status.Split("/");
								// For these trains the last character of the coach code is dropped
								// before matching, so a code such as "C12" becomes "C1".
								if (pnr.TrainName.Contains("DOUBLEDECKE"))
								{
									coachSeat[0] = coachSeat[0].Substring(0, coachSeat[0].Length - 1);
								}
								// The position is the 0-based index of the first Coaches entry
								// containing the coach code, or -1 when nothing matches, which is
								// shown as "N/A" below.
								var find = Array.FindIndex(coachPositions, row => row.Contains(coachSeat[0]));
								pnr.CoachPosition = find.ToString();
							}
						}
						if (pnr.CoachPosition == "-1")
						{
							pnr.CoachPosition = "N/A";
						}
					}
				}

			}
			catch (Exception)
			{
				pnr.CoachPosition = "N/A";
			}

			return pnr;
		}

		/// <summary>
		/// Returns the 1-based position of the first exact match, or 0 if there is none. For
		/// example, "A,B,C" with "B" gives 2.
		/// </summary>
		public static int GetStnIndex(string src, string match)
		{
			string[] stations = src.Split(',');
			int index = 0; //returns 0 if not found
			for (var i = 0; i < stations.Length; i++)
			{
				if (match == stations[i])
				{
					index = i;
					return index + 1;
				}

			}
			return index;

		}
		public static pnrstatus PnrStatusByNumber(string pnr)
		{
			if (userDb != null)
			{
				// A PNR string that is not numeric makes Convert.ToInt64 throw. A number with no
				// saved row returns null.
				long pnrNumber = Convert.ToInt64(pnr);
				return userDb.Table<pnrstatus>().Where(x => x.Pnr == pnrNumber).FirstOrDefault();
			}
			else
			{
				return null;
			}
		}


		public static List<RailwayMode> RailwayModeList()
		{
			if (appDb != null)
			{
				return appDb.Table<RailwayMode>().ToList();
			}
			else
			{
				return null;
			}
		}

		public static List<RailwayInfo> RailwayInfoList()
		{
			if (appDb != null)
			{
				return appDb.Table<RailwayInfo>().ToList();
			}
			else
			{
				return null;
			}
		}
		public static List<RestRailwayInfo> RailwayInfoModeList()
		{
			if (appDb != null)
			{
				// This is an inner join, so RailwayInfo rows whose Mode has no matching ModeId are
				// left out.
				return appDb.Query<RestRailwayInfo>("select I.Id,I.Name,I.Code,I.Mode,I.Sequence,I.Type,I.Activated,I.Deleted, M.Name as ModeName from RailwayInfo I join RailwayMode M on I.Mode=M.ModeId").ToList();
			}
			else
			{
				return null;
			}
		}


		public static List<Rail_TrainGroup> GetTrainGroup(string src, string dest)
		{
			if (appDb != null)
			{
				// Returns groups for either station, not only those shared by both.
				return appDb.Table<Rail_TrainGroup>().Where(x => x.StnCode == src || x.StnCode == dest).ToList();
			}
			else
			{
				return null;
			}
		}

		public static List<Rail_TrainList> RailwayTrainList()
		{
			if (appDb != null)
			{
				return appDb.Table<Rail_TrainList>().ToList();
			}
			else
			{
				return null;
			}
		}
		public static List<Rail_TrainList> GetTrainList(string train)
		{

			if (appDb != null)
			{
				// The lower-cased term is matched case-insensitively: as a prefix of the train
				// number and of the start and end stations, and as a substring of the name and
				// code.
				lock (locker)
				{
					train = train.ToLower();
					return appDb.Table<Rail_TrainList>().Where(x => x.TrainNo.ToLower().StartsWith(train) || x.TrainName.ToLower().Contains(train) || x.Starts.ToLower().StartsWith(train) || x.Ends.ToLower().StartsWith(train) || x.TrainCode.ToLower().Contains(train)).ToList();
				}
			}
			else
			{
				return null;
			}
			
		}
		public static List<Rail_TrainList> GetTrainCode(string trainno, string trainname)
		{
			if (appDb != null)
			{
				List<Rail_TrainList> ls = new();
				// A non-empty name takes precedence, and the number is then ignored. Without a
				// name, the number must match exactly.
				if (!string.IsNullOrEmpty(trainname))
				{
					ls = appDb.Table<Rail_TrainList>().Where(x => x.TrainName.ToLower().Contains(trainname.ToLower())).ToList();
				}
				else
				{

					ls = appDb.Table<Rail_TrainList>().Where(x => x.TrainNo == trainno).ToList();
				}

				return ls;
			}
			else
			{
				return null;
			}
		}
		public static List<Rail_TrainList> GetTrainSearch(string trainno)
		{
			if (appDb != null)
			{
				// Trains with no running days or no class data are never returned, even when the
				// number matches.
				return appDb.Table<Rail_TrainList>().Where(x => x.RunsOn != null && x.RunsOn != "" && x.Trainclassesnum != null && x.Trainclassesnum != "" && x.TrainNo == trainno).ToList();
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Returns trains that pass through at least one station from each array. Each array needs
		/// at least one code, because the trailing "or" is cut from the built clause.
		/// </summary>
		public static List<Rail_TrainList> GetTrainSearchHashSet(string[] masterSet, string[] masterSet1)
		{

			if (appDb != null)
			{
				string trnSrc = "";
				string trnSrc2 = "";
				List<object> queryArgs = new();
				foreach (string mst in masterSet)
				{
					trnSrc += "TrainSRC like ? or ";
					// The commas in the pattern match whole station entries inside the
					// comma-wrapped TrainSRC, so code "AB" does not match "ABC".
					queryArgs.Add($"%,{mst},%");
				}
				// After Trim the clause ends in "or" at the untrimmed length minus 3, and Remove
				// cuts those two letters. For example, "TrainSRC like ? or " becomes "TrainSRC
				// like ? ".
				trnSrc = trnSrc.Trim().Remove(trnSrc.Length - 3, 2);
				foreach (string mst in masterSet1)
				{
					trnSrc2 += "TrainSRC like ? or ";
					queryArgs.Add($"%,{mst},%");
				}
				trnSrc2 = trnSrc2.Trim().Remove(trnSrc2.Length - 3, 2);
				// Station codes go in only as bound parameters, in the same order as the
				// placeholders. TrainSRC is returned with its outer commas trimmed, as
				// GetPnrDetail expects.
				string query = $"select Id, TrainNo, TrainCode, TrainName, Coaches, SourceStationCode, Starts, DestinationStationCode, Ends, DepartureTime, ArrivalTime, TrainTime, TotalTime, RunsOn, Runsday, " +
								$"SpecialInfo, TrainType, Pantry, BoardCatering, ECatering, Distance, Speed, RinfoSourceStationCode, DArriveDeparts, Trainclassesnum, IsOnlyPassenger, trim(TrainSRC, ',') as TrainSRC " +
								$"from Rail_TrainList where (RunsOn is not null and RunsOn!='') and (Trainclassesnum is not null and Trainclassesnum!='') and ({trnSrc}) and ({trnSrc2})";
				return appDb.Query<Rail_TrainList>(query, queryArgs.ToArray()).ToList();
			}
			else
			{
				return null;
			}
		}

		public static List<RailwayStations> RailwayStationList()
		{
			if (appDb != null)
			{
				return appDb.Table<RailwayStations>().ToList();
			}
			else
			{
				return null;
			}
		}
		public static List<RailwayStations> RailwayStationList(string name)
		{
			if (appDb != null)
			{
				lock (locker)
				{
					name = name.ToLower();
					// Rows that match are sorted in memory so that codes starting with the term
					// come first. Stations flagged DisabledFrom or DisabledTo are then removed.
					return appDb.Table<RailwayStations>().Where(x => (x.StationCode.ToLower().StartsWith(name) || x.StationNameAndCode.ToLower().Contains(name)))
						.ToList().OrderByDescending(p => p.StationCode.ToLower().StartsWith(name)).Where(y=>(!(y.DisabledFrom || y.DisabledTo))).ToList();
				}
			}
			else
			{
				return null;
			}
		}

	}


}
