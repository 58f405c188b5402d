using CryptoGame.Maui.Models;
using CryptoGame.Maui.Services;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Maui.Storage;

namespace CryptoGame.Maui.Tests;

/// <summary>Each job of the app, driven through its screens as a user would.</summary>
[Collection("app")]
public class JobTests(AppFixture app)
{
    private Task<T> Read<T>(Func<MainPage, T> read) => app.OnLoop(() => read(app.Page));

    private string Label(MainPage page, string name) => page.FindByName<Label>(name).Text;

    [Fact]
    public async Task StartOpensTheDarkNexusSeaWindowConnectedToTheServer()
    {
        var window = await app.OnLoop(() => (app.Screen.Window.Title, app.Screen.Window.Width, app.Screen.Window.Height,
            app.Screen.Window.MinimumWidth, Application.Current!.UserAppTheme, app.Screen.Window.TitleBar?.Title));
        Assert.Equal(("NexusSea", 1370d, 700d, 1370d, AppTheme.Dark, "NexusSea"), window);
        await app.Until(page => page.ServerStatusIcon == "🟢" && Label(page, "HubValueLabel") == "Connected"
            && Label(page, "ServerValueLabel") == app.ServerUrl);
        // Appearing started the glow animations.
        var glow = await Read(page => page.FindByName<BoxView>("GlowOne").Opacity);
        await Task.Delay(300);
        Assert.NotEqual(glow, await Read(page => page.FindByName<BoxView>("GlowOne").Opacity));
        Assert.InRange(glow, 0.18, 0.35);
    }

    [Fact]
    public async Task AccountIsCreatedSignedInOutAndRefusedWithoutNameOrPassword()
    {
        var name = await app.SignUp();
        Assert.Equal((true, false, "0 COIN"), await Read(page => (page.ShowMain, page.ShowAuth, page.BalanceText)));

        await app.Do("click Logout");
        Assert.Equal((true, false, "Logged out."), await Read(page => (page.ShowAuth, page.ShowAccountActions, page.AuthStatusMessage)));

        await app.Do("type AuthNameEntry " + name, "type AuthPasswordEntry", "click Login");
        Assert.Equal("Username and password are required.", await Read(page => page.AuthStatusMessage));
        await app.Do("type AuthNameEntry", "type AuthPasswordEntry pw", "click Login");
        Assert.Equal("Username and password are required.", await Read(page => page.AuthStatusMessage));

        await app.Do("type AuthNameEntry " + name, "type AuthPasswordEntry wrong", "click Login");
        await app.Until(page => page.AuthStatusMessage.Contains("Wrong user name or password."));
        await app.Do("type AuthPasswordEntry pw", "click Create account");
        await app.Until(page => page.AuthStatusMessage.Contains("taken"));

        await app.SignIn(name, "pw");
        Assert.Equal((name, name), await Read(page => (page.FindByName<Label>("SettingsSignedInLabel").Text, Label(page, "MinerValueLabel"))));
    }

    [Fact]
    public async Task ConsoleAnswersHelpServerMinerClearAndWrongInput()
    {
        var name = await app.SignUp();
        await app.Command("/help");
        await app.UntilConsole("/mine <data>");
        await app.Command("hello");
        await app.UntilConsole("Commands must start with '/'. Try /help.");
        await app.Command("/nope");
        await app.UntilConsole("Unknown command. Try /help.");
        await app.Command("/server");
        await app.UntilConsole("Server: " + app.ServerUrl);
        await app.Command("/miner");
        await app.UntilConsole("Miner: " + name);
        await app.Command("/miner rig7");
        await app.Until(page => Label(page, "MinerValueLabel") == "rig7");

        await app.Command("/msg to be cleared");
        await app.Until(page => page.GlobalActivity.Count > 0);
        await app.Command("/gclear");
        await app.Until(page => page.GlobalActivity.Count == 0);
        await app.Do("type LocalCommandEntry /clear", "click LocalCommandEntry");
        await app.Until(page => page.LocalActivity.Count == 0);
    }

    [Fact]
    public async Task MiningNeedsASetupThenAddsTheBlockAndItsReward()
    {
        await app.ResetServer();
        var name = await app.SignUp();
        await app.Command("/mine too early");
        await app.UntilConsole("Failed to get mining challenge. Run /setup first.");
        await app.UntilConsole("The chain is not set up yet.");
        await app.Command("/setup no goal");
        await app.UntilConsole("Usage: /setup data | goal");
        await app.Command("/setup ocean | ");
        await app.UntilConsole("Usage: /setup data | goal");

        await app.EnsureChain();
        await app.UntilConsole("Setup created.");
        await app.Mine("coral reef");
        await app.UntilConsole("Block accepted:");
        var block = await Read(page => page.OwnedBlocks.Single());
        Assert.Equal((1, name, "coral reef", 10m), (block.Index, block.OwnerUserName, block.UserData, block.RewardCoins));
        Assert.StartsWith("000", block.Hash);
        await app.Until(page => page.BalanceText == "10 COIN");

        await app.Mine("second");
        await app.Until(page => page.BalanceText == "20 COIN" && page.OwnedBlocks.Count == 2);
        Assert.Equal(block.Hash, await Read(page => page.OwnedBlocks[0].PreviousHash));
    }

