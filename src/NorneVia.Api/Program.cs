/*
 * Configures and starts the web app. It registers Razor Pages, localization, cookie authentication
 * and the SQLite EF context, then picks JSON singleton stores when Storage:Mode is "Json" and
 * scoped EF stores otherwise, with users held in JSON in both modes. LLM settings come from the
 * agent store file when it exists, before the container is built. Before serving, it creates the
 * database directory and schema. The pipeline then sets German culture, routing, authentication, a
 * presence-touching middleware and authorization, and maps the pages plus three minimal endpoints.
 */
using System.Globalization;
using System.Security.Claims;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using NorneVia.Api.Services;
using NorneVia.Core;
using NorneVia.Infrastructure;
using NorneVia.Llm;
using NorneVia.Orchestrator;

var builder = WebApplication.CreateBuilder(args);
var config = builder.Configuration;
var services = builder.Services;

// A missing section yields new T() with its default values rather than null.
T Bind<T>(string section) where T : new() => config.GetSection(section).Get<T>() ?? new T();

services.AddRazorPages();
services.AddLocalization(o => o.ResourcesPath = "Resources");
services.AddHttpContextAccessor();
services.AddAuthentication(CookieAuthenticationDefaults.AuthenticationScheme)
    .AddCookie(o =>
    {
        // Both unauthenticated and forbidden requests go to the login page.
        o.LoginPath = "/Login";
        o.AccessDeniedPath = "/Login";
    });

// SQLite is registered in both storage modes: the planner page reads the context directly.
var connectionString = config["Database:ConnectionString"] ?? "Data Source=data/nornevia.db";
services.AddDbContext<NorneViaDbContext>(o => o
    .UseSqlite(connectionString)
    .AddInterceptors(new OrdinalIgnoreCaseCollationInterceptor()));

// There is no EF user store: users live in the JSON file in both modes.
var agentStoreOptions = Bind<AgentStoreOptions>("Storage:Agents");
services.AddSingleton(agentStoreOptions);
services.AddSingleton(Bind<UserStoreOptions>("Storage:Users"));
services.AddSingleton<IUserStore, JsonUserStore>();
// The comparison ignores case; any other value, or none, selects the EF stores.
if (string.Equals(config["Storage:Mode"], "Json", StringComparison.OrdinalIgnoreCase))
{
    services.AddSingleton(Bind<TaskRunStoreOptions>("Storage:TaskRuns"));
    services.AddSingleton(Bind<TeamStoreOptions>("Storage:Teams"));
    services.AddSingleton(Bind<TeamSubscriptionStoreOptions>("Storage:TeamSubscriptions"));
    services.AddSingleton(Bind<SeatBookingStoreOptions>("Storage:SeatBookings"));
    services.AddSingleton(Bind<TeamChatStoreOptions>("Storage:TeamChats"));
    services.AddSingleton(Bind<ChatConversationStoreOptions>("Storage:ChatConversations"));
    services.AddSingleton(Bind<EmailAccountStoreOptions>("Storage:EmailAccounts"));
    services.AddSingleton(Bind<EmailTemplateStoreOptions>("Storage:EmailTemplates"));
    services.AddSingleton(Bind<MonitorStoreOptions>("Storage:Monitors"));
    services.AddSingleton(Bind<NoteItemStoreOptions>("Storage:NoteItems"));
    services.AddSingleton(Bind<PlannerItemStoreOptions>("Storage:PlannerItems"));
    services.AddSingleton<ITaskRunStore, JsonTaskRunStore>();
    services.AddSingleton<ITeamStore, JsonTeamStore>();
    services.AddSingleton<ITeamSubscriptionStore, JsonTeamSubscriptionStore>();
    services.AddSingleton<ISeatBookingStore, JsonSeatBookingStore>();
    services.AddSingleton<ITeamChatStore, JsonTeamChatStore>();
    services.AddSingleton<IChatConversationStore, JsonChatConversationStore>();
    services.AddSingleton<IEmailAccountStore, JsonEmailAccountStore>();
    services.AddSingleton<IEmailTemplateStore, JsonEmailTemplateStore>();
    services.AddSingleton<IMonitorStore, JsonMonitorStore>();
    services.AddSingleton<INoteItemStore, JsonNoteItemStore>();
    services.AddSingleton<IPlannerItemStore, JsonPlannerItemStore>();
    services.AddSingleton<IAgentStore, JsonAgentStore>();
}
else
{
    // Scoped lifetimes match the scoped DbContext that AddDbContext registers.
    services.AddScoped<ITaskRunStore, EfTaskRunStore>();
    services.AddScoped<ITeamStore, EfTeamStore>();
    services.AddScoped<ITeamSubscriptionStore, EfTeamSubscriptionStore>();
    services.AddScoped<ISeatBookingStore, EfSeatBookingStore>();
    services.AddScoped<ITeamChatStore, EfTeamChatStore>();
    services.AddScoped<IChatConversationStore, EfChatConversationStore>();
    services.AddScoped<IEmailAccountStore, EfEmailAccountStore>();
    services.AddScoped<IEmailTemplateStore, EfEmailTemplateStore>();
    services.AddScoped<IMonitorStore, EfMonitorStore>();
    services.AddScoped<INoteItemStore, EfNoteItemStore>();
    services.AddScoped<IPlannerItemStore, EfPlannerItemStore>();
    services.AddScoped<IAgentStore, EfAgentStore>();
}

