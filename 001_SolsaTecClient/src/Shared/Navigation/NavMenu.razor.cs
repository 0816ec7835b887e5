/*
 * Decides once, when the component initializes, which permission-gated menus the navigation markup
 * shows. OnInitializedAsync runs four checks one after another and stores each result in a private
 * bool field that the markup reads. Each check asks the authorization helper about one permission
 * at a time and stops asking within a group once one is granted. The contracts check also needs a
 * feature flag to be enabled. Because the fields are set only during initialization, permission
 * changes later in the session show up only when a new component instance initializes.
 */
using SolsaTec.Client.Authorization;
using SolsaTec.Client.Shared.SSO;
using SolsaTec.Client.Shared.Navigation.FinancialServices;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Authorization;
using SolsaTec.Shared;
using BIPermissions.Models;
using System.Threading.Tasks;

namespace SolsaTec.Client.Shared.Navigation
{
    [Authorize]
    public partial class NavMenu : Microsoft.AspNetCore.Components.ComponentBase
    {
        [Microsoft.AspNetCore.Components.Inject] IHttpFeatureFlagService FeatureFlagsService { get; set; }
        [Microsoft.AspNetCore.Components.Inject] IAuthorizationHelper AuthHelper { get; set; }
        [Microsoft.AspNetCore.Components.Inject] IDemoSSO DemoSSO { get; set; }
        /// <summary>
        /// The markup reads the tenant configuration from this service to choose the logo layout
        /// and which menus apply to the tenant type.
        /// </summary>
        [Microsoft.AspNetCore.Components.Inject] private IClientConfigurationService ClientConfigurationService { get; set; }

        /// <summary>
        /// The markup binds this field two-way to the countdown component, so this text is only the
        /// initial title and the component can replace it.
        /// </summary>
        private string _marketCountdownTitle = "Countdown to Market Open/Close";

        /// <summary>
        /// These flags start false, so the gated menus stay hidden in any render that happens
        /// before the awaited checks finish, and appear once initialization completes.
        /// </summary>
        private bool _showFinancialsMenu;
        private bool _showReportsMenu;
        private bool _showContractsMenu;
        private bool _showImportantUpdates;

        protected override async Task OnInitializedAsync()
        {
            // Each check is awaited before the next one starts, so the total wait is the sum of
            // all the permission lookups. The order does not change any result.
            _showFinancialsMenu = await CheckFinancialsPermissions();
            _showReportsMenu = await CheckStatusReportsPermissions();
            _showImportantUpdates = await CheckImportantUpdatesPermissions();
            _showContractsMenu = await CheckContractsPermissions();
        }

        /// <summary>
        /// Any one of four permissions is enough. The checks short-circuit: a user with
        /// ViewPaidCases causes one call, and a user with only ViewExpenseReports causes all four.
        /// </summary>
        private async Task<bool> CheckFinancialsPermissions()
        {
            bool hasFinancialsPermissions = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.ViewPaidCases);

