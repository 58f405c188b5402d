/*
 * Wraps the game server's routes around one shared HttpClient: each method appends a fixed path to
 * the trimmed base URL, and most go through SendAsync, which returns the success flag with the raw
 * body text. Read then turns that body into a model, or into default when there is none.
 * SetAuthToken puts a bearer header on the shared client, so that header goes with every later
 * request until it is replaced or cleared. SetupAsync and SubmitAsync post directly instead and
 * hand back the HttpResponseMessage itself.
 */
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using CryptoGame.Maui.Models;

namespace CryptoGame.Maui.Services;

/// <summary>
/// Calls the game server's HTTP API. Connection failures throw HttpRequestException; error replies
/// come back as their body text, and a missing block or chain as null.
/// </summary>
public sealed class ApiClient
{
    /// <summary>
    /// Web defaults give camelCase property names and case-insensitive matching, for request bodies
    /// and replies alike.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web);
    /// <summary>
    /// A request that outlasts this timeout throws TaskCanceledException rather than returning a
    /// failed tuple.
    /// </summary>
    private readonly HttpClient _http = new() { Timeout = TimeSpan.FromSeconds(30) };
    private string _baseUrl = "";

    public ApiClient(string baseUrl)
    {
        SetBaseUrl(baseUrl);
    }

    public void SetBaseUrl(string baseUrl)
    {
        _baseUrl = (baseUrl ?? string.Empty).Trim().TrimEnd('/');
    }

    public void SetAuthToken(string token)
    {
        // A null or blank token removes the header instead of sending "Bearer " with nothing after
        // it.
        _http.DefaultRequestHeaders.Authorization = string.IsNullOrWhiteSpace(token)
            ? null
            : new AuthenticationHeaderValue("Bearer", token);
    }

    public Task<(bool Success, string Body, AuthResponse? Response)> RegisterAsync(string userName, string password)
    {
        return PostAuthAsync("/api/auth/register", userName, password);
    }

    public Task<(bool Success, string Body, AuthResponse? Response)> LoginAsync(string userName, string password)
    {
        return PostAuthAsync("/api/auth/login", userName, password);
    }

    public async Task<(decimal? Balance, bool Success, string Body)> GetBalanceAsync()
    {
        var (success, body) = await SendAsync(HttpMethod.Get, "/api/balance");
        // Balance is null both when the reply fails and when a successful body does not parse, so
        // Success is what tells these cases apart.
        return (success ? Read<BalanceResponse>(body)?.Balance : null, success, body);
    }

    public async Task<(long ResetAtUnixMs, bool Success, string Body)> GetSystemStatusAsync()
    {
        var (success, body) = await SendAsync(HttpMethod.Get, "/api/system/status");
        // 0 covers a failed reply, an unparsable body and a missing value alike.
        return (success ? Read<SystemStatusResponse>(body)?.ResetAtUnixMs ?? 0 : 0, success, body);
    }

    public Task<HttpResponseMessage> SetupAsync(string data, string goal)
    {
        // The response is returned unread and undisposed, so the caller reads the status and body
        // and owns its disposal.
        return _http.PostAsJsonAsync(_baseUrl + "/api/setup", new { data, goal }, JsonOptions);
    }

    public async Task<(MiningChallenge? Challenge, string Body, bool Success)> GetChallengeAsync()
    {
        var (success, body) = await SendAsync(HttpMethod.Get, "/api/mining/challenge");
        return (success ? Read<MiningChallenge>(body) : null, body, success);
    }

    public async Task<(HttpResponseMessage Response, MiningResult? Result, string Body)> SubmitAsync(MiningSubmission submission)
    {
        var response = await _http.PostAsJsonAsync(_baseUrl + "/api/mining/submit", submission, JsonOptions);
        var body = await response.Content.ReadAsStringAsync();
        // The body is parsed whatever the status, so an error reply whose JSON fits MiningResult
        // still comes back as a Result; the response is left undisposed for the caller.
        return (response, Read<MiningResult>(body), body);
    }

