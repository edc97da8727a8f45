/*
 * Stores team seat bookings as one JSON array file, loading the whole file for each query and
 * rewriting it whole on each save. Lookups by id or by checkout session id and both listings load
 * under the semaphore, then filter and sort the copy after releasing it. SaveAsync holds the
 * semaphore across load, upsert and write so concurrent saves do not drop each other's bookings.
 * No removal path exists here: bookings are only added or replaced. Both listings return the
 * newest booking first by CreatedAt.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.Extensions.Logging;
using NorneVia.Core;
using NorneVia.Domain;

namespace NorneVia.Orchestrator;

/// <summary>
/// Dateibasierter <see cref="ISeatBookingStore"/>. Ablage: der in den Optionen
/// konfigurierte Dateipfad, aufgelöst relativ zum aktuellen Arbeitsverzeichnis.
///
/// Thread-Sicherheit: ein einzelner SemaphoreSlim serialisiert alle Operationen.
/// </summary>
public sealed class JsonSeatBookingStore : ISeatBookingStore
{
    /// <summary>
    /// Enums are stored by name, which keeps the Status field readable in the file.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        WriteIndented = true,
        Converters = { new JsonStringEnumConverter() }
    };

    private readonly string _filePath;
    private readonly ILogger<JsonSeatBookingStore> _logger;
    /// <summary>
    /// Single permit shared by all reads and writes of the file.
    /// </summary>
    private readonly SemaphoreSlim _gate = new(1, 1);

    public JsonSeatBookingStore(SeatBookingStoreOptions options, ILogger<JsonSeatBookingStore> logger)
    {
        // Made absolute once, so the store stays at the same file for the life of the instance.
        _filePath = Path.GetFullPath(options.FilePath);
        Directory.CreateDirectory(Path.GetDirectoryName(_filePath)!);
        _logger = logger;
    }

    /// <inheritdoc />
    public async Task<TeamSeatBooking?> GetAsync(Guid id, CancellationToken ct = default)
    {
        var all = await LoadAllAsync(ct);
        // Null when no booking has this id.
        return all.FirstOrDefault(b => b.Id == id);
    }

    /// <inheritdoc />
    public async Task<TeamSeatBooking?> GetByCheckoutSessionIdAsync(string checkoutSessionId, CancellationToken ct = default)
    {
        var all = await LoadAllAsync(ct);
        // Returns the first booking in file order whose session id equals the argument, or null.
        return all.FirstOrDefault(b => b.StripeCheckoutSessionId == checkoutSessionId);
    }

    /// <inheritdoc />
    public async Task<IReadOnlyList<TeamSeatBooking>> ListAsync(Guid teamId, CancellationToken ct = default)
    {
        var all = await LoadAllAsync(ct);
        // Newest first; bookings of other teams are dropped before sorting.
        return all.Where(b => b.TeamId == teamId)
                  .OrderByDescending(b => b.CreatedAt)
                  .ToList();
    }

    /// <inheritdoc />
    public async Task<IReadOnlyList<TeamSeatBooking>> ListAllAsync(CancellationToken ct = default)
    {
        var all = await LoadAllAsync(ct);
        return all.OrderByDescending(b => b.CreatedAt).ToList();
    }

    /// <inheritdoc />
    public async Task SaveAsync(TeamSeatBooking booking, CancellationToken ct = default)
    {
        // Load, upsert and write must happen under one hold of the gate, or a parallel save could
        // write back a list without this booking.
        await _gate.WaitAsync(ct);
        try
        {
            var list = LoadCore();
            // An existing booking keeps its position and is replaced; a new one is appended.
            var idx = list.FindIndex(b => b.Id == booking.Id);
            if (idx >= 0)
                list[idx] = booking;
            else
                list.Add(booking);

            await WriteAsync(list, ct);
            _logger.LogDebug(
                "JsonSeatBookingStore: Buchung {BookingId} für Team {TeamId} gespeichert, Status={Status}",
                booking.Id, booking.TeamId, booking.Status);
        }
        finally
        {
            _gate.Release();
        }
    }

    /// <summary>
    /// Only the file read is guarded; the caller owns the returned copy.
    /// </summary>
    private async Task<IReadOnlyList<TeamSeatBooking>> LoadAllAsync(CancellationToken ct)
    {
        await _gate.WaitAsync(ct);
        try
        {
            return LoadCore();
        }
        finally
        {
            _gate.Release();
        }
    }

    /// <summary>
    /// Unlocked; callers hold _gate.
    /// </summary>
    private List<TeamSeatBooking> LoadCore()
    {
        // No file yet means no bookings; a JSON null content also maps to an empty list.
        if (!File.Exists(_filePath)) return new();
        var json = File.ReadAllText(_filePath);
        return JsonSerializer.Deserialize<List<TeamSeatBooking>>(json, JsonOptions) ?? new();
    }

    private async Task WriteAsync(List<TeamSeatBooking> list, CancellationToken ct)
    {
        var json = JsonSerializer.Serialize(list, JsonOptions);
        var dir = Path.GetDirectoryName(_filePath)!;
        // A fresh GUID per write keeps temp names distinct.
        var tmp = Path.Combine(dir, $"seatbookings_{Guid.NewGuid():N}.tmp");
        await File.WriteAllTextAsync(tmp, json, ct);
        // On the first save no target exists for File.Replace, so the temp file is moved instead.
        if (File.Exists(_filePath))
            File.Replace(tmp, _filePath, destinationBackupFileName: null);
        else
            File.Move(tmp, _filePath);
    }
}
