/*
 * Persistence contract for monitors, looked up by id or slug and listed per team or as due. The
 * alias pins Monitor to the domain class, not System.Threading.Monitor.
 */
using Monitor = NorneVia.Domain.Monitor;

namespace NorneVia.Core;

public interface IMonitorStore
{
    Task<Monitor?> GetAsync(Guid id, CancellationToken ct = default);
    Task<Monitor?> GetBySlugAsync(string slug, CancellationToken ct = default);
    Task<IReadOnlyList<Monitor>> ListAsync(Guid? teamId = null, CancellationToken ct = default);
    Task<IReadOnlyList<Monitor>> ListDueAsync(CancellationToken ct = default);
    Task SaveAsync(Monitor monitor, CancellationToken ct = default);
    Task DeleteAsync(Guid id, CancellationToken ct = default);
}
