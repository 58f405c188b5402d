/*
 * Runs each job of the app end to end against the server at ServerUrl, through the same Screen a
 * user would read. Every step is written as a line Screen.Run reads: type, click, pick, slide,
 * size or leave. Page state is read back through OnLoop, and the tests wait with Until or
 * UntilConsole because the server and its hub answer asynchronously. Most tests call SignUp and
 * then Setup so that a chain exists before Mine is called. A click by button text goes to the
 * first matching button on screen, so the order of rows on the page matters.
 */
using CryptoGame.Maui.Models;
using CryptoGame.Maui.Services;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Maui.Storage;

namespace CryptoGame.Maui.Tests;

/// <summary>Each job of the app, driven through its screens as a user would.</summary>
public class JobTests(OllamaStandIn ollama) : AppTest(ollama)
{
    /// <summary>
    /// Runs the reader through OnLoop against the base's Page. An assert compares the value
    /// returned at that moment, so a value that is still changing needs Until instead.
    /// </summary>
    private Task<T> Read<T>(Func<MainPage, T> read) => OnLoop(() => read(Page));

    /// <summary>
    /// Looks the Label up by its x:Name on the given page and returns its current text.
    /// </summary>
    private string Label(MainPage page, string name) => page.FindByName<Label>(name).Text;

    [Fact]
    public async Task StartOpensTheDarkNexusSeaWindowConnectedToTheServer()
    {
        // Width equals MinimumWidth, so the window cannot be made narrower: Screen's size command
        // raises any smaller width back to 1370.
        var window = await OnLoop(() => (Screen.Window.Title, Screen.Window.Width, Screen.Window.Height,
            Screen.Window.MinimumWidth, Application.Current!.UserAppTheme, Screen.Window.TitleBar?.Title));
        Assert.Equal(("NexusSea", 1370d, 700d, 1370d, AppTheme.Dark, "NexusSea"), window);
        // The green icon, the Connected label and the server URL label must all agree before the
        // test goes on.
        await Until(page => page.ServerStatusIcon == "🟢" && Label(page, "HubValueLabel") == "Connected"
            && Label(page, "ServerValueLabel") == ServerUrl);
        // Appearing started the glow animations.
        var glow = await Read(page => page.FindByName<BoxView>("GlowOne").Opacity);
        // Two reads taken 300 ms apart must differ, which holds only while the animation runs; the
        // first read must also lie between 0.18 and 0.35.
        await Task.Delay(300);
        Assert.NotEqual(glow, await Read(page => page.FindByName<BoxView>("GlowOne").Opacity));
        Assert.InRange(glow, 0.18, 0.35);
    }

    [Fact]
    public async Task AccountIsCreatedSignedInOutAndRefusedWithoutNameOrPassword()
    {
        // SignUp returns the new account's name, and a fresh account shows the main view with a
        // zero balance.
        var name = await SignUp();
        Assert.Equal((true, false, "0 COIN"), await Read(page => (page.ShowMain, page.ShowAuth, page.BalanceText)));

        // Logout hides the account actions and brings back the sign-in form.
        await Do("click Logout");
        Assert.Equal((true, false, "Logged out."), await Read(page => (page.ShowAuth, page.ShowAccountActions, page.AuthStatusMessage)));

        // A type line with nothing after the key sets the entry to an empty string, because
        // Screen.Run passes an empty argument; each empty field is tried on its own.
        await Do("type AuthNameEntry " + name, "type AuthPasswordEntry", "click Login");
        Assert.Equal("Username and password are required.", await Read(page => page.AuthStatusMessage));
        await Do("type AuthNameEntry", "type AuthPasswordEntry pw", "click Login");
        Assert.Equal("Username and password are required.", await Read(page => page.AuthStatusMessage));

        // A wrong password, and then Create account with a name already in use, are refused by the
        // server, so their messages are awaited; the empty-field checks above are answered on the
        // page at once.
        await Do("type AuthNameEntry " + name, "type AuthPasswordEntry wrong", "click Login");
        await Until(page => page.AuthStatusMessage.Contains("Wrong user name or password."));
        await Do("type AuthPasswordEntry pw", "click Create account");
        await Until(page => page.AuthStatusMessage.Contains("taken"));

        // Signing back in with the right password shows the account name in the Settings label and
        // in the miner label.
        await SignIn(name, "pw");
        Assert.Equal((name, name), await Read(page => (page.FindByName<Label>("SettingsSignedInLabel").Text, Label(page, "MinerValueLabel"))));
    }

