/*
 * Persists monitors and looks them up by id or feed slug. Lists them per team, newest CreatedAt
 * first, and selects those whose scheduled time has passed. Every save or delete commits
 * immediately.
 */
using NorneVia.Core;
using NorneVia.Domain;
using Microsoft.EntityFrameworkCore;
using Monitor = NorneVia.Domain.Monitor;

namespace NorneVia.Infrastructure;

/// <summary>EF-backed monitor store.</summary>
public sealed class EfMonitorStore : IMonitorStore
{
    private readonly NorneViaDbContext _db;

    public EfMonitorStore(NorneViaDbContext db)
    {
        _db = db;
    }

    public Task<Monitor?> GetAsync(Guid id, CancellationToken ct = default) =>
        _db.Monitors.FirstOrDefaultAsync(m => m.Id == id, ct);

    /// <summary>
    /// No ordering is applied, so if several monitors share a slug, the one returned is whichever
    /// the database yields first.
    /// </summary>
    public Task<Monitor?> GetBySlugAsync(string slug, CancellationToken ct = default) =>
        _db.Monitors.FirstOrDefaultAsync(m => m.FeedSlug == slug, ct);

    public async Task<IReadOnlyList<Monitor>> ListAsync(Guid? teamId = null, CancellationToken ct = default)
    {
        IQueryable<Monitor> q = _db.Monitors.AsQueryable();
        if (teamId is { } t)
        {
            q = q.Where(m => m.TeamId == t);
        }
        // Ordering runs in the database; without a teamId, monitors of all teams are listed
        // together.
        return await q.OrderByDescending(m => m.CreatedAt).ToListAsync(ct);
    }

    public async Task<IReadOnlyList<Monitor>> ListDueAsync(CancellationToken ct = default)
    {
        // The clock is read once, so every monitor is judged against the same instant. A monitor
        // is due only when it is enabled and NextRunAt is set and not later than now. For example,
        // NextRunAt 10:00 checked at 10:00 is due, while an unset NextRunAt never is.
        var now = DateTimeOffset.UtcNow;
        return await _db.Monitors
            .Where(m => m.IsEnabled && m.NextRunAt.HasValue && m.NextRunAt.Value <= now)
            .ToListAsync(ct);
    }

    public async Task SaveAsync(Monitor monitor, CancellationToken ct = default)
    {
        var exists = await _db.Monitors.AnyAsync(m => m.Id == monitor.Id, ct);
        if (exists)
        {
            _db.Monitors.Update(monitor);
        }
        else
        {
            _db.Monitors.Add(monitor);
        }
        await _db.SaveChangesAsync(ct);
    }

    public async Task DeleteAsync(Guid id, CancellationToken ct = default)
    {
        var existing = await _db.Monitors.FirstOrDefaultAsync(m => m.Id == id, ct);
        if (existing == null) return;
        _db.Monitors.Remove(existing);
        await _db.SaveChangesAsync(ct);
    }
}
