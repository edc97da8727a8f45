/*
 * Razor page model for the signed-in user's planner, showing team items plus that user's own
 * personal items. GET builds a month calendar, splits the visible items into open and recently
 * completed lists, and fills the calendar grid with items due inside it. The toggle and delete
 * POST handlers find an item through the same visibility filter, change it, save, and redirect
 * with the same date, month and year so the view stays on that month.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using NorneVia.Api.Pages.Shared;
using NorneVia.Api.Services;
using NorneVia.Domain;
using NorneVia.Infrastructure;

namespace NorneVia.Api.Pages.Planner;

[Authorize]
public class IndexModel(
    NorneViaDbContext db,
    PlannerCalendarBuilder calendarBuilder,
    UserActionContext actionContext,
    IStringLocalizer<SharedResource> L) : BaseNorneViaPageModel(actionContext, L)
{
    public PlannerCalendarBuilder.CalendarMonth Calendar { get; private set; } = null!;

    public List<PlannerItem> OpenItems { get; private set; } = [];

    public List<PlannerItem> RecentCompleted { get; private set; } = [];

    public async Task OnGetAsync(DateOnly? date = null, int? month = null, int? year = null)
        => await LoadAsync(date, month, year);

    public async Task<IActionResult> OnPostToggleDoneAsync(Guid itemId, DateOnly? date = null, int? month = null, int? year = null)
    {
        var item = await FindVisibleItemAsync(itemId);
        // The tuple's right side is evaluated before assignment, so it uses the old IsDone: an
        // open item becomes done with CompletedAt set to now, and a done item reopens with
        // CompletedAt cleared.
        if (item != null) (item.IsDone, item.CompletedAt) = (!item.IsDone, item.IsDone ? null : DateTimeOffset.UtcNow);
        await db.SaveChangesAsync();
        return RedirectToPage("Index", new { date, month, year });
    }

    public async Task<IActionResult> OnPostDeleteAsync(Guid itemId, DateOnly? date = null, int? month = null, int? year = null)
    {
        var item = await FindVisibleItemAsync(itemId);
        if (item != null) db.PlannerItems.Remove(item);
        await db.SaveChangesAsync();
        return RedirectToPage("Index", new { date, month, year });
    }

    /// <summary>
    /// An item counts as visible only when it is a team item, or a personal item owned by the
    /// current user; other items yield null.
    /// </summary>
    private Task<PlannerItem?> FindVisibleItemAsync(Guid itemId)
        => db.PlannerItems.FirstOrDefaultAsync(i => i.Id == itemId
            && (i.Visibility == PlannerVisibility.Team
                || (i.Visibility == PlannerVisibility.Personal
                    && i.UserId == ActionContext.CurrentUserId)));

    private async Task LoadAsync(DateOnly? date, int? month, int? year)
    {
        var anchor = PlannerCalendarBuilder.ResolveAnchor(date, month, year);
        var today = DateOnly.FromDateTime(DateTime.Now);
        // This first build has no items and exists to supply the grid bounds; it is rebuilt at the
        // end with the items.
        Calendar = calendarBuilder.BuildForAnchor(anchor, today);
        Lang = System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;

        // SpecifyKind relabels the value as UTC without shifting its clock time.
        var gridStart = DateTime.SpecifyKind(Calendar.GridStart.DateTime, DateTimeKind.Utc);
        var gridEndExclusive = DateTime.SpecifyKind(Calendar.GridEndExclusive.DateTime, DateTimeKind.Utc);
        // Completed items older than 30 days are left out; open items have a null CompletedAt and
        // always pass.
        var completedSince = DateTime.UtcNow.AddDays(-30);

        var items = await db.PlannerItems
            .Where(i => (i.Visibility == PlannerVisibility.Team
                         || (i.Visibility == PlannerVisibility.Personal
                             && i.UserId == ActionContext.CurrentUserId))
                     && (i.CompletedAt == null || i.CompletedAt >= completedSince))
            .ToListAsync();

        // Dated items sort before undated ones (false before true), then by earliest due date,
        // higher priority, and oldest creation.
        OpenItems = items.Where(i => !i.IsDone)
            .OrderBy(i => i.DueDate == null)
            .ThenBy(i => i.DueDate)
            .ThenByDescending(i => i.Priority)
            .ThenBy(i => i.CreatedAt)
            .ToList();

        RecentCompleted = items.Where(i => i.IsDone)
            .OrderByDescending(i => i.CompletedAt)
            .ToList();

        // Half-open range: an item due exactly at the grid end is excluded.
        var calendarItems = items.Where(i => i.DueDate != null
            && i.DueDate >= ToReference(gridStart)
            && i.DueDate < ToReference(gridEndExclusive)).ToList();
        Calendar = calendarBuilder.BuildForAnchor(anchor, today, calendarItems);

        static DateTimeOffset ToReference(DateTime utc)
            => new DateTimeOffset(utc, TimeSpan.Zero);
    }
}
