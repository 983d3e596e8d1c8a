using Newtonsoft.Json;
using RailApp.Droid;
using RailApp.Droid.Fragments.FareEnquiry;
using RailApp.Helpers;
using RailApp.Services;

namespace RailApp.Tests;

/// <summary>Fare enquiry (calendar, detail, history) and booking with saved passengers, through the screens.</summary>
[Collection("app")]
public class FareBookingTests
{
    readonly AppFixture app;
    public FareBookingTests(AppFixture app) { this.app = app; }

    const string FareLink = "http://www.raillinks.example/hotfoot/indian-railway-selrovex-fare-enquiry.html";

    /// <summary>Trains between NDLS and HWH, then the fare grid of the first train (12301, 1A 2A 3A).</summary>
    void OpenFareCalendar()
    {
        var d = app.Device;
        app.OpenTile("Trains Between Stations");
        d.Tap("edFROM_NAME"); d.Wait();
        d.Pick("popularList", 0); d.Wait();
        d.Tap("edTO_NAME"); d.Wait();
        d.Pick("popularList", 1); d.Wait();
        d.Tap("btnSEARCH_TRAIN"); d.Wait();
        Assert.Contains("12301  Howrah Rajdhani Express", d.Screen());
        d.Tap("fareEnquiryContaine"); d.Wait();
        string screen = d.Screen();
        Assert.Contains("title \"12301 Howrah Rajdhani Express\"", screen);
        Assert.Contains("items \"Adult (30)\" | \"Senior citizen (65)\" | \"Child (8)\"", screen);
    }

    static List<string> FareLines(string screen) => screen.Split('\n')
        .Where(l => l.Contains("[fareDetailedLeftPart]") || l.Contains("[fareDetailedRightPart]") || l.Contains("[fareEnquiryDetailed"))
        .Select(l => l.Trim()).ToList();

    [Fact]
    public void ClassTapShowsTheComputedFareAndTheLookupIsInTheHistory()
    {
        var d = app.Device;
        OpenFareCalendar();
        d.Tap("status_view1"); d.Wait();   // General quota, 1A, adult
        string screen = d.Screen();
        Assert.Contains("title \"Fare Details\"", screen);
        // 1451 km × 4.10 = 5949, + 60 reservation + 75 superfast + 350 catering + 5% GST 304 = 6738, rounded up to 6740.
        Assert.Equal(new[] { "[fareEnquiryDetailedSourceTextView] TextView \"NDLS\"", "[fareEnquiryDetailedDestinationTextView] TextView \"HWH\"",
            "[fareEnquiryDetailedDistanceTextView] TextView \"1451 kms\"", "[fareEnquiryDetailedQuotaTextView] TextView \"GENERAL - 1A\"",
            "[fareEnquiryDetailedAmtTextView] TextView \"6740\"",
            "[fareDetailedLeftPart] TextView \"Base Fare\"", "[fareDetailedRightPart] TextView \"5949\"",
            "[fareDetailedLeftPart] TextView \"Reservation Charge\"", "[fareDetailedRightPart] TextView \"60\"",
            "[fareDetailedLeftPart] TextView \"Superfast Charge\"", "[fareDetailedRightPart] TextView \"75\"",
            "[fareDetailedLeftPart] TextView \"Catering Charge\"", "[fareDetailedRightPart] TextView \"350\"",
            "[fareDetailedLeftPart] TextView \"GST\"", "[fareDetailedRightPart] TextView \"304\"",
            "[fareDetailedLeftPart] TextView \"Total Fare\"", "[fareDetailedRightPart] TextView \"6740\"" }, FareLines(screen));

        // Senior citizen, 3A: 2467 less 40% = 1481, + 40 + 45 + 250 + GST 78 = 1894 → 1895.
        d.Back(); d.Wait();
        d.Pick("age_spinner", 1); d.Wait();
        d.Tap("status_view3"); d.Wait();
        var senior = FareLines(d.Screen());
        Assert.Contains("[fareEnquiryDetailedQuotaTextView] TextView \"GENERAL - 3A\"", senior);
        Assert.Contains("[fareDetailedRightPart] TextView \"1481\"", senior);
        Assert.Contains("[fareDetailedRightPart] TextView \"40%\"", senior);
        Assert.Equal("[fareDetailedRightPart] TextView \"1895\"", senior.Last());

        // The fare enquiry (deep link 7) holds both lookups in its history; a row opens its detail.
        app.Home();
        d.Open(FareLink); d.Wait();
        d.Pick("tabs", 1); d.Wait();
        screen = d.Screen();
        Assert.Contains("[historyTotalAmtTextView] TextView \"1895\"", screen);
        Assert.Contains("[historyTotalAmtTextView] TextView \"6740\"", screen);
        d.Tap("cardViewId"); d.Wait();
        screen = d.Screen();
        Assert.Contains("title \"Fare Details\"", screen);
        Assert.Contains("[fareEnquiryDetailedQuotaTextView] TextView \"GENERAL - 3A\"", screen);
        Assert.Equal("[fareDetailedRightPart] TextView \"1895\"", FareLines(screen).Last());
    }

