/*
 * Builds and sends notification emails over SMTP with MailKit: password setup invitations, monitor
 * reports, replies with attachments, manual-step assignments, approval requests and workflow
 * cancellations. Each public method builds a MimeMessage from the configured sender and one
 * recipient. Its body comes from a private static HTML builder, except for the reply, which is
 * plain text. Each method then opens a new SmtpClient, connects, authenticates if configured,
 * sends and disconnects. No connection is kept between calls, and the only shared state is the
 * EmailOptions instance. Errors from connecting, authenticating or sending reach the caller
 * unchanged.
 */
using System.Net;
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;
using NorneVia.Core;

namespace NorneVia.Orchestrator;

public sealed class SmtpEmailService : IEmailService
{
    /// <summary>
    /// Source of every connection and sender setting used on each send: host, port, TLS flag,
    /// credentials, display name and from address.
    /// </summary>
    private readonly EmailOptions _options;

    public SmtpEmailService(EmailOptions options)
    {
        _options = options;
    }

    /// <summary>
    /// Sends the invitation to set a password. The recipient's display name is the username, and
    /// the setup link goes, HTML-encoded, into the button's href. The mail has a single HTML part
    /// and no plain-text alternative.
    /// </summary>
    public async Task SendPasswordSetupAsync(string toEmail, string username, string setupUrl, CancellationToken ct = default)
    {
        var message = new MimeMessage();
        // The configured display name and address form the From mailbox; every send method builds
        // the sender the same way.
        message.From.Add(new MailboxAddress(_options.DisplayName, _options.FromAddress));
        message.To.Add(new MailboxAddress(username, toEmail));
        message.Subject = "Galroria – Konto aktivieren";
        message.Body = new TextPart("html") { Text = BuildHtml(username, setupUrl) };

        using var client = new SmtpClient();
        // Port 465 always uses implicit TLS, whatever UseSsl says. On any other port, UseSsl true
        // selects STARTTLS and false means no encryption. For example, port 587 with UseSsl true
        // gives StartTls, port 25 with UseSsl false gives None, and port 465 with UseSsl false
        // still gives SslOnConnect.
        var secure = _options.SmtpPort == 465
            ? SecureSocketOptions.SslOnConnect
            : _options.UseSsl
                ? SecureSocketOptions.StartTls
                : SecureSocketOptions.None;

        await client.ConnectAsync(_options.SmtpHost, _options.SmtpPort, secure, ct);

        // Authentication is skipped when no username is configured, so a relay that accepts
        // unauthenticated mail works. A null password is sent as an empty string.
        if (!string.IsNullOrEmpty(_options.Username))
            await client.AuthenticateAsync(_options.Username, _options.Password ?? string.Empty, ct);

        await client.SendAsync(message, ct);
        // Passing true sends QUIT before the socket closes. The using declaration disposes the
        // client afterwards, including when an earlier await throws.
        await client.DisconnectAsync(true, ct);
    }

    /// <summary>
    /// Sends a monitor change report. The subject is used exactly as given. Only the monitor name
    /// and feed URL are HTML-encoded; htmlContent goes into the body as ready markup.
    /// </summary>
    public async Task SendReportAsync(string toEmail, string subject, string monitorName, string feedUrl, string htmlContent, CancellationToken ct = default)
    {
        var message = new MimeMessage();
        message.From.Add(new MailboxAddress(_options.DisplayName, _options.FromAddress));
        // MailboxAddress.Parse accepts a bare address or a "Name <address>" form and throws a
        // ParseException on text it cannot parse. A malformed recipient therefore fails before any
        // connection is opened.
        message.To.Add(MailboxAddress.Parse(toEmail));
        message.Subject = subject;
        message.Body = new TextPart("html") { Text = BuildReportHtml(monitorName, feedUrl, htmlContent) };

        using var client = new SmtpClient();
        var secure = _options.SmtpPort == 465
            ? SecureSocketOptions.SslOnConnect
            : _options.UseSsl
                ? SecureSocketOptions.StartTls
                : SecureSocketOptions.None;

        // Same TLS selection, optional login and QUIT-on-disconnect sequence as the invitation
        // mail.
        await client.ConnectAsync(_options.SmtpHost, _options.SmtpPort, secure, ct);

        if (!string.IsNullOrEmpty(_options.Username))
            await client.AuthenticateAsync(_options.Username, _options.Password ?? string.Empty, ct);

        await client.SendAsync(message, ct);
        await client.DisconnectAsync(true, ct);
    }

