/*
 * Builds the collapsible Contracting navigation group from permissions, a feature flag and a
 * client setting, all resolved when the component initializes. OnInitializedAsync stores each
 * result in a boolean field, and BuildRenderTree only reads those fields, so a change in
 * permissions is not picked up by an existing instance. The header shows when the user has
 * contract status or training access. ToggleSubMenu expands a list holding the Contracts link, the
 * flag-gated Training Materials link and an optional Provide Feedback link that opens an external
 * form in a new window.
 */
using BIPermissions.Models;
using SolsaTec.Client.Authorization;
using SolsaTec.Shared;
using SolsaTec.Shared.Components.General;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace SolsaTec.Client.Shared.Navigation
{
    [Authorize]
    public class ContractsMenu : ComponentBase
    {
        [Inject] private IJSRuntime JsRuntime { get; set; }
        [Inject] private IHttpFeatureFlagService FeatureFlagsService { get; set; }
        [Inject] private AuthorizationHelper AuthHelper { get; set; }
        [Inject] private IClientConfigurationService Configuration { get; set; }

        /// <summary>
        /// False at start, so the submenu list is collapsed until the header is clicked.
        /// </summary>
        private bool _expandSubMenu;
        private bool _hasContractsMenuAccess;
        private bool _hasContractStatusAccess;
        private bool _hasProvideFeedbackLinkPermission;
        private bool _hasProvideFeedbackSetting;
        private bool _provideFeedbackEnabled;
        /// <summary>
        /// True only when the feature flag, the feedback permission and the client setting are all
        /// on.
        /// </summary>
        private bool _showFeedbackLink;
        private bool _hasContractTrainingAccess;

        protected override async Task OnInitializedAsync()
        {
            // The permission and flag calls run one after another, each awaited before the next
            // starts.
            _hasContractStatusAccess = await CheckContractStatusPermissions();
            _hasProvideFeedbackLinkPermission = await CheckProvideFeedbackPermissions();
            _provideFeedbackEnabled = await FeatureFlagsService.IsEnabledAsync("CT-357-Menu-Item-For-Provide-Feedback");

            // FirstOrDefault gives null when the client has no ShowFeedbackFormLink setting; the
            // null-conditional below turns that into false, which hides the link.
            var provideFeedbackSetting = Configuration.ClientConfiguration
                .Settings
                .FirstOrDefault(s => s.Type == SolsaTec.Data.ClientSettingType.ShowFeedbackFormLink);

            _hasContractsMenuAccess = _hasContractStatusAccess;
            _hasProvideFeedbackSetting = provideFeedbackSetting?.Enabled ?? false;

            // Example: flag on, permission on, setting missing gives true, true, false, so the
            // branch is skipped and _showFeedbackLink keeps its default of false.
            if (_provideFeedbackEnabled == true && _hasProvideFeedbackLinkPermission == true && _hasProvideFeedbackSetting == true)
            {
                _showFeedbackLink = true;
            }

            _hasContractTrainingAccess = await CheckContractTrainingPermissions();

            // Final value: either permission group is enough to show the header. This overwrites
            // the status-only value set earlier.
            _hasContractsMenuAccess = (_hasContractStatusAccess || _hasContractTrainingAccess);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Without access no header is drawn, so ToggleSubMenu can never run and _expandSubMenu
            // stays false, which also keeps the list below hidden.
            if (_hasContractsMenuAccess)
            {
                builder.OpenComponent<NavLink>(0);
                builder.AddAttribute(1, "class", "nav-link");
                builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleSubMenu));
                builder.AddAttribute(3, "ChildContent", (RenderFragment)(header =>
                {
                    header.OpenElement(4, "div");
                    header.AddAttribute(5, "class", "row");

                    header.OpenElement(6, "div");
                    header.AddAttribute(7, "class", "col-3");
                    header.OpenComponent<BBIcon>(8);
                    header.AddAttribute(9, "class", "nav-icon");
                    header.AddAttribute(10, "Icon", "contracting-icon");
                    header.CloseComponent();
                    header.CloseElement();

                    header.AddMarkupContent(11, "<div class=\"pl-0 col-auto my-auto\"><span class=\"align-middle\">Contracting</span></div>");

                    header.OpenElement(12, "div");
                    header.AddAttribute(13, "class", "col-auto my-auto ml-auto");
                    header.OpenComponent<BBIcon>(14);
                    header.AddAttribute(15, "class", "category-icon");
                    header.AddAttribute(16, "Icon", _expandSubMenu ? "minus-icon" : "plus-icon");
                    header.CloseComponent();
                    header.CloseElement();

                    header.CloseElement();
                }));
                builder.CloseComponent();
            }

            if (!_expandSubMenu)
            {
                return;
            }

            builder.OpenElement(20, "ul");
            builder.AddAttribute(21, "class", "list-group list-group-flush");
            builder.AddAttribute(22, "slot", "nav-group-items");

            // The Contracts link needs one of the four contract status permissions checked in
            // CheckContractStatusPermissions.
            if (_hasContractStatusAccess)
            {
                builder.OpenElement(23, "li");
                builder.AddAttribute(24, "class", "nav-item");
                builder.OpenComponent<NavLink>(25);
                builder.AddAttribute(26, "class", "nav-link");
                builder.AddAttribute(27, "href", "/contracting/contract-status-list");
                builder.AddAttribute(28, "ChildContent", (RenderFragment)(link => link.AddContent(29, "Contracts")));
                builder.CloseComponent();
                builder.CloseElement();
            }

            // FlagIsOn is the content handed to BusinessBuilderFeatureFlag for the CT-341 flag.
            // The fragment adds nothing when training access is missing, so the Training Materials
            // link needs both the flag and a training permission.
            builder.OpenComponent<BusinessBuilderFeatureFlag>(30);
            builder.AddAttribute(31, "RequiredFlag", "CT-341-contracting-training-page");
            builder.AddAttribute(32, "OnFeatureFlagInitialized", EventCallback.Factory.Create<bool>(this, FeatureFlagInitialized));
            builder.AddAttribute(33, "FlagIsOn", (RenderFragment)(flagContent =>
            {
                if (!_hasContractTrainingAccess)
                {
                    return;
                }

                flagContent.OpenElement(34, "li");
                flagContent.AddAttribute(35, "class", "nav-item");
                flagContent.OpenComponent<NavLink>(36);
                flagContent.AddAttribute(37, "class", "nav-link");
                flagContent.AddAttribute(38, "href", "/contracting/contracting-training");
                flagContent.AddAttribute(39, "ChildContent", (RenderFragment)(link => link.AddContent(40, "Training Materials")));
                flagContent.CloseComponent();
                flagContent.CloseElement();
            }));
            builder.CloseComponent();

            // Shown only when _showFeedbackLink was set during initialization.
            if (_showFeedbackLink)
            {
                builder.OpenElement(41, "li");
                builder.AddAttribute(42, "class", "nav-item");
                builder.OpenComponent<ExternalNavLinkNoMargin>(43);
                builder.AddAttribute(44, "LinkText", "Provide Feedback");
                // A click runs LaunchMonday, which asks the browser to open the feedback form
                // through the JavaScript open function with the _blank target, so it opens in a
                // new window.
                builder.AddAttribute(45, "OnClickHandler", EventCallback.Factory.Create(this, LaunchMonday));
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        private void ToggleSubMenu()
        {
            _expandSubMenu = !_expandSubMenu;
        }

        private async Task FeatureFlagInitialized(bool enabled)
        {

        }

        /// <summary>
        /// Checks four permissions as a short-circuiting OR: each ternary passes a true result
        /// along and queries the next permission only while all earlier ones were false. Example:
        /// for a user with only VIEW, two calls are made (VIEWEDIT false, VIEW true), the
        /// COMBINESTATUS and MONTHLYUPDATE checks are skipped, and the method returns true.
        /// </summary>
        private async Task<bool> CheckContractStatusPermissions()
        {
            var hasSummaryViewEditPermission = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.BB_CONTRACTSTATUS_VIEWEDIT);
            var hasSummaryViewPermission = hasSummaryViewEditPermission ? hasSummaryViewEditPermission : await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.BB_CONTRACTSTATUS_VIEW);
            var hasStatusViewPermission = hasSummaryViewPermission ? hasSummaryViewPermission : await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.BB_CONTRACTSTATUS_COMBINESTATUS);
            var hasMonthlyUpdatePermission = hasStatusViewPermission ? hasStatusViewPermission : await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.BB_CONTRACTSTATUS_MONTHLYUPDATE);

            return hasMonthlyUpdatePermission;
        }

        /// <summary>
        /// Uses the same short-circuit pattern over the two training permissions: TRAININGDOCS is
        /// queried only when TRAININGVIDEO is false.
        /// </summary>
        private async Task<bool> CheckContractTrainingPermissions()
        {
            var hasTrainingVideoPermission = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.BB_CONTRACTTRAINING_TRAININGVIDEO);
            var hasTrainingDocsPermission = hasTrainingVideoPermission ? hasTrainingVideoPermission : await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.BB_CONTRACTTRAINING_TRAININGDOCS);

            return hasTrainingDocsPermission;
        }

        /// <summary>
        /// A single permission check. Its result feeds _showFeedbackLink together with the feature
        /// flag and the client setting.
        /// </summary>
        private async Task<bool> CheckProvideFeedbackPermissions()
        {
            return await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.BB_CONTRACTSTATUS_PROVIDEFEEDBACK);
        }

        private async void LaunchMonday()
        {
            await JsRuntime.InvokeVoidAsync("open", "https://forms.example/contract-feedback", "_blank");
        }
    }
}
