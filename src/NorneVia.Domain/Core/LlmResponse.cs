/*
 * A completion's text and its input and output token counts.
 */
namespace NorneVia.Core;

public sealed record LlmResponse(string Content, int InputTokens, int OutputTokens);
