/*
 * Data shapes for accounts, balances, mining, blocks, chat and a marketplace, written as plain
 * settable property bags that System.Text.Json can fill and write. String properties default to
 * empty, so a new instance never holds null strings. Miner reads MiningChallenge and returns
 * MiningSubmission. BlockItem, MarketListing and ChatMessage add read-only properties that turn
 * raw fields into display text. LocalStyleProfile is the one type that raises change
 * notifications, and LocalStyleProfileStore saves it to disk as JSON.
 */
namespace CryptoGame.Maui.Models;

public sealed class AuthResponse
{
    public string Token { get; set; } = "";
    public string UserName { get; set; } = "";
}

public sealed class BalanceResponse
{
    public decimal Balance { get; set; }
}

/// <summary>
/// Miner hashes Index, PreviousHash, TimestampUnixMs and Seed together with the nonce, miner id and
/// user data, then tests the hash against Difficulty; Goal is not read by Miner.
/// </summary>
public sealed class MiningChallenge
{
    public int Index { get; set; }
    public string PreviousHash { get; set; } = "";
    public int Difficulty { get; set; }
    public long TimestampUnixMs { get; set; }
    public string Seed { get; set; } = "";
    public string Goal { get; set; } = "";
}

public sealed class SystemStatusResponse
{
    public long ResetAtUnixMs { get; set; }
}

public sealed class WhitepaperResponse
{
    public string Manifest { get; set; } = "";
    public string UpdatedAt { get; set; } = "";
}

public sealed class Block
{
    public int Index { get; set; }
    public string PreviousHash { get; set; } = "";
    public long TimestampUnixMs { get; set; }
    public string MinerId { get; set; } = "";
    public string OwnerUserName { get; set; } = "";
    public long Nonce { get; set; }
    public int Difficulty { get; set; }
    public string Hash { get; set; } = "";
    public string UserData { get; set; } = "";
    public string NftId { get; set; } = "";
    public string NftImagePath { get; set; } = "";
    public string NftPrompt { get; set; } = "";
    public string NftCaption { get; set; } = "";
    public string Story { get; set; } = "";
    public string StorySummary { get; set; } = "";
    public string BlockDescription { get; set; } = "";
    public decimal RewardCoins { get; set; }
}

public sealed class MiningResult
{
    public bool Accepted { get; set; }
    public string Reason { get; set; } = "";
    public Block? Block { get; set; }
    public decimal Balance { get; set; }
}

/// <summary>
/// Copies the challenge fields and adds the winning Nonce; ClientStyleProfile travels with the
/// submission but is not part of the hashed input.
/// </summary>
public sealed class MiningSubmission
{
    public int Index { get; set; }
    public string PreviousHash { get; set; } = "";
    public long TimestampUnixMs { get; set; }
    public long Nonce { get; set; }
    public string MinerId { get; set; } = "";
    public string UserData { get; set; } = "";
    public string ClientStyleProfile { get; set; } = "";
}

public sealed class BlockItem
{
    public int Index { get; set; }
    public string MinerId { get; set; } = "";
    public string OwnerUserName { get; set; } = "";
    public decimal RewardCoins { get; set; }
    public string UserData { get; set; } = "";
    public string Hash { get; set; } = "";
    public string PreviousHash { get; set; } = "";
    public long TimestampUnixMs { get; set; }
    public string NftId { get; set; } = "";
    public string NftPrompt { get; set; } = "";
    public string NftCaption { get; set; } = "";
    public string Story { get; set; } = "";
    public string StorySummary { get; set; } = "";
    public string BlockDescription { get; set; } = "";
    public string ImageUrl { get; set; } = "";

    public bool HasImage => !string.IsNullOrWhiteSpace(ImageUrl);
    /// <summary>
    /// Returns the first 10 characters of a long hash, so a 64-character hash shows as 10; shorter
    /// strings come back whole, which avoids a range exception.
    /// </summary>
    public string ShortHash => Hash.Length <= 10 ? Hash : Hash[..10];
    public string ShortNftId => NftId.Length <= 8 ? NftId : NftId[..8];
    /// <summary>
    /// Turns milliseconds since the Unix epoch into the device's local time zone and formats it
    /// with a 24-hour clock.
    /// </summary>
    public string TimestampLocal => DateTimeOffset.FromUnixTimeMilliseconds(TimestampUnixMs).ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss");
    public string ListingLabel => $"Block #{Index}";
}

/// <summary>
/// Only Name, WeightPercent and ThumbnailUrl raise PropertyChanged; setting Summary or any other
/// plain property updates no bound view.
/// </summary>
public sealed class LocalStyleProfile : System.ComponentModel.INotifyPropertyChanged
{
    private int _weightPercent;

    public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;

    public string Id { get; set; } = "";

    private string _name = "";
    public string Name
    {
        get => _name;
        set
        {
            // The equality guard skips notifications when the new value equals the old one.
            if (_name == value)
            {
                return;
            }

            _name = value;
            OnPropertyChanged(nameof(Name));
            // DisplayName is derived from Name, so bindings to it must also be told to refresh.
            OnPropertyChanged(nameof(DisplayName));
        }
    }

