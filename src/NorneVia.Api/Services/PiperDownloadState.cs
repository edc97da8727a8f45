/*
 * Names the states a Piper download can report, including a separate Extracting state.
 */
namespace NorneVia.Api.Services;

public enum PiperDownloadState
{
    Downloading,
    Extracting,
    Completed,
    Failed
}
