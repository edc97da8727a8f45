/*
 * Outgoing e-mail contract with one method per kind of message, each taking the recipient address
 * and the texts that message needs; workflow notices take a nullable run link.
 */
namespace NorneVia.Core;

public interface IEmailService
{
    Task SendPasswordSetupAsync(string toEmail, string username, string setupUrl, CancellationToken ct = default);
    Task SendReportAsync(string toEmail, string subject, string monitorName, string feedUrl, string htmlContent, CancellationToken ct = default);
    /// <summary>
    /// The reply may name the message it answers and may carry attachments; both are optional.
    /// </summary>
    Task SendReplyAsync(string toEmail, string subject, string body, string? inReplyToMessageId,
        IReadOnlyList<EmailAttachment>? attachments = null, CancellationToken ct = default);
    Task SendManualStepAssignedAsync(string toEmail, string username, string runPrompt, string stepLabel, string? runUrl, CancellationToken ct = default);
    Task SendManualStepApprovalNeededAsync(string toEmail, string username, string runPrompt, string stepLabel, string completedByUsername, string? runUrl, CancellationToken ct = default);
    Task SendWorkflowCancelledAsync(string toEmail, string username, string runPrompt, string cancellationNote, string cancelledByUsername, string? runUrl, CancellationToken ct = default);
}
