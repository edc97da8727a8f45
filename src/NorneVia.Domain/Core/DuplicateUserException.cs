namespace NorneVia.Core;

/// <summary>Thrown when a username (IsUsername) or an e-mail address is already taken.</summary>
public sealed class DuplicateUserException(bool isUsername)
    : Exception(isUsername ? "Der Benutzername ist bereits vergeben." : "Die E-Mail-Adresse ist bereits vergeben.")
{
    public bool IsUsername { get; } = isUsername;
}
