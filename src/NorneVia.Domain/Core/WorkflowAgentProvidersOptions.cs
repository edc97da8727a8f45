namespace NorneVia.Core;

/// <summary>The provider settings in force, keyed by provider kind.</summary>
public sealed class WorkflowAgentProvidersOptions
{
    public Dictionary<string, WorkflowAgentProvider> Values { get; set; } = new(StringComparer.OrdinalIgnoreCase);
}
