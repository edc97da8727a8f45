/*
 * Makes one chat-completion call over the injected HttpClient and maps the JSON reply to an
 * LlmResponse. The provider keeps no state between calls beyond its constructor values.
 */
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using NorneVia.Core;

namespace NorneVia.Llm;

/// <summary>
/// Client for an OpenAI-compatible chat-completions endpoint: posts model and messages to
/// {baseUrl}/chat/completions and reads the first choice and the token usage.
/// </summary>
public sealed class OpenAiCompatibleLlmProvider(HttpClient http, string baseUrl, string model, string? apiKey) : ILlmProvider
{
    public string Name => "openai";

    public async Task<LlmResponse> CompleteAsync(LlmRequest request, CancellationToken ct = default)
    {
        // TrimEnd stops a base URL with a trailing slash, such as ".../v1/", from producing a
        // double slash before chat/completions.
        using var message = new HttpRequestMessage(HttpMethod.Post, baseUrl.TrimEnd('/') + "/chat/completions")
        {
            Content = JsonContent.Create(new
            {
                model,
                messages = request.Messages.Select(m => new { role = m.Role, content = m.Content })
            })
        };
        // A blank or missing key sends no Authorization header at all.
        if (!string.IsNullOrWhiteSpace(apiKey))
            message.Headers.Authorization = new AuthenticationHeaderValue("Bearer", apiKey);

        using var response = await http.SendAsync(message, ct);
        // A non-success status throws HttpRequestException before the body is parsed.
        response.EnsureSuccessStatusCode();
        using var doc = JsonDocument.Parse(await response.Content.ReadAsStringAsync(ct));
        var root = doc.RootElement;
        // Missing choices or an empty choices array throws; a null content becomes an empty
        // string.
        var content = root.GetProperty("choices")[0].GetProperty("message").GetProperty("content").GetString() ?? string.Empty;
        root.TryGetProperty("usage", out var usage);
        // Token counts fall back to 0 when usage is absent, is not an object, or lacks the named
        // field.
        int Tokens(string name) =>
            usage.ValueKind == JsonValueKind.Object && usage.TryGetProperty(name, out var value) ? value.GetInt32() : 0;
        return new LlmResponse(content, Tokens("prompt_tokens"), Tokens("completion_tokens"));
    }
}
