namespace NorneVia.Api.Services;

/// <summary>Role names carried in the Role claim; a super admin without a team sees every team.</summary>
public static class UserRoles
{
    public const string SuperAdmin = "SuperAdmin";
    public const string Admin = "Admin";
}
