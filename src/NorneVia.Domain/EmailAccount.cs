/*
 * Settings for one IMAP mailbox: server, login and folder, with an enabled flag that the store's
 * list can filter on.
 */
namespace NorneVia.Domain;

/// <summary>A team's IMAP mailbox.</summary>
public sealed class EmailAccount
{
    public Guid Id { get; init; } = Guid.NewGuid();
    public Guid? TeamId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string Host { get; set; } = string.Empty;
    /// <summary>
    /// 993 is the standard port for IMAP over TLS.
    /// </summary>
    public int Port { get; set; } = 993;
    public string Username { get; set; } = string.Empty;
    public string? Password { get; set; }
    public string DefaultFolder { get; set; } = "INBOX";
    public bool IsEnabled { get; set; } = true;
    public DateTimeOffset CreatedAt { get; init; } = DateTimeOffset.UtcNow;
}
