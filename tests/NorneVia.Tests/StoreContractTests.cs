/*
 * Contract tests run against each store backend named in InlineData: "Json" and "Ef" for every
 * store, and also "Memory" for task runs. StoreSet builds the store. Every test saves through one
 * store instance and asserts through another instance from the same set, so a check passes only if
 * one instance can see what another saved. The tests fix each store's filters, sort orders,
 * paging, lookups by secondary key, updates and deletion. T0 is a fixed UTC instant, and the tests
 * add minutes, hours or days to it so that timestamp order alone decides list order.
 */
using NorneVia.Domain;
using NorneVia.Tests.Helpers;
using Monitor = NorneVia.Domain.Monitor;

namespace NorneVia.Tests;

/// <summary>
/// What every implementation of a store interface must do: keep what it is given, give it back
/// through a fresh instance, list with its filters and order, delete.
/// </summary>
public sealed class StoreContractTests
{
    private static readonly DateTimeOffset T0 = new(2026, 3, 10, 9, 0, 0, TimeSpan.Zero);

    /// <summary>
    /// The theory runs once per backend kind, each with its own disposable StoreSet.
    /// </summary>
    [Theory, InlineData("Json"), InlineData("Ef"), InlineData("Memory")]
    public async Task TaskRunStore_keeps_request_plan_executions_and_artifacts(string kind)
    {
        using var set = new StoreSet(kind);
        var writer = set.TaskRuns();
        // The run returned by CreateAsync is filled in afterwards and saved. Its id and UserId are
        // what the reader must find again.
        var run = await writer.CreateAsync(new TaskRequest
        {
            Prompt = "Bericht erstellen",
            Sources = [new TaskSource(TaskSourceKind.Url, "https://example.org")]
        }, Guid.NewGuid(), Guid.NewGuid());
        // Parameters is filled through a collection initializer on an existing dictionary. This
        // nested dictionary must survive the round trip.
        var step = new PlannedCapability { Order = 1, Type = CapabilityType.Generate, Label = "Erstellen", Parameters = { ["format"] = "report" } };
        run.Plan = new WorkflowPlan { IsConfirmed = true, Steps = [step] };
        // The execution points back to the step through PlannedCapabilityId. Its token counts and
        // nested artifacts must load unchanged.
        run.Executions.Add(new CapabilityExecution
        {
            PlannedCapabilityId = step.Id, Type = step.Type, Label = step.Label, Status = ExecutionStatus.Completed,
            Output = "# Ergebnis", InputTokens = 3, OutputTokens = 7, Artifacts = [new TaskArtifact { Name = "zwischen.md", Content = "z" }]
        });
        run.FinalArtifacts.Add(new TaskArtifact { Name = "ergebnis.md", Content = "# Ergebnis", MimeType = "text/markdown" });
        run.State = RunState.Completed;
        // The share token is a second lookup key. A token that was never saved must give null, not
        // another run.
        run.ShareToken = "geteilt";
        await writer.SaveAsync(run);

        var reader = set.TaskRuns();
        var loaded = await reader.GetAsync(run.Id);
        Assert.NotNull(loaded);
        Assert.Equal(RunState.Completed, loaded.State);
        Assert.Equal(run.UserId, loaded.UserId);
        Assert.Equal("https://example.org", Assert.Single(loaded.Request.Sources).Value);
        Assert.True(loaded.Plan!.IsConfirmed);
        Assert.Equal("report", Assert.Single(loaded.Plan.Steps).Parameters["format"]);
        var execution = Assert.Single(loaded.Executions);
        Assert.Equal((ExecutionStatus.Completed, "# Ergebnis", 3, 7), (execution.Status, execution.Output, execution.InputTokens, execution.OutputTokens));
        Assert.Equal("zwischen.md", Assert.Single(execution.Artifacts).Name);
        Assert.Equal("ergebnis.md", Assert.Single(loaded.FinalArtifacts).Name);
        // Progress is never assigned in this test, yet it reads 100 after loading this completed
        // run with its one completed execution.
        Assert.Equal(100, loaded.Progress);
        Assert.Equal(run.Id, (await reader.GetByShareTokenAsync("geteilt"))!.Id);
        Assert.Null(await reader.GetByShareTokenAsync("anderes"));
    }

