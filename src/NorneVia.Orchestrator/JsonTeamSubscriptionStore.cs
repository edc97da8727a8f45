/*
 * Stores subscription records as a JSON array in a single file, keyed by TeamId. Lookups by team
 * or by the external subscription id both reload and parse the whole file under the one-slot
 * semaphore. SaveAsync rereads, upserts and rewrites the file while still holding that semaphore,
 * and writes to a temp file that then replaces the target.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using NorneVia.Core;
using NorneVia.Domain;

namespace NorneVia.Orchestrator;

/// <summary>
/// Persistenter Team-Abo-Speicher als JSON-Datei (atomar via temp-file replace)
/// — gleiche Mechanik wie <see cref="JsonUserStore"/>.
/// </summary>
public sealed class JsonTeamSubscriptionStore : ITeamSubscriptionStore
{
    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        WriteIndented = true,
        Converters = { new JsonStringEnumConverter() }
    };

    private readonly string _filePath;
    private readonly ILogger<JsonTeamSubscriptionStore> _logger;
    private readonly SemaphoreSlim _gate = new(1, 1);

    public JsonTeamSubscriptionStore(TeamSubscriptionStoreOptions options, ILogger<JsonTeamSubscriptionStore> logger)
    {
        _filePath = Path.GetFullPath(options.FilePath);
        Directory.CreateDirectory(Path.GetDirectoryName(_filePath)!);
        _logger = logger;
    }

    public async Task<TeamSubscription?> GetAsync(Guid teamId, CancellationToken ct = default)
    {
        var all = await LoadAllAsync(ct);
        // Returns the first record whose TeamId matches, or null. SaveAsync keys on TeamId, so it
        // never adds a second record for a team that already has one.
        return all.FirstOrDefault(s => s.TeamId == teamId);
    }

    public async Task<TeamSubscription?> GetByStripeSubscriptionIdAsync(string stripeSubscriptionId, CancellationToken ct = default)
    {
        var all = await LoadAllAsync(ct);
        // Uses an exact ordinal string comparison, and the first match in file order wins.
        return all.FirstOrDefault(s => s.StripeSubscriptionId == stripeSubscriptionId);
    }

    public async Task SaveAsync(TeamSubscription subscription, CancellationToken ct = default)
    {
        await _gate.WaitAsync(ct);
        try
        {
            var list = LoadCore();
            // Keyed by TeamId, not by the external id. Saving a subscription for a team that
            // already has one overwrites that record, even when the external id differs.
            var index = list.FindIndex(s => s.TeamId == subscription.TeamId);
            if (index >= 0)
                list[index] = subscription;
            else
                list.Add(subscription);
            await WriteAsync(list, ct);
            _logger.LogDebug(
                "JsonTeamSubscriptionStore: Abo für Team {TeamId} gespeichert, Status={Status}, SeatCount={SeatCount}",
                subscription.TeamId, subscription.Status, subscription.SeatCount);
        }
        finally
        {
            _gate.Release();
        }
    }

    public async Task<IReadOnlyList<TeamSubscription>> ListAllAsync(CancellationToken ct = default)
        => await LoadAllAsync(ct);

    private async Task<IReadOnlyList<TeamSubscription>> LoadAllAsync(CancellationToken ct)
    {
        await _gate.WaitAsync(ct);
        try
        {
            // Returns the freshly deserialized list, so no two calls share objects.
            return LoadCore();
        }
        finally
        {
            _gate.Release();
        }
    }

    private List<TeamSubscription> LoadCore()
    {
        // The caller must hold _gate. No file yet means no subscriptions.
        if (!File.Exists(_filePath))
            return new List<TeamSubscription>();
        var json = File.ReadAllText(_filePath);
        return JsonSerializer.Deserialize<List<TeamSubscription>>(json, JsonOptions) ?? new List<TeamSubscription>();
    }

    private async Task WriteAsync(List<TeamSubscription> list, CancellationToken ct)
    {
        var json = JsonSerializer.Serialize(list, JsonOptions);
        var dir = Path.GetDirectoryName(_filePath)!;
        // The store prefix plus a GUID keeps temp names apart from other stores' temp files and
        // from each other.
        var tmp = Path.Combine(dir, $"teamsubscriptions_{Guid.NewGuid():N}.tmp");
        await File.WriteAllTextAsync(tmp, json, ct);
        if (File.Exists(_filePath)) File.Replace(tmp, _filePath, destinationBackupFileName: null);
        else File.Move(tmp, _filePath);
    }
}
