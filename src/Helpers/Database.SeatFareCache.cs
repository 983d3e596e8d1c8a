/*
 * Caches train seat availability and fare results in the SQLite database held in userDb, and also
 * fetches notices and lists trains from it. SaveSeatAvailData merges a server result into stored
 * rows keyed by train, quota, source and destination. It then drops stale days and returns a
 * 120-day calendar starting today, while SeatAvailCalList builds the same calendar from storage
 * alone. SaveFareData makes sure one fare row per quota exists for a train, route and age, and
 * UpdateFareData then fills in or reads one class on an existing row, found by its Id, such as a
 * row SaveFareData inserted. Days are matched everywhere as d-M-yyyy strings, so a date must match
 * that text exactly to count as the same day.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using RailApp.Services;
using Newtonsoft.Json;

namespace RailApp.Helpers
{
    public partial class Database
    {
        /// <summary>
        /// Returns null when userDb is unset. Otherwise it always returns exactly 120 entries, one
        /// per day from today, whether or not the server sent that day. Status strings from obj go
        /// only into the columns named by ClassOne and ClassTwo, and every other class keeps its
        /// stored value or N/A.
        /// </summary>
        public static List<SeatStatus> SaveSeatAvailData(String TrainNumber, String Quota, String Source, String Destination, String ClassOne, String ClassTwo, List<SeatAvailabilityListObject> obj)
        {
            // Key of the route whose rows are read; the query lambda below compares stored rows
            // against its members.
            var trainm = new 
            {
                TrainNumber = TrainNumber,
                Quota = Quota,
                Source = Source,
                Destination = Destination
            };

            if (userDb != null)
            {
                var dataList = new List<SeatStatus>();
                // All stored days for this train, quota and route are loaded once here, then
                // searched in memory by date for each incoming day.
                var seat = userDb.Table<SeatStatus>().Where(x => (x.TrainNumber == trainm.TrainNumber) && (x.Quota == trainm.Quota) && (x.Source == trainm.Source) && (x.Destination == trainm.Destination)).ToList();

                foreach (SeatAvailabilityListObject l in obj)
                {
                    // True means a stored row exists for this day and will be updated; it is
                    // cleared when a new row has to be inserted.
                    bool add = true;
                    // Spaces are removed before matching. Matching is an exact string comparison
                    // against stored Date values, which the calendar loops write with
                    // ToString("d-M-yyyy"), so the server date must be in that same text form.
                    var checkDate = (l.TrainDateOfDeparture).Replace(" ", "");
                    var data = seat.Where(x => x.Date == checkDate).FirstOrDefault();
                    // No stored row for this day, so a new one starts with every class at N/A;
                    // only the requested classes get a real value below.
                    if (data == null)                    
                    {
                        add = false;
                        data = new SeatStatus();
                        data.SeatAvailCalId = 1;
                        data.Status1A = "N/A";
                        data.Status2A = "N/A";
                        data.Status3A = "N/A";
                        data.StatusSL = "N/A";
                        data.Status3E = "N/A";
                        data.StatusCC = "N/A";
                        data.StatusFC = "N/A";
                        data.Status2S = "N/A";
                        data.StatusEC = "N/A";
                        data.StatusEA = "N/A";
                        data.StatusEV = "N/A";
                        data.Date = checkDate;
                        // ParseExact throws a FormatException if the cleaned date is not in
                        // d-M-yyyy form, and that ends the whole save. The parsed midnight value
                        // is what the pruning step later compares against yesterday.
                        data.UpdateDate = DateTime.ParseExact(data.Date, "d-M-yyyy", null);
                        data.TrainNumber = trainm.TrainNumber;
                        data.Quota = trainm.Quota;
                        data.Source = trainm.Source;
                        data.Destination = trainm.Destination;
                        data.UpdateTime = "N/A";
                    }

                    // Every day present in the server result gets the current timestamp, whether
                    // the row is new or already stored.
                    data.UpdateTime = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");

                    // ClassOne takes TrainStatus and ClassTwo takes SecondTrainStatus, and the
                    // labels must match exactly, including the "Class - " prefix. When both name
                    // the same class, the ClassTwo check runs second, so SecondTrainStatus wins. A
                    // label that matches nothing changes no column.
                    if (ClassOne == "Class - 1A")
                    {
                        data.Status1A = l.TrainStatus;
                    }
                    if (ClassTwo == "Class - 1A")
                    {
                        data.Status1A = l.SecondTrainStatus; ;
                    }

                    if (ClassOne == "Class - 2A")
                    {
                        data.Status2A = l.TrainStatus;
                    }
                    if (ClassTwo == "Class - 2A")
                    {
                        data.Status2A = l.SecondTrainStatus; ;
                    }

                    if (ClassOne == "Class - 3A")
                    {
                        data.Status3A = l.TrainStatus;
                    }
                    if (ClassTwo == "Class - 3A")
                    {
                        data.Status3A = l.SecondTrainStatus; ;
                    }

                    if (ClassOne == "Class - SL")
                    {
                        data.StatusSL = l.TrainStatus;
                    }
                    if (ClassTwo == "Class - SL")
                    {
                        data.StatusSL = l.SecondTrainStatus; ;
                    }

                    if (ClassOne == "Class - 3E")
                    {
                        data.Status3E = l.TrainStatus;
                    }
                    if (ClassTwo == "Class - 3E")
                    {
                        data.Status3E = l.SecondTrainStatus; ;
                    }

                    if (ClassOne == "Class - CC")
                    {
                        data.StatusCC = l.TrainStatus;
                    }
                    if (ClassTwo == "Class - CC")
                    {
                        data.StatusCC = l.SecondTrainStatus; ;
                    }

                    if (ClassOne == "Class - FC")
                    {
                        data.StatusFC = l.TrainStatus;
                    }
                    if (ClassTwo == "Class - FC")
                    {
                        data.StatusFC = l.SecondTrainStatus; ;
                    }

                    if (ClassOne == "Class - 2S")
                    {
                        data.Status2S = l.TrainStatus;
                    }
                    if (ClassTwo == "Class - 2S")
                    {
                        data.Status2S = l.SecondTrainStatus; ;
                    }

                    if (ClassOne == "Class - EC")
                    {
                        data.StatusEC = l.TrainStatus;
                    }
                    if (ClassTwo == "Class - EC")
                    {
                        data.StatusEC = l.SecondTrainStatus; ;
                    }

                    if (ClassOne == "Class - EA")
                    {
                        data.StatusEA = l.TrainStatus;
                    }
                    if (ClassTwo == "Class - EA")
                    {
                        data.StatusEA = l.SecondTrainStatus; ;
                    }

                    if (ClassOne == "Class - EV")
                    {
                        data.StatusEV = l.TrainStatus;
                    }
                    if (ClassTwo == "Class - EV")
                    {
                        data.StatusEV = l.SecondTrainStatus; ;
                    }
                    // add is true only for a row that was already stored, so existing days are
                    // updated in place and new days are inserted.
                    if (add)
                    {
                        userDb.Update(data);
                    }
                    else
                    {
                        userDb.Insert(data);
                    }
                    // dataList collects every day written from this result; the next loop uses it
                    // to find the stored days the server did not send.
                    dataList.Add(data);
                }

                // Delete outdated data
                foreach (SeatStatus itm in seat)
                {
                    // Each stored day that is missing from the new result is either deleted or
                    // carried into the calendar unchanged.
                    var data = dataList.Where(x => x.Date == itm.Date).FirstOrDefault();
                    if (data == null)
                    {
                        // UpdateDate holds midnight of the row's day and the limit is midnight
                        // yesterday, so rows for yesterday and earlier are deleted. For example, a
                        // row for two days ago is removed, while rows for today and later are
                        // kept.
                        if (itm.UpdateDate <= DateTime.Today.AddDays(-1))
                        {
                            userDb.Delete(itm);
                        }
                        else
                        {
                            // A kept day enters the returned calendar as a field-by-field copy
                            // with its old statuses, timestamp and Id; nothing is written back to
                            // the database for it.
                            data = new SeatStatus();
                            data.SeatAvailCalId = itm.SeatAvailCalId;
                            data.Status1A = itm.Status1A;
                            data.Status2A = itm.Status2A;
                            data.Status3A = itm.Status3A;
                            data.StatusSL = itm.StatusSL;
                            data.Status3E = itm.Status3E;
                            data.StatusCC = itm.StatusCC;
                            data.StatusFC = itm.StatusFC;
                            data.Status2S = itm.Status2S;
                            data.StatusEC = itm.StatusEC;
                            data.StatusEA = itm.StatusEA;
                            data.StatusEV = itm.StatusEV;
                            data.Date = itm.Date;
                            data.UpdateDate = itm.UpdateDate;
                            data.TrainNumber = itm.TrainNumber;
                            data.Quota = itm.Quota;
                            data.Source = itm.Source;
                            data.Destination = itm.Destination;
                            data.UpdateTime = itm.UpdateTime;
                            dataList.Add(data);
                        }
                    }
                }

                // Add missing data for the next 120 days
                var allData = new List<SeatStatus>();
                // Builds the returned calendar for today plus 119 days, taking each day from
                // dataList. Days in dataList that fall outside this window stay stored but are not
                // returned.
                for (int i = 0; i < 120; i++)
                {
                    DateTime next = DateTime.Today.AddDays(i);
                    var date = next.ToString("d-M-yyyy");
                    var data = dataList.Where(x => x.Date == date).FirstOrDefault();
                    // A day with no data gets an N/A placeholder that is returned but never
                    // inserted.
                    if (data == null)
                    {
                        data = new SeatStatus();
                        data.SeatAvailCalId = 1;
                        data.Status1A = "N/A";
                        data.Status2A = "N/A";
                        data.Status3A = "N/A";
                        data.StatusSL = "N/A";
                        data.Status3E = "N/A";
                        data.StatusCC = "N/A";
                        data.StatusFC = "N/A";
                        data.Status2S = "N/A";
                        data.StatusEC = "N/A";
                        data.StatusEA = "N/A";
                        data.StatusEV = "N/A";
                        data.Date = date;
                        data.UpdateDate = next;
                        data.TrainNumber = trainm.TrainNumber;
                        data.Quota = trainm.Quota;
                        data.Source = trainm.Source;
                        data.Destination = trainm.Destination;
                        data.UpdateTime = "N/A";
                    }

                    allData.Add(data);
                }

                return allData;
            }
            return null;
        }

        /// <summary>
        /// Read-only version of the calendar in SaveSeatAvailData. It returns the same 120 days
        /// from stored rows alone, with unsaved N/A placeholders for missing days, or null when
        /// userDb is unset. Nothing is deleted, so stored days before today are simply left out.
        /// </summary>
        public static List<SeatStatus> SeatAvailCalList(String TrainNumber, String Quota, String Source, String Destination)
        {
            var trainm = new
            {
                TrainNumber = TrainNumber,
                Quota = Quota,
                Source = Source,
                Destination = Destination
            };
            if (userDb != null)
            {
                var seat = userDb.Table<SeatStatus>().Where(x => (x.TrainNumber == trainm.TrainNumber) && (x.Quota == trainm.Quota) && (x.Source == trainm.Source) && (x.Destination == trainm.Destination)).ToList();
                var allData = new List<SeatStatus>();
                for (int i = 0; i < 120; i++)
                {
                    DateTime next = DateTime.Today.AddDays(i);
                    var date = next.ToString("d-M-yyyy");
                    var data = seat.Where(x => x.Date == date).FirstOrDefault();
                    if (data == null)
                    {
                        data = new SeatStatus();
                        data.SeatAvailCalId = 1;
                        data.Status1A = "N/A";
                        data.Status2A = "N/A";
                        data.Status3A = "N/A";
                        data.StatusSL = "N/A";
                        data.Status3E = "N/A";
                        data.StatusCC = "N/A";
                        data.StatusFC = "N/A";
                        data.Status2S = "N/A";
                        data.StatusEC = "N/A";
                        data.StatusEA = "N/A";
                        data.StatusEV = "N/A";
                        data.Date = date;
                        data.UpdateDate = next;
                        data.TrainNumber = trainm.TrainNumber;
                        data.Quota = trainm.Quota;
                        data.Source = trainm.Source;
                        data.Destination = trainm.Destination;
                        data.UpdateTime = "N/A";
                    }

                    allData.Add(data);
                }
                return allData;
            }
            return null;            
        }
        /// <summary>
        /// Returns the stored fare rows for this train, route and the age in obj, creating them on
        /// first use. Only obj.age is read from obj. Returns null when userDb is unset.
        /// </summary>
        public static List<FareStatus> SaveFareData(String TrainNumber, String Quota, String Source, String Destination, FareStatus obj)
        {
            var trainm = new
            {
                TrainNumber = TrainNumber,
                Source = Source,
                Destination = Destination,
                obj = obj
            };

            if (userDb != null)
            {
                var dataList = new List<FareStatus>();
                var FareDataList = userDb.Table<FareStatus>().Where(x => (x.TrainNumber == trainm.TrainNumber) && (x.Source == trainm.Source) && (x.Destination == trainm.Destination) && (x.age == trainm.obj.age)).ToList();
                // First request for this train, route and age: one row is inserted per quota
                // (General, Tatkal, Premium). Each has all statuses and fares at N/A and is dated
                // today, so later updates have a row for every class.
                if (FareDataList.Count == 0)                    
                {
                    string[] quota = {"General", "Tatkal", "Premium" };
                    foreach (string q in quota)
                    {
                        var data = new FareStatus();

                        var next = DateTime.Today;
                        var date = next.ToString("d-M-yyyy");
                        data.SeatAvailCalId = 1;
                        data.Status1A = "N/A";
                        data.Status2A = "N/A";
                        data.Status3A = "N/A";
                        data.StatusSL = "N/A";
                        data.Status3E = "N/A";
                        data.StatusCC = "N/A";
                        data.StatusFC = "N/A";
                        data.Status2S = "N/A";
                        data.StatusEC = "N/A";
                        data.StatusEA = "N/A";
                        data.StatusEV = "N/A";
                        data.fare = "N/A";
                        data.fare1A = "N/A";
                        data.fare2A = "N/A";
                        data.fare3A = "N/A";
                        data.fareSL = "N/A";
                        data.fare3E = "N/A";
                        data.fareCC = "N/A";
                        data.fareFC = "N/A";
                        data.fare2S = "N/A";
                        data.fareEC = "N/A";
                        data.fareEA = "N/A";
                        data.fareEV = "N/A";
                        data.Date = date;
                        data.UpdateDate = next;
                        data.UpdateTime = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                        data.TrainNumber = trainm.TrainNumber;
                        data.Quota = q;
                        data.Source = trainm.Source;
                        data.Destination = trainm.Destination;
                        data.age = trainm.obj.age;

                        userDb.Insert(data);
                        dataList.Add(data);
                    }
                }
                else
                {
                    // Existing rows are returned exactly as stored, whatever their date; nothing
                    // is refreshed here.
                    foreach (FareStatus itm in FareDataList)
                    {
                        dataList.Add(itm);
                    }
                }
                return dataList;
            }
            return null;
 
        }

        /// <summary>
        /// Works in two modes on the FareStatus row whose Id is fareDataId. With res, it records
        /// the status and fare for fareClass and saves the row. Without res, it is a cache lookup
        /// that returns the row only if that class already has a fare. Returns null when userDb or
        /// the row is missing.
        /// </summary>
        public static FareStatus UpdateFareData(long fareDataId, string fareClass, string fareResult, FareRootObject res)
        {
            var clm = new
            {
                fareDataId = fareDataId,
            };

            if (userDb != null)
            {
                var data = new FareStatus();
                var dataList = userDb.Table<FareStatus>().Where(x => (x.Id == clm.fareDataId)).FirstOrDefault();

                if ((dataList != null) && (res != null))
                {
                    // The status saved is RightPart of the last entry in res.Data.List, so that
                    // list must hold at least one entry. fareResult goes into the column for the
                    // class.
                    switch (fareClass)
                    {
                        case "1A":
                            dataList.Status1A = res.Data.List[res.Data.List.Count - 1].RightPart;
                            dataList.fare1A = fareResult;
                            break;
                        case "2A":
                            dataList.Status2A = res.Data.List[res.Data.List.Count - 1].RightPart;
                            dataList.fare2A = fareResult;
                            break;
                        case "3A":
                            dataList.Status3A = res.Data.List[res.Data.List.Count - 1].RightPart;
                            dataList.fare3A = fareResult;
                            break;
                        case "SL":
                            dataList.StatusSL = res.Data.List[res.Data.List.Count - 1].RightPart;
                            dataList.fareSL = fareResult;
                            break;
                        case "3E":
                            dataList.Status3E = res.Data.List[res.Data.List.Count - 1].RightPart;
                            dataList.fare3E = fareResult;
                            break;
                        case "CC":
                            dataList.StatusCC = res.Data.List[res.Data.List.Count - 1].RightPart;
                            dataList.fareCC = fareResult;
                            break;
                        case "FC":
                            dataList.StatusFC = res.Data.List[res.Data.List.Count - 1].RightPart;
                            dataList.fareFC = fareResult;
                            break;
                        case "2S":
                            dataList.Status2S = res.Data.List[res.Data.List.Count - 1].RightPart;
                            dataList.fare2S = fareResult;
                            break;
                        case "EC":
                            dataList.StatusEC = res.Data.List[res.Data.List.Count - 1].RightPart;
                            dataList.fareEC = fareResult;
                            break;
                        case "EA":
                            dataList.StatusEA = res.Data.List[res.Data.List.Count - 1].RightPart;
                            dataList.fareEA = fareResult;
                            break;
                        case "EV":
                            dataList.StatusEV = res.Data.List[res.Data.List.Count - 1].RightPart;
                            dataList.fareEV = fareResult;
                            break;
                        default:
                            data = null;
                            break;
                    }
                    // The timestamp and the shared fare field are set to the latest result, then
                    // the whole row is written with Update.
                    dataList.UpdateTime = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                    dataList.fare = fareResult;
                    data = dataList;
                    userDb.Update(dataList);
                }

                // Lookup mode: a fare still holding the N/A placeholder from SaveFareData counts
                // as not cached. For example, fareClass "SL" with fareSL "N/A" returns null, while
                // any other fareSL value returns the row.
                if ((dataList != null) && (res == null))
                {
                    data = null;
                    switch (fareClass)
                    {
                        case "1A":
                            if (dataList.fare1A != "N/A") { data = dataList; }
                            break;
                        case "2A":
                            if (dataList.fare2A != "N/A") { data = dataList; }
                            break;
                        case "3A":
                            if (dataList.fare3A != "N/A") { data = dataList; }
                            break;
                        case "SL":
                            if (dataList.fareSL != "N/A") { data = dataList; }
                            break;
                        case "3E":
                            if (dataList.fare3E != "N/A") { data = dataList; }
                            break;
                        case "CC":
                            if (dataList.fareCC != "N/A") { data = dataList; }
                            break;
                        case "FC":
                            if (dataList.fareFC != "N/A") { data = dataList; }
                            break;
                        case "2S":
                            if (dataList.fare2S != "N/A") { data = dataList; }
                            break;
                        case "EC":
                            if (dataList.fareEC != "N/A") { data = dataList; }
                            break;
                        case "EA":
                            if (dataList.fareEA != "N/A") { data = dataList; }
                            break;
                        case "EV":
                            if (dataList.fareEV != "N/A") { data = dataList; }
                            break;
                        default:
                            data = null;
                            break;
                    }
                }
                if (dataList == null)
                {
                    data = null;
                }
                return data;
            }
            return null;        
        }

        /// <summary>
        /// Posts the device details to the getnotifications endpoint and passes every notice in the
        /// reply to SaveNotification. It then returns all stored notices ordered by _id, highest
        /// first. siteUrlValue, deviceIdValue and platformValue must exist in the application
        /// properties; RailServerdate and GlobalTimeout are optional.
        /// </summary>
        public static List<AlertAnnouncementData> getAlertAnnouncement()
        {
            string siteDotNetValue = Application.Current.Properties["siteUrlValue"].ToString();

            RequestWrapper req = new RequestWrapper();
            req.DeviceId = Application.Current.Properties["deviceIdValue"].ToString();
            string platform = Application.Current.Properties["platformValue"].ToString();
            // Maps the platform name to a device code: Window 3, iOS 2, Android and Web 1,
            // anything else 0.
            req.DeviceType = platform == "Window" ? 3 : platform == "iOS" ? 2 : platform == "Android" ? 1 : platform == "Web" ? 1 : 0;
            DateTime railServerdate = DateTime.MinValue;

            // RailServerdate is first read in dd-MM-yyyy HH:mm:ss form and, if that fails, by a
            // general DateTime.Parse, which throws if neither form fits. Without that key the date
            // stays MinValue and SyncDate is not set.
            if (Application.Current.Properties.ContainsKey("RailServerdate") && !DateTime.TryParseExact(Application.Current.Properties["RailServerdate"].ToString(), "dd-MM-yyyy HH:mm:ss", null, System.Globalization.DateTimeStyles.None, out railServerdate))
            {
                railServerdate = DateTime.Parse(Application.Current.Properties["RailServerdate"].ToString());
            }
            if (railServerdate != DateTime.MinValue)
            {
                req.SyncDate = railServerdate;
            }

            String argument = JsonConvert.SerializeObject (req);
            
            // The timeout passed to the post defaults to 90 unless GlobalTimeout is stored;
            // int.Parse throws if that stored value is not numeric.
            int glTimeout = 90;
            if (Application.Current.Properties.ContainsKey("GlobalTimeout"))
            {
                glTimeout = int.Parse(Application.Current.Properties["GlobalTimeout"].ToString());
            }

            // The reply is read as a JSON array of notices. Each one is copied field by field,
            // with Id going to _id and img to Image, and passed to SaveNotification together with
            // its ImagePath.
            foreach (AlertAnnouncement_ServerData alertData in  JsonConvert.DeserializeObject<List<AlertAnnouncement_ServerData>>(RailPost.PostData(siteDotNetValue + "getnotifications", "", "", "", "POST", argument, false, true, glTimeout)))
            {
                SaveNotification(new AlertAnnouncementData() { Activated = alertData.Activated, DateTime = alertData.DateTime, Deleted = alertData.Deleted, _id = alertData.Id, Image = alertData.img, Message =  alertData.Message, Page = alertData.Page, PushTime = alertData.PushTime, Type = alertData.Type, Url = alertData.Url, txt = alertData.txt }, alertData.ImagePath);
            }

            List<AlertAnnouncementData> returnData = null;

            // Any failure while reading stored notices is swallowed, and the method then returns
            // null instead of a list.
            try
            {
                returnData = (userDb.Table<AlertAnnouncementData>().OrderByDescending(x => x._id)).ToList();
            }
            catch (Exception)
            {
            }

            return returnData;
        }

        /// <summary>
        /// Popular and recent trains share one table and are told apart by IsPopular. This returns
        /// the popular rows with no ordering applied, or null when userDb is unset.
        /// </summary>
        public static List<PopularTrains> PopularTrainList()
        {
            if (userDb != null)
            {
                return userDb.Table<PopularTrains>().Where(x => x.IsPopular == true).ToList();
            }
            return null;
        }

        /// <summary>
        /// Rows with IsPopular false are the recent trains, returned newest DateTime first, or null
        /// when userDb is unset.
        /// </summary>
        public static List<PopularTrains> RecentTrainList()
        {
            if (userDb != null)
            {
                return userDb.Table<PopularTrains>().Where(x => x.IsPopular == false).OrderByDescending(x => x.DateTime).ToList();
            }
            return null;
        }
    }
}
