/*
 * Keeps all planner items as one JSON array in a single file, rereading the whole file for every
 * query and rewriting it completely for every change. Reads go through LoadAllAsync, which holds
 * the semaphore only while the file is read and leaves the filtering and sorting to run in memory
 * afterwards. SaveAsync and DeleteAsync hold the semaphore across load, change and write, so two
 * concurrent changes cannot overwrite each other. Every write lands in a uniquely named temp file
 * first, which then replaces or becomes the store file.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.Extensions.Logging;
using NorneVia.Core;
using NorneVia.Domain;

namespace NorneVia.Orchestrator;

/// <summary>
/// Dateibasierter PlannerItemStore. Ablage: der in den Optionen konfigurierte
/// Dateipfad, aufgelöst relativ zum aktuellen Arbeitsverzeichnis.
///
/// Thread-Sicherheit: ein einzelner SemaphoreSlim serialisiert *alle* Operationen.
/// Das hält die Implementierung einfach.
/// </summary>
public sealed class JsonPlannerItemStore : IPlannerItemStore
{
    /// <summary>
    /// Shared serializer settings: indented output and enums written by name, so a stored value
    /// only reads back while an enum member with that name exists.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        WriteIndented = true,
        Converters = { new JsonStringEnumConverter() }
    };

    private readonly string _filePath;
    private readonly ILogger<JsonPlannerItemStore> _logger;
    /// <summary>
    /// One permit, taken by every file access in this class, reads included.
    /// </summary>
    private readonly SemaphoreSlim _gate = new(1, 1);

    public JsonPlannerItemStore(PlannerItemStoreOptions options, ILogger<JsonPlannerItemStore> logger)
    {
        // Resolved once here, so a later change of the working directory does not move the store.
        _filePath = Path.GetFullPath(options.FilePath);
        // Creating the parent folder up front keeps the first write from failing on a missing
        // directory.
        Directory.CreateDirectory(Path.GetDirectoryName(_filePath)!);
        _logger = logger;
    }

    /// <inheritdoc />
    public async Task<PlannerItem?> GetAsync(Guid id, CancellationToken ct = default)
    {
        var all = await LoadAllAsync(ct);
        // Returns null when no item has this id.
        return all.FirstOrDefault(p => p.Id == id);
    }

    /// <inheritdoc />
    public async Task<IReadOnlyList<PlannerItem>> ListForUserAsync(Guid? teamId, Guid userId, CancellationToken ct = default)
    {
        // Filtering and sorting below work on the caller's own loaded copy after the gate is
        // released; items with equal DueDate keep their file order because OrderBy is stable.
        var all = await LoadAllAsync(ct);
        // Team items need a non-null teamId; a personal item is returned only to its own
        // owner, whatever its TeamId.
        return all
            .Where(p =>
                // Team-Items des Teams, sofern User Mitglied ist (hier: teamId stimmt)
                (p.Visibility == PlannerVisibility.Team && teamId is not null && p.TeamId == teamId) ||
                // Persönliche Items nur des eigenen Users
                (p.Visibility == PlannerVisibility.Personal && p.UserId == userId))
            .OrderBy(p => p.DueDate)
            .ToList();
    }

    /// <inheritdoc />
    public async Task<IReadOnlyList<PlannerItem>> ListAllAsync(CancellationToken ct = default)
    {
        // Unfiltered, in file order, which is insertion order apart from in-place replacements.
        return await LoadAllAsync(ct);
    }

    /// <inheritdoc />
    public async Task SaveAsync(PlannerItem item, CancellationToken ct = default)
    {
        // The read must sit inside the gate as well: two saves that each loaded outside it would
        // each write a list missing the other's item.
        await _gate.WaitAsync(ct);
        try
        {
            var list = LoadCore();
            // Upsert by Id: an existing item is replaced at its position, and a new one is
            // appended at the end.
            var idx = list.FindIndex(p => p.Id == item.Id);
            if (idx >= 0)
                list[idx] = item;
            else
                list.Add(item);

            await WriteAsync(list, ct);
            _logger.LogDebug("JsonPlannerItemStore: Eintrag {ItemId} ({Title}) gespeichert, Visibility={Visibility}",
                item.Id, item.Title, item.Visibility);
        }
        finally
        {
            _gate.Release();
        }
    }

    /// <inheritdoc />
    public async Task DeleteAsync(Guid id, CancellationToken ct = default)
    {
        await _gate.WaitAsync(ct);
        try
        {
            var list = LoadCore();
            // An unknown id removes nothing, but the file is still rewritten.
            list.RemoveAll(p => p.Id == id);
            await WriteAsync(list, ct);
            _logger.LogDebug("JsonPlannerItemStore: Eintrag {ItemId} gelöscht ({Total} verbleiben)", id, list.Count);
        }
        finally
        {
            _gate.Release();
        }
    }

    /// <summary>
    /// Wraps the unguarded LoadCore for read-only callers; the returned list is a fresh
    /// deserialized copy.
    /// </summary>
    private async Task<IReadOnlyList<PlannerItem>> LoadAllAsync(CancellationToken ct)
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
    /// Does no locking itself; every caller must already hold _gate.
    /// </summary>
    private List<PlannerItem> LoadCore()
    {
        // A missing file counts as an empty store, and a file holding JSON null also yields an
        // empty list.
        if (!File.Exists(_filePath)) return new();
        var json = File.ReadAllText(_filePath);
        return JsonSerializer.Deserialize<List<PlannerItem>>(json, JsonOptions) ?? new();
    }

    private async Task WriteAsync(List<PlannerItem> list, CancellationToken ct)
    {
        var json = JsonSerializer.Serialize(list, JsonOptions);
        var dir = Path.GetDirectoryName(_filePath)!;
        // The GUID in the name keeps concurrent or leftover temp files from colliding.
        var tmp = Path.Combine(dir, $"planneritems_{Guid.NewGuid():N}.tmp");
        await File.WriteAllTextAsync(tmp, json, ct);
        // File.Replace needs an existing destination, so the very first write moves the temp file
        // into place instead.
        if (File.Exists(_filePath))
            File.Replace(tmp, _filePath, destinationBackupFileName: null);
        else
            File.Move(tmp, _filePath);
    }
}
