// Stand-in for an Ollama server (no model runs here): POST /api/generate answers, without
// streaming, with the JSON style profile that the app's prompt asks for (summary, tags, palette,
// motifs, tone), made from the words of the prompt's mining input and owned-blocks lines.
//
// Start: dotnet run --project stubs/Ollama   (http://127.0.0.1:11434; --urls to change it)
using System.Text.Json;
using System.Text.RegularExpressions;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseUrls(builder.Configuration["urls"] ?? "http://127.0.0.1:11434");
var app = builder.Build();

app.MapPost("/api/generate", (GenerateRequest request) =>
{
    var profile = StyleFrom(request.Prompt ?? "");
    return Results.Ok(new
    {
        model = request.Model,
        created_at = DateTimeOffset.UtcNow,
        response = JsonSerializer.Serialize(profile),
        done = true
    });
});

app.Run();

static object StyleFrom(string prompt)
{
    // The mining input line and the "#n: ..." lines under "Owned blocks memory:".
    var input = Regex.Match(prompt, "User mining input: \"(.*)\"").Groups[1].Value;
    var memory = prompt.Contains("Owned blocks memory:")
        ? Regex.Matches(prompt[prompt.IndexOf("Owned blocks memory:", StringComparison.Ordinal)..], @"^#\d+: (.*)$", RegexOptions.Multiline)
            .Select(match => match.Groups[1].Value)
        : [];
    var words = Regex.Matches((input + " " + string.Join(" ", memory)).ToLowerInvariant(), "[a-z]{3,}")
        .Select(match => match.Value)
        .Where(word => word is not ("the" or "and" or "for" or "with" or "block" or "holds" or "goal"))
        .GroupBy(word => word)
        .OrderByDescending(group => group.Count())
        .ThenBy(group => input.ToLowerInvariant().IndexOf(group.Key, StringComparison.Ordinal) is var at && at >= 0 ? at : int.MaxValue)
        .Select(group => group.Key)
        .ToList();
    if (words.Count == 0)
    {
        words.Add(input.Trim().Length > 0 ? input.Trim().ToLowerInvariant() : "untitled");
    }

    var tags = words.Take(5).ToList();
    var motifs = words.Skip(1).Take(3).DefaultIfEmpty(words[0]).ToList();
    // A colour per word, from the word's own letters.
    var palette = words.Take(3).Select(word => "#" + string.Concat(word.PadRight(3, word[0]).Take(3).Select(c => ((c - 'a') * 10 % 256).ToString("x2")))).ToList();
    return new
    {
        summary = $"A style built on {string.Join(", ", tags)}. It returns to {motifs[0]} in every block.",
        tags,
        palette,
        motifs,
        tone = $"{words[0]} and {words[^1]}"
    };
}

record GenerateRequest(string? Model, string? Prompt, string? System, bool Stream);
