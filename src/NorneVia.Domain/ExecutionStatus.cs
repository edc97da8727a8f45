namespace NorneVia.Domain;

/// <summary>State of one step's execution within a run.</summary>
public enum ExecutionStatus
{
    Pending,
    Running,
    WaitingForConfirmation,
    Completed,
    Failed,
    Skipped
}
