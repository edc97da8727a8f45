/*
 * Picks the LLM provider and model for a team and builds the provider through the factory. A
 * team's own override is used when it sets a mode; otherwise the injected template settings apply.
 * Blank mode and model values fall back to fixed defaults.
 */
using NorneVia.Core;
using NorneVia.Domain;

namespace NorneVia.Orchestrator;

public sealed class TeamLlmFallbackResolver : ITeamLlmFallbackResolver
{
    private ITeamStore _teamStore;
    private ILlmProviderFactory _llmFactory;
    private AgentStoreLlmSettings _template;
    public TeamLlmFallbackResolver(ITeamStore teamStore, ILlmProviderFactory llmFactory, AgentStoreLlmSettings template)
    {
        _teamStore = teamStore;
        _llmFactory = llmFactory;
        _template = template;
    }

    /// <summary>
    /// The template is kept when teamId is null, when the store returns no team, or when the
    /// override is missing or has a blank Mode.
    /// </summary>
    public async Task<(ILlmProvider Provider, string Model)> ResolveAsync(Guid? teamId, CancellationToken ct = default)
    {
        var effective = _template;
        if (teamId is not null)
        {
            var team = await _teamStore.GetAsync(teamId.Value, ct);
            var o = team?.LlmOverride;
            if (o is not null && !string.IsNullOrWhiteSpace(o.Mode))
            {
                // Once Mode is set, every field comes from the override. A blank override Model
                // therefore falls back to the fixed default below, not to the template's model.
                effective = new AgentStoreLlmSettings
                {
                    Mode = o.Mode,
                    Model = o.Model,
                    BaseUrl = o.BaseUrl,
                    ApiKey = o.ApiKey
                };
            }
        }

        // Mode is parsed case-insensitively against AiProviderKind, and an unrecognized or blank
        // mode becomes OpenAi. The model returned is the same string given to the agent, so
        // callers see the name actually used.
        var kind = Enum.TryParse<AiProviderKind>(effective.Mode, true, out var parsed) ? parsed : AiProviderKind.OpenAi;
        var model = string.IsNullOrWhiteSpace(effective.Model) ? "gpt-4o-mini" : effective.Model;
        var agent = new AiAgent
        {
            ProviderKind = kind,
            Modality = AgentModality.Llm,
            Model = model,
            BaseUrl = effective.BaseUrl,
            ApiKey = effective.ApiKey
        };
        return (_llmFactory.Create(agent), model);
    }
}