    [Fact]
    public async Task ChainCommandsShowLatestWholeChainAndFindBroadcasts()
    {
        await app.SignUp();
        await app.EnsureChain();
        await app.Mine("chain link");
        var index = await Read(page => page.OwnedBlocks[0].Index);

        await app.Command("/latest");
        await app.UntilConsole("Latest block:");
        await app.UntilConsole($"Index: {index}");
        await app.Command("/chain");
        await app.UntilConsole("Loaded chain. Latest 10:");
        await app.Command("/find " + index);
        await app.Until(page => page.GlobalActivity.Any(line => line.Contains($"find #{index} ") && line.Contains("data:chain link")));
        await app.Command("/find 99999");
        await app.UntilConsole("Block not found.");
        await app.Command("/find first");
        await app.UntilConsole("Usage: /find <index>");
    }

    [Fact]
    public async Task ChatAndNewBlocksReachEveryClientsGlobalFeed()
    {
        var name = await app.SignUp();
        await app.EnsureChain();
        var other = new HubConnectionBuilder().WithUrl(app.ServerUrl + "/hub").Build();
        var heard = new List<string>();
        other.On<ChatMessage>("Message", message => { lock (heard) heard.Add(message.From + ": " + message.Text); });
        other.On<Block>("NewBlock", block => { lock (heard) heard.Add("block " + block.UserData); });
        await other.StartAsync();

        await app.Command("/msg hello sea");
        await app.Until(page => page.GlobalActivity.Any(line => line.EndsWith($"{name}: hello sea")));
        await other.InvokeAsync("SendMessage", "other", "hi app");
        await app.Until(page => page.GlobalActivity.Any(line => line.EndsWith("other: hi app")));
        await app.Mine("live block");
        await app.Until(page => page.GlobalActivity.Any(line => line.Contains("miner:" + name + " data:live block")));
        await app.Until(page => Label(page, "MessagesValueLabel") == page.GlobalActivity.Count.ToString());

        await app.Until(_ => { lock (heard) return heard.Contains(name + ": hello sea") && heard.Contains("block live block"); });
        await other.DisposeAsync();
    }

    [Fact]
    public async Task ExploreShowsTheSizedBlockGridAndOpensABlock()
    {
        await app.SignUp();
        await app.EnsureChain();
        await app.Mine("explored");
        await app.Do("click Explore");
        await app.Until(page => page.ShowExplore && Label(page, "ItemsValueLabel") == page.FindByName<CollectionView>("ExploreBlocksView").ItemsSource.Cast<object>().Count().ToString());
        // 1370 wide less the page's padding leaves 1338: 13 tiles of 99 with 4 between them.
        Assert.Equal((13, 99d), await Read(page => (page.BlockTileSpan, page.BlockTileSize)));
        await app.Do("size 1600 800");
        Assert.Equal((14, 108d), await Read(page => (page.BlockTileSpan, page.BlockTileSize)));
        await app.Do("size 1000 500");
        Assert.Equal((13, 99d), await Read(page => (page.BlockTileSpan, page.BlockTileSize)));

        var latest = await Read(page => ((IEnumerable<BlockItem>)page.FindByName<CollectionView>("ExploreBlocksView").ItemsSource).First());
        await app.Do("type LocalCommandEntry /clear", "click LocalCommandEntry", "pick ExploreBlocksView 0");
        await app.Until(_ => app.Screen.TopPage is BlockDetailPage { BindingContext: BlockItem shown } && shown.Index == latest.Index);
        await app.Do("click Close");
        await app.Until(page => app.Screen.TopPage == page && page.LocalActivity.Contains("Loaded chain. Latest 10:"));
    }

    [Fact]
    public async Task MyBlocksHoldsOnlyTheSignedInAccountsBlocks()
    {
        await app.SignUp();
        await app.EnsureChain();
        await app.Mine("theirs");
        var name = await app.SignUp();
        await app.Mine("mine");
        await app.Do("click My Blocks");
        await app.Until(page => page.ShowMyBlocks);
        var owners = await Read(page => page.FindByName<CollectionView>("MyBlocksView").ItemsSource.Cast<BlockItem>().Select(block => block.OwnerUserName).ToList());
        Assert.Equal([name], owners);
        Assert.Contains(await Read(page => page.FindByName<CollectionView>("ExploreBlocksView").ItemsSource.Cast<BlockItem>().ToList()),
            block => block.UserData == "theirs");
    }

