/*
 * Renders the Accelerate Training navigation group for users with the ReadTrainingMaterials
 * permission. It has a header that toggles open and closed; when open, it shows a Training
 * Materials link and, in some configurations, a Start Your Training item that opens /docebo in a
 * new browser tab. Initialization settles three flags: the permission, a client-configuration
 * setting and the TrainingMaterialsPhase2Internal feature flag. Rendering combines those flags
 * with the internal-client check to decide which items appear.
 */
using SolsaTec.Client.Authorization;
using SolsaTec.Data;
using SolsaTec.Shared;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.JSInterop;
using BIPermissions.Models;

namespace SolsaTec.Client.Shared.Navigation
{
    [Authorize]
    public class TrainingMenu : ComponentBase
    {
        [Inject]
        private IWebAssemblyHostEnvironment HostEnvironment { get; set; }

        [Inject]
        private IJSRuntime JsRuntime { get; set; }

        [Inject]
        private HttpClient Http { get; set; }

        [Inject]
        private IHttpFeatureFlagService FeatureManager { get; set; }

        [Inject]
        private AuthorizationHelper AuthHelper { get; set; }

        [Inject]
        private IClientConfigurationService Configuration { get; set; }

        private string _samlResponse = null;
        private bool _expandSubMenu = false;
        private bool _allowed = false;
        private bool _allowedInternalSso = false;
        private bool _showSso = false;

        protected override async Task OnInitializedAsync()
        {
           // Until this check completes _allowed is false, so the first render emits nothing and
           // the menu appears only after initialization.
           _allowed = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.ReadTrainingMaterials);

            // Only the first setting of this type is used; a missing setting yields null and
            // leaves _showSso false.
            var sso = Configuration.ClientConfiguration.ClientConfigurationSettings.FirstOrDefault(s => s.Type == ClientConfigurationSettingTypes.TrainingMaterialsAllowSso1Tenants);
            // This is a case-sensitive string comparison, so "True" or "1" do not enable it.
            if (sso?.Value == "true")
            {
                _showSso = true;
            }
            _allowedInternalSso = await FeatureManager.IsEnabledAsync("TrainingMaterialsPhase2Internal");

        }

        /// <summary>
        /// Calls the browser's window.open through JS interop with the "_blank" target, so the
        /// training page opens in a new tab and the current page stays put.
        /// </summary>
        private async void LaunchDocebo() {
            await JsRuntime.InvokeVoidAsync("open", "/docebo", "_blank");
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Users without the permission get no markup at all, not a disabled entry.
            if (!_allowed)
            {
                return;
            }

            builder.OpenComponent<NavLink>(0);
            builder.AddAttribute(1, "class", "nav-link");
            // The receiver is this component, so the toggle re-renders TrainingMenu automatically.
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _expandSubMenu = !_expandSubMenu; }));
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(4, "div");
                content.AddAttribute(5, "class", "row");

                content.OpenElement(6, "div");
                content.AddAttribute(7, "class", "col-3");
                content.OpenComponent<BBIcon>(8);
                content.AddAttribute(9, "class", "nav-icon");
                content.AddAttribute(10, "Icon", "training-icon");
                content.CloseComponent();
                content.CloseElement();

                // Emitted as raw HTML so the character entity in the label is shown as a symbol
                // rather than as literal text.
                content.AddMarkupContent(12, "<div class=\"pl-0 col-auto my-auto\"><span class=\"align-middle\">Accelerate&#8480; Training</span></div>");

                if (_expandSubMenu)
                {
                    content.OpenElement(13, "div");
                    content.AddAttribute(14, "class", "col-auto my-auto ml-auto");
                    content.OpenComponent<BBIcon>(15);
                    content.AddAttribute(16, "class", "category-icon");
                    content.AddAttribute(17, "Icon", "minus-icon");
                    content.CloseComponent();
                    content.CloseElement();
                }
                else
                {
                    content.OpenElement(18, "div");
                    content.AddAttribute(19, "class", "col-auto my-auto ml-auto");
                    content.OpenComponent<BBIcon>(20);
                    content.AddAttribute(21, "class", "category-icon");
                    content.AddAttribute(22, "Icon", "plus-icon");
                    content.CloseComponent();
                    content.CloseElement();
                }

                content.CloseElement();
            }));
            builder.CloseComponent();

            // When collapsed, rendering stops after the header; the submenu list and its items are
            // not built.
            if (!_expandSubMenu)
            {
                return;
            }

            builder.OpenElement(23, "ul");
            builder.AddAttribute(24, "class", "list-group list-group-flush");
            builder.AddAttribute(25, "slot", "nav-group-items");

            builder.OpenElement(26, "li");
            builder.AddAttribute(27, "class", "nav-item");
            builder.OpenComponent<NavLink>(28);
            builder.AddAttribute(29, "class", "nav-link");
            builder.AddAttribute(30, "href", "/accelerate/training_materials");
            builder.AddAttribute(31, "ChildContent", (RenderFragment)(link => link.AddContent(32, "Training Materials")));
            builder.CloseComponent();
            builder.CloseElement();

            // The configuration setting takes precedence: when it is on, the item appears
            // regardless of the feature flag or whether the client is internal.
            if (_showSso)
            {
                builder.OpenElement(33, "li");
                builder.AddAttribute(34, "class", "nav-item");
                builder.AddAttribute(35, "style", "padding-bottom: 0 !important;");
                builder.OpenComponent<ExternalNavLinkNoMargin>(36);
                builder.AddAttribute(37, "LinkText", "Start Your Training");
                builder.AddAttribute(38, "OnClickHandler", EventCallback.Factory.Create(this, LaunchDocebo));
                builder.CloseComponent();
                builder.CloseElement();
            }

            // The !_showSso test keeps the two identical Start Your Training items mutually
            // exclusive. For example, _showSso false with the flag on and an internal client gives
            // this item, while _showSso true gives the one above, and never both.
            if (_allowedInternalSso && !_showSso && Configuration.ClientConfiguration.IsInternal())
            {
                builder.OpenElement(39, "li");
                builder.AddAttribute(40, "class", "nav-item");
                builder.AddAttribute(41, "style", "padding-bottom: 0 !important;");
                builder.OpenComponent<ExternalNavLinkNoMargin>(42);
                builder.AddAttribute(43, "LinkText", "Start Your Training");
                builder.AddAttribute(44, "OnClickHandler", EventCallback.Factory.Create(this, LaunchDocebo));
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.CloseElement();
        }
    }
}