    [Theory, InlineData("Json"), InlineData("Ef"), InlineData("Memory")]
    public async Task TaskRunStore_lists_newest_first_with_team_and_owner_filters_and_counts_states(string kind)
    {
        using var set = new StoreSet(kind);
        var writer = set.TaskRuns();
        Guid teamA = Guid.NewGuid(), teamB = Guid.NewGuid(), ownerA = Guid.NewGuid(), ownerB = Guid.NewGuid();
        // CreatedAt is T0 plus the given minutes, so a higher minute means a newer run. "drei" has
        // neither owner nor team.
        TaskRun Run(string prompt, int minute, Guid? owner, Guid? team, RunState state) =>
            new() { Request = new TaskRequest { Prompt = prompt }, CreatedAt = T0.AddMinutes(minute), UserId = owner, TeamId = team, State = state };
        foreach (var run in new[]
                 {
                     Run("eins", 1, ownerA, teamA, RunState.Completed),
                     Run("zwei", 2, ownerB, teamA, RunState.Failed),
                     Run("drei", 3, null, null, RunState.Completed),
                     Run("vier", 4, ownerA, teamB, RunState.Running)
                 })
            await writer.SaveAsync(run);

        var reader = set.TaskRuns();
        static string[] Prompts(IEnumerable<TaskRun> runs) => [.. runs.Select(r => r.Request.Prompt)];
        // With no filter, every run is listed with the newest CreatedAt first.
        Assert.Equal(["vier", "drei", "zwei", "eins"], Prompts(await reader.ListAsync()));
        // The team filter keeps only teamA's runs, still newest first.
        Assert.Equal(["zwei", "eins"], Prompts(await reader.ListAsync(teamId: teamA)));
        // Filtering by ownerA also returns "drei", which has no owner. Runs without a UserId pass
        // the owner filter, while runs of ownerB do not.
        Assert.Equal(["vier", "drei", "eins"], Prompts(await reader.ListAsync(ownerUserId: ownerA)));
        // Paging applies after the newest-first sort: skip 1 drops "vier", and take 2 returns
        // "drei" and "zwei".
        Assert.Equal(["drei", "zwei"], Prompts(await reader.ListAsync(skip: 1, take: 2)));
        // Summaries follow the same team filter and order as the full list.
        var summaries = await reader.ListSummaryAsync(teamId: teamA);
        Assert.Equal([("zwei", RunState.Failed), ("eins", RunState.Completed)], summaries.Select(s => (s.Prompt, s.State)));

        // Counts cover every state present. ofTeamA has only two entries, so states with no runs
        // are left out rather than counted as zero.
        var all = await reader.CountByStateAsync();
        Assert.Equal((2, 1, 1), (all[RunState.Completed], all[RunState.Failed], all[RunState.Running]));
        var ofTeamA = await reader.CountByStateAsync(teamA);
        Assert.Equal(2, ofTeamA.Count);
        Assert.False(ofTeamA.ContainsKey(RunState.Running));

        // The last entry of the newest-first list is the oldest run, "eins". Its deletion is
        // checked through fresh store instances.
        var first = (await reader.ListAsync()).Last();
        await set.TaskRuns().DeleteAsync(first.Id);
        Assert.Null(await set.TaskRuns().GetAsync(first.Id));
        Assert.Equal(3, (await set.TaskRuns().ListAsync()).Count);
    }

