/*
 * Persistence contract for user accounts, looked up by username, e-mail, password-setup token or
 * id. It also offers list, save, delete, and AnyAsync to ask whether any account exists.
 */
using NorneVia.Domain;

namespace NorneVia.Core;

/// <summary>SaveAsync throws <see cref="DuplicateUserException"/> when the username or e-mail is taken.</summary>
public interface IUserStore
{
    Task<User?> FindByUsernameAsync(string username, CancellationToken ct = default);
    Task<User?> FindByEmailAsync(string email, CancellationToken ct = default);
    Task<User?> FindBySetupTokenAsync(string token, CancellationToken ct = default);
    Task<User?> GetAsync(Guid id, CancellationToken ct = default);
    Task<IReadOnlyList<User>> ListAsync(CancellationToken ct = default);
    Task<bool> AnyAsync(CancellationToken ct = default);
    Task SaveAsync(User user, CancellationToken ct = default);
    Task DeleteAsync(Guid id, CancellationToken ct = default);
}
