namespace NorneVia.Domain;

/// <summary>
/// Structured outcome of the prompt-analysis pass over a chat task.
///
/// The planner uses this record as a contract with its system prompt:
/// the matching <c>Suggest*</c> flag must be <c>true</c> whenever the
/// user's task references content that lives outside the chat window.
/// When a hint is <c>true</c>, the caller is expected to surface a
/// matching banner in the GUI — never silently strip the hint.
/// </summary>
public sealed class PromptAnalysis
{
    /// <summary>
    /// One-line restatement of the task, intended for the GUI status
    /// badge (e.g. <c>"Task: Monitor a web page and email any change"</c>).
    /// May be empty for trivial conversational turns that don't describe
    /// an actionable task.
    /// </summary>
    public string TaskSummary { get; init; } = string.Empty;

    /// <summary>
    /// True when the prompt refers to something on the web (a URL,
    /// "the page", "this article", "look something up online", …) and
    /// the chat panel should highlight its URL field with an example
    /// hint. When true, <see cref="SuggestUrlsReason"/> explains why.
    /// </summary>
    public bool SuggestUrls { get; init; }
    public string? SuggestUrlsReason { get; init; }

    /// <summary>
    /// True when the prompt refers to a specific file, attachment, or
    /// document (e.g. <c>"file.txt"</c>, <c>"the PDF"</c>,
    /// <c>"this attachment"</c>) and the chat panel should highlight
    /// its file picker with an example hint. When true,
    /// <see cref="SuggestFilesReason"/> explains why.
    /// </summary>
    public bool SuggestFiles { get; init; }
    public string? SuggestFilesReason { get; init; }

    /// <summary>
    /// True when the prompt mentions a missing piece of context that
    /// no other hint covers (policy citations, a quantity to count,
    /// a recipient address, a template, …) and the chat panel should
    /// steer the user toward a small constraints box. When true,
    /// <see cref="SuggestConstraintsReason"/> explains why.
    /// </summary>
    public bool SuggestConstraints { get; init; }
    public string? SuggestConstraintsReason { get; init; }

    /// <summary>
    /// Whether the task should run on a schedule; SuggestedInterval carries the proposed interval
    /// as free text.
    /// </summary>
    public bool RequiresScheduling { get; init; }
    public string? SuggestedInterval { get; init; }
    public bool RequiresUrls { get; init; }
    public string? RequiresUrlsReason { get; init; }
    public bool RequiresFiles { get; init; }
    public string? RequiresFilesReason { get; init; }
    /// <summary>
    /// Read only when RequiresUrls and RequiresFiles are both true; it then turns "either source
    /// suffices" into "each source is required".
    /// </summary>
    public bool RequiresBothUrlsAndFiles { get; init; }

    /// <summary>
    /// Returns null when nothing required is missing, otherwise a message listing what is absent.
    /// An empty source list with no Requires flag set yields null.
    /// </summary>
    public string? DescribeMissingRequiredSources(IReadOnlyList<TaskSource> sources)
    {
        var hasUrl = sources.Any(s => s.Kind == TaskSourceKind.Url);
        var hasFile = sources.Any(s => s.Kind == TaskSourceKind.FilePath);

        // Both flags set without RequiresBothUrlsAndFiles means either kind of source is enough.
        // Example: RequiresUrls and RequiresFiles true, one file uploaded, no URL, so the result
        // is null.
        if (RequiresUrls && RequiresFiles && !RequiresBothUrlsAndFiles)
        {
            if (hasUrl || hasFile)
            {
                return null;
            }

            // Only one message is returned here, the URL reason taking precedence over the file
            // reason, and the built-in text is used only when both reasons are null.
            return RequiresUrlsReason
                ?? RequiresFilesReason
                ?? "Der Prompt bezieht sich auf eine externe Quelle, aber es wurde weder eine URL angegeben noch eine Datei hochgeladen.";
        }

        // From here each required kind is checked on its own, which covers a single requirement
        // and the case where both are demanded together.
        var urlMissing = RequiresUrls && !hasUrl;
        var fileMissing = RequiresFiles && !hasFile;

        if (!urlMissing && !fileMissing)
        {
            return null;
        }

        // When both are missing, the URL message always comes first and the two are joined with
        // one space.
        var missing = new List<string>();

        if (urlMissing)
        {
            missing.Add(RequiresUrlsReason
                ?? "Der Prompt bezieht sich auf eine konkrete Webseite, aber es wurde keine URL angegeben.");
        }

        if (fileMissing)
        {
            missing.Add(RequiresFilesReason
                ?? "Der Prompt bezieht sich auf eine konkrete Datei, aber es wurde keine Datei hochgeladen.");
        }

        return string.Join(" ", missing);
    }
}
