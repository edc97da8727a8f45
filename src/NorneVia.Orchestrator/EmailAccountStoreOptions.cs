/*
 * Holds the file location for an email account store.
 */
namespace NorneVia.Orchestrator;

public sealed class EmailAccountStoreOptions
{
    public string FilePath { get; set; } = string.Empty;
}
