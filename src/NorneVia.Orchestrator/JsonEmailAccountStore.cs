/*
 * Stores email accounts as one JSON array in a single file and reads the whole file again on every
 * call instead of caching it. Reads hold the gate only while loading, then filter and sort the
 * returned list outside it. SaveAsync and DeleteAsync hold the gate across load, change and write,
 * so writes in this instance never interleave, and WriteAsync puts each new version in place
 * through a temporary file.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.Extensions.Logging;
using NorneVia.Core;
using NorneVia.Domain;

namespace NorneVia.Orchestrator;

/// <summary>
/// Datei-Persistenz für <see cref="IEmailAccountStore"/>: genau eine JSON-Datei.
/// Lesen und Schreiben unter Sperre, Schreiben mit atomarem Austausch (entsprechend
/// <see cref="JsonMonitorStore"/>).
/// </summary>
public sealed class JsonEmailAccountStore : IEmailAccountStore
{
    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        WriteIndented = true,
        Converters = { new JsonStringEnumConverter() }
    };

    private readonly string _filePath;
    private readonly ILogger<JsonEmailAccountStore> _logger;
    /// <summary>
    /// This gate has one permit and is not reentrant, so code that already holds it must call
    /// LoadCore, because calling LoadAllAsync there would wait on itself forever.
    /// </summary>
    private readonly SemaphoreSlim _gate = new(1, 1);

    public JsonEmailAccountStore(EmailAccountStoreOptions options,
        ILogger<JsonEmailAccountStore> logger)
    {
        _filePath = Path.GetFullPath(options.FilePath);
        Directory.CreateDirectory(Path.GetDirectoryName(_filePath)!);
        _logger = logger;
    }

    public async Task<EmailAccount?> GetAsync(Guid id, CancellationToken ct = default)
    {
        var all = await LoadAllAsync(ct);
        return all.FirstOrDefault(a => a.Id == id);
    }

    public async Task<IReadOnlyList<EmailAccount>> ListAsync(Guid? teamId = null,
        bool onlyEnabled = false, CancellationToken ct = default)
    {
        var all = await LoadAllAsync(ct);
        IEnumerable<EmailAccount> query = all;
        if (teamId is not null) query = query.Where(a => a.TeamId == teamId);
        if (onlyEnabled) query = query.Where(a => a.IsEnabled);
        // The filters combine. With teamId null and onlyEnabled true, the result is every enabled
        // account of all teams, ordered by Name.
        return query.OrderBy(a => a.Name).ToList();
    }

    public async Task SaveAsync(EmailAccount account, CancellationToken ct = default)
    {
        await _gate.WaitAsync(ct);
        try
        {
            var list = LoadCore();
            // Upsert by Id: a match is replaced at its index, so file order stays the same;
            // otherwise the account is appended.
            var idx = list.FindIndex(a => a.Id == account.Id);
            if (idx >= 0) list[idx] = account;
            else list.Add(account);
            await WriteAsync(list, ct);
            _logger.LogDebug(
                "JsonEmailAccountStore: Postfach {AccountId} ({Name}) gespeichert, IsEnabled={IsEnabled}",
                account.Id, account.Name, account.IsEnabled);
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
            // An unknown id removes nothing, yet the unchanged list is still written back.
            list.RemoveAll(a => a.Id == id);
            await WriteAsync(list, ct);
            _logger.LogDebug("JsonEmailAccountStore: Postfach {AccountId} gelöscht ({Total} verbleiben)", id, list.Count);
        }
        finally
        {
            _gate.Release();
        }
    }

    private async Task<IReadOnlyList<EmailAccount>> LoadAllAsync(CancellationToken ct)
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

    private List<EmailAccount> LoadCore()
    {
        // A missing file counts as empty, so the first SaveAsync creates it; a file holding the
        // JSON literal null also yields an empty list.
        if (!File.Exists(_filePath)) return [];
        var json = File.ReadAllText(_filePath);
        return JsonSerializer.Deserialize<List<EmailAccount>>(json, JsonOptions) ?? [];
    }

    private async Task WriteAsync(List<EmailAccount> list, CancellationToken ct)
    {
        var json = JsonSerializer.Serialize(list, JsonOptions);
        var dir = Path.GetDirectoryName(_filePath)!;
        var tmp = Path.Combine(dir, $"emailaccounts_{Guid.NewGuid():N}.tmp");
        await File.WriteAllTextAsync(tmp, json, ct);
        // File.Replace needs an existing target, so the very first write moves the temp file into
        // place instead.
        if (File.Exists(_filePath))
            File.Replace(tmp, _filePath, null);
        else
            File.Move(tmp, _filePath);
    }
}
