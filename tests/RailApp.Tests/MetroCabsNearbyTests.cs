using Newtonsoft.Json;
using RailApp.Helpers;
using RailApp.Services;

namespace RailApp.Tests;

/// <summary>Metro route and fare, cabs near the device or a station, and places and photos near the device.</summary>
[Collection("app")]
public class MetroCabsNearbyTests
{
    readonly AppFixture app;
    AndroidStandIn.Device D => app.Device;
    public MetroCabsNearbyTests(AppFixture app) { this.app = app; }

    // New Delhi railway station.
    const double Lat = 28.6430, Lon = 77.2190;

    void Do(Action act) { act(); D.Wait(); }

    /// <summary>From home with the device at New Delhi, opens a shell tab, runs the job, then goes back to the home tab.</summary>
    void OnTab(int tab, Action job)
    {
        app.Home();
        Do(() => D.SetLocation(Lat, Lon));
        Do(() => D.Pick("tabLayout", tab));
        try { job(); }
        finally
        {
            for (int i = 0; i < 8 && D.Find("drawerLayout") == null; i++) Do(() => D.Back());
            Do(() => D.Pick("tabLayout", 0));
        }
    }

    List<string> Rows(string recycler, int textId)
    {
        var list = (Android.Support.V7.Widget.RecyclerView)D.Find(recycler);
        return Enumerable.Range(0, list.GetAdapter().ItemCount)
            .Select(i => ((Android.Widget.TextView)list.FindViewHolderForAdapterPosition(i).ItemView.FindViewById(textId)).Text).ToList();
    }

    void PickMetroStation(string field, string name)
    {
        Do(() => D.Tap(field));
        var all = (Android.Widget.ListView)D.Find("lst_all");
        int index = Enumerable.Range(0, all.Adapter.Count).First(i => all.Adapter.GetItem(i).ToString() == name);
        Do(() => D.Pick("lst_all", index));
    }

    void SearchMetro(string from, string to)
    {
        PickMetroStation("from_station", from);
        PickMetroStation("to_station", to);
        Do(() => D.Tap("btn_search"));
    }

    [Fact]
    public void MetroShowsStopsTimeFareAndInterchangesKeepsEachCitysHistoryAndRefusesOneStationAsBothEnds()
    {
        OnTab(1, () =>
        {
            Do(() => D.Pick("recyclerview_list", 0));
            Assert.Contains("title \"Delhi Metro\"", D.Screen());
            SearchMetro("Samaypur Badli", "INA");
            Assert.Equal(new[] { "Samaypur Badli", "Jahangirpuri", "Azadpur", "Vishwavidyalaya", "Kashmere Gate", "Chandni Chowk", "New Delhi", "Rajiv Chowk", "Central Secretariat", "INA" },
                Rows("stationDetail_Listview", Droid.Resource.Id.stationNameTextView));
            Assert.Equal(("50", "22.5", "9"), (D.TextOf("text_rupee"), D.TextOf("text_min"), D.TextOf("text_Station")));
            Assert.Null(D.Find("text_interChnage"));
            Do(() => D.Back());

            SearchMetro("Samaypur Badli", "Lajpat Nagar");
            Assert.Equal("1", D.TextOf("text_interChnage"));
            var towards = Rows("stationDetail_Listview", Droid.Resource.Id.towardsstation);
            Assert.Equal("Towards Badarpur Border", towards[Rows("stationDetail_Listview", Droid.Resource.Id.stationNameTextView).IndexOf("Kashmere Gate")]);
            Assert.Equal(("60", "7"), (D.TextOf("text_rupee"), D.TextOf("text_Station")));
            Do(() => D.Back());
            Do(() => D.Back());

            Do(() => D.Pick("recyclerview_list", 1));
            Assert.Contains("title \"Mumbai Metro\"", D.Screen());
            SearchMetro("Versova", "Dahisar East");
            Assert.Equal(("40", "1"), (D.TextOf("text_rupee"), D.TextOf("text_interChnage")));
            Do(() => D.Back());
            Do(() => D.Pick("tabLayout", 2));
            Assert.Equal(new[] { "Versova" }, Rows("metro_history_recyclerview", Droid.Resource.Id.from_textview));
            Assert.Equal(new[] { "Dahisar East" }, Rows("metro_history_recyclerview", Droid.Resource.Id.to_textview));
            Do(() => D.Tap("delete_Button"));
            Do(() => D.Tap("Yes"));
            Assert.Contains("[metro_history_recyclerview] RecyclerView (0 items)", D.Screen());
            Assert.Empty(Database.GetMetroHistory(6));

            Do(() => D.Pick("tabLayout", 0));
            PickMetroStation("to_station", "Versova");
            Do(() => D.Tap("btn_search"));
            Assert.Contains("toast: Start and destination stations cannot be the same", D.Screen());
            Assert.Equal("Versova", D.TextOf("from_station"));

            // The start picker closed without a choice: a station then picked for the end goes to the end field.
            Do(() => D.Tap("from_station"));
            Do(() => D.Back());
            PickMetroStation("to_station", "Dahisar East");
            Assert.Equal(("Versova", "Dahisar East"), (D.TextOf("from_station"), D.TextOf("to_station")));
        });
    }

