using Microsoft.EntityFrameworkCore;
using NorneVia.Infrastructure;

namespace NorneVia.Tests;

/// <summary>Tests that change the process-wide working directory, run apart from all others.</summary>
[CollectionDefinition(nameof(WorkingDirectoryCollection), DisableParallelization = true)]
public sealed class WorkingDirectoryCollection;

/// <summary>`dotnet ef`, run in the Api folder, builds the context through <see cref="DesignTimeDbContextFactory"/>.</summary>
[Collection(nameof(WorkingDirectoryCollection))]
public sealed class DesignTimeTests
{
    [Fact]
    public void DesignTimeDbContextFactory_run_in_the_Api_folder_uses_the_connection_string_of_its_appsettings()
    {
        var root = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "NorneVia.sln")))
            root = Path.GetDirectoryName(root)!;
        var before = Directory.GetCurrentDirectory();
        Directory.SetCurrentDirectory(Path.Combine(root, "src", "NorneVia.Api"));
        try
        {
            using var context = new DesignTimeDbContextFactory().CreateDbContext([]);
            Assert.Equal("Data Source=data/nornevia.db", context.Database.GetConnectionString());
        }
        finally
        {
            Directory.SetCurrentDirectory(before);
        }
    }
}
