/*
 * The user's input for one task: the prompt, any attached sources, and optional language, theme,
 * e-mail and planner-summary requests.
 */
namespace NorneVia.Domain;

public sealed class TaskRequest
{
    public Guid Id { get; init; } = Guid.NewGuid();
    public string Prompt { get; init; } = string.Empty;
    public List<TaskSource> Sources { get; init; } = new();
    public string? NegativePrompt { get; set; }
    public string? Language { get; set; }
    /// <summary>
    /// The e-mail fields below it are left null unless an e-mail send was requested.
    /// </summary>
    public bool RequestedSendEmail { get; set; }
    public string? ThemeId { get; set; }
    public string? RequestedEmailTo { get; set; }
    public string? RequestedEmailSubject { get; set; }
    public string? RequestedEmailBody { get; set; }
    public bool RequestedPlannerSummary { get; set; }
    public DateTimeOffset CreatedAt { get; init; } = DateTimeOffset.UtcNow;
}
