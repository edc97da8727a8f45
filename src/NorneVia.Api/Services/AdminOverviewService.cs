using Microsoft.AspNetCore.Mvc;
using NorneVia.Core;
using NorneVia.Domain;

namespace NorneVia.Api.Services;

/// <summary>
/// Computes the admin overview for the signed-in user: their team's users and runs, or all of them
/// for a super admin without a team, who also sees the teams (active: one member online).
/// </summary>
public sealed class AdminOverviewService(
    UserActionContext actionContext,
    IUserStore users,
    ITeamStore teams,
    ITaskRunStore runs,
    IUserPresenceTracker presence)
{
    public async Task<AdminOverviewViewModel> BuildAsync()
    {
        var me = await actionContext.CurrentUserAsync();
        var platformWide = me is { Role: UserRoles.SuperAdmin, TeamId: null };
        var scopedUsers = (await users.ListAsync()).Where(u => platformWide || u.TeamId == me?.TeamId).ToList();
        var online = scopedUsers.Where(u => presence.IsOnline(u.Id)).ToList();
        var allTeams = platformWide ? await teams.ListAsync() : [];
        var counts = await runs.CountByStateAsync(platformWide ? null : me?.TeamId);
        int Count(params RunState[] states) => states.Sum(s => counts.GetValueOrDefault(s));

        return new AdminOverviewViewModel(
            OnlineUsersCount: online.Count,
            TotalUsers: scopedUsers.Count,
            ShowTeamsCard: platformWide,
            ActiveTeams: allTeams.Count(t => online.Any(u => u.TeamId == t.Id)),
            TotalTeams: allTeams.Count,
            WorkflowsRunning: Count(RunState.Running),
            WorkflowsWaiting: Count(RunState.Queued, RunState.WaitingForApproval),
            WorkflowsCompleted: Count(RunState.Completed),
            WorkflowsFailed: Count(RunState.Failed, RunState.Faulted),
            WorkflowsCancelled: Count(RunState.Cancelled),
            WorkflowsTotal: counts.Values.Sum());
    }
}

/// <summary>Renders the overview on the admin pages.</summary>
public sealed class AdminOverviewViewComponent(AdminOverviewService overview) : ViewComponent
{
    public async Task<IViewComponentResult> InvokeAsync() => View(await overview.BuildAsync());
}
