/*
 * Shows one AlertSummaryItem for each live custodian the current user has an SSO account with,
 * after a style block that tints tooltips with the configured accent color. At initialization it
 * loads the user, refreshes partner status, and keeps only the SSO IDs the partner status cache
 * reports as live. It then drops Pershing when the user's Pershing SSO username has no rep codes.
 * Nothing renders until this filtering has finished.
 */
using BrokersFinancialApiGateway.DTO;
using SolsaTec.Client.Services;
using SolsaTec.Client.Shared.User;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SolsaTec.Shared.Services;

namespace SolsaTec.Client.Shared.AldaLor.Pages
{
    [Authorize]
    public class AlertSummaryComponent : ComponentBase
    {
        [Inject] private IClientConfigurationService ClientConfigurationService { get; set; }
        [Inject] private IGarvolinGateway GarvolinGateway { get; set; }
        [Inject] PartnerStatusCache PartnerStatusCache { get; set; }
        [Inject] private IUserProvider UserProvider { get; set; }
        [Inject] private IBIFSUserService UserService { get; set; }

        private List<string> _companies = new List<string>();
        private int _ssoCount;
        private bool _visible;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (_visible)
            {
                builder.OpenElement(0, "style");
                builder.AddMarkupContent(1, "\n    .alertsummaryinlinetooltip .k-tooltip {\n        background-color: ");
                // The accent color is written as text inside the style element, between the fixed
                // CSS fragments, so it becomes the tooltip background value.
                builder.AddContent(2, ClientConfigurationService.ClientConfiguration.AccentColor);
                builder.AddMarkupContent(3, ";\n        font-size: 1rem;\n        border-radius: 5px;\n    }\n");
                builder.CloseElement();

                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "row no-gutters");
                foreach (var company in _companies)
                {
                    builder.OpenComponent<AlertSummaryItem>(6);
                    builder.AddAttribute(7, "Company", company);
                    builder.CloseComponent();
                }
                builder.CloseElement();
            }
        }

        /// <inheritdoc />
        protected override async Task OnInitializedAsync()
        {
            var account = await UserProvider.GetCurrentUser();

            await GarvolinGateway.PartnerStatus();
            // This runs after the awaited PartnerStatus call, so each SSO ID is checked against
            // the refreshed cache.
            _companies = account.SsoAccounts.SsoIds.Where(id => { return PartnerStatusCache.isLive(id); }).ToList();

            //Check usernames for Pershing to make sure they have a valid Rep Code if not remove Pershing
            var usernames = await UserService.GetSSOUsernamesAsync(account.UserId.ToString());
            // The SSO type is matched case-insensitively through ToUpper, and only the first
            // Pershing entry is checked.
            var username = usernames.FirstOrDefault(u => u.SSOType.ToUpper() == "PERSHING");

            // Null RepCodes counts as empty. For example, RepCodes of null or [] removes Pershing,
            // while a single code keeps it.
            if (username != null && !(username.RepCodes?.Any() ?? false))
            {
                // List.Remove drops the first entry equal to SSOType's exact text and does nothing
                // if there is none.
                _companies.Remove(username.SSOType);
            }

            // Set only after filtering, so the list never appears before the Pershing check is
            // done.
            _visible = true;

            StateHasChanged();
        }
    }
}
