using System.Reflection;
using RailApp.Services;

namespace RailApp.Tests;

/// <summary>
/// RailApi, the parser the backend runs (and the app runs on the device), on the pages the railway-site stand-ins serve:
/// one case a handler family, then the failure branches of ProcessRequest.
/// </summary>
[Collection("app")]
public class RailApiTests
{
    readonly AppFixture app;
    public RailApiTests(AppFixture app) { this.app = app; }

    static string Run(string form, Action<RailApi> prepare = null)
    {
        var fields = form.Split('&').Select(p => p.Split('=', 2)).ToDictionary(p => p[0], p => p.Length > 1 ? p[1] : "");
        var api = new RailApi(fields);
        prepare?.Invoke(api);
        return api.ProcessRequest().Result.Content.ReadAsStringAsync().Result;
    }

    static string Today(string format) => DateTime.Now.ToString(format);

    [Fact]
    public void RunningStatusAndStationStatusComeFromTheEnquiryPages()
    {
        string running = Run("mode=livestatus_currentroute&train_no=12301&full_date=" + Today("dd-MM-yyyy") + "&srccode=NDLS");
        Assert.Contains("\"trainnumber\":\"12301\"", running);
        Assert.Contains("\"stationcode\":\"CNB\"", running);
        string station = Run("mode=stationstatus&jFromStationInput=CNB&deviceid=d&devicetype=1&html=");
        Assert.Contains("\"Status\":true", station);
        Assert.Contains("\"TrainNumber\":\"12301\"", station);
    }

    [Fact]
    public void ExceptionalTrainsAreTheDaysCancelledRescheduledAndDiverted()
    {
        string date = Today("dd-MMM-yyyy");
        string cancelled = Run("mode=canceledtrain&type=EC&date=" + date + "&html=");
        Assert.True(cancelled.Contains("\"TrainNumber\":\"12303\""), cancelled);
        Assert.Contains("\"TrainNumber\":\"12951\"", Run("mode=rescheduled&type=ER&date=" + date + "&html="));
        Assert.Contains("\"TrainNumber\":\"12301\"", Run("mode=diverted&type=ED&date=" + date + "&html="));
    }

    [Fact]
    public void FareAndSeatAvailabilityAreReadFromTheBookingSitePages()
    {
        var day = DateTime.Now.AddDays(5);
        string trip = "trnno=12301&srccode=NDLS&dstncode=HWH&classopt=3A&frclass1=3A&quota=GN&age=30&conc=ZZZZZZ&html=Empty" +
            "&lccp_trnno=12301&lccp_day=" + day.Day + "&lccp_month=" + day.Month + "&lccp_srccode=NDLS&lccp_dstncode=HWH&lccp_classopt=ZZ" +
            "&lccp_class1=3A&lccp_frclass1=3A&lccp_quota=GN&lccp_age=30&lccp_conc=ZZZZZZ";
        string fare = Run("mode=fareenq&" + trip);
        Assert.Contains("\"Status\":true", fare);
        Assert.Contains("\"Distance\":\"1451", fare);
        string seat = Run("mode=seatavailability&" + trip);
        Assert.Contains("\"ClassOne\":\"Class - 3A\"", seat);
        Assert.Contains("\"TrainDateOfDeparture\"", seat);
    }

    [Fact]
    public void TrainsRoutesCoachesAndPnrsAreFound()
    {
        string between = Run("mode=findtrain&src_stncode=NDLS&dstn_stncode=HWH");
        Assert.Contains("12301", between);
        Assert.DoesNotContain("12951", between);
        string route = Run("mode=routebynumber&trnno=12621");
        Assert.Contains("\"StationCode\":\"BPL\"", route);
        string coach = Run("mode=coachlocator&TrainNo=12301");
        Assert.Contains("\"CoachPosition\":[", coach);
        string pnr = Run("mode=pnrstatus&PnrNumber=2456789012&html=Empty");
        Assert.Contains("\"Number\":\"12301\"", pnr);
        Assert.Contains("\"StatusList\":[", pnr);
    }

    [Fact]
    public void FailuresGiveTheBusyReplyAndPeakHoursOverrideTheLanguageText()
    {
        string errorPage = Run("mode=coachlocator&TrainNo=99999");
        Assert.True(errorPage.Contains("#Railways server is busy"), errorPage);
        Assert.Contains("#Railways server is busy", Run("mode=nosuchmode"));
        var peak = typeof(RailApi).GetField("RailPeakHour", BindingFlags.NonPublic | BindingFlags.Instance);
        string offPeak = Run("mode=stationstatus&jFromStationInput=ZZZ&langcode=hi", api => peak.SetValue(api, "00:00-00:00"));
        string inPeak = Run("mode=stationstatus&jFromStationInput=ZZZ&langcode=hi", api => peak.SetValue(api, "00:00-23:59"));
        Assert.Contains("\"Status\":false", offPeak);
        Assert.NotEqual(offPeak.Split("\"Message\"")[1].Split(',')[0], inPeak.Split("\"Message\"")[1].Split(',')[0]);
    }
}
