/*
 * Stores team subscriptions through the shared database context, keyed by team id and also
 * readable by Stripe subscription id.
 */
using Microsoft.EntityFrameworkCore;
using NorneVia.Core;
using NorneVia.Domain;

namespace NorneVia.Infrastructure;

public sealed class EfTeamSubscriptionStore : ITeamSubscriptionStore
{
    private readonly NorneViaDbContext _db;
    public EfTeamSubscriptionStore(NorneViaDbContext db) => _db = db;

    /// <summary>
    /// Uses TeamId as the lookup key, and returns null when the team has no subscription row.
    /// </summary>
    public Task<TeamSubscription?> GetAsync(Guid teamId, CancellationToken ct = default) =>
        _db.TeamSubscriptions.FirstOrDefaultAsync(s => s.TeamId == teamId, ct);

    public Task<TeamSubscription?> GetByStripeSubscriptionIdAsync(string stripeSubscriptionId, CancellationToken ct = default) =>
        _db.TeamSubscriptions.FirstOrDefaultAsync(s => s.StripeSubscriptionId == stripeSubscriptionId, ct);

    public async Task SaveAsync(TeamSubscription subscription, CancellationToken ct = default)
    {
        // Existence is checked by TeamId, so saving a subscription for a team that already has one
        // updates that team's row instead of adding another.
        if (await _db.TeamSubscriptions.AnyAsync(s => s.TeamId == subscription.TeamId, ct))
            _db.TeamSubscriptions.Update(subscription);
        else
            _db.TeamSubscriptions.Add(subscription);
        await _db.SaveChangesAsync(ct);
    }

    public async Task<IReadOnlyList<TeamSubscription>> ListAllAsync(CancellationToken ct = default) =>
        await _db.TeamSubscriptions.ToListAsync(ct);
}
