namespace NorneVia.Domain;

/// <summary>Format of a task artifact's content.</summary>
public enum ArtifactKind
{
    Markdown
}
