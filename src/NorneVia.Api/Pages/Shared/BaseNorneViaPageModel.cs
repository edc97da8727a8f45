using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.Extensions.Localization;
using NorneVia.Api.Services;

namespace NorneVia.Api.Pages.Shared;

/// <summary>Page model base with the signed-in user's context, the localizer and the page language.</summary>
public abstract class BaseNorneViaPageModel(UserActionContext actionContext, IStringLocalizer<SharedResource> localizer) : PageModel
{
    public UserActionContext ActionContext { get; } = actionContext;

    protected IStringLocalizer<SharedResource> L { get; } = localizer;

    public string Lang { get; set; } = "de";
}
