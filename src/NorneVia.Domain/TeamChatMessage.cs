/*
 * A single chat message that stores the sender's name alongside the sender's id.
 */
namespace NorneVia.Domain;

public sealed class TeamChatMessage
{
    public Guid Id { get; init; } = Guid.NewGuid();
    public Guid SenderId { get; set; }
    public string SenderName { get; set; } = string.Empty;
    public string Content { get; set; } = string.Empty;
    public DateTimeOffset CreatedAt { get; init; } = DateTimeOffset.UtcNow;
}
