namespace NorneVia.Orchestrator;

/// <summary>
/// Location of the seat booking file; defaults to an empty string.
/// </summary>
public sealed class SeatBookingStoreOptions
{
    public string FilePath { get; set; } = string.Empty;
}