    public string Summary { get; set; } = "";
    public List<string> Tags { get; set; } = new();
    public List<string> Palette { get; set; } = new();
    public List<string> Motifs { get; set; } = new();
    public string Tone { get; set; } = "";
    public int BlockCount { get; set; }
    /// <summary>
    /// MinValue makes a profile that was never stamped sort last when LocalStyleProfileStore.Load
    /// picks the newest.
    /// </summary>
    public DateTimeOffset UpdatedAt { get; set; } = DateTimeOffset.MinValue;
    public string SourceNftId { get; set; } = "";
    public int SourceBlockIndex { get; set; }

    /// <summary>
    /// No range is enforced here; LocalStyleProfileStore turns a 0 read from the single-profile
    /// file into 100.
    /// </summary>
    public int WeightPercent
    {
        get => _weightPercent;
        set
        {
            if (_weightPercent == value)
            {
                return;
            }

            _weightPercent = value;
            OnPropertyChanged(nameof(WeightPercent));
        }
    }

    private string _thumbnailUrl = "";
    public string ThumbnailUrl
    {
        get => _thumbnailUrl;
        set
        {
            if (_thumbnailUrl == value)
            {
                return;
            }

            _thumbnailUrl = value;
            OnPropertyChanged(nameof(ThumbnailUrl));
            OnPropertyChanged(nameof(HasThumbnail));
        }
    }

    public bool HasThumbnail => !string.IsNullOrWhiteSpace(_thumbnailUrl);
    /// <summary>
    /// An empty Summary yields "Style " plus UpdatedAt; a 50-character Summary is cut to 42
    /// characters plus "...", 45 in all.
    /// </summary>
    public string StyleTitle => string.IsNullOrWhiteSpace(Summary)
        ? $"Style {UpdatedAt:yyyy-MM-dd HH:mm}"
        : (Summary.Length <= 42 ? Summary : Summary[..42] + "...");
    /// <summary>
    /// Changing Summary changes this value without raising a notification, because only the Name
    /// setter announces DisplayName.
    /// </summary>
    public string DisplayName => string.IsNullOrWhiteSpace(Name) ? StyleTitle : Name;
    public string ShortSummary => string.IsNullOrWhiteSpace(Summary)
        ? "No summary yet."
        : (Summary.Length <= 120 ? Summary : Summary[..120] + "...");

    private void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
    }
}

public sealed class ChatMessage
{
    public string From { get; set; } = "";
    public string Text { get; set; } = "";
    public long TimestampUnixMs { get; set; }
    public string TimestampLocal => DateTimeOffset.FromUnixTimeMilliseconds(TimestampUnixMs).ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss");
}

public sealed class MarketListing
{
    public string Id { get; set; } = "";
    public int BlockIndex { get; set; }
    public string OwnerUserName { get; set; } = "";
    public decimal Price { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset? EndsAt { get; set; }
    public bool IsActive { get; set; }
    public string ListingType { get; set; } = "";
    public decimal CurrentBid { get; set; }
    public string CurrentBidder { get; set; } = "";
    public string BidAmountText { get; set; } = "";
    /// <summary>
    /// The match ignores case, so "auction" counts; any other value, including empty, makes the
    /// listing buy-now.
    /// </summary>
    public bool IsAuction => string.Equals(ListingType, "Auction", StringComparison.OrdinalIgnoreCase);
    public bool IsBuyNow => !IsAuction;
    public string BlockLabel => $"Block #{BlockIndex}";
    /// <summary>
    /// The "0.##" format gives 3 → "3 COIN", 12.5 → "12.5 COIN" and 1.234 → "1.23 COIN".
    /// </summary>
    public string PriceText => $"{Price:0.##} COIN";
    public string EndsText => EndsAt.HasValue ? $"Ends {EndsAt.Value.ToLocalTime():yyyy-MM-dd HH:mm}" : "No end";
    /// <summary>
    /// A zero or negative bid counts as no bid.
    /// </summary>
    public string BidText => CurrentBid <= 0 ? "No bids yet" : $"Top bid {CurrentBid:0.##} COIN";
    /// <summary>
    /// Set from outside; the shown code does not derive it from OwnerUserName.
    /// </summary>
    public bool IsOwner { get; set; }
    public bool IsNotOwner => !IsOwner;
    public string ImageUrl { get; set; } = "";
    public bool HasImage => !string.IsNullOrWhiteSpace(ImageUrl);
    public string DescriptionText { get; set; } = "";
}

public sealed class CreateListingRequest
{
    public int BlockIndex { get; set; }
    public decimal Price { get; set; }
    public string ListingType { get; set; } = "";
    /// <summary>
    /// Null leaves the duration unset.
    /// </summary>
    public int? DurationHours { get; set; }
}

public sealed class BidRequest
{
    public string ListingId { get; set; } = "";
    public decimal Amount { get; set; }
}

public sealed class PurchaseRequest
{
    public string ListingId { get; set; } = "";
}
