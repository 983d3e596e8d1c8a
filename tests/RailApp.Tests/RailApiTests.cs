using System.Globalization;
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

    [Fact]
    public void TrainsRoutesCoachesAndPnrsAreFound()
    {
        string between = Run("mode=findtrain&src_stncode=NDLS&dstn_stncode=HWH");
        Assert.Contains("12301", between);
        Assert.DoesNotContain("12951", between);
        var culture = CultureInfo.CurrentCulture;
        try
        {
            CultureInfo.CurrentCulture = new CultureInfo("hi-IN");
            var day = DateTime.Now.AddDays(3);
            Assert.Contains("12301", Run("mode=findtrain&src_stncode=NDLS&dstn_stncode=HWH&day=" + day.Day + "&month=" + day.Month));
        }
        finally { CultureInfo.CurrentCulture = culture; }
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
