/*
 * Keeps all agents in one JSON file and rereads it on every call, so each read sees the latest
 * saved state. A single-slot semaphore serializes every read and every read-modify-write, which
 * keeps concurrent saves from overwriting each other's changes. Writes go to a temp file, which
 * then replaces the target.
 */
using System.Diagnostics;
using System.Text.Json;
using Microsoft.Extensions.Logging;
using NorneVia.Core;
using NorneVia.Domain;

namespace NorneVia.Orchestrator;

/// <summary>
/// Dateibasierter <see cref="IAgentStore"/> – liest und schreibt die in einer einzigen
/// JSON-Datei liegende Agenten-Liste.
/// </summary>
public sealed class JsonAgentStore : IAgentStore
{
    private readonly string _filePath;
    private readonly ILogger<JsonAgentStore> _logger;
    /// <summary>
    /// Not reentrant: code that holds it must call LoadFile directly, never LoadAllAsync, or it
    /// waits on itself.
    /// </summary>
    private readonly SemaphoreSlim _gate = new(1, 1);

    public JsonAgentStore(AgentStoreOptions options, ILogger<JsonAgentStore> logger)
    {
        // Resolved once against the current directory; creating the parent directory here lets the
        // first write succeed.
        _filePath = Path.GetFullPath(options.FilePath);
        Directory.CreateDirectory(Path.GetDirectoryName(_filePath)!);
        _logger = logger;
    }

    public async Task<AiAgent?> GetAsync(Guid id, CancellationToken ct = default)
    {
        var all = await LoadAllAsync(ct);
        return all.FirstOrDefault(a => a.Id == id);
    }

    public async Task<IReadOnlyList<AiAgent>> ListAsync(Guid? teamId = null, bool onlyEnabled = false, CancellationToken ct = default)
    {
        var all = await LoadAllAsync(ct);

        // Without a team, all agents are returned; with one, agents that have no team are included
        // alongside that team's agents. Example: priorities 5, 5 and 1 with names B, A and C come
        // out as A, B, C.
        IEnumerable<AiAgent> query = teamId is null ? all : all.Where(a => a.TeamId == null || a.TeamId == teamId);

        if (onlyEnabled)
            query = query.Where(a => a.IsEnabled);

        return query.OrderByDescending(a => a.Priority).ThenBy(a => a.Name).ToList();
    }

    public async Task SaveAsync(AiAgent agent, CancellationToken ct = default)
    {
        await _gate.WaitAsync(ct);
        try
        {
            var file = LoadFile();

            // Replaces an existing entry in place, keeping its position in the file; otherwise
            // appends the agent.
            var existingIndex = file.Agents.FindIndex(a => a.Id == agent.Id);
            if (existingIndex >= 0)
                file.Agents[existingIndex] = agent;
            else
                file.Agents.Add(agent);

            await WriteAsync(file, ct);
            _logger.LogDebug("JsonAgentStore: Agent {AgentId} ({Name}) gespeichert, IsEnabled={IsEnabled}", agent.Id, agent.Name, agent.IsEnabled);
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
            var file = LoadFile();
            // Removes every entry with that Id; the file is rewritten even when none matched.
            file.Agents.RemoveAll(a => a.Id == id);
            await WriteAsync(file, ct);
            _logger.LogDebug("JsonAgentStore: Agent {AgentId} gelöscht ({Total} Agenten verbleiben)", id, file.Agents.Count);
        }
        finally
        {
            _gate.Release();
        }
    }

    private async Task<IReadOnlyList<AiAgent>> LoadAllAsync(CancellationToken ct)
    {
        await _gate.WaitAsync(ct);
        try
        {
            var sw = Stopwatch.StartNew();
            var file = LoadFile();
            _logger.LogDebug("JsonAgentStore: {Count} Agenten geladen ({Ms} ms)",
                file.Agents.Count, sw.ElapsedMilliseconds);
            return file.Agents;
        }
        finally
        {
            _gate.Release();
        }
    }

    /// <summary>
    /// The caller must hold the gate. A missing file or a JSON null yields an empty store.
    /// </summary>
    private AgentStoreFile LoadFile()
    {
        if (!File.Exists(_filePath))
            return new AgentStoreFile();

        var json = File.ReadAllText(_filePath);
        return JsonSerializer.Deserialize<AgentStoreFile>(json, AgentStoreFile.JsonOptions) ?? new AgentStoreFile();
    }

    private async Task WriteAsync(AgentStoreFile file, CancellationToken ct)
    {
        var json = JsonSerializer.Serialize(file, AgentStoreFile.JsonOptions);
        var dir  = Path.GetDirectoryName(_filePath)!;
        // The temp file sits in the target directory so that Replace and Move stay on one volume;
        // Replace needs an existing target, hence the branch.
        var tmp  = Path.Combine(dir, $"agents_{Guid.NewGuid():N}.tmp");
        await File.WriteAllTextAsync(tmp, json, ct);
        if (File.Exists(_filePath))
            File.Replace(tmp, _filePath, destinationBackupFileName: null);
        else
            File.Move(tmp, _filePath);
    }
}
