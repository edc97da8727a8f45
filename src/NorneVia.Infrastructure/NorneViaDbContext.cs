/*
 * Maps the NorneVia domain entities onto database tables with Entity Framework Core.
 * OnModelCreating first builds a set of value converters and comparers, then reuses them across
 * the per-entity configurations. The converters store DateTimeOffset values as UTC DateTime, and
 * store string lists, string dictionaries and Guid lists as JSON text. Nested aggregates such as
 * run plans, executions, messages and sources are mapped as owned types in JSON columns instead of
 * child tables. Each entity also declares the indexes its lookups rely on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using NorneVia.Domain;
using Monitor = NorneVia.Domain.Monitor;

namespace NorneVia.Infrastructure;

public sealed class NorneViaDbContext : DbContext
{
    /// <summary>
    /// The database provider and connection come entirely from the options the caller passes in;
    /// nothing is configured inside this class.
    /// </summary>
    public NorneViaDbContext(DbContextOptions<NorneViaDbContext> options) : base(options) { }

    /// <summary>
    /// Each set property calls Set&lt;T&gt;() on every access, so the entity types mapped below are
    /// the ones exposed here.
    /// </summary>
    public DbSet<User> Users => Set<User>();
    public DbSet<Team> Teams => Set<Team>();
    public DbSet<TaskRun> TaskRuns => Set<TaskRun>();
    public DbSet<Monitor> Monitors => Set<Monitor>();
    public DbSet<AiAgent> Agents => Set<AiAgent>();
    public DbSet<EmailAccount> EmailAccounts => Set<EmailAccount>();
    public DbSet<EmailTemplate> EmailTemplates => Set<EmailTemplate>();
    public DbSet<ChatConversation> ChatConversations => Set<ChatConversation>();
    public DbSet<PlannerItem> PlannerItems => Set<PlannerItem>();
    public DbSet<NoteItem> NoteItems => Set<NoteItem>();
    public DbSet<TeamSubscription> TeamSubscriptions => Set<TeamSubscription>();
    public DbSet<TeamSeatBooking> SeatBookings => Set<TeamSeatBooking>();
    public DbSet<TeamChatConversation> TeamChatConversations => Set<TeamChatConversation>();

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // Only the instant is persisted and the offset is dropped. For example, 10:00+02:00 is
        // stored as 08:00 and read back as 08:00+00:00, which is the same moment with a zero
        // offset.
        var dtoConverter = new ValueConverter<DateTimeOffset, DateTime>(
            v => v.UtcDateTime,
            v => new DateTimeOffset(v, TimeSpan.Zero));

        // Null passes through unchanged in both directions, and non-null values follow the same
        // UTC rule as dtoConverter.
        var nullableDtoConverter = new ValueConverter<DateTimeOffset?, DateTime?>(
            v => v.HasValue ? v.Value.UtcDateTime : null,
            v => v.HasValue ? new DateTimeOffset(v.Value, TimeSpan.Zero) : null);

        // List<string> stored as JSON text — used by agent Tags.
        var stringListConverter = new ValueConverter<List<string>, string>(
            list => JsonSerializer.Serialize(list, (JsonSerializerOptions?)null),
            json => JsonSerializer.Deserialize<List<string>>(json, (JsonSerializerOptions?)null) ?? new List<string>());

        // Without this comparer, EF would only notice when the list reference is replaced, not
        // when items are edited in place. ToList takes the snapshot copy, and equality treats null
        // as an empty list and is sensitive to order, so ["a","b"] differs from ["b","a"].
        var stringListComparer = new ValueComparer<List<string>>(
            (a, b) => (a ?? new List<string>()).SequenceEqual(b ?? new List<string>()),
            v => v.Aggregate(0, (hash, s) => HashCode.Combine(hash, s.GetHashCode())),
            v => v.ToList());

        // Dictionary<string,string> stored as JSON text — used by planner step parameters.
        var stringDictConverter = new ValueConverter<Dictionary<string, string>, string>(
            dict => JsonSerializer.Serialize(dict, (JsonSerializerOptions?)null),
            json => JsonSerializer.Deserialize<Dictionary<string, string>>(json, (JsonSerializerOptions?)null) ?? new Dictionary<string, string>());

        // Both sides are sorted by key before comparing, so two dictionaries with the same pairs
        // in a different insertion order count as equal. ToDictionary gives the change tracker its
        // own snapshot copy.
        var stringDictComparer = new ValueComparer<Dictionary<string, string>>(
            (a, b) => (a ?? new Dictionary<string, string>()).OrderBy(kv => kv.Key).SequenceEqual((b ?? new Dictionary<string, string>()).OrderBy(kv => kv.Key)),
            v => v.Aggregate(0, (hash, kv) => HashCode.Combine(hash, kv.Key.GetHashCode(), kv.Value.GetHashCode())),
            v => v.ToDictionary(kv => kv.Key, kv => kv.Value));

        // List<Guid> stored as JSON text — used by TeamChatConversation.ParticipantUserIds.
        var guidListConverter = new ValueConverter<List<Guid>, string>(
            list => JsonSerializer.Serialize(list, (JsonSerializerOptions?)null),
            json => JsonSerializer.Deserialize<List<Guid>>(json, (JsonSerializerOptions?)null) ?? new List<Guid>());

        // This works like stringListComparer for Guid lists: null equals empty, order matters, and
        // the snapshot is a copied list.
        var guidListComparer = new ValueComparer<List<Guid>>(
            (a, b) => (a ?? new List<Guid>()).SequenceEqual(b ?? new List<Guid>()),
            v => v.Aggregate(0, (hash, g) => HashCode.Combine(hash, g.GetHashCode())),
            v => v.ToList());

        modelBuilder.Entity<User>(b =>
        {
            b.ToTable("Users");
            b.HasKey(u => u.Id);
            // Username and Email use the NOCASE_UNICODE collation, so their unique indexes compare
            // values by that collation rather than by exact bytes.
            b.Property(u => u.Username).UseCollation("NOCASE_UNICODE");
            b.Property(u => u.Email).UseCollation("NOCASE_UNICODE");
            b.Property(u => u.CreatedAt).HasConversion(dtoConverter);
            b.Property(u => u.SetupTokenExpiresAt).HasConversion(nullableDtoConverter);
            b.Property(u => u.LastLoginAt).HasConversion(nullableDtoConverter);
            // Role ids reuse the JSON string-list converter, so the whole list lives in one text
            // column and cannot be indexed per element.
            b.Property(u => u.FunctionalRoleIds).HasConversion(stringListConverter, stringListComparer);
            b.HasIndex(u => u.Username).IsUnique();
            b.HasIndex(u => u.Email).IsUnique();
            // This is a plain lookup index for resolving a user from a setup token; it does not
            // enforce uniqueness.
            b.HasIndex(u => u.SetupToken);
            b.HasIndex(u => u.TeamId);
        });

        modelBuilder.Entity<Team>(b =>
        {
            b.ToTable("Teams");
            b.HasKey(t => t.Id);
            b.Property(t => t.CreatedAt).HasConversion(dtoConverter);
            // The override settings and the functional role list are each serialized into a JSON
            // column on the Teams row, so they load and save together with the team.
            b.OwnsOne(t => t.LlmOverride, o => o.ToJson());
            b.OwnsMany(t => t.FunctionalRoles, r => r.ToJson());
        });

        modelBuilder.Entity<AiAgent>(b =>
        {
            b.ToTable("Agents");
            b.HasKey(a => a.Id);
            // Enums are stored by member name. Renaming a member leaves existing rows unreadable,
            // while reordering or renumbering members has no effect.
            b.Property(a => a.ProviderKind).HasConversion<string>();
            b.Property(a => a.Modality).HasConversion<string>();
            b.Property(a => a.Tags).HasConversion(stringListConverter, stringListComparer);
            b.Property(a => a.CreatedAt).HasConversion(dtoConverter);
            b.HasIndex(a => a.IsEnabled);
            b.HasIndex(a => a.TeamId);
        });

        modelBuilder.Entity<EmailAccount>(b =>
        {
            b.ToTable("EmailAccounts");
            b.HasKey(a => a.Id);
            b.Property(a => a.CreatedAt).HasConversion(dtoConverter);
            b.HasIndex(a => a.TeamId);
        });

        modelBuilder.Entity<EmailTemplate>(b =>
        {
            b.ToTable("EmailTemplates");
            b.HasKey(t => t.Id);
            b.Property(t => t.CreatedAt).HasConversion(dtoConverter);
            b.HasIndex(t => t.TeamId);
        });

        // ── Planner ──────────────────────────────────────────────────────────

        modelBuilder.Entity<PlannerItem>(b =>
        {
            b.ToTable("PlannerItems");
            b.HasKey(p => p.Id);
            b.Property(p => p.CreatedAt).HasConversion(dtoConverter);
            b.Property(p => p.DueDate).HasConversion(nullableDtoConverter);
            b.Property(p => p.CompletedAt).HasConversion(nullableDtoConverter);
            b.Property(p => p.Priority).HasConversion<string>();
            b.Property(p => p.Visibility).HasConversion<string>();
            b.HasIndex(p => p.TeamId);
            b.HasIndex(p => p.UserId);
            b.HasIndex(p => p.DueDate);
            // The composite index serves queries that filter by team and visibility together.
            // TeamId comes first, so it also covers queries on TeamId alone.
            b.HasIndex(p => new { p.TeamId, p.Visibility });
        });

        // ── Notes ─────────────────────────────────────────────────────────────

        modelBuilder.Entity<NoteItem>(b =>
        {
            b.ToTable("NoteItems");
            b.HasKey(n => n.Id);
            b.Property(n => n.CreatedAt).HasConversion(dtoConverter);
            b.Property(n => n.UpdatedAt).HasConversion(dtoConverter);
            b.HasIndex(n => n.UserId);
            b.HasIndex(n => n.TeamId);
        });

        // ── Billing ───────────────────────────────────────────────────────────

        modelBuilder.Entity<TeamSubscription>(b =>
        {
            b.ToTable("TeamSubscriptions");
            // The team id is the primary key, so a team can have at most one subscription row.
            b.HasKey(s => s.TeamId);
            b.Property(s => s.CurrentPeriodEnd).HasConversion(nullableDtoConverter);
            b.Property(s => s.Status).HasConversion<string>();
            // Because of the filter, any number of rows without a Stripe subscription id are
            // allowed, while a non-null id can appear only once.
            b.HasIndex(s => s.StripeSubscriptionId)
                .IsUnique()
                .HasFilter("StripeSubscriptionId IS NOT NULL");
        });

        modelBuilder.Entity<TeamSeatBooking>(b =>
        {
            b.ToTable("SeatBookings");
            b.HasKey(sb => sb.Id);
            b.Property(sb => sb.CreatedAt).HasConversion(dtoConverter);
            b.Property(sb => sb.Status).HasConversion<string>();
            b.HasIndex(sb => sb.TeamId);
            // Each checkout session id can map to only one booking, which lets session-based
            // lookups resolve to a single row.
            b.HasIndex(sb => sb.StripeCheckoutSessionId).IsUnique();
        });

        modelBuilder.Entity<Monitor>(b =>
        {
            b.ToTable("Monitors");
            b.HasKey(m => m.Id);
            b.Property(m => m.CreatedAt).HasConversion(dtoConverter);
            b.Property(m => m.LastChangedAt).HasConversion(nullableDtoConverter);
            b.Property(m => m.LastRunAt).HasConversion(nullableDtoConverter);
            b.Property(m => m.NextRunAt).HasConversion(nullableDtoConverter);
            b.HasIndex(m => m.TeamId);
            // The slug has the same filtered uniqueness: monitors without a feed are unrestricted,
            // and published slugs must be distinct.
            b.HasIndex(m => m.FeedSlug)
                .IsUnique()
                .HasFilter("FeedSlug IS NOT NULL");
            // Poller scans enabled monitors whose next run time has arrived.
            b.HasIndex(m => new { m.IsEnabled, m.NextRunAt });
            // The monitor's source list is a JSON array inside the Monitors row.
            b.OwnsMany(m => m.Sources, s => s.ToJson());
        });

        modelBuilder.Entity<TaskRun>(b =>
        {
            b.ToTable("TaskRuns");
            b.HasKey(r => r.Id);
            b.HasIndex(r => r.TeamId);
            b.HasIndex(r => r.UserId);
            b.HasIndex(r => r.MonitorId);
            b.HasIndex(r => r.CreatedAt);
            // State is indexed, and its values are the enum names stored as strings on the next
            // line.
            b.HasIndex(r => r.State);
            b.Property(r => r.State).HasConversion<string>();
            b.Property(r => r.CreatedAt).HasConversion(dtoConverter);
            b.Property(r => r.StartedAt).HasConversion(nullableDtoConverter);
            b.Property(r => r.CompletedAt).HasConversion(nullableDtoConverter);

            // Request is one JSON column, and its nested Sources collection is serialized inside
            // that same document rather than in a table of its own.
            b.OwnsOne(r => r.Request, req =>
            {
                req.ToJson();
                req.OwnsMany(x => x.Sources);
            });
            b.OwnsOne(r => r.Plan, plan =>
            {
                plan.ToJson();
                // Steps become an array inside the Plan JSON document.
                plan.OwnsMany(p => p.Steps, steps =>
                {
                    // Parameters is a Dictionary; store it as a single JSON text value (with
                    // value comparison) rather than configuring it as an owned entity of its own.
                    steps.Property(s => s.Parameters).HasConversion(stringDictConverter, stringDictComparer);
                });
            });
            b.OwnsOne(r => r.Analysis, a => a.ToJson());
            // Executions are a JSON array in which each element carries its own nested Artifacts
            // array, so loading a run loads its full execution history.
            b.OwnsMany(r => r.Executions, e =>
            {
                e.ToJson();
                e.OwnsMany(x => x.Artifacts);
            });
            // FinalArtifacts is a separate JSON column from the per-execution artifacts.
            b.OwnsMany(r => r.FinalArtifacts, a => a.ToJson());

            // Derived, non-persisted convenience properties.
            b.Ignore(r => r.Progress);
            // Ignoring these members keeps EF from mapping them to columns.
            b.Ignore(r => r.CurrentExecution);
        });

        modelBuilder.Entity<ChatConversation>(b =>
        {
            b.ToTable("ChatConversations");
            b.HasKey(c => c.Id);
            b.HasIndex(c => c.UserId);
            // RunId links a conversation to a task run, and this index supports looking up
            // conversations by run.
            b.HasIndex(c => c.RunId);
            b.HasIndex(c => c.UpdatedAt);
            b.Property(c => c.CreatedAt).HasConversion(dtoConverter);
            b.Property(c => c.UpdatedAt).HasConversion(dtoConverter);
            // Stored as one JSON blob per conversation rather than a separate child table — a
            // conversation is short-lived, always loaded and replaced as a whole, and never
            // queried by message.
            b.OwnsMany(c => c.Messages, m => m.ToJson());
        });

        modelBuilder.Entity<TeamChatConversation>(b =>
        {
            b.ToTable("TeamChatConversations");
            b.HasKey(c => c.Id);
            b.HasIndex(c => c.TeamId);
            b.HasIndex(c => c.UpdatedAt);
            b.Property(c => c.CreatedAt).HasConversion(dtoConverter);
            b.Property(c => c.UpdatedAt).HasConversion(dtoConverter);
            // Participant ids are stored as one JSON text column compared by value, so adding or
            // removing an id in place is detected on save.
            b.Property(c => c.ParticipantUserIds).HasConversion(guidListConverter, guidListComparer);
            // Team chat messages follow the same single-JSON-column layout as
            // ChatConversation.Messages.
            b.OwnsMany(c => c.Messages, m => m.ToJson());
        });
    }
}
