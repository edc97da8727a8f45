/*
 * Lists agent modalities; Llm is the only member.
 */
namespace NorneVia.Domain;

public enum AgentModality
{
    Llm
}
