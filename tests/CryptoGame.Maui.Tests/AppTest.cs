using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using CryptoGame.Maui;
using CryptoGame.Maui.Services;
using MauiHost;
using Microsoft.Maui.Storage;

namespace CryptoGame.Maui.Tests;

[CollectionDefinition("app")]
public sealed class AppCollection : ICollectionFixture<OllamaStandIn>;

/// <summary>The Ollama stand-in, which keeps no state, shared by the tests that boot the app.</summary>
public sealed class OllamaStandIn : IAsyncLifetime
{
    private Process? _process;

    public string Url { get; private set; } = "";

    public async Task InitializeAsync() => (_process, Url) = await AppTest.StartStub("Ollama");

    public Task DisposeAsync()
    {
        _process?.Kill(true);
        return Task.CompletedTask;
    }
}

/// <summary>
/// Each test boots the app as the host stand-in does, with its own app-data folder, pointed at its
/// own game server stand-in (a process on a free port) and the shared Ollama stand-in. MAUI's
/// statics are process-wide, so the tests of the "app" collection run one at a time.
/// </summary>
[Collection("app")]
public abstract class AppTest(OllamaStandIn ollama) : IAsyncLifetime
{
    private readonly MainLoop _loop = new();

    public Process Server { get; private set; } = null!;
    public string ServerUrl { get; private set; } = "";
    public string OllamaUrl => ollama.Url;
    public string AppData { get; } = Path.Combine(Path.GetTempPath(), "nexussea-tests-" + Guid.NewGuid().ToString("N"));
    public Screen Screen { get; private set; } = null!;
    public MainPage Page { get; private set; } = null!;

    /// <summary>Further start settings, put into Preferences before the app starts.</summary>
    protected virtual IEnumerable<(string Key, string Value)> Settings => [];

    public async Task InitializeAsync()
    {
        (Server, ServerUrl) = await StartStub("GameServer", "--difficulty", "3");
        new Thread(_loop.Run) { IsBackground = true }.Start();
        Screen = await HostedApp.Start(_loop, AppData, [("server_url", ServerUrl), ("ollama_url", OllamaUrl), .. Settings]);
        Page = await OnLoop(() => (MainPage)Screen.TopPage);
        // Started once the hub is connected and the server's reset time is taken in.
        var (resetAt, _, _) = await new ApiClient(ServerUrl).GetSystemStatusAsync();
        await Until(page => page.FindByName<Label>("HubValueLabel").Text == "Connected" && Preferences.Get("last_reset_at", 0L) == resetAt);
    }

    public Task DisposeAsync()
    {
        Server.Kill(true);
        _loop.Quit();
        Directory.Delete(AppData, true);
        return Task.CompletedTask;
    }

    public Task<T> OnLoop<T>(Func<T> read)
    {
        var result = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        _loop.Dispatch(() =>
        {
            try { result.SetResult(read()); } catch (Exception ex) { result.SetException(ex); }
        });
        return result.Task;
    }

    /// <summary>Runs host commands (type, click, pick, slide, leave) one after another.</summary>
    public async Task Do(params string[] commands)
    {
        foreach (var command in commands)
        {
            await OnLoop(() => { Screen.Run(command); return 0; });
        }
    }

    public async Task Until(Func<MainPage, bool> condition, int seconds = 30)
    {
        var deadline = DateTime.UtcNow.AddSeconds(seconds);
        while (!await OnLoop(() => condition(Page)))
        {
            if (DateTime.UtcNow > deadline)
            {
                var console = await OnLoop(() => string.Join("\n", Page.LocalActivity.Take(15)));
                throw new TimeoutException("Condition not met. Console:\n" + console);
            }

            await Task.Delay(50);
        }
    }

    public Task UntilConsole(string text, int seconds = 30) =>
        Until(page => page.LocalActivity.Any(line => line.Contains(text)), seconds);

    /// <summary>Clears the console, types a command and presses Return.</summary>
    public Task Command(string text) =>
        Do("type LocalCommandEntry /clear", "click LocalCommandEntry", "type LocalCommandEntry " + text, "click LocalCommandEntry");

    /// <summary>Signs out whoever is signed in, then creates and signs in a new account.</summary>
    public async Task<string> SignUp()
    {
        var name = "u" + Guid.NewGuid().ToString("N")[..8];
        await SignIn(name, "pw", create: true);
        return name;
    }

    public async Task SignIn(string name, string password, bool create = false)
    {
        if (await OnLoop(() => Page.ShowAccountActions))
        {
            await Do("click Logout");
        }

        await Do("type AuthNameEntry " + name, "type AuthPasswordEntry " + password, create ? "click Create account" : "click Login");
        await Until(page => page.ShowMain && page.LocalActivity.Any(line => line.Contains("as " + name)));
    }

    public async Task Setup()
    {
        await Command("/setup test data | test goal");
        await UntilConsole("Setup created.");
    }

    public async Task Mine(string data)
    {
        await Command("/mine " + data);
        await Until(page => page.LocalActivity.Any(line => line is "Block accepted:" or "Block rejected."));
    }

    /// <summary>Factory-resets the game server from its console, and waits for the app to sign out.</summary>
    public async Task ResetServer()
    {
        var before = Preferences.Get("last_reset_at", 0L);
        await Server.StandardInput.WriteLineAsync("reset");
        await Until(page => Preferences.Get("last_reset_at", 0L) > before && page.ShowAuth);
    }

    /// <summary>The number that the screen gives the nth element whose line holds the text.</summary>
    public async Task<int> Number(string text, int nth = 0)
    {
        var screen = await OnLoop(() => Screen.Show());
        var line = screen.Split('\n').Where(item => item.Contains(text)).ElementAt(nth);
        return int.Parse(line[(line.IndexOf('[') + 1)..line.IndexOf(']')]);
    }

    public static string FreeUrl()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var url = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}";
        listener.Stop();
        return url;
    }

    public static async Task<(Process, string)> StartStub(string name, params string[] arguments)
    {
        var url = FreeUrl();
        // tests/CryptoGame.Maui.Tests/bin/<configuration>/net10.0 -> the repository's root.
        var root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../.."));
        var configuration = new DirectoryInfo(AppContext.BaseDirectory).Parent!.Name;
        var start = new ProcessStartInfo("dotnet")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            WorkingDirectory = Path.Combine(root, "stubs", name)
        };
        start.ArgumentList.Add(Path.Combine(root, "stubs", name, "bin", configuration, "net10.0", name + ".dll"));
        start.ArgumentList.Add("--urls");
        start.ArgumentList.Add(url);
        foreach (var argument in arguments)
        {
            start.ArgumentList.Add(argument);
        }

        var process = Process.Start(start)!;
        process.OutputDataReceived += (_, _) => { };
        process.BeginOutputReadLine();
        using var http = new HttpClient();
        for (var i = 0; i < 100; i++)
        {
            try
            {
                await http.GetAsync(url);
                return (process, url);
            }
            catch (HttpRequestException)
            {
                await Task.Delay(100);
            }
        }

        throw new InvalidOperationException(name + " did not start at " + url);
    }
}
