#pragma warning disable 1591

[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Pages_Shared_Components_AdminOverview_Default), @"mvc.1.0.view", @"/Pages/Shared/Components/AdminOverview/Default.cshtml")]

namespace AspNetCoreGeneratedDocument
{
    #line default
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Builder;
    using global::Microsoft.AspNetCore.Hosting;
    using global::Microsoft.AspNetCore.Mvc;
    using global::Microsoft.AspNetCore.Mvc.Rendering;
    using global::Microsoft.AspNetCore.Mvc.ViewFeatures;
    using global::Microsoft.AspNetCore.Razor;
    using global::Microsoft.AspNetCore.Razor.Hosting;
    using global::Microsoft.AspNetCore.Mvc.Razor.Infrastructure;
    using global::Microsoft.AspNetCore.Http;
    using global::Microsoft.AspNetCore.Mvc.ViewFeatures.Buffers;
#nullable restore
#line 1 "C:\Workestral\src\Workestral.Api\Pages\Shared\Components\AdminOverview\Default.cshtml"
using NorneVia.Api;

#line default
#line hidden
#nullable disable
#nullable restore
#line 2 "C:\Workestral\src\Workestral.Api\Pages\Shared\Components\AdminOverview\Default.cshtml"
using NorneVia.Api.Pages.Shared;

#line default
#line hidden
#nullable disable
#nullable restore
#line 3 "C:\Workestral\src\Workestral.Api\Pages\Shared\Components\AdminOverview\Default.cshtml"
using NorneVia.Api.Services;

#line default
#line hidden
#nullable disable
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"a38baa19bd5c777c9f3669fc926816e51c7b02c84923852636110b528739c3ec", @"/Pages/Shared/Components/AdminOverview/Default.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7332465c5b0779681e40670f73ee05ac231615980e337728be3bb6436965d429", @"/Pages/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Pages/Shared/Components/AdminOverview/Default.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Pages_Shared_Components_AdminOverview_Default : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<NorneVia.Api.Services.AdminOverviewViewModel>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Renders the admin overview cards and badges from the model. It then adds a script that
        /// re-fetches the same figures every REFRESH_MS and writes them into the elements by id.
        /// Each element id must match between the markup and the script.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // The data attributes carry the raw localized sub-line formats, still containing
            // "{0}", for the script to fill. Write HTML-encodes them, so quotes in a resource stay
            // inside the attribute.
            WriteLiteral(@"
<div class=""admin-section admin-overview"" id=""admin-overview""
     data-users-online-sub-format=""");
#nullable restore
#line (6,36)-(6,70) "C:\Workestral\src\Workestral.Api\Pages\Shared\Components\AdminOverview\Default.cshtml"
Write(T["Admin_Overview_UsersOnlineSub"].Value);

#line default
#line hidden
#nullable disable
            WriteLiteral("\"\n     data-teams-active-sub-format=\"");
#nullable restore
#line (7,34)-(7,68) "C:\Workestral\src\Workestral.Api\Pages\Shared\Components\AdminOverview\Default.cshtml"
Write(T["Admin_Overview_TeamsActiveSub"].Value);

#line default
#line hidden
#nullable disable
            WriteLiteral(@""">
    <div class=""admin-section-body"">
        <h2 class=""admin-overview-heading"">");
#nullable restore
#line (9,47)-(9,74) "C:\Workestral\src\Workestral.Api\Pages\Shared\Components\AdminOverview\Default.cshtml"
                                      Write(T["Admin_Overview_Heading"]);

#line default
#line hidden
#nullable disable
            WriteLiteral("</h2>\n        <div class=\"stat-cards\">\n            <div class=\"stat-card\">\n                <div class=\"stat-card-value\" id=\"admin-overview-online\">");
#nullable restore
#line (12,75)-(12,97) "C:\Workestral\src\Workestral.Api\Pages\Shared\Components\AdminOverview\Default.cshtml"
                                                                  Write(Model.OnlineUsersCount);

#line default
#line hidden
#nullable disable
            WriteLiteral("</div>\n                <div class=\"stat-card-label\">");
#nullable restore
#line (13,47)-(13,85) "C:\Workestral\src\Workestral.Api\Pages\Shared\Components\AdminOverview\Default.cshtml"
                                        Write(T["Admin_Overview_UsersOnline"]);

#line default
#line hidden
#nullable disable
            WriteLiteral("</div>\n                <div class=\"stat-card-sub\" id=\"admin-overview-online-sub\">");
#nullable restore
#line (14,78)-(14,151) "C:\Workestral\src\Workestral.Api\Pages\Shared\Components\AdminOverview\Default.cshtml"
                                                                     // Keep exactly one "{0}" in these sub-line
                                                                     // resources. string.Format fills every occurrence
                                                                     // and throws on any other index, while the script's
                                                                     // replace fills only the first. For example, "of {0}
                                                                     // users" with TotalUsers 42 gives "of 42 users".
                                                                     Write(string.Format(T["Admin_Overview_UsersOnlineSub"].Value, Model.TotalUsers));

#line default
#line hidden
#nullable disable
            WriteLiteral("</div>\n            </div>\n");
#nullable restore
#line (16,13)-(19,13) "C:\Workestral\src\Workestral.Api\Pages\Shared\Components\AdminOverview\Default.cshtml"
            // When ShowTeamsCard is false the teams card is not rendered. The script's setText
            // then finds no element and leaves the page unchanged.
            if (Model.ShowTeamsCard)
            {

#line default
#line hidden
            WriteLiteral("                <div class=\"stat-card\">\n                    <div class=\"stat-card-value\" id=\"admin-overview-teams-active\">");
#nullable restore
#line (18,85)-(18,104) "C:\Workestral\src\Workestral.Api\Pages\Shared\Components\AdminOverview\Default.cshtml"
                                                                             Write(Model.ActiveTeams);

#line default
#line hidden
#nullable disable
            WriteLiteral("</div>\n                    <div class=\"stat-card-label\">");
#nullable restore
#line (19,53)-(19,89) "C:\Workestral\src\Workestral.Api\Pages\Shared\Components\AdminOverview\Default.cshtml"
                                            Write(T["Admin_Overview_TeamsActive"]);

#line default
#line hidden
#nullable disable
            WriteLiteral("</div>\n                    <div class=\"stat-card-sub\" id=\"admin-overview-teams-active-sub\">");
#nullable restore
#line (20,86)-(20,157) "C:\Workestral\src\Workestral.Api\Pages\Shared\Components\AdminOverview\Default.cshtml"
                                                                       Write(string.Format(T["Admin_Overview_TeamsActiveSub"].Value, Model.TotalTeams));

#line default
#line hidden
#nullable disable
            WriteLiteral("</div>\n                </div>\n");
#nullable restore
#line (22,13)-(22,15) "C:\Workestral\src\Workestral.Api\Pages\Shared\Components\AdminOverview\Default.cshtml"
            }

#line default
#line hidden
            WriteLiteral("            <div class=\"stat-card\">\n                <div class=\"stat-card-value\" id=\"admin-overview-running\">");
#nullable restore
#line (24,75)-(24,99) "C:\Workestral\src\Workestral.Api\Pages\Shared\Components\AdminOverview\Default.cshtml"
                                                                  // WorkflowsRunning is shown twice, in the card and
                                                                  // in the running badge. The script updates both ids.
                                                                  Write(Model.WorkflowsRunning);

#line default
#line hidden
#nullable disable
            WriteLiteral("</div>\n                <div class=\"stat-card-label\">");
#nullable restore
#line (25,47)-(25,91) "C:\Workestral\src\Workestral.Api\Pages\Shared\Components\AdminOverview\Default.cshtml"
                                        Write(T["Admin_Overview_WorkflowsRunning"]);

#line default
#line hidden
#nullable disable
            WriteLiteral(@"</div>
            </div>
        </div>

        <div class=""workflow-status-breakdown"">
            <span class=""workflow-status-title"">");
#nullable restore
#line (29,51)-(29,99) "C:\Workestral\src\Workestral.Api\Pages\Shared\Components\AdminOverview\Default.cshtml"
                                           Write(T["Admin_Overview_WorkflowsBreakdown"]);

#line default
#line hidden
#nullable disable
            WriteLiteral("</span>\n            <span class=\"workflow-status-badge is-running\">");
#nullable restore
#line (30,61)-(30,97) "C:\Workestral\src\Workestral.Api\Pages\Shared\Components\AdminOverview\Default.cshtml"
                                   Write(T["Admin_Overview_StatusRunning"]);

#line default
#line hidden
#nullable disable
            WriteLiteral(" <strong id=\"admin-overview-badge-running\">");
#nullable restore
#line (30,133)-(30,155) "C:\Workestral\src\Workestral.Api\Pages\Shared\Components\AdminOverview\Default.cshtml"
                                                                                                 Write(Model.WorkflowsRunning);

#line default
#line hidden
#nullable disable
            WriteLiteral("</strong></span>\n            <span class=\"workflow-status-badge is-waiting\">");
#nullable restore
#line (31,60)-(31,96) "C:\Workestral\src\Workestral.Api\Pages\Shared\Components\AdminOverview\Default.cshtml"
                                   Write(T["Admin_Overview_StatusWaiting"]);

#line default
#line hidden
#nullable disable
            WriteLiteral(" <strong id=\"admin-overview-badge-waiting\">");
#nullable restore
#line (31,132)-(31,153) "C:\Workestral\src\Workestral.Api\Pages\Shared\Components\AdminOverview\Default.cshtml"
                                                                                                Write(Model.WorkflowsWaiting);

#line default
#line hidden
#nullable disable
            WriteLiteral("</strong></span>\n            <span class=\"workflow-status-badge is-completed\">");
#nullable restore
#line (32,63)-(32,102) "C:\Workestral\src\Workestral.Api\Pages\Shared\Components\AdminOverview\Default.cshtml"
                                      Write(T["Admin_Overview_StatusCompleted"]);

#line default
#line hidden
#nullable disable
            WriteLiteral(" <strong id=\"admin-overview-badge-completed\">");
#nullable restore
#line (32,137)-(32,160) "C:\Workestral\src\Workestral.Api\Pages\Shared\Components\AdminOverview\Default.cshtml"
                                                                                                   Write(Model.WorkflowsCompleted);

#line default
#line hidden
#nullable disable
            WriteLiteral("</strong></span>\n            <span class=\"workflow-status-badge is-failed\">");
#nullable restore
#line (33,56)-(33,93) "C:\Workestral\src\Workestral.Api\Pages\Shared\Components\AdminOverview\Default.cshtml"
                                 Write(T["Admin_Overview_StatusFailed"]);

#line default
#line hidden
#nullable disable
            WriteLiteral(" <strong id=\"admin-overview-badge-failed\">");
#nullable restore
#line (33,125)-(33,145) "C:\Workestral\src\Workestral.Api\Pages\Shared\Components\AdminOverview\Default.cshtml"
                                                                                               Write(Model.WorkflowsFailed);

#line default
#line hidden
#nullable disable
            WriteLiteral("</strong></span>\n            <span class=\"workflow-status-badge is-cancelled\">");
#nullable restore
#line (34,59)-(34,99) "C:\Workestral\src\Workestral.Api\Pages\Shared\Components\AdminOverview\Default.cshtml"
                                    Write(T["Admin_Overview_StatusCancelled"]);

#line default
#line hidden
#nullable disable
            WriteLiteral(" <strong id=\"admin-overview-badge-cancelled\">");
#nullable restore
#line (34,131)-(34,153) "C:\Workestral\src\Workestral.Api\Pages\Shared\Components\AdminOverview\Default.cshtml"
                                                                                                 Write(Model.WorkflowsCancelled);

#line default
#line hidden
#nullable disable
            WriteLiteral("</strong></span>\n            <span class=\"workflow-status-badge is-total\">");
#nullable restore
#line (35,58)-(35,95) "C:\Workestral\src\Workestral.Api\Pages\Shared\Components\AdminOverview\Default.cshtml"
                                 Write(T["Admin_Overview_StatusTotal"]);

#line default
#line hidden
#nullable disable
            WriteLiteral(" <strong id=\"admin-overview-badge-total\">");
#nullable restore
#line (35,123)-(35,143) "C:\Workestral\src\Workestral.Api\Pages\Shared\Components\AdminOverview\Default.cshtml"
                                                                                             Write(Model.WorkflowsTotal);

#line default
#line hidden
#nullable disable
            // The first refresh fires only after REFRESH_MS (20000 ms, i.e. 20 s). Until then the
            // server-rendered numbers stay visible. A non-OK response yields null and is skipped,
            // and a network error is swallowed, so the old figures remain until the next tick.
            // Both format fallbacks default to a bare "{0}", which shows only the number.
            WriteLiteral(@"</strong></span>
        </div>
    </div>
</div>

<script>
(function () {
    var root = document.getElementById('admin-overview');
    if (!root) return;

    var REFRESH_MS = 20000;
    var onlineSubFormat = root.dataset.usersOnlineSubFormat || '{0}';
    var teamsSubFormat = root.dataset.teamsActiveSubFormat || '{0}';

    function setText(id, value) {
        var el = document.getElementById(id);
        if (el) el.textContent = value;
    }

    function refresh() {
        fetch('/api/admin/overview')
            .then(function (r) { return r.ok ? r.json() : null; })
            .then(function (data) {
                if (!data) return;
                setText('admin-overview-online', data.onlineUsersCount);
                setText('admin-overview-online-sub', onlineSubFormat.replace('{0}', data.totalUsers));
                if (data.showTeamsCard) {
                    setText('admin-overview-teams-active', data.activeTeams);
                    setText('admin-overview-teams-active-sub', teamsSubForma");
            // This write continues the script text of the previous one mid-identifier. The two
            // together emit "teamsSubFormat", so nothing may be written between them.
            WriteLiteral(@"t.replace('{0}', data.totalTeams));
                }
                setText('admin-overview-running', data.workflowsRunning);
                setText('admin-overview-badge-running', data.workflowsRunning);
                setText('admin-overview-badge-waiting', data.workflowsWaiting);
                setText('admin-overview-badge-completed', data.workflowsCompleted);
                setText('admin-overview-badge-failed', data.workflowsFailed);
                setText('admin-overview-badge-cancelled', data.workflowsCancelled);
                setText('admin-overview-badge-total', data.workflowsTotal);
            })
            .catch(function () { /* nächster Versuch in REFRESH_MS — kein Retry-Sturm bei kurzem Netzwerkfehler */ });
    }

    setInterval(refresh, REFRESH_MS);
})();
</script>
");
        }
        #pragma warning restore 1998
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.Extensions.Localization.IStringLocalizer<NorneVia.Api.SharedResource> T { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<NorneVia.Api.Services.AdminOverviewViewModel> Html { get; private set; } = default!;
    }
}
#pragma warning restore 1591
