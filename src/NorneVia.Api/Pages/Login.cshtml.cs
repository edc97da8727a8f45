/*
 * Signs a user in: it finds them by trimmed username, checks the password against the stored hash
 * with ASP.NET Core Identity's PasswordHasher and stamps the login time. It then issues the auth
 * cookie and redirects to returnUrl or the root.
 */
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using NorneVia.Api.Services;
using NorneVia.Core;
using NorneVia.Domain;

namespace NorneVia.Api.Pages;

/// <summary>Signs a user in again with the username and password chosen at setup.</summary>
public sealed class LoginModel(IUserStore users) : PageModel
{
    [BindProperty] public string? Username { get; set; }
    [BindProperty] public string? Password { get; set; }
    public string? ErrorKey { get; private set; }

    public void OnGet()
    {
    }

    public async Task<IActionResult> OnPostAsync(string? returnUrl = null)
    {
        var user = string.IsNullOrWhiteSpace(Username) ? null : await users.FindByUsernameAsync(Username.Trim());
        // An unknown user, a user without a hash and a wrong password all show the same error key.
        // A verification result that asks for a rehash still counts as success, since only Failed
        // is rejected.
        if (user?.PasswordHash is null
            || new PasswordHasher<User>().VerifyHashedPassword(user, user.PasswordHash, Password ?? string.Empty) == PasswordVerificationResult.Failed)
        {
            ErrorKey = "Login_Error_Invalid";
            return Page();
        }

        user.LastLoginAt = DateTimeOffset.UtcNow;
        await users.SaveAsync(user);
        await UserSignIn.SignInAsync(HttpContext, user);
        // An empty or non-local returnUrl falls back to "/".
        return LocalRedirect(Url.IsLocalUrl(returnUrl) ? returnUrl : "/");
    }
}
