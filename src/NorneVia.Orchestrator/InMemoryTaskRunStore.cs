/*
 * Keeps task runs in a thread-safe dictionary keyed by run Id; every method finishes synchronously
 * and wraps its result in a completed task. Stored runs are handed out by reference, so changing a
 * returned run changes the stored one even before SaveAsync is called.
 */
using System.Collections.Concurrent;
using NorneVia.Core;
using NorneVia.Domain;

namespace NorneVia.Orchestrator;

/// <summary>Einfacher In-Memory-Store für TaskRuns.</summary>
public sealed class InMemoryTaskRunStore : ITaskRunStore
{
    private readonly ConcurrentDictionary<Guid, TaskRun> _runs = new();

    public Task<TaskRun> CreateAsync(TaskRequest request, Guid? userId = null, Guid? teamId = null, CancellationToken ct = default)
    {
        var run = new TaskRun { Request = request, UserId = userId, TeamId = teamId };
        _runs[run.Id] = run;
        return Task.FromResult(run);
    }

    public Task<TaskRun?> GetAsync(Guid id, CancellationToken ct = default)
        => Task.FromResult(_runs.TryGetValue(id, out var r) ? r : null);

    /// <summary>
    /// Scans all runs one by one and returns the first whose token matches, or null.
    /// </summary>
    public Task<TaskRun?> GetByShareTokenAsync(string token, CancellationToken ct = default)
        => Task.FromResult(_runs.Values.FirstOrDefault(r => r.ShareToken == token));

    /// <summary>
    /// The owner filter also admits runs that have neither a user nor a team. Results are sorted
    /// newest first and then paged: skip 50, take 50 returns the 51st to 100th newest runs.
    /// </summary>
    public Task<IReadOnlyList<TaskRun>> ListAsync(int skip = 0, int take = 50, Guid? teamId = null, Guid? ownerUserId = null, CancellationToken ct = default) =>
        Task.FromResult<IReadOnlyList<TaskRun>>([.. _runs.Values
            .Where(r => teamId is null || r.TeamId == teamId.Value)
            .Where(r => ownerUserId is null || r.UserId == ownerUserId.Value || (r.UserId is null && r.TeamId is null))
            .OrderByDescending(r => r.CreatedAt)
            .Skip(skip)
            .Take(take)]);

    public async Task<IReadOnlyList<TaskRunSummary>> ListSummaryAsync(int skip = 0, int take = 50, Guid? teamId = null, Guid? ownerUserId = null, CancellationToken ct = default) =>
        [.. (await ListAsync(skip, take, teamId, ownerUserId, ct)).Select(r => new TaskRunSummary(r.Id, r.UserId, r.TeamId, r.MonitorId, r.State, r.CreatedAt, r.Request.Prompt))];

    /// <summary>
    /// States with no runs are absent from the result rather than counted as zero.
    /// </summary>
    public Task<IReadOnlyDictionary<RunState, int>> CountByStateAsync(Guid? teamId = null, CancellationToken ct = default) =>
        Task.FromResult((IReadOnlyDictionary<RunState, int>)_runs.Values
            .Where(r => teamId is null || r.TeamId == teamId.Value)
            .GroupBy(r => r.State)
            .ToDictionary(g => g.Key, g => g.Count()));

    /// <summary>
    /// Inserts or overwrites by Id, so the last call wins.
    /// </summary>
    public Task SaveAsync(TaskRun run, CancellationToken ct = default)
    {
        _runs[run.Id] = run;
        return Task.CompletedTask;
    }

    /// <summary>
    /// A missing Id is ignored.
    /// </summary>
    public Task DeleteAsync(Guid id, CancellationToken ct = default)
    {
        _runs.TryRemove(id, out _);
        return Task.CompletedTask;
    }
}
