/*
 * Renders the /appearance admin page for IndexModel as HTML. The page shows an overview view
 * component, a quick-links partial, a heading and intro, and then a theme section. When
 * Model.CanEdit is true, that section holds a POST form to the Save handler. The form has one
 * radio tile for a fixed "default" choice and one per entry in Model.Themes, with the tile
 * matching Model.CurrentThemeId preselected. Otherwise the page shows a view-only hint and the
 * current theme's name as plain text. ExecuteAsync writes markup in document order, and each tag
 * helper element is wrapped in a Begin/End pair on the scope manager, so those pairs must stay
 * balanced.
 */
#pragma warning disable 1591

[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Pages_Appearance_Index), @"mvc.1.0.razor-page", @"/Pages/Appearance/Index.cshtml")]

namespace AspNetCoreGeneratedDocument
{
    #line default
    #line hidden
    using System.Linq;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    #nullable restore
    // Maps this page to the /appearance route. The checksum attributes identify the page and
    // _ViewImports source files by SHA-256.
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("RouteTemplate", "/appearance")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute("Sha256", "aefc783edf04e3d73d79fe8e30b847f9ce2d3ef2d2804aeb1a98c6100c5dc37e", "/Pages/Appearance/Index.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute("Sha256", "7332465c5b0779681e40670f73ee05ac231615980e337728be3bb6436965d429", "/Pages/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Pages/Appearance/Index.cshtml")]
    #nullable restore
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Pages_Appearance_Index : global::Microsoft.AspNetCore.Mvc.RazorPages.Page
    #nullable disable
    {
        #nullable restore
        /// <summary>
        /// The framework activator fills the RazorInject properties before ExecuteAsync runs. T
        /// looks up display text by resource key against SharedResource, so every visible label on
        /// this page comes from the resource files rather than from this class.
        /// </summary>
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
        /// <summary>
        /// Typed to IndexModel so HTML helpers see the same model type that ViewData and Model
        /// expose.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<global::NorneVia.Api.Pages.Appearance.IndexModel> Html { get; private set; } = default!;
        #nullable disable
        #nullable restore
        /// <summary>
        /// Casts the page context's ViewData to the typed dictionary. If PageContext is null this
        /// yields null, and reading Model would then throw a NullReferenceException.
        /// </summary>
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.ViewDataDictionary<global::NorneVia.Api.Pages.Appearance.IndexModel> ViewData => (global::Microsoft.AspNetCore.Mvc.ViewFeatures.ViewDataDictionary<global::NorneVia.Api.Pages.Appearance.IndexModel>)PageContext?.ViewData;
        #nullable disable
        #nullable restore
        /// <summary>
        /// CanEdit, Themes and CurrentThemeId are all read through this property, so the page model
        /// must set them before rendering.
        /// </summary>
        public global::NorneVia.Api.Pages.Appearance.IndexModel Model => ViewData.Model;
        #nullable disable
        /// <summary>
        /// Static and shared by every instance. This attribute carries the partial name
        /// "_AdminQuickLinks" to both the helper property and the attribute list.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("name", "_AdminQuickLinks", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_1 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("method", "post", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// The handler name "Save" makes FormTagHelper point the form's action at this page's Save
        /// handler instead of the default POST handler.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_2 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("asp-page-handler", "Save", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// Holds the tag helper element currently being rendered. Begin replaces it with a new
        /// context and End restores the enclosing one, so it is only meaningful between those two
        /// calls.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        #pragma warning disable 0169
        private string __tagHelperStringValueBuffer;
        #pragma warning restore 0169
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        /// <summary>
        /// Created lazily on first use and bound to the page's writing-scope methods, so a tag
        /// helper's body content is buffered rather than written straight to the response.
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
        /// Runs every tag helper added to an execution context against that element's attributes
        /// and builds the element's output.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.PartialTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper;
        #pragma warning disable 1998
        /// <summary>
        /// Builds the response top to bottom. Each awaited call (view component, partial, form)
        /// finishes writing before the next literal is written, so the output order matches the
        /// source order.
        /// </summary>
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // Stores the localized heading under "Title" in ViewData. The value is the
            // LocalizedString object, not a plain string, and the visible h1 below reads the
            // localizer again instead of this entry.
            ViewData["Title"] = T["Appearance_Heading"];
            WriteLiteral("\n<div class=\"admin-page\">\n    ");
            // Writes whatever the "AdminOverview" view component returns, ahead of the quick-links
            // partial.
            Write(await Component.InvokeAsync("AdminOverview"));
            WriteLiteral("\n    ");
            // Opens a self-closing partial element whose body delegate is empty, since the partial
            // supplies all of its own content.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("partial", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.SelfClosing, "aefc783edf04e3d73d79fe8e30b847f9ce2d3ef2d2804aeb1a98c6100c5dc37e5881", async() => {
                return;
            }
            );
            __Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.PartialTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper);
