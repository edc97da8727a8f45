/*
 * A named group of prompt templates with its own icon.
 */
namespace NorneVia.Domain;

public sealed record TemplateCategory(string Icon, string Name, IReadOnlyList<PromptTemplate> Templates);
