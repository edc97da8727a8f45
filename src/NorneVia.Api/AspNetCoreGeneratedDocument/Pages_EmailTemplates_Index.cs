/*
 * Renders the admin email-template list at /email-templates, writing markup top to bottom in a
 * single pass over the page model. It first stores the page title, then emits the admin overview
 * component and quick-links partial, a header with a link to the template form, and a table with
 * one row per entry in Model.Templates. Each row carries two independent post forms, one for the
 * Toggle handler and one for the Delete handler, each with its own antiforgery token. All visible
 * text comes from the injected localizer T. A Scripts section adds client-side confirmation to the
 * delete forms.
 */
#pragma warning disable 1591

[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Pages_EmailTemplates_Index), @"mvc.1.0.razor-page", @"/Pages/EmailTemplates/Index.cshtml")]

namespace AspNetCoreGeneratedDocument
{
    using System;
    using System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Mvc;
    using global::Microsoft.AspNetCore.Mvc.Rendering;
    using global::Microsoft.AspNetCore.Mvc.ViewFeatures;

    /// <summary>
    /// The /email-templates route also underlies the hard-coded /email-templates/form links written
    /// further down, so changing it means updating those hrefs.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadata("RouteTemplate", "/email-templates")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadata("Identifier", "/Pages/EmailTemplates/Index.cshtml")]
    internal sealed class Pages_EmailTemplates_Index : global::Microsoft.AspNetCore.Mvc.RazorPages.Page
    {
        public override async Task ExecuteAsync()
        {
            // This stores the LocalizedString object itself rather than its Value, under the Title
            // key where a layout can read it.
            ViewData["Title"] = T["EmailTemplates_Heading"];
            WriteLiteral("\n<div class=\"admin-page\">\n    ");
            // Awaiting the component and the partial before the next literal keeps their output in
            // document order.
            Write(await Component.InvokeAsync("AdminOverview"));
            WriteLiteral("\n    ");
            Write(await Html.PartialAsync("_AdminQuickLinks"));
            WriteLiteral("\n\n    <div class=\"admin-header\">\n        <h1 class=\"admin-heading\">");
            Write(T["EmailTemplates_Heading"].Value);
            WriteLiteral("</h1>\n        <a href=\"/email-templates/form\" class=\"btn btn-primary\">");
            Write(T["EmailTemplates_New"].Value);
            WriteLiteral("</a>\n    </div>\n    <p class=\"section-intro\">");
            Write(T["EmailTemplates_Intro"].Value);
            WriteLiteral("</p>\n\n    <div class=\"users-table-wrap\">\n        <table class=\"users-table\">\n            <thead>\n                <tr>\n                    <th>");
            Write(T["EmailTemplates_Name"].Value);
            WriteLiteral("</th>\n                    <th>");
            Write(T["EmailTemplates_Subject"].Value);
            WriteLiteral("</th>\n                    <th>");
            Write(T["Admin_Users_Status"].Value);
            WriteLiteral("</th>\n                    <th></th>\n                </tr>\n            </thead>\n            <tbody>\n");

            // Model.Templates must be non-null, since it is both enumerated here and read through
            // Count below.
            foreach (var t in Model.Templates)
            {
                WriteLiteral("                    <tr class=\"user-row\">\n                        <td class=\"user-username\">");
                Write(t.Name);
                WriteLiteral("</td>\n                        <td>");
                Write(t.Subject);
                WriteLiteral("</td>\n                        <td>\n                            ");

                // A null page name targets this same page, so the post goes to its Toggle handler
                // with templateId as a route value.
                WriteLiteral("<form method=\"post\" style=\"display:inline\" action=\"");
                Write(Url.Page(null, "Toggle", new { templateId = t.Id }));
                WriteLiteral("\">");
                WriteLiteral("\n                                <button type=\"submit\" class=\"user-status-badge ");
                // One IsEnabled flag drives both the badge class and its label. For example, an
                // enabled template renders "is-active" with the Admin_Agents_Active text, and a
                // disabled one renders "is-pending" with Admin_Agents_Inactive.
                Write(t.IsEnabled ? "is-active" : "is-pending");
                WriteLiteral("\" style=\"border:none;cursor:pointer;\">\n                                    ");
                Write(t.IsEnabled ? T["Admin_Agents_Active"].Value : T["Admin_Agents_Inactive"].Value);
                WriteLiteral("\n                                </button>\n                            ");
                // Every form needs its own token, because each row's forms post separately from
                // all others.
                Write(Html.AntiForgeryToken());
                WriteLiteral("</form>");

                // The edit link passes the template id in the query string of the form page
                // instead of posting.
                WriteLiteral("\n                        </td>\n                        <td>\n                            <div style=\"display:flex;gap:8px;align-items:center;\">\n                                <a href=\"/email-templates/form?id=");
                Write(t.Id);
                WriteLiteral("\" class=\"user-delete-btn\" title=\"");
                Write(T["Button_Edit"].Value);
                WriteLiteral("\">✎</a>\n                                ");

                // The js-confirm-delete-form class and the data-confirm-message attribute are the
                // hooks that the Scripts section looks up, so renaming either breaks the
                // confirmation.
                WriteLiteral("<form method=\"post\" class=\"user-delete-form js-confirm-delete-form\" data-confirm-message=\"");
                Write(T["EmailTemplates_Confirm_Delete"].Value);
                WriteLiteral("\" action=\"");
                Write(Url.Page(null, "Delete", new { templateId = t.Id }));
                WriteLiteral("\">");
                WriteLiteral("\n                                    <button type=\"submit\" class=\"user-delete-btn\" title=\"");
                Write(T["Button_Delete"].Value);
                WriteLiteral("\">✕</button>\n                                ");
                Write(Html.AntiForgeryToken());
                WriteLiteral("</form>");

                WriteLiteral("\n                            </div>\n                        </td>\n                    </tr>\n");
            }

            // The empty-state row comes after the loop, and its colspan of 4 matches the four
            // header columns.
            if (Model.Templates.Count == 0)
            {
                WriteLiteral("                    <tr><td colspan=\"4\" style=\"text-align:center;color:var(--muted);padding:24px;\">");
                Write(T["EmailTemplates_Empty"].Value);
                WriteLiteral("</td></tr>\n");
            }
            WriteLiteral("            </tbody>\n        </table>\n    </div>\n</div>\n\n");

            // The handler cancels the native submit, awaits confirmDelete with the row's message,
            // and submits only on a truthy result. Calling form.submit() does not raise the submit
            // event again, so the listener cannot loop.
            DefineSection("Scripts", () =>
            {
                WriteLiteral("\n    <script>\n        document.querySelectorAll('.js-confirm-delete-form').forEach(function (form) {\n            form.addEventListener('submit', async function (e) {\n                e.preventDefault();\n                if (await confirmDelete(form.dataset.confirmMessage)) form.submit();\n            });\n        });\n    </script>\n");
                return Task.CompletedTask;
            });
        }

    #nullable restore
      /// <summary>
      /// Every text key on the page is resolved against SharedResource through this localizer.
      /// </summary>
      [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
    public global::Microsoft.Extensions.Localization.IStringLocalizer<NorneVia.Api.SharedResource> T { get; private set; } = default!;

      [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
    public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;

      [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
    public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; } = default!;

      [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
    public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; } = default!;

      [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
    public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; } = default!;

      /// <summary>
      /// This helper is typed to IndexModel, the same model type that ViewData and Model expose
      /// below.
      /// </summary>
      [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
    public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<NorneVia.Api.Pages.EmailTemplates.IndexModel> Html { get; private set; } = default!;

    #nullable disable
#pragma warning restore 1591
    /// <summary>
    /// The cast relies on PageContext being set before rendering. If PageContext is null, ViewData
    /// is null and reading Model throws.
    /// </summary>
    public ViewDataDictionary<NorneVia.Api.Pages.EmailTemplates.IndexModel> ViewData => (ViewDataDictionary<NorneVia.Api.Pages.EmailTemplates.IndexModel>)PageContext?.ViewData;
    public NorneVia.Api.Pages.EmailTemplates.IndexModel Model => ViewData.Model;
    }
}
