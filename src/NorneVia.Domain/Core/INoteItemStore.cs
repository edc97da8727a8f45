/*
 * Persistence contract for user notes: get one by id, list one user's notes or all of them, save
 * and delete.
 */
using NorneVia.Domain;

namespace NorneVia.Core;

public interface INoteItemStore
{
    Task<NoteItem?> GetAsync(Guid id, CancellationToken ct = default);
    Task<IReadOnlyList<NoteItem>> ListForUserAsync(Guid userId, CancellationToken ct = default);
    Task<IReadOnlyList<NoteItem>> ListAllAsync(CancellationToken ct = default);
    Task SaveAsync(NoteItem item, CancellationToken ct = default);
    Task DeleteAsync(Guid id, CancellationToken ct = default);
}
