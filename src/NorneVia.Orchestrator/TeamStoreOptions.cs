/*
 * Holds a single file path setting, empty until configured.
 */
using System.Text.Json;
using NorneVia.Core;
using NorneVia.Domain;

namespace NorneVia.Orchestrator;

public sealed class TeamStoreOptions
{
    public string FilePath { get; set; } = string.Empty;
}