    [Fact]
    public void AClassTheTrainLacksShowsNoFareAndOpensNoDetail()
    {
        // As the seat history opens the fare grid: the train with the classes of a saved record (here one the train lacks).
        app.Home();
        var train = new SearchTrainData { TrainNumber = "12301", TrainName = "Howrah Rajdhani Express", SourceStationCode = "NDLS", DestinationStationCode = "HWH",
            RunsOn = "Y,Y,Y,Y,Y,Y,Y", TrainAvailableClasses = "1A,SL,", ClassList = new List<SearchTrainClassList> { new() { TrainAvailableClasses = "1A" }, new() { TrainAvailableClasses = "SL" } } };
        var bundle = new Android.OS.Bundle();
        bundle.PutString("findTrainResultTrainListObject", JsonConvert.SerializeObject(train));
        MainActivity.Current.RunOnUiThread(() => MainActivity.bringFragment(MainActivity.Current, FareEnquiryCalendar.newInstance(bundle), true));
        app.Device.Wait();
        app.Device.Tap("status_view4"); app.Device.Wait();   // SL, General quota
        string screen = app.Device.Screen();
        Assert.DoesNotContain("Fare Details", screen);
        Assert.Equal("₹N/A", app.Device.TextOf("txt_indicator_4"));
    }

    [Fact]
    public void FareHistoryRowsAreDeletedOneByOneOrAllTogether()
    {
        var cache = JsonConvert.DeserializeObject<List<FareResponse>>(Process.Data((int)RequestMode.InsertFareCache,
            JsonConvert.SerializeObject(new FareStatus { TrainNumber = "12621", Quota = "GN", Source = "NDLS", Destination = "MAS", age = "30" })));
        string fare = Process.Data((int)RequestMode.GetAndUpdateFare, JsonConvert.SerializeObject(new FareEnquiryData
        { FareDataId = cache[0].Id, train_no = "12621", quota = "GN", from_station = "NDLS", to_station = "MAS", age = "30", day = "1", month = "1", year = "2027", classes = "SL", coach = "2A,3A,SL,", conc = "ZZZZZZ", runsday = "Y,Y,Y,Y,Y,Y,Y" }));
        var disp = JsonConvert.DeserializeObject<FindFareRoot>(fare).DataDisp;
        Assert.Equal("Total Fare", JsonConvert.DeserializeObject<FareRootObject>(disp.fare).Data.List.Last().LeftPart);
        var rows = JsonConvert.DeserializeObject<List<FareEnquiryHistroy>>(Process.Data((int)RailApp.Services.Enums.FUNCTION_ID.FETCH_FARE_ENQUIRY_RECORDS, ""));
        var row = rows.First(r => r.data.Contains("12621"));
        Process.Data((int)RailApp.Services.Enums.FUNCTION_ID.DELETE_ROW_FARE_ENQUIRY_RECORD, row.Id.ToString());
        string after = Process.Data((int)RailApp.Services.Enums.FUNCTION_ID.FETCH_FARE_ENQUIRY_RECORDS, "");
        Assert.DoesNotContain("\"Id\":" + row.Id + ",", after);
        Process.Data((int)RailApp.Services.Enums.FUNCTION_ID.DELETE_FARE_ENQUIRY_RECORDS, "");
        Assert.Equal("\"No records available.\"", Process.Data((int)RailApp.Services.Enums.FUNCTION_ID.FETCH_FARE_ENQUIRY_RECORDS, ""));
    }

