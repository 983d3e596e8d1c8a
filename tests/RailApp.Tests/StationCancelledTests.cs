using Newtonsoft.Json.Linq;
using RailApp.Helpers;
using Id = RailApp.Droid.Resource.Id;

namespace RailApp.Tests;

/// <summary>Trains at a station, platform locator, coach position, and the cancelled/rescheduled/diverted lists.</summary>
[Collection("app")]
public class StationCancelledTests
{
    readonly AppFixture app;
    AndroidStandIn.Device D => app.Device;
    public StationCancelledTests(AppFixture app) { this.app = app; }

    void Do(Action act) { act(); D.Wait(); }

    /// <summary>The texts of the given views in each shown card of a recycler view.</summary>
    List<string[]> Cards(string recycler, params int[] ids)
    {
        var list = (Android.Support.V7.Widget.RecyclerView)D.Find(recycler);
        // A screen without the recycler gives an empty list, so Assert.Empty covers a list that is
        // not shown at all.
        if (list == null) return new List<string[]>();
        return Enumerable.Range(0, list.GetAdapter().ItemCount)
            .Select(i => ids.Select(id => ((Android.Widget.TextView)list.FindViewHolderForAdapterPosition(i).ItemView.FindViewById(id)).Text).ToArray()).ToList();
    }

    /// <summary>
    /// Formats today plus offset days as a two-digit day, a short month name and a four-digit year,
    /// the form the spinners and cards use.
    /// </summary>
    static string Day(int offset) => DateTime.Now.AddDays(offset).ToString("dd-MMM-yyyy");

    /// <summary>
    /// Adding 1440 minutes keeps the sum positive, and "hh:mm" drops the day part, so times wrap
    /// past midnight: "23:50" plus 15 is 1.00:05, shown as "00:05".
    /// </summary>
    static string Plus(string time, int minutes) => (TimeSpan.Parse(time) + TimeSpan.FromMinutes(minutes + 1440)).ToString(@"hh\:mm");

    /// <summary>Expected = scheduled + delay ("RT", "15 min", "2 hrs", "1:05 hrs"); Source/Destination on both.</summary>
    static void AssertDelay(string scheduled, string expected, string delay)
    {
        if (expected == "Source" || expected == "Destination") { Assert.Equal(expected, scheduled); return; }
        string n = delay.Replace("hrs", "").Replace("min", "").Trim();
        // "RT" gives 0. "1:05 hrs" becomes "1:05", parsed as 65 minutes. "2 hrs" gives 2*60 = 120,
        // and "15 min" gives 15.
        int minutes = delay == "RT" ? 0 : n.Contains(':') ? (int)TimeSpan.Parse(n).TotalMinutes : int.Parse(n) * (delay.Contains("hrs") ? 60 : 1);
        Assert.Equal(expected, Plus(scheduled, minutes));
    }

    /// <summary>Taps a card while route lookups reach a backend that answers with an error page: no crash, the error toast.</summary>
    void TapWithTheBackendDown(string card)
    {
        var props = Application.Current.Properties;
        object site = props["siteUrlValue"], scrapping = props["TrainScrapping"];
        // Both siteUrlValue and TrainScrapping are switched, so the route lookup from the tapped
        // card goes to the failing backend.
        props["siteUrlValue"] = "http://backend-down.example/"; props["TrainScrapping"] = "0";
        int toasts = D.Toasts.Count;
        try { Do(() => D.Tap(card)); }
        finally { props["siteUrlValue"] = site; props["TrainScrapping"] = scrapping; }
        // Exactly one new toast follows the tap, and the card stays enabled for another try.
        Assert.Equal("Something went wrong, please try again", Assert.Single(D.Toasts.Skip(toasts)));
        Assert.True(D.Find(card).Enabled);
    }

    void PickStationAndSearch(int popular)
    {
        Do(() => D.Tap("editText"));
        Do(() => D.Pick("popularList", popular));
        Do(() => D.Tap("searchButton"));
    }