    [Theory, InlineData("Json"), InlineData("Ef")]
    public async Task AgentStore_lists_shared_and_team_agents_by_priority_then_name(string kind)
    {
        using var set = new StoreSet(kind);
        var writer = set.Agents();
        Guid teamA = Guid.NewGuid(), teamB = Guid.NewGuid();
        // "shared" has no TeamId, so it shows up in every team's list. Its Tags order and
        // ProviderKind must round-trip.
        var shared = new AiAgent { Name = "Zeta", Priority = 1, Tags = ["search", "web"], ProviderKind = AiProviderKind.Fake };
        await writer.SaveAsync(shared);
        await writer.SaveAsync(new AiAgent { Name = "Beta", Priority = 5, TeamId = teamA });
        await writer.SaveAsync(new AiAgent { Name = "Alpha", Priority = 5, TeamId = teamA, IsEnabled = false });
        await writer.SaveAsync(new AiAgent { Name = "Gamma", Priority = 9, TeamId = teamB });

        var reader = set.Agents();
        static string[] Names(IEnumerable<AiAgent> agents) => [.. agents.Select(a => a.Name)];
        // A team list holds that team's agents plus the shared ones, sorted by priority
        // descending, then by name. Alpha and Beta both have priority 5, so they are ordered by
        // name. The disabled Alpha stays in unless onlyEnabled is set.
        Assert.Equal(["Alpha", "Beta", "Zeta"], Names(await reader.ListAsync(teamA)));
        Assert.Equal(["Beta", "Zeta"], Names(await reader.ListAsync(teamA, onlyEnabled: true)));
        // Without a team, all agents are listed, so Gamma's priority 9 puts it first.
        Assert.Equal(["Gamma", "Alpha", "Beta", "Zeta"], Names(await reader.ListAsync()));
        var loaded = await reader.GetAsync(shared.Id);
        Assert.Equal(AiProviderKind.Fake, loaded!.ProviderKind);
        Assert.Equal(["search", "web"], loaded.Tags);

        // Saving a loaded agent under the same Id updates it in place. Omega replaces Zeta, and no
        // second copy appears.
        loaded.Name = "Omega";
        await reader.SaveAsync(loaded);
        await reader.DeleteAsync((await reader.ListAsync(teamB)).Single(a => a.Name == "Gamma").Id);
        Assert.Equal(["Alpha", "Beta", "Omega"], Names(await set.Agents().ListAsync()));
    }

    [Theory, InlineData("Json"), InlineData("Ef")]
    public async Task TeamStore_keeps_functional_roles_llm_override_and_theme(string kind)
    {
        using var set = new StoreSet(kind);
        var writer = set.Teams();
        // AnyAsync is false on an empty store and true after the first save.
        Assert.False(await writer.AnyAsync());
        var role = new FunctionalRoleDefinition { Name = "Vertrieb" };
        var team = new Team
        {
            Name = "Nord", OwnerId = Guid.NewGuid(), Theme = "forest", FunctionalRoles = [role],
            LlmOverride = new TeamLlmSettings { Mode = "OpenAi", Model = "m1", BaseUrl = "http://127.0.0.1:1", ApiKey = "k" }
        };
        await writer.SaveAsync(team);
        await writer.SaveAsync(new Team { Name = "Süd" });

        var reader = set.Teams();
        Assert.True(await reader.AnyAsync());
        var loaded = await reader.GetAsync(team.Id);
        Assert.Equal(("Nord", "forest"), (loaded!.Name, loaded.Theme));
        // Functional roles keep their own Id, not just their name.
        Assert.Equal((role.Id, "Vertrieb"), (loaded.FunctionalRoles.Single().Id, loaded.FunctionalRoles.Single().Name));
        Assert.Equal(("OpenAi", "m1", "k"), (loaded.LlmOverride!.Mode, loaded.LlmOverride.Model, loaded.LlmOverride.ApiKey));

        // The null Theme is saved and must overwrite the stored value, not keep "forest".
        loaded.Theme = null;
        await reader.SaveAsync(loaded);
        Assert.Null((await set.Teams().GetAsync(team.Id))!.Theme);
        await set.Teams().DeleteAsync(team.Id);
        Assert.Equal(["Süd"], (await set.Teams().ListAsync()).Select(t => t.Name));
    }

