namespace NorneVia.Domain;

/// <summary>How a run's prompt was supplied.</summary>
public enum TaskSourceKind { Inline, File }

/// <summary>A run's prompt: inline text or a task file.</summary>
public sealed record TaskSource(TaskSourceKind Kind, string Value);
