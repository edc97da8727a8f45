using NorneVia.Core;
using NorneVia.Domain;

namespace NorneVia.Api.Services;

/// <summary>Finds the run that a public share link points to.</summary>
public interface ISharedTaskService
{
    Task<TaskRun?> GetByTokenAsync(string token, CancellationToken ct = default);
}

public sealed class SharedTaskService(ITaskRunStore runs) : ISharedTaskService
{
    public Task<TaskRun?> GetByTokenAsync(string token, CancellationToken ct = default) =>
        runs.GetByShareTokenAsync(token, ct);
}
