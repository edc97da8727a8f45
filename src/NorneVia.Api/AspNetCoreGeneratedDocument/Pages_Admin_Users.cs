/*
 * Renders the admin users page as HTML. The page sets the title, shows the AdminOverview view
 * component and the _AdminQuickLinks partial, then the team name and seat usage, and a warning
 * when seats are overbooked. Super admins with no team also get a table of all teams. Every viewer
 * gets a table of team users showing online state, avatar or initial, role, functional roles,
 * status, last activity and a delete form. ExecuteAsync writes the markup in document order and
 * runs the partial and form tag helpers through one shared execution context, pairing each Begin
 * on the scope manager with an End. FormatLastActivity turns a user's last timestamp into relative
 * text. The Scripts section intercepts each delete form's submit and asks for confirmation using
 * the message stored on that form.
 */
#pragma warning disable 1591

[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Pages_Admin_Users), @"mvc.1.0.razor-page", @"/Pages/Admin/Users.cshtml")]

namespace AspNetCoreGeneratedDocument
{
    #line default
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.AspNetCore.Razor;
    using Microsoft.AspNetCore.Razor.Runtime.TagHelpers;
    using global::NorneVia.Api;
    using global::NorneVia.Api.Pages.Admin;
    #line default
    #line hidden
    #nullable restore
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute("Sha256", "d95b840f3cb7c8a44060208e703fb77b295e47ad48552b6349592585fea5443e", "/Pages/Admin/Users.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute("Sha256", "7332465c5b0779681e40670f73ee05ac231615980e337728be3bb6436965d429", "/Pages/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Pages/Admin/Users.cshtml")]
    #nullable restore
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Pages_Admin_Users : global::Microsoft.AspNetCore.Mvc.RazorPages.Page
    {
        /// <summary>
        /// Attribute values built once and shared by every render. The first names the partial to
        /// include. The next two set the delete form's method and its Delete page handler. The last
        /// gives the form the CSS classes that the script in the Scripts section selects by
        /// js-confirm-delete-form.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("name", "_AdminQuickLinks", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_1 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("method", "post", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_2 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("asp-page-handler", "Delete", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_3 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("class", new global::Microsoft.AspNetCore.Html.HtmlString("user-delete-form js-confirm-delete-form"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        #line hidden
        #pragma warning disable 0649
        /// <summary>
        /// The tag helper context currently being filled. Begin on the scope manager replaces it
        /// and End restores the enclosing one, so it must be read between those two calls and not
        /// across them.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        #pragma warning restore 0649
        /// <summary>
        /// Buffer for a tag helper attribute rendered as markup between
        /// BeginWriteTagHelperAttribute and EndWriteTagHelperAttribute. It is reused in turn for
        /// the userId route value and then for the confirmation message.
        /// </summary>
        private string __tagHelperStringValueBuffer;
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        /// <summary>
        /// Creates the scope manager on first use and keeps it for the rest of the render. It is
        /// wired to the page's writing-scope methods, so tag helper bodies render into their own
        /// buffer instead of the main output.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __tagHelperScopeManager
        {
            get
            {
                if (__backed__tagHelperScopeManager == null)
                {
                    __backed__tagHelperScopeManager = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager(StartTagHelperWritingScope, EndTagHelperWritingScope);
                }
                return __backed__tagHelperScopeManager;
            }
        }
        /// <summary>
        /// Helper instances are replaced through CreateTagHelper at each use. Inside the user loop
        /// the form helper fields therefore hold the current row's helpers, not those of the
        /// previous row.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.PartialTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper;
        #pragma warning disable 1998
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
#nullable restore
#line (1,8)-(1,47) 1 "/Pages/Admin/Users.cshtml"
// The page title and the visible h1 use the same localized key, so both show the same text.
ViewData["Title"] = T["Admin_Heading"];

#line default
#line hidden
#nullable disable

#nullable restore
#line (2,23)-(2,34) 2 "/Pages/Admin/Users.cshtml"
            // The signed-in user's id, read from the standard name-identifier claim. It is null
            // when the claim is missing. Each row compares it with its own Id as a string to find
            // the viewer's own entry.
            var currentId = User.FindFirst("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier")?.Value;

#line default
#line hidden
#nullable disable

            WriteLiteral("\n<div class=\"admin-page\">\n    ");
#nullable restore
#line (5,5)-(5,45) 3 "/Pages/Admin/Users.cshtml"
Write(await Component.InvokeAsync("AdminOverview"));

#line default
#line hidden
#nullable disable
            WriteLiteral("\n    ");
            // Starts the self-closing partial tag helper with an empty body. The helper's Name
            // comes from the shared attribute, and the same attribute is recorded on the context
            // so the rendered tag reflects it.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("partial", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.SelfClosing, "d95b840f3cb7c8a44060208e703fb77b295e47ad48552b6349592585fea5443e7024", async() => {
            }
            );
            __Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.PartialTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper);
            __Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper.Name = (string)__tagHelperAttribute_0.Value;
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_0);
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            // When the helper left the content untouched, the body is rendered into the output
            // before the output is written. End then restores the outer context.
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            WriteLiteral("\n\n    <div class=\"admin-header\">\n        <div>\n            <h1 class=\"admin-heading\">");
#nullable restore
#line (10,40)-(10,69) 7 "/Pages/Admin/Users.cshtml"
Write(T["Admin_Heading"]);

