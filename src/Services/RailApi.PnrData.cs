/*
 * Fills a SearchResult with the details of a booked journey, either from a rail timetable service
 * over the network (GetPnrData) or from locally stored train rows and form values (GetPnrDetail).
 * GetPnrData fetches the train's timetable record and then its stop list. It derives boarding and
 * arrival stations, times, halts, arrival date and distance from the two stops, and asks
 * GetTrainName and GetPlatFormNo for platform text scraped from station listing pages. It then
 * names each passenger's berth from SqlOperation.BerthList, maps booked coaches to positions in
 * the train's coach order, fills defaults for empty fields, and copies the boarding and arrival
 * times into the alarm times. The class's pantryTrains collection and owinForm are the only shared
 * state read here, and every method returns a usable value rather than throwing to its caller.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using RailApp.Helpers;
using HtmlAgilityPack;
using Android.OS;

namespace RailApp.Services
{
    public partial class RailApi
    {
        #region PNR

        /// <summary>
        /// Expects result to carry Number, Date in day-month-year form, FromStation, ToStation,
        /// Classs and StatusList, and returns the same object after filling it in place. Any
        /// exception jumps to the final catch, so the defaults block below runs only when every
        /// step before it succeeds.
        /// </summary>
        public SearchResult GetPnrData(SearchResult result)
        {
            try
            {

                RouteObject obj = new RouteObject();
                // Supplying day-first patterns makes DateTime.Parse read result.Date with the day
                // before the month; the same format is reused when the boarding time is appended.
                DateTimeFormatInfo datetimeformat = new DateTimeFormatInfo() { FullDateTimePattern = "dd-MM-yyyy HH:mm", ShortDatePattern = "dd-MM-yyyy" };
                // DOJ starts as the travel date at midnight and is replaced by the boarding date
                // and time once the boarding stop is found; the defaults block uses whichever
                // value it holds at that point.
                var DOJ = DateTime.Parse(result.Date, datetimeformat, DateTimeStyles.None);
                // Tries a lookup by train number first; an empty reply falls back to listing the
                // trains that run between the requested stations.
                var data = RailPost.PostData(string.Format("http://erail.in/rail/getTrains.aspx?TrainNo={0}&DataSource=0&Language=0&Cache=true", result.Number), "http://erail.in/", "erail.in", "", "GET");
                if (string.IsNullOrEmpty(data))
                {
                    data = RailPost.PostData(string.Format("http://erail.in/rail/getTrains.aspx?Station_From={0}&Station_To={1}&DataSource=0&Language=0&Cache=true", result.FromStation, result.ToStation), "http://erail.in/", "erail.in", "", "GET");
                }
                if (!string.IsNullOrEmpty(data))
                {
                    // The reply is a '^'-separated list of records whose fields are separated by
                    // '~'; the loop starts at 1, so the first piece is never read as a train.
                    var datalist = data.Split('^');
                    for (var i = 1; i < datalist.Length; i++)
                    {
                        var mdata = datalist[i].Split('~');
                        var trainno = mdata[0].Trim();
                        #region Train Info

                        // Only the record whose first field equals the booked number is used. If
                        // several records match, each one overwrites what the previous one wrote.
                        if (trainno == result.Number)
                        {
                            obj.TrainNumber = trainno;
                            obj.TrainName = mdata[1];
                            if (string.IsNullOrEmpty(result.TrainName))
                            {
                                result.TrainName = obj.TrainName;
                            }
                            obj.SourceStation = mdata[2];
                            obj.SourceStationCode = mdata[3];
                            obj.DestinationStation = mdata[4];
                            obj.DestinationStationCode = mdata[5];
                            // Times arrive with a dot separator, so "06.15" becomes "06:15".
                            obj.DepartureTime = mdata[10].Replace('.', ':');
                            obj.ArrivalTime = mdata[11].Replace('.', ':');
                            obj.TotalTime = mdata[12];
                            // Field 13 is a string of 0/1 day flags turned into Y/N. For
                            // "1010000", days becomes "Y,N,Y,N,N,N,N," with a trailing comma, and
                            // runday joins the Weekday descriptions for positions 0 and 2.
                            mdata[13] = mdata[13].Replace('1', 'Y');
                            var br = mdata[13].Replace('0', 'N').ToArray();
                            string days = null;
                            string runday = "";
                            for (int di = 0; di < mdata[13].Length; di++)
                            {
                                days += br[di].ToString() + ",";
                                // Only the first seven flags are mapped to weekday names, because
                                // the positions are cast directly to Enums.Weekday.
                                if (br[di] == 'Y' && di <= 6)
                                {
                                    runday += Enums.GetDescription((Enums.Weekday)di);
                                }
                            }
                            obj.RunsOn = days;
                            obj.Runsday = runday;
                            // Spaces and the word "Zone" are stripped so the type can be compared
                            // with compact names such as "GaribRath" further down.
                            obj.TrainType = mdata[32].Replace(" ", "").Replace("Zone", "");
                            // Train numbers in pantryTrains always report a pantry ("1"), whatever
                            // field 35 says.
                            if (pantryTrains.Contains(obj.TrainNumber))
                            {
                                obj.Pantry = "1";
                            }
                            else
                            {
                                obj.Pantry = mdata[35];
                            }
                            // Distance and speed drop their "km" suffix so that Convert.ToDecimal
                            // can read the speed later.
                            obj.Distance = mdata[39].Replace("km", "").Trim();
                            obj.Speed = mdata[40].Replace("km", "").Trim();
                            obj.TrainGroup = mdata[50].Replace(" ", "").Replace("Zone", "");
                            obj.Coaches = mdata[59];
                            obj.BoardCatering = "0";
                            obj.ECatering = "0";
                            obj.SpecialInfo = "";

                            #region Special Trains

                            // A train is labelled special only when the record has more than 60
                            // fields, both date fields 37 and 38 are filled and field 60 is "1";
                            // these dates are year-first, unlike the travel date.
                            if (mdata.Length > 60 && mdata[37] != "" && mdata[38] != "" && mdata[60] == "1")
                            {
                                DateTimeFormatInfo SpecialDatetimeformat = new DateTimeFormatInfo() { FullDateTimePattern = "yyyy-MM-dd HH:mm", ShortDatePattern = "yyyy-MM-dd" };
                                var Specialstartdate = DateTime.Parse(mdata[37], SpecialDatetimeformat, DateTimeStyles.None);
                                var Specialenddate = DateTime.Parse(mdata[38], SpecialDatetimeformat, DateTimeStyles.None);
                                var SpecialDateDiff = Specialenddate - Specialstartdate;
                                // Ranges of 300 days or more get no label. A range that has
                                // already started shows "Till" plus its end date, and a future
                                // range shows both the start and the end date.
                                if (SpecialDateDiff.TotalDays < 300)
                                {
                                    if (Specialstartdate <= DateTime.Today)
                                        obj.SpecialInfo = "Till " + Specialenddate.ToString("dd MMM");
                                    else
                                        obj.SpecialInfo = Specialstartdate.ToString("dd MMM") + " to " + Specialenddate.ToString("dd MMM");
                                }
                            }
                            #endregion
                            // Field 33 identifies the route and is sent as Data1 in a second
                            // request that returns the stop list.
                            var trainrouteno = mdata[33];
                            if (trainrouteno != null)
                            {
                                var trainroute = RailPost.PostData(string.Format("http://erail.in/Data.aspx?Action=TRAINROUTE&Password=YOUR_SERVICE_PASSWORD&Cache=true&Data1={0}&Data2=0", trainrouteno), "http://erail.in/", "erail.in", "", "GET");
                                if (!string.IsNullOrEmpty(trainroute))
                                {
                                    // The route reply uses the same '^' and '~' layout with a
                                    // skipped first piece; each stop carries serial, code, name,
                                    // arrival, departure, halt, cumulative distance, and latitude
                                    // and longitude at fields 14 and 15.
                                    var routeresult = trainroute.Split('^');
                                    List<RouteListObjects> objlist = new List<RouteListObjects>();
                                    for (int j = 1; j < routeresult.Length; j++)
                                    {
                                        var trobj = routeresult[j].Split('~');
                                        RouteListObjects listobj = new RouteListObjects();
                                        listobj.SerialNumber = trobj[0];
                                        listobj.StationCode = trobj[1];
                                        listobj.StationName = trobj[2];
                                        listobj.ArrivalTime = trobj[3].Replace('.', ':');
                                        listobj.DepartureTime = trobj[4].Replace('.', ':');
                                        listobj.HaltTime = trobj[5];
                                        listobj.Distance = trobj[6];
                                        listobj.Lattitude = trobj[14];
                                        listobj.Longitude = trobj[15];
                                        objlist.Add(listobj);
                                    }
                                    obj.RouteListObjectsList = objlist;

                                }
                            }

                            result.ClassName = "";
                            // The class code is reversed before enum parsing, so "3A" is tried as
                            // "A3". If the reversed text is not a RailClassName, ClassName stays
                            // empty.
                            if (!string.IsNullOrEmpty(result.Classs) && Enum.TryParse(new string(result.Classs.Reverse().ToArray()), out Enums.RailClassName classname))
                            {
                                result.ClassName = Enums.GetDescription(classname);
                            }
                            result.Pantry = obj.Pantry;
                            // Both type and group are upper-cased before Enums.GetTrainType picks
                            // the display type.
                            result.TrainType = Enums.GetTrainType(obj.TrainType.ToUpper(), obj.TrainGroup.ToUpper());
                            decimal sourcedistance = 0;
                            // With ismultiple false this returns "number~name", or the bare number
                            // when the lookup finds no numeric row; only the number part is kept,
                            // and platforms are only looked up when it is non-empty.
                            var trainNumber = GetTrainName(result.Number,false).Split('~')[0];
                            #endregion
                            #region Boarding Station
                            // The boarding stop is the first stop in the route list whose code
                            // equals FromStation. The route list must have been filled by the
                            // request above for this lookup to work.
                            var boardingstation = obj.RouteListObjectsList.Where(x => x.StationCode == result.FromStation).FirstOrDefault();
                            if (boardingstation != null)
                            {
                                result.BoardingDate = result.Date;
                                result.BoardingCode = boardingstation.StationCode;
                                result.BoardingName = boardingstation.StationName;
                                result.BoardingTime = boardingstation.DepartureTime;
                                // Appending the departure time moves DOJ from midnight to the
                                // actual boarding moment, which the arrival-date calculation below
                                // starts from.
                                DOJ = DateTime.Parse(result.BoardingDate + " " + result.BoardingTime, datetimeformat, DateTimeStyles.None);
                                result.BoardingDate = DOJ.ToString("dd-MM-yyyy");
                                // An empty or "0" halt marks the train's starting station.
                                if (!string.IsNullOrEmpty(boardingstation.HaltTime) && boardingstation.HaltTime != "0")
                                    result.DepartureHaltTime = boardingstation.HaltTime + " mins halt";
                                else
                                    result.DepartureHaltTime = "Start";
                                if (!string.IsNullOrEmpty(trainNumber))
                                    result.DeparturePlatform = GetPlatFormNo(trainNumber, result.FromStation).Split('^')[0];
                                // Holds the boarding stop's cumulative distance from the origin
                                // until the destination stop turns it into a difference.
                                sourcedistance = Convert.ToDecimal(boardingstation.Distance);
                            }
                            #endregion
                            #region Destination Station
                            var destinationstation = obj.RouteListObjectsList.Where(x => x.StationCode == result.ToStation).FirstOrDefault();
                            if (destinationstation != null)
                            {
                                // Travel distance is the absolute difference of the two cumulative
                                // distances; boarding at 120 and alighting at 545 gives 425.
                                sourcedistance = Math.Abs(Convert.ToDecimal(destinationstation.Distance) - sourcedistance);
                                decimal speed = Convert.ToDecimal(obj.Speed);
                                // Estimated hours are distance divided by the train's average
                                // speed: 425 km at 85 km/h is 5 hours, so boarding at 22:00 yields
                                // the next day's arrival date. A speed of 0 throws on the decimal
                                // division and ends in the outer catch.
                                var traveltimetaken = (double)(sourcedistance / speed);
                                var arrivaldate = DOJ.AddHours(traveltimetaken);
                                result.ArrivalDate = arrivaldate.ToString("dd-MM-yyyy");
                                result.DestinationCode = destinationstation.StationCode;
                                result.DestinationName = destinationstation.StationName;
                                result.ArrivalTime = destinationstation.ArrivalTime;
                                if (!string.IsNullOrEmpty(destinationstation.HaltTime) && destinationstation.HaltTime != "0")
                                    result.ArrivalHaltTime = destinationstation.HaltTime + " mins halt";
                                else
                                    result.ArrivalHaltTime = "End";
                                if (!string.IsNullOrEmpty(trainNumber))
                                    result.ArrivalPlatform = GetPlatFormNo(trainNumber, result.ToStation).Split('^')[0];
                            }
                            #endregion
                            // Distances under 1000 keep up to three decimals and longer ones are
                            // rounded to whole km, so 1234.56 becomes "1235 km". If no destination
                            // stop was found, this is still the boarding stop's distance from the
                            // origin.
                            if (sourcedistance < 1000)
                                result.TravelDistance = Math.Round(sourcedistance, 3).ToString() + " km";
                            else
                                result.TravelDistance = Math.Round(sourcedistance, 0).ToString() + " km";


                            // Collects the coach identifiers of all passengers so their positions
                            // in the train can be listed afterwards.
                            List<string> allCoachId = new List<string>();
                            if (result.StatusList != null && result.StatusList.Count > 0)
                            {
                                // Berth layouts are keyed by class code: Garib Rath trains use
                                // "GR", "1A" is looked up as "FC" and "3E" shares the "3A" layout.
                                var ClassType = result.Classs;

                                if (obj.TrainType == "GaribRath" || obj.TrainGroup == "GaribRath")
                                {
                                    ClassType = "GR";
                                }
                                else if (ClassType == "1A")
                                {
                                    ClassType = "FC";
                                }
                                else if (ClassType == "3E")
                                {
                                    ClassType = "3A";
                                }
                                var BerthList = SqlOperation.BerthList(ClassType);
                                if (BerthList != null && BerthList.Count > 0)
                                {
                                    foreach (var current in result.StatusList)
                                    {
                                        var isprocessed = false;
                                        // Waitlisted and RAC statuses hold no berth, so only other
                                        // statuses are parsed.
                                        if (!string.IsNullOrEmpty(current.Status) && !current.Status.StartsWith("W/L") && !current.Status.StartsWith("RAC"))
                                        {
                                            var stsArray = current.Status;
                                            string[] stsDetails = null;
                                            // A status is split on commas when it has any,
                                            // otherwise on spaces, so "B2,34" and "B2 34" both
                                            // give coach "B2" and berth 34.
                                            if (stsArray.Contains(','))
                                                stsDetails = stsArray.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                            else
                                                stsDetails = stsArray.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                                            if (stsDetails != null && stsDetails.Length > 1)
                                            {
                                                int BerthPosition = 0;
                                                // A coach id starting with "RS" loses its first
                                                // character, so "RS1" is recorded as "S1".
                                                if (stsDetails[0].Trim().StartsWith("RS"))
                                                {
                                                    allCoachId.Add(stsDetails[0].Trim().Substring(1));
                                                }
                                                else
                                                {
                                                    allCoachId.Add(stsDetails[0].Trim());
                                                }
                                                // A berth number that does not parse stays 0, which
                                                // leaves isprocessed false and sends the passenger
                                                // on to the booking status.
                                                int.TryParse(stsDetails[1].Trim(), out BerthPosition);
                                                if (BerthPosition > 0)
                                                {
                                                    isprocessed = true;
                                                    // The berth name comes from the layout entry with
                                                    // the same position; when no entry matches, Detail
                                                    // is left as it was.
                                                    var berthType = BerthList.Where(x => x.BerthPosition == BerthPosition).FirstOrDefault();
                                                    if (berthType != null)
                                                    {
                                                        current.Detail = berthType.BerthName;
                                                    }
                                                }
                                            }
                                        }
                                        // Falls back to the booking status when the current status
                                        // gave no berth, using the same split rules but without
                                        // the "RS" trimming.
                                        if (!isprocessed && !current.BookingStatus.StartsWith("W/L") && !current.BookingStatus.StartsWith("RAC"))
                                        {
                                            var stsArray = current.BookingStatus;
                                            string[] stsDetails = null;
                                            if (stsArray.Contains(','))
                                                stsDetails = stsArray.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                            else
                                                stsDetails = stsArray.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                                            if (stsDetails != null && stsDetails.Length > 1)
                                            {
                                                int BerthPosition = 0;
                                                // A passenger may add a coach id here as well as
                                                // above; duplicates are removed before positions are
                                                // listed.
                                                allCoachId.Add(stsDetails[0].Trim());
                                                int.TryParse(stsDetails[1].Trim(), out BerthPosition);
                                                if (BerthPosition > 0)
                                                {
                                                    var berthType = BerthList.Where(x => x.BerthPosition == BerthPosition).FirstOrDefault();
                                                    if (berthType != null)
                                                    {
                                                        current.Detail = berthType.BerthName;
                                                    }
                                                }
                                            }
                                        }


                                    }
                                }
                            }


                            // Cleared first, so positions are only appended for this result.
                            result.CoachPosition = string.Empty;
                            if (!string.IsNullOrEmpty(obj.Coaches) && allCoachId.Count > 0)
                            {
                               //Get Unique
                                try
                                {
                                    allCoachId = allCoachId.Distinct().ToList();
                                    // The coach string is read in pairs starting at index 1: each
                                    // odd element is a coach code and the next element, before any
                                    // ':', is its class. For ["x","B1","3A:p","B2","3A:q"], B1
                                    // gets position 0 and B2 gets position 1.
                                    var coachesArray = obj.Coaches.Split(',');
                                    List<CoachPosition> fullCoachesList = new List<CoachPosition>();
                                    int Index = 0;
                                    for (int cti = 2; cti < coachesArray.Count(); cti++)
                                    {
                                        if (cti % 2 == 0)
                                        {
                                            var coachobj = new CoachPosition();
                                            coachobj.Position = Index.ToString();
                                            coachobj.CoachCode = ReplaceCoach(coachesArray[cti - 1]);
                                            coachobj.Class = ReplaceCoach(coachesArray[cti].Split(':')[0]);
                                            fullCoachesList.Add(coachobj);
                                            Index++;
                                        }
                                    }

                                    // Every listed coach matching a booked coach adds its
                                    // zero-based position, so booked coaches B2 and B1 in the
                                    // example above give "1,0". Parse errors in this block set
                                    // "N/A" instead.
                                    foreach(var coachCode in allCoachId)
                                    {
                                        var coachesCoveredPosition = fullCoachesList.Where(x => x.CoachCode == coachCode);
                                        if (coachesCoveredPosition!=null && coachesCoveredPosition.Count()>0)
                                        {
                                            foreach (var coachPosition in coachesCoveredPosition)
                                            {
                                                result.CoachPosition = result.CoachPosition + ((!string.IsNullOrEmpty(result.CoachPosition)) ? "," : "") + coachPosition.Position;
                                            }
                                        }
                                    }                                
                            
                                }
                                catch { result.CoachPosition = "N/A"; }

                            }

                        }
                    }

                }
                #region Checks and Balances

                // Replaces nulls with defaults so callers always see strings. Station codes fall
                // back to the requested stations, BoardingDate falls back to DOJ's date, a missing
                // pantry becomes "-1", and an empty or zero fare becomes "N/A".
                result.Pnr = string.IsNullOrEmpty(result.Pnr) ? string.Empty : result.Pnr;
                result.Date = string.IsNullOrEmpty(result.Date) ? string.Empty : result.Date;
                result.BoardingCode = string.IsNullOrEmpty(result.BoardingCode) ? result.FromStation : result.BoardingCode;
                result.BoardingName = string.IsNullOrEmpty(result.BoardingName) ? string.Empty : result.BoardingName;
                result.BoardingDate = string.IsNullOrEmpty(result.BoardingDate) ? DOJ.ToString("dd-MM-yyyy") : result.BoardingDate;
                result.BoardingTime = string.IsNullOrEmpty(result.BoardingTime) ? string.Empty : result.BoardingTime;
                result.DeparturePlatform = string.IsNullOrEmpty(result.DeparturePlatform) ? string.Empty : result.DeparturePlatform;
                result.DepartureHaltTime = string.IsNullOrEmpty(result.DepartureHaltTime) ? string.Empty : result.DepartureHaltTime;
                result.DestinationCode = string.IsNullOrEmpty(result.DestinationCode) ? result.ToStation : result.DestinationCode;
                result.DestinationName = string.IsNullOrEmpty(result.DestinationName) ? string.Empty : result.DestinationName;
                result.ArrivalDate = string.IsNullOrEmpty(result.ArrivalDate) ? string.Empty : result.ArrivalDate;
                result.ArrivalTime = string.IsNullOrEmpty(result.ArrivalTime) ? string.Empty : result.ArrivalTime;
                result.ArrivalPlatform = string.IsNullOrEmpty(result.ArrivalPlatform) ? string.Empty : result.ArrivalPlatform;
                result.ArrivalHaltTime = string.IsNullOrEmpty(result.ArrivalHaltTime) ? string.Empty : result.ArrivalHaltTime;
                result.CoachPosition = string.IsNullOrEmpty(result.CoachPosition) ? "N/A" : result.CoachPosition;
                result.Pantry = string.IsNullOrEmpty(result.Pantry) ? "-1" : result.Pantry;
                result.ClassName = string.IsNullOrEmpty(result.ClassName) ? string.Empty : result.ClassName;
                result.TotalFare = string.IsNullOrEmpty(result.TotalFare) || result.TotalFare == "0" ? "N/A" : result.TotalFare;

                result.TrainType = string.IsNullOrEmpty(result.TrainType) ? string.Empty : result.TrainType;
                result.TravelDistance = string.IsNullOrEmpty(result.TravelDistance) ? string.Empty : result.TravelDistance;
                #region Alarm

                // The alarm times are the boarding and arrival time strings exactly as filled
                // above, which may be empty.
                TimeForAlarm timeforment = new TimeForAlarm();
                timeforment.SourceTime = result.BoardingTime;
                timeforment.DestinationTime = result.ArrivalTime;
                result.Time = timeforment;

                #endregion

                #endregion

            }
            catch (Exception)
            {
                // On any failure the result keeps whatever was already filled, skips the defaults
                // and alarm times, and only CoachPosition is set.
                result.CoachPosition = "N/A";
            }
            return result;
        }

        /// <summary>
        /// Builds a result from the submitted form values (trn_no, date, src_stncode, dstn_stncode)
        /// and stored train rows, with no network calls. An empty date, no matching row, or an
        /// exception returns a result whose unfilled fields stay unset, since no defaults pass runs
        /// here.
        /// </summary>
        public SearchResult GetPnrDetail()
        {
            SearchResult result = new SearchResult();
            try
            {

                var formtrainno = !string.IsNullOrEmpty(owinForm["trn_no"]) ? owinForm["trn_no"].ToString() : "";
                var DOJ = !string.IsNullOrEmpty(owinForm["date"]) ? owinForm["date"].ToString() : "";
                var FromStation = !string.IsNullOrEmpty(owinForm["src_stncode"]) ? owinForm["src_stncode"].ToString() : "";
                var ToStation = !string.IsNullOrEmpty(owinForm["dstn_stncode"]) ? owinForm["dstn_stncode"].ToString() : "";

                if (string.IsNullOrEmpty(DOJ))
                {
                    return result;
                }

                DateTimeFormatInfo datetimeformat = new DateTimeFormatInfo() { FullDateTimePattern = "dd-MM-yyyy HH:mm", ShortDatePattern = "dd-MM-yyyy" };
                // Parsed only so that a malformed date throws into the catch; the boarding time
                // replaces this value below.
                var date = DateTime.Parse(DOJ, datetimeformat, DateTimeStyles.None);

                #region OwnData
                var trainlist = Database.GetTrainSearch(formtrainno);
                // The first stored row with the same number whose comma-separated station list
                // contains both stations is used. Its source and destination codes are replaced by
                // the indexes GetStnIndex returns for the two stations.
                var pdata = trainlist.Where(trn => trn.TrainNo == formtrainno && trn.TrainSRC.Trim(',').Split(',').Contains(FromStation) && trn.TrainSRC.Trim(',').Split(',').Contains(ToStation))
                   .Select(trn => new RouteObject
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
                       SourceStationCode = Convert.ToString(GetStnIndex(trn.TrainSRC.Trim(','), FromStation)),
                       DestinationStationCode = Convert.ToString(GetStnIndex(trn.TrainSRC.Trim(','), ToStation)),
                       Coaches = trn.Coaches
                   }).FirstOrDefault();

                if (pdata != null)
                {
                    // The indexes are treated as one-based, so each is reduced by 1 before
                    // indexing the per-station lists.
                    int src = Convert.ToInt32(pdata.SourceStationCode);
                    int dest = Convert.ToInt32(pdata.DestinationStationCode);

                    // RinfoSourceStationCode and DArriveDeparts are parallel comma-separated
                    // lists, one entry per station in route order.
                    var SRCStScodes = pdata.RinfoSourceStationCode.Split(',');
                    var darive = pdata.DArriveDeparts.Split(',');

                    // Both indexes must fit within both lists; otherwise nothing beyond the empty
                    // result is filled.
                    if (darive.Length >= src && darive.Length >= dest && SRCStScodes.Length >= src && SRCStScodes.Length >= dest)
                    {
                        // Each station entry is '^'-separated: element 1 is cumulative distance,
                        // element 2 is "arrival|departure", element 3 is halt minutes and element
                        // 4 is the platform.
                        var drive_source = darive[src - 1].Split('^');
                        var drive_dest = darive[dest - 1].Split('^');

                        result.Number = pdata.TrainNumber;
                        result.TrainName = pdata.TrainName;
                        result.Pantry = pdata.Pantry;
                        // This path computes no coach positions, so the field is fixed to "N/A".
                        result.CoachPosition = "N/A";

                        result.TrainType = Enums.GetTrainType(pdata.TrainType.ToUpper(), pdata.TrainGroup.ToUpper());

                        //Boarding
                       
                        result.BoardingDate = DOJ;
                        result.BoardingCode = FromStation;
                        result.BoardingName = SRCStScodes[src - 1];
                        // Boarding uses the departure half of element 2; an entry without '|'
                        // falls back to "00:00".
                        result.BoardingTime = drive_source[2].Split('|').Length > 1 ? drive_source[2].Split('|')[1] : "00:00";
                        // As in GetPnrData, the arrival date is the boarding moment plus distance
                        // divided by speed in hours.
                        date = DateTime.Parse(result.BoardingDate + " " + result.BoardingTime, datetimeformat, DateTimeStyles.None);
                        if (!string.IsNullOrEmpty(drive_source[3]) && drive_source[3] != "0")
                            result.DepartureHaltTime = drive_source[3] + " mins halt";
                        else
                            result.DepartureHaltTime = "Start";
                        result.DeparturePlatform = drive_source[4];
                        //Destination Station

                        decimal TrainDistance = Math.Abs(Convert.ToDecimal(drive_dest[1]) - Convert.ToDecimal(drive_source[1]));
                        // The stored speed has its "km/hr" suffix removed before conversion; a
                        // speed of 0 throws on the division and ends in the catch.
                        decimal speed = Convert.ToDecimal(pdata.Speed);
                        var traveltimetaken = (double)(TrainDistance / speed);
                        var arrivaldate = date.AddHours(traveltimetaken);

                        result.ArrivalDate = arrivaldate.ToString("dd-MM-yyyy");

                        result.DestinationCode = ToStation;
                        result.DestinationName = SRCStScodes[dest - 1];
                        // Arrival uses the arrival half of element 2, with the same "00:00"
                        // fallback.
                        result.ArrivalTime = drive_dest[2].Split('|').Length > 1 ? drive_dest[2].Split('|')[0] : "00:00";
                        if (!string.IsNullOrEmpty(drive_dest[3]) && drive_dest[3] != "0")
                            result.ArrivalHaltTime = drive_dest[3] + " mins halt";
                        else
                            result.ArrivalHaltTime = "End";
                        result.ArrivalPlatform = drive_dest[4];

                        // Same rounding rule as GetPnrData: three decimals under 1000 km, whole km
                        // otherwise.
                        if (TrainDistance < 1000)
                            result.TravelDistance = Math.Round(TrainDistance, 3).ToString() + " km";
                        else
                            result.TravelDistance = Math.Round(TrainDistance, 0).ToString() + " km";

                    }
                }

                #endregion
            }
            catch (Exception)
            {
                result.CoachPosition = "N/A";
            }
            return result;
        }

        #endregion

        #region ErailPnr
        /// <summary>
        /// Cuts the text at the first '(' found after the start and removes the originating and
        /// terminating labels, so "Originating Station: ABC (X)" becomes "ABC". Text without '(',
        /// or starting with one, is returned unchanged with its labels.
        /// </summary>
        static string StrRemove(string trnode)
        {
            int indx = trnode.IndexOf("(");
            if (indx > 0)
                return trnode.Substring(0, indx).Replace("Originating Station:", "").Replace("Terminating Station:", "").Trim();
            return trnode;
        }
        /// <summary>
        /// Returns the first cell of the first "rowM1" row in the station search reply, or an empty
        /// string when the reply is null, "Error" or has no such row.
        /// </summary>
        private string GetStationCode(string station)
        {
            string stationCode = string.Empty;
            var resultdata = RailPost.PostData(string.Format("https://indiarailinfo.com/shtml/list.shtml?LappGetStationList/{0}/0/0/0", station));

            if (resultdata != null && resultdata != "Error")
            {
                resultdata = resultdata.Replace("\n", "").Replace("\t", "");
                var htmlDoc = new HtmlDocument();
                htmlDoc.LoadHtml(resultdata);
                if (htmlDoc.DocumentNode.SelectSingleNode("//tr[@class='rowM1']") != null)
                    stationCode = htmlDoc.DocumentNode.SelectSingleNode("//tr[@class='rowM1']").ChildNodes[0].InnerText;
            }
            return stationCode;
        }

        /// <summary>
        /// Maps class display names to their short codes; any other text, including codes already
        /// in short form, is returned as given.
        /// </summary>
        private string GetClasses(string classes)
        {
            if (classes == "General")
                return "GEN";
            else if (classes == "Sleeper")
                return "SL";
            else if (classes == "AC 3-tier")
                return "3A";
            else if (classes == "AC 2-tier")
                return "2A";
            else if (classes == "AC 1st Class")
                return "1A";
            else if (classes == "2nd Sitting")
                return "2S";
            else if (classes == "AC Chair")
                return "CC";

            return classes;

        }

        /// <summary>
        /// Returns "platform^text" built from a station's departure or arrival listing for the
        /// given train, or an empty string when nothing matches or any step throws.
        /// </summary>
        private string GetPlatFormNo(string trainno, string station)
        {
            string stationno = "";
            try
            {
                string stationCode = "";
                // The station is first resolved to a listing code by finding a row whose second
                // cell equals it, ignoring case; without such a row no listing is read.
                var data = RailPost.PostData(string.Format("https://indiarailinfo.com/shtml/list.shtml?LappGetStationList/{0}/0/0/0", station));
                data = data.Replace("\n", "").Replace("\t", "");
                var htmlDoc = new HtmlDocument();
                htmlDoc.LoadHtml(data);
                if (htmlDoc != null)
                {
                    var mainTable = htmlDoc.DocumentNode.SelectSingleNode("//table[@class='dropdowntable']");
                    if (mainTable != null)
                    {
                        var mainNodes = mainTable.SelectNodes("tr");
                        foreach (var mainNode in mainNodes)
                        {
                            if (mainNode.ChildNodes.Count > 1 && mainNode.ChildNodes[1].InnerText.Trim().ToLower() == station.ToLower())
                            {
                                stationCode = mainNode.ChildNodes[0].InnerText.Trim();
                                break;
                            }

                        }

                    }
                }
                if (!string.IsNullOrEmpty(stationCode))
                { 
                if(string.IsNullOrEmpty(stationno))
                {
                        int i = 0;
                        // Pages are read from 0 upward while a page contains the "next 50 Trains"
                        // notice; the last page read is the first one without it, or the page
                        // where the train is found.
                        while (i >= 0)
                        {
                            data = RailPost.PostData(string.Format("http://indiarailinfo.com/departures/{0}/{1}", stationCode, i));

                            data = data.Replace("\n", "").Replace("\t", "");
                            if(!data.Contains("the next 50 Trains will appear below"))
                            {
                                i = -1;
                            }
                            else
                            {
                                i++;
                            }
                             htmlDoc = new HtmlDocument();
                        htmlDoc.LoadHtml(data);
                        if (htmlDoc != null && htmlDoc.DocumentNode.SelectSingleNode("//div[@class='listingcapsulehalf']") != null)
                        {
                            var mainTable = htmlDoc.DocumentNode.SelectSingleNode("//table[@class='srhres']");
                            if (mainTable != null)
                            {
                                int j = 0;
                                var mainNodes = mainTable.SelectNodes("tr");
                                foreach (var mainNode in mainNodes)
                                {
                                    j++;
                                    // The first row is skipped as a header, and only rows with
                                    // more than four cells are compared.
                                    if (j > 1 & mainNode.ChildNodes.Count > 4)
                                    {
                                        // Slip-coach markers and surrounding asterisks are removed
                                        // before comparing the row's train number with trainno.
                                        var trstno = mainNode.ChildNodes[0].InnerText.Replace("-Slip", "").Trim('*');
                                        if (trstno == trainno)
                                        {
                                                // The result joins cell 4 and cell 1 with '^';
                                                // setting i to -1 stops the paging once the inner
                                                // loop breaks.
                                                stationno = mainNode.ChildNodes[4].InnerText.Trim() + "^" + mainNode.ChildNodes[1].InnerText.Trim('*');
                                                i = -1;
                                            break;
                                        }
                                    }
                                }
                            }

                        }
                       }
                    }
                        // The arrivals listing is only read when the departures listing gave no
                        // match, using the same paging and row rules.
                        if (string.IsNullOrEmpty(stationno))
                        {
                            int i = 0;
                            while (i >= 0)
                            {
                                data = RailPost.PostData(string.Format("http://indiarailinfo.com/arrivals/{0}/{1}", stationCode,i));

                                data = data.Replace("\n", "").Replace("\t", "");
                                if (!data.Contains("the next 50 Trains will appear below"))
                                {
                                    i = -1;
                                }
                                else
                                {
                                    i++;
                                }
                                htmlDoc = new HtmlDocument();
                                htmlDoc.LoadHtml(data);
                                if (htmlDoc != null && htmlDoc.DocumentNode.SelectSingleNode("//div[@class='listingcapsulehalf']") != null)
                                {
                                    var mainTable = htmlDoc.DocumentNode.SelectSingleNode("//table[@class='srhres']");
                                    if (mainTable != null)
                                    {
                                        int j = 0;
                                        var mainNodes = mainTable.SelectNodes("tr");
                                        foreach (var mainNode in mainNodes)
                                        {
                                            j++;
                                            if (j > 1 & mainNode.ChildNodes.Count > 4)
                                            {
                                                var trstno = mainNode.ChildNodes[0].InnerText.Replace("-Slip", "").Trim('*');
                                                if (trstno == trainno)
                                                {
                                                    // Unlike the departures branch, cell 1 is kept here
                                                    // without trimming asterisks.
                                                    stationno = mainNode.ChildNodes[4].InnerText.Trim() + "^" + mainNode.ChildNodes[1].InnerText;
                                                    i = -1;
                                                    break;
                                                }
                                            }
                                        }
                                    }

                                }
                            }

                        }

                    }
            }
            catch (Exception)
            {
                stationno = "";
            }


            return stationno;
        }

        /// <summary>
        /// Looks up a train by number on the train search page and returns the input number
        /// unchanged when no numeric row is found or the reply is "Error".
        /// </summary>
        private static string GetTrainName(string train_number, bool ismultiple)
        {
            string trainname = train_number;
            var resultdata = RailPost.PostData(string.Format("https://indiarailinfo.com/shtml/list.shtml?LappGetTrainList/{0}/0/0/0", train_number));

            if (resultdata != "Error")
            {
                resultdata = resultdata.Replace("\n", "").Replace("\t", "");
                var htmlDoc = new HtmlDocument();
                int TrainNumber = 0;
                htmlDoc.LoadHtml(resultdata);
                if (htmlDoc != null)
                {
                    // Single mode returns "number~name" from the first "rowM1" row, with any "-
                    // CANCELLED" marker removed from both cells.
                    if (!ismultiple)
                    {
                        var mainNode = htmlDoc.DocumentNode.SelectSingleNode("//tr[@class='rowM1']");
                        if (mainNode != null && mainNode.ChildNodes.Count() > 1)
                        {
                            string TrainNo = mainNode.ChildNodes[1].InnerText.Replace("- CANCELLED", "").Trim();
                            string TrainName = mainNode.ChildNodes[2].InnerText.Replace("- CANCELLED", "").Trim();
                            if (int.TryParse(TrainNo, out TrainNumber))
                                trainname = TrainNo + "~" + TrainName;
                        }
                    }
                    else
                    {

                        // Multiple mode appends "^number~name" for every row whose second cell is
                        // numeric, so input "12345" can give "12345^12345~Name^12346~Other".
                        var mainNodes = htmlDoc.DocumentNode.SelectNodes("//tr");
                        if (mainNodes != null && mainNodes.Count>0)
                        {
                            foreach (var mainNode in mainNodes)
                            {
                                if (mainNode.ChildNodes.Count() > 1)
                                {
                                    string TrainNo = mainNode.ChildNodes[1].InnerText.Replace("- CANCELLED", "").Trim();
                                    string TrainName = mainNode.ChildNodes[2].InnerText.Replace("- CANCELLED", "").Trim();
                                    if (int.TryParse(TrainNo, out TrainNumber))
                                        trainname = trainname + "^" + TrainNo + "~" + TrainName;
                                }
                            }
                        }
                    }


                }


            }


            return trainname;
        }

        #endregion

    }
}
