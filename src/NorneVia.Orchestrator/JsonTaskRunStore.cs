/*
 * Keeps each task run in its own JSON file named after its Id inside one directory, so saving or
 * deleting a run touches only that file. Single lookups build the path straight from the id, while
 * listings, state counts and share-token lookups read and deserialize every .json file in the
 * directory and skip any that fail. One semaphore serializes all of these, so a long scan delays
 * every save. ListSummaryAsync pages through ListAsync and projects the result.
 */
using System.Diagnostics;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.Extensions.Logging;
using NorneVia.Core;
using NorneVia.Domain;

namespace NorneVia.Orchestrator;

/// <summary>
/// Dateibasierter <see cref="ITaskRunStore"/>. Jeder TaskRun landet als eigene
/// JSON-Datei im konfigurierten Verzeichnis — so sind einzelne Läufe direkt in
/// einem Texteditor einsehbar.
///
/// <para>Dateinamen folgen dem Muster <c>{Guid}.json</c>; die Datei ist damit
/// eindeutig je Lauf.</para>
/// </summary>
public sealed class JsonTaskRunStore : ITaskRunStore
{
    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        WriteIndented = true,
        Converters = { new JsonStringEnumConverter() }
    };

    /// <summary>
    /// Absolute directory, fixed at construction; every run file and temp file lives directly in
    /// it.
    /// </summary>
    private readonly string _storageDirectory;
    private readonly ILogger<JsonTaskRunStore> _logger;
    /// <summary>
    /// Not reentrant: a method holding it must not call another public method of this class.
    /// </summary>
    private readonly SemaphoreSlim _gate = new(1, 1);

    public JsonTaskRunStore(TaskRunStoreOptions options, ILogger<JsonTaskRunStore> logger)
    {
        _storageDirectory = Path.GetFullPath(options.StorageDirectory);
        Directory.CreateDirectory(_storageDirectory);
        _logger = logger;
    }

    /// <inheritdoc />
    public async Task<TaskRun> CreateAsync(
        TaskRequest request,
        Guid? userId = null,
        Guid? teamId = null,
        CancellationToken ct = default)
    {
        // The instance written here is the one returned, so the caller can keep changing it and
        // pass it back to SaveAsync.
        var run = new TaskRun { Request = request, UserId = userId, TeamId = teamId };
        await _gate.WaitAsync(ct);
        try
        {
            await SaveCoreAsync(run, ct);
        }
        finally
        {
            _gate.Release();
        }
        // Logged after the release so logging does not extend the time the gate is held.
        _logger.LogDebug("JsonTaskRunStore: Neuer Run {RunId} angelegt (UserId={UserId}, TeamId={TeamId})", run.Id, userId, teamId);
        return run;
    }

    /// <inheritdoc />
    public async Task<TaskRun?> GetAsync(Guid id, CancellationToken ct = default)
    {
        await _gate.WaitAsync(ct);
        try
        {
            // Null both when no file exists and when the file cannot be read or parsed.
            return LoadCore(id);
        }
        finally
        {
            _gate.Release();
        }
    }

    /// <inheritdoc />
    public async Task<IReadOnlyList<TaskRun>> ListAsync(
        int skip = 0,
        int take = 50,
        Guid? teamId = null,
        Guid? ownerUserId = null,
        CancellationToken ct = default)
    {
        await _gate.WaitAsync(ct);
        try
        {
            var sw = Stopwatch.StartNew();
            // Lazy query: files are read only when ToList runs below, still inside the gate, and
            // every file is loaded before sorting, so cost grows with the total number of runs,
            // not with take.
            var query = Directory
                .EnumerateFiles(_storageDirectory, "*.json")
                .Select(LoadByPath)
                .Where(r => r is not null)
                .Cast<TaskRun>();

            // A null teamId means no team filter, not runs without a team.
            if (teamId.HasValue)
                query = query.Where(r => r.TeamId == teamId);

            // Also keeps runs with neither user nor team: for owner U, runs of U and such unowned
            // runs pass, runs of another user do not.
            if (ownerUserId.HasValue)
                query = query.Where(r => r.UserId == ownerUserId
                    || (r.UserId is null && r.TeamId is null));

            // Paging comes after the newest-first sort: skip 50, take 50 gives the 51st to 100th
            // newest run.
            var result = query
                .OrderByDescending(r => r.CreatedAt)
                .Skip(skip)
                .Take(take)
                .ToList();
            _logger.LogDebug("JsonTaskRunStore: ListAsync(teamId={TeamId}) lieferte {Count} Läufe ({Ms} ms)",
                teamId, result.Count, sw.ElapsedMilliseconds);
            return result;
        }
        finally
        {
            _gate.Release();
        }
    }

    /// <inheritdoc />
    public async Task<TaskRun?> GetByShareTokenAsync(string token, CancellationToken ct = default)
    {
        // Unreadable files yield null and are passed over by the null-conditional check; the first
        // match in directory enumeration order is returned.
        await _gate.WaitAsync(ct);
        try
        {
            // Lineare Suche über alle Dateien — bleibt für kleine Datenmengen ok.
            return Directory
                .EnumerateFiles(_storageDirectory, "*.json")
                .Select(LoadByPath)
                .FirstOrDefault(r => r?.ShareToken == token);
        }
        finally
        {
            _gate.Release();
        }
    }

    /// <inheritdoc />
    public async Task<IReadOnlyList<TaskRunSummary>> ListSummaryAsync(
        int skip = 0,
        int take = 50,
        Guid? teamId = null,
        Guid? ownerUserId = null,
        CancellationToken ct = default)
    {
        // Calls ListAsync, which takes the gate itself, so this method must not hold it; summaries
        // share its filters, order and page.
        var runs = await ListAsync(skip, take, teamId, ownerUserId, ct);
        return runs.Select(r => new TaskRunSummary(
            r.Id, r.UserId, r.TeamId, r.MonitorId, r.State, r.CreatedAt, r.Request.Prompt)).ToList();
    }

    /// <inheritdoc />
    public async Task<IReadOnlyDictionary<RunState, int>> CountByStateAsync(
        Guid? teamId = null,
        CancellationToken ct = default)
    {
        // Every file is read to count, under the same gate as writes.
        await _gate.WaitAsync(ct);
        try
        {
            var query = Directory
                .EnumerateFiles(_storageDirectory, "*.json")
                .Select(LoadByPath)
                .Where(r => r is not null)
                .Cast<TaskRun>();

            if (teamId.HasValue)
                query = query.Where(r => r.TeamId == teamId);

            // States with no runs are absent from the dictionary rather than mapped to zero.
            return query.GroupBy(r => r.State)
                        .ToDictionary(g => g.Key, g => g.Count());
        }
        finally
        {
            _gate.Release();
        }
    }

    /// <inheritdoc />
    public async Task SaveAsync(TaskRun run, CancellationToken ct = default)
    {
        await _gate.WaitAsync(ct);
        try
        {
            await SaveCoreAsync(run, ct);
        }
        finally
        {
            _gate.Release();
        }
        _logger.LogDebug("JsonTaskRunStore: Run {RunId} gespeichert (State={State})", run.Id, run.State);
    }

    /// <inheritdoc />
    public async Task DeleteAsync(Guid id, CancellationToken ct = default)
    {
        await _gate.WaitAsync(ct);
        try
        {
            // A missing file is silently ignored, and the delete is still logged.
            var path = GetPath(id);
            if (File.Exists(path))
                File.Delete(path);
        }
        finally
        {
            _gate.Release();
        }
        _logger.LogDebug("JsonTaskRunStore: Run {RunId} gelöscht", id);
    }

    /// <summary>
    /// Runs without locking; callers hold _gate.
    /// </summary>
    private TaskRun? LoadCore(Guid id)
    {
        var path = GetPath(id);
        if (!File.Exists(path))
            return null;

        return LoadByPath(path);
    }

    /// <summary>
    /// Every exception, I/O or parse, is logged and turned into null so one bad file does not abort
    /// a whole scan; a file holding JSON null also gives null.
    /// </summary>
    private TaskRun? LoadByPath(string path)
    {
        try
        {
            var json = File.ReadAllText(path);
            return JsonSerializer.Deserialize<TaskRun>(json, JsonOptions);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "JsonTaskRunStore: Lauf-Datei {Path} konnte nicht gelesen werden — wird übersprungen.", path);
            return null;
        }
    }

    private async Task SaveCoreAsync(TaskRun run, CancellationToken ct)
    {
        var path = GetPath(run.Id);
        var json = JsonSerializer.Serialize(run, JsonOptions);

        // Erst in Temp-Datei schreiben, dann per Move austauschen — atomar,
        // damit ein Absturz während des Writes keine kaputte JSON hinterlässt.
        var dir = Path.GetDirectoryName(path)!;
        // The .tmp extension keeps temp files out of the *.json scans; the name is fixed per run,
        // which is fine because writes for one run are serialized by the gate.
        var tmp = Path.Combine(dir, $"{run.Id:N}.tmp");
        await File.WriteAllTextAsync(tmp, json, ct);
        // File.Replace requires an existing target, so a new run's first save moves the temp file
        // into place.
        if (File.Exists(path))
            File.Replace(tmp, path, destinationBackupFileName: null);
        else
            File.Move(tmp, path);
    }

    /// <summary>
    /// Hyphenated default GUID format, one path per id; the temp name above uses the N format
    /// instead.
    /// </summary>
    private string GetPath(Guid id) => Path.Combine(_storageDirectory, $"{id}.json");
}
