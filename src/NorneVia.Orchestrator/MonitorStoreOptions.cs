namespace NorneVia.Orchestrator;

/// <summary>
/// Location of the monitor file; defaults to an empty string.
/// </summary>
public sealed class MonitorStoreOptions
{
    public string FilePath { get; set; } = string.Empty;
}
