/*
 * Lays out one month as a Monday-first grid of whole weeks for a planner calendar. An anchor date
 * picks the month, then Build groups dated items by UTC calendar day and fills seven-day rows from
 * the Monday on or before the first to the Sunday on or after the last. The result also carries
 * culture-formatted labels and a half-open UTC range covering the grid.
 */
using System.Globalization;
using NorneVia.Domain;

namespace NorneVia.Api.Services;

public sealed class PlannerCalendarBuilder
{
    /// <summary>The month to show: the given date, else the given month and year, else today.</summary>
    public static DateOnly ResolveAnchor(DateOnly? date, int? month, int? year) =>
        date ?? (month is >= 1 and <= 12 && year is >= 1 and <= 9999
            ? new DateOnly(year.Value, month.Value, 1)
            : DateOnly.FromDateTime(DateTime.Now));

    /// <summary>
    /// A null item list gives a grid whose days all have empty item lists.
    /// </summary>
    public CalendarMonth BuildForAnchor(DateOnly anchor, DateOnly today, IReadOnlyList<PlannerItem>? items = null) =>
        Build(items ?? [], anchor.Year, anchor.Month, today);

    public static CalendarMonth Build(IReadOnlyList<PlannerItem> items, int year, int month, DateOnly? currentDay = null)
    {
        // Without a supplied day, today is the UTC date, not the local one.
        var today = currentDay ?? DateOnly.FromDateTime(DateTime.UtcNow);

        var firstOfMonth = new DateOnly(year, month, 1);
        var lastOfMonth = firstOfMonth.AddMonths(1).AddDays(-1);

        // Monday = 0 ... Sunday = 6; offset from Monday start
        var daysBefore = ((int)firstOfMonth.DayOfWeek + 6) % 7;
        // A month starting on Sunday (DayOfWeek 0) gives (0+6)%7 = 6, so the grid begins six days
        // earlier on a Monday.
        var gridStart = firstOfMonth.AddDays(-daysBefore);
        // A month ending on Sunday gives 6-6 = 0 extra days, so the grid ends on a Sunday either
        // way.
        var daysAfter = (6 - ((int)lastOfMonth.DayOfWeek + 6) % 7);
        var gridEnd = lastOfMonth.AddDays(daysAfter);

        // Items without a due date are dropped; the rest are keyed by UTC date, and untimed items
        // sort as midnight, ahead of timed ones on that day.
        var byDate = items
            .Where(p => p.DueDate.HasValue)
            .GroupBy(p => DateOnly.FromDateTime(p.DueDate!.Value.UtcDateTime))
            .ToDictionary(
                g => g.Key,
                g => (IReadOnlyList<PlannerItem>)g
                    .OrderBy(p => p.HasTime ? p.DueDate!.Value.UtcDateTime.TimeOfDay : TimeSpan.Zero)
                    .ToList());

        var weeks = new List<CalendarWeek>();
        // Because the grid runs Monday to Sunday, this yields four to six complete weeks.
        for (var weekStart = gridStart; weekStart <= gridEnd; weekStart = weekStart.AddDays(7))
        {
            var days = new List<CalendarDay>(7);
            for (var i = 0; i < 7; i++)
            {
                var date = weekStart.AddDays(i);
                // Days with no items get an empty array, so Items is never null.
                byDate.TryGetValue(date, out var dayItems);
                days.Add(new CalendarDay(
                    Date: date,
                    IsOutsideMonth: date.Month != month,
                    IsToday: date == today,
                    Items: dayItems ?? Array.Empty<PlannerItem>()));
            }
            weeks.Add(new CalendarWeek(days));
        }

        var monthLabel = firstOfMonth.ToDateTime(TimeOnly.MinValue)
            .ToString("MMMM yyyy", CultureInfo.CurrentUICulture);

        // GridEndExclusive is UTC midnight after the last shown Sunday, suiting a start-inclusive,
        // end-exclusive range query.
        return new CalendarMonth(
            Year: year,
            Month: month,
            MonthLabel: monthLabel,
            WeekdayHeaders: BuildWeekdayHeaders(),
            Weeks: weeks,
            GridStart: new DateTimeOffset(gridStart.ToDateTime(TimeOnly.MinValue), TimeSpan.Zero),
            GridEndExclusive: new DateTimeOffset(gridEnd.AddDays(1).ToDateTime(TimeOnly.MinValue), TimeSpan.Zero));
    }

    private static List<string> BuildWeekdayHeaders()
    {
        var fi = CultureInfo.CurrentUICulture.DateTimeFormat;
        var names = new List<string>();
        // Monday-first ordering
        var dow = DayOfWeek.Monday;
        for (int i = 0; i < 7; i++)
        {
            names.Add(fi.GetAbbreviatedDayName(dow));
            // The modulo wraps Saturday (6) to Sunday (0), ending the headers on Sunday.
            dow = (DayOfWeek)(((int)dow + 1) % 7);
        }
        return names;
    }

    public sealed record CalendarDay(
        DateOnly Date,
        bool IsOutsideMonth,
        bool IsToday,
        IReadOnlyList<PlannerItem> Items);

    public sealed record CalendarWeek(IReadOnlyList<CalendarDay> Days);

    public sealed record CalendarMonth(
        int Year,
        int Month,
        string MonthLabel,
        IReadOnlyList<string> WeekdayHeaders,
        IReadOnlyList<CalendarWeek> Weeks,
        DateTimeOffset GridStart,
        DateTimeOffset GridEndExclusive);
}
