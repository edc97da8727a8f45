/*
 * Exercises the application's services through a test host built by AppFactory, plus a few pure
 * domain helpers. Mail goes to an in-process SMTP receiver. The voice catalogue reads a manifest
 * cached in the data folder. Provider keys are saved into the agent file and picked up by the LLM
 * fallback resolver. Prompt-source checks, planner month grids and model size labels are tested
 * without a host. Tests that depend on files write them into the factory's data folder before they
 * resolve the service that reads them.
 */
using System.Globalization;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using NorneVia.Api.Services;
using NorneVia.Core;
using NorneVia.Domain;
using NorneVia.Orchestrator;
using NorneVia.Tests.Helpers;

namespace NorneVia.Tests;

/// <summary>The services the program joins: e-mail, voice catalogue, provider keys; and the domain's rules.</summary>
public sealed class ServiceTests
{
    /// <summary>
    /// Checks which mail service the container picks. Without SMTP settings it resolves
    /// FakeEmailService. With a host pointing at the local receiver it resolves SmtpEmailService,
    /// and each of the six send methods must yield exactly one delivered message.
    /// </summary>
    [Fact]
    public async Task The_program_sends_mail_through_smtp_when_a_host_is_set_and_else_only_logs_it()
    {
        // The offline factory sits in its own using statement, so it is disposed before the
        // SMTP-configured host is built and the two hosts never run at once.
        using (var offline = new AppFactory())
            Assert.IsType<FakeEmailService>(offline.Services.GetRequiredService<IEmailService>());

        using var smtp = new SmtpReceiver();
        // The receiver's own Port is passed as configuration, so the mail service connects to this
        // in-process listener.
        using var app = new AppFactory("Database", ("Email:SmtpHost", "127.0.0.1"), ("Email:SmtpPort", smtp.Port.ToString()),
            ("Email:UseSsl", "false"), ("Email:FromAddress", "bot@example.org"), ("Email:DisplayName", "NorneVia"));
        var mail = app.Services.GetRequiredService<IEmailService>();
        Assert.IsType<SmtpEmailService>(mail);

        // The assertions below read smtp.Messages by index, so this call order fixes the slots: 0
        // setup, 1 report, 2 reply, 3 step assigned, 4 approval needed, 5 cancelled.
        await mail.SendPasswordSetupAsync("anna@example.org", "anna", "http://127.0.0.1/setup?token=t1");
        await mail.SendReportAsync("team@example.org", "Wochenbericht", "Marktmonitor", "http://127.0.0.1/feed/markt", "<p>Neue Preise</p>");
        // The message id is passed with angle brackets, but the assertions expect InReplyTo and
        // References without them, because MimeKit keeps message ids in bare form.
        await mail.SendReplyAsync("kunde@example.org", "Re: Ihre Frage", "Vielen Dank!", "<frage-1@example.org>",
            [new EmailAttachment("bericht.md", "# Bericht"u8.ToArray(), "text/markdown")]);
        await mail.SendManualStepAssignedAsync("ben@example.org", "ben", "Angebot prüfen", "Preise prüfen", "http://127.0.0.1/runs/1");
        await mail.SendManualStepApprovalNeededAsync("cleo@example.org", "cleo", "Angebot prüfen", "Preise prüfen", "ben", "http://127.0.0.1/runs/1");
        // The last argument is null, and the cancellation mail must still be sent without it.
        await mail.SendWorkflowCancelledAsync("dora@example.org", "dora", "Angebot prüfen", "Zu teuer", "ben", null);

        // Six sends give six messages, so none is dropped or merged, and every one carries the
        // configured sender address.
        Assert.Equal(6, smtp.Messages.Count);
        Assert.All(smtp.Messages, m => Assert.Equal("bot@example.org", m.From.Mailboxes.Single().Address));
        var setup = smtp.Messages[0];
        Assert.Equal(("anna", "anna@example.org"), (setup.To.Mailboxes.Single().Name, setup.To.Mailboxes.Single().Address));
        Assert.Contains("http://127.0.0.1/setup?token=t1", setup.HtmlBody);
        var report = smtp.Messages[1];
        Assert.Equal("Wochenbericht", report.Subject);
        Assert.Contains("<p>Neue Preise</p>", report.HtmlBody);
        Assert.Contains("Marktmonitor", report.HtmlBody);
        var reply = smtp.Messages[2];
        // A reply keeps the given subject and threads to the original message through both
        // InReplyTo and a single References entry.
        Assert.Equal(("Re: Ihre Frage", "frage-1@example.org"), (reply.Subject, reply.InReplyTo));
        Assert.Equal("frage-1@example.org", reply.References.Single());
        Assert.Equal("Vielen Dank!", reply.TextBody.Trim());
        // The cast to MimePart works because the attachment is a plain file part carrying the
        // given name and MIME type.
        var attachment = (MimeKit.MimePart)reply.Attachments.Single();
        Assert.Equal(("bericht.md", "text/markdown"), (attachment.FileName, attachment.ContentType.MimeType));
        // The step-assigned subject ends with the step title in German typographic quotes.
        Assert.EndsWith("„Preise prüfen“", smtp.Messages[3].Subject);
        Assert.Contains("wartet auf deine Bearbeitung", smtp.Messages[3].HtmlBody);
        // The approval mail names the user who finished the step in bold.
        Assert.Contains("<strong>ben</strong> hat den Schritt", smtp.Messages[4].HtmlBody);
        Assert.Equal("dora@example.org", smtp.Messages[5].To.Mailboxes.Single().Address);
        Assert.Contains("Zu teuer", smtp.Messages[5].HtmlBody);
    }

