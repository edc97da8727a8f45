/*
 * Stores monitors as one JSON array in a single file, looked up by Id or by feed slug and listed
 * by team or by due time. Every query reloads the file under the gate and then works on the
 * returned list after releasing it, while saves and deletes keep the gate across load, change and
 * write. ListDueAsync selects enabled monitors whose NextRunAt has passed, and SaveAsync logs the
 * stored NextRunAt.
 */
using System.Diagnostics;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.Extensions.Logging;
using NorneVia.Core;
using NorneVia.Domain;
using Monitor = NorneVia.Domain.Monitor;

namespace NorneVia.Orchestrator;

/// <summary>
/// Datei-Persistenz für <see cref="IMonitorStore"/>: genau eine JSON-Datei.
/// Lesen und Schreiben unter Sperre, Schreiben mit atomarem Austausch (entsprechend
/// <see cref="JsonAutomationStore"/>).
/// </summary>
public sealed class JsonMonitorStore : IMonitorStore
{
    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        WriteIndented = true,
        Converters = { new JsonStringEnumConverter() }
    };

    private readonly string _filePath;
    private readonly ILogger<JsonMonitorStore> _logger;
    private readonly SemaphoreSlim _gate = new(1, 1);

    public JsonMonitorStore(MonitorStoreOptions options,
        ILogger<JsonMonitorStore> logger)
    {
        _filePath = Path.GetFullPath(options.FilePath);
        Directory.CreateDirectory(Path.GetDirectoryName(_filePath)!);
        _logger = logger;
    }

    public async Task<Monitor?> GetAsync(Guid id, CancellationToken ct = default)
    {
        var all = await LoadAllAsync(ct);
        return all.FirstOrDefault(m => m.Id == id);
    }

    public async Task<Monitor?> GetBySlugAsync(string slug, CancellationToken ct = default)
    {
        var all = await LoadAllAsync(ct);
        // String equality here is ordinal and case-sensitive; if several monitors share a slug,
        // the first in file order wins.
        return all.FirstOrDefault(m => m.FeedSlug == slug);
    }

    public async Task<IReadOnlyList<Monitor>> ListAsync(Guid? teamId = null,
        CancellationToken ct = default)
    {
        var all = await LoadAllAsync(ct);
        // Newest CreatedAt comes first, with or without the team filter.
        return teamId is null
            ? all.OrderByDescending(m => m.CreatedAt).ToList()
            : all.Where(m => m.TeamId == teamId).OrderByDescending(m => m.CreatedAt).ToList();
    }

    public async Task<IReadOnlyList<Monitor>> ListDueAsync(CancellationToken ct = default)
    {
        // The current time is taken before the file is read, and the test uses <=, so with now at
        // 10:00:05 a NextRunAt of 10:00:05 or earlier is due and 10:00:06 is not; disabled
        // monitors and those without NextRunAt never appear.
        var now = DateTimeOffset.UtcNow;
        var all = await LoadAllAsync(ct);
        return all
            .Where(m => m.IsEnabled && m.NextRunAt.HasValue && m.NextRunAt.Value <= now)
            .ToList();
    }

    public async Task SaveAsync(Monitor monitor, CancellationToken ct = default)
    {
        await _gate.WaitAsync(ct);
        try
        {
            var list = LoadCore();
            var idx = list.FindIndex(m => m.Id == monitor.Id);
            // Replacing at the found index keeps the monitor's place in the file; a new Id goes to
            // the end.
            if (idx >= 0) list[idx] = monitor;
            else list.Add(monitor);
            await WriteAsync(list, ct);
            _logger.LogDebug("JsonMonitorStore: Monitor {MonitorId} ({Name}) gespeichert, NextRunAt={NextRunAt}",
                monitor.Id, monitor.Name, monitor.NextRunAt);
        }
        finally
        {
            _gate.Release();
        }
    }

    public async Task DeleteAsync(Guid id, CancellationToken ct = default)
    {
        await _gate.WaitAsync(ct);
        try
        {
            var list = LoadCore();
            list.RemoveAll(m => m.Id == id);
            await WriteAsync(list, ct);
            _logger.LogDebug("JsonMonitorStore: Monitor {MonitorId} gelöscht ({Total} Monitore verbleiben)", id, list.Count);
        }
        finally
        {
            _gate.Release();
        }
    }

    private async Task<IReadOnlyList<Monitor>> LoadAllAsync(CancellationToken ct)
    {
        await _gate.WaitAsync(ct);
        try
        {
            // The stopwatch starts after the gate is acquired, so the logged time covers reading
            // and parsing only, not waiting.
            var sw = Stopwatch.StartNew();
            var list = LoadCore();
            _logger.LogDebug("JsonMonitorStore: {Count} Monitore geladen ({Ms} ms)", list.Count, sw.ElapsedMilliseconds);
            return list;
        }
        finally
        {
            _gate.Release();
        }
    }

    private List<Monitor> LoadCore()
    {
        if (!File.Exists(_filePath)) return [];
        var json = File.ReadAllText(_filePath);
        return JsonSerializer.Deserialize<List<Monitor>>(json, JsonOptions) ?? [];
    }

    private async Task WriteAsync(List<Monitor> list, CancellationToken ct)
    {
        var json = JsonSerializer.Serialize(list, JsonOptions);
        var dir = Path.GetDirectoryName(_filePath)!;
        var tmp = Path.Combine(dir, $"monitors_{Guid.NewGuid():N}.tmp");
        // If writing the temp file fails or is cancelled, the main file is left unchanged, since
        // only the later replace or move touches it.
        await File.WriteAllTextAsync(tmp, json, ct);
        if (File.Exists(_filePath))
            File.Replace(tmp, _filePath, null);
        else
            File.Move(tmp, _filePath);
    }
}
