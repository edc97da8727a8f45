namespace NorneVia.Domain;

/// <summary>Where a source of a run's input lives: a web address or an uploaded file.</summary>
public enum TaskSourceKind { Url, FilePath }

/// <summary>A source of a run's input: a URL or the path of an uploaded file.</summary>
public sealed record TaskSource(TaskSourceKind Kind, string Value);
