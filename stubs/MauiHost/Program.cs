// Stand-in for the MAUI platform (no MAUI platform runs on Linux). A console program that does a
// platform's part and no more: it sets up the main loop and Essentials, starts the app through
// MauiProgram.CreateMauiApp() and IApplication.CreateWindow, lays the top page out at the window's
// size, sends Appearing, prints the screen as text and relays input from standard input.
//
// Start: dotnet run --project stubs/MauiHost -- [--app-data DIR] [KEY=VALUE ...]
// KEY=VALUE pairs go into Preferences before the app starts, e.g. server_url=http://127.0.0.1:5041.
// Commands: show | type <n|Name> <text> | click <n|Name> | pick <n|Name> <index>
//           slide <n|Name> <value> | leave <n|Name> | size <w> <h> | wait <seconds> | quit
using MauiHost;

var appData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "NexusSea");
var settings = new List<(string Key, string Value)>();
for (var i = 0; i < args.Length; i++)
{
    if (args[i] == "--app-data" && i + 1 < args.Length)
    {
        appData = args[++i];
    }
    else if (args[i].IndexOf('=') is > 0 and var split)
    {
        settings.Add((args[i][..split], args[i][(split + 1)..]));
    }
}

var loop = new MainLoop();
var startup = HostedApp.Start(loop, appData, settings);

var reader = new Thread(() =>
{
    string? line;
    while ((line = Console.ReadLine()) != null)
    {
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith('#'))
        {
            continue;
        }

        if (line == "quit")
        {
            break;
        }

        if (line.StartsWith("wait", StringComparison.Ordinal))
        {
            var seconds = double.TryParse(line[4..].Trim(), System.Globalization.CultureInfo.InvariantCulture, out var s) ? s : 1;
            Thread.Sleep(TimeSpan.FromSeconds(seconds));
            continue;
        }

        using var done = new ManualResetEventSlim();
        loop.Dispatch(() =>
        {
            try
            {
                startup.Result.Run(line);
            }
            catch (Exception ex)
            {
                Console.WriteLine("! " + ex.Message);
            }
            finally
            {
                done.Set();
            }
        });
        done.Wait();
    }

    loop.Quit();
}) { IsBackground = true };
reader.Start();
loop.Run();
