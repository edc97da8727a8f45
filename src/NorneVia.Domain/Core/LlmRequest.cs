/*
 * The chat messages, in order, sent to a provider for one completion.
 */
using NorneVia.Domain;

namespace NorneVia.Core;

public sealed record LlmRequest(IReadOnlyList<ChatMessage> Messages);
