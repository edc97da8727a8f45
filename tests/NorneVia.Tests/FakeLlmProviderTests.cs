/*
 * Checks the canned answers of the offline fake provider. Each test sends a system prompt that
 * selects one answer family and a user text whose wording steers the answer. AskAsync returns only
 * the content. AnalyseAsync and PlanAsync parse the JSON families into shapes that the assertions
 * compare as a whole.
 */
using System.Text.Json;
using NorneVia.Core;
using NorneVia.Domain;
using NorneVia.Llm;

namespace NorneVia.Tests;

/// <summary>The offline provider's answers, one family a test, chosen by the system prompt.</summary>
public sealed class FakeLlmProviderTests
{
    /// <summary>
    /// Builds the usual two-message request, system first and user second, and drops the token
    /// counts.
    /// </summary>
    private static async Task<string> AskAsync(string system, string user) =>
        (await new FakeLlmProvider().CompleteAsync(new LlmRequest([new ChatMessage("system", system), new ChatMessage("user", user)]))).Content;

    /// <summary>
    /// The system text is fixed to reach the JSON analysis answer; only the user prompt varies
    /// between cases.
    /// </summary>
    private static async Task<JsonElement> AnalyseAsync(string prompt) =>
        JsonDocument.Parse(await AskAsync("Return JSON with requiresScheduling and the other fields.", prompt)).RootElement;

    [Fact]
    public async Task Analysis_detects_scheduling_interval_sources_and_references()
    {
        // A daily request with a URL: scheduling every 24h, URLs needed and a context reference
        // flagged, but no file input.
        var daily = await AnalyseAsync("Überwache täglich die Website https://example.org");
        Assert.True(daily.GetProperty("requiresScheduling").GetBoolean());
        Assert.Equal("24h", daily.GetProperty("suggestedMonitorInterval").GetString());
        Assert.True(daily.GetProperty("needsURLs").GetBoolean());
        Assert.True(daily.GetProperty("hasContextReference").GetBoolean());
        Assert.False(daily.GetProperty("needsFileInput").GetBoolean());

        // With both hourly and weekly wording, 1h is expected; "alle 6 Stunden" gives 6h, and
        // English "weekly" gives 7d.
        Assert.Equal("1h", (await AnalyseAsync("Stündlich und wöchentlich prüfen")).GetProperty("suggestedMonitorInterval").GetString());
        Assert.Equal("6h", (await AnalyseAsync("Regelmäßig alle 6 Stunden")).GetProperty("suggestedMonitorInterval").GetString());
        Assert.Equal("7d", (await AnalyseAsync("weekly report")).GetProperty("suggestedMonitorInterval").GetString());

        // A one-off file summary: no schedule, so the interval is JSON null. A file is needed and
        // referenced with a rationale, and the "ohne" (without) wording sets hasNegativePrompt.
        var once = await AnalyseAsync("Fasse die Datei ohne Fachbegriffe zusammen");
        Assert.False(once.GetProperty("requiresScheduling").GetBoolean());
        Assert.Equal(JsonValueKind.Null, once.GetProperty("suggestedMonitorInterval").ValueKind);
        Assert.True(once.GetProperty("needsFileInput").GetBoolean());
        Assert.True(once.GetProperty("referencesWorkflowFile").GetBoolean());
        Assert.NotNull(once.GetProperty("fileReferenceRationale").GetString());
        Assert.True(once.GetProperty("hasNegativePrompt").GetBoolean());
        Assert.False(once.GetProperty("hasContextReference").GetBoolean());
    }

    /// <summary>
    /// A planner system prompt listing agents by tag and modality, plus one mailbox. Tests cut or
    /// edit it to remove the mailbox or the image modality.
    /// </summary>
    private const string Planner = """
        You are a workflow planner.
        Agents:
        - "Schreiber" (tags: writing, report; modality: Text; model: m1)
        - "Sucher" (tags: search, web; modality: Text; model: m2)
        - "Maler" (tags: art; modality: Image; model: m3)
        - "Sprecher" (tags: tts; modality: Audio; model: m4)
        Email accounts:
        - "Support" (default folder: INBOX)
        """;

    /// <summary>
    /// Reduces each workflow step to its type, optional format parameter, agent and e-mail account,
    /// so whole plans compare as lists of tuples; a missing format becomes null.
    /// </summary>
    private static async Task<List<(string Type, string? Format, string? Agent, string? Account)>> PlanAsync(string system, string prompt)
    {
        using var plan = JsonDocument.Parse(await AskAsync(system, prompt));
        return [.. plan.RootElement.GetProperty("workflow").EnumerateArray().Select(s => (
            s.GetProperty("type").GetString()!,
            s.GetProperty("parameters").TryGetProperty("format", out var f) ? f.GetString() : null,
            s.GetProperty("agent").GetString(),
            s.GetProperty("emailAccount").GetString()))];
    }