#line default
#line hidden
#nullable disable
            WriteLiteral("</h1>\n");
#nullable restore
#line (11,1)-(11,35) 8 "/Pages/Admin/Users.cshtml"
#line (11,37)-(11,39) 8 "/Pages/Admin/Users.cshtml"
 // Team name and seat usage appear only when the model has a team. Outside this block Model.Team
 // is never dereferenced.
 if (Model.Team != null) {

#line default
#line hidden
#nullable disable

            WriteLiteral("                <p class=\"admin-team-name\">Team: <strong>");
#nullable restore
#line (12,59)-(12,79) 9 "/Pages/Admin/Users.cshtml"
Write(Model.Team.Name);

#line default
#line hidden
#nullable disable
            WriteLiteral("</strong></p>\n                <p class=\"admin-team-name\">");
#nullable restore
#line (13,44)-(13,84) 10 "/Pages/Admin/Users.cshtml"
// The localized seat-usage format receives the number of team users and the seat capacity. For
// example, 5 users with 4 seats passes 5 and 4.
Write(T["Admin_Users_SeatUsage", Model.TeamUsers.Count, Model.SeatCapacity]);

#line default
#line hidden
#nullable disable
            WriteLiteral("</p>\n");
#nullable restore
#line (14,5)-(14,12) 11 "/Pages/Admin/Users.cshtml"
 }

#line default
#line hidden
#nullable disable

            WriteLiteral("        </div>\n    </div>\n\n");
#nullable restore
#line (17,1)-(17,33) 14 "/Pages/Admin/Users.cshtml"
#line (17,35)-(17,45) 14 "/Pages/Admin/Users.cshtml"
 // The overbooked warning reuses the same two numbers and links to the seat booking page. Whether
 // the team counts as overbooked is decided by the model's IsOverbooked flag, not on this page.
 if (Model.IsOverbooked) {

#line default
#line hidden
#nullable disable

            WriteLiteral("        <div class=\"free-model-hint\">\n            <span class=\"free-model-hint-icon\">⚠</span>\n            <span>\n                ");
#nullable restore
#line (20,13)-(20,95) 17 "/Pages/Admin/Users.cshtml"
Write(T["Admin_Billing_OverbookedWarning", Model.TeamUsers.Count, Model.SeatCapacity]);

#line default
#line hidden
#nullable disable
            WriteLiteral("\n                <a href=\"/admin/book-seats\">");
#nullable restore
#line (21,41)-(21,75) 18 "/Pages/Admin/Users.cshtml"
Write(T["Admin_BookSeats_Heading"]);

#line default
#line hidden
#nullable disable
            WriteLiteral("</a>\n            </span>\n        </div>\n");
#nullable restore
#line (23,5)-(23,12) 20 "/Pages/Admin/Users.cshtml"
 }

#line default
#line hidden
#nullable disable

            WriteLiteral("\n");
