/*
 * Sends a single non-streaming prompt as JSON to the configured base URL's /api/generate endpoint
 * and returns the "response" string from the reply. The base URL and model can be changed between
 * calls. Requests time out after 20 seconds.
 */
using System.Net.Http.Json;
using System.Text.Json;

namespace CryptoGame.Maui.Services;

public sealed class OllamaClient
{
    private readonly HttpClient _http = new();
    private string _baseUrl = "http://localhost:11434";
    public string Model { get; private set; } = "deepseek-r1:8b";

    public OllamaClient()
    {
        _http.Timeout = TimeSpan.FromSeconds(20);
    }

    public void SetBaseUrl(string baseUrl)
    {
        if (string.IsNullOrWhiteSpace(baseUrl))
        {
            _baseUrl = "http://localhost:11434";
            return;
        }

        var value = baseUrl.Trim();
        if (!value.StartsWith("http://", StringComparison.OrdinalIgnoreCase) &&
            !value.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
        {
            value = "http://" + value;
        }

        _baseUrl = value.TrimEnd('/');
    }

    public void SetModel(string model)
    {
        // Blank names are ignored, so Model keeps its previous value.
        if (!string.IsNullOrWhiteSpace(model))
        {
            Model = model.Trim();
        }
    }

    public async Task<string?> GenerateAsync(string prompt, string? system = null, CancellationToken cancellationToken = default)
    {
        if (string.IsNullOrWhiteSpace(prompt))
        {
            return null;
        }

        var payload = new Dictionary<string, object?>
        {
            ["model"] = Model,
            ["prompt"] = prompt,
            ["stream"] = false
        };

        // The "system" key is sent only when a system prompt is given.
        if (!string.IsNullOrWhiteSpace(system))
        {
            payload["system"] = system;
        }

        try
        {
            var response = await _http.PostAsJsonAsync($"{_baseUrl}/api/generate", payload, cancellationToken);
            var body = await response.Content.ReadAsStringAsync(cancellationToken);
            // A non-success status returns null without parsing the body.
            if (!response.IsSuccessStatusCode)
            {
                return null;
            }

            try
            {
                using var doc = JsonDocument.Parse(body);
                // A reply that is valid JSON but has no "response" property falls through to null.
                if (doc.RootElement.TryGetProperty("response", out var responseValue))
                {
                    return responseValue.GetString();
                }
            }
            catch
            {
            }
        }
        catch
        {
        }

        return null;
    }
}
