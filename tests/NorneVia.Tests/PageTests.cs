/*
 * Drives the web pages end to end through an AppFactory host. Each test seeds data directly into
 * stores with WithAsync. It then gets a browser, either signed in through SignedInAsync or
 * anonymous through Browser. It issues GETs and form POSTs and checks both the returned HTML and
 * what the stores hold afterwards. Most assertions search the rendered markup for German UI text,
 * element ids or CSS classes. RowWith narrows a check to one table row, and DayCell narrows it to
 * one planner day cell, so a match elsewhere on the page cannot satisfy it.
 */
using System.Net;
using Microsoft.AspNetCore.Identity;
using NorneVia.Core;
using NorneVia.Domain;
using NorneVia.Infrastructure;
using NorneVia.Tests.Helpers;

namespace NorneVia.Tests;

/// <summary>The pages as a user uses them, through the running program.</summary>
public sealed class PageTests
{
    /// <summary>
    /// Builds an unsaved user whose email is derived from the name. Role defaults to "User", and a
    /// null teamId gives a user without a team, which the SuperAdmin tests use.
    /// </summary>
    private static User Member(string name, Guid? teamId, string role = "User") =>
        new() { Username = name, Email = $"{name}@example.org", TeamId = teamId, Role = role };

    [Fact]
    public async Task Setup_creates_the_first_super_admin_and_signs_them_in_and_Login_signs_in_again()
    {
        using var app = new AppFactory();
        // With false the redirect is not followed, so the Location header shows directly that an
        // empty user store sends the root page to setup.
        Assert.Equal("/Setup", (await app.Browser(false).GetAsync("/")).Headers.Location!.OriginalString);
        var browser = app.Browser();

        // An empty email field and a mismatched confirmation each return the form with its error
        // message. AnyAsync confirms neither post created a user.
        var missing = await browser.PostFormAsync("/Setup", ("Username", "admin"), ("Email", ""), ("Password", "pw1"), ("ConfirmPassword", "pw1"));
        Assert.Contains("Bitte alle Felder ausfüllen.", await missing.TextAsync());
        var mismatch = await browser.PostFormAsync("/Setup", ("Username", "admin"), ("Email", "a@example.org"), ("Password", "pw1"), ("ConfirmPassword", "pw2"));
        Assert.Contains("Die Passwörter stimmen nicht überein.", await mismatch.TextAsync());
        Assert.False(await app.WithAsync<IUserStore, bool>(u => u.AnyAsync()));

        var created = await browser.PostFormAsync("/Setup", ("Username", "admin"), ("Email", "a@example.org"), ("Password", "pw1"), ("ConfirmPassword", "pw1"));
        // The browser follows the redirect after a successful setup. Landing on the planner rather
        // than the login page shows the new account is already signed in.
        Assert.Equal("/Planner", created.RequestMessage!.RequestUri!.AbsolutePath);
        var user = Assert.Single(await app.WithAsync<IUserStore, IReadOnlyList<User>>(u => u.ListAsync()));
        Assert.Equal(("admin", "SuperAdmin", (Guid?)null), (user.Username, user.Role, user.TeamId));
        // The stored hash is checked with the ASP.NET Core Identity hasher. Only Failed is
        // rejected, so a SuccessRehashNeeded result would also pass.
        Assert.NotEqual(PasswordVerificationResult.Failed, new PasswordHasher<User>().VerifyHashedPassword(user, user.PasswordHash!, "pw1"));

        // Once a user exists, a second setup post adds nobody. An anonymous GET of /Setup is then
        // redirected to the root instead of showing the form.
        await browser.PostFormAsync("/Setup", ("Username", "zweiter"), ("Email", "z@example.org"), ("Password", "x"), ("ConfirmPassword", "x"));
        Assert.Single(await app.WithAsync<IUserStore, IReadOnlyList<User>>(u => u.ListAsync()));
        Assert.Equal("/", (await app.Browser(false).GetAsync("/Setup")).Headers.Location!.OriginalString);

        var stranger = app.Browser();
        // A fresh browser without a session is sent to the login page when it asks for the
        // planner.
        Assert.Equal("/Login", (await stranger.GetAsync("/Planner")).RequestMessage!.RequestUri!.AbsolutePath);
        var wrong = await stranger.PostFormAsync("/Login", ("Username", "admin"), ("Password", "falsch"));
        Assert.Contains("Benutzername oder Passwort ist falsch.", await wrong.TextAsync());
        // Signing in with the username in upper case succeeds, so the lookup must ignore case.
        var right = await stranger.PostFormAsync("/Login", ("Username", "ADMIN"), ("Password", "pw1"));
        Assert.Equal("/Planner", right.RequestMessage!.RequestUri!.AbsolutePath);
    }

