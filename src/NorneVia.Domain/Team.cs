/*
 * A team owned by one user, holding its functional roles, an optional LLM configuration override
 * and an optional theme.
 */
namespace NorneVia.Domain;

public sealed class Team
{
    public Guid Id { get; init; } = Guid.NewGuid();
    public Guid OwnerId { get; set; }
    public string Name { get; set; } = string.Empty;
    public DateTimeOffset CreatedAt { get; init; } = DateTimeOffset.UtcNow;
    public List<FunctionalRoleDefinition> FunctionalRoles { get; set; } = new();
    public TeamLlmSettings? LlmOverride { get; set; }
    public string? Theme { get; set; }
}
