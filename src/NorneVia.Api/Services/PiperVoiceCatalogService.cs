/*
 * Provides the list of downloadable Piper voices and memoizes the parsed list in memory. The
 * manifest comes from a cache file beside the voices directory, or from a download when that file
 * is missing or unreadable. GetCatalogAsync and RefreshAsync serialize their work through one
 * semaphore. When a download is needed, both go through RefreshInternalAsync, which saves the raw
 * manifest and replaces the in-memory list. ParseManifest turns each usable manifest entry into a
 * PiperVoiceInfo, and FindAsync looks voices up by id on top of the catalog.
 */
using System.Net.Http;
using System.Text.Json;
using NorneVia.Domain;

namespace NorneVia.Api.Services;

/// <summary>
/// Liest den Stimmenkatalog (Piper-Voices, voices.json) — entweder von einer
/// lokal gecachten Datei oder live vom Hugging-Face-Manifest. Pro Stimme werden
/// die .onnx- und .onnx.json-Downloadaddressen abgeleitet.
/// </summary>
public sealed class PiperVoiceCatalogService
{
    private const string ManifestUrl =
        "https://huggingface.co/rhasspy/piper-voices/resolve/main/voices.json";

    /// <summary>
    /// File names from the manifest's files object are appended to this directly, so it must end
    /// with a slash.
    /// </summary>
    private const string BaseUrl = "https://huggingface.co/rhasspy/piper-voices/resolve/main/";

    private readonly string _cacheFilePath;
    private readonly ILogger<PiperVoiceCatalogService> _logger;
    /// <summary>
    /// Parsed catalog shared by all callers; it is null until the first successful load and is
    /// replaced as a whole on refresh.
    /// </summary>
    private IReadOnlyList<PiperVoiceInfo>? _cached;
    /// <summary>
    /// Single-entry gate so that only one load or refresh runs at a time.
    /// </summary>
    private readonly SemaphoreSlim _gate = new(1, 1);

    public PiperVoiceCatalogService(PiperManagerOptions options, ILogger<PiperVoiceCatalogService> logger)
    {
        // The manifest sits in the parent of the voices directory: for voices at data/voices the
        // path is data/voices/../piper-voices-manifest.json.
        _cacheFilePath = Path.Combine(options.VoicesDirectory, "..", "piper-voices-manifest.json");
        _logger = logger;
    }

    /// <summary>
    /// Gibt den Katalog zurück. Liegt eine zwischengespeicherte Manifestdatei vor,
    /// wird diese genutzt, andernfalls einmalig heruntergeladen.
    /// </summary>
    public async Task<IReadOnlyList<PiperVoiceInfo>> GetCatalogAsync(CancellationToken ct = default)
    {
        // Fast path without the lock. The check is repeated after acquiring it because another
        // caller may have filled the cache while this one waited.
        if (_cached is not null) return _cached;

        // This is awaited before the try, so the finally releases only a semaphore this call
        // actually holds; cancellation while waiting throws without releasing.
        await _gate.WaitAsync(ct);
        try
        {
            if (_cached is not null) return _cached;

            // Any read or parse failure of the cached file, such as malformed JSON, falls through
            // to a fresh download instead of failing the call.
            if (File.Exists(_cacheFilePath))
            {
                try
                {
                    var json = await File.ReadAllTextAsync(_cacheFilePath, ct);
                    // A file holding an empty object yields an empty list, which is still cached
                    // and returned from then on.
                    _cached = ParseManifest(json);
                    return _cached;
                }
                catch (Exception ex)
                {
                    _logger.LogWarning(ex, "Lokal gecachtes Piper-Manifest konnte nicht gelesen werden, lade neu");
                }
            }

            return await RefreshInternalAsync(ct);
        }
        finally
        {
            _gate.Release();
        }
    }

    /// <summary>
    /// Erzwingt ein Neuladen des Manifests vom Hugging Face.
    /// </summary>
    public async Task<IReadOnlyList<PiperVoiceInfo>> RefreshAsync(CancellationToken ct = default)
    {
        // Unlike GetCatalogAsync, this ignores both the memory and file caches and always
        // downloads.
        await _gate.WaitAsync(ct);
        try
        {
            return await RefreshInternalAsync(ct);
        }
        finally
        {
            _gate.Release();
        }
    }

    /// <summary>
    /// Sucht eine bestimmte Stimme per Id.
    /// </summary>
    public async Task<PiperVoiceInfo?> FindAsync(string id, CancellationToken ct = default)
    {
        var all = await GetCatalogAsync(ct);
        // Exact, case-sensitive match on the manifest key; returns null when no voice has that id.
        return all.FirstOrDefault(v => v.Id == id);
    }

