/*
 * Record types named by the server-side data calls in SqlOperation (devotional, rhyme and cricket
 * data, version, url, twitter and notification lists, train positions and reports). Those calls
 * return nothing yet, so no member of these types is read anywhere.
 */
namespace RailApp.Services
{
    public class RailwayTrains { }
    public class TrainLatLong { }
    public class Versions { }
    public class Urls { }
    public class Twitters { }
    public class notificationResp { }
    public class ReportWrapper { }
    public class RhymesData { }
    public class BhajanData { }
    public class BhajanCategories { }
    public class BhajanSongs { }
    public class BhajanSongText { }
    public class BhajanCalendar { }
    public class BhajanTopSongs { }
    public class CricketData { }
    public class CricketFeed { }
    public class CricketMode { }
    public class CricketInfo { }
}
