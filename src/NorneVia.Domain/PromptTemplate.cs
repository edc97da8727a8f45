/*
 * A ready-made prompt, shown with an icon and a title.
 */
namespace NorneVia.Domain;

public sealed record PromptTemplate(string Icon, string Title, string Prompt);
