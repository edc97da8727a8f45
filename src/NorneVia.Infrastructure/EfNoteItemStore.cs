/*
 * Stores note items owned by users, offering a per-user list (newest update first) and an
 * unfiltered list of all notes. Saves upsert by Id, and deletes ignore unknown ids.
 */
using NorneVia.Core;
using NorneVia.Domain;
using Microsoft.EntityFrameworkCore;

namespace NorneVia.Infrastructure;

public sealed class EfNoteItemStore : INoteItemStore
{
    private readonly NorneViaDbContext _db;

    public EfNoteItemStore(NorneViaDbContext db)
    {
        _db = db;
    }

    public Task<NoteItem?> GetAsync(Guid id, CancellationToken ct = default) =>
        _db.NoteItems.FirstOrDefaultAsync(n => n.Id == id, ct);

    /// <summary>
    /// Filtering and ordering run in the database; only the given user's notes are returned, with
    /// the most recently updated first.
    /// </summary>
    public async Task<IReadOnlyList<NoteItem>> ListForUserAsync(Guid userId, CancellationToken ct = default) =>
        await _db.NoteItems
            .Where(n => n.UserId == userId)
            .OrderByDescending(n => n.UpdatedAt)
            .ToListAsync(ct);

    /// <summary>
    /// Returns every user's notes with no ordering, so callers cannot rely on the sequence.
    /// </summary>
    public async Task<IReadOnlyList<NoteItem>> ListAllAsync(CancellationToken ct = default) =>
        await _db.NoteItems.ToListAsync(ct);

    public async Task SaveAsync(NoteItem item, CancellationToken ct = default)
    {
        var exists = await _db.NoteItems.AnyAsync(n => n.Id == item.Id, ct);
        if (exists) _db.NoteItems.Update(item);
        else _db.NoteItems.Add(item);
        await _db.SaveChangesAsync(ct);
    }

    public async Task DeleteAsync(Guid id, CancellationToken ct = default)
    {
        var existing = await _db.NoteItems.FirstOrDefaultAsync(n => n.Id == id, ct);
        if (existing == null) return;
        _db.NoteItems.Remove(existing);
        await _db.SaveChangesAsync(ct);
    }
}
