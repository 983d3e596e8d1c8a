/*
 * Gives static access to two SQLite-net connections: userDb holds the user's own data (metro
 * search history, profile, passengers, alarms) and appDb holds lookup data (metro stations,
 * trains, railway stations with coordinates). Every method checks its connection first; when it is
 * null, readers return null and writers do nothing, so callers must handle a null list as well as
 * an empty one. Saves read the stored row by Id and then either insert, or update through a JSON
 * copy of the incoming object with the stored Id put back. Alarm deletions return geoalarm records
 * built from the rows before they are removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using SQLite;
using RailApp.Droid;
using Android.Util;
using Newtonsoft.Json;
using RailApp.Services;

namespace RailApp.Helpers
{
    public partial class Database
    {
        /// <summary>
        /// An Id of zero or below is ignored, and an Id with no row is skipped without error.
        /// </summary>
        public static void DeleteMetroRoute(long Id)
        {
            if (Id > 0 && userDb != null)
            {
                var data = userDb.Table<MetroSearchHistory>().Where(x => x.Id == Id).FirstOrDefault();
                if (data != null)
                {
                    userDb.Delete(data);
                }
            }
        }
        /// <summary>
        /// Returns the history rows for one metro type in storage order, or an empty list when none
        /// match.
        /// </summary>
        public static List<MetroSearchHistory> GetMetroHistory(int MetroType)
        {

            if (userDb != null)
            {
                return userDb.Table<MetroSearchHistory>().Where(x => x.MetroType == MetroType).ToList();
            }
            else
            {
                return null;
            }
        }

        public static List<Rail_MetroList> GetMetroStation(string name, string metrotype)
        {

            if (appDb != null)
            {
                // Only this lookup takes locker, so it never runs while other code holds the same
                // lock.
                lock (locker)
                {
                    // The match is a case-insensitive substring test. The first ToList loads the
                    // matches into memory. Ordering descending on the bool then puts names that
                    // start with the text first, and the stable sort keeps storage order inside
                    // each group. Example: "nagar" returns "Nagarwadi" before "Shivnagar".
                    return appDb.Table<Rail_MetroList>().Where(x => x.MetroType == metrotype && (x.Station.ToLower().Contains(name.ToLower()))).ToList().OrderByDescending(x => x.Station.ToLower().StartsWith(name.ToLower())).ToList();
                }

            }
            else
            {
                return null;
            }
        }
        public static List<Rail_MetroList> GetMetroStationList(string metrotype)
        {

            if (appDb != null)
            {
                // Sorting runs in memory on the lower-cased name, so case does not affect the
                // order.
                return appDb.Table<Rail_MetroList>().Where(x => x.MetroType == metrotype).ToList().OrderBy(x => x.Station.ToLower()).ToList();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Unlike the other deletes, this one removes a row from appDb rather than userDb.
        /// </summary>
        public static void DeleteTrainInfo(long Id)
        {
            if (Id > 0 && appDb != null)
            {
                var data = appDb.Table<Rail_TrainList>().Where(x => x.Id == Id).FirstOrDefault();
                if (data != null)
                {
                    appDb.Delete(data);
                }
            }
        }

        /// <summary>
        /// The profile is kept as a single row, so the first row stands for the user.
        /// </summary>
        public static UserInfo GetUserInfo()
        {
            if (userDb != null)
            {
                return userDb.Table<UserInfo>().FirstOrDefault();
            }
            else
            {
                return null;
            }
        }
        public static void SaveUserInfo(UserInfo obj)
        {
            if (userDb != null)
            {
                // Keeps the single-row rule: an existing profile is overwritten instead of a
                // second row being added.
                var isExit = userDb.Table<UserInfo>().FirstOrDefault();
                if (isExit != null)
                {
                    var Id = isExit.Id;
                    // The JSON round trip gives the stored row every serialized value of obj.
                    // Putting the old Id back keeps Update aimed at the existing row even when
                    // obj.Id is zero or different.
                    isExit = JsonConvert.DeserializeObject<UserInfo>(JsonConvert.SerializeObject(obj));
                    isExit.Id = Id;
                    userDb.Update(isExit);
                    return;
                }
                // No profile exists yet, so obj is stored with its own Id.
                userDb.Insert(obj);
            }
        }

        public static void DeleteUserInfo()
        {
            if (userDb != null)
            {
                // Only the first row is removed, which matches the single-row rule kept by
                // SaveUserInfo.
                var obj = userDb.Table<UserInfo>().FirstOrDefault();
                if (obj != null)
                {
                    userDb.Delete(obj);
                }
            }
        }

        public static List<PassengerInfo> PassengerList()
        {
            if (userDb != null)
            {
                return userDb.Table<PassengerInfo>().ToList();
            }
            else
            {
                return null;
            }
        }

        public static List<PassengerInfo> UserPassengerList()
        {
            if (userDb != null)
            {
                // IsChecked is numeric, and any value above zero marks a passenger as ticked for
                // booking.
                return userDb.Table<PassengerInfo>().Where(x => x.IsChecked > 0).ToList();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Reads only: returns the stored passenger with obj's Id, or null when there is none.
        /// </summary>
        public static PassengerInfo EditPassenger(PassengerInfo obj)
        {
            if (userDb != null)
            {
                return userDb.Table<PassengerInfo>().Where(x => x.Id == obj.Id).FirstOrDefault();
            }
            else
            {
                return null;
            }
        }

        public static void SavePassengerInfo(PassengerInfo obj)
        {
            if (userDb != null)
            {
                // A passenger whose Id matches no row is inserted as new. A match is replaced
                // wholesale through the same JSON copy used for the profile.
                var data = userDb.Table<PassengerInfo>().Where(x => x.Id == obj.Id).FirstOrDefault();
                if (data != null)
                {
                    var id = data.Id;
                    data = JsonConvert.DeserializeObject<PassengerInfo>(JsonConvert.SerializeObject(obj));
                    data.Id = id;
                    userDb.Update(data);
                }
                else
                {
                    userDb.Insert(obj);
                }
            }
        }

        public static void SavePassengerList(List<PassengerInfo> obj)
        {
            if (userDb != null)
            {
                // Only IsChecked is copied onto rows that already exist. Entries with unknown Ids
                // are skipped and their other fields are ignored.
                foreach (var info in obj)
                {
                    var data = userDb.Table<PassengerInfo>().Where(x => x.Id == info.Id).FirstOrDefault();
                    if (data != null)
                    {
                        data.IsChecked = info.IsChecked;
                        userDb.Update(data);
                    }
                }
            }
        }

        public static void DeletePassengerInfo(long Id)
        {
            if (Id > 0 && userDb != null)
            {
                var data = userDb.Table<PassengerInfo>().Where(x => x.Id == Id).FirstOrDefault();
                if (data != null)
                {
                    userDb.Delete(data);
                }
            }
        }

        public static RailwayStations GetLatLong(string address)
        {
            if (appDb != null)
            {
                // Needs an exact match on the combined name-and-code text.
                return appDb.Table<RailwayStations>().Where(x => x.StationNameAndCode == address).FirstOrDefault();
            }
            else
            {
                return null;
            }
        }

        public static RailwayStations GetGeoAddress(GeoLocation obj)
        {
            if (appDb != null)
            {
                // Coordinates are stored as text, so a row matches only when its text equals
                // exactly what ToString gives for obj's values. Any other formatting or rounding
                // finds nothing.
                return appDb.Table<RailwayStations>().Where(x => x.Latitude == (obj.Latitude.ToString()) && x.Longitude == (obj.Longitude.ToString())).FirstOrDefault();
            }
            else
            {
                return null;
            }
        }

        public static AlarmInfo EditPassAlarm(AlarmInfo obj)
        {
            if (userDb != null)
            {
                // A read-only lookup by obj's Id, like EditPassenger.
                return userDb.Table<AlarmInfo>().Where(x => x.Id == obj.Id).FirstOrDefault();
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Returns the Id of the updated or inserted alarm. It returns 0 when userDb is null or the
        /// new row cannot be found again.
        /// </summary>
        public static long SaveAlarmInfo(AlarmInfo obj)
        {
            long Id = 0;
            if (userDb != null)
            {
                var data = userDb.Table<AlarmInfo>().Where(x => x.Id == obj.Id).FirstOrDefault();
                if (data != null)
                {
                    Id = data.Id;
                    // An update copies obj wholesale, including its DateTime. The timestamp below
                    // is set only on insert.
                    data = JsonConvert.DeserializeObject<AlarmInfo>(JsonConvert.SerializeObject(obj));
                    data.Id = Id;
                    userDb.Update(data);
                }
                else
                {
                    // The creation time is stamped to the minute, and the re-query below relies on
                    // it.
                    obj.DateTime = DateTime.Now.ToString("dd-MMM-yy, HH:mm");
                    userDb.Insert(obj);
                    // The new Id is recovered by matching time, station and distance. Two alarms
                    // for the same station and distance saved in the same minute both match, and
                    // the first one found is returned.
                    var getInfo= userDb.Table<AlarmInfo>().Where(x => x.DateTime==obj.DateTime && x.StationNameAndCode==obj.StationNameAndCode && x.Distance==obj.Distance).FirstOrDefault();
                    if(getInfo != null)
                    {
                        Id = getInfo.Id;
                    }
                }
            }
            return Id;
        }

        public static List<AlarmInfo> PassAlarmList()
        {
            if (userDb != null)
            {
                return userDb.Table<AlarmInfo>().ToList();
            }
            else
            {
                return null;
            }
        }

        public static List<geoalarm> DeletePassAlarm(long Id)
        {
            // Stays null when nothing is deleted, so callers get null rather than an empty list.
            List<geoalarm> alarmlist = null;
            if (Id > 0 && userDb != null)
            {
                var data = userDb.Table<AlarmInfo>().Where(x => x.Id == Id).FirstOrDefault();
                if (data != null)
                {
                    alarmlist = new List<geoalarm>();
                    geoalarm getalarm = new geoalarm();
                    getalarm.id = data.Id;
                    // from_station is always empty because an alarm stores only its destination.
                    getalarm.distance = Convert.ToInt32(data.Distance);
                    getalarm.from_station = "";
                    getalarm.to_station = data.StationNameAndCode;
                    alarmlist.Add(getalarm);
                    // The geoalarm is filled before the delete, so the values come from the stored
                    // row.
                    userDb.Delete(data);
                }
            }

            return alarmlist;
        }

        public static List<geoalarm> DeleteAllPassAlarm()
        {
            List<geoalarm> alarmlist = null;
            if(userDb != null)
            {
                var data = userDb.Table<AlarmInfo>();
                // Count runs one query and the foreach below runs another over the same table.
                if (data != null && data.Count() > 0)
                {
                    alarmlist = new List<geoalarm>();
                    foreach (var item in data)
                    {
                        geoalarm getalarm = new geoalarm();
                        getalarm.id = item.Id;
                        getalarm.distance = Convert.ToInt32(item.Distance);
                        getalarm.from_station = "";
                        getalarm.to_station = item.StationNameAndCode;
                        alarmlist.Add(getalarm);
                    }
                }
                // Runs whenever userDb is open, even with no alarms, and then the method returns
                // null.
                userDb.DeleteAll<AlarmInfo>();
            }
            return alarmlist;
        }

    }



}
