using System.Text.Json;
using CryptoGame.Maui.Models;
using CryptoGame.Maui.Services;
using Microsoft.Maui.Storage;

namespace CryptoGame.Maui.Tests;

/// <summary>The rules under the jobs: the style word counts, the style store, and the two clients.</summary>
public class ServiceTests(OllamaStandIn ollama) : AppTest(ollama)
{
    [Fact]
    public void StyleProfileCountsCaptionDescriptionAndSummaryWordsMostFrequentFirst()
    {
        var service = new StyleProfileService();
        var blocks = new[]
        {
            new BlockItem { NftCaption = "Ember ash", BlockDescription = "The ember block", StorySummary = "dusk x" },
            new BlockItem { NftCaption = "ember", BlockDescription = "ash and DUSK", StorySummary = "", UserData = "ignored words" }
        };
        // Resetting twice with the same blocks must give the same counts as once, so Reset
        // replaces the counts rather than adding to them; UserData words never show up.
        service.Reset(blocks);
        service.Reset(blocks);

        // Case is folded: ember counts three, ash and dusk two each.
        Assert.Equal("ember, ash, dusk", service.BuildProfile());
        Assert.Equal("ember, ash", service.BuildProfile(2));
        service.Reset([]);
        // With no blocks the profile is an empty string.
        Assert.Equal("", service.BuildProfile());
    }

    [Fact]
    public async Task StyleStoreKeepsOneLibraryPerAccountAndReadsTheOldSingleProfileFile()
    {
        var store = new LocalStyleProfileStore();
        var older = new LocalStyleProfile { Id = "a", Summary = "older", UpdatedAt = DateTimeOffset.UtcNow.AddDays(-1), WeightPercent = 40 };
        var newer = new LocalStyleProfile { Id = "b", Summary = "newer", UpdatedAt = DateTimeOffset.UtcNow, WeightPercent = 60 };
        store.SaveLibrary("Player 1", [older, newer]);

        // "Player 1", "player1" and "PLAYER 1" all reach one library, and the saved order is kept.
        Assert.Equal(["a", "b"], store.LoadLibrary("player1").Select(profile => profile.Id));
        // Load gives "b", which has both the later UpdatedAt and the last place in the list.
        Assert.Equal("b", store.Load("PLAYER 1")!.Id);
        // Saving one profile replaces the whole library with just that profile.
        store.Save("player1", older);
        Assert.Equal(["a"], store.LoadLibrary("Player 1").Select(profile => profile.Id));

        // The app data folder is read through OnLoop, on the loop thread.
        var folder = await OnLoop(() => FileSystem.AppDataDirectory);
        var legacy = "legacy" + Guid.NewGuid().ToString("N")[..6];
        File.WriteAllText(Path.Combine(folder, $"style_{legacy}.json"), JsonSerializer.Serialize(new LocalStyleProfile { Summary = "old one" }));
        // With no library file for the account, the single-profile file style_{name}.json is read
        // as a one-entry library with weight 100.
        var read = Assert.Single(store.LoadLibrary(legacy));
        Assert.Equal(("old one", 100), (read.Summary, read.WeightPercent));

        // A library file that does not parse gives an empty library, not the old file.
        File.WriteAllText(Path.Combine(folder, $"style_library_{legacy}.json"), "{ not json");
        Assert.Empty(store.LoadLibrary(legacy));
        Assert.Null(store.Load(legacy));
    }

    [Fact]
    public async Task OllamaClientReturnsTheAnswerOrNullOnEveryFailure()
    {
        var client = new OllamaClient();
        client.SetBaseUrl(OllamaUrl.Replace("http://", "") + "/");
        // A blank model name falls back to the default model.
        client.SetModel("  ");
        Assert.Equal("deepseek-r1:8b", client.Model);

        // The reply must parse as JSON whose first tag is "tidal".
        var answer = await client.GenerateAsync("Schema\nUser mining input: \"tidal ember\"\nOwned blocks memory:\n#1: tidal glass", "json only");
        using var style = JsonDocument.Parse(answer!);
        Assert.Equal("tidal", style.RootElement.GetProperty("tags")[0].GetString());

        Assert.Null(await client.GenerateAsync("   "));
        client.SetBaseUrl(ServerUrl);
        // The API server has no model route, and port 9 has no listener; both give null, not an
        // exception.
        Assert.Null(await client.GenerateAsync("no such route"));
        client.SetBaseUrl("http://127.0.0.1:9");
        Assert.Null(await client.GenerateAsync("nobody listens"));
    }

