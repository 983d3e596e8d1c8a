/*
 * Mode numbers the screens pass to Process.Data under their own names. Each value is the
 * RequestMode (and Enums.ProcessMode) number of the branch the screen needs.
 */
namespace RailApp.Helpers
{
    public enum API
    {
        POPULAR_TRAINS_API = 401,
        POPULAR_STATIONS_API = 404,
        LIVE_STATUS_API = 407,
        GPS_LIVE_STATUS_API = 408
    }

    public enum DataFetch
    {
        stationNameCodeFetch = 21,
        CabsDataFetchWithAddress = 221,
        CabsFetchStationData = 222
    }

    /// <summary>
    /// Alerts is the short-news list, stored without images.
    /// </summary>
    public enum AD_Mode
    {
        Alerts = 93
    }

    public static class CacheHelper
    {
        /// <summary>
        /// The coach locator keeps its searched trains in the recent-train list.
        /// </summary>
        public enum ServerMode
        {
            CACHE_COACHLOCATOR_HISTORY = 401,
            CACHE_HISTORY_COACHLOCATOR = 402
        }
    }

    public interface NTESCallingListener
    {
        public enum ServiceType
        {
            GETCOACHPOSITION = 157
        }
    }
}