#nullable restore
#line (25,1)-(25,33) 22 "/Pages/Admin/Users.cshtml"
#line (25,35)-(25,69) 22 "/Pages/Admin/Users.cshtml"
 // The cross-team overview shows only for a super admin who has no team of their own. A super
 // admin who belongs to a team sees only that team's users.
 if (Model.IsSuperAdmin && Model.Team == null) {

#line default
#line hidden
#nullable disable

            WriteLiteral("        <details class=\"admin-section\" open>\n            <summary class=\"admin-section-summary\">\n                <span class=\"admin-section-chevron\">▸</span>\n                <span class=\"admin-section-title\">");
#nullable restore
#line (29,49)-(29,92) 27 "/Pages/Admin/Users.cshtml"
Write(T["Admin_Users_TeamOverview_Heading"]);

#line default
#line hidden
#nullable disable
            WriteLiteral("</span>\n                <span class=\"admin-section-count\">");
#nullable restore
#line (30,49)-(30,79) 28 "/Pages/Admin/Users.cshtml"
Write(Model.TeamOverview.Count);

#line default
#line hidden
#nullable disable
            WriteLiteral("</span>\n            </summary>\n            <div class=\"admin-section-body\">\n                <div class=\"users-table-wrap\">\n                    <table class=\"users-table\">\n                        <thead>\n                            <tr>\n                                <th>");
#nullable restore
#line (37,40)-(37,85) 35 "/Pages/Admin/Users.cshtml"
Write(T["Admin_Users_TeamOverview_Team"]);

#line default
#line hidden
#nullable disable
            WriteLiteral("</th>\n                                <th>");
#nullable restore
#line (38,40)-(38,89) 36 "/Pages/Admin/Users.cshtml"
Write(T["Admin_Users_TeamOverview_UserCount"]);

#line default
#line hidden
#nullable disable
            WriteLiteral("</th>\n                                <th>");
#nullable restore
#line (39,40)-(39,87) 37 "/Pages/Admin/Users.cshtml"
Write(T["Admin_Users_TeamOverview_Capacity"]);

#line default
#line hidden
#nullable disable
            WriteLiteral("</th>\n                                <th>");
#nullable restore
#line (40,40)-(40,89) 38 "/Pages/Admin/Users.cshtml"
Write(T["Admin_Users_TeamOverview_Available"]);

#line default
#line hidden
#nullable disable
            WriteLiteral("</th>\n                            </tr>\n                        </thead>\n                        <tbody>\n");
#nullable restore
#line (44,29)-(44,59) 42 "/Pages/Admin/Users.cshtml"
 foreach (var row in Model.TeamOverview) {

#line default
#line hidden
#nullable disable

            WriteLiteral("                                <tr class=\"user-row\">\n                                    <td class=\"user-username\">");
#nullable restore
#line (46,60)-(46,71) 44 "/Pages/Admin/Users.cshtml"
Write(row.TeamName);

#line default
#line hidden
#nullable disable
            WriteLiteral("</td>\n                                    <td>");
#nullable restore
#line (47,37)-(47,52) 45 "/Pages/Admin/Users.cshtml"
Write(row.UserCount);

#line default
#line hidden
#nullable disable
            WriteLiteral("</td>\n                                    <td>");
#nullable restore
#line (48,37)-(48,51) 46 "/Pages/Admin/Users.cshtml"
Write(row.Capacity);

#line default
#line hidden
#nullable disable
            WriteLiteral("</td>\n                                    <td>\n                                        <span");
            BeginWriteAttribute("class", " class=\"", 3587, "\"", 3662, 2);
            WriteAttributeValue("", 3595, "user-status-badge", 3595, 17, true);
#nullable restore
#line (50,62)-(50,104) 7 "/Pages/Admin/Users.cshtml"
// The badge class follows the sign of Available. For example, -2 gives is-pending, while 0 or any
// positive value gives is-active.
WriteAttributeValue(" ", 3612, row.Available < 0 ? "is-pending" : "is-active", 3613, 49, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral(">\n                                            ");
#nullable restore
#line (51,45)-(51,63) 51 "/Pages/Admin/Users.cshtml"
Write(row.Available);

#line default
#line hidden
#nullable disable
            WriteLiteral("\n                                        </span>\n                                    </td>\n                                </tr>\n");
#nullable restore
#line (55,29)-(55,31) 54 "/Pages/Admin/Users.cshtml"
 }

#line default
#line hidden
#nullable disable

#nullable restore
#line (56,33)-(56,55) 56 "/Pages/Admin/Users.cshtml"
 // When there are no overview rows, a single centred row spans all four columns and shows the
 // empty-list text.
 if (Model.TeamOverview.Count == 0) {

#line default
#line hidden
#nullable disable

            WriteLiteral("                                <tr><td colspan=\"4\" style=\"text-align:center;color:var(--muted);padding:24px;\">");
#nullable restore
#line (57,111)-(57,140) 57 "/Pages/Admin/Users.cshtml"
Write(T["Admin_Users_Empty"]);

#line default
#line hidden
#nullable disable
            WriteLiteral("</td></tr>\n");
#nullable restore
#line (58,29)-(58,31) 58 "/Pages/Admin/Users.cshtml"
}

#line default
#line hidden
#nullable disable

            WriteLiteral("                        </tbody>\n                    </table>\n                </div>\n            </div>\n        </details>\n");
#nullable restore
#line (64,5)-(64,12) 64 "/Pages/Admin/Users.cshtml"
 }

#line default
#line hidden
#nullable disable

            WriteLiteral("\n    <details class=\"admin-section\" open>\n        <summary class=\"admin-section-summary\">\n            <span class=\"admin-section-chevron\">▸</span>\n            <span class=\"admin-section-title\">");
#nullable restore
#line (68,49)-(68,83) 69 "/Pages/Admin/Users.cshtml"
Write(T["Admin_Users_Heading"]);

#line default
#line hidden
#nullable disable
            WriteLiteral("</span>\n            <span class=\"admin-section-count\">");
#nullable restore
#line (69,49)-(69,78) 70 "/Pages/Admin/Users.cshtml"
Write(Model.TeamUsers.Count);

#line default
#line hidden
#nullable disable
            WriteLiteral("</span>\n        </summary>\n        <div class=\"admin-section-body\">\n            <div class=\"admin-header\">\n                <span></span>\n                <a href=\"/admin/users/invite\" class=\"btn btn-primary\">");
#nullable restore
#line (73,73)-(73,105) 73 "/Pages/Admin/Users.cshtml"
Write(T["Admin_Users_Invite"]);

#line default
#line hidden
#nullable disable
            WriteLiteral("</a>\n            </div>\n\n            <div class=\"users-table-wrap\">\n                <table class=\"users-table\">\n                    <thead>\n                        <tr>\n                            <th>");
#nullable restore
#line (79,40)-(79,74) 79 "/Pages/Admin/Users.cshtml"
Write(T["Admin_Users_Username"]);

#line default
#line hidden
#nullable disable
            WriteLiteral("</th>\n                            <th>");
#nullable restore
#line (80,40)-(80,71) 80 "/Pages/Admin/Users.cshtml"
Write(T["Admin_Users_Email"]);

#line default
#line hidden
#nullable disable
            WriteLiteral("</th>\n                            <th>");
#nullable restore
#line (81,40)-(81,70) 81 "/Pages/Admin/Users.cshtml"
Write(T["Admin_Users_Role"]);

#line default
#line hidden
#nullable disable
            WriteLiteral("</th>\n                            <th>");
#nullable restore
#line (82,40)-(82,84) 82 "/Pages/Admin/Users.cshtml"
Write(T["Admin_FunctionalRoles_Heading"]);

#line default
#line hidden
#nullable disable
            WriteLiteral("</th>\n                            <th>");
#nullable restore
#line (83,40)-(83,72) 83 "/Pages/Admin/Users.cshtml"
Write(T["Admin_Users_Status"]);

#line default
#line hidden
#nullable disable
            WriteLiteral("</th>\n                            <th>");
#nullable restore
#line (84,40)-(84,81) 84 "/Pages/Admin/Users.cshtml"
Write(T["Admin_Users_LastSeen_Header"]);

#line default
#line hidden
#nullable disable
            WriteLiteral("</th>\n                            <th></th>\n                        </tr>\n                    </thead>\n                    <tbody>\n");
#nullable restore
#line (89,29)-(89,59) 88 "/Pages/Admin/Users.cshtml"
 // Per-user values for one row. A non-null SetupToken marks the user as pending. The current id is
 // compared as a string to detect the viewer's own row. Online state is looked up in
 // OnlineUserIds.
 foreach (var u in Model.TeamUsers) {
    var isPending = u.SetupToken != null;
    var isSelf    = u.Id.ToString() == currentId;
    var isOnline  = Model.OnlineUserIds.Contains(u.Id);
    // The display name falls back to Username when Alias is null or empty. The initial is its
    // first character in upper case, or "?" for an empty name. For example, alias "" with username
    // "kari" gives "K".
    var displayName = string.IsNullOrEmpty(u.Alias) ? u.Username : u.Alias;
    var initial = displayName.Length > 0 ? displayName[..1].ToUpperInvariant() : "?";
    // The labels are put into a list once, so that the Count check and the Join further down both
    // read the same evaluated labels.
    var funcLabels = Model.ResolveFunctionalRoleLabels(u).ToList();

#line default
#line hidden
#nullable disable

            WriteLiteral("                            <tr");
            BeginWriteAttribute("class", " class=\"", 6127, "\"", 6176, 2);
            WriteAttributeValue("", 6135, "user-row", 6135, 8, true);
#nullable restore
#line (99,73)-(99,101) 99 "/Pages/Admin/Users.cshtml"
// The row class becomes "user-row is-pending" for pending users. Otherwise the second value is
// empty.
WriteAttributeValue(" ", 6143, isPending ? "is-pending" : "", 6144, 32, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral(">\n                                <td class=\"user-username\">\n                                    <span");
            BeginWriteAttribute("class", " class=\"", 6279, "\"", 6338, 2);
            WriteAttributeValue("", 6287, "online-dot", 6287, 10, true);
#nullable restore
#line (101,73)-(101,108) 101 "/Pages/Admin/Users.cshtml"
// The dot's class and its tooltip (next attribute) both follow isOnline, so the colour and the
// hover text always agree.
WriteAttributeValue(" ", 6297, isOnline ? "is-online" : "is-offline", 6298, 40, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            BeginWriteAttribute("title", " title=\"", 6339, "\"", 6411, 1);
#nullable restore
#line (101,110)-(101,171) 101 "/Pages/Admin/Users.cshtml"
WriteAttributeValue("", 6347, isOnline ? T["Admin_Users_Online"].Value : T["Admin_Users_Offline"].Value, 6347, 64, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral("></span>\n");
#nullable restore
#line (102,37)-(102,64) 102 "/Pages/Admin/Users.cshtml"
#line (102,66)-(102,80) 102 "/Pages/Admin/Users.cshtml"
 // With an avatar file, the image source is the uploads avatar folder plus the stored file name.
 // Without one, a fallback circle shows the computed initial.
 if (u.AvatarFileName != null) {

#line default
#line hidden
#nullable disable

            WriteLiteral("                                        <img class=\"avatar-circle avatar-circle-sm\"");
            BeginWriteAttribute("src", " src=\"", 6613, "\"", 6653, 2);
            WriteAttributeValue("", 6619, "/uploads/avatars/", 6619, 17, true);
#nullable restore
#line (103,154)-(103,171) 103 "/Pages/Admin/Users.cshtml"
WriteAttributeValue("", 6636, u.AvatarFileName, 6636, 17, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            BeginWriteAttribute("alt", " alt=\"", 6654, "\"", 6660, 0);
            EndWriteAttribute();
            WriteLiteral(" />\n");
#nullable restore
#line (104,43)-(104,49) 104 "/Pages/Admin/Users.cshtml"
                                    } else {

#line default
#line hidden
#nullable disable

            WriteLiteral("                                        <span class=\"avatar-circle avatar-circle-sm avatar-fallback\">");
#nullable restore
#line (105,130)-(105,139) 105 "/Pages/Admin/Users.cshtml"
Write(initial);

#line default
#line hidden
#nullable disable
            WriteLiteral("</span>\n");
#nullable restore
#line (106,43)-(106,50) 106 "/Pages/Admin/Users.cshtml"
                                    }

#line default
#line hidden
#nullable disable

            WriteLiteral("                                    ");
#nullable restore
#line (107,37)-(107,50) 107 "/Pages/Admin/Users.cshtml"
Write(u.Username);

#line default
#line hidden
#nullable disable
            WriteLiteral(" ");
#nullable restore
#line (107,52)-(107,58) 107 "/Pages/Admin/Users.cshtml"
  // The "Du" badge marks only the viewer's own row.
  if (isSelf) {

#line default
#line hidden
#nullable disable

            WriteLiteral(" <span class=\"user-you-badge\">Du</span> ");
#nullable restore
#line (107,71)-(107,77) 107 "/Pages/Admin/Users.cshtml"
 }

#line default
#line hidden
#nullable disable

            WriteLiteral("                                </td>\n                                <td class=\"user-email\">");
#nullable restore
#line (109,57)-(109,70) 109 "/Pages/Admin/Users.cshtml"
Write(u.Email);

#line default
#line hidden
#nullable disable
            WriteLiteral("</td>\n                                <td><span");
            BeginWriteAttribute("class", " class=\"", 7187, "\"", 7233, 3);
            WriteAttributeValue("", 7195, "user-role-badge", 7195, 15, true);
            WriteAttributeValue(" ", 7210, "role-", 7211, 6, true);
#nullable restore
#line (110,121)-(110,138) 110 "/Pages/Admin/Users.cshtml"
// The role is lower-cased for the CSS class using the current culture, while the badge text keeps
// the original case. For example, "Admin" gives class "user-role-badge role-admin" with the text
// "Admin".
WriteAttributeValue("", 7216, u.Role.ToLower(), 7216, 17, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral(">");
#nullable restore
#line (110,140)-(110,149) 110 "/Pages/Admin/Users.cshtml"
Write(u.Role);

#line default
#line hidden
#nullable disable
            WriteLiteral("</span></td>\n                                <td>\n");
#nullable restore
#line (112,37)-(112,50) 112 "/Pages/Admin/Users.cshtml"
 // Functional role labels are joined with commas only when there are any. The edit link after this
 // block is rendered in every case.
 if (funcLabels.Count > 0) {

#line default
#line hidden
#nullable disable

#nullable restore
#line (113,44)-(113,89) 113 "/Pages/Admin/Users.cshtml"
Write(string.Join(", ", funcLabels));

#line default
#line hidden
#nullable disable
#nullable restore
#line (114,38)-(114,44) 114 "/Pages/Admin/Users.cshtml"
                                    }

#line default
#line hidden
#nullable disable

            WriteLiteral("                                    <a");
            BeginWriteAttribute("href", " href=\"", 7540, "\"", 7578, 2);
            WriteAttributeValue("", 7547, "/admin/users/roles?userId=", 7547, 26, true);
#nullable restore
#line (115,88)-(115,93) 115 "/Pages/Admin/Users.cshtml"
// The edit link passes the user's id as the userId query value to the role editing page.
WriteAttributeValue("", 7573, u.Id, 7573, 5, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral(" class=\"user-delete-btn\"");
            BeginWriteAttribute("title", " title=\"", 7603, "\"", 7640, 1);
#nullable restore
#line (115,114)-(115,147) 115 "/Pages/Admin/Users.cshtml"
WriteAttributeValue("", 7611, T["Admin_UserRoles_Heading"], 7611, 29, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral(" style=\"margin-left:6px;\">✎</a>\n                                </td>\n                                <td>\n");
#nullable restore
#line (118,37)-(118,54) 118 "/Pages/Admin/Users.cshtml"
 // The status column relies on the same SetupToken test as the row class, so the badge and the row
 // styling always match.
 if (isPending) {

#line default
#line hidden
#nullable disable

            WriteLiteral("                                        <span class=\"user-status-badge is-pending\">");
#nullable restore
#line (119,86)-(119,110) 119 "/Pages/Admin/Users.cshtml"
Write(T["Admin_Users_Pending"]);

#line default
#line hidden
#nullable disable
            WriteLiteral("</span>\n");
#nullable restore
#line (120,43)-(120,55) 120 "/Pages/Admin/Users.cshtml"
                                    } else {

#line default
#line hidden
#nullable disable

            WriteLiteral("                                        <span class=\"user-status-badge is-active\">");
#nullable restore
#line (121,85)-(121,108) 121 "/Pages/Admin/Users.cshtml"
Write(T["Admin_Users_Active"]);

#line default
#line hidden
#nullable disable
            WriteLiteral("</span>\n");
#nullable restore
#line (122,43)-(122,50) 122 "/Pages/Admin/Users.cshtml"
                                    }

#line default
#line hidden
#nullable disable

            WriteLiteral("                                </td>\n                                <td class=\"user-last-seen\">");
#nullable restore
#line (124,61)-(124,116) 124 "/Pages/Admin/Users.cshtml"
// The timestamp comes from LastActivityAt by user id. A user with no entry passes the dictionary's
// default value, which FormatLastActivity turns into the "never" text when it is null.
Write(FormatLastActivity(Model.LastActivityAt.GetValueOrDefault(u.Id), isOnline));

#line default
#line hidden
#nullable disable
            WriteLiteral("</td>\n                                <td>\n");
#nullable restore
#line (126,37)-(126,50) 126 "/Pages/Admin/Users.cshtml"
 // The delete form is left out of the viewer's own row, so no self-delete button is rendered.
 if (!isSelf) {

#line default
#line hidden
#nullable disable

            WriteLiteral("                                        ");
            // Begins the form tag helper. Its body delegate writes the submit button with a
            // localized title, and it runs later, when the output content is produced.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("form", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "d95b840f3cb7c8a44060208e703fb77b295e47ad48552b6349592585fea5443e30575", async() => {
                WriteLiteral("\n                                            <button type=\"submit\" class=\"user-delete-btn\"");
                BeginWriteAttribute("title", " title=\"", 8943, "\"", 8975, 1);
#nullable restore
#line (128,95)-(128,128) 129 "/Pages/Admin/Users.cshtml"
WriteAttributeValue("", 8951, T["Admin_Users_Delete"], 8951, 24, false);

#line default
#line hidden
#nullable disable
                EndWriteAttribute();
                WriteLiteral(">✕</button>\n                                        ");
            }
            );
            // Both the form helper and the RenderAtEndOfForm helper join the same context, so both
            // run on this form tag.
            __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper);
            __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper);
            __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper.Method = (string)__tagHelperAttribute_1.Value;
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_1);
            __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper.PageHandler = (string)__tagHelperAttribute_2.Value;
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_2);
            // RouteValues must already exist before the indexer assignment for asp-route-userId.
            // If it is null, rendering stops with an exception that names the attribute and the
            // property.
            if (__Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper.RouteValues == null)
            {
                throw new InvalidOperationException(InvalidTagHelperIndexerAssignment("asp-route-userId", "Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper", "RouteValues"));
            }
            BeginWriteTagHelperAttribute();
#nullable restore
#line (127,83)-(127,88) 127 "/Pages/Admin/Users.cshtml"
// The user's id is rendered into the attribute buffer and stored as the userId route value. The
// form therefore posts to the Delete handler for this specific user.
WriteLiteral(u.Id);

#line default
#line hidden
#nullable disable
            __tagHelperStringValueBuffer = EndWriteTagHelperAttribute();
            __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper.RouteValues["userId"] = __tagHelperStringValueBuffer;
            __tagHelperExecutionContext.AddTagHelperAttribute("asp-route-userId", __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper.RouteValues["userId"], global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_3);
            BeginWriteTagHelperAttribute();
#nullable restore
#line (129,157)-(129,208) 129 "/Pages/Admin/Users.cshtml"
// The confirmation text is the localized format with the username as its argument. Write encodes
// it into the buffer, and wrapping the result in Html.Raw keeps it from being encoded a second
// time in data-confirm-message.
Write(string.Format(T["Confirm_Delete_User"].Value, u.Username));

#line default
#line hidden
#nullable disable
            __tagHelperStringValueBuffer = EndWriteTagHelperAttribute();
            __tagHelperExecutionContext.AddHtmlAttribute("data-confirm-message", Html.Raw(__tagHelperStringValueBuffer), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
            // Runs the form helpers, which build the form's action from the Delete handler and the
            // userId route value. The context is then written and restored, ready for the next
            // row.
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            WriteLiteral("\n");
#nullable restore
#line (131,33)-(131,40) 131 "/Pages/Admin/Users.cshtml"
                                    }

#line default
#line hidden
#nullable disable

            WriteLiteral("                                </td>\n                            </tr>\n");
#nullable restore
#line (134,29)-(134,31) 133 "/Pages/Admin/Users.cshtml"
 }

#line default
#line hidden
#nullable disable

            WriteLiteral("                    </tbody>\n                </table>\n            </div>\n        </div>\n    </details>\n\n</div>\n\n");
            // For each confirm-delete form, the script cancels the native submit, awaits
            // confirmDelete with the form's data-confirm-message, and submits only on a true
            // result. A programmatic form.submit() does not fire the submit event again, so the
            // handler does not loop.
            DefineSection("Scripts", async() => {
                WriteLiteral("\n    <script>\n    document.querySelectorAll('.js-confirm-delete-form').forEach(function (form) {\n        form.addEventListener('submit', async function (e) {\n            e.preventDefault();\n            if (await confirmDelete(form.dataset.confirmMessage)) form.submit();\n        });\n    });\n    </script>\n");
            }
            );
        }
        #pragma warning restore 1998

        /// <summary>
        /// Turns a last-activity timestamp into display text. Online users get the time in local
        /// time with the current culture's short "g" format, or the Online label when there is no
        /// timestamp. Offline users with no timestamp get the "never" text. Otherwise the elapsed
        /// time since now picks the first matching bucket: under one minute, whole minutes under
        /// 60, whole hours under 24, then whole days. For example, 90 minutes gives TotalHours 1.5,
        /// truncated to 1 hour, and 30 hours gives 1 day. A timestamp in the future yields a
        /// negative span and so "just now".
        /// </summary>
        private string FormatLastActivity(DateTimeOffset? ts, bool isOnline)
        {
            if (isOnline)
                return ts?.ToLocalTime().ToString("g", global::System.Globalization.CultureInfo.CurrentCulture) ?? T["Admin_Users_Online"].Value;
            if (!ts.HasValue)
                return T["Admin_Users_LastSeen_Never"].Value;
            var ago = DateTimeOffset.UtcNow - ts.Value;
            if (ago.TotalMinutes < 1)
                return T["Admin_Users_LastSeen_JustNow"].Value;
            if (ago.TotalMinutes < 60)
                return string.Format(T["Admin_Users_LastSeen_MinutesAgo"].Value, (int)ago.TotalMinutes);
            if (ago.TotalHours < 24)
                return string.Format(T["Admin_Users_LastSeen_HoursAgo"].Value, (int)ago.TotalHours);
            return string.Format(T["Admin_Users_LastSeen_DaysAgo"].Value, (int)ago.TotalDays);
        }

        /// <summary>
        /// Services set on the page before rendering. T is the shared-resource localizer that
        /// supplies every visible text, and Component invokes the overview view component.
        /// </summary>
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
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<NorneVia.Api.Pages.Admin.UsersModel> Html { get; private set; } = default!;
        #nullable disable
        /// <summary>
        /// ViewData is the page context's view data cast to the typed dictionary, and Model reads
        /// the UsersModel from it. With no page context, ViewData is null and reading Model would
        /// fail.
        /// </summary>
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.ViewDataDictionary<NorneVia.Api.Pages.Admin.UsersModel> ViewData => (global::Microsoft.AspNetCore.Mvc.ViewFeatures.ViewDataDictionary<NorneVia.Api.Pages.Admin.UsersModel>)PageContext?.ViewData;
        public NorneVia.Api.Pages.Admin.UsersModel Model => ViewData.Model;
        #nullable restore
        /// <summary>
        /// Runs the tag helpers added to each execution context. One runner belongs to each page
        /// instance and is reused for the partial and for every form.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
    }
}
#pragma warning restore 1591
