namespace NorneVia.Domain;

/// <summary>The planned steps of a run; the engine runs a plan only once it is confirmed.</summary>
public sealed class WorkflowPlan
{
    public List<PlannedCapability> Steps { get; init; } = new();
    public bool IsConfirmed { get; set; }
}
