/*
 * These tests pin the rules each store enforces for itself. The JSON user store matches usernames
 * and emails regardless of case but matches setup tokens exactly, and it refuses a duplicate
 * without changing its file. The JSON run store writes one file per run and skips a file it cannot
 * parse when listing. The EF context compares usernames without case, so its unique index rejects
 * a second spelling of the same name. Each test works in its own StoreSet, which is disposed when
 * the test ends.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging.Abstractions;
using NorneVia.Core;
using NorneVia.Domain;
using NorneVia.Orchestrator;
using NorneVia.Tests.Helpers;

namespace NorneVia.Tests;

/// <summary>The rules that one store implementation states for itself.</summary>
public sealed class StoreRuleTests
{
    [Fact]
    public async Task JsonUserStore_finds_users_in_any_case_and_refuses_a_taken_username_or_email_leaving_the_file_as_it_was()
    {
        using var set = new StoreSet("Json");
        var path = set.FilePath("users");
        var store = new JsonUserStore(new UserStoreOptions { FilePath = path }, NullLogger<JsonUserStore>.Instance);
        Assert.False(await store.AnyAsync());
        var anna = new User { Username = "Anna", Email = "anna@example.org", SetupToken = "Token-1" };
        await store.SaveAsync(anna);
        // The file is captured after the first save so it can be compared after the two refused
        // saves, showing that a rejected save writes nothing.
        var before = await File.ReadAllTextAsync(path);

        // "ANNA" differs from "Anna" only in case, yet it counts as taken; IsUsername tells the
        // caller which field clashed.
        var sameName = await Assert.ThrowsAsync<DuplicateUserException>(() => store.SaveAsync(new User { Username = "ANNA", Email = "other@example.org" }));
        Assert.True(sameName.IsUsername);
        // The username is new here, but the email differs from Anna's only in case, so the clash
        // is on the email and IsUsername is false.
        var sameEmail = await Assert.ThrowsAsync<DuplicateUserException>(() => store.SaveAsync(new User { Username = "Berta", Email = "Anna@Example.org" }));
        Assert.False(sameEmail.IsUsername);
        Assert.Equal(before, await File.ReadAllTextAsync(path));

        // A second instance on the same path still finds Anna, so lookups go through the file
        // rather than through the first instance.
        var reader = new JsonUserStore(new UserStoreOptions { FilePath = path }, NullLogger<JsonUserStore>.Instance);
        Assert.Equal(anna.Id, (await reader.FindByUsernameAsync("aNNa"))!.Id);
        Assert.Equal(anna.Id, (await reader.FindByEmailAsync("ANNA@example.org"))!.Id);
        Assert.Equal(anna.Id, (await reader.FindBySetupTokenAsync("Token-1"))!.Id);
        // Setup tokens are compared exactly, so a token differing from "Token-1" only in case
        // finds nothing.
        Assert.Null(await reader.FindBySetupTokenAsync("token-1"));
        anna.Alias = "Anni";
        // Saving a user whose Id already exists replaces the entry instead of adding one, so the
        // list still holds a single user with the new alias.
        await reader.SaveAsync(anna);
        Assert.Equal("Anni", Assert.Single(await reader.ListAsync()).Alias);

        await reader.DeleteAsync(anna.Id);
        Assert.False(await reader.AnyAsync());
    }

    [Fact]
    public async Task JsonTaskRunStore_keeps_one_file_a_run_and_passes_over_a_file_it_cannot_read()
    {
        using var set = new StoreSet("Json");
        var store = set.TaskRuns();
        // CreateAsync already writes the run's file, so saving it again and creating a second run
        // gives exactly two files, each named after its run Id.
        var first = await store.CreateAsync(new TaskRequest { Prompt = "eins" });
        await store.SaveAsync(first);
        await store.CreateAsync(new TaskRequest { Prompt = "zwei" });
        var folder = Path.Combine(set.Folder, "runs");
        Assert.Equal(2, Directory.GetFiles(folder, "*.json").Length);
        Assert.True(File.Exists(Path.Combine(folder, $"{first.Id}.json")));

        // This file has a fresh Guid name and invalid JSON, so listing and counting must pass over
        // it instead of failing.
        await File.WriteAllTextAsync(Path.Combine(folder, $"{Guid.NewGuid()}.json"), "{ kaputt");
        // "zwei" was created after "eins" and is listed first.
        Assert.Equal(["zwei", "eins"], (await store.ListAsync()).Select(r => r.Request.Prompt));
        // Both valid runs are still Queued, and the unreadable file is not counted.
        Assert.Equal(2, (await store.CountByStateAsync())[RunState.Queued]);
    }

    [Fact]
    public async Task NorneViaDbContext_compares_usernames_ignoring_case_so_the_unique_index_refuses_a_second_spelling()
    {
        using var set = new StoreSet("Ef");
        var db = set.NewContext();
        db.Users.Add(new User { Username = "Anna", Email = "anna@example.org" });
        await db.SaveChangesAsync();

        // A fresh context queries with "ANNA" and finds the stored "Anna", so the database itself
        // ignores case and not only tracked entities.
        Assert.Equal("Anna", (await set.NewContext().Users.SingleAsync(u => u.Username == "ANNA")).Username);
        var second = set.NewContext();
        second.Users.Add(new User { Username = "anna", Email = "zweite@example.org" });
        // Because of that comparison, the unique index treats "anna" as a duplicate of "Anna", and
        // EF reports it as DbUpdateException.
        await Assert.ThrowsAsync<DbUpdateException>(() => second.SaveChangesAsync());
    }
}
