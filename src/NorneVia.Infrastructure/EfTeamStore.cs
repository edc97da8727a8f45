/*
 * Stores teams through the shared database context: lookup by id, listing, an existence check, and
 * upsert and delete of single teams.
 */
using Microsoft.EntityFrameworkCore;
using NorneVia.Core;
using NorneVia.Domain;

namespace NorneVia.Infrastructure;

public sealed class EfTeamStore : ITeamStore
{
    private readonly NorneViaDbContext _db;

    public EfTeamStore(NorneViaDbContext db)
    {
        _db = db;
    }

    public Task<Team?> GetAsync(Guid id, CancellationToken ct = default) =>
        _db.Teams.FirstOrDefaultAsync(t => t.Id == id, ct);

    public async Task<IReadOnlyList<Team>> ListAsync(CancellationToken ct = default) =>
        await _db.Teams.ToListAsync(ct);

    /// <summary>
    /// True once at least one team exists, without loading any rows.
    /// </summary>
    public Task<bool> AnyAsync(CancellationToken ct = default) =>
        _db.Teams.AnyAsync(ct);

    public async Task SaveAsync(Team team, CancellationToken ct = default)
    {
        // An existing Id leads to Update, which marks the team as modified so all its columns are
        // written; a new Id is inserted instead.
        if (await _db.Teams.AnyAsync(t => t.Id == team.Id, ct))
            _db.Teams.Update(team);
        else
            _db.Teams.Add(team);
        await _db.SaveChangesAsync(ct);
    }

    public async Task DeleteAsync(Guid id, CancellationToken ct = default)
    {
        var entity = await _db.Teams.FirstOrDefaultAsync(t => t.Id == id, ct);
        if (entity == null)
            return;
        _db.Teams.Remove(entity);
        await _db.SaveChangesAsync(ct);
    }
}
