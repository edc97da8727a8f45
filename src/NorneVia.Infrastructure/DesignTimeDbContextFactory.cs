using NorneVia.Infrastructure;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;
using Microsoft.Extensions.Configuration;

namespace NorneVia.Infrastructure;

/// <summary>
/// Used by `dotnet ef` commands at design-time. Resolves the Api project's
/// appsettings.json so migrations land in the right DB path.
/// </summary>
public sealed class DesignTimeDbContextFactory : IDesignTimeDbContextFactory<NorneViaDbContext>
{
    public NorneViaDbContext CreateDbContext(string[] args)
    {
        // Resolves relative to the working directory, so `dotnet ef` must run from a sibling
        // folder of NorneVia.Api or the required appsettings.json is not found and the build
        // throws.
        var apiDir = Path.Combine(Directory.GetCurrentDirectory(), "..", "NorneVia.Api");
        var config = new ConfigurationBuilder()
            .SetBasePath(apiDir)
            .AddJsonFile("appsettings.json", optional: false)
            .Build();

        // A configured connection string wins; only when the key is absent does it fall back to
        // data/nornevia.db under the Api folder.
        var cs = config["Database:ConnectionString"]
                 ?? $"Data Source={Path.Combine(apiDir, "data", "nornevia.db")}";

        var opts = new DbContextOptionsBuilder<NorneViaDbContext>()
            .UseSqlite(cs)
            .AddInterceptors(new OrdinalIgnoreCaseCollationInterceptor())
            .Options;

        return new NorneViaDbContext(opts);
    }
}
