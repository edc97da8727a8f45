/*
 * Holds a single file path setting, an empty string until configured.
 */
using System.Collections.Concurrent;
using System.Text.Json;
using NorneVia.Core;
using NorneVia.Domain;

namespace NorneVia.Orchestrator;

public sealed class TeamChatStoreOptions
{
    public string FilePath { get; set; } = string.Empty;
}
