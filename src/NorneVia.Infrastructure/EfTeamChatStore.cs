/*
 * Stores team chat conversations through the shared database context, with lookup by id, listing
 * for one participant or for all, upsert and delete.
 */
using Microsoft.EntityFrameworkCore;
using NorneVia.Core;
using NorneVia.Domain;

namespace NorneVia.Infrastructure;

public sealed class EfTeamChatStore : ITeamChatStore
{
    private readonly NorneViaDbContext _db;

    public EfTeamChatStore(NorneViaDbContext db)
    {
        _db = db;
    }

    public Task<TeamChatConversation?> GetAsync(Guid id, CancellationToken ct = default) =>
        _db.TeamChatConversations.FirstOrDefaultAsync(c => c.Id == id, ct);

    public async Task<IReadOnlyList<TeamChatConversation>> ListForUserAsync(Guid userId, CancellationToken ct = default)
    {
        // Every conversation is loaded first, and the participant check and newest-first ordering
        // then run in memory, so the cost grows with the whole table, not with the user's
        // conversations.
        var all = await _db.TeamChatConversations.ToListAsync(ct);
        return all
            .Where(c => c.ParticipantUserIds.Contains(userId))
            .OrderByDescending(c => c.UpdatedAt)
            .ToList();
    }

    public async Task SaveAsync(TeamChatConversation conversation, CancellationToken ct = default)
    {
        if (await _db.TeamChatConversations.AnyAsync(c => c.Id == conversation.Id, ct))
            _db.TeamChatConversations.Update(conversation);
        else
            _db.TeamChatConversations.Add(conversation);
        await _db.SaveChangesAsync(ct);
    }

    public async Task DeleteAsync(Guid id, CancellationToken ct = default)
    {
        // Deleting an unknown id returns without error and writes nothing.
        var entity = await _db.TeamChatConversations.FirstOrDefaultAsync(c => c.Id == id, ct);
        if (entity == null)
            return;
        _db.TeamChatConversations.Remove(entity);
        await _db.SaveChangesAsync(ct);
    }

    /// <summary>
    /// Unlike ListForUserAsync, no ordering is applied here.
    /// </summary>
    public async Task<IReadOnlyList<TeamChatConversation>> ListAllAsync(CancellationToken ct = default) =>
        await _db.TeamChatConversations.ToListAsync(ct);
}