#nullable restore
            // The partial's Name must be set before RunAsync, because running the helper is what
            // locates and renders "_AdminQuickLinks".
            __Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper.Name = (string)__tagHelperAttribute_0.Value;
#line default
#line hidden
#nullable disable
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_0);
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            // If no helper has replaced the content, the element's own body is rendered as its
            // content. For this partial that body is empty.
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            // Closes the partial's scope and puts back the previous execution context. Skipping
            // this would leave later elements nested inside the partial.
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            WriteLiteral("\n\n    <div class=\"admin-header\">\n        <h1 class=\"admin-heading\">");
#nullable restore
            Write(T["Appearance_Heading"]);
#line default
#line hidden
#nullable disable
            WriteLiteral("</h1>\n    </div>\n    <p class=\"section-intro\">");
#nullable restore
            Write(T["Appearance_Intro"]);
#line default
#line hidden
#nullable disable
            WriteLiteral("</p>\n");
#nullable restore
            // Users who cannot edit see this hint above the theme section. The same flag, tested
            // again below, decides between the form and the read-only line.
            if (!Model.CanEdit)
            {
#line default
#line hidden
#nullable disable
                WriteLiteral("        <p class=\"admin-default-agent-hint\">");
#nullable restore
                Write(T["Appearance_ViewOnlyHint"]);
#line default
#line hidden
#nullable disable
                WriteLiteral("</p>\n");
#nullable restore
            }
#line default
#line hidden
#nullable disable
            // The details element carries the open attribute, so the theme section starts
            // expanded.
            WriteLiteral("\n    <details class=\"admin-section\" open>\n        <summary class=\"admin-section-summary\">\n            <span class=\"admin-section-chevron\">▸</span>\n            <span class=\"admin-section-title\">");
#nullable restore
            Write(T["Appearance_ThemeHeading"]);
#line default
#line hidden
#nullable disable
            WriteLiteral("</span>\n        </summary>\n        <div class=\"admin-section-body\">\n");
