namespace NorneVia.Api.Services;

/// <summary>
/// Tracks which users have an active connection (browser open, or a remote
/// channel like Telegram actively interacting).
/// </summary>
public interface IUserPresenceTracker
{
    /// <summary>Mark a user as "seen now" — idempotent heartbeat.</summary>
    void Touch(Guid userId);

    /// <summary>True when the user was seen inside the freshness window.</summary>
    bool IsOnline(Guid userId);

    /// <summary>Return the set of currently-online user IDs.</summary>
    IReadOnlySet<Guid> GetOnlineUserIds();

    /// <summary>
    /// Last time the user was seen — useful for "last seen" indicators in UI.
    /// Returns null if the user has never been tracked on this instance.
    /// </summary>
    DateTimeOffset? GetLastSeen(Guid userId);
}