    [Fact]
    public async Task ListingsAreCreatedAsAuctionOrBuyNowAndDeleted()
    {
        await app.ResetServer();
        await app.SignUp();
        await app.EnsureChain();
        await app.Mine("lot one");
        await app.Mine("lot two");
        await app.Do("click Market", "click Listings", "click Create listing");
        await app.UntilConsole("Select a block to list.");
        await app.Do("pick ListingBlockPicker 0", "type ListingPriceEntry abc", "click Create listing");
        await app.UntilConsole("Enter a valid price.");
        await app.Do("type ListingPriceEntry 0", "click Create listing");
        await app.Until(page => page.LocalActivity.Count(line => line == "Enter a valid price.") == 2);

        await app.Do("type ListingPriceEntry 5", "pick ListingTypePicker 1", "click Create listing");
        await app.Until(page => page.MyListings.Count == 1);
        Assert.False(await Read(page => page.IsAuctionListing));
        var buyNow = await Read(page => page.MyListings[0]);
        Assert.Equal((2, "Buy Now", 5m, null), (buyNow.BlockIndex, buyNow.ListingType, buyNow.Price, buyNow.EndsAt));

        await app.Do("pick ListingBlockPicker 1", "pick ListingTypePicker 0", "pick ListingDurationPicker 2", "type ListingPriceEntry 3", "click Create listing");
        await app.Until(page => page.MyListings.Count == 2);
        var auction = await Read(page => page.MyListings.Single(listing => listing.IsAuction));
        Assert.Equal(1, auction.BlockIndex);
        Assert.InRange(auction.EndsAt!.Value - DateTimeOffset.UtcNow, TimeSpan.FromHours(11.9), TimeSpan.FromHours(12));

        await app.Do("click Create listing");
        await app.UntilConsole("This block is already listed.");

        await app.Do("click Delete");
        await app.Until(page => page.MyListings.Count == 1 && page.MarketStatusMessage == "Listing removed.");
        Assert.Equal(buyNow.Id, await Read(page => page.MyListings[0].Id));
    }

    [Fact]
    public async Task BuyingMovesCoinsAndBlockAndBidsAreCheckedAgainstTheBalance()
    {
        await app.ResetServer();
        var seller = await app.SignUp();
        await app.EnsureChain();
        await app.Mine("for sale");
        await app.Mine("auction lot");
        await app.Do("click Market", "click Listings", "pick ListingBlockPicker 1", "pick ListingTypePicker 1", "type ListingPriceEntry 5", "click Create listing");
        await app.Until(page => page.MyListings.Count == 1);
        await app.Do("pick ListingBlockPicker 0", "pick ListingTypePicker 0", "pick ListingDurationPicker 0", "type ListingPriceEntry 3", "click Create listing");
        await app.Until(page => page.MyListings.Count == 2);

        var buyer = await app.SignUp();
        await app.Mine("buyer coins");
        await app.Until(page => page.BalanceText == "10 COIN");
        await app.Do("click Market", "click Balance");
        await app.Until(page => page.ShowMarketBalance && page.ActiveListings.Count == 2 && page.ActiveListings.All(listing => listing.IsNotOwner));
        await app.Do("click Purchases");

        await app.Do("click Buy now");
        await app.Until(page => page.MarketStatusMessage == "Purchase completed." && page.BalanceText == "5 COIN");
        await app.Until(page => page.OwnedBlocks.Any(block => block.Index == 1 && block.OwnerUserName == buyer));

        var bid = await app.Number("(Bid)");
        await app.Do($"type {bid} 50", "click Bid");
        await app.Until(page => page.MarketStatusMessage == "Balance too low for bid. Need 50 COIN, you have 5 COIN.");
        await app.Do($"type {bid} 4", "click Bid");
        await app.Until(page => page.MarketStatusMessage == "Bid placed." && page.ActiveListings.Single().BidText == "Top bid 4 COIN");
        bid = await app.Number("(Bid)");
        await app.Do($"type {bid} 4", "click Bid");
        await app.Until(page => page.MarketStatusMessage.Contains("above the top bid"));

        await app.SignIn(seller, "pw");
        await app.Until(page => page.BalanceText == "25 COIN");
    }

