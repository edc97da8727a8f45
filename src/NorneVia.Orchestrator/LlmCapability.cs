/*
 * Each instance is bound to one step type, but all of them share one path. They resolve the team's
 * provider and model, build a system message and a user message, and wrap the reply in a completed
 * execution with its token counts. SystemPrompt is the only part that depends on the type.
 */
using NorneVia.Core;
using NorneVia.Domain;

namespace NorneVia.Orchestrator;

/// <summary>
/// Runs a Search, Extract, Synthesize, Generate or Review step through the team's LLM: a system
/// prompt for the step's type (Generate chooses by the step's "format" parameter) and, as user
/// message, the run's prompt followed by the earlier steps' outputs.
/// </summary>
public sealed class LlmCapability(CapabilityType type, ITeamLlmFallbackResolver resolver) : ICapability
{
    /// <summary>
    /// The step types this class serves. Any other type passed to the constructor falls through to
    /// the Generate prompts in SystemPrompt.
    /// </summary>
    public static readonly CapabilityType[] Types =
        [CapabilityType.Search, CapabilityType.Extract, CapabilityType.Synthesize, CapabilityType.Generate, CapabilityType.Review];

    public CapabilityType Type => type;

    public async Task<CapabilityExecution> ExecuteAsync(PlannedCapability step, TaskRun run, CancellationToken ct = default)
    {
        // Resolved again on every step rather than cached, keyed by the run's team id, which may
        // be null.
        var (provider, model) = await resolver.ResolveAsync(run.TeamId, ct);
        // Only completed steps with non-empty output feed the prompt, each under a Markdown
        // heading with its label. Steps without output, such as Deliver, add nothing.
        var earlier = run.Executions
            .Where(e => e.Status == ExecutionStatus.Completed && !string.IsNullOrEmpty(e.Output))
            .Select(e => $"## {e.Label}\n{e.Output}");
        // Example: prompt "Bees" and one earlier output "S" labelled "Suche" give "Task:
        // Bees\n\n## Suche\nS"; with no earlier output, only the task line is sent.
        var user = string.Join("\n\n", [$"Task: {run.Request.Prompt}", .. earlier]);
        var response = await provider.CompleteAsync(
            new LlmRequest([new ChatMessage("system", SystemPrompt(step)), new ChatMessage("user", user)]), ct);

        return new CapabilityExecution
        {
            PlannedCapabilityId = step.Id,
            Type = step.Type,
            Label = step.Label,
            Status = ExecutionStatus.Completed,
            Output = response.Content,
            UsedAgentName = model,
            InputTokens = response.InputTokens,
            OutputTokens = response.OutputTokens,
            CompletedAt = DateTimeOffset.UtcNow
        };
    }

    /// <summary>
    /// Switches on the constructor's type, not step.Type. Generate, and any type outside the four
    /// named ones, chooses by the case-insensitive "format" parameter; a missing or unknown format
    /// gets the Markdown content prompt.
    /// </summary>
    private string SystemPrompt(PlannedCapability step) => type switch
    {
        CapabilityType.Search => "You are a research assistant. Summarize relevant information on the task, naming sources where possible.",
        CapabilityType.Extract => "Extract the key facts, data points, and insights from the material below.",
        CapabilityType.Synthesize => "Synthesize the provided information into a coherent analysis.",
        CapabilityType.Review => "You are a quality reviewer. Assess the result below for correctness, completeness and clarity.",
        _ => step.Parameters.GetValueOrDefault("format")?.ToLowerInvariant() switch
        {
            "code" => "Generate clean, well-structured code for the task.",
            "html" => "Generate clean, semantic HTML for the task.",
            "report" => "Generate a well-structured report in Markdown format.",
            "slides" => "Generate slide content in Markdown format.",
            _ => "Generate high-quality content in Markdown format."
        }
    };
}
