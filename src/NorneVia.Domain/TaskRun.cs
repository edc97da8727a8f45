/*
 * One execution of a TaskRequest, tracking owner, team or monitor origin, lifecycle state, plan,
 * step executions, results, cancellation and sharing.
 */
namespace NorneVia.Domain;

public sealed class TaskRun
{
    public Guid Id { get; init; } = Guid.NewGuid();
    public Guid? UserId { get; set; }
    public Guid? TeamId { get; set; }
    public Guid? MonitorId { get; set; }
    public TaskRequest Request { get; init; } = null!;
    public RunState State { get; set; } = RunState.Queued;
    public string? StatusMessage { get; set; }
    public WorkflowPlan? Plan { get; set; }
    public List<CapabilityExecution> Executions { get; init; } = new();
    public List<TaskArtifact> FinalArtifacts { get; init; } = new();
    public string? ErrorMessage { get; set; }
    public string? CancellationNote { get; set; }
    public Guid? CancelledByUserId { get; set; }
    public string? CancelledByUserName { get; set; }
    public string? ShareToken { get; set; }
    public DateTimeOffset? SharedAt { get; set; }
    public PromptAnalysis? Analysis { get; set; }
    public DateTimeOffset CreatedAt { get; init; } = DateTimeOffset.UtcNow;
    public DateTimeOffset? StartedAt { get; set; }
    public DateTimeOffset? CompletedAt { get; set; }

    /// <summary>
    /// Scans in list order and returns the last execution still Running, or null when none is
    /// running.
    /// </summary>
    public CapabilityExecution? CurrentExecution =>
        Executions.LastOrDefault(e => e.Status == ExecutionStatus.Running);

    /// <summary>
    /// Completed executions as a truncated percentage of planned steps, or 0 with no plan or no
    /// steps. With 3 of 8 completed, 300/8 gives 37.5, which becomes 37.
    /// </summary>
    public int Progress => Plan?.Steps.Count > 0
        ? (int)(Executions.Count(e => e.Status == ExecutionStatus.Completed) * 100.0 / Plan.Steps.Count)
        : 0;
}