    [Fact]
    public void MetroRouteMarksWhereTheDeviceIsOnTheRouteSavesItPerCityAndPassesOnTheServersRefusal()
    {
        var saved = NativeHelper.geoLocation;
        try
        {
            // Between New Delhi and Rajiv Chowk on the Yellow Line.
            NativeHelper.geoLocation = new GeoLocation { Latitude = 28.638, Longitude = 77.221 };
            var reply = JsonConvert.DeserializeObject<MetroRootObject>(Process.Data((int)RequestMode.GetMetroRoute, "{\"MetroType\":1,\"StationFrom\":\"Samaypur Badli\",\"StationTo\":\"INA\"}"));
            Assert.True(reply.Status);
            Assert.Equal(("New Delhi", "Rajiv Chowk", 28.638), (reply.Data[0].CurrStartStop, reply.Data[0].CurrEndStop, reply.Data[0].CurrLatitude));

            var delhi = JsonConvert.DeserializeObject<List<MetroSearchHistory>>(Process.Data((int)RequestMode.LoadMetroHistory, "1"));
            var row = delhi.Single(h => h.StationFrom == "Samaypur Badli" && h.StationTo == "INA");
            Assert.Equal("Rajiv Chowk", JsonConvert.DeserializeObject<List<MetroDatum>>(row.StationRoute)[0].CurrEndStop);
            Assert.DoesNotContain(Database.GetMetroHistory(6), h => h.StationTo == "INA");
            Process.Data((int)RequestMode.DeleteMetro, row.Id.ToString());
            Assert.DoesNotContain(Database.GetMetroHistory(1), h => h.Id == row.Id);

            var same = JsonConvert.DeserializeObject<MetroRootObject>(Process.Data((int)RequestMode.GetMetroRoute, "{\"MetroType\":1,\"StationFrom\":\"INA\",\"StationTo\":\"ina\"}"));
            Assert.False(same.Status);
            Assert.Equal("Source and destination stations are the same", same.Message);
        }
        finally { NativeHelper.geoLocation = saved; }
    }

    [Fact]
    public void CabsListBothProvidersWithEtasFromDistanceOneProviderAloneAndTheCabsNearATypedStation()
    {
        // ETA = nearest cab of the type at 20 km/h, + 1 minute; types with none within 5 km are left out.
        List<string> Expected(string provider, double lat, double lon) => app.Servers.Data.Cabs.Where(c => c.Provider == provider)
            .Select(c => (c.Name, Km: c.Positions.Min(p => Servers.DataSet.Km(lat, lon, p[0], p[1])))).Where(x => x.Km <= 5)
            .Select(x => x.Name + " " + ((int)Math.Ceiling(x.Km / 20 * 60) + 1) + " Min").OrderBy(s => s).ToList();
        List<string> Shown(string recycler) => Rows(recycler, Droid.Resource.Id.taxy_category).Zip(Rows(recycler, Droid.Resource.Id.taxy_time), (n, t) => n + " " + t).OrderBy(s => s).ToList();

        OnTab(3, () =>
        {
            Assert.Equal(new[] { "Ola", "Uber", "Ola & Uber" }, Rows("rvHome", Droid.Resource.Id.subTtitle));
            Do(() => D.Pick("rvHome", 2));
            Assert.Contains("title \"Cabs Ola & Uber\"", D.Screen());
            Assert.Equal(Expected("Ola", Lat, Lon), Shown("ola_date"));
            Assert.Equal(Expected("Uber", Lat, Lon), Shown("uber_date"));
            Assert.Equal(4, Shown("ola_date").Count);
            Do(() => D.Back());

            Do(() => D.Pick("rvHome", 1));
            Assert.Equal(Expected("Uber", Lat, Lon), Shown("rvCabsListing"));
            Do(() => D.Tap("btnOpenapp"));
            Assert.Equal("market://details?id=com.ubercab", D.Intents.Last().DataString);

            Do(() => D.Pick("tabs", 1));
            Do(() => D.Type("autoCompleteTextView1", "How"));
            Do(() => D.Pick("autoCompleteTextView1", 0));
            Assert.Equal("Howrah Jn-HWH", D.TextOf("autoCompleteTextView1"));
            Do(() => D.Tap("btnFind"));
            var hwh = app.Servers.Data.Stations.First(s => s.Code == "HWH");
            Assert.Equal(Expected("Uber", hwh.Lat, hwh.Lon), Shown("rvCabsListing"));
        });
    }

