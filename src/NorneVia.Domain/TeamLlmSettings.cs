/*
 * Optional per-team LLM provider settings, where every field may be null.
 */
namespace NorneVia.Domain;

public sealed class TeamLlmSettings
{
    public string? DefaultProviderKind { get; set; }
    public string? Mode { get; set; }
    public string? Model { get; set; }
    public string? BaseUrl { get; set; }
    public string? ApiKey { get; set; }
}
