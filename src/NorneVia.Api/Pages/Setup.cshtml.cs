/*
 * Creates the first account as a super admin and signs it in. Both GET and POST redirect to "/" as
 * soon as any user exists, so the form only works while the user store is empty. The POST checks
 * the fields and password confirmation, hashes the password, then saves the user with the current
 * login time.
 */
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using NorneVia.Api.Services;
using NorneVia.Core;
using NorneVia.Domain;

namespace NorneVia.Api.Pages;

/// <summary>First run: creates the super administrator and signs them in; once a user exists it creates none.</summary>
public sealed class SetupModel(IUserStore users) : PageModel
{
    [BindProperty] public string? Username { get; set; }
    [BindProperty] public string? Email { get; set; }
    [BindProperty] public string? Password { get; set; }
    [BindProperty] public string? ConfirmPassword { get; set; }

    /// <summary>Resource key of the error shown above the form.</summary>
    public string? ErrorKey { get; private set; }

    public async Task<IActionResult> OnGetAsync() => await users.AnyAsync() ? Redirect("/") : Page();

    public async Task<IActionResult> OnPostAsync()
    {
        // Checked again on POST, so a form opened earlier cannot create a second super admin after
        // setup has finished.
        if (await users.AnyAsync())
            return Redirect("/");
        // The required check runs first, so a mismatch is only reported once every field is
        // filled. The password is neither trimmed nor checked for whitespace.
        if (string.IsNullOrWhiteSpace(Username) || string.IsNullOrWhiteSpace(Email) || string.IsNullOrEmpty(Password))
            ErrorKey = "Setup_Error_Required";
        else if (Password != ConfirmPassword)
            ErrorKey = "Setup_Error_PasswordMismatch";
        if (ErrorKey is not null)
            return Page();

        var user = new User
        {
            Username = Username!.Trim(),
            Email = Email!.Trim(),
            Role = UserRoles.SuperAdmin,
            LastLoginAt = DateTimeOffset.UtcNow
        };
        // The hasher takes the user instance, so the user is built before the hash is set.
        user.PasswordHash = new PasswordHasher<User>().HashPassword(user, Password!);
        await users.SaveAsync(user);
        await UserSignIn.SignInAsync(HttpContext, user);
        return Redirect("/");
    }
}
