/*
 * Stands in for the email service by writing every message as a warning-level log entry and
 * returning an already completed task, so callers never wait and nothing leaves the process. No
 * method reads the cancellation token, and several log only some of their arguments.
 */
using Microsoft.Extensions.Logging;
using NorneVia.Core;

namespace NorneVia.Orchestrator;

/// <summary>
/// Fake-E-Mail-Service: loggt den Versand statt ihn zu senden.
/// </summary>
public sealed class FakeEmailService : IEmailService
{
    private readonly ILogger<FakeEmailService> _logger;

    public FakeEmailService(ILogger<FakeEmailService> logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// Only the recipient and the setup URL reach the log; the username is dropped.
    /// </summary>
    public Task SendPasswordSetupAsync(string toEmail, string username, string setupUrl, CancellationToken ct = default)
    {
        _logger.LogWarning("FAKE EMAIL → An: {Email} | Passwort-Setup-URL: {Url}", toEmail, setupUrl);
        return Task.CompletedTask;
    }

    /// <summary>
    /// The HTML body is not logged, only the addressing fields, the monitor name and the feed URL.
    /// </summary>
    public Task SendReportAsync(string toEmail, string subject, string monitorName, string feedUrl, string htmlContent, CancellationToken ct = default)
    {
        _logger.LogWarning(
            "FAKE EMAIL → An: {Email} | Betreff: {Subject} | Monitor: {Monitor} | Feed: {Url}",
            toEmail, subject, monitorName, feedUrl);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Unlike the other methods, this one logs the full body, placed after a line break so the
    /// header fields stay on one line.
    /// </summary>
    public Task SendReplyAsync(string toEmail, string subject, string body, string? inReplyToMessageId,
        IReadOnlyList<EmailAttachment>? attachments = null, CancellationToken ct = default)
    {
        // A null or empty list yields the placeholder text; two attachments named a.pdf and b.txt
        // yield "a.pdf, b.txt".
        var attachmentNames = attachments is { Count: > 0 } a
            ? string.Join(", ", a.Select(x => x.FileName))
            : "(keine)";
        _logger.LogWarning(
            "FAKE EMAIL (Antwort) → An: {Email} | Betreff: {Subject} | In-Reply-To: {MessageId} | Anhänge: {Attachments}\n{Body}",
            toEmail, subject, inReplyToMessageId ?? "(keine)", attachmentNames, body);
        return Task.CompletedTask;
    }

    public Task SendManualStepAssignedAsync(string toEmail, string username, string runPrompt, string stepLabel, string? runUrl, CancellationToken ct = default)
    {
        _logger.LogWarning("FAKE EMAIL (Manueller Schritt: Bearbeitung) → An: {Email} | Lauf: {Prompt} | Schritt: {Step} | URL: {Url}", toEmail, runPrompt, stepLabel, runUrl);
        return Task.CompletedTask;
    }

    public Task SendManualStepApprovalNeededAsync(string toEmail, string username, string runPrompt, string stepLabel, string completedByUsername, string? runUrl, CancellationToken ct = default)
    {
        _logger.LogWarning("FAKE EMAIL (Manueller Schritt: Freigabe) → An: {Email} | Lauf: {Prompt} | Schritt: {Step} | Erledigt von: {CompletedBy} | URL: {Url}", toEmail, runPrompt, stepLabel, completedByUsername, runUrl);
        return Task.CompletedTask;
    }

    public Task SendWorkflowCancelledAsync(string toEmail, string username, string runPrompt, string cancellationNote, string cancelledByUsername, string? runUrl, CancellationToken ct = default)
    {
        // Log arguments bind to template placeholders by position, so CancelledBy is passed before
        // Note here; changing one order without the other mislabels the values.
        _logger.LogWarning("FAKE EMAIL (Workflow abgebrochen) → An: {Email} | Lauf: {Prompt} | Abgebrochen von: {CancelledBy} | Notiz: {Note} | URL: {Url}", toEmail, runPrompt, cancelledByUsername, cancellationNote, runUrl);
        return Task.CompletedTask;
    }
}
