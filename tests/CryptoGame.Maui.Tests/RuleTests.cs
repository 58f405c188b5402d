/*
 * Drives the rules beneath the jobs through the app: console commands that lack their argument,
 * mining before setup, how style weights are scaled and rebalanced to 100, and how a style reply
 * from the Ollama endpoint is read. OlderResetTimeTests starts the app with stored preferences, to
 * check that a reset time from the server that is not newer keeps local state.
 */
using System.Net;
using System.Text.Json;
using CryptoGame.Maui.Models;
using CryptoGame.Maui.Services;

namespace CryptoGame.Maui.Tests;

/// <summary>The rules under the jobs, driven through the app: refusals, style weights and the local style.</summary>
public class RuleTests(OllamaStandIn ollama) : AppTest(ollama)
{
    /// <summary>
    /// Reads the weights in library order, newest style first.
    /// </summary>
    private Task<List<int>> Weights() => OnLoop(() => Page.StyleLibrary.Select(profile => profile.WeightPercent).ToList());

    [Fact]
    public async Task ConsoleRefusesCommandsWithoutTheirArgumentAndMiningBeforeSetup()
    {
        await SignUp();
        // Each bad form is sent, and its usage line awaited, before the next one.
        foreach (var (command, usage) in new[]
        {
            ("/setup no goal", "Usage: /setup data | goal"), ("/setup ocean | ", "Usage: /setup data | goal"),
            ("/mine", "Usage: /mine <data>"), ("/find first", "Usage: /find <index>"), ("/msg", "Usage: /msg <text>")
        })
        {
            await Command(command);
            await UntilConsole(usage);
        }

        // /mine before /setup gives two lines and adds no block.
        await Command("/mine too early");
        await UntilConsole("Failed to get mining challenge. Run /setup first.");
        await UntilConsole("The chain is not set up yet.");
        Assert.Empty(await OnLoop(() => Page.OwnedBlocks.ToList()));
    }

    [Fact]
    public async Task StyleWeightsAreNormalizedOnLoadAndASliderMoveRebalancesTheOthersTo100()
    {
        var name = await SignUp();
        var store = new LocalStyleProfileStore();
        // Builds three styles with the same weight; s1 has the latest UpdatedAt, so it comes
        // first.
        List<LocalStyleProfile> Library(int weight) => Enumerable.Range(1, 3).Select(i => new LocalStyleProfile
        {
            Id = "s" + i, Summary = "style " + i, UpdatedAt = DateTimeOffset.UtcNow.AddMinutes(-i), WeightPercent = weight
        }).ToList();

        // Scaled to 100 with the rounding left over going to the newest.
        store.SaveLibrary(name, Library(1));
        await Do("click Styles");
        // Three weights of 1 scale to 33.33 each; rounded down they make 99, and the spare point
        // goes to s1.
        Assert.Equal([34, 33, 33], await Weights());
        Assert.Equal("100%", await OnLoop(() => Page.StyleWeightTotalText));

        await Do($"slide {await Number("slider", 0)} 100");
        Assert.Equal([100, 0, 0], await Weights());
        // The others had nothing: the rest is split evenly, the odd point to the first of them.
        await Do($"slide {await Number("slider", 0)} 41");
        Assert.Equal([41, 30, 29], await Weights());
        // The others keep their proportions.
        await Do($"slide {await Number("slider", 1)} 50");
        // The 50 left over is shared 41:29, as the two others stood: 50 × 41 / 70 ≈ 29.3 becomes
        // 29, and 50 × 29 / 70 ≈ 20.7 becomes 21, together 50.
        Assert.Equal([29, 50, 21], await Weights());
        // The rebalanced weights are also saved to the store.
        Assert.Equal([29, 50, 21], store.LoadLibrary(name).Select(profile => profile.WeightPercent));

        // A library without weight gives it all to the newest.
        store.SaveLibrary(name, Library(0));
        await Do("click Styles");
        Assert.Equal([100, 0, 0], await Weights());
    }

