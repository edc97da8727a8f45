namespace NorneVia.Api.Services;

/// <summary>A complete voice of the catalogue with the download addresses of its model and config.</summary>
public sealed record PiperVoiceInfo(
    string Id,
    string DisplayName,
    string Language,
    long SizeBytes,
    string OnnxUrl,
    string OnnxJsonUrl,
    int NumSpeakers);
