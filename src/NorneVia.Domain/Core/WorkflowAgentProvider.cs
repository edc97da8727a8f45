namespace NorneVia.Core;

/// <summary>Settings saved for one provider kind, such as the API key agents fall back to.</summary>
public sealed class WorkflowAgentProvider
{
    public string Name { get; set; } = string.Empty;
    public string? ApiKey { get; set; }
}