    [Fact]
    public async Task LocalStyleIsReadFromJsonWrappedInTextElseTheReplyOrTheMiningTextIsTheSummary()
    {
        // Two replies, served in order: JSON inside a fenced block with text around it, then plain
        // text over two lines.
        var replies = new Queue<string>([
            "Here is your style:\n```json\n{\"summary\": \"Frost over dark water\", \"tags\": [\"frost\", \" \", \" water \"], \"palette\": [\"ice blue\"], \"tone\": \"still\"}\n```\nEnjoy!",
            "Calm tide\nof glass"
        ]);
        var url = FreeUrl();
        // A local HttpListener serves as the Ollama endpoint, answering each request with a JSON
        // object whose response field holds the next reply.
        using var listener = new HttpListener();
        listener.Prefixes.Add(url + "/");
        listener.Start();
        _ = Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                var context = await listener.GetContextAsync();
                await context.Response.OutputStream.WriteAsync(JsonSerializer.SerializeToUtf8Bytes(new { response = replies.Dequeue() }));
                context.Response.Close();
            }
        });

        await SignUp();
        await Setup();
        // Pointing Settings at this listener sends the style request of the next mining to it.
        await Do("click Settings", "type SettingsOllamaUrlEntry " + url, "click Apply");
        await UntilConsole("Settings updated.");
        await Mine("wrapped");
        await Until(page => page.StyleLibrary.Count == 1);
        var style = await OnLoop(() => Page.StyleLibrary[0]);
        Assert.Equal(("Frost over dark water", "still"), (style.Summary, style.Tone));
        // Tags are trimmed and blank ones dropped, and Motifs, which the reply lacks, comes back
        // empty.
        Assert.Equal(["frost", "water"], style.Tags);
        Assert.Equal(["ice blue"], style.Palette);
        Assert.Empty(style.Motifs);

        await Mine("plain reply");
        await Until(page => page.StyleLibrary.Count == 2);
        // A reply with no JSON becomes the summary, with its line break turned into a space and no
        // tags.
        Assert.Equal(("Calm tide of glass", 0), await OnLoop(() => (Page.StyleLibrary[0].Summary, Page.StyleLibrary[0].Tags.Count)));

        // With the listener stopped the request fails, and the summary falls back to the mining
        // text.
        listener.Stop();
        await Mine("no reply");
        await Until(page => page.StyleLibrary.Count == 3);
        Assert.Equal("no reply", await OnLoop(() => Page.StyleLibrary[0].Summary));
    }
}

/// <summary>Started with a stored reset time later than the server's, and a cached balance.</summary>
public class OlderResetTimeTests(OllamaStandIn ollama) : AppTest(ollama)
{
    /// <summary>
    /// Stored before start: a reset time one day ahead of now, and a balance of 7 kept under the
    /// machine name in lower case.
    /// </summary>
    protected override IEnumerable<(string Key, string Value)> Settings =>
    [
        ("last_reset_at", DateTimeOffset.UtcNow.AddDays(1).ToUnixTimeMilliseconds().ToString()),
        ("balance_" + Environment.MachineName.ToLowerInvariant(), "7")
    ];

    [Fact]
    public async Task AnOlderOrEqualResetTimeKeepsLocalStateAndTheSession()
    {
        // The server's older time was taken in (the base waited for it) without clearing.
        var console = await OnLoop(() => Page.LocalActivity.ToList());
        Assert.Contains("CryptoGame Nexus terminal ready.", console);
        Assert.DoesNotContain("Server factory reset detected. Local data cleared.", console);
        // The cached balance of 7 is still shown because nothing was cleared.
        Assert.Equal("7 COIN", await OnLoop(() => Page.BalanceText));

        // Reconnecting gives the same time again.
        var name = await SignUp();
        // Pointing /server at the same URL connects the hub again.
        await Command("/server " + ServerUrl);
        await UntilConsole("Hub connected: ");
        await Command("/latest");
        await UntilConsole("No blocks yet.");
        // After reconnecting, the app still shows the main view, signed in as the new account.
        Assert.Equal((true, false, name), await OnLoop(() => (Page.ShowMain, Page.ShowAuth, Page.FindByName<Label>("SettingsSignedInLabel").Text)));
    }
}
