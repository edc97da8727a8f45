/*
 * Builds the persistence stores that tests run against, all rooted in one fresh temporary folder.
 * Kind picks the implementation. "Json" gives file-backed stores writing into the folder. "Ef"
 * gives EF Core stores over a SQLite file in the folder. Any other kind gives one shared in-memory
 * task-run store and EF stores for the remaining types. Every EF store gets a new DbContext from
 * NewContext, and each context is recorded. Dispose can then close them all, clear the SQLite
 * pools and delete the folder.
 */
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging.Abstractions;
using NorneVia.Core;
using NorneVia.Infrastructure;
using NorneVia.Orchestrator;

namespace NorneVia.Tests.Helpers;

/// <summary>
/// Creates the stores of one kind ("Json", "Ef" or "Memory") over a fresh temporary folder. Every call
/// gives a new store instance (a new file reader, or a new DbContext on the same SQLite file), so a
/// value read back through a second instance proves it was persisted.
/// </summary>
public sealed class StoreSet : IDisposable
{
    /// <summary>
    /// Every context handed out, whether to a store or to a caller of NewContext, so Dispose can
    /// release each one before test.db is deleted.
    /// </summary>
    private readonly List<NorneViaDbContext> _contexts = [];
    /// <summary>
    /// Created on the first TaskRuns call and returned on every later call, so in-memory runs
    /// outlive a single store reference. With this kind, a second TaskRuns call returns the same
    /// instance rather than a new one.
    /// </summary>
    private InMemoryTaskRunStore? _memory;

    public StoreSet(string kind)
    {
        Kind = kind;
        Folder = TempFolder.Create();
        // Only the Ef kind creates the schema at construction. The context used for that is
        // tracked like any other and disposed with the set.
        if (kind == "Ef")
            NewContext().Database.EnsureCreated();
    }

    public string Kind { get; }
    public string Folder { get; }

    public NorneViaDbContext NewContext()
    {
        // Every context opens the same test.db in the folder, so rows saved through one context
        // can be read back through another. Each context gets the same interceptor.
        var context = new NorneViaDbContext(new DbContextOptionsBuilder<NorneViaDbContext>()
            .UseSqlite($"Data Source={Path.Combine(Folder, "test.db")}")
            .AddInterceptors(new OrdinalIgnoreCaseCollationInterceptor())
            .Options);
        _contexts.Add(context);
        return context;
    }

    /// <summary>
    /// Maps a store name to a JSON file in the folder; for example, "agents" becomes agents.json.
    /// </summary>
    public string FilePath(string name) => Path.Combine(Folder, name + ".json");

    /// <summary>
    /// The Json task-run store is given a runs subdirectory rather than a single file path, unlike
    /// the other Json stores below.
    /// </summary>
    public ITaskRunStore TaskRuns() => Kind switch
    {
        "Json" => new JsonTaskRunStore(new TaskRunStoreOptions { StorageDirectory = Path.Combine(Folder, "runs") }, NullLogger<JsonTaskRunStore>.Instance),
        "Ef" => new EfTaskRunStore(NewContext()),
        _ => _memory ??= new InMemoryTaskRunStore()
    };

    public IAgentStore Agents() => Kind == "Json"
        ? new JsonAgentStore(new AgentStoreOptions { FilePath = FilePath("agents") }, NullLogger<JsonAgentStore>.Instance)
        : new EfAgentStore(NewContext());

    public ITeamStore Teams() => Kind == "Json"
        ? new JsonTeamStore(new TeamStoreOptions { FilePath = FilePath("teams") }, NullLogger<JsonTeamStore>.Instance)
        : new EfTeamStore(NewContext());

    public IChatConversationStore Conversations() => Kind == "Json"
        ? new JsonChatConversationStore(new ChatConversationStoreOptions { FilePath = FilePath("conversations") }, NullLogger<JsonChatConversationStore>.Instance)
        : new EfChatConversationStore(NewContext());

    public IEmailAccountStore EmailAccounts() => Kind == "Json"
        ? new JsonEmailAccountStore(new EmailAccountStoreOptions { FilePath = FilePath("email-accounts") }, NullLogger<JsonEmailAccountStore>.Instance)
        : new EfEmailAccountStore(NewContext());

    public IEmailTemplateStore EmailTemplates() => Kind == "Json"
        ? new JsonEmailTemplateStore(new EmailTemplateStoreOptions { FilePath = FilePath("email-templates") }, NullLogger<JsonEmailTemplateStore>.Instance)
        : new EfEmailTemplateStore(NewContext());

    public IMonitorStore Monitors() => Kind == "Json"
        ? new JsonMonitorStore(new MonitorStoreOptions { FilePath = FilePath("monitors") }, NullLogger<JsonMonitorStore>.Instance)
        : new EfMonitorStore(NewContext());

    public INoteItemStore Notes() => Kind == "Json"
        ? new JsonNoteItemStore(new NoteItemStoreOptions { FilePath = FilePath("notes") }, NullLogger<JsonNoteItemStore>.Instance)
        : new EfNoteItemStore(NewContext());

    public IPlannerItemStore PlannerItems() => Kind == "Json"
        ? new JsonPlannerItemStore(new PlannerItemStoreOptions { FilePath = FilePath("planner") }, NullLogger<JsonPlannerItemStore>.Instance)
        : new EfPlannerItemStore(NewContext());

    public ISeatBookingStore SeatBookings() => Kind == "Json"
        ? new JsonSeatBookingStore(new SeatBookingStoreOptions { FilePath = FilePath("seat-bookings") }, NullLogger<JsonSeatBookingStore>.Instance)
        : new EfSeatBookingStore(NewContext());

    public ITeamChatStore TeamChats() => Kind == "Json"
        ? new JsonTeamChatStore(new TeamChatStoreOptions { FilePath = FilePath("team-chats") }, NullLogger<JsonTeamChatStore>.Instance)
        : new EfTeamChatStore(NewContext());

    public ITeamSubscriptionStore Subscriptions() => Kind == "Json"
        ? new JsonTeamSubscriptionStore(new TeamSubscriptionStoreOptions { FilePath = FilePath("subscriptions") }, NullLogger<JsonTeamSubscriptionStore>.Instance)
        : new EfTeamSubscriptionStore(NewContext());

    /// <summary>
    /// Contexts are disposed and pools cleared first because pooled SQLite connections can keep
    /// test.db open. Without that, deleting the folder could fail, and TempFolder.Delete would
    /// silently leave it behind.
    /// </summary>
    public void Dispose()
    {
        foreach (var context in _contexts)
            context.Dispose();
        SqliteConnection.ClearAllPools();
        TempFolder.Delete(Folder);
    }
}
