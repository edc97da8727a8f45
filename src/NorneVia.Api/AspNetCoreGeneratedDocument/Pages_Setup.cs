#pragma warning disable 1591

[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Pages_Setup), @"mvc.1.0.razor-page", @"/Pages/Setup.cshtml")]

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
    using global::Microsoft.AspNetCore.Mvc.RazorPages;
    using global::Microsoft.AspNetCore.Mvc.ViewFeatures;
    using global::Microsoft.AspNetCore.Routing;
    using global::Microsoft.AspNetCore.Razor;
    using global::Microsoft.AspNetCore.Razor.Hosting;
    using global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers;
    using global::Microsoft.AspNetCore.Mvc.Razor.Infrastructure;
    using global::Microsoft.AspNetCore.Mvc.ViewFeatures.Buffers;
    using global::Microsoft.AspNetCore.Http;
    using global::Microsoft.AspNetCore.Mvc.Rendering;
    using global::NorneVia.Api.Pages;
#nullable restore
#line 1 "C:\Workestral\src\Workestral.Api\Pages\Setup.cshtml"
using NorneVia.Api;

#line default
#line hidden
#line 2 "C:\Workestral\src\Workestral.Api\Pages\Setup.cshtml"
using NorneVia.Api.Pages.Shared;

#line default
#line hidden
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"cbf9c773fa3e7e3579cc8c9497834f2677b25dba332506504ccd6a5f2218212b", @"/Pages/Setup.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7332465c5b0779681e40670f73ee05ac231615980e337728be3bb6436965d429", @"/Pages/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Pages/Setup.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Pages_Setup : global::Microsoft.AspNetCore.Mvc.RazorPages.Page
    {
        #line hidden
        #pragma warning disable 0649
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        #pragma warning restore 0649
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        #pragma warning disable 0169
        private string __tagHelperStringValueBuffer;
        #pragma warning restore 0169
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
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper;
        #pragma warning disable 1998
        /// <summary>
        /// Renders the first-run setup form. Only Username and Email are written back into their
        /// inputs after a failed post. Both password fields always come back empty.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
#nullable restore
#line (14,1)-(16,1) "C:\Workestral\src\Workestral.Api\Pages\Setup.cshtml"
  
    // The heading resource doubles as the page title, so changing Setup_Heading changes both.
    ViewData["Title"] = T["Setup_Heading"];
    Layout = "~/Pages/Shared/_Layout.cshtml";

#line default
#line hidden
            WriteLiteral("\n<div class=\"auth-page\">\n    <div class=\"auth-card\">\n        <div class=\"auth-logo\">Work<span class=\"logo-ai\">estral</span></div>\n        <h1 class=\"auth-heading\">");
#nullable restore
#line (24,35)-(24,59) "C:\Workestral\src\Workestral.Api\Pages\Setup.cshtml"
Write(T["Setup_Heading"]);

#line default
#line hidden
#nullable disable
            WriteLiteral("</h1>\n        <p class=\"auth-intro\">");
#nullable restore
#line (25,33)-(25,56) "C:\Workestral\src\Workestral.Api\Pages\Setup.cshtml"
                          Write(T["Setup_Intro"]);

#line default
#line hidden
#nullable disable
            WriteLiteral("</p>\n\n");
#nullable restore
#line (27,9)-(32,1) "C:\Workestral\src\Workestral.Api\Pages\Setup.cshtml"
        // ErrorKey holds a resource key, not message text. A null key means no error box is
        // rendered at all.
        if (Model.ErrorKey is not null)
        {

#line default
#line hidden
            WriteLiteral("            <div class=\"auth-error\">");
#nullable restore
#line (30,39)-(30,66) "C:\Workestral\src\Workestral.Api\Pages\Setup.cshtml"
// The key is looked up through the localizer. A key with no entry in the resources is shown as the
// key name itself, so a typo surfaces on the page instead of failing.
Write(T[Model.ErrorKey]);

#line default
#line hidden
#nullable disable
            WriteLiteral("</div>\n");
#nullable restore
#line (31,9)-(34,9) "C:\Workestral\src\Workestral.Api\Pages\Setup.cshtml"
        }

#line default
#line hidden
            WriteLiteral("\n        ");
            // Begin and the End call below must stay paired. The lambda renders the form's inner
            // markup and runs only when the tag helpers ask for child content.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("form", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "cbf9c773fa3e7e3579cc8c9497834f2677b25dba332506504ccd6a5f2218212b6251", async() => {
                WriteLiteral("\n            <div class=\"auth-field\">\n                <label class=\"auth-label\" for=\"username\">");
#nullable restore
#line (36,60)-(36,86) "C:\Workestral\src\Workestral.Api\Pages\Setup.cshtml"
                                                     Write(T["Setup_Username"]);

#line default
#line hidden
#nullable disable
                WriteLiteral("</label>\n                <input id=\"username\" name=\"Username\" type=\"text\" class=\"auth-input\"");
                BeginWriteAttribute("value", "\n                       value=\"", 736, "\"", 782, 1);
#nullable restore
#line (38,32)-(38,54) "C:\Workestral\src\Workestral.Api\Pages\Setup.cshtml"
// The value is HTML-encoded before it lands inside the quoted attribute.
WriteAttributeValue("", 767, Model.Username, 767, 15, false);

#line default
#line hidden
#nullable disable
                EndWriteAttribute();
                WriteLiteral(" autocomplete=\"username\" autofocus required />\n            </div>\n            <div class=\"auth-field\">\n                <label class=\"auth-label\" for=\"email\">");
#nullable restore
#line (41,57)-(41,80) "C:\Workestral\src\Workestral.Api\Pages\Setup.cshtml"
                                                Write(T["Setup_Email"]);

#line default
#line hidden
#nullable disable
                WriteLiteral("</label>\n                <input id=\"email\" name=\"Email\" type=\"email\" class=\"auth-input\"");
                BeginWriteAttribute("value", "\n                       value=\"", 1044, "\"", 1087, 1);
#nullable restore
#line (43,32)-(43,51) "C:\Workestral\src\Workestral.Api\Pages\Setup.cshtml"
WriteAttributeValue("", 1075, Model.Email, 1075, 12, false);

#line default
#line hidden
#nullable disable
                EndWriteAttribute();
                WriteLiteral(" autocomplete=\"email\" required />\n            </div>\n            <div class=\"auth-field\">\n                <label class=\"auth-label\" for=\"password\">");
#nullable restore
#line (46,60)-(46,86) "C:\Workestral\src\Workestral.Api\Pages\Setup.cshtml"
                                                     Write(T["Setup_Password"]);

#line default
#line hidden
#nullable disable
                // The password inputs carry no value attribute, so a rejected submission never
                // echoes a password back into the page.
                WriteLiteral("</label>\n                <input id=\"password\" name=\"Password\" type=\"password\" class=\"auth-input\"\n                       autocomplete=\"new-password\" required />\n            </div>\n            <div class=\"auth-field\">\n                <label class=\"auth-label\" for=\"confirmPassword\">");
#nullable restore
#line (50,68)-(50,102) "C:\Workestral\src\Workestral.Api\Pages\Setup.cshtml"
                                                           Write(T["Setup_ConfirmPassword"]);

#line default
#line hidden
#nullable disable
                WriteLiteral("</label>\n                <input id=\"confirmPassword\" name=\"ConfirmPassword\" type=\"password\" class=\"auth-input\"\n                       autocomplete=\"new-password\" required />\n            </div>\n            <button type=\"submit\" class=\"btn btn-primary auth-submit\">");
#nullable restore
#line (54,72)-(54,96) "C:\Workestral\src\Workestral.Api\Pages\Setup.cshtml"
                                                                   Write(T["Setup_Submit"]);

#line default
#line hidden
#nullable disable
                WriteLiteral("</button>\n        ");
            }
            );
            // FormTagHelper takes over the <form> element. For a post form it also emits the
            // antiforgery token that the setup post handler receives.
            __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper);
            // This helper emits any hidden inputs queued to render at the end of the form, such as
            // those for checkboxes.
            __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper);
            // Method must be set before RunAsync, because the helpers read it while processing.
            __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper.Method = (string)__tagHelperAttribute_0.Value;
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_0);
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_1);
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            // When no helper replaced the content, the lambda above is executed here to supply the
            // form body.
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            // Closes the scope opened by Begin and restores the enclosing execution context, if
            // any.
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            WriteLiteral("\n    </div>\n</div>\n");
        }
        #pragma warning restore 1998
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.Extensions.Localization.IStringLocalizer<global::NorneVia.Api.SharedResource> T { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<NorneVia.Api.Pages.SetupModel> Html { get; private set; } = default!;
        /// <summary>
        /// Null until PageContext is assigned. Model reads through it, so Model is only usable
        /// while the page is executing.
        /// </summary>
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.ViewDataDictionary<NorneVia.Api.Pages.SetupModel> ViewData => (global::Microsoft.AspNetCore.Mvc.ViewFeatures.ViewDataDictionary<NorneVia.Api.Pages.SetupModel>)PageContext?.ViewData;
        public NorneVia.Api.Pages.SetupModel Model => ViewData.Model;
        /// <summary>
        /// Marks the form as a post form. It is applied both as the helper's Method and as an
        /// attribute on the context.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("method", "post", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// HtmlString keeps the class value from being encoded a second time.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_1 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("class", new global::Microsoft.AspNetCore.Html.HtmlString("auth-form"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
    }
}
#pragma warning restore 1591