    [Fact]
    public async Task ConsoleAnswersHelpServerMinerClearAndWrongInput()
    {
        var name = await SignUp();
        // Each reply is awaited before the next command is sent, so each reply is checked against
        // the command that caused it.
        await Command("/help");
        await UntilConsole("/mine <data>");
        await Command("hello");
        await UntilConsole("Commands must start with '/'. Try /help.");
        await Command("/nope");
        await UntilConsole("Unknown command. Try /help.");
        await Command("/server");
        await UntilConsole("Server: " + ServerUrl);
        await Command("/miner");
        await UntilConsole("Miner: " + name);
        // With an argument, /miner renames the miner shown in MinerValueLabel.
        await Command("/miner rig7");
        await Until(page => Label(page, "MinerValueLabel") == "rig7");

        // /msg puts a line in the global feed so that /gclear has something to empty.
        await Command("/msg to be cleared");
        await Until(page => page.GlobalActivity.Count > 0);
        await Command("/gclear");
        await Until(page => page.GlobalActivity.Count == 0);
        // Clicking an Entry raises Completed in Screen, which submits the /clear typed into the
        // local command entry.
        await Do("type LocalCommandEntry /clear", "click LocalCommandEntry");
        await Until(page => page.LocalActivity.Count == 0);

        // An address typed without a scheme is reached over HTTPS, not plain HTTP.
        var address = ServerUrl.Replace("http://", "");
        await Command("/server " + address);
        await UntilConsole("Server set to https://" + address);
    }

    [Fact]
    public async Task MiningAfterSetupAddsTheBlockAndItsReward()
    {
        var name = await SignUp();
        // Setup creates the chain that the first Mine needs.
        await Setup();
        await Mine("coral reef");
        await UntilConsole("Block accepted:");
        // The first block on a fresh chain has index 1 and a 10 COIN reward, and its hash starts
        // with three zeros.
        var block = await Read(page => page.OwnedBlocks.Single());
        Assert.Equal((1, name, "coral reef", 10m), (block.Index, block.OwnerUserName, block.UserData, block.RewardCoins));
        Assert.StartsWith("000", block.Hash);
        await Until(page => page.BalanceText == "10 COIN");

        await Mine("second");
        await Until(page => page.BalanceText == "20 COIN" && page.OwnedBlocks.Count == 2);
        // OwnedBlocks lists the newest block first, so item 0 is now the second block, linked to
        // the first by its PreviousHash; at 10 COIN each, two blocks make 20.
        Assert.Equal(block.Hash, await Read(page => page.OwnedBlocks[0].PreviousHash));
    }

    [Fact]
    public async Task ChainCommandsShowLatestWholeChainAndFindBroadcasts()
    {
        await SignUp();
        await Setup();
        await Mine("chain link");
        // The index is read back, not assumed, and then used for /latest and /find.
        var index = await Read(page => page.OwnedBlocks[0].Index);

        await Command("/latest");
        await UntilConsole("Latest block:");
        await UntilConsole($"Index: {index}");
        await Command("/chain");
        await UntilConsole("Loaded chain. Latest 10:");
        await Command("/find " + index);
        // The answer to /find arrives in the global feed as a broadcast, not only in the local
        // console.
        await Until(page => page.GlobalActivity.Any(line => line.Contains($"find #{index} ") && line.Contains("data:chain link")));
        // An index past the end of the chain gives Block not found.
        await Command("/find 99999");
        await UntilConsole("Block not found.");
    }