    [Fact]
    public async Task AdminUsers_shows_the_teams_users_with_roles_presence_and_seats_and_deletes_others_but_not_oneself()
    {
        using var app = new AppFactory();
        var role = new FunctionalRoleDefinition { Name = "Vertrieb" };
        var team = new Team { Name = "Nord", FunctionalRoles = [role] };
        var today = DateOnly.FromDateTime(DateTime.UtcNow);
        await app.WithAsync<ITeamStore>(t => t.SaveAsync(team));
        // The subscription grants 1 seat. Of the three bookings, only the paid one covering today
        // adds seats: 1 + 1 = 2. The pending booking and the paid booking that ended thirty days
        // ago add nothing, which yields the "3 of 2" seat line asserted below.
        await app.WithAsync<ITeamSubscriptionStore>(s => s.SaveAsync(new TeamSubscription { TeamId = team.Id, SeatCount = 1, Status = SubscriptionStatus.Active }));
        await app.WithAsync<ISeatBookingStore>(async s =>
        {
            await s.SaveAsync(new TeamSeatBooking { TeamId = team.Id, StripeCheckoutSessionId = "cs_paid", SeatCount = 1, Status = SeatBookingStatus.Paid, StartsAt = today.AddDays(-1), EndsAt = today.AddDays(30) });
            await s.SaveAsync(new TeamSeatBooking { TeamId = team.Id, StripeCheckoutSessionId = "cs_pending", SeatCount = 5, Status = SeatBookingStatus.Pending, StartsAt = today, EndsAt = today.AddDays(30) });
            await s.SaveAsync(new TeamSeatBooking { TeamId = team.Id, StripeCheckoutSessionId = "cs_old", SeatCount = 5, Status = SeatBookingStatus.Paid, StartsAt = today.AddDays(-60), EndsAt = today.AddDays(-30) });
        });
        // The first member still holds a setup token and one functional role. The second last
        // logged in three hours ago. The third belongs to a random other team, so this team admin
        // must not see them.
        var berta = Member("berta", team.Id);
        berta.SetupToken = "einladung";
        berta.FunctionalRoleIds = [role.Id.ToString()];
        var carl = Member("carl", team.Id);
        carl.LastLoginAt = DateTimeOffset.UtcNow.AddHours(-3);
        var dora = Member("dora", Guid.NewGuid());
        foreach (var user in new[] { berta, carl, dora })
            await app.WithAsync<IUserStore>(u => u.SaveAsync(user));
        var admin = Member("admin", team.Id, "Admin");
        // SignedInAsync also stores the admin, which the remaining usernames later confirm. The
        // team therefore has three users against two seats, which triggers the over-capacity
        // warning.
        var browser = await app.SignedInAsync(admin);

        var page = await browser.PageAsync("/Admin/Users");
        Assert.Contains("Team: <strong>Nord</strong>", page);
        Assert.Contains("Plätze belegt: 3 von 2", page);
        Assert.Contains("Das Team hat 3 Nutzer, aber nur 2 Plätze.", page);
        Assert.DoesNotContain("dora", page);
        Assert.DoesNotContain("Teamübersicht", page);
        // The pending member's row shows the pending status, the role name, offline presence and a
        // never-logged-in marker. The other member's row shows active status and the
        // three-hours-ago time.
        var bertaRow = page.RowWith("berta@example.org");
        Assert.Contains("Ausstehend", bertaRow);
        Assert.Contains("Vertrieb", bertaRow);
        Assert.Contains("is-offline", bertaRow);
        Assert.Contains("nie", bertaRow);
        var carlRow = page.RowWith("carl@example.org");
        Assert.Contains("Aktiv", carlRow);
        Assert.Contains("vor 3 Std.", carlRow);
        // The signed-in admin appears online, styled with the admin role, and has no delete link
        // in their own row.
        var adminRow = page.RowWith("admin@example.org");
        Assert.Contains("is-online", adminRow);
        Assert.Contains("role-admin", adminRow);
        Assert.DoesNotContain("handler=Delete", adminRow);

        // Of the three delete posts only the first takes effect. The admin cannot delete
        // themselves, and a user of another team is out of this admin's reach, so exactly three
        // usernames remain.
        await browser.PostFormAsync($"/Admin/Users?handler=Delete&userId={carl.Id}");
        await browser.PostFormAsync($"/Admin/Users?handler=Delete&userId={admin.Id}");
        await browser.PostFormAsync($"/Admin/Users?handler=Delete&userId={dora.Id}");
        var left = await app.WithAsync<IUserStore, IReadOnlyList<User>>(u => u.ListAsync());
        Assert.Equal(["admin", "berta", "dora"], left.Select(u => u.Username).Order());

        // A SuperAdmin without a team sees every user, including the other team's, plus a per-team
        // overview. Nord's row now counts 2 users after the deletion and carries the
        // active-subscription style.
        var root = await app.SignedInAsync(Member("root", null, "SuperAdmin"));
        var overview = await root.PageAsync("/Admin/Users");
        Assert.Contains("dora@example.org", overview);
        var nordRow = overview.RowWith(">Nord<");
        Assert.Contains("<td>2</td>", nordRow);
        Assert.Contains("is-active", nordRow);
        // A plain team user also gets 200 OK for this page; the test does not check its content.
        Assert.Equal(HttpStatusCode.OK, (await (await app.SignedInAsync(Member("nutzer", team.Id))).GetAsync("/Admin/Users")).StatusCode);
    }

