namespace NorneVia.Domain;

/// <summary>A team-defined functional role; users refer to it by its Id as text.</summary>
public sealed class FunctionalRoleDefinition
{
    public Guid Id { get; init; } = Guid.NewGuid();
    public string Name { get; set; } = string.Empty;
}