    [Fact]
    public void CabRequestsNeedALocationAKnownStationAndDropCabTypesWithNoneNear()
    {
        var saved = NativeHelper.geoLocation;
        try
        {
            var far = Process.ProcessCabLocation("Ola", 13.0827, 80.2707);
            Assert.Equal("NO_CABS_AVAILABLE", far.code);
            Assert.All(far.categories, c => Assert.Equal(-1, c.eta));
            Assert.Empty(Process.ProcessCabLocation("Uber", 13.0827, 80.2707).products);
            Assert.All(Process.ProcessCabLocation("Uber", Lat, Lon).products, p => Assert.InRange(p.eta, 1, 16));

            NativeHelper.geoLocation = new GeoLocation { Latitude = Lat, Longitude = Lon };
            var unknown = JsonConvert.DeserializeObject<GenericFailure>(Process.Data((int)RequestMode.CabStation, "{\"Address\":\"Nowhere-XXXX\",\"Type\":\"Ola\"}"));
            Assert.Equal((false, "GeoLocation is not available."), (unknown.Status, unknown.Message));
            D.Wait();
            Assert.DoesNotContain("Location Permission", D.Dialogs);

            NativeHelper.geoLocation = null;
            var none = JsonConvert.DeserializeObject<GenericFailure>(Process.Data((int)RequestMode.CabLocation, "ola & uber"));
            Assert.Equal((false, "GeoLocation is not available."), (none.Status, none.Message));
            D.Wait();
            Assert.DoesNotContain("Location Permission", D.Dialogs);
        }
        finally { NativeHelper.geoLocation = saved; }
    }

    [Fact]
    public void NearbyShowsPlacesOfACategoryNearestFirstWithDetailsSearchesAPlaceAndListsPhotos()
    {
        OnTab(2, () =>
        {
            Do(() => D.Pick("recyclerview", 4));
            Assert.Contains("title \"Nearby ATM\"", D.Screen());
            string map = D.Screen();
            int sbi = map.IndexOf("\"State Bank ATM Paharganj\""), hdfc = map.IndexOf("\"HDFC Bank ATM Connaught Place\"");
            Assert.True(sbi > 0 && hdfc > sbi, map);
            Assert.DoesNotContain("Howrah", map);
            Do(() => D.Pick("map", 1));
            string info = D.Screen();
            Assert.Contains("[infowindow_txtViewName] TextView \"State Bank ATM Paharganj\"", info);
            Assert.Contains("[infowindow_txtViewAddress] TextView \"Main Bazar, Paharganj, New Delhi\"", info);
            Assert.Contains("[infowindow_txtViewPhone] TextView \"+91 ", info);

            Do(() => D.Type("myAutoComplete", "Howra"));
            Do(() => D.Type("myAutoComplete", "Howrah"));
            Assert.Contains("\"Howrah Jn Railway Station, Howrah Jn, West Bengal\"", D.Screen());
            Do(() => D.Pick("myAutoComplete", 0));
            map = D.Screen();
            Assert.Contains("\"Axis Bank ATM Howrah Station\"", map);
            Assert.DoesNotContain("State Bank ATM Paharganj", map);
            Do(() => D.Back());

            Do(() => D.Pick("recyclerview", 0));
            string pics = D.Screen();
            Assert.Contains("[recyclerview] RecyclerView (3 items)", pics);
            Assert.True(pics.IndexOf("ndls-evening-thumb.jpg") < pics.IndexOf("red-fort-thumb.jpg"));
            Do(() => D.Pick("recyclerview", 0));
            Assert.Equal("Evening rush at New Delhi station", D.TextOf("instapost_display_text"));
            Do(() => D.Back());
            Do(() => D.Back());

            Do(() => D.Pick("recyclerview", 35));
            string zoo = D.Screen();
            Assert.Contains("title \"Nearby Zoo\"", zoo);
            Assert.DoesNotContain("- marker", zoo);
        });
    }
}