    [Fact]
    public async Task AdminOverview_counts_users_online_teams_active_and_workflows_by_state()
    {
        using var app = new AppFactory();
        var nord = new Team { Name = "Nord" };
        await app.WithAsync<ITeamStore>(async t => { await t.SaveAsync(nord); await t.SaveAsync(new Team { Name = "Süd" }); });
        await app.WithAsync<IUserStore>(u => u.SaveAsync(Member("offline", nord.Id)));
        await app.WithAsync<ITaskRunStore>(async runs =>
        {
            // Six runs are stored: four in Nord (running, waiting, completed, cancelled) and two
            // in other teams (completed, faulted). The SuperAdmin therefore sees a total of 6 with
            // 2 completed, while Nord's admin sees 4 with 1 completed.
            foreach (var (state, team) in new[] { (RunState.Running, nord.Id), (RunState.WaitingForApproval, nord.Id), (RunState.Completed, nord.Id), (RunState.Completed, Guid.NewGuid()), (RunState.Faulted, Guid.NewGuid()), (RunState.Cancelled, nord.Id) })
                await runs.SaveAsync(new TaskRun { Request = new TaskRequest { Prompt = "p" }, State = state, TeamId = team });
        });
        // Two users sign in and the stored user never does. That gives 2 online out of 3 users,
        // and 1 active team out of the 2 stored teams.
        await app.SignedInAsync(Member("chefin", nord.Id, "Admin"));
        var root = await app.SignedInAsync(Member("root", null, "SuperAdmin"));

        // The SuperAdmin's overview counters are rendered on the email templates page, each count
        // inside an element with its own id.
        var page = await root.PageAsync("/email-templates");
        Assert.Contains("id=\"admin-overview-online\">2<", page);
        Assert.Contains("von 3 Nutzern", page);
        Assert.Contains("id=\"admin-overview-teams-active\">1<", page);
        Assert.Contains("von 2 Teams", page);
        Assert.Contains("id=\"admin-overview-badge-running\">1<", page);
        Assert.Contains("id=\"admin-overview-badge-waiting\">1<", page);
        Assert.Contains("id=\"admin-overview-badge-completed\">2<", page);
        Assert.Contains("id=\"admin-overview-badge-failed\">1<", page);
        Assert.Contains("id=\"admin-overview-badge-cancelled\">1<", page);
        Assert.Contains("id=\"admin-overview-badge-total\">6<", page);

        // A team admin's JSON overview covers only Nord. It counts 3 users: the stored one, the
        // earlier admin and this newly signed-in one. The teams card is hidden, and only Nord's 4
        // runs are counted, 1 of them completed.
        var teamAdmin = await app.SignedInAsync(Member("leitung", nord.Id, "Admin"));
        var json = await teamAdmin.GetStringAsync("/api/admin/overview");
        Assert.Contains("\"totalUsers\":3", json);
        Assert.Contains("\"showTeamsCard\":false", json);
        Assert.Contains("\"workflowsCompleted\":1", json);
        Assert.Contains("\"workflowsTotal\":4", json);
    }

