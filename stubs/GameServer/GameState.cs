// Part of the game server stand-in: all of its state, in memory, behind one lock.
using System.Security.Cryptography;
using System.Text;
using CryptoGame.Maui.Models;
using CryptoGame.Maui.Services;

namespace GameServer;

public sealed class GameState
{
    private const decimal Reward = 10;
    private readonly object _gate = new();
    private readonly Dictionary<string, (string PasswordHash, decimal Balance)> _users = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, string> _tokens = new();
    private readonly List<Block> _chain = new();
    private readonly List<MarketListing> _listings = new();
    private string? _data;
    private string? _goal;
    private string _seed = "";
    private WhitepaperResponse? _manifest;
    private int _manifestHeight = -1;

    /// <summary>Leading zeros a block's hash needs: 5 unless started with --difficulty N.</summary>
    public int Difficulty { get; }
    public long ResetAtUnixMs { get; private set; } = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

    public GameState(IConfiguration configuration)
    {
        Difficulty = configuration.GetValue("difficulty", 5);
    }

    public long Reset()
    {
        lock (_gate)
        {
            _users.Clear();
            _tokens.Clear();
            _chain.Clear();
            _listings.Clear();
            _data = _goal = null;
            _manifest = null;
            _manifestHeight = -1;
            return ResetAtUnixMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }
    }

    public AuthResponse? Register(string userName, string password)
    {
        lock (_gate)
        {
            var name = userName?.Trim() ?? "";
            if (name.Length == 0 || string.IsNullOrEmpty(password) || _users.ContainsKey(name))
            {
                return null;
            }

            _users[name] = (Sha256(password), 0);
            return IssueToken(name);
        }
    }

    public AuthResponse? Login(string userName, string password)
    {
        lock (_gate)
        {
            return _users.TryGetValue(userName?.Trim() ?? "", out var user) && user.PasswordHash == Sha256(password ?? "")
                ? IssueToken(_users.Keys.First(key => string.Equals(key, userName!.Trim(), StringComparison.OrdinalIgnoreCase)))
                : null;
        }
    }

    public string? UserForToken(string token)
    {
        lock (_gate)
        {
            return _tokens.GetValueOrDefault(token);
        }
    }

    public decimal Balance(string user)
    {
        lock (_gate)
        {
            return _users[user].Balance;
        }
    }

