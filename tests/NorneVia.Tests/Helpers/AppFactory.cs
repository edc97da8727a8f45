using System.Net;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using NorneVia.Core;
using NorneVia.Domain;

namespace NorneVia.Tests.Helpers;

/// <summary>The web program as it starts, with its data in a temporary folder.</summary>
public sealed class AppFactory(string storageMode = "Database", params (string Key, string Value)[] settings)
    : WebApplicationFactory<Program>
{
    private static readonly string[] FileStores =
    [
        "Users", "Agents", "Teams", "TeamSubscriptions", "SeatBookings", "TeamChats", "ChatConversations",
        "EmailAccounts", "EmailTemplates", "Monitors", "NoteItems", "PlannerItems"
    ];

    public string DataFolder { get; } = TempFolder.Create();

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        builder.UseSetting("Database:ConnectionString", $"Data Source={Path.Combine(DataFolder, "nornevia.db")}");
        builder.UseSetting("Storage:Mode", storageMode);
        foreach (var store in FileStores)
            builder.UseSetting($"Storage:{store}:FilePath", Path.Combine(DataFolder, store + ".json"));
        builder.UseSetting("Storage:TaskRuns:StorageDirectory", Path.Combine(DataFolder, "runs"));
        builder.UseSetting("Piper:VoicesDirectory", Path.Combine(DataFolder, "piper", "voices"));
        foreach (var (key, value) in settings)
            builder.UseSetting(key, value);
    }

    public HttpClient Browser(bool followRedirects = true) =>
        CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = followRedirects });

    /// <summary>Runs an action against the program's own services in a request-like scope.</summary>
    public async Task<T> WithAsync<TService, T>(Func<TService, Task<T>> action) where TService : notnull
    {
        using var scope = Services.CreateScope();
        return await action(scope.ServiceProvider.GetRequiredService<TService>());
    }

    public Task WithAsync<TService>(Func<TService, Task> action) where TService : notnull =>
        WithAsync<TService, bool>(async s => { await action(s); return true; });

    /// <summary>Stores a user with the password "pw" and signs a new browser in as that user.</summary>
    public async Task<HttpClient> SignedInAsync(User user)
    {
        user.PasswordHash = new PasswordHasher<User>().HashPassword(user, "pw");
        await WithAsync<IUserStore>(users => users.SaveAsync(user));
        var browser = Browser();
        var response = await browser.PostFormAsync("/Login", ("Username", user.Username), ("Password", "pw"));
        Assert.DoesNotContain("auth-error\">", await response.Content.ReadAsStringAsync());
        return browser;
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        SqliteConnection.ClearAllPools();
        TempFolder.Delete(DataFolder);
    }
}

public static partial class BrowserExtensions
{
    /// <summary>Posts a form the way the page's own form does, with an antiforgery token of this browser.</summary>
    public static async Task<HttpResponseMessage> PostFormAsync(this HttpClient browser, string url, params (string Name, string Value)[] fields)
    {
        var login = await browser.GetStringAsync("/Login");
        var token = TokenRegex().Match(login).Groups[1].Value;
        return await browser.PostAsync(url, new FormUrlEncodedContent(
            [new("__RequestVerificationToken", token), .. fields.Select(f => new KeyValuePair<string, string>(f.Name, f.Value))]));
    }

    /// <summary>The page's HTML with entities decoded, so German text can be matched as written.</summary>
    public static async Task<string> PageAsync(this HttpClient browser, string url) =>
        WebUtility.HtmlDecode(await browser.GetStringAsync(url));

    public static async Task<string> TextAsync(this HttpResponseMessage response) =>
        WebUtility.HtmlDecode(await response.Content.ReadAsStringAsync());

    /// <summary>The table row or element block of the page that contains the given text.</summary>
    public static string RowWith(this string html, string text)
    {
        var at = html.IndexOf(text, StringComparison.Ordinal);
        Assert.True(at >= 0, $"'{text}' not on the page");
        var start = html.LastIndexOf("<tr", at, StringComparison.Ordinal);
        return html[start..html.IndexOf("</tr>", at, StringComparison.Ordinal)];
    }

    [GeneratedRegex("name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"")]
    private static partial Regex TokenRegex();
}
