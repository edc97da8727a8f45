/*
 * Persistence contract for team mailbox accounts: fetch one by id, list with optional team and
 * enabled filters, save, delete.
 */
using NorneVia.Domain;

namespace NorneVia.Core;

public interface IEmailAccountStore
{
    Task<EmailAccount?> GetAsync(Guid id, CancellationToken ct = default);
    Task<IReadOnlyList<EmailAccount>> ListAsync(Guid? teamId = null, bool onlyEnabled = false, CancellationToken ct = default);
    Task SaveAsync(EmailAccount account, CancellationToken ct = default);
    Task DeleteAsync(Guid id, CancellationToken ct = default);
}
