using Android.Support.V7.Widget;
using Android.Widget;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RailApp.Helpers;
using RailApp.Services;
using Servers;

namespace RailApp.Tests;

/// <summary>Trains between two stations and a train's seat availability, through the screens,
/// then the train_seat and seat-calendar rules they rest on.</summary>
[Collection("app")]
public class FindTrainSeatTests
{
    readonly AppFixture app;
    readonly Rail rail;
    public FindTrainSeatTests(AppFixture app) { this.app = app; rail = new Rail(app.Servers.Data); }

    AndroidStandIn.Device D => app.Device;

    // Popular stations in the picker: 0 NDLS, 1 HWH, 2 BCT, 5 BPL.
    void SearchBetween(int from, int to)
    {
        // Each station field opens the picker, and Pick chooses by index in its popular list; the
        // note above names the indexes used.
        D.Tap("edFROM_NAME"); D.Pick("popularList", from);
        D.Tap("edTO_NAME"); D.Pick("popularList", to);
        D.Tap("btnSEARCH_TRAIN"); D.Wait();
    }

    int Count(string recycler) => ((RecyclerView)D.Find(recycler)).GetAdapter().ItemCount;

    // The calendar row of a date: its date label and one class cell's status.
    (DateTime date, string status) Row(int row, string cls)
    {
        var item = ((RecyclerView)D.Find("seat_availability_list")).FindViewHolderForAdapterPosition(row).ItemView;
        string date = ((TextView)item.FindViewById(RailApp.Droid.Resource.Id.seataval_txview_table_date)).Text;
        // The class cell's view id is looked up by reflection on Resource.Id from the lower-case
        // class name. For example, "2a" finds seataval_txview_status_2a.
        int id = (int)typeof(RailApp.Droid.Resource.Id).GetField("seataval_txview_status_" + cls).GetValue(null);
        // The label has four characters before its "dd/MM" part and shows no year, so the current
        // year is appended. A date that then falls before today is moved to next year, which keeps
        // a January row read in December in the future.
        var d = DateTime.ParseExact(date.Substring(4) + "/" + DateTime.Today.Year, "dd/MM/yyyy", null);
        return (d < DateTime.Today ? d.AddYears(1) : d, ((TextView)item.FindViewById(id)).Text);
    }

    // The stand-in's status as the calendar cell shows it ("AVAILABLE-0004" -> "AVL-0004", "GNWL 3/WL 2" -> "WL 2").
    string Expected(string cls, string quota, DateTime date)
    {
        string s = rail.SeatStatus(app.Servers.Data.Train("12621"), "NDLS", cls, quota, date);
        // Keeps the text after the first slash. With no slash, IndexOf gives -1 and the whole
        // string is kept. The 10-character "AVAILABLE-" prefix is then swapped for "AVL-".
        s = s.Substring(s.IndexOf('/') + 1);
        return s.StartsWith("AVAILABLE-") ? "AVL-" + s.Substring(10) : s;
    }

