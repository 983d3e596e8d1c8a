using AndroidStandIn;
using Servers;

namespace RailApp.Tests;

/// <summary>
/// The app started once from its launcher on the device stand-in, with the server stand-ins in-process and the
/// proxy settings pointing the app's requests at them. Job tests share it and start each job from the home screen.
/// </summary>
public sealed class AppFixture : IDisposable
{
    public StandInServers Servers { get; }
    public Device Device { get; }
    public string DataDir { get; }

    public AppFixture()
    {
        Servers = StandInServers.Start();
        Environment.SetEnvironmentVariable("http_proxy", Servers.ProxyUrl);
        Environment.SetEnvironmentVariable("https_proxy", Servers.ProxyUrl);
        DataDir = Path.Combine(Path.GetTempPath(), "railapp-tests-" + Guid.NewGuid().ToString("N"));
        Device = Device.Start(typeof(RailApp.Droid.SplashActivity), DataDir);
        Device.Wait();
    }

    /// <summary>Backs out to the home tile grid (the home tab of the shell).</summary>
    public void Home()
    {
        for (int i = 0; i < 8 && Device.Find("displayList") == null; i++)
        {
            Device.Back();
            Device.Wait();
        }
        Assert.NotNull(Device.Find("displayList"));
    }

    /// <summary>Taps the home tile whose title is given and waits for the screen.</summary>
    public void OpenTile(string title)
    {
        Home();
        int index = TileTitles().IndexOf(title);
        Assert.True(index >= 0, "no tile " + title);
        Device.Pick("displayList", index);
        Device.Wait();
    }

    /// <summary>The home tiles' titles in grid order, as the screen shows them.</summary>
    public List<string> TileTitles()
    {
        var grid = (Android.Support.V7.Widget.RecyclerView)Device.Find("displayList");
        return Enumerable.Range(0, grid.GetAdapter().ItemCount)
            .Select(i => ((Android.Widget.TextView)grid.FindViewHolderForAdapterPosition(i).ItemView.FindViewById(RailApp.Droid.Resource.Id.sub_title_text)).Text).ToList();
    }

    public void Dispose()
    {
        Device.Stop();
        Servers.Stop();
    }
}

[CollectionDefinition("app")]
public class AppCollection : ICollectionFixture<AppFixture> { }