    /// <summary>
    /// Four voices are seeded, but the eva voice lists only its .onnx file and no .onnx.json. Only
    /// the three voices with both files may be listed or found.
    /// </summary>
    [Fact]
    public async Task PiperVoiceCatalog_lists_the_complete_voices_of_the_cached_manifest_by_language_then_name()
    {
        using var app = new AppFactory();
        // JsonSerializer writes anonymous-type property names exactly as declared. That is why
        // snake_case names such as num_speakers, name_english and size_bytes appear here: they are
        // the keys the manifest uses. Every file is given 63,000,000 bytes.
        static object Voice(string name, string code, string english, string quality, params string[] files) => new
        {
            name, quality, num_speakers = 1,
            language = new { code, name_english = english },
            files = files.ToDictionary(f => f, f => (object)new { size_bytes = 63_000_000 })
        };
        var manifest = new Dictionary<string, object>
        {
            ["de_DE-thorsten-high"] = Voice("thorsten", "de_DE", "German", "high", "de/thorsten/high/de_DE-thorsten-high.onnx", "de/thorsten/high/de_DE-thorsten-high.onnx.json"),
            ["en_US-amy-low"] = Voice("amy", "en_US", "English", "low", "en/amy/low/en_US-amy-low.onnx", "en/amy/low/en_US-amy-low.onnx.json"),
            ["de_DE-eva-x_low"] = Voice("eva", "de_DE", "German", "x_low", "de/eva/x_low/de_DE-eva-x_low.onnx"),
            ["de_DE-anna-medium"] = Voice("anna", "de_DE", "German", "medium", "de/anna/medium/de_DE-anna-medium.onnx", "de/anna/medium/de_DE-anna-medium.onnx.json")
        };
        // The manifest is written to the piper subfolder under the data folder before the
        // catalogue is resolved. The test relies on the service reading this cached file.
        Directory.CreateDirectory(Path.Combine(app.DataFolder, "piper"));
        await File.WriteAllTextAsync(Path.Combine(app.DataFolder, "piper", "piper-voices-manifest.json"), JsonSerializer.Serialize(manifest));
        var catalog = app.Services.GetRequiredService<PiperVoiceCatalogService>();

        var voices = await catalog.GetCatalogAsync();
        // Sorting is by language code, then by name. Within de_DE, anna comes before thorsten, and
        // en_US follows. The incomplete eva voice is absent.
        Assert.Equal(["de_DE-anna-medium", "de_DE-thorsten-high", "en_US-amy-low"], voices.Select(v => v.Id));
        var thorsten = await catalog.FindAsync("de_DE-thorsten-high");
        // DisplayName combines name_english, name and quality as "German – thorsten (high)".
        // SizeBytes equals one file's 63,000,000 bytes, not the sum of both files.
        Assert.Equal(("German – thorsten (high)", "de_DE", 63_000_000L, 1), (thorsten!.DisplayName, thorsten.Language, thorsten.SizeBytes, thorsten.NumSpeakers));
        // Both URLs end with the file paths from the manifest, appended to a base the catalogue
        // supplies.
        Assert.EndsWith("/de/thorsten/high/de_DE-thorsten-high.onnx", thorsten.OnnxUrl);
        Assert.EndsWith("/de/thorsten/high/de_DE-thorsten-high.onnx.json", thorsten.OnnxJsonUrl);
        // FindAsync also returns null for the incomplete voice, so a lookup applies the same
        // completeness rule as the listing.
        Assert.Null(await catalog.FindAsync("de_DE-eva-x_low"));
    }

