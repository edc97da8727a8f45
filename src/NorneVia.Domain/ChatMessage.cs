namespace NorneVia.Domain;

/// <summary>One message of a chat or an LLM request; Role is "system", "user" or "assistant".</summary>
public sealed record ChatMessage(string Role, string Content);
