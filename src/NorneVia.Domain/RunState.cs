namespace NorneVia.Domain;

/// <summary>Lifecycle state of a task run.</summary>
public enum RunState
{
    Queued,
    Running,
    WaitingForApproval,
    Completed,
    Failed,
    Cancelled,
    Faulted
}
