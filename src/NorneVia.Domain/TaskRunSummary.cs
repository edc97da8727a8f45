/*
 * Immutable record holding one task run's ids, state, creation time and prompt.
 */
namespace NorneVia.Domain;

/// <summary>
/// UserId, TeamId and MonitorId may each be null.
/// </summary>
public sealed record TaskRunSummary(
    Guid Id, Guid? UserId, Guid? TeamId, Guid? MonitorId,
    RunState State, DateTimeOffset CreatedAt, string Prompt);
