namespace NorneVia.Domain;

/// <summary>Only paid bookings add seats.</summary>
public enum SeatBookingStatus
{
    Pending,
    Paid,
    Cancelled
}
