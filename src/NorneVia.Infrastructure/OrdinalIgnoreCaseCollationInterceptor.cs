using System.Data.Common;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore.Diagnostics;

namespace NorneVia.Infrastructure;

/// <summary>
/// Registers the NOCASE_UNICODE collation (ordinal, case-insensitive) on every SQLite connection
/// as it opens, before any table, index or query uses it.
/// </summary>
public sealed class OrdinalIgnoreCaseCollationInterceptor : DbConnectionInterceptor
{
    public override void ConnectionOpened(DbConnection connection, ConnectionEndEventData eventData) =>
        Register(connection);

    public override Task ConnectionOpenedAsync(DbConnection connection, ConnectionEndEventData eventData, CancellationToken cancellationToken = default)
    {
        Register(connection);
        return Task.CompletedTask;
    }

    private static void Register(DbConnection connection)
    {
        if (connection is SqliteConnection sqlite)
            sqlite.CreateCollation("NOCASE_UNICODE", (a, b) => string.Compare(a, b, StringComparison.OrdinalIgnoreCase));
    }
}