            if (!hasFinancialsPermissions)
            {
                hasFinancialsPermissions = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.ViewOrganisationProductionReports);
            }
            if (!hasFinancialsPermissions)
            {
                hasFinancialsPermissions = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.ViewCustomCommissionStatements);
            }
            if (!hasFinancialsPermissions)
            {
                hasFinancialsPermissions = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.ViewExpenseReports);
            }


            return hasFinancialsPermissions;
        }

        /// <summary>
        /// Returns true only when the flag is enabled and one of the contracting permissions is
        /// granted. The permission lookups run before the flag is read, so they happen even when
        /// the flag is off.
        /// </summary>
        private async Task<bool> CheckContractsPermissions()
        {
            bool hasContractStatusAccess = await CheckContractStatusPermissions();

            if (!await FeatureFlagsService.IsEnabledAsync("CT-65-Contracting-Menu"))
            {
                return false;
            }

            return hasContractStatusAccess;
        }

        /// <summary>
        /// Five groups of four permissions each, tried in the order own, organisation, internal,
        /// downline. Each group stops at its first grant, but every group is always evaluated. A
        /// user holding only ViewDownlineLifeStatus causes 20 calls and gets true, while a user
        /// holding the first permission of every group causes five calls.
        /// </summary>
        private async Task<bool> CheckStatusReportsPermissions()
        {
            bool hasContractStatusPermission = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.ViewContractStatus);

            if (!hasContractStatusPermission)
            {
                hasContractStatusPermission = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.ViewOrganisationContractStatus);
            }
            if (!hasContractStatusPermission)
            {
                hasContractStatusPermission = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.ViewInternalContractStatus);
            }
            if (!hasContractStatusPermission)
            {
                hasContractStatusPermission = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.ViewDownlineContractStatus);
            }

            bool hasAnnuityStatusPermission = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.ViewAnnuityStatus);

            if (!hasAnnuityStatusPermission)
            {
                hasAnnuityStatusPermission = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.ViewOrganisationAnnuityStatus);
            }
            if (!hasAnnuityStatusPermission)
            {
                hasAnnuityStatusPermission = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.ViewInternalAnnuityStatus);
            }
            if (!hasAnnuityStatusPermission)
            {
                hasAnnuityStatusPermission = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.ViewDownlineAnnuityStatus);
            }

            bool hasIssuedAnnuityPermission = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.ViewIssuedOpenAnnuityStatus);

            if (!hasIssuedAnnuityPermission)
            {
                hasIssuedAnnuityPermission = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.ViewOrganisationIssuedOpenAnnuityStatus);
            }
            if (!hasIssuedAnnuityPermission)
            {
                hasIssuedAnnuityPermission = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.ViewInternalIssuedOpenAnnuityStatus);
            }
            if (!hasIssuedAnnuityPermission)
            {
                hasIssuedAnnuityPermission = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.ViewDownlineIssuedOpenAnnuityStatus);
            }

            bool hasLifeStatusPermission = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.ViewLifeStatus);

            if (!hasLifeStatusPermission)
            {
                hasLifeStatusPermission = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.ViewOrganisationLifeStatus);
            }
            if (!hasLifeStatusPermission)
            {
                hasLifeStatusPermission = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.ViewInternalLifeStatus);
            }
            if (!hasLifeStatusPermission)
            {
                hasLifeStatusPermission = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.ViewDownlineLifeStatus);
            }

            // This variable covers only the IMO status group, even though its name suggests the
            // whole result.
            bool hasPermissionsForStatusReports = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.ViewImoStatus);

            if (!hasPermissionsForStatusReports)
            {
                hasPermissionsForStatusReports = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.ViewOrganisationImoStatus);
            }
            if (!hasPermissionsForStatusReports)
            {
                hasPermissionsForStatusReports = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.ViewInternalImoStatus);
            }
            if (!hasPermissionsForStatusReports)
            {
                hasPermissionsForStatusReports = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.ViewDownlineImoStatus);
            }

            // Access to any one group is enough to show the reports menu.
            return hasContractStatusPermission || hasAnnuityStatusPermission || 
                hasIssuedAnnuityPermission || hasLifeStatusPermission || hasPermissionsForStatusReports;
        }

        private async Task<bool> CheckImportantUpdatesPermissions()
        {
            // This sets the field directly as well as returning the value, and OnInitializedAsync
            // then assigns the same value again.
            _showImportantUpdates = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.UploadReleaseNotes);
            return _showImportantUpdates;
        }

        /// <summary>
        /// Despite its name, this checks the four contracting opportunity permissions (report,
        /// production report, deceased report, form) and stops at the first one granted.
        /// </summary>
        private async Task<bool> CheckContractStatusPermissions()
        {
            bool hasContractStatusPermission = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.ViewContractingOpportunityReport);

            if (!hasContractStatusPermission)
            {
                hasContractStatusPermission = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.ViewContractingOpportunityProductionReport);
            }
            if (!hasContractStatusPermission)
            {
                hasContractStatusPermission = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.ViewContractingOpportunityDeceasedReport);
            }
            if (!hasContractStatusPermission)
            {
                hasContractStatusPermission = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.ViewContractingOpportunityForm);
            }

            return hasContractStatusPermission;
        }
    }
}
