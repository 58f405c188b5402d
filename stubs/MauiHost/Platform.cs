// Stand-in for the MAUI platform (no MAUI platform runs on Linux): the main loop with its
// dispatcher, timers and animation ticker, and the Preferences, FileSystem and DeviceInfo services
// that a platform hands to MAUI Essentials. Not a part of the app.
using System.Collections.Concurrent;
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using Microsoft.Maui.Animations;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Storage;

namespace MauiHost;

/// <summary>The one UI thread: runs posted work in order, with its own SynchronizationContext.</summary>
public sealed class MainLoop : SynchronizationContext, IDispatcher, IDispatcherProvider
{
    private readonly BlockingCollection<Action> _queue = new();
    private Thread? _thread;

    public bool IsDispatchRequired => Thread.CurrentThread != _thread;

    public void Run()
    {
        _thread = Thread.CurrentThread;
        SetSynchronizationContext(this);
        foreach (var action in _queue.GetConsumingEnumerable())
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("[host] unhandled: " + ex);
            }
        }
    }

    public void Quit() => _queue.CompleteAdding();

    public override void Post(SendOrPostCallback d, object? state) => Dispatch(() => d(state));

    public override void Send(SendOrPostCallback d, object? state)
    {
        if (!IsDispatchRequired)
        {
            d(state);
            return;
        }

        using var done = new ManualResetEventSlim();
        Dispatch(() =>
        {
            try { d(state); } finally { done.Set(); }
        });
        done.Wait();
    }

    public override SynchronizationContext CreateCopy() => this;

    public bool Dispatch(Action action)
    {
        try
        {
            return _queue.TryAdd(action);
        }
        catch (InvalidOperationException)
        {
            // The loop has quit: late timer ticks and callbacks are dropped.
            return false;
        }
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Timer? timer = null;
        timer = new Timer(_ =>
        {
            timer?.Dispose();
            Dispatch(action);
        }, null, delay, Timeout.InfiniteTimeSpan);
        return true;
    }

    public IDispatcherTimer CreateTimer() => new LoopTimer(this);

    /// <summary>
    /// Returns this loop on every thread, whereas MAUI gives null on a thread that has no
    /// dispatcher.
    /// </summary>
    public IDispatcher? GetForCurrentThread() => this;

    private sealed class LoopTimer(MainLoop loop) : IDispatcherTimer
    {
        private Timer? _timer;

        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => _timer != null;
        public event EventHandler? Tick;

        public void Start()
        {
            Stop();
            var period = IsRepeating ? Interval : Timeout.InfiniteTimeSpan;
            _timer = new Timer(_ => loop.Dispatch(() =>
            {
                if (!IsRepeating)
                {
                    Stop();
                }

                Tick?.Invoke(this, EventArgs.Empty);
            }), null, Interval, period);
        }

        public void Stop()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }
}

/// <summary>The animation ticker: fires on the main loop about 60 times a second.</summary>
sealed class LoopTicker(MainLoop loop) : ITicker
{
    private Timer? _timer;
    private int _pending;

    public bool IsRunning => _timer != null;
    public bool SystemEnabled => true;
    public int MaxFps { get; set; } = 60;
    public Action? Fire { get; set; }

    public void Start()
    {
        var period = TimeSpan.FromMilliseconds(1000.0 / MaxFps);
        _timer ??= new Timer(_ =>
        {
            // One tick at a time in the queue, so a busy loop is not flooded.
            if (Interlocked.Exchange(ref _pending, 1) == 0)
            {
                loop.Dispatch(() =>
                {
                    _pending = 0;
                    Fire?.Invoke();
                });
            }
        }, null, period, period);
    }

    public void Stop()
    {
        _timer?.Dispose();
        _timer = null;
    }
}

/// <summary>Preferences kept as text in a JSON file in the app-data folder.</summary>
sealed class FilePreferences : IPreferences
{
    private readonly string _path;
    private readonly Dictionary<string, string> _values;

    public FilePreferences(string folder)
    {
        _path = Path.Combine(folder, "preferences.json");
        _values = File.Exists(_path)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(_path)) ?? new()
            : new();
    }

    public bool ContainsKey(string key, string? sharedName = null) => _values.ContainsKey(Key(key, sharedName));

    public void Remove(string key, string? sharedName = null)
    {
        lock (_values)
        {
            _values.Remove(Key(key, sharedName));
            Save();
        }
    }

    public void Clear(string? sharedName = null)
    {
        lock (_values)
        {
            // With no sharedName the prefix is empty, so every key is removed, shared ones
            // included; MAUI's Clear without a name empties only the default store.
            foreach (var key in _values.Keys.Where(k => k.StartsWith(Key("", sharedName), StringComparison.Ordinal)).ToList())
            {
                _values.Remove(key);
            }
            Save();
        }
    }

    public void Set<T>(string key, T value, string? sharedName = null)
    {
        lock (_values)
        {
            // Any value Convert can turn into text is stored here, while MAUI Preferences throws
            // NotSupportedException for types outside its fixed list.
            _values[Key(key, sharedName)] = Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";
            Save();
        }
    }

    public T Get<T>(string key, T defaultValue, string? sharedName = null)
    {
        lock (_values)
        {
            return _values.TryGetValue(Key(key, sharedName), out var text)
                ? (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture)
                : defaultValue;
        }
    }

    private static string Key(string key, string? sharedName) => string.IsNullOrEmpty(sharedName) ? key : sharedName + "/" + key;

    private void Save() => File.WriteAllText(_path, JsonSerializer.Serialize(_values, new JsonSerializerOptions { WriteIndented = true }));
}

sealed class FolderFileSystem(string appData) : IFileSystem
{
    public string CacheDirectory { get; } = Directory.CreateDirectory(Path.Combine(appData, "cache")).FullName;
    public string AppDataDirectory => appData;

    /// <summary>
    /// Reads from the build output folder, where MAUI reads the app package's bundled raw assets.
    /// </summary>
    public Task<Stream> OpenAppPackageFileAsync(string filename) =>
        Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));

    public Task<bool> AppPackageFileExistsAsync(string filename) =>
        Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));
}

sealed class MachineDeviceInfo : IDeviceInfo
{
    public string Model => "Linux desktop";
    /// <summary>
    /// Always empty and fixed, unlike MAUI, which reports the device's actual manufacturer.
    /// </summary>
    public string Manufacturer => "";
    public string Name => Environment.MachineName;
    public string VersionString => Environment.OSVersion.VersionString;
    public Version Version => Environment.OSVersion.Version;
    public DevicePlatform Platform => DevicePlatform.Create("Linux");
    public DeviceIdiom Idiom => DeviceIdiom.Desktop;
    public DeviceType DeviceType => DeviceType.Physical;
}

static class Essentials
{
    /// <summary>Hands the services to MAUI Essentials through the setters a platform calls.</summary>
    public static void Install(string appData, MainLoop loop)
    {
        DispatcherProvider.SetCurrent(loop);
        CallInternal(typeof(Preferences), "SetDefault", new FilePreferences(appData));
        CallInternal(typeof(FileSystem), "SetCurrent", new FolderFileSystem(appData));
        CallInternal(typeof(DeviceInfo), "SetCurrent", new MachineDeviceInfo());
    }

    public static void CallInternal(Type type, string method, object argument) =>
        type.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)!
            .Invoke(null, [argument]);
}
