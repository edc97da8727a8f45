/*
 * Persistence contract for planner items. Its per-user list takes an optional team as well as the
 * user; it also offers get, list-all, save and delete.
 */
using NorneVia.Domain;

namespace NorneVia.Core;

public interface IPlannerItemStore
{
    Task<PlannerItem?> GetAsync(Guid id, CancellationToken ct = default);
    Task<IReadOnlyList<PlannerItem>> ListForUserAsync(Guid? teamId, Guid userId, CancellationToken ct = default);
    Task<IReadOnlyList<PlannerItem>> ListAllAsync(CancellationToken ct = default);
    Task SaveAsync(PlannerItem item, CancellationToken ct = default);
    Task DeleteAsync(Guid id, CancellationToken ct = default);
}