    [Fact]
    public void LiveStationListsTheTrainsDueWithTimesAndDelaysFiltersThemAndOpensARoute()
    {
        app.OpenTile("Live Station");
        PickStationAndSearch(0);
        Assert.Equal("New Delhi-NDLS", D.TextOf("editText"));
        var ndls = Cards("recyclerView", Id.TrainNoWithName, Id.ScheduleArrival, Id.ExpectedArrival, Id.DelayArrival, Id.ScheduleDeparture, Id.ExpectedDeparture, Id.DelayDeparture);
        // The header count equals the number of cards, with a trailing "#".
        Assert.Equal("Total " + ndls.Count + " trains found#", D.TextOf("numberOfTrains"));
        foreach (var no in new[] { "12301 ", "12302 ", "12951 ", "12621 " }) Assert.Contains(ndls, c => c[0].StartsWith(no));
        Assert.Contains(ndls, c => c[2] == "Source");
        Assert.Contains(ndls, c => c[5] == "Destination");
        foreach (var c in ndls) { AssertDelay(c[1], c[2], c[3]); AssertDelay(c[4], c[5], c[6]); }

        Do(() => D.Menu("search"));
        Do(() => D.Type("search", "rajdhani"));
        var rajdhani = Cards("recyclerView", Id.TrainNoWithName).Select(c => c[0]).ToList();
        // The "rajdhani" filter keeps at least three trains but fewer than all, and every name
        // left contains the word.
        Assert.InRange(rajdhani.Count, 3, ndls.Count - 1);
        Assert.All(rajdhani, name => Assert.Contains("Rajdhani", name));
        Do(() => D.Type("search", "xyz"));
        Assert.Equal("Train not in list", D.TextOf("errorText"));
        Do(() => D.Type("search", ""));

        TapWithTheBackendDown("card_view");

        // A filter that matched nothing does not hide the next station's trains.
        Do(() => D.Type("search", "xyz"));
        PickStationAndSearch(1);
        var hwh = Cards("recyclerView", Id.TrainNoWithName, Id.SourceDestination);
        Assert.Contains(hwh, c => c[0].StartsWith("12302 ") && c[1] == "HWH/NDLS");
        Assert.DoesNotContain(hwh, c => c[0].StartsWith("12951 "));
        Do(() => D.Tap("card_view"));
        // Tapping the first card opens the route screen of that train.
        Assert.Equal(hwh[0][0], D.TextOf("rs_train_name"));

        Do(() => D.Back());
        // A stored name with a dash is shown whole, and the search sends the station's code.
        Database.appDb.Execute("update RailwayStations set StationName = ? where StationCode = ?", "New Delhi - Ajmeri Gate", "NDLS");
        try
        {
            Do(() => D.Tap("editText"));
            Do(() => D.Type("searchView", "NDLS"));
            Do(() => D.Pick("suggestionLst", 0));
            Do(() => D.Tap("searchButton"));
            // The shown name closes up the spaces around the dash, so "New Delhi - Ajmeri Gate"
            // reads "New Delhi-Ajmeri Gate".
            Assert.Equal("New Delhi-Ajmeri Gate", D.TextOf("editText"));
            Assert.Contains(Cards("recyclerView", Id.TrainNoWithName), c => c[0].StartsWith("12951 "));
        }
        finally { Database.appDb.Execute("update RailwayStations set StationName = ? where StationCode = ?", "New Delhi", "NDLS"); }
    }

    [Fact]
    public void PlatformLocatorGivesTheTrainsPlatformAtTheChosenStation()
    {
        var train = app.Servers.Data.Train("12301");
        app.OpenTile("Platform Locator");
        Do(() => D.Tap("edit_train_number"));
        Do(() => D.Pick("popularList", 0));
        Do(() => D.Tap("clear_image"));
        // The spinner lists the names of the train's route stations in route order.
        Assert.Contains("items " + string.Join(" | ", train.Route.Select(s => "\"" + app.Servers.Data.StationName(s.Code) + "\"")), D.Screen());
        Do(() => D.Pick("stationsSpinner", 2));
        Do(() => D.Tap("button_submit"));
        Assert.Equal("Expected Platform", D.TextOf("resultText"));
        // The platform is split over two text views and padded to two digits, so "5" reads "05".
        Assert.Equal(train.Route[2].Platform.PadLeft(2, '0'), D.TextOf("textOne") + D.TextOf("textTwo"));
    }