    [Fact]
    public async Task Appearance_lets_a_team_admin_choose_the_theme_that_the_layout_then_shows()
    {
        using var app = new AppFactory();
        var team = new Team { Name = "Nord" };
        await app.WithAsync<ITeamStore>(t => t.SaveAsync(team));
        var admin = await app.SignedInAsync(Member("admin", team.Id, "Admin"));

        // Before any choice, the default theme's radio button is checked.
        var page = await admin.PageAsync("/appearance");
        Assert.Contains("Wald", page);
        Assert.Contains("value=\"default\" checked=\"checked\"", page);
        // Saving stores the theme id on the team. The page then checks that radio, and the layout
        // emits that theme's background value.
        await admin.PostFormAsync("/appearance?handler=Save", ("themeId", "forest"));
        Assert.Equal("forest", (await app.WithAsync<ITeamStore, Team?>(t => t.GetAsync(team.Id)))!.Theme);
        page = await admin.PageAsync("/appearance");
        Assert.Contains("value=\"forest\" checked=\"checked\"", page);
        Assert.Contains("--bg: #0f1f17;", page);

        // A non-admin member sees a read-only notice and no theme inputs, but the team's chosen
        // theme still styles the layout. Their save post leaves the stored theme unchanged.
        var member = await app.SignedInAsync(Member("mitglied", team.Id));
        var readOnly = await member.PageAsync("/appearance");
        Assert.Contains("Nur Team-Administratoren", readOnly);
        Assert.DoesNotContain("name=\"themeId\"", readOnly);
        Assert.Contains("--bg: #0f1f17;", readOnly);
        await member.PostFormAsync("/appearance?handler=Save", ("themeId", "sunset"));
        Assert.Equal("forest", (await app.WithAsync<ITeamStore, Team?>(t => t.GetAsync(team.Id)))!.Theme);

        // Choosing default clears Theme to null instead of storing the word "default". The layout
        // then falls back to the default background value.
        await admin.PostFormAsync("/appearance?handler=Save", ("themeId", "default"));
        Assert.Null((await app.WithAsync<ITeamStore, Team?>(t => t.GetAsync(team.Id)))!.Theme);
        Assert.Contains("--bg: #0f172a;", await admin.PageAsync("/appearance"));
    }

