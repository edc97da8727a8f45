/*
 * A chat thread inside one team, listing its creator, its participants and its messages in stored
 * order.
 */
namespace NorneVia.Domain;

public sealed class TeamChatConversation
{
    public Guid Id { get; init; } = Guid.NewGuid();
    public Guid TeamId { get; set; }
    public Guid CreatedByUserId { get; set; }
    public List<Guid> ParticipantUserIds { get; init; } = new();
    public List<TeamChatMessage> Messages { get; init; } = new();
    public DateTimeOffset CreatedAt { get; init; } = DateTimeOffset.UtcNow;
    /// <summary>
    /// Settable, unlike CreatedAt, so it can move forward as messages are added.
    /// </summary>
    public DateTimeOffset UpdatedAt { get; set; } = DateTimeOffset.UtcNow;
}
