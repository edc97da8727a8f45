using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.Extensions.Localization;
using NorneVia.Api;
using NorneVia.Domain;
using NorneVia.Llm;
using NorneVia.Orchestrator;

namespace NorneVia.Api.Pages.Notes;

public partial class IndexModel : PageModel
{
    private readonly LlmSettings _llm;
    private readonly AgentStore _agents;
    private readonly NoteStore _notes;
    private readonly IStringLocalizer<SharedResource> _loc;

    public IndexModel(LlmSettings llm, AgentStore agents, NoteStore notes, IStringLocalizer<SharedResource> loc)
    {
        _llm = llm;
        _agents = agents;
        _notes = notes;
        _loc = loc;
    }

    public List<NoteItem> Notes { get; private set; } = [];

    public void OnGet() => Notes = [.. _notes.ListAll().OrderByDescending(n => n.UpdatedAt)];

    public IActionResult OnPostDelete(string itemId)
    {
        var ok = _notes.Delete(itemId);
        TempData["Flash"] = ok ? _loc["Toast_Note_Deleted"].Value : _loc["Toast_Note_Not_Found"].Value;
        TempData["FlashWarn"] = ok ? "0" : "1";
        return RedirectToPage();
    }
}
