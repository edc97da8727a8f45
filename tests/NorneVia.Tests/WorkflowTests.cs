/*
 * These tests cover workflow execution at four levels. An end-to-end test runs a confirmed plan
 * through the hosted app and checks the run on its share page. Engine tests use PrepareAsync to
 * combine an in-memory store, a run and StepDouble capabilities; they then inspect the same
 * TaskRun object that the engine changed. LlmCapability tests use a FakeResolver, and resolver
 * tests use a RecordingFactory that captures the agent the resolver builds. The OpenAI-compatible
 * client is tested against a local ChatCompletionsServer.
 */
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using NorneVia.Core;
using NorneVia.Domain;
using NorneVia.Llm;
using NorneVia.Orchestrator;
using NorneVia.Tests.Helpers;

namespace NorneVia.Tests;

/// <summary>Workflow execution: the engine's rules, the capabilities and the LLM providers behind them.</summary>
public sealed class WorkflowTests
{
    /// <summary>
    /// A "format" parameter is set only when a format is given; otherwise Parameters stays empty.
    /// </summary>
    private static PlannedCapability Step(int order, CapabilityType type, string label, string? format = null) =>
        new() { Order = order, Type = type, Label = label, Parameters = format is null ? [] : new() { ["format"] = format } };

    [Fact]
    public async Task A_confirmed_plan_runs_through_the_programs_capabilities_to_a_shared_markdown_artifact()
    {
        // The services are taken from a scope created here and disposed once the run has finished.
        using var app = new AppFactory();
        Guid runId;
        using (var scope = app.Services.CreateScope())
        {
            var runs = scope.ServiceProvider.GetRequiredService<ITaskRunStore>();
            var run = await runs.CreateAsync(new TaskRequest { Prompt = "Marktanalyse E-Autos" });
            // The plan must be marked confirmed, because the engine refuses unconfirmed plans (see
            // Engine_refuses_an_unconfirmed_plan).
            run.Plan = new WorkflowPlan
            {
                IsConfirmed = true,
                Steps = [Step(1, CapabilityType.Search, "Quellen suchen"), Step(2, CapabilityType.Synthesize, "Zusammenführen"),
                         Step(3, CapabilityType.Generate, "Bericht erstellen", "report"), Step(4, CapabilityType.Deliver, "Bereitstellen")]
            };
            // This token makes the run reachable at /share/markt, which is checked at the end of
            // the test.
            run.ShareToken = "markt";
            await runs.SaveAsync(run);
            runId = run.Id;
            await scope.ServiceProvider.GetRequiredService<IWorkflowEngine>().RunAsync(runId);
        }

        // The run is read back through the store, so the checks below see its stored state.
        var done = await app.WithAsync<ITaskRunStore, TaskRun?>(r => r.GetAsync(runId));
        Assert.Equal(RunState.Completed, done!.State);
        Assert.Equal(100, done.Progress);
        var outputs = done.Executions.Select(e => e.Output).ToList();
        Assert.StartsWith("## Suchergebnisse: Marktanalyse E-Autos", outputs[0]);
        Assert.StartsWith("## Synthese: Marktanalyse E-Autos", outputs[1]);
        Assert.StartsWith("# Bericht: Marktanalyse E-Autos", outputs[2]);
        // Only the first three steps are checked for tokens; the Deliver step is left out.
        Assert.All(done.Executions.Take(3), e => Assert.True(e.InputTokens > 0 && e.OutputTokens > 0));
        // Synthesize receives more input tokens than Search because earlier step outputs become
        // part of the input, as the token check in the system prompt test shows.
        Assert.True(done.Executions[1].InputTokens > done.Executions[0].InputTokens);
        // Only the report produced by Generate becomes an artifact, stored as Markdown with
        // exactly that step's output.
        var artifact = Assert.Single(done.FinalArtifacts);
        Assert.Equal((ArtifactKind.Markdown, outputs[2]), (artifact.Kind, artifact.Content));

        var share = await app.Browser().PageAsync("/share/markt");
        Assert.Contains($"/share/markt/artifacts/{artifact.Id}", share);
        Assert.Contains("# Bericht: Marktanalyse E-Autos", share);
    }

