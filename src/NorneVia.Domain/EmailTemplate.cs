/*
 * A team-scoped e-mail template holding a name and a subject line, with an enabled flag that the
 * store's list can filter on.
 */
namespace NorneVia.Domain;

/// <summary>A team's reusable e-mail text.</summary>
public sealed class EmailTemplate
{
    public Guid Id { get; init; } = Guid.NewGuid();
    public Guid? TeamId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string Subject { get; set; } = string.Empty;
    public bool IsEnabled { get; set; } = true;
    public DateTimeOffset CreatedAt { get; init; } = DateTimeOffset.UtcNow;
}
