namespace NorneVia.Orchestrator;

/// <summary>
/// Location of the planner item file; defaults to an empty string.
/// </summary>
public sealed class PlannerItemStoreOptions
{
    public string FilePath { get; set; } = string.Empty;
}
