namespace NorneVia.Api.Services;

/// <summary>Per-call voice preferences for speech synthesis.</summary>
public sealed class PiperSynthesisOptions
{
}
