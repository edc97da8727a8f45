namespace NorneVia.Api.Services;

/// <summary>Per-call Whisper settings for speech transcription.</summary>
public sealed class WhisperTranscriptionOptions
{
}
