namespace NorneVia.Api.Services;

/// <summary>
/// State of a model library sync from OpenRouter.
/// </summary>
public enum OpenRouterSyncState { Running, Completed, Failed }
