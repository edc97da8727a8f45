/*
 * Defines the shape of the agent store's JSON file: optional LLM connection settings, a provider
 * map keyed by string, and the agent list, all serialized with one shared options instance.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using NorneVia.Core;
using NorneVia.Domain;

namespace NorneVia.Orchestrator;

/// <summary>JSON-Dateiformat des <see cref="JsonAgentStore"/>.</summary>
public sealed class AgentStoreFile
{
    /// <summary>
    /// Shared by reading and writing, so enums round-trip as their names rather than numbers.
    /// </summary>
    public static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
    {
        WriteIndented = true,
        Converters    = { new JsonStringEnumConverter() }
    };

    public AgentStoreLlmSettings?                          Llm                  { get; set; }
    public Dictionary<string, WorkflowAgentProvider>       WorkflowAgentProviders { get; set; } = new();
    public List<AiAgent>                                   Agents               { get; set; } = new();
}

public sealed class AgentStoreLlmSettings
{
    public string? Mode    { get; set; }
    public string? Model   { get; set; }
    public string? BaseUrl { get; set; }
    public string? ApiKey  { get; set; }
}
