/*
 * Persists and reads team seat bookings through the shared database context. Bookings can be
 * looked up by id or by Stripe checkout session id, and listed newest first for one team or across
 * all teams.
 */
using Microsoft.EntityFrameworkCore;
using NorneVia.Core;
using NorneVia.Domain;

namespace NorneVia.Infrastructure;

public sealed class EfSeatBookingStore : ISeatBookingStore
{
    private readonly NorneViaDbContext _db;
    public EfSeatBookingStore(NorneViaDbContext db) => _db = db;

    public Task<TeamSeatBooking?> GetAsync(Guid id, CancellationToken ct = default) =>
        _db.SeatBookings.FirstOrDefaultAsync(b => b.Id == id, ct);

    public Task<TeamSeatBooking?> GetByCheckoutSessionIdAsync(string checkoutSessionId, CancellationToken ct = default) =>
        _db.SeatBookings.FirstOrDefaultAsync(b => b.StripeCheckoutSessionId == checkoutSessionId, ct);

    public async Task<IReadOnlyList<TeamSeatBooking>> ListAsync(Guid teamId, CancellationToken ct = default) =>
        await _db.SeatBookings.Where(b => b.TeamId == teamId).OrderByDescending(b => b.CreatedAt).ToListAsync(ct);

    public async Task<IReadOnlyList<TeamSeatBooking>> ListAllAsync(CancellationToken ct = default) =>
        await _db.SeatBookings.OrderByDescending(b => b.CreatedAt).ToListAsync(ct);

    /// <summary>
    /// Upsert: if a row with this Id already exists, the booking is marked for update, otherwise
    /// for insert. Either way, the change is written by the single SaveChangesAsync that follows.
    /// </summary>
    public async Task SaveAsync(TeamSeatBooking booking, CancellationToken ct = default)
    {
        if (await _db.SeatBookings.AnyAsync(b => b.Id == booking.Id, ct))
            _db.SeatBookings.Update(booking);
        else
            _db.SeatBookings.Add(booking);
        await _db.SaveChangesAsync(ct);
    }
}
