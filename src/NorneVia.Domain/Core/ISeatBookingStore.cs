/*
 * Persistence contract for team seat purchases: look up by id or checkout session id, list one
 * team's or all of them, and save; it has no delete.
 */
using NorneVia.Domain;

namespace NorneVia.Core;

public interface ISeatBookingStore
{
    Task<TeamSeatBooking?> GetAsync(Guid id, CancellationToken ct = default);
    Task<TeamSeatBooking?> GetByCheckoutSessionIdAsync(string checkoutSessionId, CancellationToken ct = default);
    Task<IReadOnlyList<TeamSeatBooking>> ListAsync(Guid teamId, CancellationToken ct = default);
    Task<IReadOnlyList<TeamSeatBooking>> ListAllAsync(CancellationToken ct = default);
    Task SaveAsync(TeamSeatBooking booking, CancellationToken ct = default);
}
