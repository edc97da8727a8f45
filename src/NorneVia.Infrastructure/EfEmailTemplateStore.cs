/*
 * Holds email templates, listed per team and optionally only enabled ones, sorted by name. Each
 * save or delete writes straight to the database.
 */
using NorneVia.Core;
using NorneVia.Domain;
using Microsoft.EntityFrameworkCore;

namespace NorneVia.Infrastructure;

public sealed class EfEmailTemplateStore : IEmailTemplateStore
{
    private readonly NorneViaDbContext _db;

    public EfEmailTemplateStore(NorneViaDbContext db)
    {
        _db = db;
    }

    public Task<EmailTemplate?> GetAsync(Guid id, CancellationToken ct = default) =>
        _db.EmailTemplates.FirstOrDefaultAsync(t => t.Id == id, ct);

    public async Task<IReadOnlyList<EmailTemplate>> ListAsync(Guid? teamId = null, bool onlyEnabled = false, CancellationToken ct = default)
    {
        IQueryable<EmailTemplate> q = _db.EmailTemplates.AsQueryable();
        if (teamId.HasValue)
        {
            // Compares against the nullable teamId itself. Since HasValue was checked, this is an
            // exact team match, and templates of other teams are dropped.
            q = q.Where(t => t.TeamId == teamId);
        }
        if (onlyEnabled)
        {
            q = q.Where(t => t.IsEnabled);
        }
        var rows = await q.ToListAsync(ct);
        // Sorted in memory after the query, so the order follows .NET string comparison of Name.
        return rows.OrderBy(t => t.Name).ToList();
    }

    public async Task SaveAsync(EmailTemplate template, CancellationToken ct = default)
    {
        var exists = await _db.EmailTemplates.AnyAsync(t => t.Id == template.Id, ct);
        // Update marks the whole template as modified, so every column is written from the passed
        // object, not only the changed ones.
        if (exists) _db.EmailTemplates.Update(template);
        else _db.EmailTemplates.Add(template);
        await _db.SaveChangesAsync(ct);
    }

    public async Task DeleteAsync(Guid id, CancellationToken ct = default)
    {
        var existing = await _db.EmailTemplates.FirstOrDefaultAsync(t => t.Id == id, ct);
        if (existing == null) return;
        _db.EmailTemplates.Remove(existing);
        await _db.SaveChangesAsync(ct);
    }
}