    /// <summary>
    /// The behaviour runs inside ExecuteAsync before Task.FromResult is reached, so a throwing
    /// behaviour throws from the call itself rather than returning a faulted task.
    /// </summary>
    private sealed class StepDouble(CapabilityType type, Func<PlannedCapability, string> behaviour) : ICapability
    {
        public int Calls { get; private set; }
        public CapabilityType Type => type;

        public Task<CapabilityExecution> ExecuteAsync(PlannedCapability step, TaskRun run, CancellationToken ct = default)
        {
            Calls++;
            return Task.FromResult(new CapabilityExecution { Status = ExecutionStatus.Completed, Output = behaviour(step) });
        }
    }

    /// <summary>
    /// The engine receives only the capabilities passed in, so any step type without one has no
    /// capability behind it.
    /// </summary>
    private static async Task<(WorkflowEngine Engine, ITaskRunStore Store, TaskRun Run)> PrepareAsync(bool confirmed, ICapability[] capabilities, params PlannedCapability[] steps)
    {
        var store = new InMemoryTaskRunStore();
        var run = await store.CreateAsync(new TaskRequest { Prompt = "p" });
        run.Plan = new WorkflowPlan { IsConfirmed = confirmed, Steps = [.. steps] };
        return (new WorkflowEngine(store, capabilities, NullLogger<WorkflowEngine>.Instance), store, run);
    }

    [Fact]
    public async Task Engine_refuses_an_unconfirmed_plan()
    {
        var (engine, _, run) = await PrepareAsync(false, [], Step(1, CapabilityType.Search, "Suchen"));
        await Assert.ThrowsAsync<InvalidOperationException>(() => engine.RunAsync(run.Id));
        // The state is still Queued, so the refusal happens before anything about the run changes.
        Assert.Equal(RunState.Queued, run.State);
    }

    [Fact]
    public async Task Engine_pauses_at_human_approval_and_resumes_without_repeating_finished_steps()
    {
        var search = new StepDouble(CapabilityType.Search, _ => "gefunden");
        var generate = new StepDouble(CapabilityType.Generate, _ => "erstellt");
        var (engine, _, run) = await PrepareAsync(true, [search, generate],
            Step(1, CapabilityType.Search, "Suchen"), Step(2, CapabilityType.HumanApproval, "Freigabe"), Step(3, CapabilityType.Generate, "Erstellen"));

        await engine.RunAsync(run.Id);
        Assert.Equal(RunState.WaitingForApproval, run.State);
        // The first pass stops at the approval step: step 1 is done, step 2 waits, and step 3 has
        // not been touched.
        Assert.Equal([ExecutionStatus.Completed, ExecutionStatus.WaitingForConfirmation, ExecutionStatus.Pending], run.Executions.Select(e => e.Status));

        // Setting the status directly stands in for approval; the second RunAsync call then
        // resumes from there.
        run.Executions[1].Status = ExecutionStatus.Completed;
        await engine.RunAsync(run.Id);
        Assert.Equal(RunState.Completed, run.State);
        // Each double is called exactly once, so the search step that already finished is not run
        // again.
        Assert.Equal((1, 1), (search.Calls, generate.Calls));
        Assert.Equal(["gefunden", null, "erstellt"], run.Executions.Select(e => e.Output));
    }

    [Fact]
    public async Task Engine_fails_the_run_with_the_throwing_steps_message_runs_later_steps_and_skips_types_without_capability()
    {
        // The exception is thrown from ExecuteAsync; the engine marks that step Failed and carries
        // on with the later steps.
        var extract = new StepDouble(CapabilityType.Extract, _ => throw new InvalidOperationException("Quelle nicht erreichbar"));
        var generate = new StepDouble(CapabilityType.Generate, _ => "erstellt");
        var (engine, _, run) = await PrepareAsync(true, [extract, generate],
            Step(1, CapabilityType.Extract, "Extrahieren"), Step(2, CapabilityType.Review, "Prüfen"), Step(3, CapabilityType.Generate, "Erstellen"));

        await engine.RunAsync(run.Id);
        Assert.Equal(RunState.Failed, run.State);
        // The message holds the number of failed steps, then the step label in quotes and the
        // exception message.
        Assert.Equal("1 Schritt(e) fehlgeschlagen: 'Extrahieren': Quelle nicht erreichbar", run.ErrorMessage);
        Assert.Equal([ExecutionStatus.Failed, ExecutionStatus.Skipped, ExecutionStatus.Completed], run.Executions.Select(e => e.Status));
        // Review has no registered capability, so it is Skipped with this message, and Generate
        // still runs after the earlier failure.
        Assert.Equal("No capability registered", run.Executions[1].StatusMessage);
    }