    public string? Setup(string data, string goal)
    {
        lock (_gate)
        {
            if (string.IsNullOrWhiteSpace(data) || string.IsNullOrWhiteSpace(goal))
            {
                return "Setup needs data and a goal.";
            }

            if (_data != null)
            {
                return "The chain is already set up.";
            }

            (_data, _goal, _seed) = (data.Trim(), goal.Trim(), Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(16)));
            return null;
        }
    }

    public MiningChallenge? Challenge()
    {
        lock (_gate)
        {
            return _data == null ? null : new MiningChallenge
            {
                Index = _chain.Count + 1,
                PreviousHash = PreviousHash(),
                Difficulty = Difficulty,
                TimestampUnixMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                Seed = _seed,
                Goal = _goal!
            };
        }
    }

    public MiningResult Submit(string user, MiningSubmission submission)
    {
        lock (_gate)
        {
            if (_data == null)
            {
                return new MiningResult { Reason = "The chain is not set up yet." };
            }

            if (submission.Index != _chain.Count + 1 || submission.PreviousHash != PreviousHash())
            {
                return new MiningResult { Reason = $"Stale challenge: the next block is #{_chain.Count + 1}." };
            }

            var hash = Hashing.ComputeHash(submission.Index, submission.PreviousHash, submission.TimestampUnixMs,
                submission.Nonce, submission.MinerId, submission.UserData, _seed);
            if (!Hashing.IsValidHash(hash, Difficulty))
            {
                return new MiningResult { Reason = $"The hash does not meet difficulty {Difficulty}." };
            }

            var style = StyleWords(submission.ClientStyleProfile);
            var styleText = style.Count > 0 ? string.Join(", ", style) : "plain";
            var data = submission.UserData.Trim();
            var block = new Block
            {
                Index = submission.Index,
                PreviousHash = submission.PreviousHash,
                TimestampUnixMs = submission.TimestampUnixMs,
                MinerId = submission.MinerId,
                OwnerUserName = user,
                Nonce = submission.Nonce,
                Difficulty = Difficulty,
                Hash = hash,
                UserData = data,
                NftId = Guid.NewGuid().ToString("N"),
                NftPrompt = $"{data}, toward \"{_goal}\", in a {styleText} style",
                NftCaption = $"{data} ({styleText})",
                BlockDescription = $"Block #{submission.Index} holds \"{data}\" for the goal \"{_goal}\".",
                StorySummary = $"{user} mined \"{data}\" in a {styleText} style.",
                Story = $"On the chain of \"{_data}\", {user} sealed block #{submission.Index} with \"{data}\". " +
                        $"Its style: {styleText}. Its goal: {_goal}.",
                RewardCoins = Reward
            };
            block.NftImagePath = "/nft/" + block.NftId;
            _chain.Add(block);
            var account = _users[user];
            _users[user] = (account.PasswordHash, account.Balance + Reward);
            return new MiningResult { Accepted = true, Block = block, Balance = account.Balance + Reward };
        }
    }

    public List<Block> Chain()
    {
        lock (_gate)
        {
            return _chain.ToList();
        }
    }

    public List<MarketListing> ActiveListings()
    {
        lock (_gate)
        {
            SettleEndedAuctions();
            return _listings.Where(listing => listing.IsActive).ToList();
        }
    }

    public List<MarketListing> ListingsOf(string user)
    {
        lock (_gate)
        {
            SettleEndedAuctions();
            return _listings.Where(listing => listing.OwnerUserName == user).ToList();
        }
    }

    public (MarketListing?, string) CreateListing(string user, CreateListingRequest request)
    {
        lock (_gate)
        {
            SettleEndedAuctions();
            var block = _chain.FirstOrDefault(item => item.Index == request.BlockIndex);
            var auction = string.Equals(request.ListingType, "Auction", StringComparison.OrdinalIgnoreCase);
            var error = block == null ? "Block not found."
                : block.OwnerUserName != user ? "Only the block's owner can list it."
                : _listings.Any(item => item.IsActive && item.BlockIndex == block.Index) ? "This block is already listed."
                : request.Price <= 0 ? "The price must be above 0."
                : auction && request.DurationHours is not > 0 ? "An auction needs a duration."
                : null;
            if (error != null)
            {
                return (null, error);
            }

            var now = DateTimeOffset.UtcNow;
            var listing = new MarketListing
            {
                Id = Guid.NewGuid().ToString("N"),
                BlockIndex = block!.Index,
                OwnerUserName = user,
                Price = request.Price,
                CreatedAt = now,
                EndsAt = auction ? now.AddHours(request.DurationHours!.Value) : null,
                IsActive = true,
                ListingType = auction ? "Auction" : "Buy Now"
            };
            _listings.Add(listing);
            return (listing, "");
        }
    }

    public (MarketListing?, string) DeleteListing(string user, string id)
    {
        lock (_gate)
        {
            var listing = _listings.FirstOrDefault(item => item.Id == id && item.IsActive);
            if (listing == null || listing.OwnerUserName != user)
            {
                return (null, listing == null ? "Listing not found." : "Only the owner can remove a listing.");
            }

            listing.IsActive = false;
            return (listing, "");
        }
    }

    public (MarketListing?, string) Bid(string user, BidRequest request)
    {
        lock (_gate)
        {
            SettleEndedAuctions();
            var listing = _listings.FirstOrDefault(item => item.Id == request.ListingId && item.IsActive);
            var error = listing == null ? "Listing not found."
                : !listing.IsAuction ? "Only auctions take bids."
                : listing.OwnerUserName == user ? "You cannot bid on your own listing."
                : request.Amount <= listing.CurrentBid ? "The bid must be above the top bid."
                : request.Amount > _users[user].Balance ? "Balance too low for this bid."
                : null;
            if (error != null)
            {
                return (null, error);
            }

            listing!.CurrentBid = request.Amount;
            listing.CurrentBidder = user;
            return (listing, "");
        }
    }

    public (MarketListing?, string) Purchase(string user, string listingId)
    {
        lock (_gate)
        {
            SettleEndedAuctions();
            var listing = _listings.FirstOrDefault(item => item.Id == listingId && item.IsActive);
            var error = listing == null ? "Listing not found."
                : listing.IsAuction ? "Auctions are won by bidding."
                : listing.OwnerUserName == user ? "You cannot buy your own listing."
                : listing.Price > _users[user].Balance ? "Balance too low."
                : null;
            if (error != null)
            {
                return (null, error);
            }

            Transfer(listing!, user, listing!.Price);
            return (listing, "");
        }
    }

    public WhitepaperResponse Manifest(bool force)
    {
        lock (_gate)
        {
            if (_manifest != null && !force && _manifestHeight == _chain.Count)
            {
                return _manifest;
            }

            var text = new StringBuilder("NexusSea manifest\n");
            if (_data == null)
            {
                text.AppendLine("No chain has been set up yet.");
            }
            else
            {
                text.AppendLine($"Chain data: {_data}");
                text.AppendLine($"Goal: {_goal}");
                text.AppendLine($"Blocks mined: {_chain.Count}, difficulty {Difficulty}.");
                foreach (var miner in _chain.GroupBy(block => block.MinerId).OrderByDescending(group => group.Count()))
                {
                    text.AppendLine($"Miner {miner.Key}: {miner.Count()} block(s), latest \"{miner.Last().UserData}\".");
                }
            }

            _manifestHeight = _chain.Count;
            return _manifest = new WhitepaperResponse
            {
                Manifest = text.ToString().Trim(),
                UpdatedAt = DateTimeOffset.UtcNow.ToString("yyyy-MM-dd HH:mm:ss") + " UTC"
            };
        }
    }

    /// <summary>A 1x1 transparent PNG: the placeholder for every block's image.</summary>
    public static byte[] BlankPng() => Convert.FromBase64String(
        "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

    private AuthResponse IssueToken(string user)
    {
        var token = Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(24));
        _tokens[token] = user;
        return new AuthResponse { Token = token, UserName = user };
    }

    private string PreviousHash() => _chain.Count == 0 ? new string('0', 64) : _chain[^1].Hash;

    /// <summary>An ended auction goes to its top bidder when the bidder can still pay.</summary>
    private void SettleEndedAuctions()
    {
        foreach (var listing in _listings.Where(item => item.IsActive && item.EndsAt <= DateTimeOffset.UtcNow).ToList())
        {
            listing.IsActive = false;
            if (listing.CurrentBidder.Length > 0 && _users[listing.CurrentBidder].Balance >= listing.CurrentBid)
            {
                Transfer(listing, listing.CurrentBidder, listing.CurrentBid);
            }
        }
    }

    private void Transfer(MarketListing listing, string buyer, decimal price)
    {
        var seller = _users[listing.OwnerUserName];
        var payer = _users[buyer];
        _users[buyer] = (payer.PasswordHash, payer.Balance - price);
        _users[listing.OwnerUserName] = (seller.PasswordHash, seller.Balance + price);
        _chain.First(block => block.Index == listing.BlockIndex).OwnerUserName = buyer;
        listing.IsActive = false;
    }

    /// <summary>
    /// The first distinct words of the client's style profile: its tags line when it has one, else
    /// the whole text.
    /// </summary>
    private static List<string> StyleWords(string profile)
    {
        var tags = profile.Split('\n').Select(line => line.Trim())
            .FirstOrDefault(line => line.StartsWith("Tags:") || line.StartsWith("LocalStyleTags:"));
        var labels = new[] { "localstyleblend", "localstyletags", "localai", "weight", "tags", "none" };
        return System.Text.RegularExpressions.Regex.Split((tags ?? profile).ToLowerInvariant(), "[^a-z]+")
            .Where(word => word.Length > 3 && !labels.Contains(word))
            .Distinct()
            .Take(3)
            .ToList();
    }

    private static string Sha256(string text) => Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(text)));
}
