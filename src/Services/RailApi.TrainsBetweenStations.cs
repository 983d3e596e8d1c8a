/*
 * Looks up trains on a public timetable site, either for one train (by number, or by a name
 * resolved to a number through a database lookup) or between two stations, and turns each
 * caret-separated record into a Train. Request values come from owinForm, and the JSON result is
 * written into the shared this.response.Content, while the returned int reports what happened: 0
 * when content was written, 1 when every train was filtered out, 2 when the fetch failed, and 3
 * when any exception was thrown. Each record's tilde-separated fields are read by fixed position.
 * The method then builds the running days, the classes with their fares and any limited-period
 * note. Last, it keeps only trains that run on the requested date and offer the requested class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Globalization;
using Newtonsoft.Json;

namespace RailApp.Services
{
    public partial class RailApi
    {
        public async Task<int> getTrainsBetweenStations()
        {
            int returnValue = 0;
            try
            {
                string response = "";
                // A train number in trnno takes priority, and trnname is looked up only when trnno
                // is missing or empty.
                string trainPara_html = (owinForm["trnno"] != null && !string.IsNullOrEmpty(owinForm["trnno"])) ? owinForm["trnno"].ToString() : null;
                if (trainPara_html == null)
                {
                    if ((owinForm["trnname"] != null && !string.IsNullOrEmpty(owinForm["trnname"])))
                    {
                        // If the name lookup gives null or empty, the station-pair query below is
                        // used instead.
                        trainPara_html = RailApp.Helpers.SqlOperation.SelectTrainNumber(owinForm["trnname"].ToString());
                    }
                }
                if (!string.IsNullOrEmpty(trainPara_html))
                {
                    // The local response shadows the class member of the same name, which is why
                    // the JSON output later goes through this.response.
                    response = Helpers.RailPost.PostData("http://erail.in/rail/getTrains.aspx?TrainNo=" + trainPara_html + "&DataSource=0&Language=0&Cache=true", "http://erail.in/", "erail.in", "", "GET", "", true, false, 90);
                }
                else
                {
                    response = Helpers.RailPost.PostData("http://erail.in/rail/getTrains.aspx?Station_From=" + owinForm["src_stncode"] + "&Station_To=" + owinForm["dstn_stncode"] + "&DataSource=0&Language=0&Cache=true", "http://erail.in/", "erail.in", "", "GET", "", true, false, 90);
                }

                // A null reply or the literal text Error counts as a failed fetch, so no content
                // is written and the method returns 2.
                if (response != null && response != "Error")
                {
                    // An empty reply or the site's no-direct-trains text still returns 0, but with
                    // a Status false message instead of a list.
                    if (response != "" && !response.Contains("No direct trains found"))
                    {
                        List<Train> list = new List<Train>();
                        string[] arr = response.Split('^');
                        // The loop starts at 1 because the text before the first caret is not a
                        // train record.
                        for (int i = 1; i < arr.Count(); i++)
                        {
                            List<ClassnFare> lstClassnFare = new List<ClassnFare>();
                            string[] part = arr[i].Split('~');
                            Train train = new Train();
                            // Fields are read by fixed position, so a record with fewer than 51
                            // fields throws IndexOutOfRangeException, which is caught and returns
                            // 3.
                            train.TrainNumber = part[0];
                            train.TrainName = part[1];
                            train.From = part[6];
                            train.SourceStationCode = part[7];
                            train.To = part[8];
                            train.DestinationStationCode = part[9];
                            train.DepartureTime = part[10].Replace('.', ':');
                            train.ArrivalTime = part[11].Replace('.', ':');
                            train.TravelTime = part[12];
                            train.TrainType = Enums.GetTrainType(part[32].ToUpper(), part[50].ToUpper());
                            // Train numbers found in pantryTrains are forced to "1", whatever
                            // field 35 says.
                            if (pantryTrains.Contains(train.TrainNumber))
                            {
                                train.Pantry = "1";
                            }
                            else
                            {
                                train.Pantry = part[35];
                            }
                            train.Distance = part[39] + " km";
                            train.Speed = part[40] + " km/hr";
                            train.SpecialInfo = "";
                            // The length check guards the read of part[60], and the note is built
                            // only when both dates are present and that flag is "1".
                            if (part.Length > 60 && part[37] != "" && part[38] != "" && part[60] == "1")
                            {
                                DateTimeFormatInfo customDateTimeFormatProvider = new DateTimeFormatInfo { FullDateTimePattern = "yyyy-MM-dd HH:mm", ShortDatePattern = "yyyy-MM-dd" };
                                var fromDate = DateTime.Parse(part[37], customDateTimeFormatProvider, DateTimeStyles.None);
                                var toDate = DateTime.Parse(part[38], customDateTimeFormatProvider, DateTimeStyles.None);
                                TimeSpan diff1 = toDate - fromDate;
                                // Only a range shorter than 300 days produces a note. A range
                                // already started gives "Till 15-Mar", and one that starts later
                                // gives "01-Feb to 15-Mar".
                                if (diff1.TotalDays < 300)
                                {
                                    if (fromDate <= DateTime.Today)
                                    {
                                        train.SpecialInfo = "Till " + toDate.ToString("dd-MMM");
                                    }
                                    else
                                    {
                                        train.SpecialInfo = fromDate.ToString("dd-MMM") + " to " + toDate.ToString("dd-MMM");
                                    }
                                }
                            }
                            // The raw 0/1 running-days string is kept here because part[13] is
                            // rewritten below and the date filter needs the original digits.
                            var temp_runsOn = part[13];
                            part[13] = part[13].Replace('1', 'Y');
                            var chArray = part[13].Replace('0', 'N').ToArray();
                            string result = "";
                            string runsday = "";
                            // For example, "1010000" gives RunsOn "Y,N,Y,N,N,N,N," and a Runsday
                            // made of the weekday descriptions for positions 0 and 2. Positions
                            // past 6 still go into RunsOn but add no day name.
                            for (int z_temp = 0; z_temp < part[13].Length; z_temp++)
                            {
                                result += chArray[z_temp] + ",";
                                if (chArray[z_temp] == 'Y' && z_temp <= 6)
                                {
                                    runsday = runsday + Enums.GetDescription((Enums.Weekday)z_temp);
                                }
                            }
                            train.RunsOn = result;
                            train.Runsday = runsday;

                            var classAry_Helper = part[21];
                            var classAry_Helper_Fare = part[41].Split(':');
                            string trainavailableClasses = "";
                            // Each "1" in the class flag string at positions 0 to 12 names a class
                            // from Enums.RailClass. Its fare is taken from the colon-separated
                            // fare list at a shifted position.
                            for (int c = 0; c < classAry_Helper.Length; c++)
                            {
                                var temp_char = classAry_Helper[c];
                                if (temp_char.ToString() == "1" && c <= 12)
                                {
                                    string class_name = Enums.GetDescription((Enums.RailClass)c);
                                    if (!string.IsNullOrEmpty(class_name))
                                    {
                                        int Fare_helper = 0;
                                        // Positions in this list read fare index c + 2 (class 0
                                        // reads fare 2), position 4 reads fare c + 1 (index 5),
                                        // and position 7 gets 0 and is skipped entirely.
                                        List<int> list_add = new List<int>{ 0, 1, 2, 3, 5, 6, 8, 9, 10, 11, 12};
                                        bool contains = list_add.Contains(c);
                                        if (contains)
                                        {
                                            Fare_helper = c + 2;
                                        }
                                        else if (c == 4)
                                        {
                                            Fare_helper = c + 1;
                                        }
                                        if(Fare_helper > 0)
                                        {
                                            var lstcls = new ClassnFare();
                                            // A fare index past the end of the list, or a fare of
                                            // "0", becomes "N/A". Only the text before the first
                                            // comma of a fare entry is used.
                                            if (Fare_helper < classAry_Helper_Fare.Length)
                                            {
                                                lstcls.Fare = classAry_Helper_Fare[Fare_helper].Split(',')[0];
                                            }
                                            else
                                            {
                                                lstcls.Fare = "0";
                                            }
                                            if(lstcls.Fare == "0")
                                            {
                                                lstcls.Fare = "N/A";
                                            }
                                            lstcls.TrainAvailableClasses = class_name;
                                            lstClassnFare.Add(lstcls);
                                            trainavailableClasses += class_name + ",";
                                        }
                                    }
                                }
                            }
                            // A length of 4 that contains "GEN," means the whole string is exactly
                            // "GEN,", so the train offers that class alone.
                            if (trainavailableClasses.Length == 4 && trainavailableClasses.Contains("GEN,"))
                            {
                                train.IsOnlyPassenger = true;
                            }
                            train.ClassList = lstClassnFare;
                            // GEN is dropped only from the displayed string. The local
                            // trainavailableClasses still holds it for the class filter below.
                            train.TrainAvailableClasses = trainavailableClasses.Replace("GEN,", "");
                            train.TrainCode = part[33];
                            // Date filtering applies only when both day and month are present and
                            // neither is "NaN". Otherwise only the class filter applies.
                            if ((owinForm["day"] != null && !string.IsNullOrEmpty(owinForm["day"])) && (owinForm["month"] != null && !string.IsNullOrEmpty(owinForm["month"])) && owinForm["day"].ToUpper() != "NAN" && owinForm["month"].ToUpper() != "NAN")
                            {
                                // A value that is not numeric, or a day and month that form no
                                // valid date, throws here or at the DateTime constructor, and the
                                // method returns 3.
                                int day = int.Parse(owinForm["day"]);
                                int month = int.Parse(owinForm["month"]);
                                // Adding 330 minutes (5 h 30 min) to UTC gives the reference clock
                                // used for the year guess and the SyncDate stamps.
                                int year = DateTime.UtcNow.AddMinutes(330).Year;
                                int nowMonth = DateTime.UtcNow.AddMinutes(330).Month;
                                // A month more than four behind the current one is taken as next
                                // year. For example, in October (10), month 3 is below 6, so the
                                // year is increased. An explicit year form value overrides this
                                // guess.
                                if (nowMonth > 4 && month < nowMonth - 4)
                                {
                                    year++;
                                }
                                year = !string.IsNullOrEmpty(owinForm["year"]) ? int.Parse(owinForm["year"]) : year;
                                DateTime date = new DateTime(year, month, day);
                                // The English day name is parsed into Enums.Weekday, and its
                                // numeric value picks the character of the untouched running-days
                                // string. This relies on the enum's numbering matching the digit
                                // positions.
                                int index = (int)(Enum.Parse(typeof(Enums.Weekday), date.ToString("dddd", CultureInfo.InvariantCulture)));
                                var temp_char = temp_runsOn[index];
                                if (temp_char.ToString() == "1")
                                {
                                    if ((string.IsNullOrEmpty(owinForm["train_class"])))
                                    {
                                        list.Add(train);
                                    }
                                    else
                                    {
                                        // The class filter is a substring test against the
                                        // comma-joined class names, not an exact match.
                                        if (trainavailableClasses.Contains(owinForm["train_class"]))
                                        {
                                            list.Add(train);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if ((string.IsNullOrEmpty(owinForm["train_class"])))
                                {
                                    list.Add(train);
                                }
                                else
                                {
                                    if (trainavailableClasses.Contains(owinForm["train_class"]))
                                    {
                                        list.Add(train);
                                    }
                                }
                            }
                        }

                        // The list is ordered by the DepartureTime string, which holds the time
                        // with dots turned into colons.
                        if (list.Count > 0)
                        {
                            this.response.Content = new StringContent(JsonConvert.SerializeObject(new GenericSuccess { Status = true, Message = "Success", Data = list.OrderBy(x => x.DepartureTime), SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss") }));
                        }
                        else
                        {
                            // No content is written for code 1, so the caller must produce the
                            // empty-result reply.
                            returnValue = 1; ;
                        }
                    }
                    else
                    {
                        this.response.Content = new StringContent(JsonConvert.SerializeObject(new GenericSuccess { Status = false, Message = "No direct trains found", Data = null, SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss") }));
                    }
                }
                else
                {
                    returnValue = 2; ;
                }
            }
            catch (Exception)
            {
                // Every exception, including parse and index errors, is collapsed into code 3
                // without writing content.
                returnValue = 3;
            }
            // All the work above runs synchronously, so the awaited Task.FromResult only wraps the
            // finished code.
            return await Task.FromResult(returnValue);
        }
    }
}
