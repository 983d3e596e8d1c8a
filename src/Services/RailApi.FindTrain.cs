/*
 * Answers a train lookup from the form values in owinForm and writes a JSON GenericSuccess reply
 * into the shared response. A train number, or a name resolved to a number through the database,
 * yields at most one train. Without one, the source and destination station codes are widened to
 * their station groups when needed, and every train whose route reaches a source-side stop before
 * a destination-side stop is selected. Each train's class flags are decoded to class names. For
 * station searches, the per-stop day, distance and times are also read from route data, running
 * days are moved to the source's day, and results are filtered by travel date and class. The
 * method returns 0 once either branch has written a reply, and 3 when any exception is thrown.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Linq;
using System.Globalization;
using System.Net.Http.Headers;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static RailApp.Services.Enums;
using Android.Webkit;
using System.Security.Cryptography;
using RailApp.Helpers;

namespace RailApp.Services
{
    public partial class RailApi
    {
        /// <summary>
        /// Reads the owinForm keys trnno, trnname, src_stncode, dstn_stncode, day, month, year and
        /// train_class; callers read the outcome from response.Content, while the returned number
        /// only tells success from an exception.
        /// </summary>
        public async Task<int> ProcessFindTrain()
        {
            try
            {
                List<Train> ListTrain = new List<Train>();
                // trnno takes precedence over trnname; the name is looked up only when no number
                // was sent.
                string TrainNumber = (owinForm.ContainsKey("trnno") ? owinForm["trnno"].ToString() : null);
                if (TrainNumber == null)
                {
                    if (owinForm.ContainsKey("trnname"))
                    {
                        var lstStation = Helpers.Database.GetTrainCode("", owinForm["trnname"].ToString());
                        if (lstStation != null && lstStation.Count > 0)
                        {
                            // Only the first match from GetTrainCode is used, so a name that
                            // matches several trains yields just one of them.
                            TrainNumber = lstStation.FirstOrDefault().TrainNo;
                        }

                    }
                }
                // An empty or unresolved number falls through to the station-pair search below.
                if (!string.IsNullOrEmpty(TrainNumber))
                {
                    var lstTrainList = Helpers.Database.GetTrainSearch(TrainNumber);


                    var trains = new Train();
                    // Rows with an empty class string are dropped and only the first remaining row
                    // is kept, so this branch replies with at most one train; FareFinder starts as
                    // a copy of RunsOn.
                    trains = (from trn in lstTrainList
                              where trn.Trainclassesnum != null && trn.Trainclassesnum != ""
                              select new Train()
                              {
                                  TrainNumber = trn.TrainNo,
                                  TrainCode = trn.TrainCode,
                                  TrainName = trn.TrainName,
                                  From = trn.Starts,
                                  DepartureTime = trn.DepartureTime,
                                  To = trn.Ends,
                                  ArrivalTime = trn.ArrivalTime,
                                  TravelTime = trn.TotalTime,
                                  RunsOn = trn.RunsOn,
                                  SourceStationCode = trn.SourceStationCode,
                                  DestinationStationCode = trn.DestinationStationCode,
                                  TrainType = trn.TrainType,
                                  IsOnlyPassenger = trn.IsOnlyPassenger,
                                  SpecialInfo = trn.SpecialInfo,
                                  Runsday = trn.Runsday,
                                  Distance = trn.Distance,
                                  Pantry = trn.Pantry,
                                  BoardCatering = Convert.ToString(trn.BoardCatering),
                                  ECatering = Convert.ToString(trn.ECatering),
                                  Speed = trn.Speed,
                                  FareFinder = trn.RunsOn,
                                  Trainclassesnum = trn.Trainclassesnum
                              }).FirstOrDefault();

                    if (trains != null)
                    {
                        var FareFinder = trains.FareFinder;

                        var TrainAvailableClasses = trains.Trainclassesnum;
                        var TrainClassnFares = "";
                        List<ClassnFare> classes = new List<ClassnFare>();
                        // Trainclassesnum is read as a positional flag string: a '1' at position
                        // i, for i up to 12, selects RailClass value i. For "0110", positions 1
                        // and 2 give two classes. Positions whose description is empty are
                        // skipped, and each class gets a ClassnFare with an empty Fare.
                        for (int i = 0; i < TrainAvailableClasses.Length; i++)
                        {
                            if (TrainAvailableClasses[i].ToString() == "1" && i <= 12)
                            {

                                var _Class = Enums.GetDescription((Enums.RailClass)i);
                                if (!string.IsNullOrEmpty(_Class))
                                {
                                    var classlist = new ClassnFare();
                                    classlist.Fare = "";
                                    classlist.TrainAvailableClasses = _Class;
                                    classes.Add(classlist);
                                    TrainClassnFares += _Class + ",";
                                }
                            }

                        }

                        // GEN is removed only from the comma string; ClassList still holds it, so
                        // a train_class match against this string never sees GEN.
                        TrainClassnFares = TrainClassnFares.Replace("GEN,", "");
                        trains.ClassList = classes;
                        trains.TrainAvailableClasses = TrainClassnFares;
                        ListTrain.Add(trains);

                    }

                    if (ListTrain.Count > 0)
                    {
                        // Data is sorted by DepartureTime compared as text; SyncDate is UTC moved
                        // forward 330 minutes.
                        response.Content = new StringContent(JsonConvert.SerializeObject(new GenericSuccess() { Status = true, Message = "Success", Data = ListTrain.OrderBy(x => x.DepartureTime), SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss") }));
                    }
                    else
                    {
                        // Reached when no row for the number had a non-empty class string.
                        response.Content = new StringContent(JsonConvert.SerializeObject(new GenericSuccess() { Status = false, Message = string.Format("Sorry! We can't seem to find train {0}", TrainNumber), Data = null, SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss") }));
                    }

                }
                else
                {
                    var src = owinForm["src_stncode"];
                    var desc = owinForm["dstn_stncode"];

                    var _stngroup = Database.GetTrainGroup(src, desc);

                    // Station codes are matched case-insensitively here, but the group membership
                    // tests below compare codes exactly.
                    var _faststation = _stngroup.FirstOrDefault(x => x.StnCode.ToLower() == owinForm["src_stncode"].ToLower());
                    var _faststation1 = _stngroup.FirstOrDefault(x => x.StnCode.ToLower() == owinForm["dstn_stncode"].ToLower());

                    var isMatched = true;
                    // isMatched is true only when the destination has a group that already lists
                    // the source code; isMatched1 is the same test with the source's group and the
                    // destination code.
                    if (_faststation1 != null && Array.IndexOf(_faststation1.StationGroup.Split(','), src) < 0)
                    {
                        isMatched = false;
                    }
                    else if (_faststation1 == null)
                    {
                        isMatched = false;
                    }


                    var isMatched1 = true;
                    if (_faststation != null && Array.IndexOf(_faststation.StationGroup.Split(','), desc) < 0)
                    {
                        isMatched1 = false;
                    }
                    else if (_faststation == null)
                    {
                        isMatched1 = false;
                    }

                    // When the stations are not grouped with each other, each side is widened with
                    // its own group. Example: src "A" with group "A,A2" and desc "B" with group
                    // "B,B2" give "A,A,A2" and "B,B,B2"; the repeated code does no harm to the
                    // Contains and Intersect tests.
                    if (!isMatched && _faststation != null)
                    {
                        src += "," + _faststation.StationGroup;
                    }
                    if (!isMatched1 && _faststation1 != null)
                    {
                        desc += "," + _faststation1.StationGroup;
                    }

                    string[] masterSet = src.Split(',');
                    string[] masterSet1 = desc.Split(',');

                    // TrainSRC is the route as ordered comma-separated station codes. A train is
                    // kept when its route has a code from each set and the first source-set stop
                    // has a lower GetStnIndex than the first destination-set stop. Intersect keeps
                    // route order, so FirstOrDefault is the earliest matching stop. This drops
                    // trains running the opposite way.
                    ListTrain = Database.GetTrainSearchHashSet(masterSet, masterSet1)
                              .Where(trn => trn.TrainSRC.Split(',').Any(code => masterSet.Contains(code)) &&
                                           trn.TrainSRC.Split(',').Any(code => masterSet1.Contains(code)) && trn.TrainSRC.Split(',').Intersect(src.Split(',')).FirstOrDefault() != null &&
                                           trn.TrainSRC.Split(',').Intersect(desc.Split(',')).FirstOrDefault() != null &&

             GetStnIndex(trn.TrainSRC, trn.TrainSRC.Split(',').Intersect(src.Split(',')).FirstOrDefault()) < GetStnIndex(trn.TrainSRC, trn.TrainSRC.Split(',').Intersect(desc.Split(',')).FirstOrDefault()))

   .Select(trn => new Train()
   {
       TrainNumber = trn.TrainNo,
       TrainCode = trn.TrainCode,

       TrainName = trn.TrainName,
       RunsOn = trn.RunsOn,
       FareFinder = trn.RunsOn,
       Runsday = trn.Runsday,
       SpecialInfo = trn.SpecialInfo,
       TrainType = trn.TrainType,
       Pantry = trn.Pantry,
       BoardCatering = Convert.ToString(trn.BoardCatering),
       ECatering = Convert.ToString(trn.ECatering),
       Speed = trn.Speed,
       IsOnlyPassenger = trn.IsOnlyPassenger,
       RinfoSourceStationCode = trn.RinfoSourceStationCode,
       From = Convert.ToString(GetStnIndex(trn.TrainSRC, (trn.TrainSRC.Split(',').Contains(owinForm["src_stncode"]) ? owinForm["src_stncode"] : trn.TrainSRC.Split(',').Intersect(src.Split(',')).LastOrDefault()))),
       To = Convert.ToString(GetStnIndex(trn.TrainSRC, (trn.TrainSRC.Split(',').Contains(owinForm["dstn_stncode"]) ? owinForm["dstn_stncode"] : trn.TrainSRC.Split(',').Intersect(desc.Split(',')).LastOrDefault()))),
       Trainclassesnum = trn.Trainclassesnum,
       SourceStationCode = trn.TrainSRC.Split(',').Contains(owinForm["src_stncode"]) ? owinForm["src_stncode"] : trn.TrainSRC.Split(',').Intersect(src.Split(',')).LastOrDefault(),
       DestinationStationCode = trn.TrainSRC.Split(',').Contains(owinForm["dstn_stncode"]) ? owinForm["dstn_stncode"] : trn.TrainSRC.Split(',').Intersect(desc.Split(',')).LastOrDefault(),
       Day = GetValue(trn.DArriveDeparts, GetStnIndex(trn.TrainSRC, (trn.TrainSRC.Split(',').Contains(owinForm["src_stncode"]) ? owinForm["src_stncode"] : trn.TrainSRC.Split(',').Intersect(src.Split(',')).LastOrDefault()))),
       Day1 = GetValue(trn.DArriveDeparts, GetStnIndex(trn.TrainSRC, (trn.TrainSRC.Split(',').Contains(owinForm["dstn_stncode"]) ? owinForm["dstn_stncode"] : trn.TrainSRC.Split(',').Intersect(desc.Split(',')).LastOrDefault())))
   }).ToList();


                    if (ListTrain.Count > 0)
                    {


                        // Each train is finished in place: classes are decoded as in the number
                        // branch, then the per-stop data gathered by the query is unpacked.
                        // RunsOnRoute keeps RunsOn before any shift.
                        foreach (var trns in ListTrain)
                        {
                            trns.RunsOnRoute = trns.RunsOn;


                            List<ClassnFare> classes = new List<ClassnFare>();
                            var FareFinder = trns.FareFinder;

                            var TrainAvailableClasses = trns.Trainclassesnum;
                            var TrainClassnFares = "";

                            for (int i = 0; i < TrainAvailableClasses.Length; i++)
                            {
                                if (TrainAvailableClasses[i].ToString() == "1" && i <= 12)
                                {

                                    var _Class = Enums.GetDescription((Enums.RailClass)i);
                                    if (!string.IsNullOrEmpty(_Class))
                                    {
                                        var classlist = new ClassnFare();
                                        classlist.Fare = "";
                                        classlist.TrainAvailableClasses = _Class;
                                        classes.Add(classlist);
                                        TrainClassnFares += _Class + ",";
                                    }

                                }

                            }



                            trns.ClassList = classes;
                            trns.TrainAvailableClasses = TrainClassnFares.Replace("GEN,", "");

                            // Day and Day1 hold GetValue results for the source and destination
                            // stops. Each stop is the requested code when it lies on the route,
                            // else the last route stop from the widened set. Split on '^', part 0
                            // is the day of the run, part 1 a distance figure and part 2
                            // "arrival|departure".
                            var Day = trns.Day.Split('^');
                            var Day1 = trns.Day1.Split('^');
                            var _Sourcestncodes = trns.RinfoSourceStationCode.Split(',');
                            // From and To still hold stop indexes as strings from the query; they
                            // are used as 1-based positions in RinfoSourceStationCode and replaced
                            // by the codes found there.
                            var Day1index = Convert.ToInt32(trns.From);
                            var Day2index = Convert.ToInt32(trns.To);

                            if (Day.Length > 2 && Day1.Length > 2)
                            {
                                // Departure is the part after '|' at the source and arrival the
                                // part before '|' at the destination; each falls back to "0:00"
                                // when the '|' split gives a single part.
                                trns.DepartureTime = Day[2].Split('|').Length > 1 ? Day[2].Split('|')[1] : "0:00";
                                trns.ArrivalTime = Day1[2].Split('|').Length > 1 ? Day1[2].Split('|')[0] : "0:00";
                                // Distance is the difference of the two stops' figures rounded to
                                // whole km: 512.4 and 102.0 give "410 km".
                                trns.Distance = Convert.ToString(Math.Round((Convert.ToDecimal(Day1[1]) - Convert.ToDecimal(Day[1])), 0)) + " km";
                                // An index beyond the end of the code list gives an empty string
                                // instead.
                                trns.From = _Sourcestncodes.Length >= Day1index ? _Sourcestncodes[Day1index - 1] : "";
                                trns.To = _Sourcestncodes.Length >= Day2index ? _Sourcestncodes[Day2index - 1] : "";
                                // Day and Day1 are cut down to the day numbers, which the date
                                // filter below compares with "1" to "5".
                                trns.RinfoSourceStationCode = "";
                                trns.Day = Day[0];
                                trns.Day1 = Day1[0];
                            

                              


                                if (!string.IsNullOrEmpty(trns.ArrivalTime) && !string.IsNullOrEmpty(trns.DepartureTime))
                                {
                                    // Only the text before the first space of Runsday is passed
                                    // on, with three-letter day names expanded, together with the
                                    // day difference between the stops and both times.
                                    string temp = (trns.Runsday.Contains(" ") ? trns.Runsday.Split(' ')[0] : trns.Runsday);
                                    temp = temp.Replace("Sat", "Saturday").Replace("Sun", "Sunday").Replace("Mon", "Monday").Replace("Tue", "Tuesday").Replace("Wed", "Wednesday").Replace("Thu", "Thursday").Replace("Fri", "Friday");

                                    trns.TravelTime = calc_traveltime(temp, Convert.ToInt32(Day1[0]) - Convert.ToInt32(Day[0]), trns.ArrivalTime, trns.DepartureTime);
                                }

                                // When the source stop falls on day 2 or later of the run, the
                                // running-day pattern is passed through shiftRight by Day minus 1
                                // positions. A train running all seven days is left unchanged.
                                if (Convert.ToInt32(Day[0]) > 1)
                                {
                                    if (trns.RunsOn != "Y,Y,Y,Y,Y,Y,Y,")
                                    {
                                        trns.RunsOn = shiftRight(trns.RunsOn, (Convert.ToInt32(Day[0]) - 1)) + ",";
                                        var arrRunok = trns.RunsOn.Replace(",", "").ToArray();
                                        trns.Runsday = "";
                                        // Runsday is rebuilt by joining, with no separator, the
                                        // Weekday descriptions of the 'Y' positions among the
                                        // first seven.
                                        for (int i = 0; i < trns.RunsOn.Replace(",", "").Length; i++)
                                        {
                                            if (arrRunok[i] == 'Y' && i <= 6)
                                            {
                                                trns.Runsday += Enums.GetDescription((Enums.Weekday)i);
                                            }
                                        }
                                    }

                                }


                            }




                        }


                        // The date filter runs only when both day and month are sent and neither
                        // is "NAN"; otherwise only the class filter applies.
                        if (owinForm.ContainsKey("day") && owinForm.ContainsKey("month") && owinForm["day"].ToUpper() != "NAN" && owinForm["month"].ToUpper() != "NAN")
                        {

                            var day1 = int.Parse(owinForm["day"]);
                            var month1 = int.Parse(owinForm["month"]);

                            int year = DateTime.UtcNow.AddMinutes(330).Year;
                            int month = DateTime.UtcNow.AddMinutes(330).Month;

                            // Handle yearly rollover
                            if (month > 4 && month1 < month - 4)
                            {
                                // Example: in November (11), a request for February (2 < 7) is
                                // taken as next year; from January to April no rollover happens.
                                year++;
                            }

                            // A year value sent in the form replaces the computed year.
                            year = !string.IsNullOrEmpty(owinForm["year"]) ? int.Parse(owinForm["year"]) : year;

                            DateTime date_traveling = new DateTime(year, month1, day1);

                            // Weekday numbers come from parsing the day name into Enums.Weekday
                            // and are used directly as positions in the FareFinder pattern, so the
                            // pattern order must match the enum order.
                            int dayindexcurrent = (int)Enum.Parse(typeof(Enums.Weekday), date_traveling.ToString("dddd", CultureInfo.InvariantCulture));
                            int dayindex1dayago = (int)Enum.Parse(typeof(Enums.Weekday), date_traveling.AddDays(-1).ToString("dddd", CultureInfo.InvariantCulture));
                            int dayindex2dayago = (int)Enum.Parse(typeof(Enums.Weekday), date_traveling.AddDays(-2).ToString("dddd", CultureInfo.InvariantCulture));
                            int dayindex3dayago = (int)Enum.Parse(typeof(Enums.Weekday), date_traveling.AddDays(-3).ToString("dddd", CultureInfo.InvariantCulture));
                            int dayindex4dayago = (int)Enum.Parse(typeof(Enums.Weekday), date_traveling.AddDays(-4).ToString("dddd", CultureInfo.InvariantCulture));

                            // FareFinder keeps the unshifted pattern for the run's start day, so a
                            // train that reaches the source on day N must run N minus 1 days
                            // before the travel date. Example: Day "2" with travel on a Wednesday
                            // checks the Tuesday slot. Trains with Day above 5 are always dropped.
                            ListTrain = ListTrain.Where(x =>
                                                        {
                                                            if (x.FareFinder.Split(',').Length >= dayindexcurrent)
                                                            {
                                                                if ((x.Day == "1" && x.FareFinder.Split(',')[dayindexcurrent] == "Y") ||
                                                                     (x.Day == "2" && x.FareFinder.Split(',')[dayindex1dayago] == "Y") ||
                                                                     (x.Day == "3" && x.FareFinder.Split(',')[dayindex2dayago] == "Y") ||
                                                                     (x.Day == "4" && x.FareFinder.Split(',')[dayindex3dayago] == "Y") ||
                                                                     (x.Day == "5" && x.FareFinder.Split(',')[dayindex4dayago] == "Y"))
                                                                { return true; } else { return false; }
                                                            }
                                                            else { return false; }

                                                        }).ToList();
                            if (owinForm.ContainsKey("train_class"))
                            {
                                // The class filter is a substring test on the comma-joined class
                                // names.
                                ListTrain = ListTrain.Where(x => x.TrainAvailableClasses.Contains(owinForm["train_class"])).ToList();
                            }

                        }
                        else
                        {
                            if (owinForm.ContainsKey("train_class"))
                            {
                                ListTrain = ListTrain.Where(x => x.TrainAvailableClasses.Contains(owinForm["train_class"])).ToList();
                            }
                        }
                        // Even when the filters leave no trains, Status is true with an empty
                        // list; the not-found reply below is used only when the route query itself
                        // matched nothing.
                        response.Content = new StringContent(JsonConvert.SerializeObject(new GenericSuccess() { Status = true, Message = "Success", Data = ListTrain.OrderBy(x => x.DepartureTime), SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss") }));
                    }
                    else
                    {
                        response.Content = new StringContent(JsonConvert.SerializeObject(new GenericSuccess() { Status = false, Message = string.Format("Sorry! We can't seem to find trains between {0} and {1}", owinForm["src_stncode"], owinForm["dstn_stncode"]), Data = null, SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss") }));
                    }

                }
            }

            catch (Exception e)
            {
                // Any exception, such as a malformed day, month or year, returns 3 without writing
                // a reply here.
                return 3;
            }

            // Both branches have set response.Content by this point.
            return await Task.FromResult<int>(0);
        }
    }
}
