/*
 * Declares storage of AI agents: lookup by id, listing with an optional team id and an
 * enabled-only flag, save and delete.
 */
using NorneVia.Domain;

namespace NorneVia.Core;

public interface IAgentStore
{
    Task<AiAgent?> GetAsync(Guid id, CancellationToken ct = default);
    Task<IReadOnlyList<AiAgent>> ListAsync(Guid? teamId = null, bool onlyEnabled = false, CancellationToken ct = default);
    Task SaveAsync(AiAgent agent, CancellationToken ct = default);
    Task DeleteAsync(Guid id, CancellationToken ct = default);
}
