/*
 * Declares storage of chat conversations: by id, a user's latest one for a given run id, a user's
 * list capped by take (default 30), save, delete, and a list of all conversations.
 */
using NorneVia.Domain;

namespace NorneVia.Core;

public interface IChatConversationStore
{
    Task<ChatConversation?> GetAsync(Guid id, CancellationToken ct = default);
    Task<ChatConversation?> GetLatestAsync(Guid userId, Guid? runId, CancellationToken ct = default);
    Task<IReadOnlyList<ChatConversation>> ListAsync(Guid userId, int take = 30, CancellationToken ct = default);
    Task SaveAsync(ChatConversation conversation, CancellationToken ct = default);
    Task DeleteAsync(Guid id, CancellationToken ct = default);
    Task<IReadOnlyList<ChatConversation>> ListAllAsync(CancellationToken ct = default);
}