    /// <summary>
    /// Sends a plain-text reply that can be threaded to an earlier message and can carry
    /// attachments.
    /// </summary>
    public async Task SendReplyAsync(
        string toEmail,
        string subject,
        string body,
        string? inReplyToMessageId,
        IReadOnlyList<EmailAttachment>? attachments = null,
        CancellationToken ct = default)
    {
        var message = new MimeMessage();
        message.From.Add(new MailboxAddress(_options.DisplayName, _options.FromAddress));
        message.To.Add(MailboxAddress.Parse(toEmail));
        message.Subject = subject;

        // BodyBuilder produces a single text part when there are no attachments and a
        // multipart/mixed body when there are.
        var builder = new BodyBuilder { TextBody = body };
        // A null attachment list is treated as empty, so the reply is sent as text only.
        foreach (var attachment in attachments ?? [])
        {
            // Each attachment's MimeType string is parsed into a content type; a value
            // ContentType.Parse cannot read makes it throw before anything is sent.
            builder.Attachments.Add(attachment.FileName, attachment.Content, ContentType.Parse(attachment.MimeType));
        }

        message.Body = builder.ToMessageBody();

        // The threading headers are set only for a non-blank message id. In-Reply-To points at
        // that message and the id is appended to References, which lets mail clients group the
        // reply with the original. A null, empty or whitespace id leaves both headers unset.
        if (!string.IsNullOrWhiteSpace(inReplyToMessageId))
        {
            message.InReplyTo = inReplyToMessageId;
            message.References.Add(inReplyToMessageId);
        }

        using var client = new SmtpClient();
        var secure = _options.SmtpPort == 465
            ? SecureSocketOptions.SslOnConnect
            : _options.UseSsl
                ? SecureSocketOptions.StartTls
                : SecureSocketOptions.None;

        await client.ConnectAsync(_options.SmtpHost, _options.SmtpPort, secure, ct);

        if (!string.IsNullOrEmpty(_options.Username))
            await client.AuthenticateAsync(_options.Username, _options.Password ?? string.Empty, ct);

        await client.SendAsync(message, ct);
        await client.DisconnectAsync(true, ct);
    }

    /// <summary>
    /// Tells a user that a manual workflow step is waiting for them. The step label appears in
    /// quotes in the subject and, HTML-encoded, in the body.
    /// </summary>
    public async Task SendManualStepAssignedAsync(string toEmail, string username, string runPrompt, string stepLabel, string? runUrl, CancellationToken ct = default)
    {
        var message = new MimeMessage();
        message.From.Add(new MailboxAddress(_options.DisplayName, _options.FromAddress));
        message.To.Add(new MailboxAddress(username, toEmail));
        message.Subject = $"Galroria – Aktion erforderlich: „{stepLabel}“";
        message.Body = new TextPart("html") { Text = BuildManualStepAssignedHtml(username, runPrompt, stepLabel, runUrl) };

        using var client = new SmtpClient();
        var secure = _options.SmtpPort == 465
            ? SecureSocketOptions.SslOnConnect
            : _options.UseSsl
                ? SecureSocketOptions.StartTls
                : SecureSocketOptions.None;

        await client.ConnectAsync(_options.SmtpHost, _options.SmtpPort, secure, ct);

        if (!string.IsNullOrEmpty(_options.Username))
            await client.AuthenticateAsync(_options.Username, _options.Password ?? string.Empty, ct);

        await client.SendAsync(message, ct);
        await client.DisconnectAsync(true, ct);
    }

    /// <summary>
    /// Asks a user to approve a manual step that another user completed; completedByUsername is
    /// shown as the person who finished it.
    /// </summary>
    public async Task SendManualStepApprovalNeededAsync(string toEmail, string username, string runPrompt, string stepLabel, string completedByUsername, string? runUrl, CancellationToken ct = default)
    {
        var message = new MimeMessage();
        message.From.Add(new MailboxAddress(_options.DisplayName, _options.FromAddress));
        message.To.Add(new MailboxAddress(username, toEmail));
        message.Subject = $"Galroria – Freigabe erforderlich: „{stepLabel}“";
        message.Body = new TextPart("html") { Text = BuildManualStepApprovalNeededHtml(username, runPrompt, stepLabel, completedByUsername, runUrl) };

        using var client = new SmtpClient();
        var secure = _options.SmtpPort == 465
            ? SecureSocketOptions.SslOnConnect
            : _options.UseSsl
                ? SecureSocketOptions.StartTls
                : SecureSocketOptions.None;

        await client.ConnectAsync(_options.SmtpHost, _options.SmtpPort, secure, ct);

        if (!string.IsNullOrEmpty(_options.Username))
            await client.AuthenticateAsync(_options.Username, _options.Password ?? string.Empty, ct);

        await client.SendAsync(message, ct);
        await client.DisconnectAsync(true, ct);
    }