    [Fact]
    public async Task Workflow_plans_follow_mailbox_media_office_and_research_wording()
    {
        // A mailbox summary starts with FetchEmail on the listed account; the image request in the
        // same prompt adds no image step.
        Assert.Equal([("FetchEmail", null, "Schreiber", "Support"), ("Generate", "report", "Schreiber", null), ("Deliver", null, null, null)],
            await PlanAsync(Planner, "Fasse meinen Posteingang zusammen und erstelle ein Bild"));
        Assert.Equal(["FetchEmail", "EmailReply", "Deliver"], (await PlanAsync(Planner, "Beantworte die Mails im Postfach")).Select(s => s.Type));
        // Cutting the prompt before "Email accounts" leaves no mailbox, and then no FetchEmail
        // step is planned.
        var withoutMailbox = Planner[..Planner.IndexOf("Email accounts", StringComparison.Ordinal)];
        Assert.DoesNotContain("FetchEmail", (await PlanAsync(withoutMailbox, "Fasse meinen Posteingang zusammen")).Select(s => s.Type));

        // Image and audio requests go to the agent with that modality. Once no agent has the Image
        // modality, the same image prompt is not planned with format Image.
        Assert.Equal([("Generate", "Image", "Maler", null), ("Deliver", null, null, null)], await PlanAsync(Planner, "Erstelle ein Bild von einem Leuchtturm"));
        Assert.Equal(("Generate", "Audio", "Sprecher", null), (await PlanAsync(Planner, "Mach eine Sprachdatei daraus"))[0]);
        var textOnly = Planner.Replace("modality: Image", "modality: Text");
        Assert.NotEqual("Image", (await PlanAsync(textOnly, "Erstelle ein Bild von einem Leuchtturm"))[0].Format);

        // When several office formats are named, Excel is chosen over Word, and Word over
        // PowerPoint.
        Assert.Equal("Excel", (await PlanAsync(Planner, "Eine Excel-Tabelle und ein Word-Dokument"))[0].Format);
        Assert.Equal("Word", (await PlanAsync(Planner, "Ein Word-Dokument und eine PowerPoint"))[0].Format);
        Assert.Equal("PowerPoint", (await PlanAsync(Planner, "Eine PowerPoint über Bienen"))[0].Format);

        // Research wording gives the full Search, Extract, Synthesize and Generate chain. The
        // search-tagged agent takes Search, and the writing agent takes the rest.
        Assert.Equal([("Search", null, "Sucher", null), ("Extract", null, "Schreiber", null), ("Synthesize", null, "Schreiber", null), ("Generate", null, "Schreiber", null), ("Deliver", null, null, null)],
            await PlanAsync(Planner, "Recherchiere den Markt für Wärmepumpen"));
        // Asking to check code plans code generation followed by a Review step.
        Assert.Equal([("Generate", "code"), ("Review", null), ("Deliver", null)],
            (await PlanAsync(Planner, "Prüfe den Code auf Bugs")).Select(s => (s.Type, s.Format)));
    }

    [Fact]
    public async Task Email_reply_decision_answers_questions_and_requests_only()
    {
        // A question gets shouldReply and a reply text citing its subject; a plain notice gets
        // false and an empty reply.
        const string system = "Decide whether the given email warrants a reply.";
        using var question = JsonDocument.Parse(await AskAsync(system, "Email with subject \"Lieferzeit\": Können Sie mir sagen, wann es kommt?"));
        Assert.True(question.RootElement.GetProperty("shouldReply").GetBoolean());
        Assert.Contains("bezüglich \"Lieferzeit\"", question.RootElement.GetProperty("replyText").GetString());
        using var notice = JsonDocument.Parse(await AskAsync(system, "Newsletter: Neue Produkte sind da."));
        Assert.False(notice.RootElement.GetProperty("shouldReply").GetBoolean());
        Assert.Equal("", notice.RootElement.GetProperty("replyText").GetString());
    }

    [Fact]
    public async Task Email_summary_lists_each_subject_with_its_sender_and_alternating_priority()
    {
        const string system = "You process incoming emails according to the user's criteria.";
        var summary = await AskAsync(system, "Betreff: Angebot\nVon: anna@example.org\n\nBetreff: Newsletter");
        // ReplaceLineEndings keeps the match independent of the platform's newline. A subject
        // without a "Von" line gets "unbekannt", and priority alternates Hoch, then Normal, by
        // position.
        Assert.Contains("### 1. Angebot\n**Von:** anna@example.org\n**Priorität:** Hoch", summary.ReplaceLineEndings("\n"));
        Assert.Contains("### 2. Newsletter\n**Von:** unbekannt\n**Priorität:** Normal", summary.ReplaceLineEndings("\n"));
        // Input with a sender but no "Betreff" line counts as no e-mail at all.
        Assert.StartsWith("Keine E-Mails zum Auswerten gefunden.", await AskAsync(system, "Von: niemand@example.org"));
    }

    [Fact]
    public async Task Chat_answers_by_keyword_first_then_by_the_workflow_status()
    {
        const string assistant = "Du bist der Galroria-Assistent.";
        // Keywords in the user text decide first: wording questions get the prompt tip, and
        // monitoring questions get the monitoring answer even when a status is present.
        Assert.StartsWith("Ein guter Prompt", await AskAsync(assistant, "Wie formuliere ich das?"));
        Assert.StartsWith("Das Monitoring", await AskAsync(assistant + " Status: Completed", "Kann ich das überwachen?"));
        // Without a keyword, the status in the system prompt decides; without a status, the
        // generic help answer comes back.
        Assert.StartsWith("Der Workflow ist abgeschlossen!", await AskAsync(assistant + " Status: Completed", "Und jetzt?"));
        Assert.StartsWith("Der Workflow ist fehlgeschlagen.", await AskAsync(assistant + " Status: Failed", "Und jetzt?"));
        Assert.StartsWith("Ich helfe dir gerne weiter!", await AskAsync(assistant, "Und jetzt?"));

        // With no system message, the fake echoes the user text cut to 120 characters and reports
        // 50 input tokens for the 200-character text.
        var echo = await new FakeLlmProvider().CompleteAsync(new LlmRequest([new ChatMessage("user", new string('x', 200))]));
        Assert.Equal(("[Fake LLM] " + new string('x', 120), 50), (echo.Content, echo.InputTokens));
    }
}
