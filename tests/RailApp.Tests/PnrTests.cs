using Newtonsoft.Json;
using RailApp.Helpers;
using RailApp.Services;

namespace RailApp.Tests;

/// <summary>
/// PNR status and the saved-PNR card actions through the screens, then the rules they rest on:
/// the flushed-PNR reply, a past trip's reminder, deleting a reminder and Process.Data 10/11/15.
/// </summary>
[Collection("app")]
public class PnrTests
{
    readonly AppFixture app;
    public PnrTests(AppFixture app) { this.app = app; }

    void Check(string pnr)
    {
        app.Device.Type("pnr_et", pnr);
        app.Device.Tap("btnsearchPnrBtnAA");
        app.Device.Wait();
    }

    /// <summary>Back to the PNR screen's first tab (PNRMain).</summary>
    void OpenPnr()
    {
        app.OpenTile("PNR Status");
        Assert.NotNull(app.Device.Find("pnr_et"));
    }

    /// <summary>The card shows what the stand-in's booking page holds for that PNR: train, journey, class, each passenger.</summary>
    void AssertCard(string screen, string pnr, string className)
    {
        var booking = app.Servers.Data.Booking(pnr);
        var train = app.Servers.Data.Train(booking.Train);
        var date = Servers.DataSet.Today.AddDays(booking.DayOffset);
        Assert.Contains("[pnr_name] TextView \"" + pnr + "\"", screen);
        Assert.Contains("[txtName] TextView \"" + train.No + " " + train.Name.ToUpperInvariant() + "\"", screen);
        Assert.Contains("[txtsrc_code] TextView \"(" + booking.Boarding + ")\"", screen);
        Assert.Contains("[txtdestination_code] TextView \"(" + booking.To + ")\"", screen);
        Assert.Contains("[txtsrc] TextView \"" + app.Servers.Data.StationName(booking.Boarding) + "\"", screen);
        Assert.Contains("[Downloadfromdateinfo] TextView \"" + date.ToString("dd MMM yyyy") + " " + train.StopAt(booking.Boarding).Dep, screen);
        Assert.Contains("[sourceplatformNo] TextView \"Platform " + train.StopAt(booking.Boarding).Platform + "\"", screen);
        Assert.Contains("[TxtTrainClass] TextView \"" + className + "\"", screen);
        foreach (var p in new Servers.Rail(app.Servers.Data).PnrStatus(booking))
        {
            Assert.Contains("[typeCurrent] TextView \"" + p.Booking.Replace(" , ", ",") + "\"\n", screen.Replace("\r", ""));
            Assert.Contains("[stausCurrent] TextView \"" + p.Current + "\"", screen);
        }
    }

    [Fact]
    public void TwoPnrsShowTheirStatusAreKeptInHistoryOneIsDeletedAndAReminderNotifies()
    {
        OpenPnr();
        Check("24567890");
        Assert.Contains("toast: Please enter a valid 10 digit PNR number", app.Device.Screen());
        Assert.NotNull(app.Device.Find("pnr_et"));

        int logged = app.Servers.Log.Count;
        Check("2456789012");
        AssertCard(app.Device.Screen(), "2456789012", "Third AC");
        // The booking page (GetUrls "PnrUrl") is fetched and handed to the backend's mode=pnrstatus.
        var requests = app.Servers.Log.Skip(logged).ToList();
        Assert.Contains("POST http://www.indianrail.gov.in/cgi_bin/inet_pnstat_cgi.cgi", requests);
        Assert.Contains("POST http://api.raillinks.example/api/rail3x/", requests);
        app.Device.Back();
        app.Device.Wait();
        Check("4123456789");
        AssertCard(app.Device.Screen(), "4123456789", "Sleeper");

        // Journey reminder one day before boarding: listed, then its notification opens the saved PNRs.
        app.Device.Tap("alarmLayout");
        app.Device.Wait();
        app.Device.Pick("dynamicList", 6);
        app.Device.Wait();
        Assert.Equal("PNR # 4123456789", app.Device.TextOf("pnrnumber"));
        var boarding = DateTime.ParseExact(app.Device.TextOf("fromDateTime"), "dd-MM-yyyy HH:mm", null);
        Assert.Equal(boarding.AddDays(-1).ToString("ddd dd MMM yyyy HH:mm"), app.Device.TextOf("alarmTime"));
        int posted = app.Device.Notifications.Count;
        app.Device.RunAlarms();
        app.Device.Wait();
        var notification = app.Device.Notifications.Skip(posted).Single(n => n.ToString().StartsWith("4123456789 - 12621 "));
        Assert.Contains("Alarm for journey starting from NDLS to MAS", notification.ToString());
        app.Device.OpenNotification(app.Device.Notifications.ToList().IndexOf(notification));
        app.Device.Wait();
        string history = app.Device.Screen();
        Assert.Contains("tabs [pnr status] [*history*]", history);
        AssertCard(history, "2456789012", "Third AC");
        AssertCard(history, "4123456789", "Sleeper");

        // Delete the first trip: only the second stays, in the list and in the saved PNRs.
        var list = (Android.Support.V7.Widget.RecyclerView)app.Device.Find("recycler_view");
        int index = Enumerable.Range(0, list.GetAdapter().ItemCount).First(i => ((Android.Widget.TextView)list.FindViewHolderForAdapterPosition(i).ItemView.FindViewById(RailApp.Droid.Resource.Id.pnr_name)).Text == "2456789012");
        app.Device.Tap("second_trip_parent#" + index);
        app.Device.Tap("OK");
        app.Device.Wait();
        history = app.Device.Screen();
        Assert.DoesNotContain("\"2456789012\"", history);
        AssertCard(history, "4123456789", "Sleeper");
        Assert.DoesNotContain("\"2456789012\"", Process.Data((int)RequestMode.FetchPnr, ""));
        Assert.Contains(app.Servers.Log, l => l.StartsWith("POST http://api.raillinks.example/api/rail3x/deletepnr"));
    }

