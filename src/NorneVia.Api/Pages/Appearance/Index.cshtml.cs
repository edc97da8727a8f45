/*
 * Shows the current user's team theme and lets a team admin or super admin change it. Both GET and
 * POST go through LoadTeamAsync, which sets CurrentThemeId and CanEdit, so the POST recomputes
 * permission itself. Saving "default" clears the theme; any other id must exist in UiThemeCatalog.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using NorneVia.Api.Services;
using NorneVia.Core;
using NorneVia.Domain;

namespace NorneVia.Api.Pages.Appearance;

/// <summary>The team's theme; an admin of the team may change it, everyone else only sees it.</summary>
[Authorize]
public sealed class IndexModel(UserActionContext actionContext, ITeamStore teams) : PageModel
{
    public IReadOnlyList<UiTheme> Themes => UiThemeCatalog.All;
    public string? CurrentThemeId { get; private set; }
    public bool CanEdit { get; private set; }

    public async Task OnGetAsync() => await LoadTeamAsync();

    /// <summary>"default" clears the team's theme; an id outside the catalogue changes nothing.</summary>
    public async Task<IActionResult> OnPostSaveAsync(string? themeId)
    {
        var team = await LoadTeamAsync();
        // A user without a team, including a teamless super admin, gets 403 here.
        if (team is null || !CanEdit)
            return Forbid();
        // A null or unknown id skips the save but still redirects, so the page simply shows the
        // old theme.
        if (themeId == "default" || UiThemeCatalog.Find(themeId) is not null)
        {
            team.Theme = themeId == "default" ? null : themeId;
            await teams.SaveAsync(team);
        }
        return RedirectToPage();
    }

    private async Task<Team?> LoadTeamAsync()
    {
        var user = await actionContext.CurrentUserAsync();
        var team = user?.TeamId is { } teamId ? await teams.GetAsync(teamId) : null;
        CurrentThemeId = team?.Theme;
        // The null-forgiving operator holds because a team is only loaded when user?.TeamId has a
        // value.
        CanEdit = team is not null && user!.Role is UserRoles.SuperAdmin or UserRoles.Admin;
        return team;
    }
}