    [Theory, InlineData("Json"), InlineData("Ef")]
    public async Task ChatConversationStore_finds_latest_by_exact_run_and_lists_newest_first(string kind)
    {
        using var set = new StoreSet(kind);
        var writer = set.Conversations();
        Guid user = Guid.NewGuid(), runId = Guid.NewGuid();
        var older = new ChatConversation { UserId = user, UpdatedAt = T0, Messages = [new ChatMessage("user", "Hallo")] };
        var aboutRun = new ChatConversation { UserId = user, RunId = runId, UpdatedAt = T0.AddMinutes(1) };
        var newest = new ChatConversation { UserId = user, UpdatedAt = T0.AddMinutes(2) };
        foreach (var c in new[] { older, aboutRun, newest, new ChatConversation { UserId = Guid.NewGuid() } })
            await writer.SaveAsync(c);

        var reader = set.Conversations();
        // With no run id, the newest conversation by UpdatedAt is returned. With runId, only the
        // conversation tied to that run matches, even though "newest" was updated later.
        Assert.Equal(newest.Id, (await reader.GetLatestAsync(user, null))!.Id);
        Assert.Equal(aboutRun.Id, (await reader.GetLatestAsync(user, runId))!.Id);
        // Only this user's conversations are listed, newest UpdatedAt first, and take cuts the
        // list after the sort.
        Assert.Equal([newest.Id, aboutRun.Id, older.Id], (await reader.ListAsync(user)).Select(c => c.Id));
        Assert.Equal([newest.Id, aboutRun.Id], (await reader.ListAsync(user, take: 2)).Select(c => c.Id));
        // ListAllAsync ignores the user and includes the conversation of the other user.
        Assert.Equal(4, (await reader.ListAllAsync()).Count);
        // This compares against a new ChatMessage instance, so it passes only through value
        // equality of ChatMessage.
        Assert.Equal(new ChatMessage("user", "Hallo"), (await reader.GetAsync(older.Id))!.Messages.Single());

        await reader.DeleteAsync(older.Id);
        Assert.Null(await set.Conversations().GetAsync(older.Id));
    }

    [Theory, InlineData("Json"), InlineData("Ef")]
    public async Task EmailAccountStore_lists_only_the_teams_accounts_by_name(string kind)
    {
        using var set = new StoreSet(kind);
        var writer = set.EmailAccounts();
        Guid team = Guid.NewGuid();
        var support = new EmailAccount { Name = "Support", TeamId = team, Host = "imap.example.org", Port = 143, Username = "s", Password = "geheim" };
        await writer.SaveAsync(support);
        await writer.SaveAsync(new EmailAccount { Name = "Archiv", TeamId = team, IsEnabled = false });
        await writer.SaveAsync(new EmailAccount { Name = "Vertrieb", TeamId = Guid.NewGuid() });
        await writer.SaveAsync(new EmailAccount { Name = "Zentral" });

        var reader = set.EmailAccounts();
        // A team list holds only accounts with that TeamId, disabled ones included, sorted by
        // name. Unlike agents, the account without a team is left out.
        Assert.Equal(["Archiv", "Support"], (await reader.ListAsync(team)).Select(a => a.Name));
        Assert.Equal(["Support"], (await reader.ListAsync(team, onlyEnabled: true)).Select(a => a.Name));
        // Without a team, every account is listed by name.
        Assert.Equal(["Archiv", "Support", "Vertrieb", "Zentral"], (await reader.ListAsync()).Select(a => a.Name));
        var loaded = await reader.GetAsync(support.Id);
        // Host, port and password load back exactly as saved.
        Assert.Equal(("imap.example.org", 143, "geheim"), (loaded!.Host, loaded.Port, loaded.Password));

        await reader.DeleteAsync(support.Id);
        Assert.Equal(["Archiv"], (await set.EmailAccounts().ListAsync(team)).Select(a => a.Name));
    }

