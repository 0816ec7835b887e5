/*
 * Builds the CRM section of the left navigation as an expandable menu of external links.
 * OnInitializedAsync awaits the cascaded authentication state, takes the user's id from its
 * principal and asks the roles service whether the user is an IAS advisor. Only in that case does
 * an extra link appear at the top of the list. The other four links are shown regardless of role.
 */
using System.Security.Claims;
using System.Threading.Tasks;
using SolsaTec.Client.Extensions;
using SolsaTec.Client.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;

namespace SolsaTec.Client.Shared.Navigation.FinancialServices
{
    /// <summary>
    /// Left Nav shortcut contents for CRM Links
    /// </summary>
    [Authorize]
    public class CrmLinksMenu : ComponentBase
    {
        [CascadingParameter] public Task<AuthenticationState> AuthenticationState { get; set; }
        [Inject] private IRolesService RolesService { get; set; }
        
        /// <summary>
        /// Defaults to false. The role-only link is therefore absent from the first render and
        /// appears on the re-render Blazor performs once OnInitializedAsync completes.
        /// </summary>
        private bool _isInIasAdvisorRole;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ExpandableMenu>(0);
            builder.AddAttribute(1, "Label", "CRM");
            builder.AddAttribute(2, "Icon", "iw-crm-tools-icon");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
            {
                if (_isInIasAdvisorRole)
                {
                    content.OpenComponent<ExternalNavLink>(4);
                    content.AddAttribute(5, "LinkText", "Salentica");
                    content.AddAttribute(6, "LinkUrl", "https://crm-tenant.example/");
                    content.CloseComponent();
                }

                content.OpenComponent<ExternalNavLink>(7);
                content.AddAttribute(8, "LinkText", "Salesforce");
                content.AddAttribute(9, "LinkUrl", "https://www.salesforce.com/");
                content.CloseComponent();

                // Sequence numbers skip values between links. The gaps are harmless because Blazor
                // only needs each number to stay fixed and increasing in source order for diffing.
                content.OpenComponent<ExternalNavLink>(11);
                content.AddAttribute(12, "LinkText", "RedTail");
                content.AddAttribute(13, "LinkUrl", "https://corporate.redtailtechnology.com/crm/");
                content.CloseComponent();

                content.OpenComponent<ExternalNavLink>(15);
                content.AddAttribute(16, "LinkText", "Wealthbox");
                content.AddAttribute(17, "LinkUrl", "https://www.wealthbox.com/");
                content.CloseComponent();

                content.OpenComponent<ExternalNavLink>(19);
                content.AddAttribute(20, "LinkText", "Keap");
                content.AddAttribute(21, "LinkUrl", "https://keap.com/");
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }
        
        protected override async Task OnInitializedAsync()
        {
            // Relies on an ancestor cascading a Task<AuthenticationState>. Without one, the
            // parameter is null and this await throws.
            var authState = await AuthenticationState;
            var user = authState.User;
            _isInIasAdvisorRole = await RolesService.IsUserInIasAdvisorRoleAsync(user.GetUserId());
        } 
    }
}