    [Fact]
    public async Task ApiClientSendsTheTokenAndGivesErrorsAsTextMissingAsNullAndDownAsException()
    {
        var api = new ApiClient(ServerUrl + "/");
        // Without a token the balance call fails, and the body carries the server's error JSON.
        var (_, unsignedSuccess, unsignedBody) = await api.GetBalanceAsync();
        Assert.False(unsignedSuccess);
        Assert.Contains("\"error\"", unsignedBody);

        var name = "api" + Guid.NewGuid().ToString("N")[..8];
        var (success, _, auth) = await api.RegisterAsync(name, "pw");
        Assert.True(success);
        // Registering the same name again fails.
        Assert.False((await api.RegisterAsync(name, "pw")).Success);
        Assert.Contains("Wrong user name or password.", (await api.LoginAsync(name, "bad")).Body);
        api.SetAuthToken(auth!.Token);
        var (balance, balanceSuccess, _) = await api.GetBalanceAsync();
        Assert.Equal((0m, true), (balance, balanceSuccess));

        Assert.Null(await api.GetBlockAsync(99999));
        await api.SetupAsync("test data", "test goal");
        var (challenge, _, challengeSuccess) = await api.GetChallengeAsync();
        Assert.True(challengeSuccess);
        // Raising the nonce after mining breaks the proof. The server still returns a parsed
        // result, whose reason mentions difficulty.
        var wrong = Miner.Mine(challenge!, name, "data", "");
        wrong.Nonce++;
        var (response, result, _) = await api.SubmitAsync(wrong);
        Assert.False(response.IsSuccessStatusCode);
        Assert.False(result!.Accepted);
        Assert.Contains("difficulty", result.Reason);

        api.SetBaseUrl("http://127.0.0.1:9");
        // Unlike the other calls, an unreachable server surfaces as HttpRequestException.
        await Assert.ThrowsAsync<HttpRequestException>(() => api.GetChainAsync());
    }

    [Fact]
    public void ModelsFormatPricesBidsHashesAndStyleTitles()
    {
        var listing = new MarketListing { ListingType = "AUCTION", Price = 12.5m, CurrentBid = 0 };
        // An auction with a zero bid reads "No bids yet", and with no end time it reads "No end".
        Assert.Equal((true, false, "12.5 COIN", "No bids yet", "No end"), (listing.IsAuction, listing.IsBuyNow, listing.PriceText, listing.BidText, listing.EndsText));
        // An empty ListingType counts as buy-now.
        listing.ListingType = "";
        listing.CurrentBid = 3;
        Assert.Equal((true, "Top bid 3 COIN"), (listing.IsBuyNow, listing.BidText));

        // ShortHash keeps the first ten characters, and a shorter hash stays whole.
        Assert.Equal(("0123456789", "abc"), (new BlockItem { Hash = "0123456789abcdef" }.ShortHash, new BlockItem { Hash = "abc" }.ShortHash));

        var profile = new LocalStyleProfile { Summary = new string('s', 50) };
        // A 50-character summary is cut to 42 characters plus "...".
        Assert.Equal(new string('s', 42) + "...", profile.DisplayName);
        var changed = new List<string?>();
        profile.PropertyChanged += (_, e) => changed.Add(e.PropertyName);
        profile.Name = "Mine";
        profile.Name = "Mine";
        // Setting the same name twice raises a single change for Name and one for DisplayName, and
        // the name then takes over the display name.
        Assert.Equal(["Name", "DisplayName"], changed);
        Assert.Equal("Mine", profile.DisplayName);
    }
}
