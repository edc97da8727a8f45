/*
 * Answers LLM requests locally, with no network call, by looking for fixed phrases in the first
 * system message and handing the last user message to the matching builder. The first phrase found
 * wins, so the order of the checks in CompleteAsync decides which builder runs. Most builders take
 * a short topic from the user text via ExtractTopic and wrap it in canned Markdown, HTML, C# or
 * JSON. The workflow planner also reads agent and mailbox lines from the system prompt with
 * regexes, then picks steps and agents by keyword flags. Token counts in the response are rough
 * estimates of characters divided by four.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using NorneVia.Core;

namespace NorneVia.Llm;

/// <summary>
/// Statischer Fake-Provider: antwortet ohne HTTP-Aufruf anhand des System-Prompts.
/// </summary>
public sealed class FakeLlmProvider : ILlmProvider
{
    public string Name => "fake";

    /// <summary>
    /// Returns an already completed task; the cancellation token is never checked. A request
    /// without a system or user message still works, because the missing text becomes an empty
    /// string and falls through to the echo fallback.
    /// </summary>
    public Task<LlmResponse> CompleteAsync(LlmRequest request, CancellationToken ct = default)
    {
        // Only the first system message is read, so phrases placed in any later system message
        // never affect routing.
        string system = request.Messages.FirstOrDefault(m => m.Role == "system")?.Content ?? "";
        // The last user message is used, which is the most recent turn in a multi-turn
        // conversation.
        string user = request.Messages.LastOrDefault(m => m.Role == "user")?.Content ?? "";
        string text;

        // Checks run top to bottom and the first hit wins. A system prompt that contains both
        // "requiresScheduling" and the planner phrase is therefore answered as an analysis, not as
        // a plan.
        if (system.Contains("requiresScheduling", System.StringComparison.OrdinalIgnoreCase))
            text = BuildAnalysisJson(user);
        else if (system.Contains("You are a workflow planner", System.StringComparison.OrdinalIgnoreCase))
            text = BuildWorkflowPlan(user, system);
        else if (system.Contains("Decide whether the given email warrants a reply", System.StringComparison.OrdinalIgnoreCase))
            text = BuildEmailReplyDecision(user);
        else if (system.Contains("You process incoming emails according to the user's criteria", System.StringComparison.OrdinalIgnoreCase))
            text = BuildFetchEmailSummary(user);
        else if (system.Contains("describing a single spreadsheet table", System.StringComparison.OrdinalIgnoreCase))
            text = BuildExcelSpec(user);
        else if (system.Contains("describing a Word document", System.StringComparison.OrdinalIgnoreCase))
            text = BuildWordSpec(user);
        else if (system.Contains("describing a slide deck", System.StringComparison.OrdinalIgnoreCase))
            text = BuildPowerPointSpec(user);
        else if (system.Contains("Extract the key facts, data points, and insights", System.StringComparison.OrdinalIgnoreCase))
            text = BuildExtract(user);
        else if (system.Contains("Synthesize the provided information into a coherent analysis", System.StringComparison.OrdinalIgnoreCase))
            text = BuildSynthesis(user);
        else if (system.Contains("You are a quality reviewer", System.StringComparison.OrdinalIgnoreCase))
            text = BuildReview(user);
        else if (system.Contains("Generate clean, well-structured code", System.StringComparison.OrdinalIgnoreCase))
            text = BuildGenerateCode(user);
        else if (system.Contains("Generate clean, semantic HTML", System.StringComparison.OrdinalIgnoreCase))
            text = BuildGenerateHtml(user);
        else if (system.Contains("Generate a well-structured report in Markdown format", System.StringComparison.OrdinalIgnoreCase))
            text = BuildGenerateReport(user);
        else if (system.Contains("Generate slide content in Markdown format", System.StringComparison.OrdinalIgnoreCase))
            text = BuildGenerateSlides(user);
        else if (system.Contains("Generate high-quality content in Markdown format", System.StringComparison.OrdinalIgnoreCase))
            text = BuildGenerateDefault(user);
        else if (system.Contains("research assistant. Summarize relevant information", System.StringComparison.OrdinalIgnoreCase))
            text = BuildSearchResults(user);
        else if (system.Contains("Galroria", System.StringComparison.OrdinalIgnoreCase) && system.Contains("Assistent", System.StringComparison.OrdinalIgnoreCase))
            text = BuildChatReply(user, system);
        else
            text = "[Fake LLM] " + Truncate(user, 120);

        // Token counts are integer character counts divided by four. For example, a 403-character
        // user text and a 250-character answer give 100 prompt tokens and 62 completion tokens.
        return Task.FromResult(new LlmResponse(text, user.Length / 4, text.Length / 4));
    }

    #region Analysis

    /// <summary>
    /// All entries are lower case, because callers compare them against lower-cased text. They
    /// match as substrings, so "monitor" also hits "monitoring". BuildWorkflowPlan reuses the same
    /// list as its research signal.
    /// </summary>
    private static readonly string[] SchedulingKeywords =
        { "täglich", "stündlich", "wöchentlich", "regelmäßig", "im intervall", "automatisch", "überwachen",
          "monitoren", "feed", "abonnieren", "zeitgesteuert", "periodisch", "daily", "hourly", "weekly", "monitor", "recurring", "schedule", "interval" };

    /// <summary>
    /// Fills every analysis field from substring tests on the lower-cased user text. The anonymous
    /// property names become the JSON keys exactly as written.
    /// </summary>
    private static string BuildAnalysisJson(string user)
    {
        var lower = user.ToLowerInvariant();
        // Passing lower.Contains as a method group checks whether any keyword occurs anywhere in
        // the text.
        var hasScheduling = SchedulingKeywords.Any(lower.Contains);
        string? monitor = null;
        if (hasScheduling)
        {
            // The interval is taken from the first matching branch. "wöchentlich und stündlich"
            // gives "1h", and "täglich" alone falls through to "24h". Without any scheduling
            // keyword the value stays null.
            if (lower.Contains("stündlich") || lower.Contains("hourly")) monitor = "1h";
            else if (lower.Contains("6 stunden") || lower.Contains("6h")) monitor = "6h";
            else if (lower.Contains("12 stunden") || lower.Contains("12h")) monitor = "12h";
            else if (lower.Contains("wöchentlich") || lower.Contains("weekly")) monitor = "7d";
            else monitor = "24h";
        }

        // These are plain substring tests, so "seite" also matches "webseite" and "Startseite".
        var needsUrls = lower.Contains("http") || lower.Contains("url")
            || lower.Contains("website") || lower.Contains("seite");
        var needsFileInput = lower.Contains("datei") || lower.Contains("file")
            || lower.Contains("dokument") || lower.Contains("upload");
        // Only the flag is derived here; negativePromptText is always serialized as null.
        var negative = lower.Contains("ohne") || lower.Contains("nicht") || lower.Contains("vermeid") || lower.Contains("kein");

        // The flag depends only on these referring phrases. Whether the prompt also contains a URL
        // is not checked here.
        var refersToWebPage = lower.Contains("die webseite") || lower.Contains("diese webseite")
            || lower.Contains("die website") || lower.Contains("die seite") || lower.Contains("diesen artikel")
            || lower.Contains("den artikel") || lower.Contains("this website") || lower.Contains("this article")
            || lower.Contains("the webpage");
        // These are the file counterparts of the web-page phrases above, feeding
        // referencesWorkflowFile and its rationale.
        var refersToFile = lower.Contains("die datei") || lower.Contains("diese datei")
            || lower.Contains("das dokument") || lower.Contains("die vorlage")
            || lower.Contains("this file") || lower.Contains("this document") || lower.Contains("the template");

        // Rationale fields are null whenever their flag is false, and they serialize as JSON null
        // under the default serializer options.
        return JsonSerializer.Serialize(new
        {
            reason = "[Fake] Aufgabe erkannt und analysiert.",
            needsURLs = needsUrls,
            urlRationale = needsUrls ? "Aufgabe bezieht sich auf Web-Inhalte." : (string?)null,
            needsFileInput = needsFileInput,
            fileInputRationale = needsFileInput ? "Aufgabe könnte Datei-Input nutzen." : (string?)null,
            hasNegativePrompt = negative,
            negativePromptText = (string?)null,
            requiresScheduling = hasScheduling,
            suggestedMonitorInterval = monitor,
            hasContextReference = refersToWebPage,
            contextReferenceRationale = refersToWebPage
                ? "[Fake] Prompt verweist auf eine konkrete Seite, aber es wurde keine URL angegeben."
                : (string?)null,
            referencesWorkflowFile = refersToFile,
            fileReferenceRationale = refersToFile
                ? "[Fake] Prompt verweist auf eine konkrete Datei, aber es wurde keine Datei hochgeladen."
                : (string?)null,
        });
    }

    #endregion

    #region Workflow-Planung

    /// <summary>
    /// Matches agent lines of the form - "Name" (tags: a, b; modality: Text; model: m). Groups 1 to
    /// 3 supply name, tags and modality, and tags run up to the first semicolon.
    /// </summary>
    private static readonly Regex AgentLineRegex = new(@"- ""([^""]+)"" \(tags: ([^;]*); modality: (\w+); model: ([^)]*)\)", RegexOptions.Compiled);
    /// <summary>
    /// Matches mailbox lines of the form - "Name" (default folder: X). Only the quoted name is
    /// kept.
    /// </summary>
    private static readonly Regex EmailAccountLineRegex = new(@"- ""([^""]+)"" \(default folder: ([^)]*)\)", RegexOptions.Compiled);
    /// <summary>
    /// The dot does not cross line breaks, so each match captures the rest of one "Betreff:" line.
    /// </summary>
    private static readonly Regex EmailSubjectRegex = new(@"Betreff: (.+)", RegexOptions.Compiled);
    private static readonly Regex EmailSenderRegex = new(@"Von: (.+)", RegexOptions.Compiled);
    /// <summary>
    /// The lazy group takes the text between the first pair of quotes after the word subject.
    /// </summary>
    private static readonly Regex EmailReplySubjectRegex = new(@"subject ""(.*?)""", RegexOptions.Compiled);

    private sealed record FakeAgentInfo(string Name, string Tags, string Modality);

    /// <summary>
    /// Keeps agents in the order they appear in the system prompt. That order matters, because
    /// PickAgent falls back to the first entry.
    /// </summary>
    private static List<FakeAgentInfo> ParseAgents(string system)
    {
        return AgentLineRegex.Matches(system)
            .Select(m => new FakeAgentInfo(m.Groups[1].Value, m.Groups[2].Value, m.Groups[3].Value))
            .ToList();
    }

    /// <summary>
    /// Returns mailbox names in prompt order. BuildWorkflowPlan uses the first one when the user
    /// text names none of them.
    /// </summary>
    private static List<string> ParseEmailAccounts(string system)
    {
        return EmailAccountLineRegex.Matches(system).Select(m => m.Groups[1].Value).ToList();
    }

    /// <summary>
    /// Tries the hints in order, and for each hint takes the first agent whose tags contain it
    /// ignoring case. It returns null only for an empty pool, otherwise the first agent.
    /// Containment is substring-based: with agents A (tags "web") and B (tags "research"), the hint
    /// "search" already selects B.
    /// </summary>
    private static string? PickAgent(List<FakeAgentInfo> pool, params string[] tagHints)
    {
        if (pool.Count == 0) return null;
        foreach (var hint in tagHints)
        {
            var hit = pool.FirstOrDefault(a => a.Tags.Contains(hint, System.StringComparison.OrdinalIgnoreCase));
            if (hit is not null) return hit.Name;
        }
        return pool[0].Name;
    }

    /// <summary>
    /// Agent and EmailAccount may be null; SerializePlan writes them as JSON null.
    /// </summary>
    private sealed record FakeStep(string Type, string Label, string Desc, Dictionary<string, string> Parameters, string? Agent, string? EmailAccount);

    /// <summary>
    /// Builds a step list in a fixed order of precedence. A mailbox task comes first, then image,
    /// audio and Office requests, each returning a short plan early. Otherwise phases A to D are
    /// added by keyword flags, and Deliver always comes last. Example: "Analysiere den Markt und
    /// erstelle einen Bericht" sets analysis and generation and yields Search, Extract, Synthesize,
    /// Generate and Deliver.
    /// </summary>
    private static string BuildWorkflowPlan(string user, string system)
    {
        var lower = user.ToLowerInvariant();
        var allAgents = ParseAgents(system);
        var emailAccounts = ParseEmailAccounts(system);

        // nur Text-Agenten für Recherche/Schreiben/etc.
        var textAgents = allAgents.Where(a => a.Modality.Equals("Text", System.StringComparison.OrdinalIgnoreCase)).ToList();
        // Modality must equal the name exactly, ignoring case. Agents with any other modality take
        // part only through these three lists.
        var imageAgents = allAgents.Where(a => a.Modality.Equals("Image", System.StringComparison.OrdinalIgnoreCase)).ToList();
        var audioAgents = allAgents.Where(a => a.Modality.Equals("Audio", System.StringComparison.OrdinalIgnoreCase)).ToList();

        bool hasUrls = lower.Contains("http") || lower.Contains("website") || lower.Contains("url") || lower.Contains("seite");
        bool needsFile = lower.Contains("datei") || lower.Contains("dokument") || lower.Contains("upload");
        bool hasCode = lower.Contains("code") || lower.Contains("fehler") || lower.Contains("bug") || lower.Contains("review") || lower.Contains("dokumentation");
        // Scheduling words count as a research signal here, so a recurring task also gets Search,
        // Extract and Synthesize steps.
        bool hasResearch = SchedulingKeywords.Any(lower.Contains);
        bool hasSynthesis = lower.Contains("zusammenfass") || lower.Contains("überblick") || lower.Contains("protokoll");
        // Substring tests make "plan" also match words such as "planung", which turns on the
        // Generate step.
        bool hasGeneration = lower.Contains("verfass") || lower.Contains("erstell") || lower.Contains("schreib")
                          || lower.Contains("artikel") || lower.Contains("e-mail") || lower.Contains("bericht") || lower.Contains("plan");
        bool hasAnalysis = lower.Contains("recherchier") || lower.Contains("analys") || lower.Contains("wettbewerb")
                          || lower.Contains("markt") || lower.Contains("nachricht");

        // Bild- / Audio-Generierung (Aufgaben, die spezifisch ein Bild oder eine Audio-Datei verlangen)
        bool imageGenRequest = imageAgents.Count > 0
            && (lower.Contains("bild") || lower.Contains("image") || lower.Contains("foto") || lower.Contains("illustration") || lower.Contains("grafik"));
        // Both media flags require at least one agent of that modality. Without one, a request
        // such as "podcast" falls through to the later branches.
        bool audioGenRequest = audioAgents.Count > 0
            && (lower.Contains("sprachdatei") || lower.Contains("audio") || lower.Contains("vorlesen") || lower.Contains("hörbuch")
                || lower.Contains("podcast") || lower.Contains("text-to-speech") || lower.Contains("sprachausgabe"));

        // Office-Dokument-Generierung (Excel / Word / PowerPoint)
        bool excelRequest = lower.Contains("excel") || lower.Contains("xlsx") || lower.Contains("tabelle");
        bool wordRequest = lower.Contains("word") || lower.Contains("docx");
        bool pptxRequest = lower.Contains("powerpoint") || lower.Contains("pptx") || lower.Contains("präsentation") || lower.Contains("folien");

        // E-Mail-Konto: Aufgaben, die ein E-Mail-Postfach erfordern
        bool hasEmailAccount = emailAccounts.Count > 0
            && (lower.Contains("posteingang") || lower.Contains("inbox") || lower.Contains("postfach")
                || lower.Contains("e-mails") || lower.Contains("emails") || lower.Contains("mails"));
        // Reply steps are possible only when a mailbox task was already detected.
        bool emailReplyRequest = hasEmailAccount
            && (lower.Contains("antwort") || lower.Contains("beantwort") || lower.Contains("reply"));

        var steps = new List<FakeStep>();

        if (hasEmailAccount)
        {
            // FetchEmail → ... → EmailReply/Deliver
            var emailAccount = emailAccounts.FirstOrDefault(a => lower.Contains(a.ToLowerInvariant())) ?? emailAccounts[0];
            // FetchEmail (Agent nur falls ein passender Text-Agent verfügbar ist — die E-Mail-zu-Text-Kette braucht ihn)
            var emailAgent = PickAgent(textAgents, "email", "mail", "office");
            // The mailbox was chosen as the first account whose lower-cased name occurs in the
            // prompt, else the first listed account. With accounts "Vertrieb" and "Support" and
            // the text "Support-Postfach", it is "Support".
            steps.Add(new FakeStep("FetchEmail", "E-Mails abrufen", "Ungelesene E-Mails aus dem Postfach lesen und nach Vorgaben auswerten", new(), emailAgent, emailAccount));
            if (emailReplyRequest)
            {
                steps.Add(new FakeStep("EmailReply", "Antworten versenden", "Passende Antworten auf die gelesenen E-Mails verfassen und versenden", new(), emailAgent, null));
            }
            else
            {
                // Without a reply request the fetched mails are summarised as a report, marked by
                // the "report" format parameter.
                steps.Add(new FakeStep("Generate", "Bericht erstellen", "Zusammenfassung der E-Mails als Bericht aufbereiten", new() { ["format"] = "report" }, emailAgent, null));
            }
            steps.Add(new FakeStep("Deliver", "Ergebnis bereitstellen", "Ergebnis als Datei bereitstellen", new(), null, null));
            return SerializePlan(user, steps);
        }

        // Rein generative Anfragen (Bild/Audio/Office-Dokument) erhalten einen direkten Plan
        // OHNE vorgeschaltete Recherche.
        if (imageGenRequest)
        {
            // PickAgent without hints returns the first image agent. It cannot return null here,
            // because imageGenRequest requires a non-empty list.
            steps.Add(new FakeStep("Generate", "Bild erstellen", "Bild anhand der Aufgabenbeschreibung generieren", new() { ["format"] = "Image" }, PickAgent(imageAgents), null));
            steps.Add(new FakeStep("Deliver", "Ergebnis bereitstellen", "Ergebnis als Datei bereitstellen", new(), null, null));
            return SerializePlan(user, steps);
        }
        if (audioGenRequest)
        {
            steps.Add(new FakeStep("Generate", "Sprachdatei erstellen", "Text in eine gesprochene Audiodatei umwandeln", new() { ["format"] = "Audio" }, PickAgent(audioAgents), null));
            steps.Add(new FakeStep("Deliver", "Ergebnis bereitstellen", "Ergebnis als Datei bereitstellen", new(), null, null));
            return SerializePlan(user, steps);
        }
        if (excelRequest || wordRequest || pptxRequest)
        {
            // Excel outranks Word, and Word outranks PowerPoint. A prompt naming both "excel" and
            // "powerpoint" yields only an Excel step.
            string officeFormat = excelRequest ? "Excel" : wordRequest ? "Word" : "PowerPoint";
            string officeLabel = excelRequest ? "Excel-Tabelle erstellen" : wordRequest ? "Word-Dokument erstellen" : "PowerPoint-Präsentation erstellen";
            steps.Add(new FakeStep("Generate", officeLabel, "Datei im Office-Format anhand der Aufgabenbeschreibung generieren", new() { ["format"] = officeFormat }, PickAgent(textAgents, "office", "writing", "documents"), null));
            steps.Add(new FakeStep("Deliver", "Ergebnis bereitstellen", "Ergebnis als Datei bereitstellen", new(), null, null));
            return SerializePlan(user, steps);
        }

        // Phase A — Erfassung (Search / Extract)
        if (hasUrls || hasResearch || hasAnalysis)
        {
            // Agent lookup prefers search, then research, then web tags, falling back to the first
            // text agent or to null.
            steps.Add(new FakeStep("Search", "Quellen suchen",
                "Relevante Quellen und Inhalte ermitteln", new(), PickAgent(textAgents, "search", "research", "web"), null));
        }
        // A file reference alone adds Extract without a preceding Search step.
        if (hasUrls || needsFile || hasResearch || hasAnalysis)
        {
            steps.Add(new FakeStep("Extract", "Inhalte extrahieren",
                "Relevante Informationen aus Quellen extrahieren", new(), PickAgent(textAgents, "extract", "research"), null));
        }

        // Phase B — Analyse
        if (hasAnalysis || hasResearch || hasSynthesis || (hasUrls && !hasCode))
        {
            // URLs alone lead to synthesis only when the task is not about code, so a code review
            // of a linked page skips this step.
            steps.Add(new FakeStep("Synthesize", "Inhalte zusammenführen",
                "Extrahierte Informationen strukturiert zusammenfassen", new(), PickAgent(textAgents, "synthesis", "analysis", "writing"), null));
        }

        // Phase C — Erstellung
        if (hasGeneration || hasCode || hasSynthesis || hasAnalysis)
        {
            // The "code" format parameter and the code-oriented hints switch together, so code
            // tasks favour dev or engineering agents.
            var genParams = hasCode ? new Dictionary<string, string> { ["format"] = "code" } : new Dictionary<string, string>();
            var hints = hasCode ? new[] { "code", "dev", "engineering" } : new[] { "writing", "content", "report" };
            steps.Add(new FakeStep("Generate", "Ergebnis erstellen",
                "Finales Dokument oder Ergebnis generieren", genParams, PickAgent(textAgents, hints), null));
        }
        if (hasCode)
        {
            // Review is added only for code tasks and always follows Generate when present,
            // because every code task also sets the Generate condition.
            steps.Add(new FakeStep("Review", "Ergebnis prüfen",
                "Qualität und Korrektheit des Ergebnisses bewerten", new(), PickAgent(textAgents, "review", "quality", "code"), null));
        }

        // Phase D — Bereitstellung
        steps.Add(new FakeStep("Deliver", "Ergebnis bereitstellen",
            "Ergebnis als Datei bereitstellen", new(), null, null));

        return SerializePlan(user, steps);
    }

    /// <summary>
    /// Numbers the steps from 1 in list order and serializes the dictionary keys verbatim as JSON
    /// property names. The note carries the topic taken from the user text.
    /// </summary>
    private static string SerializePlan(string user, List<FakeStep> steps)
    {
        var topic = ExtractTopic(user);
        var arr = steps.Select((s, i) => new Dictionary<string, object?>
        {
            ["order"] = i + 1,
            ["type"] = s.Type,
            ["label"] = s.Label,
            ["description"] = s.Desc,
            ["parameters"] = s.Parameters,
            ["agent"] = s.Agent,
            ["emailAccount"] = s.EmailAccount,
        });
        return JsonSerializer.Serialize(new
        {
            note = "[Fake] Workflow für: " + topic,
            workflow = arr,
        });
    }

    #endregion

    #region Ausführungs-Ergebnisse

    /// <summary>
    /// Returns four fixed Markdown links to example.com with the topic filled in, whatever the
    /// query.
    /// </summary>
    private static string BuildSearchResults(string user)
    {
        var topic = ExtractTopic(user);
        return
            $"## Suchergebnisse: {topic}\n\n" +
            $"- [Artikel 1 zu {topic}](https://example.com/1) — Umfassender Überblick über {topic} mit aktuellen Zahlen und Fakten.\n" +
            $"- [Artikel 2 zu {topic}](https://example.com/2) — Detaillierte Analyse der wichtigsten Aspekte von {topic}.\n" +
            $"- [Artikel 3 zu {topic}](https://example.com/3) — Experteneinschätzung und Trends rund um {topic}.\n" +
            $"- [Artikel 4 zu {topic}](https://example.com/4) — Hintergrundinformationen und weiterführende Quellen zu {topic}.\n\n" +
            $"*[Fake LLM — keine echten URLs]*";
    }

    /// <summary>
    /// The text is the same for every input apart from the topic, which appears in the heading and
    /// the first three bullets.
    /// </summary>
    private static string BuildExtract(string user)
    {
        var topic = ExtractTopic(user);
        return
            $"## Extrahierte Informationen: {topic}\n\n" +
            $"**Kernaussagen:**\n" +
            $"- {topic} ist ein vielschichtiges Thema mit verschiedenen Perspektiven.\n" +
            $"- Aktuelle Entwicklungen zeigen eine zunehmende Relevanz im Bereich {topic}.\n" +
            $"- Experten empfehlen einen strukturierten Ansatz zur Analyse von {topic}.\n\n" +
            $"**Wichtige Datenpunkte:**\n" +
            $"- Wachstum: signifikant in den letzten 12 Monaten\n" +
            $"- Hauptakteure: mehrere etablierte und neue Marktteilnehmer\n" +
            $"- Trend: positive Entwicklung erwartet\n\n" +
            $"*[Fake LLM — generierte Platzhalterdaten]*";
    }

    /// <summary>
    /// Like the other result builders, the only input used is the topic; the rest is constant
    /// Markdown.
    /// </summary>
    private static string BuildSynthesis(string user)
    {
        var topic = ExtractTopic(user);
        return
            $"## Synthese: {topic}\n\n" +
            $"### Übergreifende Erkenntnisse\nDie Analyse der verfügbaren Quellen zu **{topic}** ergibt ein konsistentes Bild:\n" +
            $"Die wichtigsten Aspekte sind gut dokumentiert und zeigen klare Muster.\n\n" +
            $"### Gemeinsamkeiten der Quellen\nAlle untersuchten Quellen betonen die zentrale Bedeutung von {topic}\n" +
            $"und die Notwendigkeit eines ganzheitlichen Ansatzes.\n\n" +
            $"### Handlungsempfehlungen\n1. Vertiefte Analyse der Kernaspekte von {topic} empfehlenswert\n" +
            $"2. Regelmäßige Beobachtung der Entwicklungen sinnvoll\n" +
            $"3. Strategische Maßnahmen auf Basis der Erkenntnisse ableiten\n\n" +
            $"*[Fake LLM — synthetisierte Platzhalterdaten]*";
    }

    /// <summary>
    /// Always rates four out of five stars, whatever the content under review.
    /// </summary>
    private static string BuildReview(string user)
    {
        var topic = ExtractTopic(user);
        return
            $"## Review: {topic}\n\n" +
            $"### Gesamtbewertung\n**Qualität:** ★★★★☆ (4/5) — Der Inhalt ist gut strukturiert und informativ.\n\n" +
            $"### Stärken\n" +
            $"- Klare Gliederung und logischer Aufbau\n" +
            $"- Relevante Inhalte zum Thema {topic}\n" +
            $"- Verständliche Sprache und Formulierungen\n\n" +
            $"### Verbesserungspotenzial\n" +
            $"- Einige Aussagen könnten mit konkreten Quellen belegt werden\n" +
            $"- Fazit könnte prägnanter formuliert werden\n" +
            $"- Grafiken oder Visualisierungen würden den Text aufwerten\n\n" +
            $"### Empfehlung\nDer Inhalt ist für den vorgesehenen Zweck geeignet.\nKleinere Anpassungen gemäß obiger Hinweise empfohlen.\n\n" +
            $"*[Fake LLM — generiertes Review]*";
    }

    private static string BuildGenerateCode(string user)
    {
        var topic = ExtractTopic(user);
        // Double quotes in the topic become apostrophes so the embedded C# string literal stays
        // closed. Doubled braces print literal braces, so the snippet itself contains the
        // interpolation {Topic}.
        return
            $"```csharp\n" +
            $"// [Fake LLM] Platzhalter-Implementierung für: {topic}\n" +
            $"public sealed class GeneratedResult\n{{\n" +
            $"    public string Topic => \"{topic.Replace("\"", "'")}\";\n\n" +
            $"    public string Describe() => $\"Ergebnis für {{Topic}}\";\n}}\n" +
            $"```\n\n" +
            $"*[Fake LLM — generierter Platzhaltercode, keine echte Implementierung]*";
    }

    private static string BuildGenerateHtml(string user)
    {
        var topic = ExtractTopic(user);
        // The topic appears in the title, the heading and the paragraph exactly as ExtractTopic
        // returned it.
        return
            $"<!DOCTYPE html>\n<html lang=\"de\">\n<head>\n  <meta charset=\"utf-8\" />\n  <title>{topic}</title>\n</head>\n<body>\n" +
            $"  <h1>{topic}</h1>\n  <p>Platzhaltertext zu {topic}, generiert vom Fake-LLM für Testzwecke.</p>\n" +
            $"</body>\n</html>\n<!-- [Fake LLM — generiertes Platzhalter-HTML] -->";
    }

    private static string BuildGenerateReport(string user)
    {
        var topic = ExtractTopic(user);
        return
            $"# Bericht: {topic}\n\n" +
            $"## Zusammenfassung\nDieser Bericht behandelt {topic} und fasst die wichtigsten Erkenntnisse strukturiert zusammen.\n\n" +
            $"## Ergebnisse\n- Erste wesentliche Erkenntnis zu {topic}\n- Zweiter relevanter Befund mit praktischen Auswirkungen\n" +
            $"- Dritter Aspekt für die weitere Betrachtung\n\n" +
            $"## Empfehlung\nAuf Basis der Analyse von {topic} werden gezielte nächste Schritte empfohlen.\n\n" +
            $"*[Fake LLM — generierter Platzhalterbericht]*";
    }

    private static string BuildGenerateSlides(string user)
    {
        var topic = ExtractTopic(user);
        return
            $"# {topic}\n\n" +
            $"## Folie 1: Einleitung\n- Überblick über {topic}\n- Zielsetzung dieser Präsentation\n\n" +
            $"## Folie 2: Analyse\n- Wichtige Aspekte von {topic}\n- Aktuelle Entwicklungen und Trends\n\n" +
            $"## Folie 3: Fazit\n- Zusammenfassung der Kernaussagen\n- Nächste Schritte\n\n" +
            $"*[Fake LLM — generierte Platzhalter-Folien]*";
    }

    /// <summary>
    /// Picks a template by the first keyword found in the user text: mail, then protocol, then
    /// plan, then a generic document. "Protokoll per Mail" therefore yields the letter template.
    /// </summary>
    private static string BuildGenerateDefault(string user)
    {
        var lower = user.ToLowerInvariant();
        var topic = ExtractTopic(user);

        if (lower.Contains("e-mail") || lower.Contains("mail"))
        {
            return
                $"Betreff: {topic}\n\nSehr geehrte Damen und Herren,\n\n" +
                $"ich wende mich heute an Sie bezüglich **{topic}**.\n\n" +
                $"In diesem Zusammenhang möchte ich folgende Punkte ansprechen:\n" +
                $"- Relevanz des Themas für unsere Zusammenarbeit\n" +
                $"- Mögliche nächste Schritte und Maßnahmen\n" +
                $"- Offene Fragen und Klärungsbedarf\n\n" +
                $"Ich freue mich auf Ihre Rückmeldung und stehe für Rückfragen gerne zur Verfügung.\n\n" +
                $"Mit freundlichen Grüßen\n[Ihr Name]\n\n" +
                $"*[Fake LLM — generierter Platzhaltertext]*";
        }
        if (lower.Contains("protokoll"))
        {
            // The date comes from the local clock as day, month and year, so this output changes
            // from day to day.
            return
                $"# Meeting-Protokoll: {topic}\n\n" +
                $"**Datum:** {System.DateTime.Today:dd.MM.yyyy}\n" +
                $"**Teilnehmer:** [Teilnehmerliste]\n" +
                $"**Moderation:** [Moderator]\n\n" +
                $"## Besprochene Punkte\n1. Einführung und Zielsetzung zu {topic}\n2. Aktuelle Situation und Herausforderungen\n3. Lösungsansätze und nächste Schritte\n\n" +
                $"## Beschlüsse\n- [ ] Aufgabe 1 — Verantwortlich: [Name] — bis: [Datum]\n- [ ] Aufgabe 2 — Verantwortlich: [Name] — bis: [Datum]\n\n" +
                $"## Nächstes Meeting\nTermin: [Datum] | Ort: [Ort]\n\n" +
                $"*[Fake LLM — generierter Platzhaltertext]*";
        }
        // The "plan" test also covers "projektplan", and it matches any word containing "plan".
        if (lower.Contains("projektplan") || lower.Contains("plan"))
        {
            return
                $"# Projektplan: {topic}\n\n" +
                $"## Projektziel\nErfolgreiche Umsetzung von {topic} unter Einhaltung von Zeit und Budget.\n\n" +
                $"## Meilensteine\n| Phase | Aufgaben | Dauer | Status |\n|-------|----------|-------|--------|\n" +
                $"| 1. Konzeption | Anforderungsanalyse, Planung | 2 Wochen | Offen |\n" +
                $"| 2. Umsetzung | Entwicklung, Implementierung | 4 Wochen | Offen |\n" +
                $"| 3. Test | Qualitätssicherung, Review | 1 Woche | Offen |\n" +
                $"| 4. Abschluss | Dokumentation, Übergabe | 1 Woche | Offen |\n\n" +
                $"## Ressourcen\n- Team: [Teammitglieder]\n- Budget: [Budget]\n\n" +
                $"*[Fake LLM — generierter Platzhaltertext]*";
        }
        return
            $"# {topic}\n\n" +
            $"## Einleitung\nDas vorliegende Dokument gibt einen strukturierten Überblick über **{topic}**\nund fasst die wichtigsten Erkenntnisse zusammen.\n\n" +
            $"## Hauptteil\n\n### Hintergrund\n{topic} ist ein relevantes Thema, das in verschiedenen Kontexten Bedeutung hat.\nDie Analyse zeigt mehrere wichtige Dimensionen auf.\n\n" +
            $"### Kernaussagen\n- Erster wesentlicher Aspekt zu {topic}\n- Zweiter wichtiger Punkt mit praktischen Implikationen\n- Dritter relevanter Gesichtspunkt für die weitere Entwicklung\n\n" +
            $"### Bewertung\nInsgesamt zeigt die Untersuchung von {topic} ein positives Bild mit\nklaren Handlungsfeldern für die Zukunft.\n\n" +
            $"## Fazit\nDie Analyse von {topic} liefert wertvolle Erkenntnisse.\nDie nächsten Schritte sollten auf diesen Grundlagen aufbauen.\n\n" +
            $"*[Fake LLM — generierter Platzhaltertext]*";
    }

    /// <summary>
    /// The sheet name is the topic cut to 30 characters, or "Tabelle1" when the topic is empty. A
    /// 45-character topic keeps its first 30 characters, and the 61-character form with the
    /// ellipsis from ExtractTopic is cut the same way.
    /// </summary>
    private static string BuildExcelSpec(string user)
    {
        var topic = ExtractTopic(user);
        return JsonSerializer.Serialize(new
        {
            sheetName = topic.Length > 30 ? topic[..30] : (topic.Length == 0 ? "Tabelle1" : topic),
            headers = new[] { "Nr.", "Beschreibung", "Wert", "Status" },
            rows = new[]
            {
                new[] { "1", $"Erster Punkt zu {topic}", "120", "Offen" },
                new[] { "2", $"Zweiter Punkt zu {topic}", "85", "In Bearbeitung" },
                new[] { "3", $"Dritter Punkt zu {topic}", "230", "Abgeschlossen" },
            },
        });
    }

    /// <summary>
    /// The document has three fixed sections, and the topic is used as the title and inside each
    /// section text.
    /// </summary>
    private static string BuildWordSpec(string user)
    {
        var topic = ExtractTopic(user);
        return JsonSerializer.Serialize(new
        {
            title = topic,
            sections = new[]
            {
                new { heading = "Einleitung", content = $"Das vorliegende Dokument behandelt {topic} und gibt einen strukturierten Überblick über die wichtigsten Aspekte." },
                new { heading = "Hauptteil", content = $"{topic} umfasst mehrere relevante Dimensionen, die im Folgenden näher betrachtet werden.\nDie Analyse zeigt klare Muster und Zusammenhänge auf." },
                new { heading = "Fazit", content = $"Zusammenfassend lässt sich festhalten, dass {topic} ein bedeutendes Thema mit klaren Handlungsfeldern für die Zukunft darstellt." },
            },
        });
    }

    /// <summary>
    /// The deck has three fixed slides, and the topic appears as the title and in the first bullet
    /// of the first two slides.
    /// </summary>
    private static string BuildPowerPointSpec(string user)
    {
        var topic = ExtractTopic(user);
        return JsonSerializer.Serialize(new
        {
            title = topic,
            slides = new[]
            {
                new { heading = "Einleitung", bullets = new[] { $"Überblick über {topic}", "Zielsetzung dieser Präsentation" } },
                new { heading = "Analyse", bullets = new[] { $"Wichtige Aspekte von {topic}", "Aktuelle Entwicklungen und Trends" } },
                new { heading = "Fazit", bullets = new[] { "Zusammenfassung der Kernaussagen", "Nächste Schritte" } },
            },
        });
    }

    private static string BuildFetchEmailSummary(string user)
    {
        // Nimmt im User-Prompt enthaltene "Betreff: …"- und "Von: …"-Zeilen auf und baut daraus
        // eine Zusammenfassung (ohne Kontakt zu echten Servern).
        var subjects = EmailSubjectRegex.Matches(user).Select(m => m.Groups[1].Value.Trim()).ToList();
        // Subjects and senders are paired by position. With three subjects and two senders, the
        // third mail is shown as "unbekannt".
        var senders = EmailSenderRegex.Matches(user).Select(m => m.Groups[1].Value.Trim()).ToList();

        // With no subject lines at all, a fixed notice is returned even if sender lines exist.
        if (subjects.Count == 0)
        {
            return "Keine E-Mails zum Auswerten gefunden.\n\n*[Fake LLM]*";
        }

        var sb = new System.Text.StringBuilder();
        // The embedded newline plus AppendLine leaves one blank line after the heading.
        sb.AppendLine("## E-Mail-Zusammenfassung\n");
        for (int i = 0; i < subjects.Count; i++)
        {
            var from = i < senders.Count ? senders[i] : "unbekannt";
            sb.AppendLine($"### {i + 1}. {subjects[i]}");
            sb.AppendLine($"**Von:** {from}");
            // Priority alternates by position: the first, third and later odd-numbered mails are
            // marked high, the others normal.
            sb.AppendLine(i % 2 == 0
                ? "**Priorität:** Hoch — erfordert zeitnahe Reaktion.\n\nZusammenfassung: Enthält eine konkrete Anfrage, die eine Rückmeldung erwarten lässt."
                : "**Priorität:** Normal — zur Kenntnisnahme.\n\nZusammenfassung: Informativer Inhalt ohne dringenden Handlungsbedarf.");
            sb.AppendLine();
        }
        sb.AppendLine("*[Fake LLM — generierte Platzhalterzusammenfassung]*");
        return sb.ToString();
    }

    /// <summary>
    /// Answers with JSON holding shouldReply and replyText. Any question word, polite request or
    /// question mark in the lower-cased text triggers a reply.
    /// </summary>
    private static string BuildEmailReplyDecision(string user)
    {
        var lower = user.ToLowerInvariant();
        // Einfache Heuristik: Fragen und Anfragen erhalten eine Antwort.
        bool needsReply = lower.Contains("frage") || lower.Contains("anfrage") || lower.Contains("bitte")
                          || lower.Contains('?') || lower.Contains("können sie") || lower.Contains("could you")
                          || lower.Contains("please");
        if (!needsReply)
        {
            // When no reply is needed, replyText is still present but empty, so both keys are
            // always serialized.
            return JsonSerializer.Serialize(new { shouldReply = false, replyText = "" });
        }
        var subjectMatch = EmailReplySubjectRegex.Match(user);
        // The reply quotes the first quoted subject from the user text, or "Ihre Nachricht" when
        // none is found.
        var subject = subjectMatch.Success ? subjectMatch.Groups[1].Value : "Ihre Nachricht";
        var replyText = $"Sehr geehrte Damen und Herren,\n\nvielen Dank für Ihre Nachricht bezüglich \"{subject}\". Wir haben Ihre Anfrage erhalten und werden uns zeitnah mit einer ausführlichen Antwort bei Ihnen melden.\n\nMit freundlichen Grüßen\nIhr Team\n\n[Fake LLM — generierte Platzhalterantwort]";
        return JsonSerializer.Serialize(new { shouldReply = true, replyText });
    }

    #endregion

    #region Chat

    /// <summary>
    /// Checks keyword groups in the user text in a fixed order and returns the first hit. Status
    /// markers in the system prompt are consulted only when no user keyword matched. "Warum ist der
    /// Workflow fehlgeschlagen?" hits "workflow" before the failure branch and gets the plan
    /// answer.
    /// </summary>
    private static string BuildChatReply(string user, string system)
    {
        var lower = user.ToLowerInvariant();

        if (lower.Contains("was kann") || lower.Contains("was ist galroria") || lower.Contains("wie funktioniert"))
            return "Galroria analysiert deine Aufgabe, erstellt einen Workflow-Plan und führt ihn Schritt für Schritt aus — von der Recherche bis zur fertigen Ergebnis-Datei. Du kannst Schritte überspringen, URLs hinzufügen und das Ergebnis als Monitor abonnieren.";

        if (lower.Contains("prompt") || lower.Contains("formulier") || lower.Contains("aufgabe stellen"))
            return "Ein guter Prompt ist klar und spezifisch: beschreibe das Ziel, die gewünschte Form des Ergebnisses und ggf. Einschränkungen. Beispiel: \"Analysiere die Website example.com und erstelle eine Zusammenfassung der Kernaussagen als strukturierten Bericht.\"";

        if (lower.Contains("monitor") || lower.Contains("überwach") || lower.Contains("scheduling") || lower.Contains("wiederhol"))
            return "Das Monitoring führt deinen Workflow automatisch in einem festen Intervall aus und stellt das Ergebnis als HTML-Feed bereit. Du kannst eine E-Mail-Benachrichtigung einrichten, die nur bei inhaltlichen Änderungen ausgelöst wird.";

        if (lower.Contains("schritt") || lower.Contains("plan") || lower.Contains("workflow"))
            return "Der Workflow-Plan zeigt alle geplanten Schritte in der richtigen Reihenfolge. Du kannst einzelne Schritte durch Klick deaktivieren — sie werden dann übersprungen. Galroria schlägt nur Schritte vor, die für deine Aufgabe relevant sind.";

        if (lower.Contains("fehler") || lower.Contains("failed") || lower.Contains("fehlgeschlagen") || lower.Contains("was kann ich tun"))
            return "Wenn ein Workflow fehlschlägt, kannst du ihn über den Restart-Button neu starten. Überprüfe den Prompt auf unklare Formulierungen und stelle sicher, dass alle angegebenen URLs erreichbar sind.";

        if (lower.Contains("ergebnis") || lower.Contains("resultat") || lower.Contains("download") || lower.Contains("verbessern"))
            return "Das Ergebnis wird als Datei bereitgestellt — du kannst es direkt öffnen oder herunterladen. Für wiederholte Ausführungen eignet sich ein Monitor mit festem Feed-Link, der immer aktuell gehalten wird.";

        if (lower.Contains("url") || lower.Contains("quelle") || lower.Contains("webseite") || lower.Contains("wozu"))
            return "Du kannst beliebig viele URLs als Quellen hinzufügen — eine pro Zeile. Der Workflow extrahiert dann automatisch die relevanten Inhalte aus diesen Seiten und verwendet sie im Workflow.";

        if (lower.Contains("negativ") || lower.Contains("einschränk") || lower.Contains("vermeid"))
            return "Mit dem Negativprompt kannst du ausschließen, was im Ergebnis nicht erscheinen soll — zum Beispiel: \"keine externen Links\", \"nur Fakten, keine Meinungen\" oder \"maximal 300 Wörter\".";

        if (lower.Contains("wie lange") || lower.Contains("dauer") || lower.Contains("warte"))
            return "Die Laufzeit hängt von der Komplexität ab. Einfache Aufgaben dauern 10–30 Sekunden, umfangreichere Recherchen mit mehreren Quellen können 1–2 Minuten in Anspruch nehmen.";

        if (lower.Contains("agent") || lower.Contains("e-mail-konto") || lower.Contains("postfach") || lower.Contains("imap"))
            return "Unter \"Agenten\" kannst du eigene KI-Provider (z. B. für Text, Bild oder Sprache) hinterlegen, unter \"E-Mail-Konten\" IMAP-Postfächer für E-Mail-Workflows. Beides ist team-spezifisch — jedes Team verwaltet seine eigenen Agenten und Postfächer.";

        // The status texts are looked up as exact, case-sensitive substrings of the whole system
        // prompt.
        if (system.Contains("Status: Completed"))
            return "Der Workflow ist abgeschlossen! Du kannst das Ergebnis herunterladen oder den Workflow als Monitor einrichten, um ihn regelmäßig zu wiederholen.";

        if (system.Contains("Status: Failed"))
            return "Der Workflow ist fehlgeschlagen. Du kannst ihn über den Restart-Button neu starten — überprüfe vorher den Prompt und die angegebenen URLs auf Erreichbarkeit.";

        if (system.Contains("Status: WaitingForPlanConfirmation"))
            return "Galroria wartet auf deine Bestätigung des Workflow-Plans. Überprüfe die vorgeschlagenen Schritte — du kannst einzelne deaktivieren — und bestätige, um die Ausführung zu starten.";

        return "Ich helfe dir gerne weiter! Du kannst nach Funktionen fragen, Hilfe zum aktuellen Workflow anfordern oder Fragen zum Ergebnis stellen.";
    }

    #endregion

    /// <summary>
    /// Cuts to at most max characters without adding an ellipsis; the fallback reply uses 120.
    /// </summary>
    private static string Truncate(string s, int max) => s.Length <= max ? s : s[..max];

    /// <summary>
    /// Takes the text after the first recognised label and its colon, ignoring case. The dot stops
    /// at a line break, so only the rest of that line is captured.
    /// </summary>
    private static readonly Regex TopicPrefixRegex = new(
        @"(?:Original\s+task|Task|Aufgabe|Research\s+topic|Criteria/task)\s*:\s*(.+)",
        RegexOptions.IgnoreCase | RegexOptions.Compiled);

    /// <summary>
    /// Without a label the whole user text is used, which is why the first line is cut off
    /// explicitly. "Aufgabe: Marktanalyse E-Autos\nDetails" gives "Marktanalyse E-Autos". Topics
    /// over 60 characters become 60 characters plus an ellipsis, and an empty input gives an empty
    /// topic.
    /// </summary>
    private static string ExtractTopic(string user)
    {
        var m = TopicPrefixRegex.Match(user);
        var raw = m.Success ? m.Groups[1].Value : user;
        var nl = raw.IndexOf('\n');
        if (nl >= 0) raw = raw[..nl];
        // Trimming also removes a trailing carriage return left behind by Windows line endings.
        raw = raw.Trim();
        return raw.Length > 60 ? raw[..60] + "…" : raw;
    }
}