    [Fact]
    public void CoachPositionListsTheCoachesInOrderWithClassAndAnUnknownTrainOpensNothing()
    {
        var coaches = app.Servers.Data.Train("12301").Coaches;
        app.OpenTile("Coach Position");
        Do(() => D.Tap("editTxt"));
        Do(() => D.Pick("popularList", 0));
        Do(() => D.Tap("searchBtn"));
        Assert.Equal("12301 Howrah Rajdhani Express", D.TextOf("tv_route_name3"));
        var rows = Cards("rv_CoachPositions", Id.tv_CoachPosition, Id.tv_coachCode, Id.tv_CoachClass);
        Assert.Equal(coaches, rows.Select(r => r[1]));
        Assert.Equal(Enumerable.Range(0, coaches.Count).Select(i => i.ToString()), rows.Select(r => r[0]));
        Assert.Contains(new[] { "1", "H1", "1A" }, rows);
        Assert.Contains(rows, r => r[1] == "B1" && r[2] == "3A");

        // Not found: the reply is the handler's "#" failure text, which the app does not toast.
        Do(() => D.Back());
        int toasts = D.Toasts.Count;
        D.Type("editTxt", "99999");
        Do(() => D.Tap("searchBtn"));
        Assert.Null(D.Find("rv_CoachPositions"));
        Assert.Equal(toasts, D.Toasts.Count);
        // The server log shows the lookup for 99999 was made, even though the screen shows
        // nothing.
        Assert.Contains(app.Servers.Log, l => l.Contains("LappGetTrainList/99999"));
        var reply = JObject.Parse(Process.Data((int)RequestMode.TrainCoachLocator, "99999"));
        Assert.False((bool)reply["Status"]);
        // The reply has Status false and a Message starting with "#".
        Assert.Equal("#Railways server is busy. Please try later.", (string)reply["Message"]);
    }

    [Fact]
    public void CancelledTrainsListsFullyAndPartiallyCancelledTrainsByDay()
    {
        app.OpenTile("Cancelled Trains");
        string screen = D.Screen();
        // The spinner offers five days, from two days back to two ahead. Index 2, today, is
        // selected.
        Assert.Contains("[datespinner] Spinner (selected #2)", screen);
        Assert.Contains("items " + string.Join(" | ", Enumerable.Range(-2, 5).Select(i => "\"" + Day(i) + "\"")), screen);
        Assert.Equal(new[] { "12303 POORVA EXPRESS", "HWH", "NDLS", Day(0) }, Cards("recycler_view", Id.trainName, Id.trainSource, Id.trainDestination, Id.startTime).Single());
        // Index 3 is tomorrow, with one cancelled train. Index 4 has none.
        Do(() => D.Pick("datespinner", 3));
        Assert.Equal("12001 BHOPAL SHATABDI", Cards("recycler_view", Id.trainName).Single()[0]);
        Do(() => D.Pick("datespinner", 4));
        Assert.Empty(Cards("recycler_view", Id.trainName));
        Assert.Equal("No trains cancelled", D.TextOf("numberOfTrains"));
        Do(() => D.Pick("datespinner", 2));
        Do(() => D.Menu("action_search"));
        Do(() => D.Type("action_search", "xyz"));
        Assert.Equal("No train found", D.TextOf("errorText"));
        Do(() => D.Type("action_search", "poorva"));
        Assert.Single(Cards("recycler_view", Id.trainName));
        TapWithTheBackendDown("Card_View");

        Do(() => D.Pick("tabslayout", 1));
        // The partial tab gives each train the stretch where it is cancelled, from ALD to NDLS
        // here.
        Assert.Equal(new[] { "12302 NEW DELHI RAJDHANI", Day(0), "Cancelled From", "ALD", "Cancelled To", "NDLS" }, Cards("recyclerview_cancelled", Id.txtTrainName,
            Id.txtStartTime, Id.txtDivertedsourceLable, Id.txtDivertedsource, Id.txtDivertedDestinationLable, Id.txtDivertedDestination).Single());
        TapWithTheBackendDown("card_view");
        // A search with no match hides the list; trains of a day picked next show again.
        Do(() => D.Menu("menu_search"));
        Do(() => D.Type("menu_search", "xyz"));
        Do(() => D.Pick("day_spinner", 3));
        Assert.Equal("12621 TAMIL NADU EXPRESS", Cards("recyclerview_cancelled", Id.txtTrainName).Single()[0]);
        Do(() => D.Pick("day_spinner", 4));
        Assert.Equal("No trains cancelled", D.TextOf("number_of_trains"));
        Do(() => D.Pick("day_spinner", 3));
        Assert.Equal("12621 TAMIL NADU EXPRESS", Cards("recyclerview_cancelled", Id.txtTrainName).Single()[0]);
        Do(() => D.Tap("card_view"));
        Assert.Equal("12621 Tamil Nadu Express", D.TextOf("rs_train_name"));
    }

