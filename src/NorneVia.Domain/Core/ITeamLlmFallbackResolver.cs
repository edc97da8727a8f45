/*
 * Gives the provider and model to use for an optional team.
 */
namespace NorneVia.Core;

public interface ITeamLlmFallbackResolver
{
    Task<(ILlmProvider Provider, string Model)> ResolveAsync(Guid? teamId, CancellationToken ct = default);
}
