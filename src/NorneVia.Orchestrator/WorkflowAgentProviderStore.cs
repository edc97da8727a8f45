/*
 * Saves a provider API key into the agent store JSON file and copies it into the in-memory runtime
 * provider options. Each save reads the whole file, updates or creates the provider's entry, and
 * writes the result through a temporary file. It then updates the runtime dictionary, and all of
 * these steps run under one semaphore.
 */
using System.Text.Json;
using NorneVia.Core;

namespace NorneVia.Orchestrator;

public sealed class WorkflowAgentProviderStore
{
    private AgentStoreOptions _options;
    private WorkflowAgentProvidersOptions _runtimeOptions;
    /// <summary>
    /// Lets one save run at a time per instance, so two concurrent saves cannot both read the same
    /// file state and lose each other's change.
    /// </summary>
    private readonly SemaphoreSlim _gate;
    public WorkflowAgentProviderStore(AgentStoreOptions options, WorkflowAgentProvidersOptions runtimeOptions)
    {
        _options = options;
        _runtimeOptions = runtimeOptions;
        _gate = new SemaphoreSlim(1, 1);
    }

    public async Task SaveApiKeyAsync(string providerKind, string? apiKey, CancellationToken ct = default)
    {
        await _gate.WaitAsync(ct);
        try
        {
            var filePath = Path.GetFullPath(_options.FilePath);
            AgentStoreFile data;
            if (File.Exists(filePath))
            {
                var json = await File.ReadAllTextAsync(filePath, ct);
                // A file whose JSON deserializes to null starts from an empty store.
                data = JsonSerializer.Deserialize<AgentStoreFile>(json, AgentStoreFile.JsonOptions) ?? new AgentStoreFile();
            }
            else
            {
                data = new AgentStoreFile();
            }

            // Entries are keyed by providerKind, and a newly created entry takes that kind as its
            // name.
            if (!data.WorkflowAgentProviders.TryGetValue(providerKind, out var cfg))
            {
                cfg = new WorkflowAgentProvider { Name = providerKind };
                data.WorkflowAgentProviders[providerKind] = cfg;
            }

            // A null apiKey is stored as null on the entry; the entry itself is not removed.
            cfg.ApiKey = apiKey;

            Directory.CreateDirectory(Path.GetDirectoryName(filePath)!);
            var text = JsonSerializer.Serialize(data, AgentStoreFile.JsonOptions);
            // Writing a uniquely named temp file and then swapping it into place means the target
            // is replaced with a complete file rather than written piece by piece.
            var tmp = filePath + $".{Guid.NewGuid():N}.tmp";
            await File.WriteAllTextAsync(tmp, text, ct);
            if (File.Exists(filePath))
                File.Replace(tmp, filePath, destinationBackupFileName: null);
            else
                File.Move(tmp, filePath);

            // Sync runtime options so the service picks up the new key immediately (no restart needed).
            _runtimeOptions.Values[providerKind] = cfg;
        }
        finally
        {
            _gate.Release();
        }
    }
}
