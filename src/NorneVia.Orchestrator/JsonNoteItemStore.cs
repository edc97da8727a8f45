/*
 * Stores notes as one JSON array in a single file, listed per user or in full. Each query reloads
 * the file under the gate, while saves and deletes hold it across load, change and write, so
 * within this instance they run one after another. Unlike the other stores shown, these options
 * carry no enum converter, so any enum values are written as numbers.
 */
using System.Text.Json;
using Microsoft.Extensions.Logging;
using NorneVia.Core;
using NorneVia.Domain;

namespace NorneVia.Orchestrator;

/// <summary>
/// Datei-Persistenz für <see cref="INoteItemStore"/>: genau eine JSON-Datei.
/// Lesen und Schreiben unter Sperre, Schreiben mit atomarem Austausch (entsprechend
/// <see cref="JsonChatLogStore"/>).
/// </summary>
public sealed class JsonNoteItemStore : INoteItemStore
{
    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        WriteIndented = true
    };

    private readonly string _filePath;
    private readonly ILogger<JsonNoteItemStore> _logger;
    private readonly SemaphoreSlim _gate = new(1, 1);

    public JsonNoteItemStore(NoteItemStoreOptions options,
        ILogger<JsonNoteItemStore> logger)
    {
        _filePath = Path.GetFullPath(options.FilePath);
        Directory.CreateDirectory(Path.GetDirectoryName(_filePath)!);
        _logger = logger;
    }

    public async Task<NoteItem?> GetAsync(Guid id, CancellationToken ct = default)
    {
        var all = await LoadAllAsync(ct);
        return all.FirstOrDefault(n => n.Id == id);
    }

    public async Task<IReadOnlyList<NoteItem>> ListForUserAsync(Guid userId, CancellationToken ct = default)
    {
        var all = await LoadAllAsync(ct);
        // Only the user's notes are returned, most recently updated first.
        return all.Where(n => n.UserId == userId)
            .OrderByDescending(n => n.UpdatedAt)
            .ToList();
    }

    public async Task<IReadOnlyList<NoteItem>> ListAllAsync(CancellationToken ct = default)
    {
        // Notes come back in file order, which for new notes is insertion order because SaveAsync
        // appends them.
        return await LoadAllAsync(ct);
    }

    public async Task SaveAsync(NoteItem item, CancellationToken ct = default)
    {
        await _gate.WaitAsync(ct);
        try
        {
            var list = LoadCore();
            // An existing note keeps its position and is overwritten; a new Id is appended.
            var idx = list.FindIndex(n => n.Id == item.Id);
            if (idx >= 0)
                list[idx] = item;
            else
                list.Add(item);
            await WriteAsync(list, ct);
            _logger.LogDebug("JsonNoteItemStore: Notiz {NoteId} ({Title}) gespeichert", item.Id, item.Title);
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
            list.RemoveAll(n => n.Id == id);
            await WriteAsync(list, ct);
            // Total is the count after removal, so it equals the previous count when the id was
            // not found.
            _logger.LogDebug("JsonNoteItemStore: Notiz {NoteId} gelöscht ({Total} verbleiben)", id, list.Count);
        }
        finally
        {
            _gate.Release();
        }
    }

    private async Task<IReadOnlyList<NoteItem>> LoadAllAsync(CancellationToken ct)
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

    private List<NoteItem> LoadCore()
    {
        // A missing file means no notes yet, and a file holding the JSON literal null also gives
        // an empty list, while malformed JSON makes JsonSerializer throw.
        if (!File.Exists(_filePath)) return [];
        var json = File.ReadAllText(_filePath);
        return JsonSerializer.Deserialize<List<NoteItem>>(json, JsonOptions) ?? [];
    }

    private async Task WriteAsync(List<NoteItem> list, CancellationToken ct)
    {
        var json = JsonSerializer.Serialize(list, JsonOptions);
        var dir = Path.GetDirectoryName(_filePath)!;
        var tmp = Path.Combine(dir, $"noteitems_{Guid.NewGuid():N}.tmp");
        await File.WriteAllTextAsync(tmp, json, ct);
        // The very first write has no file to replace, so the temp file is moved into place; after
        // that, File.Replace swaps it in and keeps no backup file.
        if (File.Exists(_filePath))
            File.Replace(tmp, _filePath, null);
        else
            File.Move(tmp, _filePath);
    }
}