    [Fact]
    public async Task ChatAndNewBlocksReachEveryClientsGlobalFeed()
    {
        var name = await SignUp();
        await Setup();
        // A second client joined directly to the server's /hub checks that the app's chat and new
        // blocks reach other clients, not only the app's own feed.
        var other = new HubConnectionBuilder().WithUrl(ServerUrl + "/hub").Build();
        var heard = new List<string>();
        // Hub handlers run off the test's thread, so every access to heard takes its lock.
        other.On<ChatMessage>("Message", message => { lock (heard) heard.Add(message.From + ": " + message.Text); });
        other.On<Block>("NewBlock", block => { lock (heard) heard.Add("block " + block.UserData); });
        await other.StartAsync();

        await Command("/msg hello sea");
        await Until(page => page.GlobalActivity.Any(line => line.EndsWith($"{name}: hello sea")));
        // The other client sends with the sender name other, and the app must show the line as
        // other: hi app.
        await other.InvokeAsync("SendMessage", "other", "hi app");
        await Until(page => page.GlobalActivity.Any(line => line.EndsWith("other: hi app")));
        await Mine("live block");
        await Until(page => page.GlobalActivity.Any(line => line.Contains("miner:" + name + " data:live block")));
        // The message counter label must match the length of the feed once all three lines have
        // arrived.
        await Until(page => Label(page, "MessagesValueLabel") == page.GlobalActivity.Count.ToString());

        await Until(_ => { lock (heard) return heard.Contains(name + ": hello sea") && heard.Contains("block live block"); });
        await other.DisposeAsync();
    }

    [Fact]
    public async Task ExploreShowsTheSizedBlockGridAndOpensABlock()
    {
        await SignUp();
        await Setup();
        await Mine("explored");
        // Opening Explore loads the chain, and the items label must equal the number of items in
        // the grid.
        await Do("click Explore");
        await Until(page => page.ShowExplore && Label(page, "ItemsValueLabel") == page.FindByName<CollectionView>("ExploreBlocksView").ItemsSource.Cast<object>().Count().ToString());
        // 1370 wide less the page's padding leaves 1338: 13 tiles of 99 with 4 between them.
        Assert.Equal((13, 99d), await Read(page => (page.BlockTileSpan, page.BlockTileSize)));
        // At 1600 the same padding leaves 1568: 14 tiles of 108 with 4 between them take 1564.
        await Do("size 1600 800");
        Assert.Equal((14, 108d), await Read(page => (page.BlockTileSpan, page.BlockTileSize)));
        // Screen raises a width below the window's minimum of 1370 back to 1370, so the grid
        // returns to 13 tiles of 99.
        await Do("size 1000 500");
        Assert.Equal((13, 99d), await Read(page => (page.BlockTileSpan, page.BlockTileSize)));

        // The first item of the grid's source is the one that pick 0 selects, so its index tells
        // which detail page to expect.
        var latest = await Read(page => ((IEnumerable<BlockItem>)page.FindByName<CollectionView>("ExploreBlocksView").ItemsSource).First());
        // The console is cleared first, so the Loaded chain line checked after Close must have
        // been written after the block was opened, not by the earlier click on Explore.
        await Do("type LocalCommandEntry /clear", "click LocalCommandEntry", "pick ExploreBlocksView 0");
        await Until(_ => Screen.TopPage is BlockDetailPage { BindingContext: BlockItem shown } && shown.Index == latest.Index);
        // Close pops the detail page and puts the main page back on top.
        await Do("click Close");
        await Until(page => Screen.TopPage == page && page.LocalActivity.Contains("Loaded chain. Latest 10:"));
    }

