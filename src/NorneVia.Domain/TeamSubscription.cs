/*
 * Stripe subscription state for a team, keyed by TeamId only, with no separate Id.
 */
namespace NorneVia.Domain;

public sealed class TeamSubscription
{
    public Guid TeamId { get; init; }
    public string? StripeCustomerId { get; set; }
    public string? StripeSubscriptionId { get; set; }
    public int SeatCount { get; set; }
    public SubscriptionStatus Status { get; set; }
    public DateTimeOffset? CurrentPeriodEnd { get; set; }
}
