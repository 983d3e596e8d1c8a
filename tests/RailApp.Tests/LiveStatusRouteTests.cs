using Newtonsoft.Json;
using RailApp.Helpers;
using RailApp.Services;

namespace RailApp.Tests;

/// <summary>
/// Live running status of a train and a train's route, through the screens, then the
/// Process.Data branches they rest on: 156 route from the bundled data, 407 the "runs on" reply, 408 the GPS station.
/// </summary>
[Collection("app")]
public class LiveStatusRouteTests
{
    readonly AppFixture app;
    public LiveStatusRouteTests(AppFixture app) { this.app = app; }

    const string Shown = "ddd, dd MMM yyyy";

    /// <summary>Opens the train picker from the field, types part of a name and picks the first suggestion.</summary>
    void PickTrain(string field, string typed)
    {
        app.Device.Tap(field);
        app.Device.Type("searchView", typed);
        app.Device.Wait();
        app.Device.Pick("suggestionLst", 0);
        app.Device.Wait();
    }

    static string DelayText(int minutes) => minutes == 0 ? "On time" : minutes < 60 ? minutes + " min delay" : minutes / 60 + ":" + (minutes % 60).ToString("00") + " hrs delay";

    /// <summary>The screen shows the run the stand-in computes for the start date in DateView: expected times and delays.</summary>
    void AssertShowsRun(string trainNo, DateTime start)
    {
        Assert.Equal(start.ToString(Shown), app.Device.TextOf("DateView"));
        var run = new Servers.Rail(app.Servers.Data).Run(app.Servers.Data.Train(trainNo), start, DateTime.Now);
        string screen = app.Device.Screen();
        foreach (var stop in run.Skip(1))
        {
            Assert.Contains("[textViewExpectedTime] TextView \"" + stop.ActArr.Value.ToString("HH:mm") + "\"", screen);
            Assert.Contains("[textViewDelay] TextView \"" + DelayText(stop.ArrDelay) + "\"", screen);
        }
        int current = Servers.Rail.Current(run);
        if (current >= 0)
        {
            Assert.Contains(app.Servers.Data.StationName(run[current].Stop.Code) + " [" + run[current].Stop.Code + "]", app.Device.TextOf("statusMessage"));
        }
    }

    [Fact]
    public void LiveStatusShowsTheRunOfTheChosenTrainAndDateAndGpsNamesTheNearestStation()
    {
        app.OpenTile("Live Train Status");
        PickTrain("autocomplete_train", "Howrah Raj");
        Assert.StartsWith("12301 ", app.Device.TextOf("autocomplete_train"));
        app.Device.Tap("getlivestatusbtn");
        app.Device.Wait();
        Assert.Equal("12301 Howrah Rajdhani Express", app.Device.TextOf("TrainName"));
        AssertShowsRun("12301", DateTime.ParseExact(app.Device.TextOf("DateView"), Shown, null));

        // GPS mode near Allahabad names that station.
        app.Device.SetLocation(25.45, 81.83);
        app.Device.Pick("typeSpinner", 1);
        app.Device.Wait();
        Assert.Equal("1km Away from Allahabad Jn", app.Device.TextOf("trainStatus"));

        // Another train, yesterday's run.
        app.Device.Back();
        app.Device.Wait();
        PickTrain("autocomplete_train", "Mumbai");
        app.Device.Tap("getlivestatusbtn");
        app.Device.Wait();
        var yesterday = DateTime.Today.AddDays(-1);
        app.Device.Tap("DateView");
        app.Device.Wait();
        app.Device.Tap(app.Device.TextOf("DateView") == yesterday.ToString(Shown) ? "cancelBtn" : "yesterday");
        app.Device.Wait();
        Assert.Equal("12951 Mumbai Rajdhani", app.Device.TextOf("TrainName"));
        AssertShowsRun("12951", yesterday);

        // A day the Poorva Express (Mon Wed Thu Sun) does not run: the code's "runs on" message.
        app.Device.Back();
        app.Device.Wait();
        PickTrain("autocomplete_train", "Poorva");
        app.Device.Tap("getlivestatusbtn");
        app.Device.Wait();
        var train = app.Servers.Data.Train("12303");
        string[] radios = { "daybeforeYesterday", "yesterday", "today", "tomorrow" };
        int off = Enumerable.Range(0, 4).First(i => !train.RunsOn(DateTime.Today.AddDays(i - 2)));
        app.Device.Tap("DateView");
        app.Device.Wait();
        app.Device.Tap(radios[off]);
        app.Device.Wait();
        Assert.Contains("Train no 12303 runs on mon wed thu sun", app.Device.Toasts);
    }

