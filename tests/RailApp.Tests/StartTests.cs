namespace RailApp.Tests;

[Collection("app")]
public class StartTests
{
    readonly AppFixture app;
    public StartTests(AppFixture app) { this.app = app; }

    [Fact]
    public void LauncherStartsTheShellWithTheSixteenTilesAndSyncsTheSettings()
    {
        app.Home();
        string screen = app.Device.Screen();
        Assert.Contains("activity MainActivity", screen);
        Assert.Contains("tabs [*Home*] [Metro] [Nearby] [Cabs] [Games] [Movies] [Sports]", screen);
        Assert.Contains("[displayList] RecyclerView (16 items)", screen);
        foreach (var title in new[] { "Trains Between Stations", "PNR Status", "Live Train Status", "Guide", "More" })
            Assert.Contains("\"" + title + "\"", screen);
        Assert.Equal("http://api.raillinks.example/api/rail3x/", RailApp.Helpers.Application.Current.Properties["siteUrlValue"]);
        // The bundled database holds only the sync counters; the first sync's own branch made and filled the rest.
        var db = RailApp.Helpers.Database.appDb;
        foreach (var table in new[] { "GetUrls", "RailwayMode", "RailwayInfo", "RailwayStations", "Rail_TrainGroup", "Rail_TrainList", "Rail_MetroList" })
            Assert.True(db.ExecuteScalar<int>("select count(*) from " + table) > 0, table);
        Assert.Equal(Newtonsoft.Json.Linq.JArray.Parse(RailApp.Helpers.NativeHelper.FileList("getstations")).Count, db.Table<RailApp.Helpers.RailwayStations>().Count());
        Assert.Equal(6, db.Table<RailApp.Helpers.Updated_Dates>().Count());
    }
}
