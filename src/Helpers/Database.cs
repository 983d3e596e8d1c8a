/*
 * Brings the local databases up to date and then pulls changed reference data from the server. On
 * a first run (SyncDate equal to DateTime.MinValue) it creates any missing reference tables in
 * appDb and fills each from a bundled JSON list. It then creates missing user tables in userDb and
 * calls AddColumn for a fixed set of table and column pairs. Next it reads counter suffixes from
 * the server response and, for each non-empty one, posts the last stored sync date, applies
 * returned records as saves or deletes, and moves that counter's date forward. Finally it updates
 * the shared Application properties under a lock and saves them.
 */
namespace RailApp.Helpers
{
    using Android.Content;
    using Newtonsoft.Json;
    using static RailApp.Services.Enums;
    using RailApp.Services;
    using SQLite;
    using Square.Picasso;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;

    public partial class Database
    {
        /// <summary>
        /// DeviceId and DeviceType go into every request body. IsDirect decides whether the server
        /// and local timestamps are recorded at the end. response supplies the base URL, the JSON
        /// that holds the counter suffixes, and the server date. SyncDate equal to
        /// DateTime.MinValue is treated as the first sync.
        /// </summary>
        public static void StartSync(string DeviceId, int DeviceType, bool IsDirect, ResponseWrapper response, DateTime SyncDate)
        {
            // Both connections must be open. If either is null the method returns without doing
            // anything and without logging.
            if (appDb != null && userDb != null)
            {
                try
                {
                    // Reads the names of the existing tables in appDb from sqlite_master. Names
                    // are compared in lower case here and below, so "railwaymode" matches
                    // "RailwayMode".
                    var tNames = appDb.Table<sqlite_master>().Where(x => x.type.ToLower() == "table").ToList();
                    // Reference tables are created and seeded only on the first sync. Later calls
                    // skip straight to the user tables, even if a reference table has since gone
                    // missing.
                    if (tNames != null && SyncDate == DateTime.MinValue)
                    {
                        // Each missing table is created with CREATE TABLE and then filled at once
                        // from the bundled list with the matching name. The table has to exist
                        // before its Save method runs. A table that already exists is neither
                        // recreated nor reseeded.
                        foreach (var item in new string[] { "GetUrls", "RailwayMode", "RailwayInfo", "RailwayStations", "Rail_TrainGroup", "Rail_TrainList", "Rail_MetroList" })
                        {
                            if (tNames.Where(x => x.name.ToLower() == item.ToLower()).FirstOrDefault() == null)
                            {
                                string sqlcommand = null;

                                if (item == "GetUrls")
                                {
                                    // _Id is declared UNIQUE ON CONFLICT FAIL, so inserting a
                                    // second row with the same _Id fails. The resulting exception
                                    // is caught at the bottom of the method and ends the whole
                                    // sync.
                                    sqlcommand = "CREATE TABLE GetUrls (Id INTEGER PRIMARY KEY, Activated INTEGER, Data TEXT, Deleted INTEGER, Host TEXT, _Id INTEGER UNIQUE ON CONFLICT FAIL, Method TEXT, Name TEXT, Origin TEXT, Referer TEXT, Url TEXT, LocalParsing INTEGER)";
                                    appDb.Execute(sqlcommand);
                                    // The bundled "geturls" text is deserialized into RestUrls
                                    // records and handed to SaveUrlInfo. The other branches follow
                                    // the same pattern, each with its own file name, record type
                                    // and Save method.
                                    SaveUrlInfo(JsonConvert.DeserializeObject<List<RestUrls>>(NativeHelper.FileList("geturls")));
                                }

                                else if (item == "RailwayMode")
                                {
                                    sqlcommand = "CREATE TABLE RailwayMode (Id INTEGER PRIMARY KEY, Activated INTEGER, Deleted INTEGER, ModeId TEXT, Name TEXT)";
                                    appDb.Execute(sqlcommand);
                                    SaveModeInfo(JsonConvert.DeserializeObject<List<RestRailwayMode>>(NativeHelper.FileList("getrailwaymode")));
                                }

                                else if (item == "RailwayInfo")
                                {
                                    sqlcommand = "CREATE TABLE RailwayInfo (Id INTEGER PRIMARY KEY, Activated INTEGER, Deleted INTEGER, InfoId TEXT, Mode TEXT, Code TEXT, Name TEXT, Sequence TEXT, Type INTEGER)";
                                    appDb.Execute(sqlcommand);
                                    SaveRailInfo(JsonConvert.DeserializeObject<List<RestRailwayInfo>>(NativeHelper.FileList("getrailwayinfo")));
                                }

                                else if (item == "RailwayStations")
                                {
                                    sqlcommand = "CREATE TABLE RailwayStations (Id INTEGER PRIMARY KEY, _id INTEGER, StationName TEXT, StationCode TEXT, StationNameAndCode TEXT, Latitude TEXT, Longitude TEXT, State TEXT, Zone TEXT)";
                                    appDb.Execute(sqlcommand);
                                    SaveStationInfo(JsonConvert.DeserializeObject<List<RestRailwayStations>>(NativeHelper.FileList("getstations")));
                                }

                                else if (item == "Rail_TrainGroup")
                                {
                                    sqlcommand = "CREATE TABLE Rail_TrainGroup (Id INTEGER PRIMARY KEY, StnCode TEXT, StationGroup TEXT)";
                                    appDb.Execute(sqlcommand);
                                    SaveTrainGroupInfo(JsonConvert.DeserializeObject<List<RestTrainGroup>>(NativeHelper.FileList("gettraingroup")));
                                }

                                else if (item == "Rail_TrainList")
                                {
                                    // Every train column is TEXT, including times, distance and
                                    // speed.
                                    sqlcommand = "CREATE TABLE Rail_TrainList (Id INTEGER PRIMARY KEY, TrainNo TEXT, TrainCode TEXT, TrainName TEXT, Coaches TEXT, SourceStationCode TEXT, Starts TEXT, DestinationStationCode TEXT, Ends TEXT, DepartureTime TEXT, ArrivalTime TEXT, TrainTime TEXT, TotalTime TEXT, RunsOn TEXT, Runsday TEXT, SpecialInfo TEXT, TrainType TEXT, Pantry TEXT,  BoardCatering TEXT, ECatering TEXT, Distance TEXT , Speed TEXT, TrainSRC TEXT, RinfoSourceStationCode TEXT, DArriveDeparts TEXT, Trainclassesnum TEXT,  IsOnlyPassenger TEXT)";
                                    appDb.Execute(sqlcommand);
                                    SaveTrainInfo(JsonConvert.DeserializeObject<List<RestTrainList>>(NativeHelper.FileList("gettrains")));
                                }

                                else if (item == "Rail_MetroList")
                                {
                                    // Metro rows keep their xCord and yCord grid positions as
                                    // integers next to latitude and longitude text.
                                    sqlcommand = "CREATE TABLE Rail_MetroList (Id INTEGER PRIMARY KEY,_id INTEGER,Station TEXT,Code TEXT,Latitude TEXT, Longitude TEXT,IsJunction INTEGER,xCord INTEGER,yCord INTEGER,MetroType TEXT,Isactive TEXT,IsUnderGround INTEGER)";
                                    appDb.Execute(sqlcommand);
                                    SaveMetroInfo(JsonConvert.DeserializeObject<List<RestMetroList>>(NativeHelper.FileList("getmetros")));
                                }


                            }
                        }
                    }

                    tNames = null;
                    // The same table lookup, now against userDb. Creation runs only when userDb
                    // already has at least one table, so an empty user database gets none of these
                    // tables.
                    tNames = userDb.Table<sqlite_master>().Where(x => x.type.ToLower() == "table").ToList();
                    if (tNames != null && tNames.Count > 0)
                    {
                        // The leading empty entry matches no table, because the check below skips
                        // "" before any lookup.
                        foreach (var createitem in new string[] { "", "MetroSearchHistory", "UserInfo", "PassengerInfo", "AlarmInfo", "SeatStatus", "FareStatus" })
                        {
                            if (createitem != "" && tNames.Where(x => x.name.ToLower() == createitem.ToLower()).FirstOrDefault() == null)
                            {
                                string sqlcommand = null;
                                if (createitem == "MetroSearchHistory")
                                {
                                    // AUTOINCREMENT keys are never reused after rows are deleted.
                                    sqlcommand = "CREATE TABLE MetroSearchHistory (Id INTEGER PRIMARY KEY AUTOINCREMENT, StationFrom TEXT, StationRoute TEXT, StationTo TEXT)";
                                    userDb.Execute(sqlcommand);
                                }
                                else if (createitem == "UserInfo")
                                {
                                    sqlcommand = "CREATE TABLE UserInfo (Id INTEGER PRIMARY KEY AUTOINCREMENT, UserName TEXT, Password TEXT, Selection TEXT)";
                                    userDb.Execute(sqlcommand);
                                }
                                else if (createitem == "PassengerInfo")
                                {
                                    sqlcommand = "CREATE TABLE PassengerInfo (Id INTEGER PRIMARY KEY AUTOINCREMENT, Name TEXT, Age TEXT, AdharNo TEXT, Gender TEXT, Seniorcitizen TEXT, Preference TEXT)";
                                    userDb.Execute(sqlcommand);
                                }
                                else if (createitem == "AlarmInfo")
                                {
                                    sqlcommand = "CREATE TABLE AlarmInfo (Id INTEGER PRIMARY KEY AUTOINCREMENT, StationNameAndCode TEXT, Distance TEXT, DateTime TEXT)";
                                    userDb.Execute(sqlcommand);
                                }
                                else if (createitem == "SeatStatus")
                                {
                                    // A newly created SeatStatus table already includes Status3E
                                    // through StatusEV, the same columns that the AddColumn calls
                                    // below name for it.
                                    sqlcommand = "CREATE TABLE SeatStatus (Id INTEGER PRIMARY KEY AUTOINCREMENT, SeatAvailCalId INTEGER, Date TEXT, UpdateDate DATE, Status1A TEXT, Status2A TEXT, Status3A TEXT, StatusSL TEXT, Status3E TEXT, StatusCC TEXT, StatusFC TEXT, Status2S TEXT, TrainNumber TEXT, Quota TEXT, Source TEXT, Destination TEXT, UpdateTime TEXT, fare TEXT, StatusEC TEXT,StatusEA TEXT ,StatusEV TEXT)";
                                    userDb.Execute(sqlcommand);
                                }
                                else if (createitem == "FareStatus")
                                {
                                    // FareStatus repeats the SeatStatus status columns and adds
                                    // age and a fare column for each class.
                                    sqlcommand = "CREATE TABLE FareStatus (Id INTEGER PRIMARY KEY AUTOINCREMENT, SeatAvailCalId INTEGER, Date TEXT, UpdateDate DATE, Status1A TEXT, Status2A TEXT, Status3A TEXT, StatusSL TEXT, Status3E TEXT, StatusCC TEXT, StatusFC TEXT, Status2S TEXT, TrainNumber TEXT, Quota TEXT, Source TEXT, Destination TEXT, UpdateTime TEXT, age TEXT, fare TEXT, fare1A TEXT, fare2A TEXT, fare3A TEXT, fareSL TEXT, fare3E TEXT, fareCC TEXT, fareFC TEXT, fare2S TEXT, StatusEC TEXT, StatusEA TEXT,StatusEV TEXT, fareEC TEXT, fareEA TEXT,fareEV TEXT)";
                                    userDb.Execute(sqlcommand);
                                }
                            }
                        }
                    }

                    // These calls run on every sync, not only the first. The first two arguments
                    // are a table name and a column name. pnrstatus, FareEnquiryHistroy and
                    // SeatAvailability are not created anywhere in this method.
                    AddColumn("pnrstatus", "StatusList", true);
                    AddColumn("pnrstatus", "TrainType", true);
                    AddColumn("pnrstatus", "ClassName", true);
                    AddColumn("pnrstatus", "SeatDetail", true);
                    AddColumn("pnrstatus", "DepartureHaltTime", true);
                    AddColumn("pnrstatus", "ArrivalHaltTime", true);
                    // MetroType and IsChecked are not in the CREATE statements above, so newly
                    // created tables also depend on these calls for those columns.
                    AddColumn("MetroSearchHistory", "MetroType", false);
                    AddColumn("PassengerInfo", "IsChecked", false);
                    AddColumn("SeatStatus", "Status3E", true);
                    AddColumn("SeatStatus", "StatusCC", true);
                    AddColumn("SeatStatus", "StatusFC", true);
                    AddColumn("SeatStatus", "Status2S", true);
                    AddColumn("SeatStatus", "fare", true);
                    AddColumn("SeatStatus", "StatusEC", true);
                    AddColumn("SeatStatus", "StatusEA", true);
                    AddColumn("SeatStatus", "StatusEV", true);
                    AddColumn("FareStatus", "StatusEC", true);
                    AddColumn("FareStatus", "StatusEA", true);
                    AddColumn("FareStatus", "StatusEV", true);
                    AddColumn("FareStatus", "fareEC", true);
                    AddColumn("FareStatus", "fareEA", true);
                    AddColumn("FareStatus", "fareEV", true);
                    AddColumn("FareEnquiryHistroy", "coach", true);
                    AddColumn("SeatAvailability", "coach", true);

                    var surl = "";
                    var deviceinfo = "";
                    var bUp = false;

                    // Each category's endpoint is this base URL followed by that category's suffix
                    // from RailData, for example response.Url + urlCounter.ModeCounter.
                    string url = response.Url;

                    // infoobj is shared by every request below. Each block overwrites SyncDate and
                    // serializes it again before posting, so every request carries only its own
                    // category's date.
                    var infoobj = new RequestWrapper();
                    infoobj.DeviceId = DeviceId;
                    infoobj.DeviceType = DeviceType;
                    // On the first sync SyncDate is left at the default that RequestWrapper gives
                    // it.
                    if (SyncDate != DateTime.MinValue) { infoobj.SyncDate = SyncDate; }
                    deviceinfo = JsonConvert.SerializeObject(infoobj);

                    // response.Response holds the counter suffixes and the Timeout used for every
                    // post.
                    var urlCounter = JsonConvert.DeserializeObject<RailData>(response.Response.ToString());


                    // An empty suffix turns that category off for this sync. Its stored date stays
                    // unchanged.
                    if (urlCounter.UrlCounter != "")
                    {
                        SQLite.TableQuery<Updated_Dates> s = appDb.Table<Updated_Dates>();
                        // Reads this category's last sync date from the Updated_Dates row named
                        // "UrlCounter". That row has to exist, because FirstOrDefault's result is
                        // dereferenced directly.
                        var temp = s.Where(x => x.Name == "UrlCounter").FirstOrDefault().Updated_Date;
                        var dt = new DateTime();
                        dt = ConvertStringToDateTime(temp);
                        infoobj.SyncDate = dt;

                        deviceinfo = JsonConvert.SerializeObject(infoobj);
                        // Posts the device info with the date as a JSON body. The response text is
                        // either the list of changed records, an empty string, or "Error".
                        surl = RailPost.PostData(url + urlCounter.UrlCounter, "", "", "", "POST", deviceinfo, false, true, urlCounter.Timeout);
                        // On an empty or "Error" response nothing is applied and the stored date
                        // stays the same, so the next sync asks again from the same point.
                        if (!string.IsNullOrEmpty(surl) && surl != "Error")
                        {
                            var aUrls = JsonConvert.DeserializeObject<List<RestUrls>>(surl);
                            foreach (var item in aUrls)
                            {
                                // A record that is inactive or flagged deleted is removed by its
                                // Id. Every other record is saved, which covers both new and
                                // changed rows.
                                if (!item.Activated || item.Deleted)
                                {
                                    DeleteRailwayUrls(item.Id);
                                }
                                else
                                {
                                    SaveRailwayUrls(item);
                                }
                            }

                            if (aUrls.Count > 0)
                            {
                                // The newest DateUpdated becomes the next sync date. For
                                // example, if the newest record is dated day D at 10:15:00.000,
                                // the stored value is day D at 10:15:00.000, written as
                                // yyyy-MM-dd HH:mm:ss.fff. The next request then asks only for
                                // records after that point.
                                DateTime dd = aUrls.Max(x => x.DateUpdated);
                                var ss = dd.ToString("yyyy-MM-dd HH:mm:ss.fff");
                                SQLite.TableQuery<Updated_Dates> t = appDb.Table<Updated_Dates>();
                                var updatedt = t.Where(x => x.Name == "UrlCounter").FirstOrDefault();
                                updatedt.Updated_Date = ss;
                                appDb.Update(updatedt);
                            }
                            else
                            {
                                // An empty list means the server had no changes for this category.
                                // The flag triggers Process.setUpdateTextAsync after all
                                // categories have been handled.
                                bUp = true;
                            }
                        }
                    }

                    // Railway modes follow the same request, apply and advance steps, using the
                    // "ModeCounter" row.
                    if (urlCounter.ModeCounter != "")
                    {
                        SQLite.TableQuery<Updated_Dates> s = appDb.Table<Updated_Dates>();
                        var temp = s.Where(x => x.Name == "ModeCounter").FirstOrDefault().Updated_Date;
                        var dt = new DateTime();
                        dt = ConvertStringToDateTime(temp);
                        infoobj.SyncDate = dt;

                        deviceinfo = JsonConvert.SerializeObject(infoobj);
                        surl = RailPost.PostData(url + urlCounter.ModeCounter, "", "", "", "POST", deviceinfo, false, true, urlCounter.Timeout);
                        if (!string.IsNullOrEmpty(surl) && surl != "Error")
                        {
                            var aUrls = JsonConvert.DeserializeObject<List<RestRailwayMode>>(surl);
                            foreach (var item in aUrls)
                            {
                                if (!item.Activated || item.Deleted)
                                {
                                    DeleteRailwayMode(item.Id);
                                }
                                else
                                {
                                    SaveRailwayMode(item);
                                }
                            }

                            if (aUrls.Count > 0)
                            {
                                DateTime dd = aUrls.Max(x => x.DateUpdated);
                                var ss = dd.ToString("yyyy-MM-dd HH:mm:ss.fff");
                                SQLite.TableQuery<Updated_Dates> t = appDb.Table<Updated_Dates>();
                                var updatedt = t.Where(x => x.Name == "ModeCounter").FirstOrDefault();
                                updatedt.Updated_Date = ss;
                                appDb.Update(updatedt);
                            }
                            else
                            {
                                bUp = true;
                            }
                        }
                    }

                    // Railway info follows the same pattern, using the "InfoCounter" row.
                    if (urlCounter.InfoCounter != "")
                    {
                        SQLite.TableQuery<Updated_Dates> s = appDb.Table<Updated_Dates>();
                        var temp = s.Where(x => x.Name == "InfoCounter").FirstOrDefault().Updated_Date;
                        var dt = new DateTime();
                        dt = ConvertStringToDateTime(temp);
                        infoobj.SyncDate = dt;

                        deviceinfo = JsonConvert.SerializeObject(infoobj);
                        surl = RailPost.PostData(url + urlCounter.InfoCounter, "", "", "", "POST", deviceinfo, false, true, urlCounter.Timeout);
                        if (!string.IsNullOrEmpty(surl) && surl != "Error")
                        {
                            var aUrls = JsonConvert.DeserializeObject<List<RestRailwayInfo>>(surl);
                            foreach (var item in aUrls)
                            {
                                if (!item.Activated || item.Deleted)
                                {
                                    DeleteRailwayInfo(item.Id);
                                }
                                else
                                {
                                    SaveRailwayInfo(item);
                                }
                            }

                            if (aUrls.Count > 0)
                            {
                                DateTime dd = aUrls.Max(x => x.DateUpdated);
                                var ss = dd.ToString("yyyy-MM-dd HH:mm:ss.fff");
                                SQLite.TableQuery<Updated_Dates> t = appDb.Table<Updated_Dates>();
                                var updatedt = t.Where(x => x.Name == "InfoCounter").FirstOrDefault();
                                updatedt.Updated_Date = ss;
                                appDb.Update(updatedt);
                            }
                            else
                            {
                                bUp = true;
                            }
                        }
                    }

                    // Stations follow the same pattern, using the "StationCounter" row and
                    // removing or saving by station Id.
                    if (urlCounter.StationCounter != "")
                    {
                        SQLite.TableQuery<Updated_Dates> s = appDb.Table<Updated_Dates>();
                        var temp = s.Where(x => x.Name == "StationCounter").FirstOrDefault().Updated_Date;
                        var dt = new DateTime();
                        dt = ConvertStringToDateTime(temp);
                        infoobj.SyncDate = dt;

                        deviceinfo = JsonConvert.SerializeObject(infoobj);
                        surl = RailPost.PostData(url + urlCounter.StationCounter, "", "", "", "POST", deviceinfo, false, true, urlCounter.Timeout);
                        if (!string.IsNullOrEmpty(surl) && surl != "Error")
                        {
                            var aUrls = JsonConvert.DeserializeObject<List<RestRailwayStations>>(surl);
                            foreach (var item in aUrls)
                            {
                                if (!item.Activated || item.Deleted)
                                {
                                    DeleteRailwayStation(item.Id);
                                }
                                else
                                {
                                    SaveRailwayStation(item);
                                }
                            }

                            if (aUrls.Count > 0)
                            {
                                DateTime dd = aUrls.Max(x => x.DateUpdated);
                                var ss = dd.ToString("yyyy-MM-dd HH:mm:ss.fff");
                                SQLite.TableQuery<Updated_Dates> t = appDb.Table<Updated_Dates>();
                                var updatedt = t.Where(x => x.Name == "StationCounter").FirstOrDefault();
                                updatedt.Updated_Date = ss;
                                appDb.Update(updatedt);
                            }
                            else
                            {
                                bUp = true;
                            }
                        }
                    }

                    // Trains follow the same pattern, using the "TrainCounter" row, with one
                    // difference shown below.
                    if (urlCounter.TrainCounter != "")
                    {
                        SQLite.TableQuery<Updated_Dates> s = appDb.Table<Updated_Dates>();
                        var temp = s.Where(x => x.Name == "TrainCounter").FirstOrDefault().Updated_Date;
                        var dt = new DateTime();
                        dt = ConvertStringToDateTime(temp);
                        infoobj.SyncDate = dt;

                        deviceinfo = JsonConvert.SerializeObject(infoobj);
                        surl = RailPost.PostData(url + urlCounter.TrainCounter, "", "", "", "POST", deviceinfo, false, true, urlCounter.Timeout);
                        if (!string.IsNullOrEmpty(surl) && surl != "Error")
                        {
                            var aUrls = JsonConvert.DeserializeObject<List<RestTrainList>>(surl);
                            // This block also checks for a null list. Records are applied and the
                            // date advanced only when at least one record came back, so bUp is set
                            // only when the list is non-empty and the count is zero.
                            if (aUrls != null && aUrls.Count > 0)
                            {
                                foreach (var item in aUrls)
                                {
                                    if (!item.Activated || item.Deleted)
                                    {
                                        DeleteTrainList(item.Id);
                                    }
                                    else
                                    {
                                        SaveTrainList(item);
                                    }
                                }

                                if (aUrls.Count > 0)
                                {
                                    DateTime dd = aUrls.Max(x => x.DateUpdated);
                                    var ss = dd.ToString("yyyy-MM-dd HH:mm:ss.fff");
                                    SQLite.TableQuery<Updated_Dates> t = appDb.Table<Updated_Dates>();
                                    var updatedt = t.Where(x => x.Name == "TrainCounter").FirstOrDefault();
                                    updatedt.Updated_Date = ss;
                                    appDb.Update(updatedt);
                                }
                                else
                                {
                                    bUp = true;
                                }
                            }
                        }
                    }

                    // Metro stations use the "MetroCounter" row and follow the same null and empty
                    // handling as trains.
                    if (urlCounter.MetroCounter != "")
                    {
                        SQLite.TableQuery<Updated_Dates> s = appDb.Table<Updated_Dates>();
                        var temp = s.Where(x => x.Name == "MetroCounter").FirstOrDefault().Updated_Date;
                        var dt = new DateTime();
                        dt = ConvertStringToDateTime(temp);
                        infoobj.SyncDate = dt;

                        deviceinfo = JsonConvert.SerializeObject(infoobj);
                        surl = RailPost.PostData(url + urlCounter.MetroCounter, "", "", "", "POST", deviceinfo, false, true, urlCounter.Timeout);
                        if (!string.IsNullOrEmpty(surl) && surl != "Error")
                        {
                            var aUrls = JsonConvert.DeserializeObject<List<RestMetroList>>(surl);
                            if (aUrls != null && aUrls.Count > 0)
                            {
                                foreach (var item in aUrls)
                                {
                                    // For metro records only Isactive decides between delete and
                                    // save. No Activated or Deleted flag is read here.
                                    if (!item.Isactive)
                                    {
                                        DeleteMetroList(item.Id);
                                    }
                                    else
                                    {
                                        SaveMetroList(item);
                                    }
                                }

                                if (aUrls.Count > 0)
                                {
                                    DateTime dd = aUrls.Max(x => x.DateUpdated);
                                    var ss = dd.ToString("yyyy-MM-dd HH:mm:ss.fff");
                                    SQLite.TableQuery<Updated_Dates> t = appDb.Table<Updated_Dates>();
                                    var updatedt = t.Where(x => x.Name == "MetroCounter").FirstOrDefault();
                                    updatedt.Updated_Date = ss;
                                    appDb.Update(updatedt);
                                }
                                else
                                {
                                    bUp = true;
                                }
                            }
                        }
                    }

                    // bUp is true when at least one of the URL, mode, info or station lists came
                    // back empty.
                    if (bUp)
                    {
                        Process.setUpdateTextAsync();
                    }

                    // Application.Current.locker guards the shared Properties, so another thread
                    // cannot read them half-updated while these keys are removed and written.
                    lock (Application.Current.locker)
                    {
                        object objend = "";
                        // "WithUpdate" is removed on every successful pass, whether or not
                        // IsDirect is set. The removed value is not used.
                        Application.Current.Properties.TryRemove("WithUpdate", out objend);
                        // Timestamps are recorded only when IsDirect is false. A direct sync
                        // leaves both date keys as they were.
                        if (!IsDirect)
                        {
                            if (Application.Current.Properties.ContainsKey("RailServerdate"))
                            {
                                // The server's date is stored as text in dd-MM-yyyy HH:mm:ss. The
                                // key is overwritten if it exists and added if not.
                                Application.Current.Properties["RailServerdate"] = response.ServerDate.ToString("dd-MM-yyyy HH:mm:ss");
                            }
                            else
                            {
                                Application.Current.Properties.TryAdd("RailServerdate", response.ServerDate.ToString("dd-MM-yyyy HH:mm:ss"));
                            }

                            if (Application.Current.Properties.ContainsKey("LocalServerdate"))
                            {
                                // The local stamp is UTC plus 330 minutes, that is 5 h 30 min. For
                                // example, 18:45 UTC is stored as 00:15 on the next day.
                                var dd = DateTime.UtcNow;
                                dd = dd.AddMinutes(330);
                                Application.Current.Properties["LocalServerdate"] = dd.ToString("dd-MM-yyyy HH:mm:ss");
                            }
                            else
                            {
                                var dd = DateTime.UtcNow;
                                dd = dd.AddMinutes(330);
                                Application.Current.Properties.TryAdd("LocalServerdate", dd.ToString("dd-MM-yyyy HH:mm:ss"));
                            }
                        }
                    }
                    // Runs after the lock has been released and is not awaited, so the method
                    // returns before the properties have finished saving.
                    Application.Current.SavePropertiesAsync();
                }
                catch (Exception ex)
                {
                    // Any exception, from table creation, a post or a missing Updated_Dates row,
                    // ends the sync at that point. Categories not yet reached keep their old
                    // dates, and the properties step is skipped.
                    NativeHelper.LogException("SyncSave", ex);
                }
            }
        }
    }
}
