namespace NorneVia.Domain;

public sealed class PlannedCapability
{
    /// <summary>
    /// A fresh identifier is generated per instance unless an initialiser supplies one, so copies
    /// made with new instances need the Id set explicitly to keep identity.
    /// </summary>
    public Guid Id { get; init; } = Guid.NewGuid();
    /// <summary>
    /// Position of the step within its plan; nothing here enforces uniqueness or a starting value.
    /// </summary>
    public int Order { get; set; }

    /// <summary>
    /// Discriminator that tells the runtime which kind of capability this
    /// step represents.
    /// </summary>
    public CapabilityType Type { get; init; }

    /// <summary>
    /// Label and Description default to empty rather than null, so readers need not null-check
    /// them.
    /// </summary>
    public string Label { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;

    /// <summary>
    /// Optional free-form key/value parameters the runtime needs in order
    /// to execute the capability — e.g. <c>{ "url", "https://..." }</c>
    /// for <see cref="CapabilityType.ProcessWebPage"/>, or
    /// <c>{ "path", "Data/Drops/foo.md" }</c> for
    /// <see cref="CapabilityType.ProcessFile"/>. Always initialised so the
    /// post-pass that scans for URLs / file names has somewhere to write.
    /// </summary>
    public Dictionary<string, string> Parameters { get; init; } = [];
    /// <summary>
    /// Steps start enabled; a disabled step stays in the plan but is meant to be skipped.
    /// </summary>
    public bool IsEnabled { get; set; } = true;

    /// <summary>
    /// Usually one of the chat's own agents or a sub-agent.
    /// When set, the capability is executed via the agent loop.
    /// </summary>
    public Guid? AgentId { get; set; }

    /// <summary>
    /// Name of the agent as it was when the step was planned, kept as plain text.
    /// </summary>
    public string? AgentName { get; set; }

    /// <summary>
    /// When set, the POP-3 mail of this account is downloaded.
    /// </summary>
    public Guid? EmailAccountId { get; set; }

    /// <summary>
    /// Name of the account as it was when the step was planned, kept as plain text.
    /// </summary>
    public string? EmailAccountName { get; set; }

    /// <summary>
    /// Optionally: the email shall only be processed by this user.
    /// </summary>
    public Guid? AssignedUserId { get; set; }

    /// <summary>
    /// Name of the user as it was when the step was planned, kept as plain text.
    /// </summary>
    public string? AssignedUserName { get; set; }

    /// <summary>
    /// Optionally: the email shall only be processed by a user with this role.
    /// </summary>
    public Guid? AssignedFunctionalRoleId { get; set; }

    /// <summary>
    /// Name of the functional role as it was when the step was planned, kept as plain text.
    /// </summary>
    public string? AssignedFunctionalRoleName { get; set; }
}
