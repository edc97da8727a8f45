/*
 * Persistence contract for teams: get, list, save, delete, and AnyAsync to ask whether any team
 * exists.
 */
using NorneVia.Domain;

namespace NorneVia.Core;

public interface ITeamStore
{
    Task<Team?> GetAsync(Guid id, CancellationToken ct = default);
    Task<IReadOnlyList<Team>> ListAsync(CancellationToken ct = default);
    Task<bool> AnyAsync(CancellationToken ct = default);
    Task SaveAsync(Team team, CancellationToken ct = default);
    Task DeleteAsync(Guid id, CancellationToken ct = default);
}
