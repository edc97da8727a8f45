/*
 * Keeps team chat conversations as one JSON array in a single file and parses the whole file again
 * on every call, with no in-memory copy. Reads go through LoadAllAsync, while SaveAsync and
 * DeleteAsync read, change and rewrite the full list. All of them hold the same one-slot
 * semaphore, and each write goes to a temp file that then takes the target's place.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.Extensions.Logging;
using NorneVia.Core;
using NorneVia.Domain;

namespace NorneVia.Orchestrator;

/// <summary>
/// Persistenter Team-Chat-Speicher als JSON-Datei (atomar via temp-file replace)
/// — gleiche Mechanik wie <see cref="JsonUserStore"/>.
/// </summary>
public sealed class JsonTeamChatStore : ITeamChatStore
{
    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        WriteIndented = true,
        Converters = { new JsonStringEnumConverter() }
    };

    private readonly string _filePath;
    private readonly ILogger<JsonTeamChatStore> _logger;
    /// <summary>
    /// Has one slot, so every file access through this instance runs strictly one after another.
    /// </summary>
    private readonly SemaphoreSlim _gate = new(1, 1);

    public JsonTeamChatStore(TeamChatStoreOptions options, ILogger<JsonTeamChatStore> logger)
    {
        // A relative path resolves against the current working directory. Creating the parent up
        // front lets WriteAsync later put its temp file beside the target.
        _filePath = Path.GetFullPath(options.FilePath);
        Directory.CreateDirectory(Path.GetDirectoryName(_filePath)!);
        _logger = logger;
    }

    public async Task<TeamChatConversation?> GetAsync(Guid id, CancellationToken ct = default)
    {
        var all = await LoadAllAsync(ct);
        return all.FirstOrDefault(c => c.Id == id);
    }

    public async Task<IReadOnlyList<TeamChatConversation>> ListForUserAsync(Guid userId, CancellationToken ct = default)
    {
        // Keeps only conversations that list the user as a participant, with the most recently
        // updated first. Each call returns freshly deserialized objects, so changes to them reach
        // the file only through SaveAsync.
        var all = await LoadAllAsync(ct);
        return all
            .Where(c => c.ParticipantUserIds.Contains(userId))
            .OrderByDescending(c => c.UpdatedAt)
            .ToList();
    }

    public async Task SaveAsync(TeamChatConversation conversation, CancellationToken ct = default)
    {
        await _gate.WaitAsync(ct);
        try
        {
            // Calls LoadCore directly because the gate is already held and SemaphoreSlim is not
            // reentrant, so calling LoadAllAsync here would wait on itself forever.
            var conversations = LoadCore();
            var index = conversations.FindIndex(c => c.Id == conversation.Id);
            // Upserts by Id. With A and B stored, saving a changed B replaces it in place and the
            // count stays 2; saving a new C appends it and the count becomes 3.
            if (index >= 0) conversations[index] = conversation;
            else conversations.Add(conversation);
            await WriteAsync(conversations, ct);
            _logger.LogDebug(
                "JsonTeamChatStore: Unterhaltung {Id} gespeichert ({Total} insgesamt)",
                conversation.Id, conversations.Count);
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
            var conversations = LoadCore();
            // An unknown id removes nothing, and the unchanged list is still rewritten.
            conversations.RemoveAll(c => c.Id == id);
            await WriteAsync(conversations, ct);
            _logger.LogDebug(
                "JsonTeamChatStore: Unterhaltung {Id} gelöscht ({Total} verbleiben)",
                id, conversations.Count);
        }
        finally
        {
            _gate.Release();
        }
    }

    public async Task<IReadOnlyList<TeamChatConversation>> ListAllAsync(CancellationToken ct = default)
        => await LoadAllAsync(ct);

    private async Task<List<TeamChatConversation>> LoadAllAsync(CancellationToken ct)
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
    /// Callers must already hold _gate. A missing file counts as no conversations, and a file
    /// holding the JSON literal null also yields an empty list.
    /// </summary>
    private List<TeamChatConversation> LoadCore()
    {
        if (!File.Exists(_filePath))
            return new List<TeamChatConversation>();
        var json = File.ReadAllText(_filePath);
        return JsonSerializer.Deserialize<List<TeamChatConversation>>(json, JsonOptions)
               ?? new List<TeamChatConversation>();
    }

    private async Task WriteAsync(List<TeamChatConversation> conversations, CancellationToken ct)
    {
        var json = JsonSerializer.Serialize(conversations, JsonOptions);
        var dir = Path.GetDirectoryName(_filePath)!;
        // A fresh GUID per write keeps temp names distinct. Using the same directory keeps the
        // temp file on the target's volume, as File.Replace needs.
        var tmp = Path.Combine(dir, $"teamchats_{Guid.NewGuid():N}.tmp");
        await File.WriteAllTextAsync(tmp, json, ct);
        if (File.Exists(_filePath)) File.Replace(tmp, _filePath, destinationBackupFileName: null);
        else File.Move(tmp, _filePath);
    }
}
