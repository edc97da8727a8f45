/*
 * Looks up a shared task run by the request's token through the shared-task service and exposes
 * both the token and the run to the page.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using NorneVia.Api.Services;

namespace NorneVia.Api.Pages.Share;

public class IndexModel(ISharedTaskService sharedTask) : PageModel
{
    public NorneVia.Domain.TaskRun? Run { get; private set; }
    public string Token { get; private set; } = "";

    public async Task OnGetAsync(string token)
    {
        Token = token;
        // Run is nullable, and Token stays set either way.
        Run = await sharedTask.GetByTokenAsync(token);
    }
}