    [Fact]
    public void RescheduledTrainsListsRescheduledAndDivertedTrainsByDay()
    {
        // Each train's first route departure is the base time. The rescheduled time adds the
        // delay: 95 minutes shows as "1:35 hrs" and 150 minutes as "2:30 hrs".
        string dep12951 = app.Servers.Data.Train("12951").Route[0].Dep, dep12621 = app.Servers.Data.Train("12621").Route[0].Dep;
        app.OpenTile("Rescheduled Trains");
        Assert.Equal(new[] { "12951 MUMBAI RAJDHANI", Day(0) + " " + dep12951, Day(0) + " " + Plus(dep12951, 95), "1:35 hrs" },
            Cards("trainrecycler", Id.trainnumberwithname, Id.startDate, Id.rescheduledDate, Id.delay).Single());
        TapWithTheBackendDown("card_view");
        Do(() => D.Pick("datespinner", 4));
        Assert.Equal("0 Trains were rescheduled", D.TextOf("numberoftrains"));
        Do(() => D.Pick("datespinner", 3));
        Assert.Equal(new[] { "12621 TAMIL NADU EXPRESS", Day(1) + " " + Plus(dep12621, 150), "2:30 hrs" },
            Cards("trainrecycler", Id.trainnumberwithname, Id.rescheduledDate, Id.delay).Single());
        Do(() => D.Menu("menu_search"));
        Do(() => D.Type("menu_search", "rajdhani"));
        // That day's only rescheduled train is not a Rajdhani, so the search shows this message.
        Assert.Equal("No data available", D.TextOf("errormessage"));
        Do(() => D.Type("menu_search", ""));
        Do(() => D.Tap("card_view"));
        Assert.Equal("12621 Tamil Nadu Express", D.TextOf("rs_train_name"));

        Do(() => D.Back());
        Do(() => D.Pick("tabslayout", 1));
        // The diverted tab lists the stretch each train is diverted over, by day.
        Assert.Equal(new[] { "12301 HOWRAH RAJDHANI EXPRESS", Day(0), "Diverted From", "CNB", "Diverted To", "MGS" }, Cards("recyclerview_cancelled", Id.txtTrainName,
            Id.txtStartTime, Id.txtDivertedsourceLable, Id.txtDivertedsource, Id.txtDivertedDestinationLable, Id.txtDivertedDestination).Single());
        Do(() => D.Pick("day_spinner", 3));
        Assert.Equal(new[] { "12302 NEW DELHI RAJDHANI", "MGS", "CNB" }, Cards("recyclerview_cancelled", Id.txtTrainName, Id.txtDivertedsource, Id.txtDivertedDestination).Single());
        Do(() => D.Pick("day_spinner", 4));
        Assert.Equal("No diverted trains", D.TextOf("number_of_trains"));
    }
}