    [Fact]
    public async Task EmailAccountForm_creates_an_account_for_the_team_and_edits_it_keeping_a_blank_password()
    {
        using var app = new AppFactory();
        var teamId = Guid.NewGuid();
        var browser = await app.SignedInAsync(Member("admin", teamId, "Admin"));

        // A blank host fails validation with the missing-fields message, and nothing is saved.
        var missing = await browser.PostFormAsync("/email-accounts/form", ("Name", "Support"), ("Host", ""), ("Username", "s"));
        Assert.Contains("Bitte Name, Server und Benutzername angeben.", await missing.TextAsync());
        Assert.Empty(await app.WithAsync<IEmailAccountStore, IReadOnlyList<EmailAccount>>(a => a.ListAsync()));

        // IsEnabled is posted twice, first "true" then "false", the way a checked checkbox plus
        // its hidden field arrive, and the account comes out enabled. The port is parsed to 143,
        // the team is taken from the signed-in admin, and a blank default folder becomes INBOX.
        var created = await browser.PostFormAsync("/email-accounts/form",
            ("Name", "Support"), ("Host", "imap.example.org"), ("Port", "143"), ("Username", "s"), ("Password", "geheim"),
            ("DefaultFolder", ""), ("IsEnabled", "true"), ("IsEnabled", "false"));
        var account = Assert.Single(await app.WithAsync<IEmailAccountStore, IReadOnlyList<EmailAccount>>(a => a.ListAsync()));
        Assert.Equal((teamId, 143, "geheim", "INBOX", true), (account.TeamId!.Value, account.Port, account.Password, account.DefaultFolder, account.IsEnabled));
        Assert.Contains("E-Mail-Konto gespeichert.", await created.TextAsync());

        var edit = await browser.PageAsync($"/email-accounts/form?id={account.Id}");
        Assert.Contains("E-Mail-Konto bearbeiten", edit);
        Assert.Contains("value=\"imap.example.org\"", edit);
        // On edit, the blank password keeps the stored one while name, folder and enabled flag are
        // replaced. With only "false" posted, the account ends up disabled.
        await browser.PostFormAsync($"/email-accounts/form?id={account.Id}",
            ("Id", account.Id.ToString()), ("Name", "Hilfe"), ("Host", "imap.example.org"), ("Port", "993"), ("Username", "s"),
            ("Password", ""), ("DefaultFolder", "INBOX/Support"), ("IsEnabled", "false"));
        var edited = Assert.Single(await app.WithAsync<IEmailAccountStore, IReadOnlyList<EmailAccount>>(a => a.ListAsync()));
        Assert.Equal(("Hilfe", "geheim", "INBOX/Support", false), (edited.Name, edited.Password, edited.DefaultFolder, edited.IsEnabled));
    }

    [Fact]
    public async Task EmailTemplates_lists_the_teams_templates_toggles_and_deletes_them()
    {
        using var app = new AppFactory();
        var teamId = Guid.NewGuid();
        var welcome = new EmailTemplate { Name = "Willkommen", Subject = "Hallo und willkommen", TeamId = teamId };
        var refusal = new EmailTemplate { Name = "Absage", Subject = "Leider", TeamId = teamId };
        await app.WithAsync<IEmailTemplateStore>(async t =>
        {
            await t.SaveAsync(welcome);
            await t.SaveAsync(refusal);
            await t.SaveAsync(new EmailTemplate { Name = "Fremd", TeamId = Guid.NewGuid() });
        });
        var browser = await app.SignedInAsync(Member("admin", teamId, "Admin"));

        var page = await browser.PageAsync("/email-templates");
        // Templates are listed in name order, so the refusal template precedes the welcome one.
        // Subjects are shown, and the other team's template is absent.
        Assert.True(page.IndexOf("Absage", StringComparison.Ordinal) < page.IndexOf("Willkommen", StringComparison.Ordinal));
        Assert.Contains("Hallo und willkommen", page);
        Assert.DoesNotContain("Fremd", page);

        // After the toggle post the stored IsEnabled is false and the template's row shows the
        // inactive label. Deleting then removes the other template from the list.
        await browser.PostFormAsync($"/email-templates?handler=Toggle&templateId={welcome.Id}");
        Assert.Contains("Inaktiv", (await browser.PageAsync("/email-templates")).RowWith("Willkommen"));
        Assert.False((await app.WithAsync<IEmailTemplateStore, EmailTemplate?>(t => t.GetAsync(welcome.Id)))!.IsEnabled);
        await browser.PostFormAsync($"/email-templates?handler=Delete&templateId={refusal.Id}");
        Assert.DoesNotContain("Absage", await browser.PageAsync("/email-templates"));
    }

