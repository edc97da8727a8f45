/*
 * A named output of a task, such as Markdown text by default, with an optional MIME type and
 * source attribution.
 */
namespace NorneVia.Domain;

public sealed class TaskArtifact
{
    public Guid Id { get; init; } = Guid.NewGuid();
    public string Name { get; init; } = string.Empty;
    /// <summary>
    /// The only mutable field, so content can be filled in after the artifact is created.
    /// </summary>
    public string Content { get; set; } = string.Empty;
    public ArtifactKind Kind { get; init; } = ArtifactKind.Markdown;
    public string? MimeType { get; init; }
    public string? Attribution { get; init; }
    public DateTimeOffset CreatedAt { get; init; } = DateTimeOffset.UtcNow;
}