#nullable restore
            // Editors get the selection form. Everyone else falls through to the single line that
            // names the active theme.
            if (Model.CanEdit)
            {
#line default
#line hidden
#nullable disable
                WriteLiteral("                ");
                // This delegate is the form's body. It does not run here: it runs later, when
                // SetOutputContentAsync is called after the form helpers have run.
                __tagHelperExecutionContext = __tagHelperScopeManager.Begin("form", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "aefc783edf04e3d73d79fe8e30b847f9ce2d3ef2d2804aeb1a98c6100c5dc37e9190", async() => {
                    WriteLiteral("\n                    <div class=\"theme-grid\">\n                        <label");
                    BeginWriteAttribute("class", " class=\"", 989, "\"", 1060, 2);
                    WriteAttributeValue("", 997, "theme-tile", 997, 10, true);
#nullable restore
                    // The built-in tile counts as selected only when CurrentThemeId is null. For
                    // example, with CurrentThemeId null this label's class becomes "theme-tile
                    // is-selected".
                    WriteAttributeValue(" ", 1007, Model.CurrentThemeId == null ? "is-selected" : "", 1008, 52, false);
#line default
#line hidden
#nullable disable
                    EndWriteAttribute();
                    WriteLiteral(">\n                            <input type=\"radio\" name=\"themeId\" value=\"default\"");
                    BeginWriteAttribute("checked", " checked=\"", 1141, "\"", 1182, 1);
#nullable restore
                    // A lone boolean attribute value is written as checked="checked" when true and
                    // left out entirely when false. That way only the matching radio arrives
                    // checked in the browser.
                    WriteAttributeValue("", 1151, Model.CurrentThemeId == null, 1151, 31, false);
#line default
#line hidden
#nullable disable
                    EndWriteAttribute();
                    WriteLiteral(" />\n                            <span class=\"theme-swatch\" style=\"background:#0f172a;\">\n                                <span class=\"theme-swatch-bar\" style=\"background:#2563eb;\"></span>\n                                <span class=\"theme-swatch-dot\" style=\"background:#1e293b;\"></span>\n                            </span>\n                            <span class=\"theme-tile-name\">");
#nullable restore
                    Write(T["Appearance_DefaultThemeName"]);
#line default
#line hidden
#nullable disable
                    WriteLiteral("</span>\n                            <span class=\"theme-tile-desc\">");
#nullable restore
                    Write(T["Appearance_DefaultThemeDesc"]);
#line default
#line hidden
#nullable disable
                    WriteLiteral("</span>\n                        </label>\n");
#nullable restore
                    // Adds one tile per theme after the default tile. If Themes is empty, only the
                    // default tile is rendered.
                    foreach (var t in Model.Themes)
                    {
#line default
#line hidden
#nullable disable
                        WriteLiteral("                            <label");
                        BeginWriteAttribute("class", " class=\"", 1853, "\"", 1924, 2);
                        WriteAttributeValue("", 1861, "theme-tile", 1861, 10, true);
#nullable restore
                        // Marks a tile as selected only when its Id equals CurrentThemeId, so at
                        // most the tiles sharing that Id are highlighted.
                        WriteAttributeValue(" ", 1871, Model.CurrentThemeId == t.Id ? "is-selected" : "", 1872, 52, false);
#line default
#line hidden
#nullable disable
                        EndWriteAttribute();
                        WriteLiteral(">\n                                <input type=\"radio\" name=\"themeId\"");
                        BeginWriteAttribute("value", " value=\"", 1993, "\"", 2006, 1);
#nullable restore
                        // The radio's value is the theme Id, posted as themeId. The default tile
                        // posts the literal "default" instead.
                        WriteAttributeValue("", 2001, t.Id, 2001, 5, false);
#line default
#line hidden
#nullable disable
                        EndWriteAttribute();
                        BeginWriteAttribute("checked", " checked=\"", 2007, "\"", 2048, 1);
#nullable restore
                        // Uses the same Id comparison as the class above, so the highlighted tile
                        // and the checked radio agree.
                        WriteAttributeValue("", 2017, Model.CurrentThemeId == t.Id, 2017, 31, false);
#line default
#line hidden
#nullable disable
                        EndWriteAttribute();
                        WriteLiteral(" />\n                                <span class=\"theme-swatch\"");
                        BeginWriteAttribute("style", " style=\"", 2111, "\"", 2147, 3);
                        WriteAttributeValue("", 2119, "background:", 2119, 11, true);
#nullable restore
                        // The preview colours are inserted HTML-encoded between the literal
                        // "background:" and ";". Each swatch therefore shows the theme's own
                        // values.
                        WriteAttributeValue("", 2130, t.HashPreviewBg, 2130, 16, false);
#line default
#line hidden
#nullable disable
                        WriteAttributeValue("", 2146, ";", 2146, 1, true);
                        EndWriteAttribute();
                        WriteLiteral(">\n                                    <span class=\"theme-swatch-bar\"");
                        BeginWriteAttribute("style", " style=\"", 2216, "\"", 2257, 3);
                        WriteAttributeValue("", 2224, "background:", 2224, 11, true);
#nullable restore
                        WriteAttributeValue("", 2235, t.HashPreviewPrimary, 2235, 21, false);
#line default
#line hidden
#nullable disable
                        WriteAttributeValue("", 2256, ";", 2256, 1, true);
                        EndWriteAttribute();
                        WriteLiteral("></span>\n                                    <span class=\"theme-swatch-dot\"");
                        BeginWriteAttribute("style", " style=\"", 2333, "\"", 2375, 3);
                        WriteAttributeValue("", 2341, "background:", 2341, 11, true);
#nullable restore
                        WriteAttributeValue("", 2352, t.HashPreviewSurface2, 2352, 22, false);
#line default
#line hidden
#nullable disable
                        WriteAttributeValue("", 2374, ";", 2374, 1, true);
                        EndWriteAttribute();
                        WriteLiteral("></span>\n                                </span>\n                                <span class=\"theme-tile-name\">");
#nullable restore
                        // Name and Description are written HTML-encoded as text content.
                        Write(t.Name);
#line default
#line hidden
#nullable disable
                        WriteLiteral("</span>\n                                <span class=\"theme-tile-desc\">");
#nullable restore
                        Write(t.Description);
#line default
#line hidden
#nullable disable
                        WriteLiteral("</span>\n                            </label>\n");
#nullable restore
                    }
#line default
#line hidden
#nullable disable
                    WriteLiteral("                    </div>\n                    <div style=\"display:flex;gap:8px;margin-top:16px;\">\n                        <button type=\"submit\" class=\"btn btn-primary\">");
#nullable restore
                    // A single submit button posts the checked themeId to the Save handler.
                    Write(T["Button_Save"]);
#line default
#line hidden
#nullable disable
                    WriteLiteral("</button>\n                    </div>\n                ");
                }
                );
                // FormTagHelper builds the form's action and hidden fields.
                // RenderAtEndOfFormTagHelper writes any content queued for the end of the form.
                // Both must be added before the runner executes.
                __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper>();
                __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper);
                __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper>();
                __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper);
