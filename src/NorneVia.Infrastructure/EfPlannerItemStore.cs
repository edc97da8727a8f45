/*
 * Stores planner items that are either shared with a team or private to one user, and lists what a
 * given user may see, ordered by due date. For team A and user U, a team item of team B is
 * excluded, but U's personal item is included whatever its TeamId. Items with any other visibility
 * never appear in that list.
 */
using NorneVia.Core;
using NorneVia.Domain;
using Microsoft.EntityFrameworkCore;

namespace NorneVia.Infrastructure;

public sealed class EfPlannerItemStore : IPlannerItemStore
{
    private readonly NorneViaDbContext _db;

    public EfPlannerItemStore(NorneViaDbContext db)
    {
        _db = db;
    }

    public Task<PlannerItem?> GetAsync(Guid id, CancellationToken ct = default) =>
        _db.PlannerItems.FirstOrDefaultAsync(p => p.Id == id, ct);

    /// <summary>
    /// Team items are filtered by team unless teamId is null, then team items of all teams
    /// match; personal items only ever match their own user.
    /// </summary>
    public async Task<IReadOnlyList<PlannerItem>> ListForUserAsync(Guid? teamId, Guid userId, CancellationToken ct = default) =>
        await _db.PlannerItems
            .Where(p =>
                (p.Visibility == PlannerVisibility.Team && (teamId == null || p.TeamId == teamId)) ||
                (p.Visibility == PlannerVisibility.Personal && p.UserId == userId))
            .OrderBy(p => p.DueDate)
            .ToListAsync(ct);

    /// <summary>
    /// Unlike ListForUserAsync, this ignores visibility and ownership, returning every item
    /// unordered.
    /// </summary>
    public async Task<IReadOnlyList<PlannerItem>> ListAllAsync(CancellationToken ct = default) =>
        await _db.PlannerItems.ToListAsync(ct);

    public async Task SaveAsync(PlannerItem item, CancellationToken ct = default)
    {
        // An existing Id is updated in full, otherwise the item is inserted; either way the change
        // goes out in the one SaveChangesAsync.
        var exists = await _db.PlannerItems.AnyAsync(p => p.Id == item.Id, ct);
        if (exists) _db.PlannerItems.Update(item);
        else _db.PlannerItems.Add(item);
        await _db.SaveChangesAsync(ct);
    }

    public async Task DeleteAsync(Guid id, CancellationToken ct = default)
    {
        // Loads the row before removing it; an unknown id returns without a second database call.
        var existing = await _db.PlannerItems.FirstOrDefaultAsync(p => p.Id == id, ct);
        if (existing == null) return;
        _db.PlannerItems.Remove(existing);
        await _db.SaveChangesAsync(ct);
    }
}
