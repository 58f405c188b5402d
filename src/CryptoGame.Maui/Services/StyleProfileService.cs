/*
 * Builds a short text profile of a user's recurring themes by counting words across blocks. Each
 * block's caption, description and story summary are split into lowercase letter-and-digit runs.
 * Runs of one character and listed stop words are dropped. The remaining words add to a running
 * count. BuildProfile joins the most frequent words. The counts persist between calls, so Reset
 * rebuilds from scratch while AddBlock accumulates.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CryptoGame.Maui.Models;

namespace CryptoGame.Maui.Services;

public sealed class StyleProfileService
{
    /// <summary>
    /// Counts persist across calls, so adding the same block twice counts its words twice.
    /// </summary>
    private readonly Dictionary<string, int> _counts = new(StringComparer.OrdinalIgnoreCase);

    public void Reset(IEnumerable<BlockItem> blocks)
    {
        _counts.Clear();
        foreach (var block in blocks)
        {
            AddBlock(block);
        }
    }

    public void AddBlock(BlockItem block)
    {
        // The three fields are joined with spaces, so a word cannot run across a field boundary.
        var text = $"{block.NftCaption} {block.BlockDescription} {block.StorySummary}";
        foreach (var token in Tokenize(text))
        {
            _counts.TryGetValue(token, out var count);
            _counts[token] = count + 1;
        }
    }

    public string BuildProfile(int maxTerms = 24)
    {
        // Sorts by count, highest first, and breaks ties by key; counts fox 2, red 1 and ant 1
        // give "fox, ant, red".
        var keys = _counts
            .OrderByDescending(pair => pair.Value)
            .ThenBy(pair => pair.Key)
            .Take(maxTerms)
            .Select(pair => pair.Key);
        return string.Join(", ", keys);
    }

    private static IEnumerable<string> Tokenize(string text)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            yield break;
        }

        var builder = new StringBuilder();
        // "The Red-Fox, a fox" yields red, fox and fox: "the" is a stop word and "a" is too short.
        foreach (var ch in text.ToLowerInvariant())
        {
            if (char.IsLetterOrDigit(ch))
            {
                builder.Append(ch);
                continue;
            }

            if (builder.Length > 1)
            {
                var token = builder.ToString();
                if (!IsStopWord(token))
                {
                    yield return token;
                }
            }

            builder.Clear();
        }

        // The last run has no trailing separator to flush it, so it is checked here after the
        // loop.
        if (builder.Length > 1 && !IsStopWord(builder.ToString()))
        {
            yield return builder.ToString();
        }
    }

    private static bool IsStopWord(string token)
    {
        // One-letter entries such as "a" can never match, because Tokenize drops runs shorter than
        // two characters before calling this.
        return token switch
        {
            "the" or "and" or "with" or "from" or "that" or "this" or "into" or "over" or "under" or "after" or "before"
                or "about" or "within" or "across" or "block" or "nft" or "coin" or "reward" or "miner" or "mine" or "data"
                or "story" or "caption" or "desc" or "description" or "hash" or "seed" or "goal" or "nexus" or "created"
                or "create" or "user" or "owner" or "owned" or "a" or "an" or "of" or "to" or "in" or "is" or "it" or "on"
                or "for" or "as" or "by" or "or" or "be" or "at" or "we" or "our" or "their" or "your" or "its" or "was"
                or "were" or "are" or "without" or "each" or "some" or "more" or "less" or "new" or "old" or "all" or "any"
                or "one" or "two" => true,
            _ => false
        };
    }
}
