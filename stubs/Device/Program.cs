// Stand-in for the Android device: starts the app at its launcher activity (with the server stand-ins when asked),
// reads a user's touches as text commands on standard input, one a line, and prints the screen.
// Commands: screen | tap ID | type ID TEXT | pick ID INDEX | menu ID | back | location LAT LON | open URI |
// navigate WEBVIEW URL | alarms (the time of every pending alarm comes) | push K=V|K=V... |
// notification N (taps notification N, counted from 0 in the order posted) | token TEXT (Firebase issues a new token) |
// wait | quit
using AndroidStandIn;

string dataDir = Path.GetFullPath(".appdata/device");
bool withServers = false;
for (int i = 0; i < args.Length; i++)
{
    if (args[i] == "--servers") withServers = true;
    else if (args[i] == "--data" && i + 1 < args.Length) dataDir = Path.GetFullPath(args[++i]);
}
Directory.CreateDirectory(dataDir);

Servers.StandInServers servers = null;
if (withServers)
{
    servers = Servers.StandInServers.Start();
    Environment.SetEnvironmentVariable("http_proxy", servers.ProxyUrl);
    Environment.SetEnvironmentVariable("https_proxy", servers.ProxyUrl);
}

var device = Device.Start(typeof(RailApp.Droid.SplashActivity), dataDir);
device.Wait();

string line;
while ((line = Console.ReadLine()) != null)
{
    line = line.Trim();
    if (line.Length == 0 || line.StartsWith("#")) continue;
    string[] parts = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
    string cmd = parts[0].ToLowerInvariant();
    try
    {
        switch (cmd)
        {
            case "screen": Console.WriteLine(device.Screen()); break;
            case "tap": device.Tap(parts[1]); break;
            case "type": device.Type(parts[1], parts.Length > 2 ? parts[2] : ""); break;
            case "pick": device.Pick(parts[1], int.Parse(parts[2])); break;
            case "menu": device.Menu(parts[1]); break;
            case "back": device.Back(); break;
            case "location": device.SetLocation(double.Parse(parts[1]), double.Parse(parts[2])); break;
            case "open": device.Open(line.Substring(line.IndexOf(' ') + 1).Trim()); break;
            // push title=Platform change|message=12301 now leaves from platform 5|notifURL=http://...
            case "push": device.Push(line.Substring(4).Split('|', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=', 2)).ToDictionary(p => p[0].Trim(), p => p.Length > 1 ? p[1].Trim() : "")); break;
            case "navigate": device.Navigate(parts[1], parts[2]); break;
            case "alarms": device.RunAlarms(); break;
            case "notification": device.OpenNotification(int.Parse(parts[1])); break;
            case "token": device.NewToken(parts[1]); break;
            case "wait": device.Wait(); break;
            case "quit": servers?.Stop(); return;
            default: Console.WriteLine("unknown command: " + cmd); break;
        }
        if (cmd != "screen" && cmd != "wait") device.Wait();
    }
    catch (Exception ex)
    {
        Console.WriteLine("error: " + ex.Message);
    }
}
servers?.Stop();
