using RailApp.Helpers;

namespace RailApp.Tests;

/// <summary>Games, movies and cricket tabs; notifications, feedback, the drawer's tools and push messages.</summary>
[Collection("app")]
public class FunNotifyTests
{
    readonly AppFixture app;
    AndroidStandIn.Device D => app.Device;
    public FunNotifyTests(AppFixture app) { this.app = app; }

    void Do(Action act) { act(); D.Wait(); }

    /// <summary>From home opens a shell tab, runs the job, then goes back to the home tab.</summary>
    void OnTab(int tab, Action job)
    {
        app.Home();
        Do(() => D.Pick("tabLayout", tab));
        try { job(); }
        finally
        {
            // Goes back at most eight times until drawerLayout is found, so a job left deep in a
            // detail page returns to the shell. Tab 0 is picked even if the loop runs out.
            for (int i = 0; i < 8 && D.Find("drawerLayout") == null; i++) Do(() => D.Back());
            Do(() => D.Pick("tabLayout", 0));
        }
    }

    /// <summary>From home opens the drawer (the toolbar's navigation button) and taps one of its sections.</summary>
    void Drawer(string section)
    {
        app.Home();
        // The "home" menu opens the drawer only when the section is not already shown, so calling
        // Drawer with the drawer open does not toggle it shut.
        if (D.Find(section) == null) Do(() => D.Menu("home"));
        Do(() => D.Tap(section));
    }

    [Fact]
    public void GamesTabOpensTheChosenGameFromTheSiteRoot() => OnTab(4, () =>
    {
        // Tab 4 lists the games; index 1 opens Hextris in a WebView at a page under the API site's
        // Games path.
        Assert.Contains("[txt] TextView \"Bunny\"", D.Screen());
        Do(() => D.Pick("rv", 1));
        string screen = D.Screen();
        Assert.Contains("title \"Hextris\"", screen);
        Assert.Contains("WebView (url http://api.raillinks.example/Games/Hextris/index.html)", screen);
    });

    [Fact]
    public void MoviesTabListsNowPlayingNarrowsByTitleAndShowsRuntimeAndCast() => OnTab(5, () =>
    {
        string screen = D.Screen();
        // Three movies are listed, and Monsoon Metro is not among them.
        Assert.Contains("[recyclerView_movies] RecyclerView (3 items)", screen);
        Assert.Contains("\"Night Mail to Howrah (Hindi)\"", screen);
        Assert.DoesNotContain("Monsoon Metro", screen);

        // Suggestions come from the reply to the text typed so far and narrow as the user types on,
        // also after the user has left the tab and come back.
        Do(() => D.Pick("tabLayout", 0));
        Do(() => D.Pick("tabLayout", 5));
        Do(() => D.Type("autocomplete_movies", "Nig"));
        // Typing on from "Nig" to "Night" narrows the list so that Signal Green drops out.
        Do(() => D.Type("autocomplete_movies", "Night"));
        screen = D.Screen();
        Assert.Contains("[station_code] TextView \"Night Mail to Howrah\"", screen);
        Assert.DoesNotContain("[station_code] TextView \"Signal Green\"", screen);
        Do(() => D.Pick("autocomplete_movies", 0));
        screen = D.Screen();
        // The runtime is split into hours and minutes: 118 minutes shows as "1 hrs 58 min".
        Assert.Contains("[duration] TextView \"1 hrs 58 min\"", screen);
        Assert.Contains("[crew_name] TextView \"Sana Qureshi\"", screen);
        // One pick opens one detail page: a single Back returns to the list.
        Do(() => D.Back());
        Do(() => D.Type("autocomplete_movies", "Zzzz"));
        Assert.DoesNotContain("[station_code]", D.Screen());
        // An unmatched query leaves the suggestion adapter with zero items, not only with rows
        // hidden.
        Assert.Equal(0, ((Android.Widget.AutoCompleteTextView)D.Find("autocomplete_movies")).Adapter.Count);

        // Cards are ordered by rating: Signal Green 8.2, The Long Platform 7.8 (135 min, three actors).
        Do(() => D.Pick("recyclerView_movies", 1));
        screen = D.Screen();
        Assert.Contains("[movie_title] TextView \"The Long Platform\"", screen);
        Assert.Contains("[duration] TextView \"2 hrs 15 min\"", screen);
        Assert.Contains("[recyclerView_casts] RecyclerView (3 items)", screen);
        Assert.Contains("[crew_name] TextView \"Kabir Sethi\"", screen);
    });