    [Fact]
    public void RouteShowsEveryStopWithTimesAndRunDaysThenTheMapAndTheRecentList()
    {
        app.OpenTile("Train Route");
        PickTrain("autoComplete", "Tamil");
        app.Device.Tap("searchBtn");
        app.Device.Wait();
        Assert.Equal("12621 Tamil Nadu Express", app.Device.TextOf("rs_train_name"));
        string screen = app.Device.Screen();
        int at = 0;
        foreach (var s in new[] { "\"New Delhi\"", "\"Agra Cantt\"", "\"Gwalior\"", "\"Jhansi Jn\"", "\"Bhopal Jn\"", "\"Nagpur\"", "\"Vijayawada Jn\"", "\"Chennai Central\"" })
        {
            at = screen.IndexOf("[stationNameTextView] TextView " + s, at);
            Assert.True(at >= 0, s + " missing or out of order");
        }
        Assert.Contains("[distanceTextView] TextView \"2182 KM\"", screen);
        Assert.Contains("[schArrival] TextView \"02:45\"", screen);
        Assert.Contains("[schDeparture] TextView \"02:53\"", screen);
        Assert.Contains("[qurterTextView] TextView \"8 m\"", screen);
        Assert.Contains("[weekFri] TextView (background @runsday)", screen);

        // A second train: the Shatabdi does not run on Fridays.
        app.Device.Back();
        app.Device.Wait();
        PickTrain("autoComplete", "Shatabdi");
        app.Device.Tap("searchBtn");
        app.Device.Wait();
        screen = app.Device.Screen();
        Assert.Contains("[rs_train_name] TextView \"12001 Bhopal Shatabdi\"", screen);
        Assert.Contains("[distanceTextView] TextView \"702 KM\"", screen);
        Assert.Contains("[weekFri] TextView (background @not_runsday)", screen);
        Assert.Contains("[weekSat] TextView (background @runsday)", screen);

        app.Device.Menu("action_map");
        app.Device.Wait();
        screen = app.Device.Screen();
        Assert.Equal(5, screen.Split("- marker #").Length - 1);
        Assert.Contains("\"4. Bhopal Jn (BPL)\"", screen);

        app.Device.Back();
        app.Device.Back();
        app.Device.Wait();
        screen = app.Device.Screen();
        Assert.Contains("[popular_source] TextView \"12001 Bhopal Shatabdi\"", screen);
        Assert.Contains("[popular_source] TextView \"12621 Tamil Nadu Express\"", screen);
    }

    [Fact]
    public void RouteByNumberReadsTheBundledTrainAndAnUnknownNumberFails()
    {
        var route = JsonConvert.DeserializeObject<RouteObjects>(Process.Data((int)RequestMode.TrainRoute, "12303"));
        Assert.True(route.Status);
        Assert.Equal("Y,N,Y,Y,N,N,Y,", route.Data.RunsOn);
        Assert.Equal(new[] { "HWH", "MGS", "ALD", "CNB", "NDLS" }, route.Data.RouteListObjectsList.Select(s => s.StationCode));
        var cnb = route.Data.RouteListObjectsList[3];
        Assert.Equal(("21:05", "21:10", "1011"), (cnb.ArrivalTime, cnb.DepartureTime, cnb.Distance));
        Assert.False(JsonConvert.DeserializeObject<RouteObjects>(Process.Data((int)RequestMode.TrainRoute, "99999")).Status);
    }

    [Fact]
    public void GpsStatusMarksTheNearestStationOrSaysTheDeviceIsNotOnTheTrain()
    {
        var saved = NativeHelper.geoLocation;
        try
        {
            NativeHelper.geoLocation = new GeoLocation { Latitude = 25.30, Longitude = 83.10 };
            var near = JsonConvert.DeserializeObject<LiveStatusRunningRoot>(Process.Data((int)RequestMode.HolidayLiveStatusTrain, "12301"));
            Assert.True(near.Status);
            Assert.Equal("3km Away from Mughal Sarai Jn", near.Data.message);
            Assert.Equal(new[] { true, true, true, true, false }, near.Data.route.Select(r => r.arrived));
            Assert.Equal(3, near.Data.route.FindIndex(r => r.current));

            NativeHelper.geoLocation = new GeoLocation { Latitude = 51.5, Longitude = 0.1 };
            var far = JsonConvert.DeserializeObject<GenericFailure>(Process.Data((int)RequestMode.HolidayLiveStatusTrain, "12301"));
            Assert.False(far.Status);
            Assert.Equal("Seems like you are not in the current train.", far.Message);

            NativeHelper.geoLocation = null;
            var unknown = JsonConvert.DeserializeObject<GenericFailure>(Process.Data((int)RequestMode.HolidayLiveStatusTrain, "12301"));
            Assert.Equal((false, "GeoLocation is not available."), (unknown.Status, unknown.Message));
        }
        finally
        {
            NativeHelper.geoLocation = saved;
        }
    }
}