    /// <summary>
    /// Runs once per storage mode, so the notes page must behave the same with the database and
    /// with JSON files.
    /// </summary>
    [Theory, InlineData("Database"), InlineData("Json")]
    public async Task Notes_lists_newest_first_with_snippets_and_deletes_with_a_flash(string storageMode)
    {
        using var app = new AppFactory(storageMode);
        var user = Guid.NewGuid();
        var old = new NoteItem { UserId = user, Title = "Einkauf", Content = "Milch\nBrot", UpdatedAt = DateTimeOffset.UtcNow.AddDays(-1) };
        var fresh = new NoteItem { UserId = user, Title = "Projekt", Content = "Erste Zeile\nZweite Zeile" };
        await app.WithAsync<INoteItemStore>(async n => { await n.SaveAsync(old); await n.SaveAsync(fresh); });
        var browser = app.Browser();

        var page = await browser.PageAsync("/Notes");
        // Notes are ordered by most recent update first. A card's snippet holds only the first
        // line of the content, so the second line never appears.
        Assert.True(page.IndexOf("Projekt", StringComparison.Ordinal) < page.IndexOf("Einkauf", StringComparison.Ordinal));
        Assert.Contains("note-card-snippet\">Erste Zeile</p>", page);
        Assert.DoesNotContain("Zweite Zeile", page);

        // A delete post returns the page with the deleted flash and without the note, and the
        // store no longer has it. Deleting the same id again shows the not-found flash.
        var deleted = await browser.PostFormAsync($"/Notes?handler=Delete&itemId={old.Id}");
        var afterDelete = await deleted.TextAsync();
        Assert.Contains("Notiz gelöscht.", afterDelete);
        Assert.DoesNotContain("Einkauf", afterDelete);
        Assert.Null(await app.WithAsync<INoteItemStore, NoteItem?>(n => n.GetAsync(old.Id)));
        var missing = await browser.PostFormAsync($"/Notes?handler=Delete&itemId={old.Id}");
        Assert.Contains("Notiz nicht gefunden.", await missing.TextAsync());
    }

    [Fact]
    public async Task Planner_lays_items_on_their_due_days_lists_open_and_completed_ones_and_toggles_and_deletes()
    {
        using var app = new AppFactory();
        var me = Member("ich", null);
        var browser = await app.SignedInAsync(me);
        // A fixed UTC due day. The personal item falls two days later at 14:00 and has HasTime
        // set, so its day cell shows the time.
        var due = new DateTimeOffset(2026, 3, 15, 0, 0, 0, TimeSpan.Zero);
        var teamItem = new PlannerItem { Title = "Teamtermin", UserId = Guid.NewGuid(), Visibility = PlannerVisibility.Team, DueDate = due };
        var mine = new PlannerItem { Title = "Mein Anruf", UserId = me.Id, Visibility = PlannerVisibility.Personal, DueDate = due.AddDays(2).AddHours(14), HasTime = true };
        var foreign = new PlannerItem { Title = "Fremde Notiz", UserId = Guid.NewGuid(), Visibility = PlannerVisibility.Personal, DueDate = due };
        var done = new PlannerItem { Title = "Erledigt", UserId = me.Id, Visibility = PlannerVisibility.Personal, IsDone = true, CompletedAt = DateTimeOffset.UtcNow };
        // Items are written through the DbContext directly rather than through a store.
        await app.WithAsync<NorneViaDbContext>(async db => { db.PlannerItems.AddRange(teamItem, mine, foreign, done); await db.SaveChangesAsync(); });

        // The month view links to the previous and next months. The team item and the user's own
        // item sit in their due-day cells, and another user's personal item is hidden. The lists
        // count two open items and one recently completed item.
        var page = await browser.PageAsync("/Planner?year=2026&month=3");
        Assert.Contains("März 2026", page);
        Assert.Contains("/planner?year=2026&month=2", page);
        Assert.Contains("/planner?year=2026&month=4", page);
        Assert.Contains("Teamtermin", DayCell(page, "15"));
        Assert.Contains("14:00", DayCell(page, "17"));
        Assert.Contains("Mein Anruf", DayCell(page, "17"));
        Assert.DoesNotContain("Fremde Notiz", page);
        Assert.Contains("Offene Einträge (2)", page);
        Assert.Contains("Kürzlich erledigt (1)", page);
        // In the next month, the cell with the same day number does not contain the team item.
        Assert.DoesNotContain("Teamtermin", DayCell(await browser.PageAsync("/Planner?year=2026&month=4"), "15"));

        // Toggling the user's own item marks it done and sets CompletedAt. Toggling another user's
        // personal item changes nothing. Deleting the team item removes it, which leaves 0 open
        // and 2 recently completed items.
        await browser.PostFormAsync($"/Planner?handler=ToggleDone&itemId={mine.Id}&year=2026&month=3");
        await browser.PostFormAsync($"/Planner?handler=ToggleDone&itemId={foreign.Id}");
        await browser.PostFormAsync($"/Planner?handler=Delete&itemId={teamItem.Id}");
        page = await browser.PageAsync("/Planner?year=2026&month=3");
        Assert.Contains("Offene Einträge (0)", page);
        Assert.Contains("Kürzlich erledigt (2)", page);
        Assert.DoesNotContain("Teamtermin", page);
        var foreignNow = await app.WithAsync<NorneViaDbContext, PlannerItem?>(db => db.PlannerItems.FindAsync(foreign.Id).AsTask());
        Assert.False(foreignNow!.IsDone);
        Assert.NotNull((await app.WithAsync<NorneViaDbContext, PlannerItem?>(db => db.PlannerItems.FindAsync(mine.Id).AsTask()))!.CompletedAt);
    }

