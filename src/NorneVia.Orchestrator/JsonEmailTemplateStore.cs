/*
 * Stores email templates as one JSON array in a single file that every call reads in full. A
 * single-permit gate guards each load and each load-change-write sequence, so within this instance
 * a save or delete never loses another's change. Lookups and lists run on the freshly loaded list
 * after the gate is released.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.Extensions.Logging;
using NorneVia.Core;
using NorneVia.Domain;

namespace NorneVia.Orchestrator;

/// <summary>
/// Datei-Persistenz für <see cref="IEmailTemplateStore"/>: genau eine JSON-Datei.
/// Lesen und Schreiben unter Sperre, Schreiben mit atomarem Austausch (entsprechend
/// <see cref="JsonMonitorStore"/>).
/// </summary>
public sealed class JsonEmailTemplateStore : IEmailTemplateStore
{
    /// <summary>
    /// Enum values are written to the file by name and read back by name.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        WriteIndented = true,
        Converters = { new JsonStringEnumConverter() }
    };

    private readonly string _filePath;
    private readonly ILogger<JsonEmailTemplateStore> _logger;
    private readonly SemaphoreSlim _gate = new(1, 1);

    public JsonEmailTemplateStore(EmailTemplateStoreOptions options,
        ILogger<JsonEmailTemplateStore> logger)
    {
        // The full path is resolved once, so later changes to the current directory do not move
        // the file; CreateDirectory does nothing if the folder already exists.
        _filePath = Path.GetFullPath(options.FilePath);
        Directory.CreateDirectory(Path.GetDirectoryName(_filePath)!);
        _logger = logger;
    }

    public async Task<EmailTemplate?> GetAsync(Guid id, CancellationToken ct = default)
    {
        var all = await LoadAllAsync(ct);
        return all.FirstOrDefault(t => t.Id == id);
    }

    public async Task<IReadOnlyList<EmailTemplate>> ListAsync(Guid? teamId = null,
        bool onlyEnabled = false, CancellationToken ct = default)
    {
        var all = await LoadAllAsync(ct);
        IEnumerable<EmailTemplate> query = all;
        if (teamId is not null) query = query.Where(t => t.TeamId == teamId);
        if (onlyEnabled) query = query.Where(t => t.IsEnabled);
        // Ordering uses the default string comparison on Name, and templates with equal names keep
        // their file order because OrderBy is stable.
        return query.OrderBy(t => t.Name).ToList();
    }

    public async Task SaveAsync(EmailTemplate template, CancellationToken ct = default)
    {
        await _gate.WaitAsync(ct);
        try
        {
            var list = LoadCore();
            // Matching by Id replaces the first entry with that Id; the whole list is then
            // serialized again, not just the changed entry.
            var idx = list.FindIndex(t => t.Id == template.Id);
            if (idx >= 0) list[idx] = template;
            else list.Add(template);
            await WriteAsync(list, ct);
            _logger.LogDebug(
                "JsonEmailTemplateStore: Textbaustein {TemplateId} ({Name}) gespeichert, IsEnabled={IsEnabled}",
                template.Id, template.Name, template.IsEnabled);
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
            list.RemoveAll(t => t.Id == id);
            await WriteAsync(list, ct);
            _logger.LogDebug("JsonEmailTemplateStore: Textbaustein {TemplateId} gelöscht ({Total} verbleiben)", id, list.Count);
        }
        finally
        {
            _gate.Release();
        }
    }

    private async Task<IReadOnlyList<EmailTemplate>> LoadAllAsync(CancellationToken ct)
    {
        await _gate.WaitAsync(ct);
        try
        {
            // The returned list is a new object from deserialization, so callers may filter it
            // without affecting what other calls see.
            return LoadCore();
        }
        finally
        {
            _gate.Release();
        }
    }

    private List<EmailTemplate> LoadCore()
    {
        if (!File.Exists(_filePath)) return [];
        var json = File.ReadAllText(_filePath);
        return JsonSerializer.Deserialize<List<EmailTemplate>>(json, JsonOptions) ?? [];
    }

    private async Task WriteAsync(List<EmailTemplate> list, CancellationToken ct)
    {
        var json = JsonSerializer.Serialize(list, JsonOptions);
        var dir = Path.GetDirectoryName(_filePath)!;
        // The temp name carries a fresh GUID in N format (32 hex digits, no dashes), so separate
        // writes never share a temp file; keeping it in the target's directory keeps the replace
        // on one volume.
        var tmp = Path.Combine(dir, $"emailtemplates_{Guid.NewGuid():N}.tmp");
        await File.WriteAllTextAsync(tmp, json, ct);
        if (File.Exists(_filePath))
            File.Replace(tmp, _filePath, null);
        else
            File.Move(tmp, _filePath);
    }
}