    public async Task<Block?> GetLatestAsync()
    {
        var (success, body) = await SendAsync(HttpMethod.Get, "/api/blocks/latest");
        return success ? Read<Block>(body) : null;
    }

    public async Task<Block?> GetBlockAsync(int index)
    {
        var (success, body) = await SendAsync(HttpMethod.Get, $"/api/blocks/{index}");
        return success ? Read<Block>(body) : null;
    }

    public async Task<List<Block>?> GetChainAsync()
    {
        var (success, body) = await SendAsync(HttpMethod.Get, "/api/blocks");
        var chain = success ? Read<List<Block>>(body) : null;
        // An empty list is turned into null as well, so callers have one "no chain" case.
        return chain is { Count: > 0 } ? chain : null;
    }

    public async Task<List<MarketListing>?> GetListingsAsync()
    {
        var (success, body) = await SendAsync(HttpMethod.Get, "/api/market/listings");
        return success ? Read<List<MarketListing>>(body) : null;
    }

    public async Task<List<MarketListing>?> GetMyListingsAsync()
    {
        var (success, body) = await SendAsync(HttpMethod.Get, "/api/market/listings/mine");
        return success ? Read<List<MarketListing>>(body) : null;
    }

    public Task<(bool Success, string Body)> CreateListingAsync(CreateListingRequest request)
    {
        return SendAsync(HttpMethod.Post, "/api/market/listings", request);
    }

    public Task<(bool Success, string Body)> PlaceBidAsync(BidRequest request)
    {
        return SendAsync(HttpMethod.Post, "/api/market/bid", request);
    }

    public Task<(bool Success, string Body)> PurchaseListingAsync(PurchaseRequest request)
    {
        return SendAsync(HttpMethod.Post, "/api/market/purchase", request);
    }

    public Task<(bool Success, string Body)> DeleteListingAsync(string id)
    {
        // Escaping keeps characters such as '/' or '?' inside one path segment.
        return SendAsync(HttpMethod.Delete, "/api/market/listings/" + Uri.EscapeDataString(id));
    }

    public async Task<(string Manifest, string UpdatedAt, bool Success, string Body)> GetGlobalManifestAsync(bool force)
    {
        var (success, body) = await SendAsync(HttpMethod.Get, "/api/manifest?force=" + (force ? "true" : "false"));
        var manifest = success ? Read<WhitepaperResponse>(body) : null;
        // Missing fields come back as empty strings, never null.
        return (manifest?.Manifest ?? string.Empty, manifest?.UpdatedAt ?? string.Empty, success, body);
    }

    private async Task<(bool Success, string Body, AuthResponse? Response)> PostAuthAsync(string path, string userName, string password)
    {
        // With Web defaults this anonymous object is sent as {"userName":…,"password":…}.
        var (success, body) = await SendAsync(HttpMethod.Post, path, new { userName, password });
        return (success, body, success ? Read<AuthResponse>(body) : null);
    }

    private async Task<(bool Success, string Body)> SendAsync(HttpMethod method, string path, object? payload = null)
    {
        using var request = new HttpRequestMessage(method, _baseUrl + path);
        if (payload != null)
        {
            // Serializing by the runtime type keeps every property of an anonymous or derived
            // payload, which the static type object would not describe.
            request.Content = JsonContent.Create(payload, payload.GetType(), options: JsonOptions);
        }

        // Any HTTP status is returned as a value here; only transport failures and timeouts throw.
        // The body is read before the response is disposed.
        using var response = await _http.SendAsync(request);
        return (response.IsSuccessStatusCode, await response.Content.ReadAsStringAsync());
    }

    private static T? Read<T>(string body)
    {
        try
        {
            // A blank body returns default without calling the serializer, which would throw on
            // empty input. Malformed or mismatched JSON is caught below, so callers see null for
            // both cases.
            return string.IsNullOrWhiteSpace(body) ? default : JsonSerializer.Deserialize<T>(body, JsonOptions);
        }
        catch (JsonException)
        {
            return default;
        }
    }
}