    [Fact]
    public async Task MyBlocksHoldsOnlyTheSignedInAccountsBlocks()
    {
        await SignUp();
        await Setup();
        // The first account mines theirs; the second SignUp moves to a new account on the same
        // chain, so no second Setup is needed.
        await Mine("theirs");
        var name = await SignUp();
        await Mine("mine");
        await Do("click My Blocks");
        await Until(page => page.ShowMyBlocks);
        var owners = await Read(page => page.FindByName<CollectionView>("MyBlocksView").ItemsSource.Cast<BlockItem>().Select(block => block.OwnerUserName).ToList());
        // My Blocks holds only the signed-in account's block, while Explore still lists the other
        // account's block.
        Assert.Equal([name], owners);
        Assert.Contains(await Read(page => page.FindByName<CollectionView>("ExploreBlocksView").ItemsSource.Cast<BlockItem>().ToList()),
            block => block.UserData == "theirs");
    }

    [Fact]
    public async Task ListingsAreCreatedAsAuctionOrBuyNowAndDeleted()
    {
        await SignUp();
        await Setup();
        await Mine("lot one");
        await Mine("lot two");
        // Create listing with no block chosen is refused before the price is looked at.
        await Do("click Market", "click Listings", "click Create listing");
        await UntilConsole("Select a block to list.");
        // A price that does not parse and a price of 0 are refused with the same message.
        await Do("pick ListingBlockPicker 0", "type ListingPriceEntry abc", "click Create listing");
        await UntilConsole("Enter a valid price.");
        await Do("type ListingPriceEntry 0", "click Create listing");
        // The second refusal prints the same line again, so the test counts two copies instead of
        // waiting for text that is already there.
        await Until(page => page.LocalActivity.Count(line => line == "Enter a valid price.") == 2);

        // Index 1 of ListingTypePicker is Buy Now, and index 0 of ListingBlockPicker is the newest
        // block, index 2; a Buy Now listing has no end time.
        await Do("type ListingPriceEntry 5", "pick ListingTypePicker 1", "click Create listing");
        await Until(page => page.MyListings.Count == 1);
        Assert.False(await Read(page => page.IsAuctionListing));
        var buyNow = await Read(page => page.MyListings[0]);
        Assert.Equal((2, "Buy Now", 5m, null), (buyNow.BlockIndex, buyNow.ListingType, buyNow.Price, buyNow.EndsAt));

        // Index 0 of the type picker makes an auction, and index 2 of the duration picker gives
        // about 12 hours from now, checked to within a tenth of an hour.
        await Do("pick ListingBlockPicker 1", "pick ListingTypePicker 0", "pick ListingDurationPicker 2", "type ListingPriceEntry 3", "click Create listing");
        await Until(page => page.MyListings.Count == 2);
        var auction = await Read(page => page.MyListings.Single(listing => listing.IsAuction));
        Assert.Equal(1, auction.BlockIndex);
        Assert.InRange(auction.EndsAt!.Value - DateTimeOffset.UtcNow, TimeSpan.FromHours(11.9), TimeSpan.FromHours(12));

        // Submitting again with the same block selected is refused.
        await Do("click Create listing");
        await UntilConsole("This block is already listed.");

        // Screen clicks the first Delete button on screen; it belongs to the auction, since the
        // Buy Now listing is the one that remains.
        await Do("click Delete");
        await Until(page => page.MyListings.Count == 1 && page.MarketStatusMessage == "Listing removed.");
        Assert.Equal(buyNow.Id, await Read(page => page.MyListings[0].Id));
    }

