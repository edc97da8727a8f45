namespace NorneVia.Domain;

/// <summary>Personal items are seen by their owner only, Team items by the team.</summary>
public enum PlannerVisibility
{
    Personal,
    Team
}
