/*
 * Stores user accounts as one JSON array in a single file, parsed in full on every lookup and
 * rewritten in full on every change. Lookups go through LoadAllAsync, which times each load.
 * SaveAsync and DeleteAsync reread the file under the same one-slot semaphore, and SaveAsync
 * rejects a username or email already held by another user before writing. Each new array goes to
 * a temp file that then replaces the target.
 */
using System.Diagnostics;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.Extensions.Logging;
using NorneVia.Core;
using NorneVia.Domain;

namespace NorneVia.Orchestrator;

/// <summary>
/// Persistenter Nutzer-Speicher als JSON-Datei (atomar via temp-file replace).
/// </summary>
public sealed class JsonUserStore : IUserStore
{
    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        WriteIndented = true,
        // Enums werden als lesbare String-Namen gespeichert.
        Converters = { new JsonStringEnumConverter() }
    };

    private readonly string _filePath;
    private readonly ILogger<JsonUserStore> _logger;
    /// <summary>
    /// Holding this single slot across the read, the uniqueness checks and the write is what keeps
    /// those checks valid against other saves through this instance.
    /// </summary>
    private readonly SemaphoreSlim _gate = new(1, 1);

    public JsonUserStore(UserStoreOptions options, ILogger<JsonUserStore> logger)
    {
        _filePath = Path.GetFullPath(options.FilePath);
        Directory.CreateDirectory(Path.GetDirectoryName(_filePath)!);
        _logger = logger;
    }

    public async Task<User?> FindByUsernameAsync(string username, CancellationToken ct = default)
    {
        var all = await LoadAllAsync(ct);
        // Ignores case with ordinal rules, the same rule SaveAsync enforces, so asking for "ADMIN"
        // finds a stored "admin".
        return all.FirstOrDefault(u => string.Equals(u.Username, username, StringComparison.OrdinalIgnoreCase));
    }

    public async Task<User?> FindByEmailAsync(string email, CancellationToken ct = default)
    {
        var all = await LoadAllAsync(ct);
        return all.FirstOrDefault(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));
    }

    public async Task<User?> FindBySetupTokenAsync(string token, CancellationToken ct = default)
    {
        var all = await LoadAllAsync(ct);
        // Unlike username and email, the setup token must match exactly, including case.
        return all.FirstOrDefault(u => u.SetupToken == token);
    }

    public async Task<User?> GetAsync(Guid id, CancellationToken ct = default)
    {
        var all = await LoadAllAsync(ct);
        return all.FirstOrDefault(u => u.Id == id);
    }

    public async Task<IReadOnlyList<User>> ListAsync(CancellationToken ct = default)
        => await LoadAllAsync(ct);

    public async Task<bool> AnyAsync(CancellationToken ct = default)
    {
        var all = await LoadAllAsync(ct);
        return all.Count > 0;
    }

    public async Task SaveAsync(User user, CancellationToken ct = default)
    {
        await _gate.WaitAsync(ct);
        try
        {
            var users = LoadCore();
            // Every duplicate check below skips the record with the same Id, so a user can resave
            // their own record without clashing with it.
            var index = users.FindIndex(u => u.Id == user.Id);
            // Username- UND E-Mail-Eindeutigkeit unter derselben Sperre wie das
            // Speichern pruefen — zwischen einem Find* der Aufrufer und dem
            // folgenden Speichern kann dieselbe Identitaet bereits angelegt worden sein.
            if (users.Any(u => u.Id != user.Id && string.Equals(u.Username, user.Username, StringComparison.OrdinalIgnoreCase)))
                throw new DuplicateUserException(isUsername: true);
            // Runs only when the username is free, because the username check comes first.
            // Example: another user holds "admin" and also the same email; saving a new user as
            // "Admin" throws with isUsername true.
            if (users.Any(u => u.Id != user.Id && string.Equals(u.Email, user.Email, StringComparison.OrdinalIgnoreCase)))
                throw new DuplicateUserException(isUsername: false);
            // Nothing is written when a check throws, and the finally block still releases the
            // gate.
            if (index >= 0) users[index] = user;
            else users.Add(user);
            await WriteAsync(users, ct);
            _logger.LogDebug(
                "JsonUserStore: Nutzer {UserId} ({Username}) gespeichert ({Total} Nutzer insgesamt)",
                user.Id, user.Username, users.Count);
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
            var users = LoadCore();
            users.RemoveAll(u => u.Id == id);
            await WriteAsync(users, ct);
            _logger.LogDebug(
                "JsonUserStore: Nutzer {UserId} gelöscht ({Total} Nutzer verbleiben)",
                id, users.Count);
        }
        finally
        {
            _gate.Release();
        }
    }

    private async Task<IReadOnlyList<User>> LoadAllAsync(CancellationToken ct)
    {
        await _gate.WaitAsync(ct);
        try
        {
            // Timed after acquiring the gate, so the logged duration leaves out time spent
            // waiting.
            var sw = Stopwatch.StartNew();
            var users = LoadCore();
            _logger.LogDebug("JsonUserStore: {Count} Nutzer geladen ({Ms} ms)", users.Count, sw.ElapsedMilliseconds);
            return users;
        }
        finally
        {
            _gate.Release();
        }
    }

    private List<User> LoadCore()
    {
        // Requires _gate to be held. A missing file reads as no users, which AnyAsync reports as
        // false.
        if (!File.Exists(_filePath))
            return new List<User>();
        var json = File.ReadAllText(_filePath);
        return JsonSerializer.Deserialize<List<User>>(json, JsonOptions) ?? new List<User>();
    }

    private async Task WriteAsync(List<User> users, CancellationToken ct)
    {
        var json = JsonSerializer.Serialize(users, JsonOptions);
        var dir = Path.GetDirectoryName(_filePath)!;
        var tmp = Path.Combine(dir, $"users_{Guid.NewGuid():N}.tmp");
        await File.WriteAllTextAsync(tmp, json, ct);
        // The target is switched only after the temp file is fully written, and no backup is kept.
        // The first write moves the temp file into place instead.
        if (File.Exists(_filePath)) File.Replace(tmp, _filePath, destinationBackupFileName: null);
        else File.Move(tmp, _filePath);
    }
}
