using System.Security.Claims;
using NorneVia.Core;
using NorneVia.Domain;

namespace NorneVia.Api.Services;

/// <summary>The signed-in user of the current request, from the NameIdentifier claim.</summary>
public sealed class UserActionContext(IHttpContextAccessor accessor, IUserStore users)
{
    public Guid? CurrentUserId =>
        Guid.TryParse(accessor.HttpContext?.User.FindFirstValue(ClaimTypes.NameIdentifier), out var id) ? id : null;

    public async Task<User?> CurrentUserAsync(CancellationToken ct = default) =>
        CurrentUserId is { } id ? await users.GetAsync(id, ct) : null;
}
