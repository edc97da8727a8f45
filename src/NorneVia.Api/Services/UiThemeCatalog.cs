using NorneVia.Domain;

namespace NorneVia.Api.Services;

/// <summary>The themes a team can choose on /appearance; a team without a theme uses the default.</summary>
public static class UiThemeCatalog
{
    public static IReadOnlyList<UiTheme> All { get; } =
    [
        new("light", "Hell", "Helle Flächen mit blauen Akzenten.", true, "f8fafc", "2563eb", "e2e8f0"),
        new("forest", "Wald", "Dunkles Grün mit frischen Akzenten.", false, "0f1f17", "22c55e", "1c3328"),
        new("sunset", "Abendrot", "Warmes Dunkel mit orangefarbenen Akzenten.", false, "1f1410", "f97316", "3a251b")
    ];

    public static UiTheme? Find(string? id) => All.FirstOrDefault(t => t.Id == id);
}
