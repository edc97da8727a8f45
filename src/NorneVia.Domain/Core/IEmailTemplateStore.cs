/*
 * Persistence contract for team e-mail templates, shaped like the mailbox store: get by id,
 * filtered list, save and delete.
 */
using NorneVia.Domain;

namespace NorneVia.Core;

public interface IEmailTemplateStore
{
    Task<EmailTemplate?> GetAsync(Guid id, CancellationToken ct = default);
    Task<IReadOnlyList<EmailTemplate>> ListAsync(Guid? teamId = null, bool onlyEnabled = false, CancellationToken ct = default);
    Task SaveAsync(EmailTemplate template, CancellationToken ct = default);
    Task DeleteAsync(Guid id, CancellationToken ct = default);
}
