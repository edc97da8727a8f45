/*
 * Builds the admin users page by loading the signed-in user and every team, then keeping either
 * the admin's team members or, for a super admin with no resolved team, every user, sorted by
 * username. Presence data gives each listed user an online flag and a last-activity time. Seat
 * capacity is the active subscription's seats plus the seats of paid bookings that cover today. It
 * is computed once for the admin's team, or once per team as overview rows for a teamless super
 * admin. ResolveFunctionalRoleLabels reads the team lookup that OnGetAsync fills, so it only
 * yields labels after a GET.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using NorneVia.Api.Services;
using NorneVia.Core;
using NorneVia.Domain;

namespace NorneVia.Api.Pages.Admin;

/// <summary>
/// The users of the admin's team (all users for a super admin without a team) with presence and
/// seat usage; seats come from the team's active subscription plus its current paid bookings.
/// </summary>
[Authorize(Roles = $"{UserRoles.SuperAdmin},{UserRoles.Admin}")]
public sealed class UsersModel(
    UserActionContext actionContext,
    IUserStore users,
    ITeamStore teams,
    ITeamSubscriptionStore subscriptions,
    ISeatBookingStore seatBookings,
    IUserPresenceTracker presence) : PageModel
{
    /// <summary>
    /// Filled by OnGetAsync; before that it is empty and ResolveFunctionalRoleLabels returns no
    /// labels.
    /// </summary>
    private Dictionary<Guid, Team> _teamsById = [];

    public Team? Team { get; private set; }
    public bool IsSuperAdmin { get; private set; }
    public List<User> TeamUsers { get; private set; } = [];
    public int SeatCapacity { get; private set; }
    /// <summary>
    /// Example: 6 users against a capacity of 5 gives true. Without a team, SeatCapacity stays 0
    /// and the page is never overbooked.
    /// </summary>
    public bool IsOverbooked => Team is not null && TeamUsers.Count > SeatCapacity;
    public List<TeamOverviewRow> TeamOverview { get; private set; } = [];
    public IReadOnlySet<Guid> OnlineUserIds { get; private set; } = new HashSet<Guid>();
    public Dictionary<Guid, DateTimeOffset?> LastActivityAt { get; private set; } = [];

    public async Task OnGetAsync()
    {
        var me = await actionContext.CurrentUserAsync();
        IsSuperAdmin = me?.Role == UserRoles.SuperAdmin;
        _teamsById = (await teams.ListAsync()).ToDictionary(t => t.Id);
        Team = me?.TeamId is { } teamId ? _teamsById.GetValueOrDefault(teamId) : null;
        var allUsers = await users.ListAsync();
        // A super admin whose TeamId is missing or unknown sees all users. A plain admin without a
        // team matches users whose TeamId is also null.
        TeamUsers = [.. allUsers.Where(u => (IsSuperAdmin && Team is null) || u.TeamId == me?.TeamId).OrderBy(u => u.Username)];
        OnlineUserIds = presence.GetOnlineUserIds();
        // Uses the in-memory presence time if this process has one, otherwise the stored
        // LastLoginAt, which may itself be null.
        LastActivityAt = TeamUsers.ToDictionary(u => u.Id, u => presence.GetLastSeen(u.Id) ?? u.LastLoginAt);

        // A plain admin without a team gets neither a capacity nor overview rows.
        if (Team is not null)
            SeatCapacity = await SeatCapacityAsync(Team.Id);
        else if (IsSuperAdmin)
            foreach (var team in _teamsById.Values.OrderBy(t => t.Name))
            {
                // Counts from allUsers rather than TeamUsers, so each row covers every member of
                // that team.
                var userCount = allUsers.Count(u => u.TeamId == team.Id);
                var capacity = await SeatCapacityAsync(team.Id);
                // Available goes negative when a team is over capacity: 7 users against 5 seats
                // gives -2.
                TeamOverview.Add(new TeamOverviewRow(team.Name, userCount, capacity, capacity - userCount));
            }
    }

    /// <summary>Deletes another user of the admin's scope; nobody can delete themselves.</summary>
    public async Task<IActionResult> OnPostDeleteAsync(Guid userId)
    {
        var me = await actionContext.CurrentUserAsync();
        var target = await users.GetAsync(userId);
        // Deletes only when both users exist, the target is not the caller, and the caller is a
        // teamless super admin or shares the target's team. Any failed check just redirects
        // without a message.
        if (me is not null && target is not null && target.Id != me.Id
            && ((me.Role == UserRoles.SuperAdmin && me.TeamId is null) || target.TeamId == me.TeamId))
            await users.DeleteAsync(userId);
        return RedirectToPage();
    }

    /// <summary>
    /// Matches the user's role ids against each team role's Guid rendered with ToString(); a user
    /// without a known team gets an empty list.
    /// </summary>
    public IEnumerable<string> ResolveFunctionalRoleLabels(User user) =>
        user.TeamId is { } teamId && _teamsById.TryGetValue(teamId, out var team)
            ? team.FunctionalRoles.Where(r => user.FunctionalRoleIds.Contains(r.Id.ToString())).Select(r => r.Name)
            : [];

    /// <summary>
    /// Example: an active subscription of 10 seats, a paid booking of 3 covering today and a
    /// pending booking of 2 give 13. Start and end dates both count, and today is the UTC date.
    /// </summary>
    private async Task<int> SeatCapacityAsync(Guid teamId)
    {
        var today = DateOnly.FromDateTime(DateTime.UtcNow);
        var subscription = await subscriptions.GetAsync(teamId);
        var booked = (await seatBookings.ListAsync(teamId))
            .Where(b => b.Status == SeatBookingStatus.Paid && b.StartsAt <= today && today <= b.EndsAt)
            .Sum(b => b.SeatCount);
        // A missing or inactive subscription contributes 0, leaving only the booked seats.
        return (subscription?.Status == SubscriptionStatus.Active ? subscription.SeatCount : 0) + booked;
    }

    public sealed record TeamOverviewRow(string TeamName, int UserCount, int Capacity, int Available);
}