    [Fact]
    public void TrainsBetweenStationsListTheirTimesRunDaysFaresAndFilterHistoryAndTrainNumber()
    {
        app.OpenTile("Trains Between Stations");
        // Index 0 to index 5 searches NDLS to BPL.
        SearchBetween(0, 5);
        string s = D.Screen();
        Assert.Contains("[sourceDestination] TextView \"NDLS->BPL\"", s);
        Assert.Contains("\"12001  Bhopal Shatabdi\"", s);
        Assert.Contains("\"06:00  New Delhi\"", s);
        Assert.Contains("\"14:40  Bhopal Jn\"", s);
        Assert.Contains("[weekFri] TextView \"F\" (background @textview_background_stroke)", s);
        Assert.Contains("\"21:05  New Delhi\"", s);
        Assert.Contains("[Pantry] TextView \"Pantry\"", s);
        // Each fare is computed by FareTotal for that train and class over NDLS-BPL and must
        // appear after the rupee sign.
        foreach (var (no, cls) in new[] { ("12001", "CC"), ("12001", "EC"), ("12621", "SL") })
            Assert.Contains("[fareText] TextView \"₹" + rail.FareTotal(app.Servers.Data.Train(no), "NDLS", "BPL", cls) + "\"", s);

        // The CC class filter leaves only 12001, because 12621 is checked for SL.
        D.Menu("Filter"); D.Tap("CC"); D.Menu("applyOption"); D.Wait();
        s = D.Screen();
        Assert.Contains("\"1 Results\"", s);
        Assert.Contains("12001  Bhopal Shatabdi", s);
        Assert.DoesNotContain("12621  Tamil Nadu Express", s);
        // Days or classes chosen after a reset are applied.
        D.Menu("Filter"); D.Wait(); D.Menu("resetOption"); D.Tap("Yes"); D.Tap("SL"); D.Menu("applyOption"); D.Wait();
        s = D.Screen();
        Assert.Contains("\"1 Results\"", s);
        Assert.Contains("12621  Tamil Nadu Express", s);

        D.Back(); D.Wait();
        SearchBetween(0, 1);
        s = D.Screen();
        Assert.Contains("\"12301  Howrah Rajdhani Express\"", s);
        Assert.DoesNotContain("Bhopal Shatabdi", s);
        D.Back(); D.Wait();
        SearchBetween(0, 2);
        // No train serves NDLS to BCT, so the search ends in this toast instead of a list.
        Assert.Contains("toast: Sorry! We can't seem to find trains between NDLS and BCT", D.Screen());

        // Tab 1 is the search history; its card shows HWH from the search just made, and tapping
        // the card repeats that search.
        D.Pick("tabs", 1); D.Wait();
        int saved = Count("recyclerView_findTrainHistory");
        Assert.Equal("Howrah Jn-HWH", D.TextOf("textView_To"));
        D.Tap("card_find_train_history"); D.Wait();
        Assert.Contains("\"12301  Howrah Rajdhani Express\"", D.Screen());
        D.Back(); D.Wait(); D.Pick("tabs", 1); D.Wait();
        D.Tap("imageButton_Delete"); D.Tap("OK"); D.Wait();
        Assert.Equal(saved - 1, Count("recyclerView_findTrainHistory"));
        // Deleting one entry must shorten both the shown list and the stored list that
        // FetchSearchTrain returns.
        Assert.Equal(saved - 1, JsonConvert.DeserializeObject<JArray>(Process.Data((int)RequestMode.FetchSearchTrain, "")).Count);

        D.Pick("tabs", 0);
        // Typing "1295" and taking the first suggestion selects 12951, whose run the screen gives
        // as BCT->NDLS.
        D.Tap("edTO_TrainNumber"); D.Type("searchView", "1295"); D.Wait(); D.Pick("suggestionLst", 0);
        D.Tap("btnSEARCH_TRAIN_NUMBER"); D.Wait();
        s = D.Screen();
        Assert.Contains("\"12951  Mumbai Rajdhani\"", s);
        Assert.Contains("\"BCT->NDLS\"", s);
    }

    [Fact]
    public void SeatAvailabilityShowsTheStatusPerDateByClassAndQuotaCachesItAndKeepsHistory()
    {
        app.OpenTile("Trains Between Stations");
        SearchBetween(0, 5);
        // Opens the seat availability of 12621, the second result, as the title check confirms.
        D.Tap("findOptions#1"); D.Pick("recyclerView", 0); D.Wait();
        Assert.Contains("title \"12621 Tamil Nadu Express\"", D.Screen());

        // One tap on row 4's 2A cell is enough for rows 4 and 5 to show statuses, each matching
        // the model's general-quota status for its date.
        D.Tap("seataval_layout_table_2a#4"); D.Wait();
        var (day, shown) = Row(4, "2a");
        Assert.Equal(Expected("2A", "GN", day), shown);
        Assert.Equal(Expected("2A", "GN", day.AddDays(1)), Row(5, "2a").status);
        D.Tap("seataval_layout_table_3a#6"); D.Wait();
        Assert.Equal(Expected("3A", "GN", Row(6, "3a").date), Row(6, "3a").status);

        // Quota index 1 is compared against "TQ". Row 5 lies beyond that quota's booking window
        // and yields the toast instead of a status.
        D.Pick("stationQuota", 1); D.Wait();
        D.Tap("seataval_layout_table_sl#1"); D.Wait();
        Assert.Equal(Expected("SL", "TQ", Row(1, "sl").date), Row(1, "sl").status);
        D.Tap("seataval_layout_table_sl#5"); D.Wait();
        Assert.Contains("toast: date outside tatkal arp", D.Screen());

        // The accavl request count taken before leaving must be unchanged after reopening the
        // train. Together with the same row 4 status, this shows the reopened screen reads the
        // stored calendar.
        int requests = app.Servers.Log.Count(l => l.Contains("accavl"));
        D.Back(); D.Wait();
        D.Tap("getAvailabilityContaine#1"); D.Wait();
        Assert.Equal(shown, Row(4, "2a").status);
        Assert.Equal(requests, app.Servers.Log.Count(l => l.Contains("accavl")));

        // Opening this site link shows the seat-availability history on tab 1, where the train and
        // class just checked head the list.
        D.Open("http://www.raillinks.example/hotfoot/indian-railway-selrovex-seat-availability.html"); D.Wait();
        D.Pick("tabs", 1); D.Wait();
        string s = D.Screen();
        Assert.Contains("[pnrNoTextView] TextView \"12621 TAMIL NADU EXPRESS\"", s);
        Assert.Contains("[classTextView] TextView \"Class - 2A\"", s);
        int saved = Count("find_train_list1");
        D.Tap("buttonDelete"); D.Tap("Yes"); D.Wait();
        Assert.Equal(saved - 1, Count("find_train_list1"));
    }

