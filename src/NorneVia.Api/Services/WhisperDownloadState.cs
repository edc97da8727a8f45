/*
 * Names the states a Whisper download can report; unlike Piper's, it has no extraction state.
 */
namespace NorneVia.Api.Services;

public enum WhisperDownloadState
{
    Downloading,
    Completed,
    Failed
}