    /// <summary>
    /// Tells the recipient that a workflow run was cancelled, naming who cancelled it and showing
    /// the cancellation note.
    /// </summary>
    public async Task SendWorkflowCancelledAsync(string toEmail, string username, string runPrompt, string cancellationNote, string cancelledByUsername, string? runUrl, CancellationToken ct = default)
    {
        var message = new MimeMessage();
        message.From.Add(new MailboxAddress(_options.DisplayName, _options.FromAddress));
        message.To.Add(new MailboxAddress(username, toEmail));
        message.Subject = "Galroria – Workflow abgebrochen";
        message.Body = new TextPart("html") { Text = BuildWorkflowCancelledHtml(username, runPrompt, cancellationNote, cancelledByUsername, runUrl) };

        using var client = new SmtpClient();
        var secure = _options.SmtpPort == 465
            ? SecureSocketOptions.SslOnConnect
            : _options.UseSsl
                ? SecureSocketOptions.StartTls
                : SecureSocketOptions.None;

        await client.ConnectAsync(_options.SmtpHost, _options.SmtpPort, secure, ct);

        if (!string.IsNullOrEmpty(_options.Username))
            await client.AuthenticateAsync(_options.Username, _options.Password ?? string.Empty, ct);

        await client.SendAsync(message, ct);
        await client.DisconnectAsync(true, ct);
    }

    /// <summary>
    /// Wraps the report in the dark card layout with a wider 680px frame. monitorName and feedUrl
    /// pass through WebUtility.HtmlEncode, while htmlContent is inserted as raw markup inside the
    /// inner panel.
    /// </summary>
    private static string BuildReportHtml(string monitorName, string feedUrl, string htmlContent)
    {
        return $"""
            <div style="font-family:Segoe UI,Arial,sans-serif;max-width:680px;margin:0 auto;padding:24px;background:#0f172a;color:#e2e8f0;border-radius:12px;">
              <h2 style="color:#60a5fa;margin:0 0 4px;">Work<span style="color:#93c5fd">estral</span></h2>
              <p style="color:#64748b;margin:0 0 20px;font-size:13px;">Monitor-Benachrichtigung</p>
              <h3 style="color:#e2e8f0;margin:0 0 16px;font-size:1rem;">📡 {WebUtility.HtmlEncode(monitorName)}</h3>
              <p style="color:#94a3b8;margin:0 0 16px;font-size:13px;">Der Inhalt hat sich seit der letzten Ausführung geändert. Hier ist der aktuelle Bericht:</p>
              <div style="background:#1e293b;border-radius:8px;padding:20px;margin-bottom:20px;border:1px solid #334155;">
                {htmlContent}
              </div>
              <a href="{WebUtility.HtmlEncode(feedUrl)}" style="display:inline-block;background:#2563eb;color:#fff;padding:10px 20px;border-radius:8px;text-decoration:none;font-weight:600;font-size:13px;">
                Feed öffnen ↗
              </a>
              <p style="color:#475569;font-size:12px;margin-top:20px;">Du erhältst diese E-Mail weil du diesen Monitor abonniert hast.</p>
            </div>
            """;
    }

    /// <summary>
    /// Username and setupUrl are HTML-encoded so characters such as &amp; or &lt; stay text. For
    /// example, a URL containing a&amp;b becomes a&amp;amp;b in the href, and the browser decodes
    /// it back when the link is followed.
    /// </summary>
    private static string BuildHtml(string username, string setupUrl) =>
        $"""
        <div style="font-family:Segoe UI,Arial,sans-serif;max-width:480px;margin:0 auto;padding:24px;background:#0f172a;color:#e2e8f0;border-radius:12px;">
          <h2 style="color:#60a5fa;margin:0 0 20px;">Work<span style="color:#93c5fd">estral</span></h2>
          <p>Hallo <strong>{WebUtility.HtmlEncode(username)}</strong>,</p>
          <p>Du wurdest zu Galroria eingeladen. Klicke auf den folgenden Button, um dein Passwort einzurichten:</p>
          <a href="{WebUtility.HtmlEncode(setupUrl)}" style="display:inline-block;background:#2563eb;color:#fff;padding:12px 24px;border-radius:8px;text-decoration:none;font-weight:600;margin:16px 0;">
            Passwort einrichten →
          </a>
          <p style="color:#94a3b8;font-size:13px;margin-top:24px;">Der Link ist 48 Stunden gültig.<br>
          Falls du diese E-Mail nicht erwartet hast, ignoriere sie einfach.</p>
        </div>
        """;