    [Fact]
    public async Task Engine_leaves_a_cancelled_run_cancelled()
    {
        using var cancellation = new CancellationTokenSource();
        // The token is cancelled while the first step runs, and the step itself still returns
        // normally.
        var search = new StepDouble(CapabilityType.Search, _ => { cancellation.Cancel(); return "gefunden"; });
        var (engine, store, run) = await PrepareAsync(true, [search],
            Step(1, CapabilityType.Search, "Suchen"), Step(2, CapabilityType.Search, "Weiter suchen"));

        // The cancellation reaches the caller as an exception, while the store keeps the run as
        // Cancelled and the second step never starts.
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => engine.RunAsync(run.Id, cancellation.Token));
        Assert.Equal(RunState.Cancelled, (await store.GetAsync(run.Id))!.State);
        Assert.Equal(1, search.Calls);
    }

    /// <summary>
    /// The team id is ignored; every call returns a FakeLlmProvider with the model "fake-model".
    /// </summary>
    private sealed class FakeResolver : ITeamLlmFallbackResolver
    {
        public Task<(ILlmProvider Provider, string Model)> ResolveAsync(Guid? teamId, CancellationToken ct = default) =>
            Task.FromResult<(ILlmProvider, string)>((new FakeLlmProvider(), "fake-model"));
    }

    [Fact]
    public async Task Each_llm_step_type_and_generate_format_gets_the_system_prompt_of_its_kind()
    {
        var run = new TaskRun { Request = new TaskRequest { Prompt = "Solarstrom" } };
        // This completed earlier execution adds its label as a heading and its output to the text
        // that later steps receive.
        run.Executions.Add(new CapabilityExecution { Status = ExecutionStatus.Completed, Label = "Vorher", Output = "Vorarbeit" });
        async Task<string> OutputAsync(CapabilityType type, string? format = null) =>
            (await new LlmCapability(type, new FakeResolver()).ExecuteAsync(Step(1, type, "Schritt", format), run)).Output!;

        Assert.StartsWith("## Suchergebnisse: Solarstrom", await OutputAsync(CapabilityType.Search));
        Assert.StartsWith("## Extrahierte Informationen: Solarstrom", await OutputAsync(CapabilityType.Extract));
        Assert.StartsWith("## Synthese: Solarstrom", await OutputAsync(CapabilityType.Synthesize));
        Assert.StartsWith("## Review: Solarstrom", await OutputAsync(CapabilityType.Review));
        Assert.StartsWith("```csharp", await OutputAsync(CapabilityType.Generate, "code"));
        Assert.StartsWith("<!DOCTYPE html>", await OutputAsync(CapabilityType.Generate, "HTML"));
        Assert.StartsWith("# Bericht: Solarstrom", await OutputAsync(CapabilityType.Generate, "report"));
        Assert.Contains("## Folie 1: Einleitung", await OutputAsync(CapabilityType.Generate, "slides"));
        // With no format, Generate produces a document headed by the prompt, followed by an
        // introduction section.
        Assert.StartsWith("# Solarstrom\n\n## Einleitung", await OutputAsync(CapabilityType.Generate));

        var result = await new LlmCapability(CapabilityType.Search, new FakeResolver()).ExecuteAsync(Step(1, CapabilityType.Search, "Suchen"), run);
        // The input text is "Task: Solarstrom", a blank line, "## Vorher" and "Vorarbeit", which
        // is 37 characters; 37 / 4 gives 9 input tokens. The agent name reported is the resolved
        // model.
        Assert.Equal(("fake-model", ("Task: Solarstrom\n\n## Vorher\nVorarbeit".Length) / 4), (result.UsedAgentName, result.InputTokens));
    }

    private sealed class RecordingFactory : ILlmProviderFactory
    {
        /// <summary>
        /// This holds the last AiAgent the resolver asked for, so the test can see the provider
        /// kind, URL and key it chose.
        /// </summary>
        public AiAgent? Last { get; private set; }
        public ILlmProvider Create(AiAgent agent) { Last = agent; return new FakeLlmProvider(); }
    }

    [Fact]
    public async Task TeamLlmFallbackResolver_takes_a_team_override_with_a_mode_and_else_the_template()
    {
        using var set = new StoreSet("Json");
        var teams = set.Teams();
        var overridden = new Team { LlmOverride = new TeamLlmSettings { Mode = "fake", Model = "team-model", BaseUrl = "http://127.0.0.1:9" } };
        // A mode of only whitespace counts as no override, so this team's model is not used.
        var blankMode = new Team { LlmOverride = new TeamLlmSettings { Mode = " ", Model = "ignoriert" } };
        var plain = new Team();
        foreach (var team in new[] { overridden, blankMode, plain })
            await teams.SaveAsync(team);
        var factory = new RecordingFactory();
        var resolver = new TeamLlmFallbackResolver(teams, factory, new AgentStoreLlmSettings { Mode = "OpenAi", Model = "vorlage", ApiKey = "k" });

        var (_, model) = await resolver.ResolveAsync(overridden.Id);
        // The override supplies the model and base URL, and "fake" maps to the Fake kind; the
        // template's key "k" is not carried over, so ApiKey is null.
        Assert.Equal(("team-model", AiProviderKind.Fake, "http://127.0.0.1:9", null), (model, factory.Last!.ProviderKind, factory.Last.BaseUrl, factory.Last.ApiKey));
        // No team id, a blank-mode team, a team without an override and an unknown id all fall
        // back to the template, which gives OpenAi with key "k".
        foreach (Guid? teamId in new Guid?[] { null, blankMode.Id, plain.Id, Guid.NewGuid() })
        {
            (_, model) = await resolver.ResolveAsync(teamId);
            Assert.Equal(("vorlage", AiProviderKind.OpenAi, "k"), (model, factory.Last.ProviderKind, factory.Last.ApiKey));
        }

        // An unrecognised mode with no model resolves to OpenAi with the model "gpt-4o-mini".
        var bare = new TeamLlmFallbackResolver(teams, factory, new AgentStoreLlmSettings { Mode = "unbekannt" });
        (_, model) = await bare.ResolveAsync(null);
        Assert.Equal(("gpt-4o-mini", AiProviderKind.OpenAi), (model, factory.Last.ProviderKind));
    }

    [Fact]
    public async Task OpenAiCompatible_client_sends_model_messages_and_bearer_key_and_reads_answer_and_usage()
    {
        // The server answers with this text and a usage of 12 prompt tokens and 5 completion
        // tokens, and it records every request it receives.
        using var server = new ChatCompletionsServer("Hallo aus dem Modell", 12, 5);
        var factory = new LlmProviderFactory(new WorkflowAgentProvidersOptions());
        var provider = factory.Create(new AiAgent { ProviderKind = AiProviderKind.OpenAi, BaseUrl = server.BaseUrl, Model = "test-model", ApiKey = "sk-test" });

        var response = await provider.CompleteAsync(new LlmRequest([new ChatMessage("system", "Sei knapp."), new ChatMessage("user", "Hallo")]));
        Assert.Equal(new LlmResponse("Hallo aus dem Modell", 12, 5), response);
        var (path, authorization, body) = Assert.Single(server.Requests);
        // The request goes to /v1/chat/completions under the base URL, with the API key sent as a
        // Bearer authorization header.
        Assert.Equal(("/v1/chat/completions", "Bearer sk-test"), (path, authorization));
        using var json = JsonDocument.Parse(body);
        Assert.Equal("test-model", json.RootElement.GetProperty("model").GetString());
        var messages = json.RootElement.GetProperty("messages");
        Assert.Equal(("system", "Sei knapp.", "user", "Hallo"),
            (messages[0].GetProperty("role").GetString(), messages[0].GetProperty("content").GetString(),
             messages[1].GetProperty("role").GetString(), messages[1].GetProperty("content").GetString()));
        // The Fake kind yields a FakeLlmProvider even without a URL, model or key.
        Assert.IsType<FakeLlmProvider>(factory.Create(new AiAgent { ProviderKind = AiProviderKind.Fake }));
    }
}
