/*
 * Id and CreatedAt are init-only with defaults, so both are fixed once the agent is constructed. A
 * new agent starts enabled, with priority 0 and an empty tag list.
 */
namespace NorneVia.Domain;

/// <summary>A configured model endpoint; agents without a team are shared by all teams.</summary>
public sealed class AiAgent
{
    public Guid Id { get; init; } = Guid.NewGuid();
    public Guid? TeamId { get; set; }
    public string Name { get; set; } = string.Empty;
    public bool IsEnabled { get; set; } = true;
    public int Priority { get; set; }
    public AiProviderKind ProviderKind { get; set; }
    public AgentModality Modality { get; set; }
    public string? Model { get; set; }
    public string? BaseUrl { get; set; }
    public string? ApiKey { get; set; }
    public List<string> Tags { get; set; } = new();
    public DateTimeOffset CreatedAt { get; init; } = DateTimeOffset.UtcNow;
}