    [Theory, InlineData("Json"), InlineData("Ef")]
    public async Task EmailTemplateStore_lists_only_the_teams_templates_by_name(string kind)
    {
        using var set = new StoreSet(kind);
        var writer = set.EmailTemplates();
        Guid team = Guid.NewGuid();
        var welcome = new EmailTemplate { Name = "Willkommen", Subject = "Hallo", TeamId = team };
        await writer.SaveAsync(welcome);
        await writer.SaveAsync(new EmailTemplate { Name = "Absage", TeamId = team, IsEnabled = false });
        await writer.SaveAsync(new EmailTemplate { Name = "Fremd", TeamId = Guid.NewGuid() });

        var reader = set.EmailTemplates();
        // Templates follow the account rules: team-only, sorted by name, disabled ones dropped
        // only with onlyEnabled.
        Assert.Equal(["Absage", "Willkommen"], (await reader.ListAsync(team)).Select(t => t.Name));
        Assert.Equal(["Willkommen"], (await reader.ListAsync(team, onlyEnabled: true)).Select(t => t.Name));
        // Without a team filter, the template of the other team is counted too.
        Assert.Equal(3, (await reader.ListAsync()).Count);
        Assert.Equal("Hallo", (await reader.GetAsync(welcome.Id))!.Subject);

        await reader.DeleteAsync(welcome.Id);
        Assert.Null(await set.EmailTemplates().GetAsync(welcome.Id));
    }

    [Theory, InlineData("Json"), InlineData("Ef")]
    public async Task MonitorStore_keeps_sources_finds_by_slug_and_lists_due_ones(string kind)
    {
        using var set = new StoreSet(kind);
        var writer = set.Monitors();
        Guid team = Guid.NewGuid();
        // ListDueAsync is checked against the real clock, so the NextRunAt values are set relative
        // to UtcNow rather than T0.
        var now = DateTimeOffset.UtcNow;
        var due = new Monitor
        {
            Name = "Fällig", TeamId = team, FeedSlug = "feed-a", CreatedAt = T0, NextRunAt = now.AddMinutes(-5),
            Sources = [new TaskSource(TaskSourceKind.Url, "https://example.org/news")]
        };
        var later = new Monitor { Name = "Später", TeamId = team, CreatedAt = T0.AddDays(1), NextRunAt = now.AddHours(1) };
        await writer.SaveAsync(due);
        await writer.SaveAsync(later);
        // "Aus" is overdue but disabled, and "Ohne Termin" has no NextRunAt. Neither is due, so
        // only "Fällig" is listed.
        await writer.SaveAsync(new Monitor { Name = "Aus", IsEnabled = false, NextRunAt = now.AddMinutes(-5), CreatedAt = T0.AddDays(2) });
        await writer.SaveAsync(new Monitor { Name = "Ohne Termin", CreatedAt = T0.AddDays(3) });

        var reader = set.Monitors();
        Assert.Equal([due.Id], (await reader.ListDueAsync()).Select(m => m.Id));
        // Monitors are listed newest CreatedAt first, so "later" (T0 plus one day) precedes "due".
        Assert.Equal([later.Id, due.Id], (await reader.ListAsync(team)).Select(m => m.Id));
        Assert.Equal(["Ohne Termin", "Aus", "Später", "Fällig"], (await reader.ListAsync()).Select(m => m.Name));
        var bySlug = await reader.GetBySlugAsync("feed-a");
        // Sources round-trip and compare by value against a new TaskSource. A slug that was never
        // saved gives null.
        Assert.Equal(new TaskSource(TaskSourceKind.Url, "https://example.org/news"), bySlug!.Sources.Single());
        Assert.Null(await reader.GetBySlugAsync("feed-b"));

        await reader.DeleteAsync(due.Id);
        Assert.Null(await set.Monitors().GetAsync(due.Id));
    }

