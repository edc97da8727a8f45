namespace NorneVia.Api.Services;

/// <summary>Figures of the admin overview; the teams card is shown to a super admin without a team.</summary>
public sealed record AdminOverviewViewModel(
    int OnlineUsersCount,
    int TotalUsers,
    bool ShowTeamsCard,
    int ActiveTeams,
    int TotalTeams,
    int WorkflowsRunning,
    int WorkflowsWaiting,
    int WorkflowsCompleted,
    int WorkflowsFailed,
    int WorkflowsCancelled,
    int WorkflowsTotal);
