/*
 * Holds the storage and uploads directory settings; both stay empty strings until configured.
 */
using System.Text.Json;
using Microsoft.Extensions.Logging;
using NorneVia.Core;
using NorneVia.Domain;

namespace NorneVia.Orchestrator;

public sealed class TaskRunStoreOptions
{
    public string StorageDirectory { get; set; } = string.Empty;
    public string UploadsDirectory { get; set; } = string.Empty;
}
