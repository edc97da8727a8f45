/*
 * Persistence contract for team subscriptions, keyed by team id and also found by their Stripe
 * subscription id; it has no delete.
 */
using NorneVia.Domain;

namespace NorneVia.Core;

public interface ITeamSubscriptionStore
{
    Task<TeamSubscription?> GetAsync(Guid teamId, CancellationToken ct = default);
    Task<TeamSubscription?> GetByStripeSubscriptionIdAsync(string stripeSubscriptionId, CancellationToken ct = default);
    Task SaveAsync(TeamSubscription subscription, CancellationToken ct = default);
    Task<IReadOnlyList<TeamSubscription>> ListAllAsync(CancellationToken ct = default);
}