    [Fact]
    public void SportsTabShowsMatchesNewsTheLiveScoreAndEveryInnings() => OnTab(6, () =>
    {
        string screen = D.Screen();
        Assert.Contains("\"India vs Australia, 1st ODI\"", screen);
        // Both of a team's innings share one line, joined by "&".
        Assert.Contains("[ScoreTeamA] TextView \"195/1 & 83/0\"", screen);
        Assert.Contains("[title] TextView \"Root century seals Lord's Test\"", screen);

        // News item 2 opens geturlcontent with the headline as its Url parameter, percent-encoded
        // so that spaces become %20.
        Do(() => D.Pick("recyclerview", 2));
        Assert.Contains("WebView (url http://cric.raillinks.example/api/geturlcontent?Url=Kohli%20steadies%20the%20chase%20in%20Mumbai)", D.Screen());
        Do(() => D.Back());

        Do(() => D.Pick("recyclerview", 1));
        screen = D.Screen();
        // Each team line gives runs/wickets and overs per innings joined by "&". A "*" marks the
        // batsman on strike.
        Assert.Contains("[TeamOne] TextView \"England 195/1 (60 ov) & 83/0 (9 ov)\"", screen);
        Assert.Contains("[TeamTwo] TextView \"South Africa 113/2 (46 ov) & 101/2 (33 ov)\"", screen);
        Assert.Contains("[StrikeBatsman] TextView \"Joe Root*\"", screen);
        Assert.Contains("[NonStrikeBatsman] TextView \"Jonny Bairstow\"", screen);

        // The menu's Score action opens innings 1-2; Next opens innings 3-4.
        Do(() => D.Tap("hint"));
        screen = D.Screen();
        // The first tab, South Africa, is selected, and it shows that innings' extras.
        Assert.Contains("tabs [*South Africa*] [England]", screen);
        Assert.Contains("[team_name] TextView \"South Africa 113/2 (46 ov)\"", screen);
        Assert.Contains("[extra_id] TextView \"Extras: 14\"", screen);
        Do(() => D.Pick("tabs", 1));
        Assert.Contains("[team_name] TextView \"England 195/1 (60 ov)\"", D.Screen());
        // Next moves to innings 3 and 4 with the same two tabs.
        Do(() => D.Tap("ngBtn"));
        screen = D.Screen();
        Assert.Contains("[team_name] TextView \"South Africa 101/2 (33 ov)\"", screen);
        Assert.Contains("[extra_id] TextView \"Extras: 6\"", screen);
        Do(() => D.Pick("tabs", 1));
        Assert.Contains("[team_name] TextView \"England 83/0 (9 ov)\"", D.Screen());

        // A one-innings match: one tab and no Next.
        for (int i = 0; i < 4 && D.Find("refresh_sports") == null; i++) Do(() => D.Back());
        Do(() => D.Pick("recyclerview", 0));
        Do(() => D.Tap("hint"));
        screen = D.Screen();
        // The trailing newline proves India is the only tab.
        Assert.Contains("tabs [*India*]\n", screen);
        Assert.DoesNotContain("[ngBtn]", screen);
    });

    [Fact]
    public void NotificationTabsShowThePostsAndAPostOpensItsPage()
    {
        // Notifications opens on a WebView page. Tab 1 lists the posts, and picking post 0 opens
        // that post's page.
        Drawer("NotifSection");
        string screen = D.Screen();
        Assert.Contains("title \"Notifications\"", screen);
        Assert.Contains("WebView (url https://www.facebook.com/pg/exampletrainapp/posts/?ref=page_internal)", screen);
        Do(() => D.Pick("noti_tabs", 1));
        Assert.Contains("Extra coaches added to the Poorva Express this weekend.", D.Screen());
        Do(() => D.Pick("zaltevanRecycler", 0));
        Assert.Contains("WebView (url http://api.raillinks.example/posts/fog-advisory)", D.Screen());
        // Returns home so the next test starts from the grid.
        app.Home();
    }