    [Fact]
    public async Task BuyingMovesCoinsAndBlockAndBidsAreCheckedAgainstTheBalance()
    {
        var seller = await SignUp();
        await Setup();
        await Mine("for sale");
        await Mine("auction lot");
        // The seller lists block 1 as Buy Now at 5, then block 2 as an auction at 3.
        await Do("click Market", "click Listings", "pick ListingBlockPicker 1", "pick ListingTypePicker 1", "type ListingPriceEntry 5", "click Create listing");
        await Until(page => page.MyListings.Count == 1);
        await Do("pick ListingBlockPicker 0", "pick ListingTypePicker 0", "pick ListingDurationPicker 0", "type ListingPriceEntry 3", "click Create listing");
        await Until(page => page.MyListings.Count == 2);

        var buyer = await SignUp();
        await Do("click Market", "click Balance");
        // The buyer sees both listings, and none of them as its own.
        await Until(page => page.ShowMarketBalance && page.ActiveListings.Count == 2 && page.ActiveListings.All(listing => listing.IsNotOwner));
        // With no coins the purchase is refused, and the message names both the price and the
        // balance.
        await Do("click Purchases", "click Buy now");
        await Until(page => page.MarketStatusMessage == "Balance too low. Need 5 COIN, you have 0 COIN.");
        await Mine("buyer coins");
        await Until(page => page.BalanceText == "10 COIN");

        // Buying takes 5 of the 10 mined COIN and moves block 1 to the buyer.
        await Do("click Buy now");
        await Until(page => page.MarketStatusMessage == "Purchase completed." && page.BalanceText == "5 COIN");
        await Until(page => page.OwnedBlocks.Any(block => block.Index == 1 && block.OwnerUserName == buyer));

        // The helper is given "(Bid)", which is how Screen.Show prints an entry whose placeholder
        // is Bid.
        var bid = await Number("(Bid)");
        await Do($"type {bid} abc", "click Bid");
        await UntilConsole("Enter a valid bid.");
        await Do($"type {bid} 50", "click Bid");
        // A bid must be covered by the balance, so 50 against 5 is refused.
        await Until(page => page.MarketStatusMessage == "Balance too low for bid. Need 50 COIN, you have 5 COIN.");
        await Do($"type {bid} 4", "click Bid");
        await Until(page => page.MarketStatusMessage == "Bid placed." && page.ActiveListings.Single().BidText == "Top bid 4 COIN");
        // The screen is numbered again after the bid, so the entry's number is looked up again.
        bid = await Number("(Bid)");
        await Do($"type {bid} 4", "click Bid");
        // A second bid of 4 does not beat the top bid of 4.
        await Until(page => page.MarketStatusMessage.Contains("above the top bid"));

        await SignIn(seller, "pw");
        // The seller had 20 COIN from two blocks and gets the 5 paid for block 1, making 25; the
        // open auction's bid adds nothing yet.
        await Until(page => page.BalanceText == "25 COIN");
    }

    [Fact]
    public async Task StylesAreMadeWhileMiningThenRenamedWeightedAndBlendedIntoTheNextBlock()
    {
        var name = await SignUp();
        await Setup();
        await Mine("glacier blue");
        // Each mined block adds one style, and the only style takes all of the weight.
        await Until(page => page.StyleLibrary.Count == 1);
        var first = await Read(page => page.StyleLibrary[0]);
        Assert.Equal(100, first.WeightPercent);
        Assert.Contains("glacier", first.Tags);

        await Mine("ember field");
        await Until(page => page.StyleLibrary.Count == 2);
        await Do("click Styles");
        // StyleLibrary lists the newest style first; a new style joins at 0 while the older one
        // keeps its 100.
        Assert.Equal((0, 100), await Read(page => (page.StyleLibrary[0].WeightPercent, page.StyleLibrary[1].WeightPercent)));
        // The index picks the nth matching line, so slider 0 belongs to the newest style; moving
        // it to 30 leaves 70 for the other, and the total stays at 100%.
        await Do($"slide {await Number("slider", 0)} 30");
        Assert.Equal((30, 70, "100%"), await Read(page => (page.StyleLibrary[0].WeightPercent, page.StyleLibrary[1].WeightPercent, page.StyleWeightTotalText)));
        // Raising the older style's slider to 100 takes all of the weight back from the newer one.
        await Do($"slide {await Number("slider", 1)} 100");
        Assert.Equal((0, 100), await Read(page => (page.StyleLibrary[0].WeightPercent, page.StyleLibrary[1].WeightPercent)));

        // The second entry that still shows empty text renames the older style, as the saved names
        // show.
        var entry = await Number("entry \"\"", 1);
        // leave takes focus off the entry before Normalize and Apply save the blend.
        await Do($"type {entry} Glacier", $"leave {entry}", "click Normalize", "click Apply");
        await UntilConsole("Style blend saved.");
        var saved = new LocalStyleProfileStore().LoadLibrary(name);
        Assert.Equal(["", "Glacier"], saved.Select(profile => profile.Name));
        // Only the renamed style has any weight, so the summary lists it alone at 100%.
        Assert.StartsWith("LocalStyleBlend:\nWeight 100%: Glacier - ", await Read(page => page.StyleBlendSummary));

        await Mine("third");
        // The next block's prompt draws on the saved blend, which holds the glacier style.
        Assert.Contains("glacier", await Read(page => page.OwnedBlocks[0].NftPrompt));
    }

