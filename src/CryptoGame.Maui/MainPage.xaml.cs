/*
 * Runs the game's single page: a slash-command terminal, tabbed views, a block explorer, a
 * marketplace and a local style library, all bound to the page itself as its BindingContext. HTTP
 * work goes through one ApiClient, and a SignalR HubConnection pushes new blocks, chat messages
 * and server reset notices. Hub callbacks hop onto the main thread before they touch any bound
 * collection. Shared state lives in private fields (server URL, miner id, account name, balance,
 * active tab) behind computed properties, which are re-announced mostly through UpdateViewState.
 * Mining joins a server challenge with a style string built from owned blocks, a profile generated
 * by the _ollama client and the weighted style library. Preferences keep the server URL, model
 * settings, a per-account cached balance and the last reset time.
 */
using CryptoGame.Maui.Models;
using CryptoGame.Maui.Services;
using Microsoft.AspNetCore.SignalR.Client;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Collections.Generic;
using System.Threading;

namespace CryptoGame.Maui;

public partial class MainPage : ContentPage
{
    /// <summary>
    /// One ApiClient serves the whole page. SetBaseUrl retargets it when the server changes, and
    /// login, logout and reset set or clear its auth token instead of creating a new client.
    /// </summary>
    private readonly ApiClient _api;
    /// <summary>
    /// Null until the first ConnectHubAsync. Every reconnect replaces it, after stopping and
    /// disposing the previous connection.
    /// </summary>
    private HubConnection? _hub;
    private string _serverUrl;
    /// <summary>
    /// Identity used while signed out, and the sender name for chat. A successful login overwrites
    /// it with the account name.
    /// </summary>
    private string _minerId;
    /// <summary>
    /// Only SetBalance writes this with persistence, and it clamps negatives to zero. The logout
    /// and reset paths assign it directly, so the cached Preferences value is left alone there.
    /// </summary>
    private decimal _balance;
    /// <summary>
    /// Joined with the account or miner name and lowercased by GetBalanceKey, so "Alice" and
    /// "alice" share one cached balance.
    /// </summary>
    private const string BalanceKeyPrefix = "balance_";
    private const string ServerUrlKey = "server_url";
    private const string OllamaUrlKey = "ollama_url";
    private const string OllamaModelKey = "ollama_model";
    /// <summary>
    /// Preferences key holding the Unix-millisecond time of the last server reset this client has
    /// seen.
    /// </summary>
    private const string ResetStatusKey = "last_reset_at";
    /// <summary>
    /// Upper bound on each terminal list. The newest entry sits at index 0 and the oldest entries
    /// are dropped from the end.
    /// </summary>
    private const int ActivityLimit = 200;
    /// <summary>
    /// Gap between tiles, used by UpdateBlockTileMetrics both for spacing and when fitting tiles
    /// into the grid width.
    /// </summary>
    private const double TileSpacing = 4;
    private const double TileTargetSize = 95;
    private const double TileMinSize = 72;
    /// <summary>
    /// Most recent generated or loaded style profile. Its summary and tags feed the next model
    /// prompt as the existing local style.
    /// </summary>
    private LocalStyleProfile? _localStyle;
    /// <summary>
    /// Set while OnStyleWeightChanged rewrites other profiles' weights, so that nested slider
    /// events are ignored.
    /// </summary>
    private bool _isAdjustingStyleWeights;
    private bool _isStyleGenerating;
    /// <summary>
    /// Cancels the looping progress-bar sweep shown while a style profile is generated.
    /// </summary>
    private CancellationTokenSource? _styleProgressCts;
    private DateTimeOffset? _lastResetAt;
    /// <summary>
    /// Set to the reset time plus 30 minutes. While the clock is before it, the badge reads
    /// "Restarted".
    /// </summary>
    private DateTimeOffset? _resetStatusUntil;
    /// <summary>
    /// Keeps StartResetStatusTimer from stacking several one-minute dispatcher timers.
    /// </summary>
    private bool _resetStatusTimerActive;
    private bool _isAuthenticated;
    /// <summary>
    /// Generation counter for RefreshActiveListingsAsync. Each call takes the next number and stops
    /// adding rows once a newer call has started.
    /// </summary>
    private int _activeListingsRefresh;
    private static readonly Color ActiveNavColor = Color.FromArgb("#F2CB05");
    private static readonly Color InactiveNavColor = Colors.White;

    /// <summary>
    /// Signed-out users always see the auth view, whatever _activeTab holds. The other views need
    /// both a session and a matching tab name, compared case-sensitively here.
    /// </summary>
    public bool ShowAuth => !_isAuthenticated || _activeTab == "Auth";
    public bool ShowMain => _isAuthenticated && _activeTab == "Main";
    public bool ShowExplore => _isAuthenticated && _activeTab == "Explore";
    public bool ShowSettings => _isAuthenticated && _activeTab == "Settings";
    public bool ShowMyBlocks => _isAuthenticated && _activeTab == "MyBlocks";
    public bool ShowStyles => _isAuthenticated && _activeTab == "Styles";
    public bool ShowMarket => _isAuthenticated && _activeTab == "Market";
    /// <summary>
    /// Market sub-views also require the Market tab itself to be shown.
    /// </summary>
    public bool ShowMarketBalance => ShowMarket && _activeMarketTab == "Balance";
    public bool ShowMarketListings => ShowMarket && _activeMarketTab == "Listings";
    public bool ShowMarketPurchases => ShowMarket && _activeMarketTab == "Purchases";
    public bool ShowAccountActions => _isAuthenticated;
    public string AuthStatusMessage => _authStatusMessage;
    public bool HasAuthStatus => !string.IsNullOrWhiteSpace(_authStatusMessage);
    public string ServerStatusIcon => _serverOnline ? "🟢" : "🔴";
    /// <summary>
    /// Invariant culture with at most two decimals, so 12.5 shows as "12.5 COIN" and 3 as "3 COIN".
    /// </summary>
    public string BalanceText => _balance.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + " COIN";
    public int BlockTileSpan => _blockTileSpan;
    public double BlockTileSpacing => TileSpacing;
    public double BlockTileSize => _blockTileSize;
    public Color ExploreTabColor => GetNavColor("Explore");
    public Color MainTabColor => GetNavColor("Main");
    public Color MyBlocksTabColor => GetNavColor("MyBlocks");
    public Color StylesTabColor => GetNavColor("Styles");
    public Color MarketTabColor => GetNavColor("Market");
    public Color SettingsTabColor => GetNavColor("Settings");
    public string WhitepaperText => _whitepaperText;
    public string WhitepaperStatus => _whitepaperStatus;
    public string MarketStatusMessage => _marketStatus;
    public bool HasMarketStatus => !string.IsNullOrWhiteSpace(_marketStatus);
    public bool IsStyleGenerating => _isStyleGenerating;
    /// <summary>
    /// Depends on the clock, so bindings see a change only when UpdateViewState runs. The
    /// one-minute reset timer triggers that.
    /// </summary>
    public string ResetStatusText => IsRestartedActive ? "Restarted" : "Not restarted";
    public Color ResetStatusColor => IsRestartedActive ? Color.FromArgb("#F2CB05") : Color.FromArgb("#B8C8C2");
    public Color ResetStatusBackground => IsRestartedActive ? Color.FromArgb("#1C2E2A") : Color.FromArgb("#1A2322");
    private bool IsRestartedActive =>
        _resetStatusUntil.HasValue && DateTimeOffset.UtcNow < _resetStatusUntil.Value;
    public string StyleBlendSummary => _styleBlendSummary;
    public string StyleWeightTotalText => $"{_styleWeightTotal}%";
    public ObservableCollection<BlockItem> OwnedBlocks => _myBlocks;
    /// <summary>
    /// Compared ignoring case, so a picker value of "auction" also counts.
    /// </summary>
    public bool IsAuctionListing => string.Equals(_listingType, "Auction", StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Feeds both BlocksView and ExploreBlocksView. Every writer keeps it newest-first and at most
    /// 500 items.
    /// </summary>
    private readonly ObservableCollection<BlockItem> _blocks = new();
    /// <summary>
    /// Blocks owned by the current account or miner, rebuilt in full by RefreshMyBlocks.
    /// </summary>
    private readonly ObservableCollection<BlockItem> _myBlocks = new();
    private readonly StyleProfileService _styleProfile = new();
    private readonly OllamaClient _ollama = new();
    private readonly LocalStyleProfileStore _localStyleStore = new();
    private string _accountName = "";
    private int _blockTileSpan = 10;
    private double _blockTileSize = TileTargetSize;
    private string _whitepaperText = "Manifest will appear here after generation.";
    private string _whitepaperStatus = "Waiting for update...";
    private string _marketStatus = "";
    public ObservableCollection<string> LocalActivity { get; } = new();
    public ObservableCollection<string> GlobalActivity { get; } = new();
    private string _activeTab = "Auth";
    private string _activeMarketTab = "Balance";
    private string _authStatusMessage = "";
    private bool _serverOnline = true;
    public ObservableCollection<MarketListing> MyListings { get; } = new();
    public ObservableCollection<string> MarketPurchases { get; } = new();
    public ObservableCollection<MarketListing> ActiveListings { get; } = new();
    public ObservableCollection<LocalStyleProfile> StyleLibrary { get; } = new();
    public ObservableCollection<string> ListingTypeOptions { get; } = new() { "Auction", "Buy Now" };
    /// <summary>
    /// The constructor selects index 3 ("24h") by default. ResetLocalState moves the selection back
    /// to index 0.
    /// </summary>
    public ObservableCollection<string> ListingDurationOptions { get; } = new() { "1h", "6h", "12h", "24h", "48h", "72h" };
    private string _listingType = "Auction";
    private string _styleBlendSummary = "Blend weights to build your account style.";

    /// <summary>
    /// Named controls exist only after InitializeComponent, and every binding needs BindingContext
    /// set, so both steps come first.
    /// </summary>
    public MainPage()
    {
        InitializeComponent();
        BindingContext = this;

        // Falls back to a built-in default address when no server URL has been saved.
        _serverUrl = Preferences.Get(ServerUrlKey, "http://203.0.113.10:5041");
        // Device name is the starting miner id. The machine name is used only when the device
        // reports none.
        _minerId = Microsoft.Maui.Devices.DeviceInfo.Name ?? System.Environment.MachineName;
        _api = new ApiClient(_serverUrl);
        BlocksView.ItemsSource = _blocks;
        ExploreBlocksView.ItemsSource = _blocks;
        MyBlocksView.ItemsSource = _myBlocks;
        AuthNameEntry.Text = _minerId;
        AuthServerEntry.Text = _serverUrl;
        AuthPasswordEntry.Text = string.Empty;
        SettingsServerEntry.Text = _serverUrl;
        SettingsMinerEntry.Text = _minerId;
        SettingsSignedInLabel.Text = _minerId;
        LoadOllamaSettings();
        // _accountName is still empty here, so the cached balance is read under the key for the
        // device-derived miner id.
        LoadCachedBalance();
        // Restores the "Restarted" badge when a recent reset was stored, and starts its timer.
        LoadResetStatus();
        ListingTypePicker.SelectedIndex = 0;
        ListingDurationPicker.SelectedIndex = 3;
        UpdateViewState();
        SeedMarketLists();

        AppendLocal("CryptoGame Nexus terminal ready.");
        AppendLocal("Server: " + _serverUrl);
        AppendLocal("Miner: " + _minerId);
        AppendLocal("Type /help for commands.");

        RefreshStats();
        // Fire-and-forget: ConnectHubAsync catches its own failures and reports them to the
        // terminal and status labels.
        _ = ConnectHubAsync();
        // If the grids have not been laid out yet, their width is not positive and the method
        // leaves the defaults. The grid size-change handler recomputes once real widths exist.
        UpdateBlockTileMetrics();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Animations run only while the page is visible. Stopping them clears the flag that their
        // repeat callback checks.
        StartGlowAnimations();
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        StopGlowAnimations();
    }

    private async Task ConnectHubAsync()
    {
        var hubUrl = _serverUrl.TrimEnd('/') + "/hub";

        try
        {
            // Tears down the previous connection first. Cleanup errors are swallowed so that a
            // broken old connection cannot block the new one.
            if (_hub != null)
            {
                await _hub.StopAsync();
                await _hub.DisposeAsync();
            }
        }
        catch
        {
            // ignore cleanup issues
        }

        try
        {
            _hub = new HubConnectionBuilder()
                .WithUrl(hubUrl)
                .WithAutomaticReconnect()
                .Build();

            // Handlers are registered before StartAsync so that no early push is missed. SignalR
            // invokes them off the UI thread, hence the marshalling onto the main thread.
            _hub.On<Block>("NewBlock", block =>
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    AppendGlobal($"[block] #{block.Index} miner:{block.MinerId} data:{block.UserData}");
                    UpsertBlock(block);
                });
            });