// LLM: the agent store file's Llm section wins over the configuration's; its saved provider keys
// seed the runtime options that WorkflowAgentProviderStore keeps current.
var agentFilePath = Path.GetFullPath(agentStoreOptions.FilePath);
// Read once at startup; invalid JSON makes the deserializer throw and startup stops.
var agentFile = File.Exists(agentFilePath)
    ? JsonSerializer.Deserialize<AgentStoreFile>(File.ReadAllText(agentFilePath), AgentStoreFile.JsonOptions)
    : null;
// The file's whole Llm section replaces the configured one; the two are not merged.
services.AddSingleton(agentFile?.Llm ?? Bind<AgentStoreLlmSettings>("Llm"));
services.AddSingleton(new WorkflowAgentProvidersOptions
{
    Values = new(agentFile?.WorkflowAgentProviders ?? [], StringComparer.OrdinalIgnoreCase)
});
services.AddSingleton<WorkflowAgentProviderStore>();
services.AddSingleton<ILlmProviderFactory, LlmProviderFactory>();
services.AddScoped<ITeamLlmFallbackResolver, TeamLlmFallbackResolver>();
// Adds one LlmCapability per type as separate ICapability registrations, so resolving all
// capabilities yields these plus DeliverCapability.
foreach (var type in LlmCapability.Types)
    services.AddScoped<ICapability>(sp => new LlmCapability(type, sp.GetRequiredService<ITeamLlmFallbackResolver>()));
services.AddScoped<ICapability, DeliverCapability>();
services.AddScoped<IWorkflowEngine, WorkflowEngine>();

var emailOptions = Bind<EmailOptions>("Email");
services.AddSingleton(emailOptions);
// A blank SMTP host selects FakeEmailService.
if (string.IsNullOrWhiteSpace(emailOptions.SmtpHost))
    services.AddSingleton<IEmailService, FakeEmailService>();
else
    services.AddSingleton<IEmailService, SmtpEmailService>();

services.AddSingleton(Bind<PiperManagerOptions>("Piper"));
services.AddSingleton<PiperVoiceCatalogService>();
// A singleton, so every request shares one in-memory presence map.
services.AddSingleton<IUserPresenceTracker, UserPresenceTracker>();
services.AddSingleton<PlannerCalendarBuilder>();
services.AddScoped<UserActionContext>();
services.AddScoped<ISharedTaskService, SharedTaskService>();
services.AddScoped<AdminOverviewService>();

var app = builder.Build();

using (var scope = app.Services.CreateScope())
{
    // With the default "Data Source=data/nornevia.db", this resolves a data folder under the
    // current directory and creates it when missing.
    var dataSource = new SqliteConnectionStringBuilder(connectionString).DataSource;
    var directory = Path.GetDirectoryName(Path.GetFullPath(dataSource));
    if (!string.IsNullOrEmpty(directory))
        Directory.CreateDirectory(directory);
    // EnsureCreated builds the schema only when the database does not exist yet; an existing
    // database is left as it is.
    scope.ServiceProvider.GetRequiredService<NorneViaDbContext>().Database.EnsureCreated();
}

var german = new CultureInfo("de-DE");
app.UseRequestLocalization(o =>
{
    o.DefaultRequestCulture = new(german);
    // German is the only culture, so every request runs as de-DE.
    o.SupportedCultures = o.SupportedUICultures = [german];
});
app.UseRouting();
app.UseAuthentication();
// Sits after authentication so context.User is populated, and before authorization, so any request
// with a parsable user id marks that user online, even one later denied.
app.Use(async (context, next) =>
{
    if (Guid.TryParse(context.User.FindFirstValue(ClaimTypes.NameIdentifier), out var userId))
        context.RequestServices.GetRequiredService<IUserPresenceTracker>().Touch(userId);
    await next();
});
app.UseAuthorization();

app.MapRazorPages();
// The root sends visitors to setup until the first user exists.
app.MapGet("/", async (IUserStore users) => Results.Redirect(await users.AnyAsync() ? "/Planner" : "/Setup"));
app.MapGet("/share/{token}/artifacts/{artifactId:guid}", async (string token, Guid artifactId, ISharedTaskService shared) =>
{
    // The artifact must belong to the run found by the token; an unknown token or artifact id
    // gives 404. Content is sent as UTF-8 under the artifact's name, with text/markdown when no
    // MIME type is set.
    var artifact = (await shared.GetByTokenAsync(token))?.FinalArtifacts.FirstOrDefault(a => a.Id == artifactId);
    return artifact is null
        ? Results.NotFound()
        : Results.File(Encoding.UTF8.GetBytes(artifact.Content), artifact.MimeType ?? "text/markdown", artifact.Name);
});
// Only the SuperAdmin and Admin roles reach this endpoint.
app.MapGet("/api/admin/overview", (AdminOverviewService overview) => overview.BuildAsync())
    .RequireAuthorization(p => p.RequireRole(UserRoles.SuperAdmin, UserRoles.Admin));

app.Run();

public partial class Program;
