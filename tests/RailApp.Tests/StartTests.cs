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
    }
}
