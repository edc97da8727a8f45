/*
 * Keeps chat conversations as one JSON array in a single file, reread on every call and rewritten
 * whole on every change. One single-slot semaphore guards both loading and the load-change-write
 * cycle, so concurrent saves and deletes cannot lose each other's updates. Each read returns a
 * freshly deserialized list, so callers may change it without touching the stored data.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.Extensions.Logging;
using NorneVia.Core;
using NorneVia.Domain;

namespace NorneVia.Orchestrator;

public sealed class JsonChatConversationStore : IChatConversationStore
{
    /// <summary>
    /// Same settings as the agent store's file format: indented output, with enums stored as names.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
    {
        WriteIndented = true,
        Converters    = { new JsonStringEnumConverter() }
    };

    private readonly string _filePath;
    private readonly ILogger<JsonChatConversationStore> _logger;
    /// <summary>
    /// Not reentrant, which is why SaveAsync and DeleteAsync call LoadCore rather than
    /// LoadAllAsync.
    /// </summary>
    private readonly SemaphoreSlim _gate = new(1, 1);

    public JsonChatConversationStore(ChatConversationStoreOptions options, ILogger<JsonChatConversationStore> logger)
    {
        _filePath = Path.GetFullPath(options.FilePath);
        Directory.CreateDirectory(Path.GetDirectoryName(_filePath)!);
        _logger = logger;
    }

    public async Task<ChatConversation?> GetAsync(Guid id, CancellationToken ct = default)
    {
        var all = await LoadAllAsync(ct);
        return all.FirstOrDefault(c => c.Id == id);
    }

    /// <summary>
    /// RunId is compared as is, so a null runId matches only conversations that have no run, not
    /// all of them.
    /// </summary>
    public async Task<ChatConversation?> GetLatestAsync(Guid userId, Guid? runId, CancellationToken ct = default)
    {
        var all = await LoadAllAsync(ct);
        return all
            .Where(c => c.UserId == userId && c.RunId == runId)
            .OrderByDescending(c => c.UpdatedAt)
            .FirstOrDefault();
    }

    /// <summary>
    /// Returns at most take conversations for that user, most recently updated first; take 0 gives
    /// an empty list.
    /// </summary>
    public async Task<IReadOnlyList<ChatConversation>> ListAsync(Guid userId, int take = 30, CancellationToken ct = default)
    {
        var all = await LoadAllAsync(ct);
        return
        [
            .. all
            .Where(c => c.UserId == userId)
            .OrderByDescending(c => c.UpdatedAt)
            .Take(take),
        ];
    }

    public async Task SaveAsync(ChatConversation conversation, CancellationToken ct = default)
    {
        await _gate.WaitAsync(ct);
        try
        {
            var conversations = LoadCore();

            // Overwrites an existing conversation at its position; otherwise appends it at the
            // end.
            var existingIndex = conversations.FindIndex(c => c.Id == conversation.Id);
            if (existingIndex >= 0)
                conversations[existingIndex] = conversation;
            else
                conversations.Add(conversation);

            await WriteAsync(conversations, ct);
            _logger.LogDebug("JsonChatConversationStore: Konversation {Id} gespeichert ({Total} insgesamt)", conversation.Id, conversations.Count);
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
            // Deleting an unknown Id still rewrites the file unchanged.
            conversations.RemoveAll(c => c.Id == id);
            await WriteAsync(conversations, ct);
            _logger.LogDebug("JsonChatConversationStore: Konversation {Id} gelöscht ({Total} verbleiben)", id, conversations.Count);
        }
        finally
        {
            _gate.Release();
        }
    }

    public async Task<IReadOnlyList<ChatConversation>> ListAllAsync(CancellationToken ct = default)
        => await LoadAllAsync(ct);

    private async Task<List<ChatConversation>> LoadAllAsync(CancellationToken ct)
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
    /// The caller must hold the gate. A missing file or a file holding JSON null both give an empty
    /// list.
    /// </summary>
    private List<ChatConversation> LoadCore()
    {
        if (!File.Exists(_filePath))
            return new List<ChatConversation>();

        var json = File.ReadAllText(_filePath);
        return JsonSerializer.Deserialize<List<ChatConversation>>(json, JsonOptions) ?? new List<ChatConversation>();
    }

    private async Task WriteAsync(List<ChatConversation> conversations, CancellationToken ct)
    {
        var json = JsonSerializer.Serialize(conversations, JsonOptions);
        var dir  = Path.GetDirectoryName(_filePath)!;
        // The temp file is in the target directory so the swap stays on one volume; File.Replace
        // requires an existing target, so the first write uses File.Move instead.
        var tmp  = Path.Combine(dir, $"chatconversations_{Guid.NewGuid():N}.tmp");
        await File.WriteAllTextAsync(tmp, json, ct);
        if (File.Exists(_filePath))
            File.Replace(tmp, _filePath, destinationBackupFileName: null);
        else
            File.Move(tmp, _filePath);
    }
}
