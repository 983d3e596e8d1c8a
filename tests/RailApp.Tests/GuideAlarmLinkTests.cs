using Newtonsoft.Json;
using RailApp.Helpers;
using RailApp.Services;

namespace RailApp.Tests;

/// <summary>
/// Guide, seat map and More, the station arrival alarm and the deep links through the
/// screens, then the rule they rest on: the page download.
/// </summary>
[Collection("app")]
public class GuideAlarmLinkTests
{
    readonly AppFixture app;
    public GuideAlarmLinkTests(AppFixture app) { this.app = app; }

    void Do(Action action) { action(); app.Device.Wait(); }

    [Fact]
    public void GuideWalkthroughRefundRulesSeatMapComplaintPageAndDialer()
    {
        app.OpenTile("Guide");
        Assert.Equal(new[] { "Sign Up", "Book Ticket", "Forgot Password", "Cancel Tickets" }, new[] { "signup", "bookTicket", "forgotPassword", "cancelTickets" }.Select(app.Device.TextOf));
        Do(() => app.Device.Tap("signup"));
        Assert.Equal("1 / 4", app.Device.TextOf("guideImagePageCount"));
        Assert.Contains("TouchImageView (image @sign_in_page1)", app.Device.Screen());
        Do(() => app.Device.Tap("guideImageNext"));
        Assert.Equal("2 / 4", app.Device.TextOf("guideImagePageCount"));
        Assert.Contains("TouchImageView (image @sign_in_page3)", app.Device.Screen());
        Do(() => app.Device.Back());

        // Refund rules: the file the backend lists is downloaded into the app's folder and shown from there.
        Do(() => app.Device.Tap("refund_card_view"));
        string path = Application.Current.Properties["refundRuleDataPath"].ToString();
        Assert.Contains("<h1>Refund rules</h1>", File.ReadAllText(path));
        Assert.Contains("[webView] WebView (url file:///" + path + ")", app.Device.Screen());

        app.OpenTile("Seat Map");
        Do(() => app.Device.Pick("listView1", 6));
        string screen = app.Device.Screen();
        Assert.Contains("title \"AC Chair Car (Shatabdi)\"", screen);
        Assert.Contains("<img src='cc_shatabdi.jpg'", screen);

        app.OpenTile("More");
        Do(() => app.Device.Pick("listView", 0));
        Assert.Contains("web [webView] load " + Application.Current.Properties["complaintUrl"], app.Device.Screen());
        Do(() => app.Device.Back());
        Do(() => app.Device.Tap("tvMenu#0"));
        Assert.Equal("tel:139", app.Device.Intents.Last().Data.ToString());
    }

    void PickStation(int popularIndex)
    {
        Do(() => app.Device.Pick("tabs", 0));
        Do(() => app.Device.Tap("alarmStationName"));
        Do(() => app.Device.Pick("popularList", popularIndex));
    }

    [Fact]
    public void StationAlarmsAreListedDeletedAndRingInsideTheStationsCircle()
    {
        Do(() => app.Device.SetLocation(28.90, 77.50)); // about 35 km from New Delhi
        app.OpenTile("Station Alarm");
        Do(() => app.Device.Tap("alarmStationSave"));
        Assert.Equal("Please select a station", app.Device.Toasts.Last());

        PickStation(0);
        Assert.Equal("New Delhi-NDLS", app.Device.TextOf("alarmStationName"));
        Assert.Equal("5 km", app.Device.TextOf("alarmStationDistance"));
        Do(() => app.Device.Tap("alarmStationSave"));
        PickStation(4);
        Do(() => app.Device.Tap("alarmStationSave"));
        string screen = app.Device.Screen();
        Assert.Contains("[alarmStationRecyclerView] RecyclerView (2 items)", screen);
        Assert.Contains("[alarmStationRowName] TextView \"Allahabad Jn-ALD\"", screen);

        Do(() => app.Device.Tap("alarmStationRowDelete#1"));
        Do(() => app.Device.Tap("Yes"));
        screen = app.Device.Screen();
        Assert.Contains("[alarmStationRecyclerView] RecyclerView (1 items)", screen);
        Assert.DoesNotContain("Allahabad", screen);

        Do(() => app.Device.SetLocation(28.70, 77.25)); // 7 km out: outside the 5 km circle
        Assert.Equal("MainActivity", app.Device.CurrentActivity.GetType().Name);
        Do(() => app.Device.SetLocation(28.6450, 77.2200));
        Assert.Equal("AlarmActivity", app.Device.CurrentActivity.GetType().Name);
        Assert.StartsWith("This is a alarm for Geofence New Delhi", app.Device.TextOf("tvStationName"));
        Do(() => app.Device.Tap("btnCancel"));
        Assert.Equal("MainActivity", app.Device.CurrentActivity.GetType().Name);

        // The deleted alarm's circle rings no more; Delete All clears the list.
        Do(() => app.Device.SetLocation(25.4358, 81.8463));
        Assert.Equal("MainActivity", app.Device.CurrentActivity.GetType().Name);
        Do(() => app.Device.Tap("alarmStationDeleteAll"));
        Do(() => app.Device.Tap("Yes"));
        Assert.Contains("[alarmStationEmpty] TextView", app.Device.Screen());
    }

    [Fact]
    public void EachDeepLinkOpensItsScreenAndAnUnknownPageLeavesHome()
    {
        const string link = "http://www.raillinks.example/hotfoot/indian-railway-selrovex-";
        var screens = new Dictionary<string, string>
        {
            ["pnr-status-metro"] = "[metro_Name1] TextView \"Delhi\"",
            ["pnr-status"] = "tabs [*pnr status*] [history]",
            ["train-enquiry"] = "tabs [*Trains Between Stations*] [History]",
            ["fare-enquiry"] = "tabs [*Fare Enquiry*] [History]",
            ["seat-availability"] = "tabs [*Seat Availability*] [History]",
        };
        foreach (var (page, shown) in screens)
        {
            app.Home();
            Do(() => app.Device.Open(link + page + ".html"));
            Assert.Contains(shown, app.Device.Screen());
        }
        app.Home();
        string home = app.Device.Screen();
        Do(() => app.Device.Open(link + "live-status.html"));
        Assert.Equal(home, app.Device.Screen());
    }

    [Fact]
    public void TheDownloadKeepsOrFailsThePage()
    {
        string Download(string url) => Process.Data((int)RequestMode.GetSocialPages, JsonConvert.SerializeObject(new HTML_RequestData { URL = url, Title = "Meal Menu", Subject = "page", Status = true }));
        var kept = JsonConvert.DeserializeObject<HTML_RequestData>(Download("http://api.raillinks.example/files/meal_menu/meal_menu.html"));
        Assert.Equal("Meal Menu", kept.Title);
        Assert.Contains("<h1>Meal menu</h1>", File.ReadAllText(kept.URL));
        Assert.Null(JsonConvert.DeserializeObject<HTML_RequestData>(Download("http://api.raillinks.example/files/meal_menu/none.html")).URL);
    }
}
