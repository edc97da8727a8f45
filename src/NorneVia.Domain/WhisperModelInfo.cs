/*
 * Describes a downloadable model file and turns its byte count into a decimal megabyte or gigabyte
 * label.
 */
namespace NorneVia.Domain;

public sealed record WhisperModelInfo(
    string Id,
    string DisplayName,
    string FileName,
    long SizeBytes,
    string DownloadUrl,
    string Language)
{
    public string DisplaySize
    {
        get
        {
            // Uses decimal units, so 950,000,000 bytes shows as "950 MB" and 1,500,000,000 bytes
            // as "1.5 GB".
            if (SizeBytes < 1_000_000_000L)
                return $"{SizeBytes / 1_000_000.0:0} MB";
            return $"{SizeBytes / 1_000_000_000.0:0.#} GB";
        }
    }
}
