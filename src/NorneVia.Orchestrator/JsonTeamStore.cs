/*
 * Stores teams as one JSON array in a single file, reads it in full on each call and rewrites it
 * in full on each change. GetAsync, ListAsync and AnyAsync all go through LoadAllAsync, which
 * times and logs each load. SaveAsync and DeleteAsync do their read-change-write under the same
 * one-slot semaphore and swap in a freshly written temp file.
 */
using System.Diagnostics;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.Extensions.Logging;
using NorneVia.Core;
using NorneVia.Domain;

namespace NorneVia.Orchestrator;

/// <summary>
/// Persistenter Team-Speicher als JSON-Datei (atomar via temp-file replace)
/// — gleiche Mechanik wie <see cref="JsonUserStore"/>.
/// </summary>
public sealed class JsonTeamStore : ITeamStore
{
    /// <summary>
    /// The options are static and shared by reads and writes, so enums are written as their names
    /// and read back from them.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        WriteIndented = true,
        Converters = { new JsonStringEnumConverter() }
    };

    private readonly string _filePath;
    private readonly ILogger<JsonTeamStore> _logger;
    private readonly SemaphoreSlim _gate = new(1, 1);

    public JsonTeamStore(TeamStoreOptions options, ILogger<JsonTeamStore> logger)
    {
        _filePath = Path.GetFullPath(options.FilePath);
        Directory.CreateDirectory(Path.GetDirectoryName(_filePath)!);
        _logger = logger;
    }

    public async Task<Team?> GetAsync(Guid id, CancellationToken ct = default)
    {
        var all = await LoadAllAsync(ct);
        return all.FirstOrDefault(t => t.Id == id);
    }

    public async Task<IReadOnlyList<Team>> ListAsync(CancellationToken ct = default)
        => await LoadAllAsync(ct);

    public async Task<bool> AnyAsync(CancellationToken ct = default)
    {
        var all = await LoadAllAsync(ct);
        // Parses the whole file just to see whether it holds at least one team; a missing file
        // gives false.
        return all.Count > 0;
    }

    public async Task SaveAsync(Team team, CancellationToken ct = default)
    {
        await _gate.WaitAsync(ct);
        try
        {
            // Reads through LoadCore inside the held gate, since LoadAllAsync would try to take
            // the non-reentrant gate a second time.
            var teams = LoadCore();
            var index = teams.FindIndex(t => t.Id == team.Id);
            // Matching on Id makes this an insert-or-replace: a team whose Id is already stored
            // keeps its position in the array.
            if (index >= 0) teams[index] = team;
            else teams.Add(team);
            await WriteAsync(teams, ct);
            _logger.LogDebug(
                "JsonTeamStore: Team {TeamId} ({Name}) gespeichert ({Total} Teams insgesamt)",
                team.Id, team.Name, teams.Count);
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
            var teams = LoadCore();
            teams.RemoveAll(t => t.Id == id);
            await WriteAsync(teams, ct);
            _logger.LogDebug(
                "JsonTeamStore: Team {TeamId} gelöscht ({Total} Teams verbleiben)",
                id, teams.Count);
        }
        finally
        {
            _gate.Release();
        }
    }

    private async Task<IReadOnlyList<Team>> LoadAllAsync(CancellationToken ct)
    {
        await _gate.WaitAsync(ct);
        try
        {
            // The stopwatch starts after the gate is acquired, so the logged milliseconds cover
            // only reading and parsing, not waiting for other callers.
            var sw = Stopwatch.StartNew();
            var teams = LoadCore();
            _logger.LogDebug("JsonTeamStore: {Count} Teams geladen ({Ms} ms)", teams.Count, sw.ElapsedMilliseconds);
            return teams;
        }
        finally
        {
            _gate.Release();
        }
    }

    private List<Team> LoadCore()
    {
        // The caller must hold _gate. No file yet means no teams.
        if (!File.Exists(_filePath))
            return new List<Team>();
        var json = File.ReadAllText(_filePath);
        return JsonSerializer.Deserialize<List<Team>>(json, JsonOptions) ?? new List<Team>();
    }

    private async Task WriteAsync(List<Team> teams, CancellationToken ct)
    {
        var json = JsonSerializer.Serialize(teams, JsonOptions);
        var dir = Path.GetDirectoryName(_filePath)!;
        var tmp = Path.Combine(dir, $"teams_{Guid.NewGuid():N}.tmp");
        await File.WriteAllTextAsync(tmp, json, ct);
        // File.Replace swaps the new content over the existing file without keeping a backup. On
        // the first write there is nothing to replace, so the temp file is moved into place
        // instead.
        if (File.Exists(_filePath)) File.Replace(tmp, _filePath, destinationBackupFileName: null);
        else File.Move(tmp, _filePath);
    }
}