#nullable restore
                __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper.Method = (string)__tagHelperAttribute_1.Value;
#line default
#line hidden
#nullable disable
                __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_1);
#nullable restore
                // Setting PageHandler to "Save" makes the generated action target this page's Save
                // handler.
                __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper.PageHandler = (string)__tagHelperAttribute_2.Value;
#line default
#line hidden
#nullable disable
                __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_2);
                // Runs both form helpers and then renders the deferred body above into the form
                // element.
                await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
                if (!__tagHelperExecutionContext.Output.IsContentModified)
                {
                    await __tagHelperExecutionContext.SetOutputContentAsync();
                }
                Write(__tagHelperExecutionContext.Output);
                // Ends the form's scope, restoring the outer execution context before the closing
                // markup is written.
                __tagHelperExecutionContext = __tagHelperScopeManager.End();
                WriteLiteral("\n");
#nullable restore
            }
            else
            {
#line default
#line hidden
#nullable disable
#nullable restore
                // Looks up the theme whose Id matches CurrentThemeId. The result is null when the
                // Id is null or when no entry in Themes matches.
                var current = Model.Themes.FirstOrDefault(t => t.Id == Model.CurrentThemeId);
#line default
#line hidden
#nullable disable
                WriteLiteral("                <p><strong>");
#nullable restore
                Write(T["Appearance_ThemeHeading"]);
#line default
#line hidden
#nullable disable
                WriteLiteral(":</strong> ");
#nullable restore
                // Falls back to the localized default name when no theme matched. For example, a
                // CurrentThemeId absent from Themes prints the default name. The .Value call makes
                // both sides of ?? strings.
                Write(current?.Name ?? T["Appearance_DefaultThemeName"].Value);
#line default
#line hidden
#nullable disable
                WriteLiteral("</p>\n");
#nullable restore
            }
#line default
#line hidden
#nullable disable
            // Closes the section body, the details element and the admin-page wrapper, which are
            // shared by both branches.
            WriteLiteral("        </div>\n    </details>\n</div>\n");
        }
        #pragma warning restore 1998
    }
}
#pragma warning restore 1591