    [Fact]
    public void AFlushedPnrShowsTheServersMessageAndAPastTripsReminderHasExpired()
    {
        OpenPnr();
        Check("9999999999");
        Assert.Contains("toast: FLUSHED PNR / PNR NOT YET GENERATED", app.Device.Screen());
        Assert.NotNull(app.Device.Find("pnr_et"));
        var reply = JsonConvert.DeserializeObject<pnrRootObject>(Process.Data((int)RequestMode.Pnr, "9999999999"));
        Assert.True(reply.Status);
        Assert.Null(reply.Data);

        // 8209876543 boarded two days ago: it is a previous trip and no reminder can be set.
        Check("8209876543");
        app.Device.Tap("alarmLayout");
        app.Device.Wait();
        Assert.Contains("message \"This alarm time has already passed.\"", app.Device.Screen());
        app.Device.Tap("OK");
        app.Device.Back();
        app.Device.Wait();
        app.Device.Pick("tab_layout", 1);
        app.Device.Wait();
        string history = app.Device.Screen();
        Assert.Contains("[tv_pnr_pre_up] TextView \"Previous Trips\"", history);
        Assert.True(history.IndexOf("\"8209876543\"") > history.IndexOf("\"Previous Trips\""));
    }

    [Fact]
    public void ADeletedReminderIsCancelledAndLeavesTheList()
    {
        OpenPnr();
        Check("2301122334");
        app.Device.Tap("alarmLayout");
        app.Device.Wait();
        int pending = app.Device.Alarms.Count;
        app.Device.Pick("dynamicList", 3);
        app.Device.Wait();
        Assert.Equal(pending + 1, app.Device.Alarms.Count);
        var saved = JsonConvert.DeserializeObject<List<alarm>>(Process.Data((int)RequestMode.LoadAlarm, ""));
        Assert.Contains(saved, a => a.alarmpnr == "2301122334");
        var list = (Android.Support.V7.Widget.RecyclerView)app.Device.Find("alarmRecyclerView");
        int index = Enumerable.Range(0, list.GetAdapter().ItemCount).First(i => ((Android.Widget.TextView)list.FindViewHolderForAdapterPosition(i).ItemView.FindViewById(RailApp.Droid.Resource.Id.pnrnumber)).Text == "PNR # 2301122334");
        app.Device.Tap("deleteBtn#" + index);
        app.Device.Tap("Yes");
        app.Device.Wait();
        Assert.DoesNotContain("PNR # 2301122334", app.Device.Screen());
        Assert.Equal(pending, app.Device.Alarms.Count);
        Assert.DoesNotContain("2301122334", Process.Data((int)RequestMode.LoadAlarm, ""));
    }
}
