namespace NorneVia.Orchestrator;

/// <summary>
/// Location of the note item file; defaults to an empty string.
/// </summary>
public sealed class NoteItemStoreOptions
{
    public string FilePath { get; set; } = string.Empty;
}
