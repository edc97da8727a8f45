using NorneVia.Core;
using NorneVia.Domain;

namespace NorneVia.Llm;

/// <summary>
/// Kind Fake gives the offline <see cref="FakeLlmProvider"/>; any other kind an OpenAI-compatible
/// client for the agent's BaseUrl and Model, with the agent's own API key or else the key saved for
/// its provider kind.
/// </summary>
public sealed class LlmProviderFactory(WorkflowAgentProvidersOptions providers) : ILlmProviderFactory
{
    private static readonly HttpClient Http = new() { Timeout = TimeSpan.FromMinutes(5) };

    public ILlmProvider Create(AiAgent agent)
    {
        if (agent.ProviderKind == AiProviderKind.Fake)
            return new FakeLlmProvider();

        var apiKey = string.IsNullOrWhiteSpace(agent.ApiKey)
                     && providers.Values.TryGetValue(agent.ProviderKind.ToString(), out var saved)
            ? saved.ApiKey
            : agent.ApiKey;
        var baseUrl = string.IsNullOrWhiteSpace(agent.BaseUrl) ? "https://api.openai.com/v1" : agent.BaseUrl;
        return new OpenAiCompatibleLlmProvider(Http, baseUrl, agent.Model ?? string.Empty, apiKey);
    }
}
