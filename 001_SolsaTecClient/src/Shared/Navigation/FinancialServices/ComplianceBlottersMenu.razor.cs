/*
 * Builds the Compliance section of the left navigation. It is an expandable menu holding an SSO
 * link and, unless the current user is excluded, a link that opens the Form CRS delivery request
 * dialog. OnInitializedAsync decides the exclusion by checking a feature flag and then the user's
 * IAS advisor role. It stores the answer in _isFormCrsRequestDisabled, which BuildRenderTree reads
 * on every render. Clicking the dialog link shows a MudBlazor dialog hosting the
 * FormCrsDeliveryRequest component.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using SolsaTec.Client.Pages.Compliance;
using SolsaTec.Client.Services;
using SolsaTec.Client.Shared.AldaLor;
using SolsaTec.Client.Shared.User;
using SolsaTec.Shared;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Authorization;
using MudBlazor;
using IDialogService = MudBlazor.IDialogService;

namespace SolsaTec.Client.Shared.Navigation.FinancialServices
{
    [Authorize]
    public class ComplianceBlottersMenu : ComponentBase
    {
        /// <summary>
        /// Serves as both the link text and the dialog title. The same identifier also names the
        /// dialog component type, which is what the generic argument in
        /// OnClickFormCrsDeliveryRequest resolves to.
        /// </summary>
        private const string FormCrsDeliveryRequest = "Form CRS Delivery Request";

        [Inject] private GentechConfig GentechConfig { get; set; }

        [Inject] private IHttpFeatureFlagService FeatureFlagService { get; set; }

        [Inject] private IRolesService RolesService { get; set; }

        [Inject] private IDialogService DialogService { get; set; }

        [Inject] private NavigationManager NavigationManager { get; set; }

        [Inject] private IUserProvider UserProvider { get; set; }

        private bool _hasGentechSsoAccount;
        /// <summary>
        /// Stays false until initialization finishes. So the Form CRS link is drawn on the first
        /// render and is removed only after the role check returns true.
        /// </summary>
        private bool _isFormCrsRequestDisabled;
        private ElementReference _formElementReference;
        private bool _isLoading;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ExpandableMenu>(0);
            builder.AddAttribute(1, "Label", "Compliance");
            builder.AddAttribute(2, "Icon", "iw-compliance-blotters-icon");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<NavMenuSsoLink>(4);
                content.AddAttribute(5, "LinkText", "Compliance Blotters");
                content.AddAttribute(6, "SsoType", BIFSSSOType.Gentech);
                content.AddAttribute(7, "FallbackUrl", GentechConfig.LoginUrl);
                content.CloseComponent();

                if (!_isFormCrsRequestDisabled)
                {
                    content.OpenComponent<InternalNavLink>(8);
                    content.AddAttribute(9, "LinkText", FormCrsDeliveryRequest);
                    content.AddAttribute(10, "OnClickHandler", EventCallback.Factory.Create(this, OnClickFormCrsDeliveryRequest));
                    content.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }

        protected override async Task OnInitializedAsync()
        {
            var user = await UserProvider.GetCurrentUser();
            var featureFlag = await FeatureFlagService.IsEnabledAsync("GARVOLIN-416-Disallow-CRS-for-IASAdvisor");

            // With the flag off, the field keeps its default of false and every user sees the
            // link. The role lookup runs only when the flag is on.
            if (featureFlag)
            {
                var isInIasAdvisorRole = await RolesService.IsUserInIasAdvisorRoleAsync(user.UserId.ToString());
                _isFormCrsRequestDisabled = isInIasAdvisorRole;
            }
        }

        private void OnClickFormCrsDeliveryRequest()
        {
            var dialogOptions = new DialogOptions()
            {
                MaxWidth = MaxWidth.Small,
                CloseButton = true
            };

            // The dialog reference returned by Show is not kept or awaited, so nothing here reacts
            // to how the dialog closes.
            DialogService.Show<FormCrsDeliveryRequest>(FormCrsDeliveryRequest, dialogOptions);
        }
    }
}
