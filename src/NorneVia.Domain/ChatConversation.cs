/*
 * Id and CreatedAt are fixed at construction, while UpdatedAt is settable. A null RunId means the
 * chat is tied to no run.
 */
namespace NorneVia.Domain;

/// <summary>A user's assistant chat, optionally about one run.</summary>
public sealed class ChatConversation
{
    public Guid Id { get; init; } = Guid.NewGuid();
    public Guid UserId { get; set; }
    public Guid? RunId { get; set; }
    public List<ChatMessage> Messages { get; init; } = new();
    public DateTimeOffset CreatedAt { get; init; } = DateTimeOffset.UtcNow;
    public DateTimeOffset UpdatedAt { get; set; } = DateTimeOffset.UtcNow;
}
