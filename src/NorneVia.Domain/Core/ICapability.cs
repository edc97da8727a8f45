using NorneVia.Domain;

namespace NorneVia.Core;

/// <summary>Executes the steps of one <see cref="CapabilityType"/>; the engine keeps one per type.</summary>
public interface ICapability
{
    CapabilityType Type { get; }
    Task<CapabilityExecution> ExecuteAsync(PlannedCapability step, TaskRun run, CancellationToken ct = default);
}
