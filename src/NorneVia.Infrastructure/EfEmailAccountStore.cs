/*
 * Keeps email accounts, filtered by team and enabled flag and returned sorted by name. Saves and
 * deletes commit immediately.
 */
using NorneVia.Core;
using NorneVia.Domain;
using Microsoft.EntityFrameworkCore;

namespace NorneVia.Infrastructure;

public sealed class EfEmailAccountStore : IEmailAccountStore
{
    private readonly NorneViaDbContext _db;

    public EfEmailAccountStore(NorneViaDbContext db)
    {
        _db = db;
    }

    public Task<EmailAccount?> GetAsync(Guid id, CancellationToken ct = default) =>
        _db.EmailAccounts.FirstOrDefaultAsync(a => a.Id == id, ct);

    public async Task<IReadOnlyList<EmailAccount>> ListAsync(Guid? teamId = null, bool onlyEnabled = false, CancellationToken ct = default)
    {
        IQueryable<EmailAccount> q = _db.EmailAccounts.AsQueryable();
        // Only rows whose TeamId equals the given team are kept; no platform-wide rows are added
        // as the agent store does.
        if (teamId is { } t)
        {
            q = q.Where(a => a.TeamId == t);
        }
        if (onlyEnabled)
        {
            q = q.Where(a => a.IsEnabled);
        }
        var rows = await q.ToListAsync(ct);
        // Name ordering is done in memory after loading, using the default string comparer rather
        // than the database collation.
        return rows.OrderBy(a => a.Name).ToList();
    }

    public async Task SaveAsync(EmailAccount account, CancellationToken ct = default)
    {
        var exists = await _db.EmailAccounts.AnyAsync(a => a.Id == account.Id, ct);
        if (exists) _db.EmailAccounts.Update(account);
        else _db.EmailAccounts.Add(account);
        await _db.SaveChangesAsync(ct);
    }

    public async Task DeleteAsync(Guid id, CancellationToken ct = default)
    {
        var existing = await _db.EmailAccounts.FirstOrDefaultAsync(a => a.Id == id, ct);
        // A missing id is a silent no-op, so repeated deletes do not throw.
        if (existing == null) return;
        _db.EmailAccounts.Remove(existing);
        await _db.SaveChangesAsync(ct);
    }
}
