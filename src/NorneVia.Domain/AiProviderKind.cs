namespace NorneVia.Domain;

/// <summary>OpenAi covers every OpenAI-compatible chat-completions server; Fake answers offline.</summary>
public enum AiProviderKind
{
    OpenAi,
    Fake
}
