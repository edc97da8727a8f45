/*
 * Persistence contract for team chat conversations: get by id, list one user's or all of them,
 * save and delete.
 */
using NorneVia.Domain;

namespace NorneVia.Core;

public interface ITeamChatStore
{
    Task<TeamChatConversation?> GetAsync(Guid id, CancellationToken ct = default);
    Task<IReadOnlyList<TeamChatConversation>> ListForUserAsync(Guid userId, CancellationToken ct = default);
    Task SaveAsync(TeamChatConversation conversation, CancellationToken ct = default);
    Task DeleteAsync(Guid id, CancellationToken ct = default);
    Task<IReadOnlyList<TeamChatConversation>> ListAllAsync(CancellationToken ct = default);
}
