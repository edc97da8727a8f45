/*
 * Lists the signed-in user's team templates; a user without a team passes a null team id to the
 * store. The toggle and delete posts act by template id alone and then redirect back to reload the
 * list.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using NorneVia.Api.Services;
using NorneVia.Core;
using NorneVia.Domain;

namespace NorneVia.Api.Pages.EmailTemplates;

/// <summary>The team's e-mail templates; Toggle flips one on or off, Delete removes it.</summary>
[Authorize]
public sealed class IndexModel(UserActionContext actionContext, IEmailTemplateStore templates) : PageModel
{
    public IReadOnlyList<EmailTemplate> Templates { get; private set; } = [];

    public async Task OnGetAsync() =>
        Templates = await templates.ListAsync((await actionContext.CurrentUserAsync())?.TeamId);

    public async Task<IActionResult> OnPostToggleAsync(Guid templateId)
    {
        // An unknown id changes nothing and still redirects.
        if (await templates.GetAsync(templateId) is { } template)
        {
            template.IsEnabled = !template.IsEnabled;
            await templates.SaveAsync(template);
        }
        return RedirectToPage();
    }

    public async Task<IActionResult> OnPostDeleteAsync(Guid templateId)
    {
        // The id goes straight to the store, so an unknown id is handled by the store.
        await templates.DeleteAsync(templateId);
        return RedirectToPage();
    }
}