    [Fact]
    public async Task SettingsKeepOllamaChoicesAndShowTheManifest()
    {
        await SignUp();
        await Setup();
        await Mine("manifest entry");
        await Do("click Settings");
        // Once Settings opens, the manifest must show the goal and an Updated status.
        await Until(page => page.ShowSettings && page.WhitepaperText.Contains("Goal: test goal") && page.WhitepaperStatus.StartsWith("Updated "));
        // /clear empties the console, so the Settings updated line awaited next must be a new one.
        await Command("/clear");
        await Do("type SettingsOllamaModelEntry llama3:test", "type SettingsMinerEntry rig9", "click Apply");
        await UntilConsole("Settings updated.");
        // Apply stores the model in Preferences and leaves the Ollama URL as it was.
        Assert.Equal(("llama3:test", OllamaUrl), await OnLoop(() => (Preferences.Get("ollama_model", ""), Preferences.Get("ollama_url", ""))));
        // The miner name set in Settings also fills the sign-in name entry.
        Assert.Equal(("rig9", "rig9"), await Read(page => (Label(page, "MinerValueLabel"), page.FindByName<Entry>("AuthNameEntry").Text)));

        await Mine("after the manifest");
        // Refresh rebuilds the manifest, which now counts the block mined as rig9.
        await Do("click Refresh");
        await Until(page => page.WhitepaperText.Contains("Miner rig9: 1 block(s), latest \"after the manifest\"."));
    }

    [Fact]
    public async Task FactoryResetClearsLocalStateSignsOutAndShowsRestarted()
    {
        var name = await SignUp();
        await Setup();
        await Mine("before reset");
        await Until(page => page.BalanceText == "10 COIN" && page.StyleLibrary.Count == 1);
        // The balance is also kept in Preferences as a double, under balance_ followed by the
        // account name.
        Assert.Equal(10d, await OnLoop(() => Preferences.Get("balance_" + name, 0d)));

        await ResetServer();
        // After the server resets, the app signs out and shows Restarted on the sign-in form.
        await Until(page => page.AuthStatusMessage == "Server restarted. Please login again.");
        Assert.Equal((true, false, "Restarted", "0 COIN"), await Read(page => (page.ShowAuth, page.ShowAccountActions, page.ResetStatusText, page.BalanceText)));
        Assert.Equal((0, 0, 0), await Read(page => (page.OwnedBlocks.Count, page.StyleLibrary.Count, page.ActiveListings.Count)));
        Assert.Contains("Server factory reset detected. Local data cleared.", await Read(page => page.LocalActivity.ToList()));
        // The style library saved on disk is emptied as well as the one on the page.
        Assert.Empty(new LocalStyleProfileStore().LoadLibrary(name));
    }
}
