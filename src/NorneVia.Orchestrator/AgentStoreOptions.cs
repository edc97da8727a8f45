/*
 * Plain settings holders: file locations for three JSON-backed stores and SMTP sending details,
 * each with a default value.
 */
namespace NorneVia.Orchestrator;

public sealed class AgentStoreOptions
{
    /// <summary>
    /// Must be set before the store is built, because JsonAgentStore passes it to Path.GetFullPath,
    /// which rejects an empty path.
    /// </summary>
    public string FilePath { get; set; } = string.Empty;
}

public sealed class ChatConversationStoreOptions
{
    public string FilePath { get; set; } = string.Empty;
}

public sealed class EmailOptions
{
    public string  SmtpHost    { get; set; } = string.Empty;
    public int     SmtpPort    { get; set; } = 587;
    public string? Username    { get; set; }
    public string? Password    { get; set; }
    public string  FromAddress { get; set; } = string.Empty;
    public string  DisplayName { get; set; } = "Galroria";
    public bool    UseSsl      { get; set; } = true;
}

public sealed class EmailTemplateStoreOptions
{
    public string FilePath { get; set; } = string.Empty;
}
