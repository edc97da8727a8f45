namespace NorneVia.Domain;

/// <summary>The kind of work a planned step performs.</summary>
public enum CapabilityType
{
    Search,
    Extract,
    Synthesize,
    Generate,
    Review,
    Deliver,
    ProcessWebPage,
    ProcessFile,
    HumanApproval
}
