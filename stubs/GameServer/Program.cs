// Stand-in for the NexusSea game server (the real one is not part of this repository): an
// in-memory ASP.NET Core server with exactly the routes that the app's ApiClient calls and the
// SignalR hub at /hub. It checks mined blocks with the app's own Hashing. A restart is a factory
// reset; so is the line "reset" typed into its console.
//
// Start: dotnet run --project stubs/GameServer   (http://127.0.0.1:5041; --urls and --difficulty change it)
using CryptoGame.Maui.Models;
using GameServer;
using Microsoft.AspNetCore.SignalR;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseUrls(builder.Configuration["urls"] ?? "http://127.0.0.1:5041");
builder.Services.AddSignalR();
builder.Services.AddSingleton<GameState>();
var app = builder.Build();
var state = app.Services.GetRequiredService<GameState>();
var hub = app.Services.GetRequiredService<IHubContext<GameHub>>();

IResult Error(int status, string message) => Results.Json(new { error = message }, statusCode: status);

string? Caller(HttpContext context)
{
    var header = context.Request.Headers.Authorization.ToString();
    return header.StartsWith("Bearer ", StringComparison.Ordinal) ? state.UserForToken(header[7..].Trim()) : null;
}

IResult ForUser(HttpContext context, Func<string, IResult> action)
{
    var user = Caller(context);
    return user == null ? Error(401, "Sign in first.") : action(user);
}

app.MapPost("/api/auth/register", (Credentials body) =>
    state.Register(body.UserName, body.Password) is { } auth ? Results.Ok(auth) : Error(409, "That user name is taken or empty."));
app.MapPost("/api/auth/login", (Credentials body) =>
    state.Login(body.UserName, body.Password) is { } auth ? Results.Ok(auth) : Error(401, "Wrong user name or password."));
app.MapGet("/api/balance", (HttpContext context) =>
    ForUser(context, user => Results.Ok(new BalanceResponse { Balance = state.Balance(user) })));
app.MapGet("/api/system/status", () => Results.Ok(new SystemStatusResponse { ResetAtUnixMs = state.ResetAtUnixMs }));

app.MapPost("/api/setup", (SetupRequest body) =>
    state.Setup(body.Data, body.Goal) is { } error ? Error(409, error) : Results.Ok(new { body.Data, body.Goal, state.Difficulty }));
app.MapGet("/api/mining/challenge", () =>
    state.Challenge() is { } challenge ? Results.Ok(challenge) : Error(409, "The chain is not set up yet."));
app.MapPost("/api/mining/submit", async (HttpContext context, MiningSubmission submission) =>
{
    var user = Caller(context);
    if (user == null)
    {
        return Results.Json(new MiningResult { Reason = "Sign in first." }, statusCode: 401);
    }

    var result = state.Submit(user, submission);
    if (!result.Accepted)
    {
        return Results.Json(result, statusCode: 400);
    }

    await hub.Clients.All.SendAsync("NewBlock", result.Block);
    return Results.Ok(result);
});

app.MapGet("/api/blocks", () => Results.Ok(state.Chain()));
app.MapGet("/api/blocks/latest", () => state.Chain().LastOrDefault() is { } block ? Results.Ok(block) : Error(404, "No blocks yet."));
app.MapGet("/api/blocks/{index:int}", (int index) =>
    state.Chain().FirstOrDefault(block => block.Index == index) is { } block ? Results.Ok(block) : Error(404, "Block not found."));

app.MapGet("/api/market/listings", () => Results.Ok(state.ActiveListings()));
app.MapGet("/api/market/listings/mine", (HttpContext context) =>
    ForUser(context, user => Results.Ok(state.ListingsOf(user))));
app.MapPost("/api/market/listings", (HttpContext context, CreateListingRequest request) =>
    ForUser(context, user => Reply(state.CreateListing(user, request))));
app.MapDelete("/api/market/listings/{id}", (HttpContext context, string id) =>
    ForUser(context, user => Reply(state.DeleteListing(user, id))));
app.MapPost("/api/market/bid", (HttpContext context, BidRequest request) =>
    ForUser(context, user => Reply(state.Bid(user, request))));
app.MapPost("/api/market/purchase", (HttpContext context, PurchaseRequest request) =>
    ForUser(context, user => Reply(state.Purchase(user, request.ListingId))));

app.MapGet("/api/manifest", (bool? force) => Results.Ok(state.Manifest(force == true)));
app.MapGet("/nft/{id}", (string id) =>
    state.Chain().Any(block => block.NftId == id) ? Results.File(GameState.BlankPng(), "image/png") : Results.NotFound());
app.MapHub<GameHub>("/hub");

IResult Reply((MarketListing? Listing, string Error) outcome) =>
    outcome.Listing != null ? Results.Ok(outcome.Listing) : Error(400, outcome.Error);

_ = Task.Run(async () =>
{
    while (Console.ReadLine() is { } line)
    {
        if (line.Trim() == "reset")
        {
            var resetAt = state.Reset();
            await hub.Clients.All.SendAsync("FactoryReset", new SystemStatusResponse { ResetAtUnixMs = resetAt });
            Console.WriteLine("Factory reset at " + resetAt);
        }
    }
});

app.Run();

record Credentials(string UserName, string Password);
record SetupRequest(string Data, string Goal);

namespace GameServer
{
    public sealed class GameHub(GameState state) : Hub
    {
        public override async Task OnConnectedAsync()
        {
            await Clients.Caller.SendAsync("SystemStatus", new SystemStatusResponse { ResetAtUnixMs = state.ResetAtUnixMs });
            await base.OnConnectedAsync();
        }

        public Task SendMessage(string from, string text) =>
            Clients.All.SendAsync("Message", new ChatMessage
            {
                From = from,
                Text = text,
                TimestampUnixMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
            });
    }
}
