namespace NorneVia.Domain;
public sealed class PlannerItem
{
    public Guid Id { get; init; } = Guid.NewGuid();

    /// <summary>
    /// Null TeamId means the item belongs only to UserId rather than to a team.
    /// </summary>
    public Guid? TeamId { get; set; }
    public Guid UserId { get; set; }

    public string Title { get; set; } = string.Empty;
    /// Optional free-text description.
    public string? Description { get; set; }

    public PlannerPriority Priority { get; set; } = PlannerPriority.Medium;
    public DateTimeOffset? DueDate { get; set; }

    /// Whether <see cref="DueDate"/> carries a meaningful time-of-day.
    public bool HasTime { get; set; }

    public bool IsDone { get; set; }
    /// <summary>
    /// Kept alongside IsDone; the planner's ToggleDone sets it on marking done and clears it on undoing.
    /// </summary>
    public DateTimeOffset? CompletedAt { get; set; }

    public PlannerVisibility Visibility { get; set; }
    /// <summary>
    /// Stamped in UTC at construction and init-only, so it cannot be changed after creation.
    /// </summary>
    public DateTimeOffset CreatedAt { get; init; } = DateTimeOffset.UtcNow;
}
