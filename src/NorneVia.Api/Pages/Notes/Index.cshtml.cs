/*
 * Lists every note, most recently updated first, and deletes a note on request. A delete posts to
 * a handler that stores a localized message and a warn flag in TempData, then redirects, so the
 * list reloads through OnGetAsync.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.Extensions.Localization;
using NorneVia.Api;
using NorneVia.Core;
using NorneVia.Domain;
using NorneVia.Llm;
using NorneVia.Orchestrator;

namespace NorneVia.Api.Pages.Notes;

public partial class IndexModel : PageModel
{
    private readonly AgentStoreLlmSettings _llm;
    private readonly IAgentStore _agents;
    private readonly INoteItemStore _notes;
    private readonly IStringLocalizer<SharedResource> _loc;

    public IndexModel(AgentStoreLlmSettings llm, IAgentStore agents, INoteItemStore notes, IStringLocalizer<SharedResource> loc)
    {
        _llm = llm;
        _agents = agents;
        _notes = notes;
        _loc = loc;
    }

    public List<NoteItem> Notes { get; private set; } = [];

    /// <summary>
    /// The list is sorted by UpdatedAt, newest first.
    /// </summary>
    public async Task OnGetAsync() => Notes = [.. (await _notes.ListAllAsync()).OrderByDescending(n => n.UpdatedAt)];

    /// <summary>The first line of a note, cut to 160 characters.</summary>
    public static string Snippet(string content)
    {
        // Splitting into at most two parts keeps only the text before the first newline. Trim also
        // drops a trailing carriage return.
        var firstLine = content.Split('\n', 2)[0].Trim();
        // A 200-character line gives its first 160 characters plus an ellipsis, 161 in all.
        return firstLine.Length > 160 ? firstLine[..160] + "…" : firstLine;
    }

    public async Task<IActionResult> OnPostDeleteAsync(string itemId)
    {
        // An unparsable id and a note that no longer exists both leave ok false, and neither calls
        // DeleteAsync.
        var ok = Guid.TryParse(itemId, out var id) && await _notes.GetAsync(id) is not null;
        if (ok) await _notes.DeleteAsync(id);
        TempData["Flash"] = ok ? _loc["Toast_Note_Deleted"].Value : _loc["Toast_Note_Not_Found"].Value;
        // A "1" marks the not-found message as a warning.
        TempData["FlashWarn"] = ok ? "0" : "1";
        return RedirectToPage();
    }
}
