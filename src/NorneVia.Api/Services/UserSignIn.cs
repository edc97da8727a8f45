/*
 * Issues the authentication cookie for a user. The Role claim feeds the role checks on pages and
 * endpoints, and the NameIdentifier claim is what UserActionContext and the presence middleware
 * parse back into a user id.
 */
using System.Security.Claims;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using NorneVia.Domain;

namespace NorneVia.Api.Services;

public static class UserSignIn
{
    /// <summary>Issues the sign-in cookie with the user's id, name and role.</summary>
    public static Task SignInAsync(HttpContext context, User user)
    {
        var identity = new ClaimsIdentity(
        [
            new Claim(ClaimTypes.NameIdentifier, user.Id.ToString()),
            new Claim(ClaimTypes.Name, user.Username),
            new Claim(ClaimTypes.Role, user.Role)
        ], CookieAuthenticationDefaults.AuthenticationScheme);
        return context.SignInAsync(CookieAuthenticationDefaults.AuthenticationScheme, new ClaimsPrincipal(identity));
    }
}
