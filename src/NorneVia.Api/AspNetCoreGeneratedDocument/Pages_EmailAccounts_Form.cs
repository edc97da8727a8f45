/*
 * Renders the create and edit form for an email account at /email-accounts/form from FormModel.
 * The heading is chosen by Model.IsEdit, stored in ViewData["Title"] and written back as the h1.
 * An optional ErrorKey is shown as localized error text above the form. The form posts Id, Name,
 * Host, Port, Username, Password, DefaultFolder and IsEnabled back to this page, prefilled from
 * the model except for the password. As on the other pages, the form element renders between a
 * Begin and End call on the tag helper scope manager.
 */
#pragma warning disable 1591

[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Pages_EmailAccounts_Form), @"mvc.1.0.razor-page", @"/Pages/EmailAccounts/Form.cshtml")]

namespace AspNetCoreGeneratedDocument
{
    #line default
    #line hidden
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    #nullable restore
    // Maps this page to /email-accounts/form. The checksum attributes identify the page and
    // _ViewImports source files by SHA-256.
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("RouteTemplate", "/email-accounts/form")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute("Sha256", "299b11d511f24c69c2a6fbab11aa59d6353b6d0fabf98d41694c0ada4a7cd4ac", "/Pages/EmailAccounts/Form.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute("Sha256", "7332465c5b0779681e40670f73ee05ac231615980e337728be3bb6436965d429", "/Pages/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Pages/EmailAccounts/Form.cshtml")]
    #nullable restore
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Pages_EmailAccounts_Form : global::Microsoft.AspNetCore.Mvc.RazorPages.Page
    #nullable disable
    {
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.Extensions.Localization.IStringLocalizer<global::NorneVia.Api.SharedResource> T { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<global::NorneVia.Api.Pages.EmailAccounts.FormModel> Html { get; private set; } = default!;
        #nullable disable
        #nullable restore
        /// <summary>
        /// Returns null when PageContext is null, and Model then throws on access. Every field
        /// value below is read through Model.
        /// </summary>
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.ViewDataDictionary<global::NorneVia.Api.Pages.EmailAccounts.FormModel> ViewData => (global::Microsoft.AspNetCore.Mvc.ViewFeatures.ViewDataDictionary<global::NorneVia.Api.Pages.EmailAccounts.FormModel>)PageContext?.ViewData;
        #nullable disable
        #nullable restore
        public global::NorneVia.Api.Pages.EmailAccounts.FormModel Model => ViewData.Model;
        #nullable disable
        /// <summary>
        /// Static and shared across instances. This sets the form's method to post, which also
        /// drives the helper's antiforgery output.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("method", "post", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// The class value is an HtmlString, so it passes through unencoded as a plain HTML
        /// attribute and is not bound to any tag helper property.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_1 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("class", new global::Microsoft.AspNetCore.Html.HtmlString("invite-form"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        #pragma warning disable 0169
        private string __tagHelperStringValueBuffer;
        #pragma warning restore 0169
        /// <summary>
        /// Created lazily with the page's writing-scope methods so the form body is buffered until
        /// the form helpers decide its content.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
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
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper;
        #pragma warning disable 1998
        /// <summary>
        /// Writes the page in source order. The form is the only awaited tag helper element.
        /// </summary>
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // Picks the edit or new heading from IsEdit. Both branches are LocalizedString values,
            // and the chosen one is stored under "Title".
            ViewData["Title"] = Model.IsEdit ? T["EmailAccounts_Heading_Edit"] : T["EmailAccounts_Heading_New"];
            WriteLiteral("\n<div class=\"admin-page\">\n    <div class=\"admin-header\">\n        <h1 class=\"admin-heading\">");
#nullable restore
            // Reads the heading back from ViewData, so the title and the h1 always match. The
            // LocalizedString is written HTML-encoded through its text value.
            Write(ViewData["Title"]);
#line default
#line hidden
#nullable disable
            // The back link is a fixed /email-accounts URL and does not depend on any model value.
            WriteLiteral("</h1>\n        <a href=\"/email-accounts\" class=\"btn btn-ghost\">");
#nullable restore
            Write(T["Button_Back"]);
#line default
#line hidden
#nullable disable
            WriteLiteral("</a>\n    </div>\n\n");
#nullable restore
            // ErrorKey is used as a resource key. No error block is rendered while it is null, and
            // the displayed text is whatever the localizer returns for that key.
            if (Model.ErrorKey != null)
            {
#line default
#line hidden
#nullable disable
                WriteLiteral("        <div class=\"auth-error\">");
#nullable restore
                Write(T[Model.ErrorKey]);
#line default
#line hidden
#nullable disable
                WriteLiteral("</div>\n");
#nullable restore
            }
#line default
#line hidden
#nullable disable
            WriteLiteral("\n    ");
            // Opens the form element. The body delegate is deferred and runs only when
            // SetOutputContentAsync is reached after the helpers run.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("form", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "299b11d511f24c69c2a6fbab11aa59d6353b6d0fabf98d41694c0ada4a7cd4ac6689", async() => {
                WriteLiteral("\n        <input type=\"hidden\" name=\"Id\"");
                BeginWriteAttribute("value", " value=\"", 585, "\"", 602, 1);
#nullable restore
                // The hidden Id ties a post back to the account being edited. If Model.Id is null,
                // the single-value attribute is left out and no value is posted for it.
                WriteAttributeValue("", 593, Model.Id, 593, 9, false);
#line default
#line hidden
#nullable disable
                EndWriteAttribute();
                WriteLiteral(" />\n\n        <div class=\"auth-field\">\n            <label class=\"auth-label\" for=\"name\">");
#nullable restore
                Write(T["EmailAccounts_Name"]);
#line default
#line hidden
#nullable disable
                WriteLiteral("</label>\n            <input id=\"name\" name=\"Name\" type=\"text\" class=\"auth-input\"");
                BeginWriteAttribute("value", " value=\"", 794, "\"", 813, 1);
#nullable restore
                // Each field is prefilled from the model and HTML-encoded. The input names match
                // the model's property names so that a post can bind back to them.
                WriteAttributeValue("", 802, Model.Name, 802, 11, false);
#line default
#line hidden
#nullable disable
                EndWriteAttribute();
                WriteLiteral("\n                   placeholder=\"z.B. Support-Postfach\" autofocus required />\n        </div>\n\n        <div class=\"auth-field\">\n            <label class=\"auth-label\" for=\"host\">");
#nullable restore
                Write(T["EmailAccounts_Host"]);
#line default
#line hidden
#nullable disable
                WriteLiteral("</label>\n            <input id=\"host\" name=\"Host\" type=\"text\" class=\"auth-input\"");
                BeginWriteAttribute("value", " value=\"", 1094, "\"", 1113, 1);
#nullable restore
                WriteAttributeValue("", 1102, Model.Host, 1102, 11, false);
#line default
#line hidden
#nullable disable
                EndWriteAttribute();
                WriteLiteral("\n                   placeholder=\"imap.beispiel.de\" required />\n        </div>\n\n        <div class=\"auth-field\">\n            <label class=\"auth-label\" for=\"port\">");
#nullable restore
                Write(T["EmailAccounts_Port"]);
#line default
#line hidden
#nullable disable
                WriteLiteral("</label>\n            <input id=\"port\" name=\"Port\" type=\"number\" class=\"auth-input\"");
                BeginWriteAttribute("value", " value=\"", 1381, "\"", 1400, 1);
#nullable restore
                // Port is rendered into a number input. Its value is whatever the model holds,
                // including on a new account.
                WriteAttributeValue("", 1389, Model.Port, 1389, 11, false);
#line default
#line hidden
#nullable disable
                EndWriteAttribute();
                WriteLiteral(" />\n        </div>\n\n        <div class=\"auth-field\">\n            <label class=\"auth-label\" for=\"username\">");
#nullable restore
                Write(T["EmailAccounts_Username"]);
#line default
#line hidden
#nullable disable
                WriteLiteral("</label>\n            <input id=\"username\" name=\"Username\" type=\"text\" class=\"auth-input\"");
                BeginWriteAttribute("value", " value=\"", 1623, "\"", 1646, 1);
#nullable restore
                WriteAttributeValue("", 1631, Model.Username, 1631, 15, false);
#line default
#line hidden
#nullable disable
                EndWriteAttribute();
                WriteLiteral(" required />\n        </div>\n\n        <div class=\"auth-field\">\n            <label class=\"auth-label\" for=\"password\">");
#nullable restore
                Write(T["EmailAccounts_Password"]);
#line default
#line hidden
#nullable disable
                // The password input has no value attribute, so a stored password is never written
                // into the page. autocomplete="new-password" asks the browser not to fill in a
                // saved one.
                WriteLiteral("</label>\n            <input id=\"password\" name=\"Password\" type=\"password\" class=\"auth-input\" autocomplete=\"new-password\" />\n");
#nullable restore
                // The password hint appears only when editing, next to the empty password field.
                if (Model.IsEdit)
                {
#line default
#line hidden
#nullable disable
                    WriteLiteral("                <small>");
#nullable restore
                    Write(T["EmailAccounts_Password_Hint"]);
#line default
#line hidden
#nullable disable
                    WriteLiteral("</small>\n");
#nullable restore
                }
#line default
#line hidden
#nullable disable
                WriteLiteral("        </div>\n\n        <div class=\"auth-field\">\n            <label class=\"auth-label\" for=\"folder\">");
#nullable restore
                Write(T["EmailAccounts_Folder"]);
#line default
#line hidden
#nullable disable
                WriteLiteral("</label>\n            <input id=\"folder\" name=\"DefaultFolder\" type=\"text\" class=\"auth-input\"");
                BeginWriteAttribute("value", " value=\"", 2255, "\"", 2283, 1);
#nullable restore
                // DefaultFolder is prefilled from the model. The INBOX placeholder is only a
                // visual hint and is not posted.
                WriteAttributeValue("", 2263, Model.DefaultFolder, 2263, 20, false);
#line default
#line hidden
#nullable disable
                EndWriteAttribute();
                WriteLiteral(" placeholder=\"INBOX\" />\n        </div>\n\n        <div class=\"auth-field\">\n            <label class=\"auth-label\">\n                <input type=\"checkbox\" name=\"IsEnabled\" value=\"true\"");
                BeginWriteAttribute("checked", " checked=\"", 2464, "\"", 2490, 1);
#nullable restore
                // With a single boolean value, checked="checked" is written when IsEnabled is true
                // and the attribute is omitted when it is false.
                WriteAttributeValue("", 2474, Model.IsEnabled, 2474, 16, false);
#line default
#line hidden
#nullable disable
                EndWriteAttribute();
                WriteLiteral(" />\n                ");
#nullable restore
                Write(T["AgentForm_Enabled"]);
#line default
#line hidden
#nullable disable
                // The hidden IsEnabled=false input comes after the checkbox. When the box is
                // ticked the post carries "true" then "false", and a bool binds the first, giving
                // true. When unticked only "false" is sent, so the field is never missing. Keep
                // this order.
                WriteLiteral("\n            </label>\n            <input type=\"hidden\" name=\"IsEnabled\" value=\"false\" />\n        </div>\n\n        <div style=\"margin-top:8px;\">\n            <button type=\"submit\" class=\"btn btn-primary\">");
#nullable restore
                Write(T["AgentForm_Submit"]);
#line default
#line hidden
#nullable disable
                WriteLiteral("</button>\n        </div>\n    ");
            }
            );
            // FormTagHelper adds the form's generated parts, and RenderAtEndOfFormTagHelper writes
            // content queued for the end of the form. Both are registered before the runner
            // executes.
            __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper);
            __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper);
#nullable restore
            // With method post and no page handler, the form targets this page's default POST
            // handler.
            __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper.Method = (string)__tagHelperAttribute_0.Value;
#line default
#line hidden
#nullable disable
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_0);
#nullable restore
            // Adds class="invite-form" as an ordinary attribute that is copied to the output
            // unchanged.
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_1);
#line default
#line hidden
#nullable disable
            // Runs the form helpers. If none of them replaced the content, the deferred body above
            // is rendered inside the form.
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            // Ends the form's scope and restores the outer execution context before the closing
            // div is written.
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            // Closes the admin-page wrapper opened at the top of the page.
            WriteLiteral("\n</div>\n");
        }
        #pragma warning restore 1998
    }
}
#pragma warning restore 1591
