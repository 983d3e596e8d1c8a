using Newtonsoft.Json.Linq;
using RailApp.Helpers;

namespace RailApp.Tests;

/// <summary>The settings sync and the bundled data that every job rests on, through Process.Data.</summary>
[Collection("app")]
public class CoreTests
{
    readonly AppFixture app;
    public CoreTests(AppFixture app) { this.app = app; }

    /// <summary>
    /// Shifts UTC by 330 minutes, goes back hoursAgo hours and formats the result as day-month-year
    /// with seconds. For example, Ist(3) is three hours before that shifted now.
    /// </summary>
    static string Ist(double hoursAgo) => DateTime.UtcNow.AddMinutes(330).AddHours(-hoursAgo).ToString("dd-MM-yyyy HH:mm:ss");

    [Fact]
    public void SyncCheckAsksForASyncOnlyWhenTheBackendIsMissingOrTheSettingsAreStale()
    {
        var props = Application.Current.Properties;
        var saved = new Dictionary<string, object>(props);
        try
        {
            props["SyncTime"] = "1";
            props["LocalServerdate"] = Ist(0.5);
            // With SyncTime "1", a LocalServerdate half an hour old gives "0" and one three hours
            // old gives "2". Once siteUrlValue is removed, the reply is "1" and WithToken then
            // reads "1".
            Assert.Equal("0", Process.Data(-1));
            props["LocalServerdate"] = Ist(3);
            Assert.Equal("2", Process.Data(-1));
            props.TryRemove("siteUrlValue", out _);
            Assert.Equal("1", Process.Data(-1));
            Assert.Equal("1", props["WithToken"]);
        }
        finally
        {
            props.Clear();
            foreach (var kv in saved) props[kv.Key] = kv.Value;
        }
    }

    [Fact]
    public void ASyncFetchesARecordChangedWithinADayOfTheNewestOneItHas()
    {
        var url = app.Servers.Data.Urls.First(u => u.Id == 1);
        string referer = url.Referer, updated = url.Updated;
        var props = Application.Current.Properties;
        var saved = new Dictionary<string, object>(props);
        try
        {
            url.Referer = referer + "?v=2";
            url.Updated = "2024-02-01 06:00:00";
            // Updated is set to a time meant to fall within the sync's window, so the changed
            // Referer is fetched. The finally block sets a later Updated and syncs again to write
            // the old Referer back, and only then restores the original Updated.
            Process.MainSync();
            Assert.Equal(referer + "?v=2", Database.appDb.Find<GetUrls>(1L).Referer);
        }
        finally
        {
            url.Referer = referer;
            url.Updated = "2024-02-01 12:00:00";
            Process.MainSync();
            url.Updated = updated;
            props.Clear();
            foreach (var kv in saved) props[kv.Key] = kv.Value;
        }
    }

    [Fact]
    public void StationsAndRecentTrainsComeFromTheBundledDataAndTheUsersHistory()
    {
        var stations = JArray.Parse(Process.Data((int)RequestMode.FetchSource, "kanpur"));
        Assert.Contains(stations, s => (string)s["StationCode"] == "CNB");
        Assert.Equal("HWH", Process.Data((int)RequestMode.SearchFromStation, "Howrah Jn-HWH"));
        Process.Data((int)RequestMode.SaveRecentTrain, "{\"TrainNo\":\"12951\",\"TrainName\":\"Mumbai Rajdhani\"}");
        Assert.Contains("12951", Process.Data((int)RequestMode.GetRecentTrain, ""));
    }
}