    [Theory, InlineData("Json"), InlineData("Ef")]
    public async Task NoteItemStore_lists_a_users_notes_recently_updated_first(string kind)
    {
        using var set = new StoreSet(kind);
        var writer = set.Notes();
        var user = Guid.NewGuid();
        var old = new NoteItem { UserId = user, Title = "Alt", Content = "a", UpdatedAt = T0 };
        var fresh = new NoteItem { UserId = user, Title = "Neu", Content = "b", UpdatedAt = T0.AddHours(1) };
        foreach (var note in new[] { old, fresh, new NoteItem { UserId = Guid.NewGuid(), Title = "Fremd" } })
            await writer.SaveAsync(note);

        var reader = set.Notes();
        // Only this user's notes are listed, most recently updated first.
        Assert.Equal(["Neu", "Alt"], (await reader.ListForUserAsync(user)).Select(n => n.Title));
        // ListAllAsync also includes the other user's note.
        Assert.Equal(3, (await reader.ListAllAsync()).Count);
        Assert.Equal("a", (await reader.GetAsync(old.Id))!.Content);

        await reader.DeleteAsync(old.Id);
        Assert.Equal(["Neu"], (await set.Notes().ListForUserAsync(user)).Select(n => n.Title));
    }

    [Theory, InlineData("Json"), InlineData("Ef")]
    public async Task PlannerItemStore_gives_a_user_the_teams_items_and_their_own_personal_ones_by_due_date(string kind)
    {
        using var set = new StoreSet(kind);
        var writer = set.PlannerItems();
        Guid team = Guid.NewGuid(), user = Guid.NewGuid();
        var teamItem = new PlannerItem { Title = "Team", TeamId = team, UserId = Guid.NewGuid(), Visibility = PlannerVisibility.Team, DueDate = T0.AddDays(2), Priority = PlannerPriority.High };
        var own = new PlannerItem { Title = "Eigen", TeamId = team, UserId = user, Visibility = PlannerVisibility.Personal, DueDate = T0.AddDays(1) };
        await writer.SaveAsync(teamItem);
        await writer.SaveAsync(own);
        await writer.SaveAsync(new PlannerItem { Title = "Fremd persönlich", TeamId = team, UserId = Guid.NewGuid(), Visibility = PlannerVisibility.Personal });
        await writer.SaveAsync(new PlannerItem { Title = "Anderes Team", TeamId = Guid.NewGuid(), UserId = user, Visibility = PlannerVisibility.Team });

        var reader = set.PlannerItems();
        // A user gets the team's Team-visible items plus their own Personal items in that team,
        // sorted by due date ascending: "Eigen" at one day, then "Team" at two days. Another
        // user's personal item and the user's item in another team are left out.
        Assert.Equal(["Eigen", "Team"], (await reader.ListForUserAsync(team, user)).Select(p => p.Title));
        Assert.Equal(4, (await reader.ListAllAsync()).Count);
        var loaded = await reader.GetAsync(teamItem.Id);
        // DateTimeOffset equality compares instants, so this checks that the due time comes back
        // as the same moment.
        Assert.Equal((PlannerPriority.High, T0.AddDays(2)), (loaded!.Priority, loaded.DueDate));

        await reader.DeleteAsync(own.Id);
        Assert.Equal(["Team"], (await set.PlannerItems().ListForUserAsync(team, user)).Select(p => p.Title));
    }

