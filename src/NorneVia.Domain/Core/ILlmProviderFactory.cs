/*
 * Builds the chat-completion provider that an AI agent's settings call for.
 */
using NorneVia.Domain;

namespace NorneVia.Core;

public interface ILlmProviderFactory
{
    ILlmProvider Create(AiAgent agent);
}
