/*
 * Stores chat conversations per user, optionally tied to a run. Lookups order by UpdatedAt so the
 * most recently touched conversation comes first, and each save or delete commits at once.
 */
using NorneVia.Core;
using NorneVia.Domain;
using Microsoft.EntityFrameworkCore;

namespace NorneVia.Infrastructure;

public sealed class EfChatConversationStore : IChatConversationStore
{
    private readonly NorneViaDbContext _db;

    public EfChatConversationStore(NorneViaDbContext db)
    {
        _db = db;
    }

    public Task<ChatConversation?> GetAsync(Guid id, CancellationToken ct = default) =>
        _db.ChatConversations.FirstOrDefaultAsync(c => c.Id == id, ct);

    /// <summary>
    /// A null runId is compared as null, so it returns the user's newest conversation that has no
    /// run rather than one from any run.
    /// </summary>
    public Task<ChatConversation?> GetLatestAsync(Guid userId, Guid? runId, CancellationToken ct = default) =>
        _db.ChatConversations.Where(c => c.UserId == userId && c.RunId == runId)
            .OrderByDescending(c => c.UpdatedAt)
            .FirstOrDefaultAsync(ct);

    /// <summary>
    /// Ordering and the limit run in the database, so only the newest take rows, 30 by default, are
    /// loaded.
    /// </summary>
    public async Task<IReadOnlyList<ChatConversation>> ListAsync(Guid userId, int take = 30, CancellationToken ct = default) =>
        await _db.ChatConversations.Where(c => c.UserId == userId)
            .OrderByDescending(c => c.UpdatedAt)
            .Take(take)
            .ToListAsync(ct);

    /// <summary>
    /// Existence is checked first, so a new Id is inserted and a known Id is overwritten through
    /// Update; the write happens within this call.
    /// </summary>
    public async Task SaveAsync(ChatConversation conversation, CancellationToken ct = default)
    {
        var exists = await _db.ChatConversations.AnyAsync(c => c.Id == conversation.Id, ct);
        if (exists) _db.ChatConversations.Update(conversation);
        else _db.ChatConversations.Add(conversation);
        await _db.SaveChangesAsync(ct);
    }

    public async Task DeleteAsync(Guid id, CancellationToken ct = default)
    {
        var row = await _db.ChatConversations.FirstOrDefaultAsync(c => c.Id == id, ct);
        if (row == null) return;
        _db.ChatConversations.Remove(row);
        await _db.SaveChangesAsync(ct);
    }

    public async Task<IReadOnlyList<ChatConversation>> ListAllAsync(CancellationToken ct = default) =>
        await _db.ChatConversations.ToListAsync(ct);
}
