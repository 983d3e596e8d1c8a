/*
 * Exposes a flat set of static data-access calls for rail, metro, devotional, rhyme and cricket
 * data, plus PNR, token and log writes. Every call except the coordinate distance helper, the
 * saved-PNR lookup, the train-number lookup and the berth layouts finishes at once with null,
 * false, 0 or no effect, so callers must handle those results. The three lookups read the local
 * Database or fixed coach layouts. Distance
 * requests pass from GetLatitudeDistance into the nested GeoCodeCalc, which applies the haversine
 * formula. The radius it uses is chosen by the nested GeoCodeCalcMeasurement enum. No state is
 * shared between calls and no call order is required.
 */
using RailApp.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RailApp.Helpers
{
    /// <summary>
    /// All members are static and are called as SqlOperation.Method. From outside, the nested
    /// helpers are reached as SqlOperation.GeoCodeCalc and SqlOperation.GeoCodeCalcMeasurement.
    /// </summary>
    public class SqlOperation
    {
        private static int Pager = 30;

        /// <summary>
        /// Completes with false without reading request or TableName, so a caller checking the flag
        /// sees every save as not done.
        /// </summary>
        public static async Task<bool> RailwayDataSave(MainWrapper request, string TableName)
        {
            return await Task.FromResult(false);
        }

        /// <summary>
        /// Completes with a null RailData. The Bhajan, Rhymes and Cricket count methods below have
        /// the same shape, so callers must null-check before reading any count.
        /// </summary>
        public static async Task<RailData> RailwayDataCount(MainWrapper request)
        {
            return await Task.FromResult<RailData>(null);
        }

        public static async Task<BhajanData> BhajanDataCount(MainWrapper request)
        {
            return await Task.FromResult<BhajanData>(null);
        }

        public static async Task<RhymesData> RhymesDataCount(MainWrapper request)
        {
            return await Task.FromResult<RhymesData>(null);
        }

        public static async Task<CricketData> CricketDataCount(MainWrapper request)
        {
            return await Task.FromResult<CricketData>(null);
        }

        /// <summary>
        /// This and each list lookup below await an already completed task holding null, not an
        /// empty list. Enumerating the result without a check throws NullReferenceException.
        /// </summary>
        public static async Task<List<RailwayStations>> RailwayStationList(RequestWrapper request)
        {
            return await Task.FromResult<List<RailwayStations>>(null);
        }

        public static async Task<List<RailwayTrains>> RailwayTrainList(RequestWrapper request)
        {
            return await Task.FromResult<List<RailwayTrains>>(null);
        }

        public static async Task<List<RailwayMode>> RailwayModeList(RequestWrapper request)
        {
            return await Task.FromResult<List<RailwayMode>>(null);
        }

        public static async Task<List<RailwayInfo>> RailwayInfoList(RequestWrapper request)
        {
            return await Task.FromResult<List<RailwayInfo>>(null);
        }

        /// <summary>
        /// Unlike its neighbours this yields a single RailwayFeedback rather than a list, still
        /// null.
        /// </summary>
        public static async Task<RailwayFeedback> RailwayFeedbackList(RequestWrapper request)
        {
            return await Task.FromResult<RailwayFeedback>(null);
        }

        public static async Task<List<BhajanCategories>> BhajanCategoryList(RequestWrapper request)
        {
            return await Task.FromResult<List<BhajanCategories>>(null);
        }

        public static async Task<List<BhajanSongs>> BhajanSongsList(RequestWrapper request)
        {
            return await Task.FromResult<List<BhajanSongs>>(null);
        }

        public static async Task<List<CricketFeed>> CricketFeedList(RequestWrapper request)
        {
            return await Task.FromResult<List<CricketFeed>>(null);
        }

        public static async Task<List<CricketMode>> CricketModeList(RequestWrapper request)
        {
            return await Task.FromResult<List<CricketMode>>(null);
        }

        public static async Task<List<CricketInfo>> CricketInfoList(RequestWrapper request)
        {
            return await Task.FromResult<List<CricketInfo>>(null);
        }

        /// <summary>
        /// AppId is accepted but not read; the result is null for any value.
        /// </summary>
        public static async Task<List<Versions>> VersionList(RequestWrapper request, int AppId)
        {
            return await Task.FromResult<List<Versions>>(null);
        }

        public static async Task<List<Urls>> UrlList(RequestWrapper request)
        {
            return await Task.FromResult<List<Urls>>(null);
        }

        public static async Task<List<Twitters>> TwitterList(RequestWrapper request)
        {
            return await Task.FromResult<List<Twitters>>(null);
        }

        /// <summary>
        /// NotificationList and TestNotificationList have identical bodies and both yield null
        /// whatever AppId is passed.
        /// </summary>
        public static async Task<List<notificationResp>> NotificationList(RequestWrapper request, int AppId)
        {
            return await Task.FromResult<List<notificationResp>>(null);
        }
        public static async Task<List<notificationResp>> TestNotificationList(RequestWrapper request, int AppId)
        {
            return await Task.FromResult<List<notificationResp>>(null);
        }
        /// <summary>
        /// None of the device fields, including the nullable DeviceFCM, are stored, and the result
        /// is always false.
        /// </summary>
        public static async Task<bool> ResponseGCM(string TableName, string AppId, string DeviceId, string TokenId,
            string DeviceInfo, string DeviceVersion, string DeviceZone, int DeviceType, bool? DeviceFCM)
        {
            return await Task.FromResult(false);
        }

        public static async Task<bool> UpdateToken(MainWrapper request)
        {
            return await Task.FromResult(false);
        }

        /// <summary>
        /// The PNR writers return a plain Task that finishes at once. The false given to
        /// Task.FromResult is discarded, so the caller gets no success signal.
        /// </summary>
        public static async Task UpdatePNR(PnrWrapper request, DateTime DateUpdted)
        {
            await Task.FromResult(false);
        }

        public static async Task DeletePNR(PnrWrapper request, DateTime DateUpdted)
        {
            await Task.FromResult(false);
        }

        public static async Task InsertPNR(string PNR, string DeviceId, string DeviceToken,
            string GcmToken, string DeviceVersion, string Message, bool IsAuto, bool IsInfo,
            int DeviceType, DateTime dtAccess, SearchResult result)
        {
            await Task.FromResult(false);
        }

        /// <summary>
        /// The log writers below complete without persisting anything. Nothing later returned by
        /// MntesResult, FareResult, SeatResult or LivestatusResult can come from them.
        /// </summary>
        public static async Task InsertLog(string Mode, string Input, string DeviceId, int DeviceType,
            bool IsAuto, bool Success)
        {
            await Task.FromResult(false);
        }

        public static async Task InsertMntesLog(string Mode, string Input, string Data)
        {
            await Task.FromResult(false);
        }

        /// <summary>
        /// These synchronous readers return null straight away. The Gap argument on SeatResult and
        /// LivestatusResult is not read.
        /// </summary>
        public static string MntesResult(string Mode, string Input)
        {
            return null;
        }

        public static async Task InsertFareLog(string Mode, string Input, string Data)
        {
            await Task.FromResult(false);
        }

        public static string FareResult(string Mode, string Input)
        {
            return null;
        }

        public static async Task InsertSeatLog(string Mode, string Input, string Data)
        {
            await Task.FromResult(false);
        }

        public static string SeatResult(string Mode, string Input, int Gap)
        {
            return null;
        }

        public static async Task InsertLivestatusLog(string Mode, string Input, string Data)
        {
            await Task.FromResult(false);
        }

        public static string LivestatusResult(string Mode, string Input, int Gap)
        {
            return null;
        }

        public static async Task InsertStatus(string mode, bool status)
        {
            await Task.FromResult(false);
        }

        public static async Task UpdateBhajans(ReportWrapper request)
        {
            await Task.FromResult(false);
        }

        /// <summary>
        /// The station-name lookup returns null for every code, including null input.
        /// </summary>
        public static string SelectStationName(string code)
        {
            return null;
        }

        /// <summary>
        /// Number of the first local train whose name contains trainName, ignoring case, or null
        /// when none does.
        /// </summary>
        public static string SelectTrainNumber(string trainName)
        {
            var trains = Database.GetTrainCode(null, trainName);
            return trains != null && trains.Count > 0 ? trains[0].TrainNo : null;
        }

        public static List<TrainLatLong> TrainLatLong(string stncode)
        {
            return null;
        }

        public static string RailTimeOut()
        {
            return null;
        }

        /// <summary>
        /// The booking as the device saved it last, with its refresh time, or null when the PNR
        /// is not saved. Dates go back to the dd-MM-yyyy form of a fresh reply. No page text is
        /// kept, so LastResponse is empty.
        /// </summary>
        public static SearchResult PnrResult(int DeviceType, string Number, string DeviceId,
            out string LastRefreshed, out string LastResponse)
        {
            LastRefreshed = "";
            LastResponse = "";
            long pnr;
            if (string.IsNullOrEmpty(Number) || !long.TryParse(Number, out pnr))
            {
                return null;
            }
            var saved = Database.PnrStatusByNumber(Number);
            if (saved == null)
            {
                return null;
            }
            LastRefreshed = saved.LastRefreshed ?? "";
            return new SearchResult()
            {
                Pnr = saved.Pnr.ToString(),
                Number = saved.Number.ToString(),
                Pantry = saved.Pantry.ToString(),
                TrainName = saved.TrainName,
                Date = ReplyDate(saved.Date),
                FromStation = saved.FromStation,
                ToStation = saved.ToStation,
                Classs = saved.Classs,
                ClassName = saved.ClassName,
                BoardingCode = saved.FromStation,
                BoardingName = saved.BoardingName,
                BoardingDate = ReplyDate(saved.Date),
                BoardingTime = saved.BoardingTime,
                DepartureHaltTime = saved.DepartureHaltTime,
                DeparturePlatform = saved.DeparturePlatform,
                DestinationCode = saved.ToStation,
                DestinationName = saved.DestinationName,
                ArrivalDate = ReplyDate(saved.ArrivalDate),
                ArrivalTime = saved.ArrivalTime,
                ArrivalHaltTime = saved.ArrivalHaltTime,
                ArrivalPlatform = saved.ArrivalPlatform,
                CoachPosition = saved.CoachPosition,
                TotalFare = saved.TotalFare,
                TrainType = saved.TrainType,
                TravelDistance = saved.TravelDistance,
                StatusList = string.IsNullOrEmpty(saved.StatusList) ? new List<CurrentStatus>() : Newtonsoft.Json.JsonConvert.DeserializeObject<List<CurrentStatus>>(saved.StatusList)
            };
        }

        /// <summary>
        /// A saved dd MMM, yyyy date as dd-MM-yyyy; other text is returned as it is.
        /// </summary>
        static string ReplyDate(string date)
        {
            DateTime value;
            if (!string.IsNullOrEmpty(date) && DateTime.TryParseExact(date, "dd MMM, yyyy", new System.Globalization.CultureInfo("en-US"), System.Globalization.DateTimeStyles.None, out value))
            {
                return value.ToString("dd-MM-yyyy");
            }
            return date;
        }

        /// <summary>
        /// Berth names by seat number for one coach layout, the bay pattern repeating along the
        /// coach: FC (first AC and cabins), 2A, 3A and SL, GR (Garib Rath), and the seats of CC, EC
        /// and 2S. Any other layout gives null.
        /// </summary>
        public static List<Berth> BerthList(string ClassCode)
        {
            string[] bay;
            int seats;
            switch (ClassCode)
            {
                case "FC":
                    bay = new[] { "Lower", "Upper", "Lower", "Upper" };
                    seats = 24;
                    break;
                case "2A":
                    bay = new[] { "Lower", "Upper", "Lower", "Upper", "Side Lower", "Side Upper" };
                    seats = 54;
                    break;
                case "3A":
                case "SL":
                    bay = new[] { "Lower", "Middle", "Upper", "Lower", "Middle", "Upper", "Side Lower", "Side Upper" };
                    seats = 72;
                    break;
                case "GR":
                    bay = new[] { "Lower", "Middle", "Upper", "Lower", "Middle", "Upper", "Side Lower", "Side Middle", "Side Upper" };
                    seats = 81;
                    break;
                case "CC":
                    bay = new[] { "Window", "Middle", "Aisle", "Aisle", "Window" };
                    seats = 80;
                    break;
                case "EC":
                    bay = new[] { "Window", "Aisle", "Aisle", "Window" };
                    seats = 56;
                    break;
                case "2S":
                    bay = new[] { "Window", "Middle", "Aisle", "Aisle", "Middle", "Window" };
                    seats = 108;
                    break;
                default:
                    return null;
            }
            return Enumerable.Range(1, seats).Select(n => new Berth() { BerthPosition = n, BerthName = bay[(n - 1) % bay.Length] }).ToList();
        }

        /// <summary>
        /// RecordCount defaults to an empty string when omitted and is not read either way.
        /// </summary>
        public static async Task<List<BhajanTopSongs>> TopSongsList(string RecordCount = "")
        {
            return await Task.FromResult<List<BhajanTopSongs>>(null);
        }

        public static async Task<bool> UpdateFeedBack(FeedbackWrapper request)
        {
            return await Task.FromResult(false);
        }

        /// <summary>
        /// The metro and airport helpers from here down to Attractions and FeederBusInfo return
        /// null for every argument, including the "0" defaults on AirportFares and Attractions.
        /// </summary>
        public static List<StationConnection> MetroStationConnection()
        {
            return null;
        }

        public static List<PlatformInformation> MetroPlatformInformation()
        {
            return null;
        }

        public static List<TrainTiming> MetroTrainTiming()
        {
            return null;
        }

        public static List<MetroStop> MetroStop(string MetroType)
        {
            return null;
        }

        /// <summary>
        /// Returns 0 for every stationname and MetroType.
        /// </summary>
        public static int Stations(string stationname, string MetroType)
        {
            return 0;
        }

        /// <summary>
        /// The integer-based distance returns null. Only GetLatitudeDistance below computes
        /// anything.
        /// </summary>
        public static string GetDistance(int src, int dest)
        {
            return null;
        }

        /// <summary>
        /// Turns two latitude/longitude pairs in degrees into a kilometre distance as text by
        /// calling GeoCodeCalc.CalcDistance with the Kilometers measurement.
        /// </summary>
        public static string GetLatitudeDistance(double latitude1, double longitude1, double latitude2, double longitude2)
        {
            // Exact zero stands for a missing coordinate. A point lying exactly on the equator or
            // the prime meridian is therefore treated the same way, and the method returns "0"
            // without calculating.
            if (latitude1 == 0 || longitude1 == 0 || latitude2 == 0 || longitude2 == 0)
            {
                return "0";
            }
            else
            {
                // Example: (10, 10) to (10, 11) gives a longitude difference of about 0.017453 rad
                // scaled by cos 10°, which comes to about 109.4 km.
                double Response = GeoCodeCalc.CalcDistance(latitude1, longitude1, latitude2, longitude2, GeoCodeCalcMeasurement.Kilometers);
                // double.ToString() uses the current thread culture, so the decimal separator and
                // digits follow the device locale.
                return Response.ToString();
            }
        }

        /// <summary>
        /// Travel time between two integer ids returns null.
        /// </summary>
        public static string GetTime(int src, int dest)
        {
            return null;
        }

        public static List<AirportFares> AirportFares(string StationID = "0")
        {
            return null;
        }

        public static List<AirportRunTimes> AirportRunTimes()
        {
            return null;
        }

        public static List<MetroStations> GetStation(string StationName, string MetroType)
        {
            return null;
        }

        public static List<Attractions> Attractions(string Id = "0")
        {
            return null;
        }

        public static List<DtcInformation> DtcInformation()
        {
            return null;
        }

        public static List<FeederBusInfo> FeederBusInfo()
        {
            return null;
        }

        /// <summary>
        /// The async train and route queries below all complete with null.
        /// </summary>
        public static async Task<List<TrainDetail>> SelectTrainName(string TrainNo)
        {
            return await Task.FromResult<List<TrainDetail>>(null);
        }

        public static async Task<List<SearchTrain>> SearchTrain(string TrainNo)
        {
            return await Task.FromResult<List<SearchTrain>>(null);
        }

        public static async Task<Train> GetTrain(string TrainNo)
        {
            return await Task.FromResult<Train>(null);
        }

        public static async Task<List<CoachPosition>> CoachPosition(string TrainNo)
        {
            return await Task.FromResult<List<CoachPosition>>(null);
        }

        public static async Task<string> GetCoach(string TrainNo)
        {
            return await Task.FromResult<string>(null);
        }

        public static string GetTrainNoByCode(string TrainCode)
        {
            return null;
        }

        public static async Task<RouteObject> RouteObject(string TrainNo)
        {
            return await Task.FromResult<RouteObject>(null);
        }

        public static async Task<List<RouteListObjects>> RouteListObjects(string TrainNo)
        {
            return await Task.FromResult<List<RouteListObjects>>(null);
        }

        public static async Task<List<Train>> Train2(string src_stncode, string dstn_stncode)
        {
            return await Task.FromResult<List<Train>>(null);
        }

        public static Train Train(string TrainNo)
        {
            return null;
        }

        /// <summary>
        /// Neither the feed list nor FeedId is stored. GetFeedList below returns null for the same
        /// FeedId, so nothing written here can be read back.
        /// </summary>
        public static async Task InsertFeed(List<CricketFeed> ObjCricketFeedData, int FeedId)
        {
            await Task.FromResult(false);
        }

        public static async Task<List<CricketFeed>> GetFeedList(int FeedId, RequestWrapper request)
        {
            return await Task.FromResult<List<CricketFeed>>(null);
        }

        public static async Task<List<BhajanCalendar>> BhajanCalendarList(RequestWrapper request, int? type)
        {
            return await Task.FromResult<List<BhajanCalendar>>(null);
        }

        public static async Task<List<BhajanSongText>> BhajanSongTextList(RequestWrapper request)
        {
            return await Task.FromResult<List<BhajanSongText>>(null);
        }

        /// <summary>
        /// Language, name and text are accepted and dropped; the task completes immediately.
        /// </summary>
        public static async Task InsertSongText(string language, string bhajanName, string array)
        {
            await Task.FromResult(false);
        }

        /// <summary>
        /// Pure functions with no state, safe to call from any thread or order; the public entry is
        /// CalcDistance.
        /// </summary>
        public static class GeoCodeCalc
        {
            /// <summary>
            /// Radii used to scale the central angle: the result is in miles or kilometres
            /// depending on which one CalcDistance picks.
            /// </summary>
            public const double EarthRadiusInMiles = 3956.0;
            public const double EarthRadiusInKilometers = 6367.0;
            /// <summary>
            /// Degrees to radians, e.g. 180 becomes π.
            /// </summary>
            public static double ToRadian(double val) { return val * (Math.PI / 180); }
            /// <summary>
            /// Returns val2 minus val1 in radians. The sign does not matter to CalcDistance because
            /// the half-angle sine is squared.
            /// </summary>
            public static double DiffRadian(double val1, double val2) { return ToRadian(val2) - ToRadian(val1); }

            /// <summary>
            /// Defaults to miles. Example: (0, 0) to (0, 1) gives a central angle of about
            /// 0.0174533 rad, times 3956, which is about 69.05.
            /// </summary>
            public static double CalcDistance(double lat1, double lng1, double lat2, double lng2)
            {
                return CalcDistance(lat1, lng1, lat2, lng2, GeoCodeCalcMeasurement.Miles);
            }

            /// <summary>
            /// Any measurement other than Kilometers, including an out-of-range cast value, falls
            /// back to the miles radius.
            /// </summary>
            public static double CalcDistance(double lat1, double lng1, double lat2, double lng2, GeoCodeCalcMeasurement m)
            {
                double radius = GeoCodeCalc.EarthRadiusInMiles;
                if (m == GeoCodeCalcMeasurement.Kilometers) { radius = GeoCodeCalc.EarthRadiusInKilometers; }
                // Haversine: a = sin²(Δlat/2) + cos lat1 · cos lat2 · sin²(Δlng/2), distance =
                // radius · 2 · asin(√a). Math.Min caps √a at 1 so floating rounding near antipodal
                // points cannot push Math.Asin past its domain and return NaN. For (0, 0) to (0,
                // 1) in kilometres, √a ≈ 0.0087265 and asin ≈ 0.0087266; doubled and times 6367
                // that gives about 111.13.
                return radius * 2 * Math.Asin(Math.Min(1, Math.Sqrt((Math.Pow(Math.Sin((DiffRadian(lat1, lat2))
                    / 2.0), 2.0) + Math.Cos(ToRadian(lat1)) * Math.Cos(ToRadian(lat2)) * Math.Pow(Math.Sin((
                    DiffRadian(lng1, lng2)) / 2.0), 2.0)))));
            }
        }

        /// <summary>
        /// Selects the unit for CalcDistance. The explicit int values keep casts from stored or
        /// passed integers stable.
        /// </summary>
        public enum GeoCodeCalcMeasurement : int
        {
            Miles = 0,
            Kilometers = 1
        }
    }
}
