namespace NorneVia.Domain;

/// <summary>Only an active subscription counts towards a team's seats.</summary>
public enum SubscriptionStatus
{
    Incomplete,
    Active,
    PastDue,
    Canceled
}
