/*
 * Tests Miner.Mine and Hashing directly, without the app. They check that the nonce found is the
 * smallest whose hash meets the difficulty, and that every hash input changes the hash except the
 * challenge's goal. They also check how difficulty maps to leading zeros, and that a long search
 * reports its progress and can be cancelled.
 */
using CryptoGame.Maui.Models;
using CryptoGame.Maui.Services;

namespace CryptoGame.Maui.Tests;

public class MiningTests
{
    /// <summary>
    /// A fixed challenge with difficulty 3, so every run searches the same inputs and finds the
    /// same nonce.
    /// </summary>
    private static readonly MiningChallenge Challenge = new()
    {
        Index = 3, PreviousHash = "00ab", Difficulty = 3, TimestampUnixMs = 1700000000000, Seed = "seed", Goal = "goal"
    };

    [Fact]
    public void MineFindsANonceWhoseHashMeetsTheDifficulty()
    {
        var submission = Miner.Mine(Challenge, "miner", "data", "style");

        var hash = Hashing.ComputeHash(submission.Index, submission.PreviousHash, submission.TimestampUnixMs,
            submission.Nonce, submission.MinerId, submission.UserData, Challenge.Seed);
        Assert.StartsWith("000", hash);
        Assert.True(Hashing.IsValidHash(hash, Challenge.Difficulty));
        Assert.Equal((3, "00ab", 1700000000000L, "style"), (submission.Index, submission.PreviousHash, submission.TimestampUnixMs, submission.ClientStyleProfile));
        // No smaller nonce meets the difficulty: the search starts at 0 and stops at the first hit.
        Assert.DoesNotContain(Enumerable.Range(0, (int)submission.Nonce), nonce =>
            Hashing.IsValidHash(Hashing.ComputeHash(3, "00ab", 1700000000000, nonce, "miner", "data", "seed"), 3));
    }

    [Fact]
    public void HashChangesWithEachInputButNotWithTheGoal()
    {
        var hash = Hashing.ComputeHash(1, "prev", 10, 7, "miner", "data", "seed");
        // The hash is 64 lowercase characters, and changing any one of the seven inputs on its own
        // must change it.
        Assert.Equal(64, hash.Length);
        Assert.Equal(hash.ToLowerInvariant(), hash);
        Assert.All(new[]
        {
            Hashing.ComputeHash(2, "prev", 10, 7, "miner", "data", "seed"),
            Hashing.ComputeHash(1, "other", 10, 7, "miner", "data", "seed"),
            Hashing.ComputeHash(1, "prev", 11, 7, "miner", "data", "seed"),
            Hashing.ComputeHash(1, "prev", 10, 8, "miner", "data", "seed"),
            Hashing.ComputeHash(1, "prev", 10, 7, "other", "data", "seed"),
            Hashing.ComputeHash(1, "prev", 10, 7, "miner", "other", "seed"),
            Hashing.ComputeHash(1, "prev", 10, 7, "miner", "data", "other")
        }, other => Assert.NotEqual(hash, other));

        var withOtherGoal = new MiningChallenge { Index = 3, PreviousHash = "00ab", Difficulty = 3, TimestampUnixMs = 1700000000000, Seed = "seed", Goal = "other" };
        // Goal is not an input of ComputeHash, so a challenge that differs only in its goal gives
        // the same nonce.
        Assert.Equal(Miner.Mine(Challenge, "m", "d", "").Nonce, Miner.Mine(withOtherGoal, "m", "d", "").Nonce);
    }

    [Fact]
    public void ValidHashNeedsAsManyLeadingZerosAsTheDifficulty()
    {
        Assert.True(Hashing.IsValidHash("000f", 3));
        Assert.False(Hashing.IsValidHash("00f0", 3));
        // Difficulty 0 asks for no zeros, so any hash passes.
        Assert.True(Hashing.IsValidHash("abc", 0));
    }

    [Fact]
    public void MineStopsWhenCancelledAndReportsProgress()
    {
        // Difficulty 64 needs all 64 characters to be zero, so the search does not end by finding
        // a nonce.
        var impossible = new MiningChallenge { Difficulty = 64, Seed = "s" };
        using var cancel = new CancellationTokenSource();
        var reports = new List<long>();
        Assert.Throws<OperationCanceledException>(() => Miner.Mine(impossible, "m", "d", "", tried =>
        {
            reports.Add(tried);
            cancel.Cancel();
        }, cancel.Token));
        // The first progress report comes at 200,000 tries; cancelling inside it stops the search
        // before a second report, and Mine throws OperationCanceledException.
        Assert.Equal([200_000L], reports);
    }
}
