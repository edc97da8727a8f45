/*
 * Executes the task run with the given id.
 */
namespace NorneVia.Core;

public interface IWorkflowEngine
{
    Task RunAsync(Guid taskRunId, CancellationToken ct = default);
}