    [Fact]
    public async Task A_saved_provider_key_is_written_beside_the_agents_and_used_by_the_next_llm_call()
    {
        using var server = new ChatCompletionsServer("Antwort", 1, 1);
        using var app = new AppFactory();
        // Agents.json is seeded with LLM settings that point at the local chat server and with one
        // agent. This lets the test show that saving a key leaves those sections intact.
        var agentFile = Path.Combine(app.DataFolder, "Agents.json");
        await File.WriteAllTextAsync(agentFile, JsonSerializer.Serialize(new AgentStoreFile
        {
            Llm = new AgentStoreLlmSettings { Mode = "OpenAi", Model = "datei-modell", BaseUrl = server.BaseUrl },
            Agents = [new AiAgent { Name = "Rechercheur" }]
        }, AgentStoreFile.JsonOptions));
        var providerStore = app.Services.GetRequiredService<WorkflowAgentProviderStore>();

        // The saved key is stored under WorkflowAgentProviders keyed by provider name, while the
        // agents and the Llm model stay as seeded.
        await providerStore.SaveApiKeyAsync("OpenAi", "sk-eins");
        var file = JsonSerializer.Deserialize<AgentStoreFile>(await File.ReadAllTextAsync(agentFile), AgentStoreFile.JsonOptions)!;
        Assert.Equal(("OpenAi", "sk-eins"), (file.WorkflowAgentProviders["OpenAi"].Name, file.WorkflowAgentProviders["OpenAi"].ApiKey));
        Assert.Equal("Rechercheur", file.Agents.Single().Name);
        Assert.Equal("datei-modell", file.Llm!.Model);

        // Each call resolves the resolver inside a fresh scope from the host and sends one user
        // message. The chat server therefore records exactly one request per call.
        async Task CallAsync() => await app.WithAsync<ITeamLlmFallbackResolver>(async resolver =>
            await (await resolver.ResolveAsync(null)).Provider.CompleteAsync(new LlmRequest([new ChatMessage("user", "Hallo")])));
        await CallAsync();
        // The second save uses the lower-case name "openai". The next request still carries the
        // new key, so the provider name matches regardless of case and the newer key replaces the
        // older one between calls.
        await providerStore.SaveApiKeyAsync("openai", "sk-zwei");
        await CallAsync();
        Assert.Equal(["Bearer sk-eins", "Bearer sk-zwei"], server.Requests.Select(r => r.Authorization));
        // Both requests use the model named in the file.
        Assert.All(server.Requests, r => Assert.Contains("\"model\":\"datei-modell\"", r.Body));
    }

    [Fact]
    public void PromptAnalysis_names_the_missing_required_sources()
    {
        TaskSource url = new(TaskSourceKind.Url, "https://example.org"), file = new(TaskSourceKind.FilePath, "uploads/a.pdf");
        // A default analysis requires no sources, so even an empty list yields null.
        Assert.Null(new PromptAnalysis().DescribeMissingRequiredSources([]));

        // Here URLs and files are both required but RequiresBothUrlsAndFiles is false, so either
        // kind satisfies the check. With no sources, the file reason is returned.
        var either = new PromptAnalysis { RequiresUrls = true, RequiresFiles = true, RequiresFilesReason = "Datei fehlt." };
        Assert.Null(either.DescribeMissingRequiredSources([file]));
        Assert.Equal("Datei fehlt.", either.DescribeMissingRequiredSources([]));
        // When no reason is set, the message is a generic German sentence saying that neither a
        // URL nor a file was given.
        Assert.Contains("weder eine URL angegeben noch eine Datei", new PromptAnalysis { RequiresUrls = true, RequiresFiles = true }.DescribeMissingRequiredSources([]));

        // When both kinds are required, each missing kind adds its own message. The URL text is a
        // fixed sentence, and the file text is RequiresFilesReason. If both are missing they are
        // joined with one space, URL first.
        var both = new PromptAnalysis { RequiresUrls = true, RequiresFiles = true, RequiresBothUrlsAndFiles = true, RequiresFilesReason = "Datei fehlt." };
        Assert.Equal("Der Prompt bezieht sich auf eine konkrete Webseite, aber es wurde keine URL angegeben.", both.DescribeMissingRequiredSources([file]));
        Assert.Equal("Der Prompt bezieht sich auf eine konkrete Webseite, aber es wurde keine URL angegeben. Datei fehlt.", both.DescribeMissingRequiredSources([]));
        Assert.Null(both.DescribeMissingRequiredSources([url, file]));

        // Only URLs are required, so a file alone does not satisfy the check, and the URL reason
        // is returned.
        var urlOnly = new PromptAnalysis { RequiresUrls = true, RequiresUrlsReason = "URL fehlt." };
        Assert.Null(urlOnly.DescribeMissingRequiredSources([url]));
        Assert.Equal("URL fehlt.", urlOnly.DescribeMissingRequiredSources([file]));
    }