    [Fact]
    public void FeedbackRefusesAnEmptyMessageAndShowsARatedMessageWithTheReply()
    {
        Drawer("FeedBackSection");
        Assert.Contains("Hello! Tell us how we can make your journeys easier.", D.Screen());
        Do(() => D.Tap("sendButton"));
        // An empty message is refused with a toast.
        Assert.Equal("Please write your feedback", D.Toasts.Last());

        // Four stars by hand: the store prompt; Rate Now opens the store.
        Do(() => D.Pick("ratingBar", 4));
        Assert.Contains("[negative_button_rateus] Button \"Later\"", D.Screen());
        Do(() => D.Tap("positive_button_rateus"));
        // Rate Now raises an intent whose data is the store link.
        Assert.Equal("market://details?id=com.renmeria.indianrailways", D.Intents.Last().DataString);
        Do(() => D.Type("txt_feedback", "Please add coach positions for 12301"));
        Do(() => D.Tap("sendButton"));
        Assert.Equal("Thank you, your feedback has been submitted", D.Toasts.Last());
        // The sent text appears in the thread at once.
        Assert.Contains("[sentMsg] TextView \"Please add coach positions for 12301\"", D.Screen());

        // Leaving and reopening the section shows the message was kept, together with a reply that
        // quotes the 4/5 rating.
        app.Home();
        Drawer("FeedBackSection");
        string screen = D.Screen();
        Assert.Contains("[sentMsg] TextView \"Please add coach positions for 12301\"", screen);
        Assert.Contains("Glad you like the app (4/5).", screen);
        // Closing feedback lands back on the home grid.
        Do(() => D.Tap("closeButton"));
        Assert.NotNull(D.Find("displayList"));
    }

    [Fact]
    public void PushMessagesRaiseTheBadgesAndOpenTheNotificationAndANewTokenReachesTheBackend()
    {
        app.Home();
        // One push is typed "feedback" and one is plain with a notifURL. Each raises its own badge
        // to 1.
        Do(() => D.Push(new Dictionary<string, string> { ["type"] = "feedback", ["title"] = "Feedback", ["message"] = "We answered you" }));
        Do(() => D.Push(new Dictionary<string, string> { ["title"] = "Fog advisory", ["message"] = "Trains to New Delhi run late", ["notifURL"] = "http://api.raillinks.example/posts/fog-advisory" }));
        Do(() => D.Menu("home"));
        string screen = D.Screen();
        Assert.Contains("[notification_count] TextView \"1\"", screen);
        Assert.Contains("[feedback_count] TextView \"1\"", screen);
        // The plain push also shows in the status bar as "title: message".
        Assert.Contains("status-bar notification #0: Fog advisory: Trains to New Delhi run late", screen);
        // A second press closes the drawer opened above.
        Do(() => D.Menu("home"));

        // Opening the newest notification shows its notifURL page and resets notifCount to "0".
        Do(() => D.OpenNotification(D.Notifications.Count - 1));
        screen = D.Screen();
        Assert.Contains("title \"Notifications\"", screen);
        Assert.Contains("WebView (url http://api.raillinks.example/posts/fog-advisory)", screen);
        Assert.Equal("0", Application.Current.Properties["notifCount"].ToString());

        // A new token is stored as RegistrationToken and posted to the backend's updatetoken
        // endpoint.
        Do(() => D.NewToken("fun-token-1"));
        Assert.Equal("fun-token-1", Application.Current.Properties["RegistrationToken"]);
        Assert.Contains("POST http://api.raillinks.example/api/rail3x/updatetoken", app.Servers.Log);
        app.Home();
    }

    [Fact]
    public void DrawerSharesTheAppReportsABugOpensTheSpeedPagesAndRates()
    {
        // Share raises a SENDTO intent with a mailto address and subject. Report Bug raises one
        // whose data carries an encoded subject and a body beginning with the device type.
        Drawer("ShareOptionSection");
        Assert.Equal("android.intent.action.SENDTO", D.Intents.Last().Action);
        Assert.StartsWith("mailto:feedback@mailbox.example?subject=", D.Intents.Last().DataString);
        Drawer("ReportBugSection");
        Assert.Contains("Feedback%20on%20Hotfoot&body=Device%20Type", D.Intents.Last().DataString);

        Drawer("NetSpeedSection");
        Assert.Contains("WebView (url https://fast.com/en/)", D.Screen());
        // A device location is set before the speed meter section is opened.
        Do(() => D.SetLocation(28.6430, 77.2190));
        Drawer("SpeedMeterSection");
        Assert.Contains("WebView (url https://www.zpeed.in/)", D.Screen());

        app.Home();
        // The home menu's rate item raises the same store intent as the feedback prompt.
        Do(() => D.Menu("rate_us_id"));
        Assert.Equal("market://details?id=com.renmeria.indianrailways", D.Intents.Last().DataString);
    }
}
