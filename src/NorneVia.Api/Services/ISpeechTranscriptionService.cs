namespace NorneVia.Api.Services
{
    /// <summary>
    /// Turns recorded speech into text; teamId and overrideOptions can change the Whisper settings
    /// used for the call.
    /// </summary>
    public interface ISpeechTranscriptionService
    {
        /// <summary>
        /// Transcribe 16k mono WAV audio to text using the configured Whisper model.
        /// </summary>
        Task<string> TranscribeAsync(Stream wavAudio, Guid? teamId, WhisperTranscriptionOptions? overrideOptions = null, CancellationToken ct = default);
    }
}
