/*
 * A named chat-completion backend that turns messages into a response.
 */
namespace NorneVia.Core;

public interface ILlmProvider
{
    string Name { get; }
    Task<LlmResponse> CompleteAsync(LlmRequest request, CancellationToken ct = default);
}