    /// <summary>
    /// runUrl may be null. WebUtility.HtmlEncode returns null for null, and the interpolation then
    /// writes an empty href.
    /// </summary>
    private static string BuildManualStepAssignedHtml(string username, string runPrompt, string stepLabel, string? runUrl) =>
        $"""
        <div style="font-family:Segoe UI,Arial,sans-serif;max-width:480px;margin:0 auto;padding:24px;background:#0f172a;color:#e2e8f0;border-radius:12px;">
          <h2 style="color:#60a5fa;margin:0 0 20px;">Work<span style="color:#93c5fd">estral</span></h2>
          <p>Hallo <strong>{WebUtility.HtmlEncode(username)}</strong>,</p>
          <p>der Schritt <strong>„{WebUtility.HtmlEncode(stepLabel)}“</strong> im Workflow „{WebUtility.HtmlEncode(runPrompt)}“ wartet auf deine Bearbeitung.</p>
          <a href="{WebUtility.HtmlEncode(runUrl)}" style="display:inline-block;background:#2563eb;color:#fff;padding:12px 24px;border-radius:8px;text-decoration:none;font-weight:600;margin:16px 0;">
            Workflow öffnen →
          </a>
        </div>
        """;

    /// <summary>
    /// Same layout as the assignment mail, plus a sentence naming who completed the step and saying
    /// it now waits for approval.
    /// </summary>
    private static string BuildManualStepApprovalNeededHtml(string username, string runPrompt, string stepLabel, string completedByUsername, string? runUrl) =>
        $"""
        <div style="font-family:Segoe UI,Arial,sans-serif;max-width:480px;margin:0 auto;padding:24px;background:#0f172a;color:#e2e8f0;border-radius:12px;">
          <h2 style="color:#60a5fa;margin:0 0 20px;">Work<span style="color:#93c5fd">estral</span></h2>
          <p>Hallo <strong>{WebUtility.HtmlEncode(username)}</strong>,</p>
          <p><strong>{WebUtility.HtmlEncode(completedByUsername)}</strong> hat den Schritt <strong>„{WebUtility.HtmlEncode(stepLabel)}“</strong> im Workflow „{WebUtility.HtmlEncode(runPrompt)}“ erledigt — er wartet jetzt auf Freigabe durch ein anderes Team-Mitglied.</p>
          <a href="{WebUtility.HtmlEncode(runUrl)}" style="display:inline-block;background:#2563eb;color:#fff;padding:12px 24px;border-radius:8px;text-decoration:none;font-weight:600;margin:16px 0;">
            Workflow öffnen →
          </a>
        </div>
        """;

    /// <summary>
    /// The cancellation note is encoded, so any markup it contains appears as literal text inside
    /// the note panel.
    /// </summary>
    private static string BuildWorkflowCancelledHtml(string username, string runPrompt, string cancellationNote, string cancelledByUsername, string? runUrl) =>
        $"""
        <div style="font-family:Segoe UI,Arial,sans-serif;max-width:480px;margin:0 auto;padding:24px;background:#0f172a;color:#e2e8f0;border-radius:12px;">
          <h2 style="color:#60a5fa;margin:0 0 20px;">Work<span style="color:#93c5fd">estral</span></h2>
          <p>Hallo <strong>{WebUtility.HtmlEncode(username)}</strong>,</p>
          <p>dein Workflow „{WebUtility.HtmlEncode(runPrompt)}“ wurde von <strong>{WebUtility.HtmlEncode(cancelledByUsername)}</strong> abgebrochen:</p>
          <div style="background:#1e293b;border-radius:8px;padding:16px;margin:16px 0;border:1px solid #334155;color:#94a3b8;">
            {WebUtility.HtmlEncode(cancellationNote)}
          </div>
          <a href="{WebUtility.HtmlEncode(runUrl)}" style="display:inline-block;background:#2563eb;color:#fff;padding:12px 24px;border-radius:8px;text-decoration:none;font-weight:600;margin:16px 0;">
            Workflow öffnen →
          </a>
          <p style="color:#94a3b8;font-size:13px;margin-top:16px;">Du kannst den Workflow überarbeiten und erneut starten.</p>
        </div>
        """;
}
