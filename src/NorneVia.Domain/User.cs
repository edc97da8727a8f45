namespace NorneVia.Domain;

/// <summary>
/// A user account; a pending user still has a SetupToken, and a user without a team is platform-wide.
/// </summary>
public sealed class User
{
    public Guid Id { get; init; } = Guid.NewGuid();
    public string Username { get; set; } = string.Empty;
    public string Email { get; set; } = string.Empty;
    public string? Alias { get; set; }
    public string? PasswordHash { get; set; }
    public string Role { get; set; } = "User";
    public Guid? TeamId { get; set; }
    public List<string> FunctionalRoleIds { get; set; } = new();
    public string? AvatarFileName { get; set; }
    public string? SetupToken { get; set; }
    public DateTimeOffset? SetupTokenExpiresAt { get; set; }
    public DateTimeOffset? LastLoginAt { get; set; }
    public DateTimeOffset CreatedAt { get; init; } = DateTimeOffset.UtcNow;
}
