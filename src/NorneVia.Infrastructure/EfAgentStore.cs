/*
 * Persists AI agents through the shared EF context. Reads filter by id, team scope and the enabled
 * flag. Each save or delete commits immediately with its own SaveChangesAsync call.
 */
using NorneVia.Core;
using NorneVia.Domain;
using Microsoft.EntityFrameworkCore;

namespace NorneVia.Infrastructure;

public sealed class EfAgentStore : IAgentStore
{
    private readonly NorneViaDbContext _db;

    public EfAgentStore(NorneViaDbContext db)
    {
        _db = db;
    }

    public Task<AiAgent?> GetAsync(Guid id, CancellationToken ct = default) =>
        _db.Agents.FirstOrDefaultAsync(a => a.Id == id, ct);

    /// <summary>
    /// With no teamId, every agent of every team comes back; with one, platform agents and that
    /// team's agents are kept.
    /// </summary>
    public async Task<IReadOnlyList<AiAgent>> ListAsync(Guid? teamId = null, bool onlyEnabled = false, CancellationToken ct = default)
    {
        IQueryable<AiAgent> q = _db.Agents.AsQueryable();
        if (teamId is { } t)
        {
            // 按作用域过滤:
            // 保留平台级(TeamId==null)+ 本团队专属。
            q = q.Where(a => a.TeamId == null || a.TeamId == t);
        }
        if (onlyEnabled)
        {
            q = q.Where(a => a.IsEnabled);
        }
        var rows = await q.ToListAsync(ct);
        // Sorting runs in memory on the loaded rows, using the default .NET string comparer for
        // Name rather than the database collation. Highest Priority comes first, with ties broken
        // by Name; for example, priorities 5, 5, 1 give the two 5s alphabetically, then the 1.
        return rows.OrderByDescending(a => a.Priority).ThenBy(a => a.Name).ToList();
    }

    public async Task SaveAsync(AiAgent agent, CancellationToken ct = default)
    {
        var exists = await _db.Agents.AnyAsync(a => a.Id == agent.Id, ct);
        if (exists)
        {
            _db.Agents.Update(agent);
        }
        else
        {
            _db.Agents.Add(agent);
        }
        await _db.SaveChangesAsync(ct);
    }

    /// <summary>
    /// A missing id returns quietly, so deleting the same agent twice does not throw.
    /// </summary>
    public async Task DeleteAsync(Guid id, CancellationToken ct = default)
    {
        var existing = await _db.Agents.FirstOrDefaultAsync(a => a.Id == id, ct);
        if (existing == null) return;
        _db.Agents.Remove(existing);
        await _db.SaveChangesAsync(ct);
    }
}
