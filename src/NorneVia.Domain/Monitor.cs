namespace NorneVia.Domain;

/// <summary>A recurring run with its sources; it is due when enabled and NextRunAt has passed.</summary>
public sealed class Monitor
{
    public Guid Id { get; init; } = Guid.NewGuid();
    public Guid? TeamId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? FeedSlug { get; set; }
    public bool IsEnabled { get; set; } = true;
    public List<TaskSource> Sources { get; set; } = new();
    public DateTimeOffset? NextRunAt { get; set; }
    public DateTimeOffset? LastRunAt { get; set; }
    public DateTimeOffset? LastChangedAt { get; set; }
    public DateTimeOffset CreatedAt { get; init; } = DateTimeOffset.UtcNow;
}
