/*
 * A user's titled note, optionally tied to a team. UpdatedAt can be set later, while CreatedAt is
 * fixed at initialisation.
 */
namespace NorneVia.Domain;

public sealed class NoteItem
{
    public Guid Id { get; init; } = Guid.NewGuid();
    public Guid UserId { get; set; }
    public Guid? TeamId { get; set; }
    public string Title { get; set; } = string.Empty;
    public string Content { get; set; } = string.Empty;
    public DateTimeOffset CreatedAt { get; init; } = DateTimeOffset.UtcNow;
    public DateTimeOffset UpdatedAt { get; set; } = DateTimeOffset.UtcNow;
}