    [Theory, InlineData("Json"), InlineData("Ef")]
    public async Task SeatBookingStore_finds_by_checkout_session_and_lists_newest_first(string kind)
    {
        using var set = new StoreSet(kind);
        var writer = set.SeatBookings();
        Guid team = Guid.NewGuid();
        var first = new TeamSeatBooking
        {
            TeamId = team, StripeCheckoutSessionId = "cs_1", SeatCount = 3, Status = SeatBookingStatus.Paid,
            StartsAt = new DateOnly(2026, 1, 1), EndsAt = new DateOnly(2026, 12, 31), CreatedAt = T0
        };
        var second = new TeamSeatBooking { TeamId = team, StripeCheckoutSessionId = "cs_2", CreatedAt = T0.AddDays(1) };
        var other = new TeamSeatBooking { TeamId = Guid.NewGuid(), StripeCheckoutSessionId = "cs_3", CreatedAt = T0.AddDays(2) };
        foreach (var booking in new[] { first, second, other })
            await writer.SaveAsync(booking);

        var reader = set.SeatBookings();
        // Bookings are listed per team, newest CreatedAt first. ListAllAsync spans all teams in
        // the same order.
        Assert.Equal([second.Id, first.Id], (await reader.ListAsync(team)).Select(b => b.Id));
        Assert.Equal([other.Id, second.Id, first.Id], (await reader.ListAllAsync()).Select(b => b.Id));
        var found = await reader.GetByCheckoutSessionIdAsync("cs_1");
        // A lookup by checkout session id returns the full booking, including its seat count,
        // status and DateOnly end.
        Assert.Equal((3, SeatBookingStatus.Paid, new DateOnly(2026, 12, 31)), (found!.SeatCount, found.Status, found.EndsAt));
        Assert.Equal(second.Id, (await reader.GetAsync(second.Id))!.Id);
    }

    [Theory, InlineData("Json"), InlineData("Ef")]
    public async Task TeamChatStore_lists_a_participants_conversations_recently_updated_first(string kind)
    {
        using var set = new StoreSet(kind);
        var writer = set.TeamChats();
        Guid anna = Guid.NewGuid(), ben = Guid.NewGuid();
        var both = new TeamChatConversation
        {
            ParticipantUserIds = [anna, ben], UpdatedAt = T0,
            Messages = [new TeamChatMessage { SenderId = ben, SenderName = "Ben", Content = "Hallo Anna" }]
        };
        var annaOnly = new TeamChatConversation { ParticipantUserIds = [anna], UpdatedAt = T0.AddHours(1) };
        foreach (var c in new[] { both, annaOnly, new TeamChatConversation { ParticipantUserIds = [ben] } })
            await writer.SaveAsync(c);

        var reader = set.TeamChats();
        // A conversation is listed for each user in ParticipantUserIds, latest UpdatedAt first.
        // The conversation with only ben is not listed for anna.
        Assert.Equal([annaOnly.Id, both.Id], (await reader.ListForUserAsync(anna)).Select(c => c.Id));
        // Messages are stored inside their conversation and load back with it.
        Assert.Equal("Hallo Anna", (await reader.GetAsync(both.Id))!.Messages.Single().Content);
        Assert.Equal(3, (await reader.ListAllAsync()).Count);

        await reader.DeleteAsync(both.Id);
        Assert.Equal([annaOnly.Id], (await set.TeamChats().ListForUserAsync(anna)).Select(c => c.Id));
    }

    [Theory, InlineData("Json"), InlineData("Ef")]
    public async Task TeamSubscriptionStore_keeps_one_subscription_a_team(string kind)
    {
        using var set = new StoreSet(kind);
        var team = Guid.NewGuid();
        // The store is keyed by TeamId. A second save for the same team replaces the first, so
        // ListAllAsync counts two entries for three saves.
        await set.Subscriptions().SaveAsync(new TeamSubscription { TeamId = team, SeatCount = 5, Status = SubscriptionStatus.Active, StripeSubscriptionId = "sub_1" });
        await set.Subscriptions().SaveAsync(new TeamSubscription { TeamId = team, SeatCount = 3, Status = SubscriptionStatus.PastDue, StripeSubscriptionId = "sub_2" });
        await set.Subscriptions().SaveAsync(new TeamSubscription { TeamId = Guid.NewGuid(), SeatCount = 1 });

        var reader = set.Subscriptions();
        Assert.Equal(2, (await reader.ListAllAsync()).Count);
        var current = await reader.GetAsync(team);
        Assert.Equal((3, SubscriptionStatus.PastDue), (current!.SeatCount, current.Status));
        // Lookup by subscription id finds only the current record. The replaced "sub_1" is gone.
        Assert.Equal(team, (await reader.GetByStripeSubscriptionIdAsync("sub_2"))!.TeamId);
        Assert.Null(await reader.GetByStripeSubscriptionIdAsync("sub_1"));
    }
}