    [Fact]
    public void TrainSeatGivesEachClassTheSeatHostsStatusAndTheFare()
    {
        // TrainOpt lists trains separated by "~". Each entry is number_from_to_day_month_classes
        // with its classes joined by "^": 12621 with 2A and SL, and 12001 with CC.
        string reply = Process.Data((int)RequestMode.TrainSeat, JsonConvert.SerializeObject(new TrainSeatData { Source = "NDLS", Destination = "BPL", TrainOpt = "12621_NDLS_BPL_18_1_2A^SL~12001_NDLS_BPL_18_1_CC~" }));
        var data = JObject.Parse(reply)["Data"];
        var date = Rail.DateFor("18", "1");
        foreach (var (no, cls) in new[] { ("12621", "2A"), ("12621", "SL"), ("12001", "CC") })
        {
            var seat = data.First(t => (string)t["TrainNumber"] == no)["TrainSeat"].First(c => (string)c["Class"] == cls);
            string raw = rail.SeatStatus(app.Servers.Data.Train(no), "NDLS", cls, "GN", date, true);
            // The reply cuts the 9-character "AVAILABLE" prefix, so "AVAILABLE-0004" becomes
            // "-0004"; other statuses pass unchanged.
            Assert.Equal(raw.StartsWith("AVAILABLE") ? raw.Substring(9) : raw, (string)seat["Seat"]);
            Assert.Equal(rail.FareTotal(app.Servers.Data.Train(no), "NDLS", "BPL", cls).ToString(), (string)seat["Fare"]);
        }
    }

    [Fact]
    public void TheSeatCalendarIsStoredPerTrainQuotaAndStationsAndOutsideTheWindowGivesTheSitesMessage()
    {
        var day = DateTime.Today.AddDays(8);
        // Ask sends a 12621 NDLS-BPL SL enquiry for date d with unpadded day, month and year
        // strings. The test uses mode 246 to fetch and mode 247 to read what was stored.
        string Ask(int mode, string quota, DateTime d) => Process.Data(mode, JsonConvert.SerializeObject(new FareEnquiryData
        { train_no = "12621", quota = quota, from_station = "NDLS", to_station = "BPL", classes = "SL", day = d.Day + "", month = d.Month + "", year = d.Year + "" }));
        var fetched = JsonConvert.DeserializeObject<List<SeatStatus>>(Ask(246, "LD", day));
        // The fetched calendar holds 120 dates beginning today, keyed in "d-M-yyyy" form.
        Assert.Equal(120, fetched.Count);
        Assert.Equal(DateTime.Today.ToString("d-M-yyyy"), fetched[0].Date);
        string status = fetched.First(x => x.Date == day.ToString("d-M-yyyy")).StatusSL;
        Assert.Equal(rail.SeatStatus(app.Servers.Data.Train("12621"), "NDLS", "SL", "LD", day), status);
        var cached = JsonConvert.DeserializeObject<List<SeatStatus>>(Ask(247, "LD", day));
        Assert.Equal(status, cached.First(x => x.Date == day.ToString("d-M-yyyy")).StatusSL);
        // Nothing was fetched for quota SS, so every stored entry reads "N/A". This shows entries
        // are kept apart by quota.
        Assert.All(JsonConvert.DeserializeObject<List<SeatStatus>>(Ask(247, "SS", day)), x => Assert.Equal("N/A", x.StatusSL));
        // Eight days ahead is outside the tatkal window, so the reply carries the site's message
        // rather than a calendar.
        Assert.Contains("date outside tatkal arp", Ask(246, "TQ", day));
    }
}