    [Fact]
    public void PlannerCalendarBuilder_lays_whole_weeks_and_puts_items_on_their_utc_day_in_time_order()
    {
        // Due dates are parsed with the invariant culture. Passing hasTime false marks an all-day
        // item.
        PlannerItem At(string title, string due, bool hasTime = true) =>
            new() { Title = title, DueDate = DateTimeOffset.Parse(due, CultureInfo.InvariantCulture), HasTime = hasTime };
        // "Vorabend" is due at 23:30 at offset −02:00, which is 01:30 UTC on the following day. It
        // therefore shares a day with "Früh" and "Spät", and its local day stays empty. "Ohne
        // Datum" has no due date and appears on no day.
        var items = new[]
        {
            At("Spät", "2026-03-11T15:00:00Z"), At("Früh", "2026-03-11T09:00:00Z"), At("Ganztags", "2026-03-11T18:00:00Z", hasTime: false),
            At("Vorabend", "2026-03-10T23:30:00-02:00"), At("Nächster Monat", "2026-04-02T10:00:00Z"), new PlannerItem { Title = "Ohne Datum" }
        };

        // The last argument is today, and only that day gets IsToday.
        var march = PlannerCalendarBuilder.Build(items, 2026, 3, new DateOnly(2026, 3, 20));
        // Weeks run Monday to Sunday. March begins midweek, so the grid starts on the Monday in
        // February and ends on the Sunday in April: six weeks of seven days, 42 cells.
        // GridEndExclusive is midnight UTC after the last Sunday.
        Assert.Equal(6, march.Weeks.Count);
        var days = march.Weeks.SelectMany(w => w.Days).ToList();
        Assert.All(march.Weeks, w => Assert.Equal(7, w.Days.Count));
        Assert.Equal((new DateOnly(2026, 2, 23), DayOfWeek.Monday, true), (days[0].Date, days[0].Date.DayOfWeek, days[0].IsOutsideMonth));
        Assert.Equal((new DateOnly(2026, 4, 5), DayOfWeek.Sunday), (days[^1].Date, days[^1].Date.DayOfWeek));
        Assert.Equal(new DateTimeOffset(2026, 2, 23, 0, 0, 0, TimeSpan.Zero), march.GridStart);
        Assert.Equal(new DateTimeOffset(2026, 4, 6, 0, 0, 0, TimeSpan.Zero), march.GridEndExclusive);
        Assert.Equal([new DateOnly(2026, 3, 20)], days.Where(d => d.IsToday).Select(d => d.Date));
        // All-day items come first, even "Ganztags" at 18:00. Timed items follow by UTC time:
        // Vorabend at 01:30, Früh at 09:00, Spät at 15:00.
        Assert.Equal(["Ganztags", "Vorabend", "Früh", "Spät"], days.Single(d => d.Date == new DateOnly(2026, 3, 11)).Items.Select(i => i.Title));
        // Cells outside the month still receive their items.
        Assert.Equal(["Nächster Monat"], days.Single(d => d.Date == new DateOnly(2026, 4, 2)).Items.Select(i => i.Title));
        Assert.Empty(days.Single(d => d.Date == new DateOnly(2026, 3, 10)).Items);

        // June starts on a Monday, so the grid begins on the 1st and needs only five weeks. Today
        // may be left out.
        var june = PlannerCalendarBuilder.Build([], 2026, 6);
        Assert.Equal((new DateOnly(2026, 6, 1), 5), (june.Weeks[0].Days[0].Date, june.Weeks.Count));
        // ResolveAnchor takes the month before the year. With no date it returns the first of that
        // month. A given date is returned unchanged, even when it lies in another month.
        Assert.Equal(new DateOnly(2026, 3, 1), PlannerCalendarBuilder.ResolveAnchor(null, 3, 2026));
        Assert.Equal(new DateOnly(2026, 5, 9), PlannerCalendarBuilder.ResolveAnchor(new DateOnly(2026, 5, 9), 3, 2026));
    }

    [Fact]
    public void WhisperModelInfo_shows_sizes_in_decimal_megabytes_below_a_gigabyte()
    {
        var culture = CultureInfo.CurrentCulture;
        // Sizes are formatted with the current culture, so it is pinned to invariant for the
        // decimal point. The finally block restores the previous culture for later tests.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        try
        {
            static string Size(long bytes) => new WhisperModelInfo("m", "M", "m.bin", bytes, "http://127.0.0.1/m.bin", "de").DisplaySize;
            // Units are decimal. 147,951,465 bytes is 147.95 MB and rounds to "148 MB".
            // 999,999,999 stays in MB and rounds to "1000 MB". From 1,000,000,000 bytes the unit
            // is GB, with whole numbers shown without decimals and 1.5e9 shown as "1.5 GB".
            Assert.Equal("148 MB", Size(147_951_465));
            Assert.Equal("1000 MB", Size(999_999_999));
            Assert.Equal("1 GB", Size(1_000_000_000));
            Assert.Equal("1.5 GB", Size(1_500_000_000));
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }
}
