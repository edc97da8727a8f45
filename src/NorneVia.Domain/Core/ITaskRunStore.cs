/*
 * Persistence contract for task runs. CreateAsync turns a request, with an optional owner and
 * team, into a run. The lists page by skip and take (default 50), filter by team or owner, and
 * come as full runs or as summaries. CountByStateAsync tallies runs per state.
 */
using NorneVia.Domain;

namespace NorneVia.Core;

public interface ITaskRunStore
{
    Task<TaskRun> CreateAsync(TaskRequest request, Guid? userId = null, Guid? teamId = null, CancellationToken ct = default);
    Task<TaskRun?> GetAsync(Guid id, CancellationToken ct = default);
    Task<TaskRun?> GetByShareTokenAsync(string token, CancellationToken ct = default);
    Task<IReadOnlyList<TaskRun>> ListAsync(int skip = 0, int take = 50, Guid? teamId = null, Guid? ownerUserId = null, CancellationToken ct = default);
    Task<IReadOnlyList<TaskRunSummary>> ListSummaryAsync(int skip = 0, int take = 50, Guid? teamId = null, Guid? ownerUserId = null, CancellationToken ct = default);
    Task<IReadOnlyDictionary<RunState, int>> CountByStateAsync(Guid? teamId = null, CancellationToken ct = default);
    Task SaveAsync(TaskRun run, CancellationToken ct = default);
    Task DeleteAsync(Guid id, CancellationToken ct = default);
}