    /// <summary>
    /// Returns the markup from a day's number span up to the next div whose class starts with
    /// planner-day, which is the content of that one cell. If the day span is missing, IndexOf
    /// gives -1 and the slice throws, failing the test.
    /// </summary>
    private static string DayCell(string page, string day)
    {
        var start = page.IndexOf($"<span class=\"planner-day-number\">{day}</span>", StringComparison.Ordinal);
        return page[start..page.IndexOf("<div class=\"planner-day", start, StringComparison.Ordinal)];
    }

    [Fact]
    public async Task Share_shows_the_runs_prompt_and_final_artifacts_with_downloads_or_its_last_output()
    {
        using var app = new AppFactory();
        var artifact = new TaskArtifact { Name = "ergebnis.md", Content = "# Marktbericht", MimeType = "text/markdown" };
        // The first run carries one final artifact under the first token. The second has no
        // artifacts, only two executions: a completed one and then a failed one.
        var withArtifact = new TaskRun { Request = new TaskRequest { Prompt = "Analysiere den Markt" }, ShareToken = "abc", FinalArtifacts = [artifact] };
        var withOutput = new TaskRun
        {
            Request = new TaskRequest { Prompt = "Fasse zusammen" }, ShareToken = "def",
            Executions = [new CapabilityExecution { Status = ExecutionStatus.Completed, Output = "Kurzfassung" }, new CapabilityExecution { Status = ExecutionStatus.Failed, Output = "kaputt" }]
        };
        await app.WithAsync<ITaskRunStore>(async r => { await r.SaveAsync(withArtifact); await r.SaveAsync(withOutput); });
        var browser = app.Browser();

        // The share page shows the prompt, a count of one file and a download link under the
        // token's path. Downloading returns the artifact's content with its MIME type.
        var page = await browser.PageAsync("/share/abc");
        Assert.Contains("Analysiere den Markt", page);
        Assert.Contains("1 Datei(en) zum Herunterladen", page);
        var link = $"/share/abc/artifacts/{artifact.Id}";
        Assert.Contains(link, page);
        var download = await browser.GetAsync(link);
        Assert.Equal("text/markdown", download.Content.Headers.ContentType!.MediaType);
        Assert.Equal("# Marktbericht", await download.Content.ReadAsStringAsync());
        // The same artifact id requested under the other run's token returns 404, so a download
        // only works through the run that owns it.
        Assert.Equal(HttpStatusCode.NotFound, (await browser.GetAsync($"/share/def/artifacts/{artifact.Id}")).StatusCode);

        // Without artifacts, the page shows the completed execution's output rather than the
        // failed one's. An unknown token gets the invalid-link page.
        Assert.Contains("<pre class=\"result-text\">Kurzfassung</pre>", await browser.PageAsync("/share/def"));
        Assert.Contains("Ungültiger Link", await browser.PageAsync("/share/unbekannt"));
    }
}