            _hub.On<ChatMessage>("Message", message =>
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    AppendGlobal($"[{message.TimestampLocal}] {message.From}: {message.Text}");
                });
            });

            // A routine status push goes through HandleSystemStatus, which wipes local data only
            // when the reset time is newer than the last one seen.
            _hub.On<SystemStatusPayload>("SystemStatus", payload =>
            {
                MainThread.BeginInvokeOnMainThread(() => HandleSystemStatus(payload.ResetAtUnixMs));
            });

            // An explicit reset push always wipes local state, whatever reset time was recorded.
            _hub.On<SystemStatusPayload>("FactoryReset", payload =>
            {
                MainThread.BeginInvokeOnMainThread(() => HandleFactoryReset(payload.ResetAtUnixMs));
            });

            await _hub.StartAsync();
            SetHubStatus("Connected");
            SetServerOnline(true);
            AppendLocal("Hub connected: " + hubUrl);
            // Also asks over HTTP, so that a reset which happened while this client was
            // disconnected is still detected.
            await CheckSystemStatusAsync();
        }
        catch (Exception ex)
        {
            SetHubStatus("Disconnected");
            SetServerOnline(false);
            AppendLocal("Hub connect failed: " + ex.Message);
        }
    }

    /// <summary>
    /// Best-effort poll: an unsuccessful answer or any exception is ignored, so being offline is
    /// not reported twice.
    /// </summary>
    private async Task CheckSystemStatusAsync()
    {
        try
        {
            var (resetAt, success, _) = await _api.GetSystemStatusAsync();
            if (!success)
            {
                return;
            }

            HandleSystemStatus(resetAt);
        }
        catch
        {
            // ignore if offline
        }
    }

    /// <summary>
    /// A value of zero or less means the server reports no reset. Example: with 1000 recorded, a
    /// server value of 1000 only refreshes the badge, while 2000 clears everything. With nothing
    /// recorded yet, any positive value triggers the clear path.
    /// </summary>
    private void HandleSystemStatus(long resetAtUnixMs)
    {
        if (resetAtUnixMs <= 0)
        {
            return;
        }

        var resetAt = DateTimeOffset.FromUnixTimeMilliseconds(resetAtUnixMs);
        if (_lastResetAt.HasValue && resetAt <= _lastResetAt.Value)
        {
            ApplyResetStatus(resetAt);
            return;
        }

        HandleFactoryReset(resetAtUnixMs);
    }

    /// <summary>
    /// A missing timestamp (zero or less) is replaced by the current time, so the badge still shows
    /// for 30 minutes.
    /// </summary>
    private void HandleFactoryReset(long resetAtUnixMs)
    {
        var resetAt = resetAtUnixMs > 0
            ? DateTimeOffset.FromUnixTimeMilliseconds(resetAtUnixMs)
            : DateTimeOffset.UtcNow;
        ApplyResetStatus(resetAt);
        ResetLocalState();
        AppendLocal("Server factory reset detected. Local data cleared.");
    }

    /// <summary>
    /// Returns the client to a first-run state after a server reset: lists and market state are
    /// emptied, the saved style libraries of both the account and the miner names are overwritten
    /// with empty ones, the token is dropped and the user lands on the auth tab.
    /// </summary>
    private void ResetLocalState()
    {
        _blocks.Clear();
        _myBlocks.Clear();
        LocalActivity.Clear();
        GlobalActivity.Clear();
        MyListings.Clear();
        ActiveListings.Clear();
        MarketPurchases.Clear();
        StyleLibrary.Clear();
        SetMarketStatus(string.Empty);
        ListingBlockPicker.SelectedItem = null;
        ListingPriceEntry.Text = string.Empty;
        ListingTypePicker.SelectedIndex = 0;
        ListingDurationPicker.SelectedIndex = 0;
        _localStyle = null;
        // Resets the style profile from _myBlocks, which is now empty.
        _styleProfile.Reset(_myBlocks);
        if (!string.IsNullOrWhiteSpace(_accountName))
        {
            // Runs before _accountName is cleared below. Otherwise the account's saved library
            // could not be found by name any more.
            _localStyleStore.SaveLibrary(_accountName, Array.Empty<LocalStyleProfile>());
        }
        if (!string.IsNullOrWhiteSpace(_minerId))
        {
            _localStyleStore.SaveLibrary(_minerId, Array.Empty<LocalStyleProfile>());
        }
        _api.SetAuthToken(string.Empty);
        _accountName = string.Empty;
        _balance = 0;
        OnPropertyChanged(nameof(BalanceText));
        SetAuthenticated(false);
        SetActiveTab("Auth");
        SetAuthStatus("Server restarted. Please login again.");
        RefreshStats();
    }

    private void AppendLocal(string text)
    {
        // Safe to call from any thread, because AddActivity posts the change to the main thread.
        AddActivity(LocalActivity, text);
    }

    private void AppendGlobal(string text)
    {
        AddActivity(GlobalActivity, text);
        // Refreshes stats right away, and AddActivity refreshes again once the message is actually
        // inserted.
        RefreshStats();
    }

    /// <summary>
    /// Posts to the main thread so hub callbacks and background continuations can log. New text
    /// goes to index 0, and anything beyond ActivityLimit is removed from the tail.
    /// </summary>
    private void AddActivity(ObservableCollection<string> target, string text)
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            target.Insert(0, text);
            while (target.Count > ActivityLimit)
            {
                target.RemoveAt(target.Count - 1);
            }

            RefreshStats();
        });
    }

    /// <summary>
    /// Completed (Enter) and the submit button both funnel into the same command path.
    /// </summary>
    private async void OnLocalCommandCompleted(object? sender, EventArgs e)
    {
        await HandleCommandAsync();
    }

    private async void OnLocalCommandSubmit(object? sender, EventArgs e)
    {
        await HandleCommandAsync();
    }

    private async Task HandleCommandAsync()
    {
        // The entry is cleared before the command runs, so the user can type again while network
        // calls are awaited.
        var input = LocalCommandEntry.Text ?? string.Empty;
        LocalCommandEntry.Text = string.Empty;
        await HandleCommandAsync(input);
    }

    /// <summary>
    /// The input is trimmed and echoed first, then split at the first space. The command is
    /// lowercased and the argument keeps its case: "/MINE Hello World" runs "/mine" with "Hello
    /// World". Text without a leading slash is rejected.
    /// </summary>
    private async Task HandleCommandAsync(string input)
    {
        var trimmed = (input ?? string.Empty).Trim();
        if (string.IsNullOrWhiteSpace(trimmed))
        {
            return;
        }

        AppendLocal("> " + trimmed);

        if (!trimmed.StartsWith('/'))
        {
            AppendLocal("Commands must start with '/'. Try /help.");
            return;
        }

        // The count of 2 keeps every later space inside the argument, so messages and mining data
        // may contain spaces.
        var parts = trimmed.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        var command = parts[0].ToLowerInvariant();
        var argument = parts.Length > 1 ? parts[1] : string.Empty;

        switch (command)
        {
            case "/help":
                AppendLocal("Commands:");
                AppendLocal("/server <url>    - set or show server url");
                AppendLocal("/miner <name>    - set or show miner id");
                AppendLocal("/setup data | goal");
                AppendLocal("/mine <data>");
                AppendLocal("/latest");
                AppendLocal("/chain");
                AppendLocal("/find <index>    - broadcast block summary");
                AppendLocal("/msg <text>      - broadcast a message");
                AppendLocal("/clear, /gclear  - clear local/global terminal");
                break;
            case "/server":
                await SetServerAsync(argument);
                break;
            case "/miner":
                SetMiner(argument);
                break;
            case "/setup":
                await RunSetupAsync(argument);
                break;
            case "/mine":
                await RunMineAsync(argument);
                break;
            case "/latest":
                await RunLatestAsync();
                break;
            case "/chain":
                await RunChainAsync();
                break;
            case "/find":
                await RunFindAsync(argument);
                break;
            case "/msg":
                await RunMessageAsync(argument);
                break;
            case "/clear":
                // ClearActivity also posts to the main thread, so the clear lands after any insert
                // that is already queued.
                ClearActivity(LocalActivity);
                RefreshStats();
                break;
            case "/gclear":
                ClearActivity(GlobalActivity);
                RefreshStats();
                break;
            default:
                AppendLocal("Unknown command. Try /help.");
                break;
        }
    }

    /// <summary>
    /// With no argument it only prints the current URL. Otherwise the URL is normalized, the API is
    /// retargeted and the hub reconnects to the new host.
    /// </summary>
    private async Task SetServerAsync(string argument)
    {
        if (string.IsNullOrWhiteSpace(argument))
        {
            AppendLocal("Server: " + _serverUrl);
            return;
        }

        _serverUrl = NormalizeBaseUrl(argument);
        _api.SetBaseUrl(_serverUrl);
        AppendLocal("Server set to " + _serverUrl);
        RefreshStats();
        await ConnectHubAsync();
    }

    /// <summary>
    /// Ownership falls back to the miner id only while no account is signed in, so after login this
    /// change does not alter which blocks count as owned.
    /// </summary>
    private void SetMiner(string argument)
    {
        if (string.IsNullOrWhiteSpace(argument))
        {
            AppendLocal("Miner: " + _minerId);
        }
        else
        {
            _minerId = argument.Trim();
            AppendLocal("Miner set to " + _minerId);
            RefreshMyBlocks();
            RefreshStats();
        }
    }

    /// <summary>
    /// Parses "/setup data | goal", for example "/setup apples | grow" gives data "apples" and goal
    /// "grow", then prints the server's raw response body whether or not it succeeded.
    /// </summary>
    private async Task RunSetupAsync(string argument)
    {
        if (!TryParseSetup(argument, out var data, out var goal))
        {
            AppendLocal("Usage: /setup data | goal");
            return;
        }

        try
        {
            var response = await _api.SetupAsync(data, goal);
            var body = await response.Content.ReadAsStringAsync();
            AppendLocal(response.IsSuccessStatusCode ? "Setup created." : "Setup failed.");
            AppendLocal(body);
            SetServerOnline(true);
        }
        catch (Exception ex)
        {
            MarkOfflineFromException(ex);
            AppendLocal("Setup error: " + ex.Message);
        }
    }

    /// <summary>
    /// Flow: fetch the challenge, build the style text, run the proof-of-work, submit, then apply
    /// the result. A failed challenge stops early and suggests /setup.
    /// </summary>
    private async Task RunMineAsync(string argument)
    {
        if (string.IsNullOrWhiteSpace(argument))
        {
            AppendLocal("Usage: /mine <data>");
            return;
        }

        try
        {
            var (challenge, challengeBody, success) = await _api.GetChallengeAsync();
            if (!success || challenge == null)
            {
                AppendLocal("Failed to get mining challenge. Run /setup first.");
                if (!string.IsNullOrWhiteSpace(challengeBody))
                {
                    AppendLocal(challengeBody);
                }
                return;
            }
            SetServerOnline(true);

            AppendLocal($"Mining block #{challenge.Index} difficulty {challenge.Difficulty}...");
            // Base style text from _styleProfile, which RefreshMyBlocks last reset with the owned
            // blocks.
            var clientStyle = _styleProfile.BuildProfile(24);
            // Always awaits the local model before mining. Generating also stores a new profile in
            // the style library as a side effect.
            var localAi = await BuildLocalAiProfileAsync(argument, clientStyle);
            // A non-empty weighted library blend takes precedence. The single local model result
            // is appended only when no library entry has a positive weight.
            var blended = BuildWeightedStyleString();
            if (!string.IsNullOrWhiteSpace(blended))
            {
                clientStyle = (clientStyle + "\n" + blended).Trim();
            }
            else if (!string.IsNullOrWhiteSpace(localAi))
            {
                clientStyle = (clientStyle + "\nLocalAI: " + localAi).Trim();
            }
            // Task.Run keeps the mining loop off the UI thread. The challenge, miner id, data and
            // style are all captured before it starts.
            var submission = await Task.Run(() => Miner.Mine(challenge, _minerId, argument, clientStyle));
            var (response, result, body) = await _api.SubmitAsync(submission);

            // Counts as accepted only with a success status, Accepted true and a returned block.
            // Anything else falls to the rejection branch.
            if (response.IsSuccessStatusCode && result?.Accepted == true && result.Block != null)
            {
                AppendLocal("Block accepted:");
                AppendLocal(FormatBlock(result.Block));
                UpsertBlock(result.Block);
                SetServerOnline(true);
                // A positive balance in the reply is applied at once. Zero or less triggers a
                // separate balance fetch, so a real zero balance costs an extra request.
                if (result.Balance > 0)
                {
                    SetBalance(result.Balance);
                }
                else
                {
                    await RefreshBalanceAsync();
                }
            }
            else
            {
                AppendLocal("Block rejected.");
                // Prefers the server's parsed reason and falls back to the raw body. If both are
                // empty, only "Block rejected." is shown.
                if (!string.IsNullOrWhiteSpace(result?.Reason))
                {
                    AppendLocal(result.Reason);
                }
                else if (!string.IsNullOrWhiteSpace(body))
                {
                    AppendLocal(body);
                }
            }
        }
        catch (Exception ex)
        {
            MarkOfflineFromException(ex);
            AppendLocal("Mining error: " + ex.Message);
        }
    }

    private async Task RunLatestAsync()
    {
        try
        {
            // A null result is reported as an empty chain rather than as an error.
            var block = await _api.GetLatestAsync();
            if (block == null)
            {
                AppendLocal("No blocks yet.");
                return;
            }

            AppendLocal("Latest block:");
            AppendLocal(FormatBlock(block));
            UpsertBlock(block);
            SetServerOnline(true);
        }
        catch (Exception ex)
        {
            MarkOfflineFromException(ex);
            AppendLocal("Latest error: " + ex.Message);
        }
    }

    private async Task RunChainAsync()
    {
        try
        {
            // A null or empty chain leaves the existing block list untouched.
            var chain = await _api.GetChainAsync();
            if (chain == null || chain.Count == 0)
            {
                AppendLocal("Chain is empty.");
                return;
            }

            // Replaces the block lists with the whole chain (capped at 500 inside SetBlocks)
            // before printing the newest ten by index.
            SetBlocks(chain);
            SetServerOnline(true);
            var builder = new StringBuilder();
            foreach (var block in chain.OrderByDescending(block => block.Index).Take(10))
            {
                builder.AppendLine($"#{block.Index} {ShortHash(block.Hash)} miner:{block.MinerId} data:{block.UserData} nft:{ShortId(block.NftId)}");
            }

            AppendLocal("Loaded chain. Latest 10:");
            AppendLocal(builder.ToString().TrimEnd());
        }
        catch (Exception ex)
        {
            MarkOfflineFromException(ex);
            AppendLocal("Chain error: " + ex.Message);
        }
    }

    /// <summary>
    /// The argument must parse as an integer. The found block is broadcast as a chat summary, then
    /// the full chain is reloaded.
    /// </summary>
    private async Task RunFindAsync(string argument)
    {
        if (!int.TryParse(argument, out var index))
        {
            AppendLocal("Usage: /find <index>");
            return;
        }

        try
        {
            var block = await _api.GetBlockAsync(index);
            if (block == null)
            {
                AppendLocal("Block not found.");
                return;
            }

            UpsertBlock(block);

            var summary = $"find #{block.Index} miner:{block.MinerId} data:{block.UserData} hash:{ShortHash(block.Hash)}";
            await SendMessageAsync(summary);
            await RunChainAsync();
            SetServerOnline(true);
        }
        catch (Exception ex)
        {
            MarkOfflineFromException(ex);
            AppendLocal("Find error: " + ex.Message);
        }
    }

    private async Task RunMessageAsync(string argument)
    {
        if (string.IsNullOrWhiteSpace(argument))
        {
            AppendLocal("Usage: /msg <text>");
            return;
        }

        await SendMessageAsync(argument);
    }

    /// <summary>
    /// Requires an open hub connection. The message is sent under the current miner id, with
    /// surrounding spaces trimmed.
    /// </summary>
    private async Task SendMessageAsync(string text)
    {
        if (_hub == null || _hub.State != HubConnectionState.Connected)
        {
            AppendLocal("Hub not connected. Use /server <url> to reconnect.");
            return;
        }

        try
        {
            await _hub.InvokeAsync("SendMessage", _minerId, text.Trim());
        }
        catch (Exception ex)
        {
            AppendLocal("Send failed: " + ex.Message);
        }
    }

    /// <summary>
    /// Sorts by index, newest first, keeps 500 and builds image URLs from the current server URL.
    /// Changing the server therefore changes image links only on the next load.
    /// </summary>
    private void SetBlocks(IEnumerable<Block> blocks)
    {
        var baseUrl = NormalizeBaseUrl(_serverUrl);
        var mapped = blocks
            .OrderByDescending(block => block.Index)
            .Take(500)
            .Select(block => ToBlockItem(block, baseUrl))
            .ToList();

        _blocks.Clear();
        foreach (var item in mapped)
        {
            _blocks.Add(item);
        }

        RefreshMyBlocks();
        RefreshStats();
    }

    /// <summary>
    /// Replaces an item with the same index in place, or inserts a new one at the front whatever
    /// its index. Only an insertion trims to 500 and refreshes the owned list and stats.
    /// </summary>
    private void UpsertBlock(Block block)
    {
        var baseUrl = NormalizeBaseUrl(_serverUrl);
        var existing = _blocks.FirstOrDefault(item => item.Index == block.Index);
        var mapped = ToBlockItem(block, baseUrl);

        if (existing != null)
        {
            var position = _blocks.IndexOf(existing);
            _blocks[position] = mapped;
            return;
        }

        _blocks.Insert(0, mapped);
        while (_blocks.Count > 500)
        {
            _blocks.RemoveAt(_blocks.Count - 1);
        }

        RefreshMyBlocks();
        RefreshStats();
    }

    private static BlockItem ToBlockItem(Block block, string baseUrl)
    {
        return new BlockItem
        {
            Index = block.Index,
            MinerId = block.MinerId,
            OwnerUserName = block.OwnerUserName,
            UserData = block.UserData,
            Hash = block.Hash,
            PreviousHash = block.PreviousHash,
            RewardCoins = block.RewardCoins,
            NftId = block.NftId,
            NftPrompt = block.NftPrompt,
            NftCaption = block.NftCaption,
            Story = block.Story,
            StorySummary = block.StorySummary,
            BlockDescription = block.BlockDescription,
            TimestampUnixMs = block.TimestampUnixMs,
            ImageUrl = string.IsNullOrWhiteSpace(block.NftId) ? string.Empty : baseUrl + "/nft/" + block.NftId
        };
    }

    /// <summary>
    /// Splits at the first '|' only and trims both sides, so "a | b | c" gives data "a" and goal "b
    /// | c". Either side being blank fails.
    /// </summary>
    private static bool TryParseSetup(string argument, out string data, out string goal)
    {
        data = string.Empty;
        goal = string.Empty;

        if (string.IsNullOrWhiteSpace(argument))
        {
            return false;
        }

        var parts = argument.Split('|', 2, StringSplitOptions.TrimEntries);
        if (parts.Length < 2)
        {
            return false;
        }

        data = parts[0];
        goal = parts[1];
        return !string.IsNullOrWhiteSpace(data) && !string.IsNullOrWhiteSpace(goal);
    }

    private static string NormalizeBaseUrl(string baseUrl)
    {
        if (string.IsNullOrWhiteSpace(baseUrl))
        {
            return "http://localhost:5041";
        }

        var trimmed = baseUrl.Trim();
        if (!trimmed.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
            && !trimmed.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
        {
            trimmed = "https://" + trimmed;
        }

        return trimmed.TrimEnd('/');
    }

    /// <summary>
    /// A blank name yields an empty key, which callers treat as "do not read or write". "Alice"
    /// gives "balance_alice".
    /// </summary>
    private string GetBalanceKey(string userName)
    {
        if (string.IsNullOrWhiteSpace(userName))
        {
            return string.Empty;
        }

        return (BalanceKeyPrefix + userName).ToLowerInvariant();
    }

    /// <summary>
    /// Preferences keep the balance as a double, so it is cast back to decimal. A read failure
    /// falls back to zero. A blank key returns early without raising a change notification.
    /// </summary>
    private void LoadCachedBalance()
    {
        var key = GetBalanceKey(GetAccountNameOrMiner());
        if (string.IsNullOrWhiteSpace(key))
        {
            _balance = 0;
            return;
        }

        try
        {
            var cached = Preferences.Get(key, 0d);
            _balance = (decimal)cached;
        }
        catch
        {
            _balance = 0;
        }

        OnPropertyChanged(nameof(BalanceText));
    }

    /// <summary>
    /// The badge is restored for 30 minutes after the stored reset time. A stored value of zero
    /// means no reset has been recorded.
    /// </summary>
    private void LoadResetStatus()
    {
        try
        {
            var stored = Preferences.Get(ResetStatusKey, 0L);
            if (stored > 0)
            {
                _lastResetAt = DateTimeOffset.FromUnixTimeMilliseconds(stored);
                _resetStatusUntil = _lastResetAt.Value.AddMinutes(30);
                StartResetStatusTimer();
            }
        }
        catch
        {
            _lastResetAt = null;
            _resetStatusUntil = null;
        }

        UpdateViewState();
    }

    /// <summary>
    /// Persists the reset time, so a restarted app can compare it against the server's value in
    /// HandleSystemStatus.
    /// </summary>
    private void ApplyResetStatus(DateTimeOffset resetAt)
    {
        _lastResetAt = resetAt;
        _resetStatusUntil = resetAt.AddMinutes(30);
        Preferences.Set(ResetStatusKey, resetAt.ToUnixTimeMilliseconds());
        StartResetStatusTimer();
        UpdateViewState();
    }

    /// <summary>
    /// Ticks once a minute and re-announces the bindings until the 30-minute window passes. Then
    /// the callback returns false to stop the timer and clears the flag, so a later reset can start
    /// a new one.
    /// </summary>
    private void StartResetStatusTimer()
    {
        if (_resetStatusTimerActive || Dispatcher == null)
        {
            return;
        }

        _resetStatusTimerActive = true;
        Dispatcher.StartTimer(TimeSpan.FromMinutes(1), () =>
        {
            if (!IsRestartedActive)
            {
                _resetStatusTimerActive = false;
                UpdateViewState();
                return false;
            }

            UpdateViewState();
            return true;
        });
    }

    /// <summary>
    /// Negative values become zero. The result is saved under the current account-or-miner key and
    /// BalanceText is re-announced.
    /// </summary>
    private void SetBalance(decimal value)
    {
        _balance = value < 0 ? 0 : value;
        var key = GetBalanceKey(GetAccountNameOrMiner());
        if (!string.IsNullOrWhiteSpace(key))
        {
            Preferences.Set(key, (double)_balance);
        }
        OnPropertyChanged(nameof(BalanceText));
    }

    /// <summary>
    /// Signed out, the balance is set to zero, which also writes zero to the cache key of the
    /// current miner id. Signed in, a failed request logs the body but keeps the old balance.
    /// </summary>
    private async Task RefreshBalanceAsync()
    {
        if (!_isAuthenticated)
        {
            SetBalance(0);
            return;
        }

        try
        {
            var (balance, success, body) = await _api.GetBalanceAsync();
            if (success && balance.HasValue)
            {
                SetBalance(balance.Value);
                SetServerOnline(true);
            }
            else if (!string.IsNullOrWhiteSpace(body))
            {
                AppendLocal("Balance error: " + body);
            }
        }
        catch (Exception ex)
        {
            MarkOfflineFromException(ex);
            AppendLocal("Balance error: " + ex.Message);
        }
    }

    private static void ClearActivity(ObservableCollection<string> target)
    {
        MainThread.BeginInvokeOnMainThread(() => target.Clear());
    }

    /// <summary>
    /// Multi-line dump used by the terminal. The trailing newline is trimmed so AppendLocal gets
    /// one clean entry.
    /// </summary>
    private static string FormatBlock(Block block)
    {
        var builder = new StringBuilder();
        builder.AppendLine($"Index: {block.Index}");
        builder.AppendLine($"Hash: {block.Hash}");
        builder.AppendLine($"Prev: {block.PreviousHash}");
        builder.AppendLine($"Miner: {block.MinerId}");
        builder.AppendLine($"Owner: {block.OwnerUserName}");
        builder.AppendLine($"Data: {block.UserData}");
        builder.AppendLine($"Reward: {block.RewardCoins}");
        builder.AppendLine($"NFT: {block.NftId}");
        builder.AppendLine($"Caption: {block.NftCaption}");
        builder.AppendLine($"BlockDesc: {block.BlockDescription}");
        builder.AppendLine($"Story: {block.StorySummary}");
        return builder.ToString().TrimEnd();
    }

    /// <summary>
    /// First 10 characters, or the whole hash when it is shorter.
    /// </summary>
    private static string ShortHash(string hash)
    {
        return hash.Length <= 10 ? hash : hash.Substring(0, 10);
    }

    /// <summary>
    /// First 8 characters, or the whole id when it is shorter.
    /// </summary>
    private static string ShortId(string id)
    {
        return id.Length <= 8 ? id : id.Substring(0, 8);
    }

    /// <summary>
    /// The signed-in account name wins. Without one, the miner id serves as identity for ownership,
    /// cache keys and the style library.
    /// </summary>
    private string GetAccountNameOrMiner()
    {
        return string.IsNullOrWhiteSpace(_accountName) ? _minerId : _accountName;
    }

    /// <summary>
    /// The selection is cleared so that tapping the same block again raises the event. The detail
    /// page is given RunChainAsync as a delegate.
    /// </summary>
    private async void OnBlockSelected(object? sender, SelectionChangedEventArgs e)
    {
        if (e.CurrentSelection.FirstOrDefault() is not BlockItem block)
        {
            return;
        }

        if (sender is CollectionView view)
        {
            view.SelectedItem = null;
        }

        await Navigation.PushModalAsync(new BlockDetailPage(block, RunChainAsync));
    }

    private void SetHubStatus(string status)
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            HubValueLabel.Text = status;
        });
    }

    /// <summary>
    /// Runs on the main thread. Because _blocks is newest-first, its first item supplies the latest
    /// block, height and miner. The owner count uses the miner when a block has no owner. Floor and
    /// average prices are fixed text, while volume and market cap equal the item count.
    /// </summary>
    private void RefreshStats()
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            ServerValueLabel.Text = _serverUrl;
            MinerValueLabel.Text = _minerId;
            BlocksValueLabel.Text = _blocks.Count.ToString();
            var latest = _blocks.FirstOrDefault();
            LastBlockValueLabel.Text = latest?.Index.ToString() ?? "-";
            ChainHeightValueLabel.Text = latest?.Index.ToString() ?? "-";
            LatestMinerValueLabel.Text = latest?.MinerId ?? "-";
            MessagesValueLabel.Text = GlobalActivity.Count.ToString();
            var uniqueOwners = _blocks
                .Select(block => string.IsNullOrWhiteSpace(block.OwnerUserName) ? block.MinerId : block.OwnerUserName)
                .Where(name => !string.IsNullOrWhiteSpace(name))
                .Distinct()
                .Count();
            var itemCount = _blocks.Count;
            var marketCap = itemCount;
            FloorPriceValueLabel.Text = "1.00 COIN";
            AvgPriceValueLabel.Text = "1.00 COIN";
            VolumeValueLabel.Text = $"{marketCap} COIN";
            OwnersValueLabel.Text = uniqueOwners.ToString();
            ItemsValueLabel.Text = itemCount.ToString();
            MarketCapValueLabel.Text = $"{marketCap} COIN";
        });
    }

    /// <summary>
    /// A block is owned when its OwnerUserName, or its MinerId if no owner is set, matches the
    /// current identity ignoring case. The style profile and thumbnails are then rebuilt from the
    /// new set.
    /// </summary>
    private void RefreshMyBlocks()
    {
        var currentUser = GetAccountNameOrMiner();
        var mine = _blocks
            .Where(block =>
            {
                var owner = string.IsNullOrWhiteSpace(block.OwnerUserName) ? block.MinerId : block.OwnerUserName;
                return string.Equals(owner, currentUser, StringComparison.OrdinalIgnoreCase);
            })
            .OrderByDescending(block => block.Index)
            .ToList();

        _myBlocks.Clear();
        foreach (var item in mine)
        {
            _myBlocks.Add(item);
        }

        _styleProfile.Reset(_myBlocks);
        UpdateStyleThumbnails();
    }

    /// <summary>
    /// Re-announces every computed bindable property at once. The state setters all call this, so a
    /// change to any backing field is reflected wherever it is bound.
    /// </summary>
    private void UpdateViewState()
    {
        OnPropertyChanged(nameof(ShowAuth));
        OnPropertyChanged(nameof(ShowMain));
        OnPropertyChanged(nameof(ShowExplore));
        OnPropertyChanged(nameof(ShowSettings));
        OnPropertyChanged(nameof(ShowMyBlocks));
        OnPropertyChanged(nameof(ShowStyles));
        OnPropertyChanged(nameof(ShowMarket));
        OnPropertyChanged(nameof(ShowMarketBalance));
        OnPropertyChanged(nameof(ShowMarketListings));
        OnPropertyChanged(nameof(ShowMarketPurchases));
        OnPropertyChanged(nameof(ShowAccountActions));
        OnPropertyChanged(nameof(AuthStatusMessage));
        OnPropertyChanged(nameof(HasAuthStatus));
        OnPropertyChanged(nameof(ServerStatusIcon));
        OnPropertyChanged(nameof(BalanceText));
        OnPropertyChanged(nameof(BlockTileSpan));
        OnPropertyChanged(nameof(BlockTileSpacing));
        OnPropertyChanged(nameof(BlockTileSize));
        OnPropertyChanged(nameof(ExploreTabColor));
        OnPropertyChanged(nameof(MainTabColor));
        OnPropertyChanged(nameof(MyBlocksTabColor));
        OnPropertyChanged(nameof(StylesTabColor));
        OnPropertyChanged(nameof(MarketTabColor));
        OnPropertyChanged(nameof(SettingsTabColor));
        OnPropertyChanged(nameof(WhitepaperText));
        OnPropertyChanged(nameof(WhitepaperStatus));
        OnPropertyChanged(nameof(IsAuctionListing));
        OnPropertyChanged(nameof(MarketStatusMessage));
        OnPropertyChanged(nameof(HasMarketStatus));
        OnPropertyChanged(nameof(StyleBlendSummary));
        OnPropertyChanged(nameof(StyleWeightTotalText));
        OnPropertyChanged(nameof(IsStyleGenerating));
        OnPropertyChanged(nameof(ResetStatusText));
        OnPropertyChanged(nameof(ResetStatusColor));
        OnPropertyChanged(nameof(ResetStatusBackground));
    }

    /// <summary>
    /// Unlike the Show* properties, this comparison ignores case.
    /// </summary>
    private Color GetNavColor(string tab)
    {
        return string.Equals(_activeTab, tab, StringComparison.OrdinalIgnoreCase)
            ? ActiveNavColor
            : InactiveNavColor;
    }

    private void OnBlockGridSizeChanged(object? sender, EventArgs e)
    {
        UpdateBlockTileMetrics();
    }

    /// <summary>
    /// Example: width 1000 gives span floor(1004/99)=10 and size floor((1000-36)/10)=96. Width 700
    /// gives span 7, clamped up to 9, and size floor(668/9)=74. Width 600 gives span 9 and size 63,
    /// which is raised to 72 even though nine such tiles no longer fit.
    /// </summary>
    private void UpdateBlockTileMetrics()
    {
        // Uses whichever grid has been laid out. If neither has a positive width yet, the current
        // metrics stay.
        var width = ExploreBlocksView?.Width ?? 0;
        if (width <= 0)
        {
            width = MyBlocksView?.Width ?? 0;
        }

        if (width <= 0)
        {
            return;
        }

        var span = (int)Math.Floor((width + TileSpacing) / (TileTargetSize + TileSpacing));
        span = Math.Clamp(span, 9, 14);
        var size = Math.Floor((width - (span - 1) * TileSpacing) / span);

        // Drops columns while tiles are smaller than TileMinSize, but never below nine columns.
        while (span > 9 && size < TileMinSize)
        {
            span--;
            size = Math.Floor((width - (span - 1) * TileSpacing) / span);
        }

        if (size < TileMinSize)
        {
            size = TileMinSize;
        }

        _blockTileSpan = span;
        _blockTileSize = size;
        OnPropertyChanged(nameof(BlockTileSpan));
        OnPropertyChanged(nameof(BlockTileSize));
    }

    private void SetActiveTab(string tab)
    {
        _activeTab = tab;
        UpdateViewState();
    }

    private void SetMarketTab(string tab)
    {
        _activeMarketTab = tab;
        UpdateViewState();
    }

    private void SetAuthenticated(bool value)
    {
        _isAuthenticated = value;
        UpdateViewState();
    }

    private void SetAuthStatus(string message)
    {
        _authStatusMessage = message;
        UpdateViewState();
    }

    /// <summary>
    /// Notifies only on an actual change, because UpdateViewState re-raises dozens of properties.
    /// </summary>
    private void SetServerOnline(bool online)
    {
        if (_serverOnline == online)
        {
            return;
        }

        _serverOnline = online;
        UpdateViewState();
    }

    /// <summary>
    /// Read by each glow animation's repeat callback. Clearing it ends the loops after their
    /// current cycle.
    /// </summary>
    private bool _glowAnimating;
    private BlockItem? _selectedListingBlock;
    /// <summary>
    /// Sum of all library weights, shown as a percentage next to the style blend.
    /// </summary>
    private int _styleWeightTotal;

    /// <summary>
    /// The guard keeps a second OnAppearing from committing duplicate loops. Each glow gets its own
    /// range and period, so they drift out of phase.
    /// </summary>
    private void StartGlowAnimations()
    {
        if (_glowAnimating)
        {
            return;
        }

        _glowAnimating = true;
        AnimateGlow(GlowOne, minOpacity: 0.18, maxOpacity: 0.35, minScale: 0.95, maxScale: 1.15, duration: 7000u);
        AnimateGlow(GlowTwo, minOpacity: 0.12, maxOpacity: 0.28, minScale: 0.90, maxScale: 1.10, duration: 8500u);
        AnimateGlow(GlowThree, minOpacity: 0.10, maxOpacity: 0.26, minScale: 0.92, maxScale: 1.12, duration: 9200u);
    }

    private void StopGlowAnimations()
    {
        _glowAnimating = false;
        GlowOne.CancelAnimations();
        GlowTwo.CancelAnimations();
        GlowThree.CancelAnimations();
    }

    /// <summary>
    /// Opacity and scale rise together from their minimums to their maximums over one period. The
    /// cycle restarts while _glowAnimating is true. The handle name includes the element Id, so the
    /// three loops do not replace each other.
    /// </summary>
    private void AnimateGlow(VisualElement element, double minOpacity, double maxOpacity, double minScale, double maxScale, uint duration)
    {
        element.Opacity = minOpacity;
        element.Scale = minScale;

        var animation = new Animation();
        animation.Add(0, 1, new Animation(v => element.Opacity = v, minOpacity, maxOpacity, Easing.SinInOut));
        animation.Add(0, 1, new Animation(v => element.Scale = v, minScale, maxScale, Easing.SinInOut));

        animation.Commit(
            this,
            $"glow_{element.Id}",
            length: duration,
            easing: Easing.SinInOut,
            repeat: () => _glowAnimating);
    }

    /// <summary>
    /// Only HttpRequestException counts as the server being offline. An auth message is set only
    /// when none is showing, so a more specific one is kept.
    /// </summary>
    private void MarkOfflineFromException(Exception ex)
    {
        if (ex is HttpRequestException)
        {
            SetServerOnline(false);
            if (!HasAuthStatus)
            {
                SetAuthStatus("Server offline.");
            }
        }
    }

    /// <summary>
    /// The name is trimmed but the password is taken exactly as typed. A new server URL is applied
    /// and the hub reconnected before the credentials are sent.
    /// </summary>
    private async Task ApplyAuthAsync(string actionLabel, bool isCreate)
    {
        var name = AuthNameEntry.Text?.Trim() ?? string.Empty;
        var password = AuthPasswordEntry.Text ?? string.Empty;
        var serverInput = AuthServerEntry.Text?.Trim() ?? string.Empty;

        if (string.IsNullOrWhiteSpace(name) || string.IsNullOrWhiteSpace(password))
        {
            SetAuthStatus("Username and password are required.");
            return;
        }

        if (!string.IsNullOrWhiteSpace(serverInput))
        {
            _serverUrl = NormalizeBaseUrl(serverInput);
            _api.SetBaseUrl(_serverUrl);
            await ConnectHubAsync();
        }

        (bool Success, string Body, AuthResponse? Response) response;
        try
        {
            response = isCreate
                ? await _api.RegisterAsync(name, password)
                : await _api.LoginAsync(name, password);
            SetServerOnline(true);
        }
        catch (Exception ex)
        {
            SetServerOnline(false);
            SetAuthStatus("Server offline.");
            AppendLocal("Auth error: " + ex.Message);
            return;
        }

        // A success status without a token still counts as failure, and the server's body is shown
        // as the message when present.
        if (!response.Success || response.Response?.Token == null)
        {
            SetAuthStatus(string.IsNullOrWhiteSpace(response.Body) ? "Authentication failed." : response.Body);
            return;
        }

        _api.SetAuthToken(response.Response.Token);
        // The name returned by the server beats the typed name, and it also becomes the miner id,
        // so ownership and chat use the account name.
        _accountName = response.Response.UserName ?? name;
        _minerId = _accountName;
        SettingsSignedInLabel.Text = _accountName;
        SettingsServerEntry.Text = _serverUrl;
        SettingsMinerEntry.Text = _minerId;
        // Runs after _accountName is set, so the library loads under the account's key rather than
        // the device name.
        LoadLocalStyleLibrary();

        RefreshStats();
        RefreshMyBlocks();
        SetAuthStatus(string.Empty);
        SetAuthenticated(true);
        SetActiveTab("Main");
        // Shows the locally cached balance first, then replaces it with the server's value on the
        // next line.
        LoadCachedBalance();
        await RefreshBalanceAsync();
        await RefreshWhitepaperAsync();
        AppendLocal($"{actionLabel} as {_minerId}.");
        await RunChainAsync();
        // Checked last. A server reset newer than the recorded one wipes local state and signs the
        // user out again at once.
        await CheckSystemStatusAsync();
    }

    /// <summary>
    /// Each tab handler sends signed-out users back to the auth tab with a hint in the terminal.
    /// </summary>
    private void OnExploreTabClicked(object? sender, EventArgs e)
    {
        if (!_isAuthenticated)
        {
            AppendLocal("Please login to explore.");
            SetActiveTab("Auth");
            return;
        }
        SetActiveTab("Explore");
    }

    private void OnMyBlocksTabClicked(object? sender, EventArgs e)
    {
        if (!_isAuthenticated)
        {
            AppendLocal("Please login to view your blocks.");
            SetActiveTab("Auth");
            return;
        }
        // Rebuilt on entry so blocks received since the last visit appear under the current
        // identity.
        RefreshMyBlocks();
        SetActiveTab("MyBlocks");
    }

    private void OnMarketTabClicked(object? sender, EventArgs e)
    {
        if (!_isAuthenticated)
        {
            AppendLocal("Please login to open the market.");
            SetActiveTab("Auth");
            return;
        }
        SetActiveTab("Market");
        // Both refreshes start without being awaited and handle their own errors.
        _ = RefreshMarketListingsAsync();
        _ = RefreshActiveListingsAsync();
    }

    private void OnStylesTabClicked(object? sender, EventArgs e)
    {
        if (!_isAuthenticated)
        {
            AppendLocal("Please login to view styles.");
            SetActiveTab("Auth");
            return;
        }
        SetActiveTab("Styles");
        LoadLocalStyleLibrary();
    }

    private void OnMainTabClicked(object? sender, EventArgs e)
    {
        if (!_isAuthenticated)
        {
            AppendLocal("Please login to access the main console.");
            SetActiveTab("Auth");
            return;
        }
        SetActiveTab("Main");
    }

    private void OnSettingsTabClicked(object? sender, EventArgs e)
    {
        if (!_isAuthenticated)
        {
            AppendLocal("Please login to view settings.");
            SetActiveTab("Auth");
            return;
        }
        SetActiveTab("Settings");
        _ = RefreshWhitepaperAsync();
    }

    private void OnMarketBalanceClicked(object? sender, EventArgs e)
    {
        SetMarketTab("Balance");
    }

    private void OnMarketListingsClicked(object? sender, EventArgs e)
    {
        SetMarketTab("Listings");
    }

    private void OnMarketPurchasesClicked(object? sender, EventArgs e)
    {
        SetMarketTab("Purchases");
        // Reloads the active listings because the buy and bid buttons operate on that collection.
        _ = RefreshActiveListingsAsync();
    }

    private async void OnAuthLoginClicked(object? sender, EventArgs e)
    {
        await ApplyAuthAsync("Logged in", false);
    }

    private async void OnAuthCreateClicked(object? sender, EventArgs e)
    {
        await ApplyAuthAsync("Account created", true);
    }

    /// <summary>
    /// Clears the token, account name and balance. The miner id keeps the last account name, and
    /// the block and style lists stay as they are. The balance field is set directly, so the cached
    /// value survives for the next login.
    /// </summary>
    private void OnAuthLogoutClicked(object? sender, EventArgs e)
    {
        SetAuthenticated(false);
        SetActiveTab("Auth");
        _api.SetAuthToken(string.Empty);
        _accountName = "";
        _localStyle = null;
        SetAuthStatus("Logged out.");
        AppendLocal("Logged out.");
        SettingsSignedInLabel.Text = "-";
        _balance = 0;
        OnPropertyChanged(nameof(BalanceText));
    }

    /// <summary>
    /// Blank fields leave the matching setting unchanged. Only the model URL and model name are
    /// saved to Preferences here. The server URL and miner id live in fields until the next change.
    /// </summary>
    private async void OnSettingsApplyClicked(object? sender, EventArgs e)
    {
        if (!string.IsNullOrWhiteSpace(SettingsServerEntry.Text))
        {
            _serverUrl = NormalizeBaseUrl(SettingsServerEntry.Text);
            _api.SetBaseUrl(_serverUrl);
            AuthServerEntry.Text = _serverUrl;
            await ConnectHubAsync();
        }

        if (!string.IsNullOrWhiteSpace(SettingsMinerEntry.Text))
        {
            _minerId = SettingsMinerEntry.Text.Trim();
            AuthNameEntry.Text = _minerId;
        }

        var ollamaUrl = SettingsOllamaUrlEntry.Text?.Trim();
        if (!string.IsNullOrWhiteSpace(ollamaUrl))
        {
            Preferences.Set(OllamaUrlKey, ollamaUrl);
            _ollama.SetBaseUrl(ollamaUrl);
        }

        var ollamaModel = SettingsOllamaModelEntry.Text?.Trim();
        if (!string.IsNullOrWhiteSpace(ollamaModel))
        {
            Preferences.Set(OllamaModelKey, ollamaModel);
            _ollama.SetModel(ollamaModel);
        }

        SettingsSignedInLabel.Text = _minerId;
        LoadLocalStyleLibrary();
        RefreshStats();
        RefreshMyBlocks();
        AppendLocal("Settings updated.");
    }

    /// <summary>
    /// Placeholder row shown until purchases are listed.
    /// </summary>
    private void SeedMarketLists()
    {
        if (MarketPurchases.Count == 0)
        {
            MarketPurchases.Add("No purchases yet.");
        }
    }

    /// <summary>
    /// The listing comes from the button's CommandParameter. The balance is fetched first, and a
    /// price above it stops the purchase locally. After a success, listings, chain ownership and
    /// balance are all reloaded.
    /// </summary>
    private async void OnBuyListingClicked(object? sender, EventArgs e)
    {
        if (sender is not Button { CommandParameter: MarketListing listing })
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(listing.Id))
        {
            SetMarketStatus("Listing unavailable. Refresh the market.");
            return;
        }

        try
        {
            await RefreshBalanceAsync();
            if (listing.Price > _balance)
            {
                SetMarketStatus($"Balance too low. Need {listing.Price:0.##} COIN, you have {_balance:0.##} COIN.");
                return;
            }

            var (success, body) = await _api.PurchaseListingAsync(new PurchaseRequest
            {
                ListingId = listing.Id
            });

            if (!success)
            {
                // Shows the server's "error" field when the body is JSON, otherwise the raw body
                // or a default message.
                var message = TryExtractError(body) ?? "Purchase failed.";
                SetMarketStatus(message);
                AppendLocal(message);
                return;
            }

            SetMarketStatus("Purchase completed.");
            AppendLocal($"Purchased block #{listing.BlockIndex}.");
            await RefreshActiveListingsAsync();
            await RunChainAsync();
            await RefreshBalanceAsync();
        }
        catch (Exception ex)
        {
            MarkOfflineFromException(ex);
            AppendLocal("Purchase error: " + ex.Message);
        }
    }

    /// <summary>
    /// Bids are parsed with the invariant culture and NumberStyles.Any, so "12.5" is 12.5 while
    /// "12,5" reads as 125 because the comma is taken as a group separator. Zero or negative bids
    /// are refused.
    /// </summary>
    private async void OnBidListingClicked(object? sender, EventArgs e)
    {
        if (sender is not Button { CommandParameter: MarketListing listing })
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(listing.Id))
        {
            SetMarketStatus("Listing unavailable. Refresh the market.");
            return;
        }

        if (!decimal.TryParse(listing.BidAmountText, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var amount)
            || amount <= 0)
        {
            AppendLocal("Enter a valid bid.");
            return;
        }

        try
        {
            await RefreshBalanceAsync();
            // Local check against the freshly fetched balance. The server still decides whether
            // the bid is accepted.
            if (amount > _balance)
            {
                SetMarketStatus($"Balance too low for bid. Need {amount:0.##} COIN, you have {_balance:0.##} COIN.");
                return;
            }

            var (success, body) = await _api.PlaceBidAsync(new BidRequest
            {
                ListingId = listing.Id,
                Amount = amount
            });

            if (!success)
            {
                var message = TryExtractError(body) ?? "Bid failed.";
                SetMarketStatus(message);
                AppendLocal(message);
                return;
            }

            SetMarketStatus("Bid placed.");
            AppendLocal($"Bid placed on block #{listing.BlockIndex}.");
            await RefreshActiveListingsAsync();
        }
        catch (Exception ex)
        {
            MarkOfflineFromException(ex);
            AppendLocal("Bid error: " + ex.Message);
        }
    }

    /// <summary>
    /// After removal, both the user's own listings and the public active listings are reloaded.
    /// </summary>
    private async void OnDeleteListingClicked(object? sender, EventArgs e)
    {
        if (sender is not Button { CommandParameter: MarketListing listing })
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(listing.Id))
        {
            SetMarketStatus("Listing unavailable. Refresh the market.");
            return;
        }

        try
        {
            var (success, body) = await _api.DeleteListingAsync(listing.Id);
            if (!success)
            {
                var message = TryExtractError(body) ?? "Delete failed.";
                SetMarketStatus(message);
                AppendLocal(message);
                return;
            }

            SetMarketStatus("Listing removed.");
            AppendLocal($"Listing #{listing.BlockIndex} removed.");
            await RefreshMarketListingsAsync();
            await RefreshActiveListingsAsync();
        }
        catch (Exception ex)
        {
            MarkOfflineFromException(ex);
            AppendLocal("Delete error: " + ex.Message);
        }
    }

    /// <summary>
    /// Listings are ordered by end time, and listings without one (EndsAt null) come last. Each row
    /// is marked as owned when its owner matches the current identity ignoring case. Blocks missing
    /// locally are fetched one at a time and inserted into _blocks.
    /// </summary>
    private async Task RefreshActiveListingsAsync()
    {
        var refresh = ++_activeListingsRefresh;
        try
        {
            var listings = await _api.GetListingsAsync();
            // A newer refresh has started while this one awaited, so its results are discarded.
            if (refresh != _activeListingsRefresh)
            {
                return;
            }

            ActiveListings.Clear();
            if (listings == null || listings.Count == 0)
            {
                return;
            }

            var baseUrl = NormalizeBaseUrl(_serverUrl);
            var currentUser = GetAccountNameOrMiner();
            // A missing EndsAt is treated as the latest possible time, so it sorts after every
            // timed listing.
            foreach (var listing in listings.OrderBy(item => item.EndsAt ?? DateTimeOffset.MaxValue))
            {
                listing.IsOwner = !string.IsNullOrWhiteSpace(currentUser)
                    && string.Equals(listing.OwnerUserName, currentUser, StringComparison.OrdinalIgnoreCase);
                var blockItem = _blocks.FirstOrDefault(item => item.Index == listing.BlockIndex);
                if (blockItem == null)
                {
                    var remoteBlock = await _api.GetBlockAsync(listing.BlockIndex);
                    if (remoteBlock != null)
                    {
                        UpsertBlock(remoteBlock);
                        blockItem = ToBlockItem(remoteBlock, baseUrl);
                    }
                }

                if (blockItem != null)
                {
                    listing.ImageUrl = string.IsNullOrWhiteSpace(blockItem.NftId)
                        ? string.Empty
                        : baseUrl + "/nft/" + blockItem.NftId;
                    // The description falls back from BlockDescription to NftCaption to UserData,
                    // whichever is first non-blank.
                    listing.DescriptionText = !string.IsNullOrWhiteSpace(blockItem.BlockDescription)
                        ? blockItem.BlockDescription
                        : !string.IsNullOrWhiteSpace(blockItem.NftCaption)
                            ? blockItem.NftCaption
                            : blockItem.UserData;
                }

                // Checked again inside the loop because a block fetch above may have let a newer
                // refresh start.
                if (refresh != _activeListingsRefresh)
                {
                    return;
                }

                ActiveListings.Add(listing);
            }
        }
        catch (Exception ex)
        {
            MarkOfflineFromException(ex);
            AppendLocal("Listings error: " + ex.Message);
        }
    }

    private void SetMarketStatus(string message)
    {
        _marketStatus = message ?? string.Empty;
        UpdateViewState();
    }

    private void OnListingBlockChanged(object? sender, EventArgs e)
    {
        if (ListingBlockPicker.SelectedItem is BlockItem block)
        {
            _selectedListingBlock = block;
        }
        else
        {
            _selectedListingBlock = null;
        }
    }

    /// <summary>
    /// A null or blank selection counts as "Auction".
    /// </summary>
    private void OnListingTypeChanged(object? sender, EventArgs e)
    {
        var value = ListingTypePicker.SelectedItem?.ToString();
        _listingType = string.IsNullOrWhiteSpace(value) ? "Auction" : value;
        OnPropertyChanged(nameof(IsAuctionListing));
    }

    /// <summary>
    /// The price must parse as a positive invariant-culture decimal. Only auctions send a duration;
    /// buy-now listings send null.
    /// </summary>
    private async void OnCreateListingClicked(object? sender, EventArgs e)
    {
        if (_selectedListingBlock == null)
        {
            AppendLocal("Select a block to list.");
            return;
        }

        if (!decimal.TryParse(ListingPriceEntry.Text, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var price)
            || price <= 0)
        {
            AppendLocal("Enter a valid price.");
            return;
        }

        int? durationHours = null;
        if (IsAuctionListing)
        {
            var durationText = ListingDurationPicker.SelectedItem?.ToString() ?? string.Empty;
            if (!TryParseDuration(durationText, out var hours))
            {
                AppendLocal("Select auction duration.");
                return;
            }

            durationHours = hours;
        }

        try
        {
            var request = new CreateListingRequest
            {
                BlockIndex = _selectedListingBlock.Index,
                ListingType = _listingType,
                Price = price,
                DurationHours = durationHours
            };

            var (success, body) = await _api.CreateListingAsync(request);
            if (!success)
            {
                AppendLocal(string.IsNullOrWhiteSpace(body) ? "Listing failed." : body);
                return;
            }

            AppendLocal("Listing created.");
            await RefreshMarketListingsAsync();
            await RefreshActiveListingsAsync();
        }
        catch (Exception ex)
        {
            MarkOfflineFromException(ex);
            AppendLocal("Listing error: " + ex.Message);
        }
    }

    /// <summary>
    /// Strips any trailing 'h' or 'H' before parsing, so "24h" gives 24. Values below 1 are
    /// rejected, so "0h" fails.
    /// </summary>
    private static bool TryParseDuration(string text, out int hours)
    {
        hours = 0;
        if (string.IsNullOrWhiteSpace(text))
        {
            return false;
        }
        var trimmed = text.Trim().TrimEnd('h', 'H');
        return int.TryParse(trimmed, out hours) && hours >= 1;
    }

    /// <summary>
    /// Does nothing while signed out. Only active listings are kept, newest creation first.
    /// </summary>
    private async Task RefreshMarketListingsAsync()
    {
        if (!_isAuthenticated)
        {
            return;
        }

        try
        {
            var listings = await _api.GetMyListingsAsync();
            MyListings.Clear();

            if (listings == null || listings.Count == 0)
            {
                return;
            }

            foreach (var listing in listings.Where(item => item.IsActive).OrderByDescending(item => item.CreatedAt))
            {
                MyListings.Add(listing);
            }
        }
        catch (Exception ex)
        {
            MarkOfflineFromException(ex);
            AppendLocal("Market error: " + ex.Message);
        }
    }

    /// <summary>
    /// Blank input returns null so callers can use their own default. A JSON body with a string
    /// "error" property returns that text, for example {"error":"Too low"} gives "Too low".
    /// Anything else, including parse failures, returns the body unchanged.
    /// </summary>
    private static string? TryExtractError(string? body)
    {
        if (string.IsNullOrWhiteSpace(body))
        {
            return null;
        }

        try
        {
            using var doc = JsonDocument.Parse(body);
            if (doc.RootElement.TryGetProperty("error", out var errorElement))
            {
                return errorElement.GetString();
            }
        }
        catch
        {
            // Fall back to raw body.
        }

        return body;
    }

    private async void OnWhitepaperRefreshClicked(object? sender, EventArgs e)
    {
        await RefreshWhitepaperAsync(force: true);
    }

    /// <summary>
    /// force is passed through to the server. On failure the previous manifest text stays and only
    /// the status line changes.
    /// </summary>
    private async Task RefreshWhitepaperAsync(bool force = false)
    {
        try
        {
            // Status is shown before the request, so the user sees progress while the manifest is
            // generated.
            _whitepaperStatus = "Generating manifest...";
            UpdateViewState();

            var (manifest, updatedAt, success, body) = await _api.GetGlobalManifestAsync(force);
            if (success && !string.IsNullOrWhiteSpace(manifest))
            {
                _whitepaperText = manifest.Trim();
                _whitepaperStatus = string.IsNullOrWhiteSpace(updatedAt)
                    ? "Updated just now."
                    : "Updated " + updatedAt;
                SetServerOnline(true);
            }
            else
            {
                _whitepaperStatus = string.IsNullOrWhiteSpace(body)
                    ? "Manifest unavailable."
                    : body;
            }
        }
        catch (Exception ex)
        {
            MarkOfflineFromException(ex);
            _whitepaperStatus = "Manifest error: " + ex.Message;
        }

        UpdateViewState();
    }

    /// <summary>
    /// Applies saved or default model settings to both the settings fields and the _ollama client.
    /// </summary>
    private void LoadOllamaSettings()
    {
        var url = Preferences.Get(OllamaUrlKey, "http://localhost:11434");
        var model = Preferences.Get(OllamaModelKey, "deepseek-r1:8b");
        SettingsOllamaUrlEntry.Text = url;
        SettingsOllamaModelEntry.Text = model;
        _ollama.SetBaseUrl(url);
        _ollama.SetModel(model);
    }

    /// <summary>
    /// Asks the local model for a JSON profile built from the mining text, the current local style,
    /// the base style and up to eight owned blocks. An unparsable reply becomes a fallback profile
    /// from the raw reply, and an exception becomes one from the mining text. The result gets a new
    /// id and timestamp, goes into the library and returns as labelled lines.
    /// </summary>
    private async Task<string> BuildLocalAiProfileAsync(string mineText, string currentStyle)
    {
        SetStyleGenerating(true);
        LocalStyleProfile? created = null;
        try
        {
            var digest = BuildOwnedBlocksDigest();
            var existing = _localStyle == null
                ? string.Empty
                : $"{_localStyle.Summary} Tags:{string.Join(", ", _localStyle.Tags)}";
            var prompt =
                $"Return strict JSON only. No extra text.\n" +
                "Schema:\n" +
                "{\n" +
                "  \"summary\": \"2-4 sentence profile\",\n" +
                "  \"tags\": [\"five short tags\"],\n" +
                "  \"palette\": [\"up to 3 colors\"],\n" +
                "  \"motifs\": [\"up to 3 motifs\"],\n" +
                "  \"tone\": \"short tone phrase\"\n" +
                "}\n\n" +
                $"User mining input: \"{mineText}\"\n" +
                $"Existing local style: {existing}\n" +
                $"Existing style profile: {currentStyle}\n\n" +
                $"Owned blocks memory:\n{digest}";

            var response = await _ollama.GenerateAsync(
                prompt,
                "You output valid JSON only. No explanations.");

            if (TryParseLocalStyle(response, out var profile))
            {
                created = profile;
            }
            else
            {
                created = BuildFallbackStyle(response ?? string.Empty, mineText);
            }
        }
        catch
        {
            created = BuildFallbackStyle(string.Empty, mineText);
        }
        finally
        {
            // Runs on every path, so the progress indicator always stops even when generation
            // throws.
            SetStyleGenerating(false);
        }

        if (created == null)
        {
            return string.Empty;
        }

        created.Id = Guid.NewGuid().ToString("N");
        // Records how many blocks the user owned when this profile was made.
        created.BlockCount = _myBlocks.Count;
        created.UpdatedAt = DateTimeOffset.UtcNow;
        AddStyleToLibraryOnUiThread(created);

        return BuildLocalStyleString(created);
    }

    /// <summary>
    /// Ignores repeated values. Property notification and the progress bar must run on the main
    /// thread, so off-thread calls are posted there.
    /// </summary>
    private void SetStyleGenerating(bool value)
    {
        if (_isStyleGenerating == value)
        {
            return;
        }

        _isStyleGenerating = value;
        if (MainThread.IsMainThread)
        {
            OnPropertyChanged(nameof(IsStyleGenerating));
            if (value)
            {
                StartStyleProgress();
            }
            else
            {
                StopStyleProgress();
            }
            return;
        }

        MainThread.BeginInvokeOnMainThread(() =>
        {
            OnPropertyChanged(nameof(IsStyleGenerating));
            if (value)
            {
                StartStyleProgress();
            }
            else
            {
                StopStyleProgress();
            }
        });
    }

    /// <summary>
    /// Cancels any earlier loop first. The bar sweeps 0 to 1 over 900 ms, pauses 100 ms and
    /// repeats. Cancellation surfaces as an exception from Task.Delay, which is swallowed, and the
    /// bar is reset in finally.
    /// </summary>
    private void StartStyleProgress()
    {
        StopStyleProgress();
        _styleProgressCts = new CancellationTokenSource();
        var token = _styleProgressCts.Token;
        MainThread.BeginInvokeOnMainThread(async () =>
        {
            try
            {
                while (!token.IsCancellationRequested)
                {
                    if (StyleProgressBar != null)
                    {
                        StyleProgressBar.Progress = 0;
                        await StyleProgressBar.ProgressTo(1, 900, Easing.Linear);
                    }
                    await Task.Delay(100, token);
                }
            }
            catch
            {
                // ignore
            }
            finally
            {
                if (StyleProgressBar != null)
                {
                    StyleProgressBar.Progress = 0;
                }
            }
        });
    }

    /// <summary>
    /// The token source is dropped after cancelling, and the bar is zeroed at once instead of
    /// waiting for the loop's finally.
    /// </summary>
    private void StopStyleProgress()
    {
        try
        {
            _styleProgressCts?.Cancel();
        }
        catch
        {
            // ignore
        }
        _styleProgressCts = null;
        if (StyleProgressBar != null)
        {
            StyleProgressBar.Progress = 0;
        }
    }

    /// <summary>
    /// Runs inline on the main thread and posts otherwise, because StyleLibrary is bound to the UI.
    /// </summary>
    private void AddStyleToLibraryOnUiThread(LocalStyleProfile profile)
    {
        if (MainThread.IsMainThread)
        {
            AddStyleToLibrary(profile);
            return;
        }

        MainThread.BeginInvokeOnMainThread(() => AddStyleToLibrary(profile));
    }

    /// <summary>
    /// Prefers the model's raw reply over the mining text, clipped to 240 characters. If both are
    /// blank, a generic summary is used.
    /// </summary>
    private static LocalStyleProfile BuildFallbackStyle(string response, string mineText)
    {
        var summary = ClipText(string.IsNullOrWhiteSpace(response) ? mineText : response, 240);
        if (string.IsNullOrWhiteSpace(summary))
        {
            summary = "Emergent local style from recent mining activity.";
        }
        return new LocalStyleProfile { Summary = summary };
    }

    /// <summary>
    /// Newlines become spaces. Text longer than maxLength is cut there, trimmed and given "...", so
    /// 300 characters with a limit of 240 yield at most 243.
    /// </summary>
    private static string ClipText(string text, int maxLength)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return string.Empty;
        }

        var trimmed = text.Trim().Replace("\r", " ").Replace("\n", " ");
        if (trimmed.Length <= maxLength)
        {
            return trimmed;
        }

        return trimmed.Substring(0, maxLength).Trim() + "...";
    }

    /// <summary>
    /// Up to eight newest owned blocks as "#12: text". The text is BlockDescription, or UserData
    /// when that is blank.
    /// </summary>
    private string BuildOwnedBlocksDigest()
    {
        if (_myBlocks.Count == 0)
        {
            return "No owned blocks yet.";
        }

        var lines = _myBlocks
            .OrderByDescending(b => b.Index)
            .Take(8)
            .Select(b =>
            {
                var desc = string.IsNullOrWhiteSpace(b.BlockDescription)
                    ? b.UserData
                    : b.BlockDescription;
                return $"#{b.Index}: {desc}";
            });
        return string.Join("\n", lines);
    }

    /// <summary>
    /// Loads the saved library for the current identity, newest first, and makes the newest entry
    /// _localStyle. Thumbnails are attached and weights normalized in memory. The library is
    /// written back only when a thumbnail changed.
    /// </summary>
    private void LoadLocalStyleLibrary()
    {
        StyleLibrary.Clear();
        var key = GetAccountNameOrMiner();
        var saved = _localStyleStore.LoadLibrary(key);
        var updated = false;
        foreach (var item in saved.OrderByDescending(item => item.UpdatedAt))
        {
            updated |= AttachStyleThumbnail(item);
            StyleLibrary.Add(item);
        }
        _localStyle = saved.OrderByDescending(item => item.UpdatedAt).FirstOrDefault();
        NormalizeStyleWeights();
        UpdateStyleBlendSummary();
        if (updated)
        {
            _localStyleStore.SaveLibrary(key, StyleLibrary);
        }
    }

    /// <summary>
    /// A new profile gets 100% only when the library is empty or all weights are zero. Otherwise it
    /// starts at 0%, so the existing blend is kept. At most 20 entries are kept, and the oldest at
    /// the end are dropped.
    /// </summary>
    private void AddStyleToLibrary(LocalStyleProfile profile)
    {
        AttachStyleThumbnail(profile);
        var total = StyleLibrary.Sum(item => item.WeightPercent);
        profile.WeightPercent = StyleLibrary.Count == 0 || total == 0 ? 100 : 0;
        StyleLibrary.Insert(0, profile);
        while (StyleLibrary.Count > 20)
        {
            StyleLibrary.RemoveAt(StyleLibrary.Count - 1);
        }
        _localStyle = profile;
        _localStyleStore.SaveLibrary(GetAccountNameOrMiner(), StyleLibrary);
        NormalizeStyleWeights();
        UpdateStyleBlendSummary();
    }

    /// <summary>
    /// The summary falls back to a hint when no entry has a positive weight. UpdateViewState
    /// re-announces the total and the summary.
    /// </summary>
    private void UpdateStyleBlendSummary()
    {
        _styleWeightTotal = StyleLibrary.Sum(item => item.WeightPercent);
        var weighted = BuildWeightedStyleString();
        _styleBlendSummary = string.IsNullOrWhiteSpace(weighted) ? "Blend weights to build your account style." : weighted;
        UpdateViewState();
    }

    /// <summary>
    /// Lists up to five profiles with positive weight, heaviest first, in the "LocalStyleBlend:"
    /// format sent with mined blocks. OrderByDescending is stable, so equal weights keep their
    /// library order.
    /// </summary>
    private string BuildWeightedStyleString()
    {
        var items = StyleLibrary
            .Where(item => item.WeightPercent > 0)
            .OrderByDescending(item => item.WeightPercent)
            .Take(5)
            .ToList();
        if (items.Count == 0)
        {
            return string.Empty;
        }

        var builder = new StringBuilder();
        builder.AppendLine("LocalStyleBlend:");
        foreach (var item in items)
        {
            var tags = item.Tags.Count > 0 ? string.Join(", ", item.Tags) : "none";
            var palette = item.Palette.Count > 0 ? string.Join(", ", item.Palette) : "none";
            var motifs = item.Motifs.Count > 0 ? string.Join(", ", item.Motifs) : "none";
            var display = string.IsNullOrWhiteSpace(item.Name) ? item.Summary : item.Name + " - " + item.Summary;
            builder.AppendLine($"Weight {item.WeightPercent}%: {display}");
            builder.AppendLine($"Tags: {tags}");
            builder.AppendLine($"Palette: {palette}");
            builder.AppendLine($"Motifs: {motifs}");
            if (!string.IsNullOrWhiteSpace(item.Tone))
            {
                builder.AppendLine($"Tone: {item.Tone}");
            }
        }

        return builder.ToString().Trim();
    }

    /// <summary>
    /// Rescales weights to total 100. All zero gives the first entry 100. Otherwise each weight is
    /// scaled and rounded, and the first absorbs the rounding gap. Example: 30, 30, 30 (total 90)
    /// round to 33 each, 99 in all, so the first becomes 34.
    /// </summary>
    private void NormalizeStyleWeights()
    {
        if (StyleLibrary.Count == 0)
        {
            return;
        }

        var total = StyleLibrary.Sum(item => item.WeightPercent);
        if (total == 100)
        {
            return;
        }

        if (total <= 0)
        {
            StyleLibrary[0].WeightPercent = 100;
            for (var i = 1; i < StyleLibrary.Count; i++)
            {
                StyleLibrary[i].WeightPercent = 0;
            }
            return;
        }

        var scaled = StyleLibrary.Select(item => (Item: item, Value: (int)Math.Round(item.WeightPercent * 100.0 / total))).ToList();
        var scaledTotal = scaled.Sum(item => item.Value);
        var diff = 100 - scaledTotal;
        if (scaled.Count > 0)
        {
            scaled[0] = (scaled[0].Item, scaled[0].Value + diff);
        }

        foreach (var entry in scaled)
        {
            entry.Item.WeightPercent = Math.Clamp(entry.Value, 0, 100);
        }
    }

    /// <summary>
    /// The name is trimmed, and the library is saved on every unfocus even when the name did not
    /// change.
    /// </summary>
    private void OnStyleNameUnfocused(object? sender, FocusEventArgs e)
    {
        if (sender is not Entry { BindingContext: LocalStyleProfile profile } entry)
        {
            return;
        }

        var updated = entry.Text?.Trim() ?? string.Empty;
        if (!string.Equals(profile.Name, updated, StringComparison.Ordinal))
        {
            profile.Name = updated;
        }
        _localStyleStore.SaveLibrary(GetAccountNameOrMiner(), StyleLibrary);
    }

    /// <summary>
    /// With one profile the weight is pinned at 100. Otherwise the slider value is rounded and
    /// clamped, and the other profiles are rescaled so the library still sums to 100.
    /// </summary>
    private void OnStyleWeightChanged(object? sender, ValueChangedEventArgs e)
    {
        if (_isAdjustingStyleWeights)
        {
            return;
        }

        if (sender is not Slider slider || slider.BindingContext is not LocalStyleProfile profile)
        {
            return;
        }

        // Rewriting other profiles' weights can make their sliders raise this event again. The
        // flag makes those nested calls return at once.
        _isAdjustingStyleWeights = true;
        try
        {
            var value = (int)Math.Round(e.NewValue);
            if (StyleLibrary.Count <= 1)
            {
                profile.WeightPercent = 100;
            }
            else
            {
                profile.WeightPercent = Math.Clamp(value, 0, 100);
                DistributeStyleWeights(profile);
            }

            UpdateStyleBlendSummary();
            _localStyleStore.SaveLibrary(GetAccountNameOrMiner(), StyleLibrary);
        }
        finally
        {
            _isAdjustingStyleWeights = false;
        }
    }

    /// <summary>
    /// Normalizes, refreshes the summary and persists, without a terminal message.
    /// </summary>
    private void OnStyleNormalizeClicked(object? sender, EventArgs e)
    {
        NormalizeStyleWeights();
        UpdateStyleBlendSummary();
        _localStyleStore.SaveLibrary(GetAccountNameOrMiner(), StyleLibrary);
    }

    /// <summary>
    /// Same as normalize, but saves before refreshing the summary and confirms in the terminal.
    /// </summary>
    private void OnStyleApplyClicked(object? sender, EventArgs e)
    {
        NormalizeStyleWeights();
        _localStyleStore.SaveLibrary(GetAccountNameOrMiner(), StyleLibrary);
        UpdateStyleBlendSummary();
        AppendLocal("Style blend saved.");
    }

    /// <summary>
    /// Splits 100 minus the changed weight across the others in proportion to their weights.
    /// Example: changed 40, others 30 and 10, remaining 60: 30*60/40=45 and 10*60/40=15. If the
    /// others are all zero, they share equally and the first takes the leftover: 7 across three
    /// gives 3, 2, 2.
    /// </summary>
    private void DistributeStyleWeights(LocalStyleProfile changed)
    {
        var others = StyleLibrary.Where(item => item != changed).ToList();
        if (others.Count == 0)
        {
            changed.WeightPercent = 100;
            return;
        }

        var remaining = 100 - changed.WeightPercent;
        // A weight of 100 leaves nothing to share, so every other profile is set to zero.
        if (remaining <= 0)
        {
            changed.WeightPercent = 100;
            foreach (var item in others)
            {
                item.WeightPercent = 0;
            }
            return;
        }

        var totalOthers = others.Sum(item => item.WeightPercent);
        if (totalOthers <= 0)
        {
            var mean = remaining / others.Count;
            var remainder = remaining - mean * others.Count;
            for (var i = 0; i < others.Count; i++)
            {
                others[i].WeightPercent = Math.Clamp(mean + (i == 0 ? remainder : 0), 0, 100);
            }
            return;
        }

        var scaled = others
            .Select(item => (Item: item, Value: (int)Math.Round(item.WeightPercent * remaining / (double)totalOthers)))
            .ToList();
        var scaledTotal = scaled.Sum(item => item.Value);
        // Rounding can leave the scaled sum off by a little. The first other profile absorbs the
        // difference so the total stays 100.
        var diff = remaining - scaledTotal;
        if (scaled.Count > 0)
        {
            scaled[0] = (scaled[0].Item, scaled[0].Value + diff);
        }

        foreach (var entry in scaled)
        {
            entry.Item.WeightPercent = Math.Clamp(entry.Value, 0, 100);
        }
    }

    /// <summary>
    /// Re-attaches thumbnails after the owned blocks change, and saves only when at least one
    /// profile changed.
    /// </summary>
    private void UpdateStyleThumbnails()
    {
        if (StyleLibrary.Count == 0)
        {
            return;
        }

        var updated = false;
        foreach (var style in StyleLibrary)
        {
            updated |= AttachStyleThumbnail(style);
        }

        if (updated)
        {
            _localStyleStore.SaveLibrary(GetAccountNameOrMiner(), StyleLibrary);
        }
    }

    /// <summary>
    /// Picks an NFT id in this order: the profile's stored SourceNftId, then the NFT of the owned
    /// block at SourceBlockIndex, then the first owned block with an NFT. That is the newest, since
    /// _myBlocks is newest-first. Returns true when anything changed so the caller persists.
    /// </summary>
    private bool AttachStyleThumbnail(LocalStyleProfile style)
    {
        var baseUrl = NormalizeBaseUrl(_serverUrl);
        var changed = false;
        string? nftId = null;

        if (!string.IsNullOrWhiteSpace(style.SourceNftId))
        {
            nftId = style.SourceNftId;
        }
        else if (style.SourceBlockIndex > 0)
        {
            var match = _myBlocks.FirstOrDefault(block => block.Index == style.SourceBlockIndex && !string.IsNullOrWhiteSpace(block.NftId));
            if (match != null)
            {
                nftId = match.NftId;
            }
        }

        if (string.IsNullOrWhiteSpace(nftId))
        {
            var fallback = _myBlocks.FirstOrDefault(block => !string.IsNullOrWhiteSpace(block.NftId));
            if (fallback != null)
            {
                nftId = fallback.NftId;
                style.SourceBlockIndex = fallback.Index;
                changed = true;
            }
        }

        if (!string.IsNullOrWhiteSpace(nftId))
        {
            if (!string.Equals(style.SourceNftId, nftId, StringComparison.Ordinal))
            {
                style.SourceNftId = nftId;
                changed = true;
            }

            // Rebuilt from the current server URL, so after a server change the stored thumbnail
            // link is updated.
            var thumbUrl = baseUrl + "/nft/" + nftId;
            if (!string.Equals(style.ThumbnailUrl, thumbUrl, StringComparison.Ordinal))
            {
                style.ThumbnailUrl = thumbUrl;
                changed = true;
            }
        }

        return changed;
    }

    /// <summary>
    /// First parses the whole reply as JSON. A JsonException, or a parsed object without "summary",
    /// falls through to the text between the first '{' and the last '}', so "Sure: {...} done"
    /// still parses. Other exceptions from the first attempt reach the caller.
    /// </summary>
    private static bool TryParseLocalStyle(string response, out LocalStyleProfile profile)
    {
        profile = new LocalStyleProfile();
        if (string.IsNullOrWhiteSpace(response))
        {
            return false;
        }

        try
        {
            if (TryParseLocalStyleJson(response, out profile))
            {
                return true;
            }
        }
        catch (JsonException)
        {
            // Not bare JSON: look for the object inside the text below.
        }

        try
        {
            var extracted = ExtractJsonBlock(response);
            if (!string.IsNullOrWhiteSpace(extracted))
            {
                return TryParseLocalStyleJson(extracted, out profile);
            }
        }
        catch
        {
            return false;
        }

        return false;
    }

    /// <summary>
    /// A missing or non-array property gives an empty list. Blank entries are skipped and the rest
    /// are trimmed.
    /// </summary>
    private static List<string> ReadArray(JsonElement root, string name)
    {
        var result = new List<string>();
        if (root.TryGetProperty(name, out var element) && element.ValueKind == JsonValueKind.Array)
        {
            foreach (var item in element.EnumerateArray())
            {
                var value = item.GetString();
                if (!string.IsNullOrWhiteSpace(value))
                {
                    result.Add(value.Trim());
                }
            }
        }
        return result;
    }

    /// <summary>
    /// "summary" is required. tags, palette, motifs and tone are optional and default to empty.
    /// </summary>
    private static bool TryParseLocalStyleJson(string json, out LocalStyleProfile profile)
    {
        profile = new LocalStyleProfile();
        using var jsonDoc = JsonDocument.Parse(json);
        var root = jsonDoc.RootElement;
        if (!root.TryGetProperty("summary", out var summaryElement))
        {
            return false;
        }

        profile.Summary = summaryElement.GetString() ?? string.Empty;
        profile.Tags = ReadArray(root, "tags");
        profile.Palette = ReadArray(root, "palette");
        profile.Motifs = ReadArray(root, "motifs");
        profile.Tone = root.TryGetProperty("tone", out var toneElement) ? toneElement.GetString() ?? string.Empty : string.Empty;
        return true;
    }

    /// <summary>
    /// Takes everything from the first '{' to the last '}', inclusive. Text without such a pair
    /// yields an empty string.
    /// </summary>
    private static string ExtractJsonBlock(string text)
    {
        var start = text.IndexOf('{');
        var end = text.LastIndexOf('}');
        if (start >= 0 && end > start)
        {
            return text[start..(end + 1)];
        }
        return string.Empty;
    }

    /// <summary>
    /// Five labelled lines. Empty lists read "none" so the receiving side always sees every label.
    /// </summary>
    private static string BuildLocalStyleString(LocalStyleProfile profile)
    {
        var tags = profile.Tags.Count > 0 ? string.Join(", ", profile.Tags) : "none";
        var palette = profile.Palette.Count > 0 ? string.Join(", ", profile.Palette) : "none";
        var motifs = profile.Motifs.Count > 0 ? string.Join(", ", profile.Motifs) : "none";
        return $"LocalStyleSummary: {profile.Summary}\nLocalStyleTags: {tags}\nLocalPalette: {palette}\nLocalMotifs: {motifs}\nLocalTone: {profile.Tone}".Trim();
    }

    /// <summary>
    /// Payload of both the SystemStatus and FactoryReset hub events. A ResetAtUnixMs of zero or
    /// less is treated as no reset time.
    /// </summary>
    private sealed class SystemStatusPayload
    {
        public long ResetAtUnixMs { get; set; }
    }
}
