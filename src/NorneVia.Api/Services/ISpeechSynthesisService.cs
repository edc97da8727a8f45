namespace NorneVia.Api.Services
{
    /// <summary>
    /// Produces audio for a given text plus optional voice preferences.
    /// </summary>
    public interface ISpeechSynthesisService
    {
        /// <summary>
        /// Synthesize given text into audio bytes (WAV RIFF) using the resolved settings (global + optional team prefs).
        /// Caller decides final format presentation (e.g. data URL for streaming to browser).
        /// </summary>
        Task<byte[]> SynthesizeAsync(string text, Guid? teamId, PiperSynthesisOptions? overrideOptions = null, CancellationToken ct = default);
    }
}
