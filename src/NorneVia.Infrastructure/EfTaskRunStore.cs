/*
 * Stores task runs through the shared database context: creates runs, reads one by id or share
 * token, pages through runs as entities or summaries, counts runs per state, and upserts or
 * deletes single runs. The list, summary and count queries compose optional filters on one
 * IQueryable, so filtering and, for lists, ordering and paging run in the database.
 */
using Microsoft.EntityFrameworkCore;
using NorneVia.Core;
using NorneVia.Domain;

namespace NorneVia.Infrastructure;

public sealed class EfTaskRunStore : ITaskRunStore
{
    private readonly NorneViaDbContext _db;

    public EfTaskRunStore(NorneViaDbContext db)
    {
        _db = db;
    }

    public async Task<TaskRun> CreateAsync(TaskRequest request, Guid? userId = null, Guid? teamId = null, CancellationToken ct = default)
    {
        // The new run is saved immediately, and the same instance is returned so callers can keep
        // working with it.
        var run = new TaskRun { Request = request, UserId = userId, TeamId = teamId };
        _db.TaskRuns.Add(run);
        await _db.SaveChangesAsync(ct);
        return run;
    }

    public async Task<TaskRun?> GetAsync(Guid id, CancellationToken ct = default) =>
        await _db.TaskRuns.FirstOrDefaultAsync(r => r.Id == id, ct);

    public async Task<TaskRun?> GetByShareTokenAsync(string token, CancellationToken ct = default) =>
        await _db.TaskRuns.FirstOrDefaultAsync(r => r.ShareToken == token, ct);

    public async Task<IReadOnlyList<TaskRun>> ListAsync(int skip = 0, int take = 50, Guid? teamId = null, Guid? ownerUserId = null, CancellationToken ct = default)
    {
        IQueryable<TaskRun> query = _db.TaskRuns.AsQueryable();
        if (teamId.HasValue) query = query.Where(r => r.TeamId == teamId);
        // With an owner given, a run matches when it belongs to that user or has neither user nor
        // team. Combined with a team filter, both must hold, e.g. teamId T and owner U keeps only
        // T's runs owned by U.
        if (ownerUserId.HasValue) query = query.Where(r => r.UserId == ownerUserId || (r.UserId == null && r.TeamId == null));
        // Newest first, then paging: skip 50, take 50 returns the 51st to 100th most recent runs.
        return await query
            .OrderByDescending(r => r.CreatedAt)
            .Skip(skip)
            .Take(take)
            .ToListAsync(ct);
    }

    public async Task<IReadOnlyList<TaskRunSummary>> ListSummaryAsync(int skip = 0, int take = 50, Guid? teamId = null, Guid? ownerUserId = null, CancellationToken ct = default)
    {
        IQueryable<TaskRun> query = _db.TaskRuns.AsQueryable();
        if (teamId.HasValue) query = query.Where(r => r.TeamId == teamId);
        if (ownerUserId.HasValue) query = query.Where(r => r.UserId == ownerUserId || (r.UserId == null && r.TeamId == null));
        return await query
            .OrderByDescending(r => r.CreatedAt)
            .Skip(skip)
            .Take(take)
            .Select(r => new TaskRunSummary(
                r.Id,
                r.UserId,
                r.TeamId,
                r.MonitorId,
                r.State,
                r.CreatedAt,
                r.Request.Prompt))
            .ToListAsync(ct);
    }

    public async Task<IReadOnlyDictionary<RunState, int>> CountByStateAsync(Guid? teamId = null, CancellationToken ct = default)
    {
        IQueryable<TaskRun> query = _db.TaskRuns.AsQueryable();
        if (teamId.HasValue) query = query.Where(r => r.TeamId == teamId);
        // States with no runs are absent from the result rather than mapped to zero.
        return await query
            .GroupBy(r => r.State)
            .ToDictionaryAsync(g => g.Key, g => g.Count(), ct);
    }

    public async Task SaveAsync(TaskRun run, CancellationToken ct = default)
    {
        var exists = await _db.TaskRuns.AnyAsync(r => r.Id == run.Id, ct);
        if (exists)
            _db.TaskRuns.Update(run);
        else
            _db.TaskRuns.Add(run);
        await _db.SaveChangesAsync(ct);
    }

    public async Task DeleteAsync(Guid id, CancellationToken ct = default)
    {
        var entity = await _db.TaskRuns.FirstOrDefaultAsync(r => r.Id == id, ct);
        if (entity == null)
            return;
        _db.TaskRuns.Remove(entity);
        await _db.SaveChangesAsync(ct);
    }
}
