/*
 * Priority levels of a planner item, ordered from Low to High.
 */
namespace NorneVia.Domain;

public enum PlannerPriority
{
    Low,
    Medium,
    High
}
