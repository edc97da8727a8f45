/*
 * The identifying fields are init-only, while status, output, error, agent name, token counts and
 * timestamps are settable after creation. Token counts start at 0 and both timestamps stay null
 * until set.
 */
namespace NorneVia.Domain;

/// <summary>The record of one step's execution: status, output, tokens and artifacts.</summary>
public sealed class CapabilityExecution
{
    public Guid PlannedCapabilityId { get; init; }
    public CapabilityType Type { get; init; }
    public string Label { get; init; } = string.Empty;
    public ExecutionStatus Status { get; set; }
    public string? StatusMessage { get; set; }
    public string? Output { get; set; }
    public string? ErrorMessage { get; set; }
    public string? UsedAgentName { get; set; }
    public int InputTokens { get; set; }
    public int OutputTokens { get; set; }
    public DateTimeOffset? StartedAt { get; set; }
    public DateTimeOffset? CompletedAt { get; set; }
    public List<TaskArtifact> Artifacts { get; init; } = new();
}