    [Fact]
    public void BookFromAFareGoesThroughLoginAndPassengersToTheBookingPageWithTheirDataInjected()
    {
        var d = app.Device;
        foreach (var p in JsonConvert.DeserializeObject<List<PassengerInfo>>(Process.Data((int)RequestMode.FetchPassenger, "")))
            Process.Data((int)RequestMode.DeletePassenger, p.Id.ToString());
        OpenFareCalendar();
        d.Tap("status_view2"); d.Wait();
        d.Tap("bookNow"); d.Wait();
        Assert.Contains("title \"Booking Login\"", d.Screen());
        d.Type("bookLoginUserName", "railuser1");
        d.Type("bookLoginPassword", "secret9");
        d.Tap("bookLoginContinue"); d.Wait();
        Assert.Contains("title \"Passengers\"", d.Screen());

        d.Tap("btnCreate"); d.Wait();
        d.Tap("continueButton"); d.Wait();
        Assert.Contains("toast: Please enter a valid name", d.Screen());
        d.Type("passname", "Asha Rao"); d.Type("passage", "34"); d.Tap("radioFemale"); d.Pick("selectBerth", 1);
        d.Tap("continueButton"); d.Wait();
        d.Tap("btnCreate"); d.Wait();
        d.Type("passname", "Vikram Rao"); d.Type("passage", "66"); d.Tap("radioMale");
        d.Tap("continueButton"); d.Wait();
        string screen = d.Screen();
        Assert.Contains("[pass_name] TextView \"Asha Rao\"", screen);
        Assert.Contains("[pass_details] TextView \"34, Female, Lower\"", screen);
        Assert.Contains("[pass_name] TextView \"Vikram Rao\"", screen);

        d.Tap("edit_passenger#1"); d.Wait();
        Assert.Equal("Vikram Rao", d.TextOf("passname"));
        d.Type("passname", "Vikram S Rao");
        d.Tap("continueButton"); d.Wait();
        Assert.Contains("[pass_name] TextView \"Vikram S Rao\"", d.Screen());

        d.Tap("selected"); d.Tap("selected#1"); d.Wait();
        d.Tap("delete_passenger"); d.Wait();
        d.Tap("Delete"); d.Wait();
        screen = d.Screen();
        Assert.Contains("RecyclerView (1 items)", screen);
        Assert.DoesNotContain("Asha Rao", screen);
        Assert.Contains("[pass_name] TextView \"Vikram S Rao\"", screen);

        int before = d.WebLoads.Count;
        d.Tap("btnProceed"); d.Wait();
        Assert.Contains("[webView] WebView (url https://www.selrovex.co.in/nget/train-search)", d.Screen());
        d.Navigate("webView", "https://www.selrovex.co.in/nget/loginHome.jsf"); d.Wait();
        d.Navigate("webView", "https://www.selrovex.co.in/nget/trainbetweenstns.jsf"); d.Wait();
        var scripts = d.WebLoads.Skip(before).Where(l => l.StartsWith("[webView] js ")).ToList();
        Assert.Equal(2, scripts.Count);
        Assert.Contains("user_id.value = \"railuser1\";password.value =\"secret9\";", scripts[0]);
        Assert.Contains("userName0.value= \"Vikram S Rao\"", scripts[1]);
        Assert.Contains("userAge0.value= \"66\"", scripts[1]);
        Assert.DoesNotContain("Asha", scripts[1]);
        // Vikram (66) was saved without a tap on the senior toggle; the edit form shows it ticked and saves the concession.
        Assert.Contains("userConcession0.checked=true", scripts[1]);
        // Another site's page with "home" in its address gets no stored login.
        d.Navigate("webView", "https://www.google.com/search?q=home"); d.Wait();
        Assert.Equal(2, d.WebLoads.Skip(before).Count(l => l.StartsWith("[webView] js ")));
    }

    [Fact]
    public void ABlankBookingUserNameRemovesTheStoredLogin()
    {
        Process.Data((int)RequestMode.SaveUser, JsonConvert.SerializeObject(new UserInfo { UserName = "someone", Password = "pw" }));
        Assert.Equal("someone", JsonConvert.DeserializeObject<UserInfo>(Process.Data((int)RequestMode.FetchUser, "")).UserName);
        Process.Data((int)RequestMode.SaveUser, JsonConvert.SerializeObject(new UserInfo { UserName = "", Password = "" }));
        Assert.Equal("", Process.Data((int)RequestMode.FetchUser, ""));
    }
}