    [Fact]
    public async Task StylesAreMadeWhileMiningThenRenamedWeightedAndBlendedIntoTheNextBlock()
    {
        var name = await app.SignUp();
        await app.EnsureChain();
        await app.Mine("glacier blue");
        await app.Until(page => page.StyleLibrary.Count == 1);
        var first = await Read(page => page.StyleLibrary[0]);
        Assert.Equal(100, first.WeightPercent);
        Assert.Contains("glacier", first.Tags);

        await app.Mine("ember field");
        await app.Until(page => page.StyleLibrary.Count == 2);
        await app.Do("click Styles");
        Assert.Equal((0, 100), await Read(page => (page.StyleLibrary[0].WeightPercent, page.StyleLibrary[1].WeightPercent)));
        await app.Do($"slide {await app.Number("slider", 0)} 30");
        Assert.Equal((30, 70, "100%"), await Read(page => (page.StyleLibrary[0].WeightPercent, page.StyleLibrary[1].WeightPercent, page.StyleWeightTotalText)));
        await app.Do($"slide {await app.Number("slider", 1)} 100");
        Assert.Equal((0, 100), await Read(page => (page.StyleLibrary[0].WeightPercent, page.StyleLibrary[1].WeightPercent)));

        var entry = await app.Number("entry \"\"", 1);
        await app.Do($"type {entry} Glacier", $"leave {entry}", "click Normalize", "click Apply");
        await app.UntilConsole("Style blend saved.");
        var saved = new LocalStyleProfileStore().LoadLibrary(name);
        Assert.Equal(["", "Glacier"], saved.Select(profile => profile.Name));
        Assert.StartsWith("LocalStyleBlend:\nWeight 100%: Glacier - ", await Read(page => page.StyleBlendSummary));

        await app.Mine("third");
        Assert.Contains("glacier", await Read(page => page.OwnedBlocks[0].NftPrompt));

        // With Ollama unreachable, the style falls back to the mining text.
        await app.Do("click Settings", "type SettingsOllamaUrlEntry http://127.0.0.1:9", "click Apply");
        await app.UntilConsole("Settings updated.");
        await app.Mine("fallback words");
        await app.Until(page => page.StyleLibrary.Count == 4);
        Assert.Equal(("fallback words", 0), await Read(page => (page.StyleLibrary[0].Summary, page.StyleLibrary[0].Tags.Count)));
        await app.Command("/clear");
        await app.Do("type SettingsOllamaUrlEntry " + app.OllamaUrl, "click Apply");
        await app.UntilConsole("Settings updated.");
    }

    [Fact]
    public async Task SettingsKeepOllamaChoicesAndShowTheManifest()
    {
        await app.SignUp();
        await app.EnsureChain();
        await app.Mine("manifest entry");
        await app.Do("click Settings");
        await app.Until(page => page.ShowSettings && page.WhitepaperText.Contains("Goal: test goal") && page.WhitepaperStatus.StartsWith("Updated "));
        await app.Command("/clear");
        await app.Do("type SettingsOllamaModelEntry llama3:test", "type SettingsMinerEntry rig9", "click Apply");
        await app.UntilConsole("Settings updated.");
        Assert.Equal(("llama3:test", app.OllamaUrl), await app.OnLoop(() => (Preferences.Get("ollama_model", ""), Preferences.Get("ollama_url", ""))));
        Assert.Equal(("rig9", "rig9"), await Read(page => (Label(page, "MinerValueLabel"), page.FindByName<Entry>("AuthNameEntry").Text)));

        await app.Mine("after the manifest");
        await app.Do("click Refresh");
        await app.Until(page => page.WhitepaperText.Contains("Miner rig9: 1 block(s), latest \"after the manifest\"."));
    }

    [Fact]
    public async Task FactoryResetClearsLocalStateSignsOutAndShowsRestarted()
    {
        var name = await app.SignUp();
        await app.EnsureChain();
        await app.Mine("before reset");
        await app.Until(page => page.BalanceText == "10 COIN" && page.StyleLibrary.Count == 1);
        Assert.Equal(10d, await app.OnLoop(() => Preferences.Get("balance_" + name, 0d)));

        await app.ResetServer();
        await app.Until(page => page.AuthStatusMessage == "Server restarted. Please login again.");
        Assert.Equal((true, false, "Restarted", "0 COIN"), await Read(page => (page.ShowAuth, page.ShowAccountActions, page.ResetStatusText, page.BalanceText)));
        Assert.Equal((0, 0, 0), await Read(page => (page.OwnedBlocks.Count, page.StyleLibrary.Count, page.ActiveListings.Count)));
        Assert.Contains("Server factory reset detected. Local data cleared.", await Read(page => page.LocalActivity.ToList()));
        Assert.Empty(new LocalStyleProfileStore().LoadLibrary(name));
    }
}
