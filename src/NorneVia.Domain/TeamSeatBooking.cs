/*
 * A one-off purchase of extra seats for a team over a date range, linked to a Stripe checkout
 * session. The payment intent id stays null until it is known.
 */
namespace NorneVia.Domain;

public sealed class TeamSeatBooking
{
    public Guid Id { get; init; } = Guid.NewGuid();
    public Guid TeamId { get; set; }
    public string StripeCheckoutSessionId { get; set; } = string.Empty;
    public int SeatCount { get; set; }
    public DateOnly StartsAt { get; set; }
    public DateOnly EndsAt { get; set; }
    public SeatBookingStatus Status { get; set; }
    public string? StripePaymentIntentId { get; set; }
    public DateTimeOffset CreatedAt { get; init; } = DateTimeOffset.UtcNow;
}