    private async Task<IReadOnlyList<PiperVoiceInfo>> RefreshInternalAsync(CancellationToken ct)
    {
        // A new client is created for each refresh, with a two-minute timeout. A timeout or HTTP
        // error propagates and leaves the previously cached list in place.
        using var http = new HttpClient { Timeout = TimeSpan.FromMinutes(2) };
        var json = await http.GetStringAsync(ManifestUrl, ct);
        // The raw body is written to disk before parsing, so the cache file holds the last
        // downloaded manifest.
        Directory.CreateDirectory(Path.GetDirectoryName(_cacheFilePath)!);
        await File.WriteAllTextAsync(_cacheFilePath, json, ct);
        _cached = ParseManifest(json);
        _logger.LogInformation("Piper-Stimmenkatalog aktualisiert: {Count} Stimmen", _cached.Count);
        return _cached;
    }

    /// <summary>
    /// Parst das voices.json-Manifest. Struktur:
    /// {
    ///   "&lt;id&gt;": {
    ///     "language": { "code", "name_english", ... },
    ///     "quality": "high",
    ///     "num_speakers": 1,
    ///     "files": {
    ///       "&lt;modelname&gt;.onnx":      { "size_bytes": 123 },
    ///       "&lt;modelname&gt;.onnx.json": { ... }
    ///     }
    ///   }
    /// }
    /// </summary>
    private static IReadOnlyList<PiperVoiceInfo> ParseManifest(string json)
    {
        using var doc = JsonDocument.Parse(json);
        var list = new List<PiperVoiceInfo>();

        foreach (var entry in doc.RootElement.EnumerateObject())
        {
            try
            {
                var voiceValue = entry.Value;
                var id = entry.Name;

                string language = "";
                string languageName = "";
                if (voiceValue.TryGetProperty("language", out var langEl))
                {
                    if (langEl.TryGetProperty("code", out var code))
                        language = code.GetString() ?? "";
                    // The readable name defaults to the code, so a voice without name_english
                    // shows its code; without a language object, both stay empty.
                    languageName = language;
                    if (langEl.TryGetProperty("name_english", out var engName))
                        languageName = engName.GetString() ?? language;
                }

                string quality = voiceValue.TryGetProperty("quality", out var q) ? q.GetString() ?? "" : "";
                // A missing name falls back to the manifest key.
                string voiceName = voiceValue.TryGetProperty("name", out var n) ? n.GetString() ?? id : id;
                // GetInt32 throws on a non-numeric value; the catch below then drops only this
                // voice.
                int speakers = voiceValue.TryGetProperty("num_speakers", out var sp) ? sp.GetInt32() : 1;

                string? onnxFile = null;
                string? onnxJsonFile = null;
                long sizeBytes = 0;
                if (voiceValue.TryGetProperty("files", out var files))
                {
                    // If several files match a suffix, later ones overwrite earlier ones, and
                    // sizeBytes is set only from a .onnx entry that has size_bytes.
                    foreach (var file in files.EnumerateObject())
                    {
                        var fileName = file.Name;
                        // The suffixes do not overlap: a ".onnx.json" name does not end in ".onnx".
                        if (fileName.EndsWith(".onnx.json", StringComparison.OrdinalIgnoreCase))
                            onnxJsonFile = fileName;
                        else if (fileName.EndsWith(".onnx", StringComparison.OrdinalIgnoreCase))
                        {
                            onnxFile = fileName;
                            if (file.Value.TryGetProperty("size_bytes", out var size))
                                sizeBytes = size.GetInt64();
                        }
                    }
                }

                if (onnxFile is null || onnxJsonFile is null)
                {
                    continue; // Unvollständige Stimme überspringen
                }

                // Example: code de_DE, name_english German, name thorsten and quality high give
                // the display name "German – thorsten (high)".
                list.Add(new PiperVoiceInfo(
                    Id: id,
                    DisplayName: $"{languageName} – {voiceName} ({quality})",
                    Language: language,
                    SizeBytes: sizeBytes,
                    OnnxUrl: BaseUrl + onnxFile,
                    OnnxJsonUrl: BaseUrl + onnxJsonFile,
                    NumSpeakers: speakers));
            }
            catch
            {
                // Einzelne problematische Stimme überspringen
            }
        }

        // Sorted by language code, then display name, using the default string comparer; voices
        // with an empty language come first.
        return list.OrderBy(v => v.Language).ThenBy(v => v.DisplayName).ToList();
    }
}
