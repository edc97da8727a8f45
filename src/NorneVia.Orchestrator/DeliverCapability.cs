/*
 * A workflow step that calls no outside service: it changes the run passed in and returns an
 * already-completed task.
 */
using NorneVia.Core;
using NorneVia.Domain;

namespace NorneVia.Orchestrator;

/// <summary>Puts the last completed output into the run's final artifacts as a Markdown file.</summary>
public sealed class DeliverCapability : ICapability
{
    public CapabilityType Type => CapabilityType.Deliver;

    public Task<CapabilityExecution> ExecuteAsync(PlannedCapability step, TaskRun run, CancellationToken ct = default)
    {
        // Takes the most recent completed execution with non-empty output. If there is none, for
        // example because every step failed, it throws instead of delivering an empty file.
        var last = run.Executions.LastOrDefault(e => e.Status == ExecutionStatus.Completed && !string.IsNullOrEmpty(e.Output))
                   ?? throw new InvalidOperationException("Kein Ergebnis zum Bereitstellen vorhanden.");
        run.FinalArtifacts.Add(new TaskArtifact
        {
            Name = "ergebnis.md",
            Content = last.Output!,
            Kind = ArtifactKind.Markdown,
            MimeType = "text/markdown"
        });
        // The returned execution has no Output, so a later LlmCapability or Deliver step will not
        // pick it up as earlier content.
        return Task.FromResult(new CapabilityExecution
        {
            PlannedCapabilityId = step.Id,
            Type = step.Type,
            Label = step.Label,
            Status = ExecutionStatus.Completed,
            StatusMessage = "Ergebnis bereitgestellt",
            CompletedAt = DateTimeOffset.UtcNow
        });
    }
}
