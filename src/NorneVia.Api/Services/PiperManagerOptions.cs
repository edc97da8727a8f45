namespace NorneVia.Api.Services;

/// <summary>The voice catalogue's manifest is cached beside VoicesDirectory.</summary>
public sealed class PiperManagerOptions
{
    public string VoicesDirectory { get; set; } = string.Empty;
}
