/*
 * Tracks presence in process memory: the request middleware calls Touch with the current UTC time,
 * and IsOnline compares that time with a two-minute window. Entries are never removed, so
 * GetLastSeen returns the latest touch since process start, and everything is lost on restart.
 */
using System.Collections.Concurrent;

namespace NorneVia.Api.Services;

/// <summary>In-memory presence: a user counts as online for two minutes after the last touch.</summary>
public sealed class UserPresenceTracker : IUserPresenceTracker
{
    private static readonly TimeSpan Freshness = TimeSpan.FromMinutes(2);
    private readonly ConcurrentDictionary<Guid, DateTimeOffset> _lastSeen = new();

    public void Touch(Guid userId) => _lastSeen[userId] = DateTimeOffset.UtcNow;

    /// <summary>
    /// The comparison is strict: touched 90 seconds ago is online, exactly 120 seconds ago is not.
    /// </summary>
    public bool IsOnline(Guid userId) =>
        _lastSeen.TryGetValue(userId, out var seen) && DateTimeOffset.UtcNow - seen < Freshness;

    public IReadOnlySet<Guid> GetOnlineUserIds() => _lastSeen.Keys.Where(IsOnline).ToHashSet();

    public DateTimeOffset? GetLastSeen(Guid userId) => _lastSeen.TryGetValue(userId, out var seen) ? seen : null;
}
