/*
 * Edits or creates a mailbox. GET with an id copies the stored account into the bound fields;
 * without one the form starts at port 993 and enabled. POST checks the required fields, loads the
 * account when Id is bound or else creates one for the signed-in user's team, then copies in
 * trimmed values and saves. It then stores a localized flash message and redirects to the edit
 * form of the saved account.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.Extensions.Localization;
using NorneVia.Api.Services;
using NorneVia.Core;
using NorneVia.Domain;

namespace NorneVia.Api.Pages.EmailAccounts;

/// <summary>Creates a mailbox for the user's team or edits one (?id=); a blank password keeps the old one.</summary>
[Authorize]
public sealed class FormModel(UserActionContext actionContext, IEmailAccountStore accounts, IStringLocalizer<SharedResource> loc) : PageModel
{
    [BindProperty] public Guid? Id { get; set; }
    [BindProperty] public string? Name { get; set; }
    [BindProperty] public string? Host { get; set; }
    [BindProperty] public int Port { get; set; } = 993;
    [BindProperty] public string? Username { get; set; }
    [BindProperty] public string? Password { get; set; }
    [BindProperty] public string? DefaultFolder { get; set; }
    [BindProperty] public bool IsEnabled { get; set; } = true;

    public bool IsEdit => Id is not null;
    public string? ErrorKey { get; private set; }

    public async Task<IActionResult> OnGetAsync(Guid? id)
    {
        if (id is null)
            return Page();
        var account = await accounts.GetAsync(id.Value);
        if (account is null)
            return NotFound();
        (Id, Name, Host, Port, Username, DefaultFolder, IsEnabled) =
            (account.Id, account.Name, account.Host, account.Port, account.Username, account.DefaultFolder, account.IsEnabled);
        return Page();
    }

    public async Task<IActionResult> OnPostAsync()
    {
        // Only name, host and username are required; Port is taken as bound.
        if (string.IsNullOrWhiteSpace(Name) || string.IsNullOrWhiteSpace(Host) || string.IsNullOrWhiteSpace(Username))
        {
            ErrorKey = "EmailAccounts_Error_Required";
            return Page();
        }

        var account = Id is { } id ? await accounts.GetAsync(id) : null;
        // A posted id that no longer exists returns 404 instead of creating a new account.
        if (Id is not null && account is null)
            return NotFound();
        // A new account takes the signed-in user's team; without a user or team its TeamId is
        // null.
        account ??= new EmailAccount { TeamId = (await actionContext.CurrentUserAsync())?.TeamId };
        account.Name = Name.Trim();
        account.Host = Host.Trim();
        account.Port = Port;
        account.Username = Username.Trim();
        // A blank folder falls back to "INBOX".
        account.DefaultFolder = string.IsNullOrWhiteSpace(DefaultFolder) ? "INBOX" : DefaultFolder.Trim();
        account.IsEnabled = IsEnabled;
        // Only an empty password is ignored; one made of spaces is stored as typed, untrimmed.
        if (!string.IsNullOrEmpty(Password))
            account.Password = Password;
        await accounts.SaveAsync(account);

        TempData["Flash"] = loc["EmailAccounts_Saved"].Value;
        // TempData carries the flash across the redirect, and a newly created account lands on its
        // own edit URL.
        return Redirect($"/email-accounts/form?id={account.Id}");
    }
}
