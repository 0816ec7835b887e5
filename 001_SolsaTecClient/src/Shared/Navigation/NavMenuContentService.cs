/*
 * Picks icon class names for navigation items from the client configuration. GARVOLIN clients get
 * the iw-prefixed variants; all other clients get the default icon name, or no extra class at all.
 */
using SolsaTec.Shared.Services;

namespace SolsaTec.Client.Shared.Navigation
{
    public class NavMenuContentService : INavMenuContentService
    {
        public const string IwIconClassName = "iw-icon";
        private readonly IClientConfigurationService _clientConfigurationService;

        public NavMenuContentService(IClientConfigurationService clientConfigurationService)
        {
            _clientConfigurationService = clientConfigurationService;
        }

        public string GetIconClassNames()
        {
            var isGarvolin = _clientConfigurationService.ClientConfiguration.IsGARVOLIN();

            // Returns string.Empty for clients that are not GARVOLIN, and ExternalNavLinkBase
            // treats that as no icon class.
            return !isGarvolin ? string.Empty : IwIconClassName;
        }

        public string GetUserManagementIconName()
        {
            var isGarvolin = _clientConfigurationService.ClientConfiguration.IsGARVOLIN();

            return !isGarvolin ? "user-management-icon" : "iw-user-management-icon";
        }
    }
}
