/*
 * Builds the rows and tenant list for a user-management grid. FetchGridData joins all users with
 * the active tenants, turning each user into one row per tenant membership, labelled with a tenant
 * name and a role summary from GetRoleDisplay. It then trims the returned tenants to those the
 * rows use or that have a host.
 */
using SolsaTec.Client.Services.Interfaces;
using SolsaTec.Services;

namespace SolsaTec.Client.Services
{
    public class GlobalUserManagementService : IGlobalUserManagementService
    {
        /// <summary>
        /// Shared placeholder membership, so a user with a null or empty Tenants list still yields
        /// one row; it is only read, so one static instance serves every call.
        /// </summary>
        private static readonly BIApiGateway.DTO.UserManagement.UserTenantDto _emptyTenant = new BIApiGateway.DTO.UserManagement.UserTenantDto();

        private readonly IGlobalUserManagementClient _globalUserService;
        private readonly ITenantService _tenantsService;
        private readonly ILogger<GlobalUserManagementService> _logger;

        public GlobalUserManagementService(IGlobalUserManagementClient globalUserService, ITenantService tenantsService, ILogger<GlobalUserManagementService> logger)
        {
            _globalUserService = globalUserService;
            _tenantsService = tenantsService;
            _logger = logger;
        }
        public async Task<GridDataResult> FetchGridData()
        {
            var users = await _globalUserService.ListAllUsers();

            var tenants = (await _tenantsService.ListAll(activeOnly: true)).ToList();

            // One row per user and tenant pair. A user in two tenants gives two rows, and a user
            // with none gives one row built from _emptyTenant.
            var rows = users.SelectMany(srcUser => 
                            (srcUser.Tenants ?? new())
                            .DefaultIfEmpty(_emptyTenant)
                            .Select(userTenant =>
                            {
                                // Runs once per row, so a user with associates in three tenants is
                                // logged three times.
                                if(srcUser.Associates?.Any() == true)
                                {
                                    _logger.LogInformation("{username} has {assocCount} associates", srcUser.UserName, srcUser.Associates.Count);
                                }

                                // Null name parts concatenate as empty text, so "Smith" with a
                                // null first name gives "Smith, ". WholesalerName falls back to
                                // the raw TenantId when no active tenant matches.
                                return new RowData()
                                {
                                    UserId = srcUser.UserId,
                                    ContactId = srcUser.ContactId,
                                    Username = srcUser.UserName,
                                    Email = srcUser.PrimaryEmail,
                                    Name = srcUser.LastName?.Trim() + ", " + srcUser.FirstName?.Trim(),
                                    BBLastLogin = srcUser.BBLastLogin,
                                    TermsAccepted = userTenant.TermsAccepted,
                                    IsBbUser = userTenant.IsUserOnTenant,
                                    TenantId = userTenant.TenantId,
                                    AssociateOf = srcUser.AssociateOf,
                                    Associates = srcUser.Associates,
                                    Role = GetRoleDisplay(userTenant),
                                    WholesalerName = tenants.Where(t => t.Id == userTenant.TenantId).Select(c => c.Name).FirstOrDefault() ?? userTenant.TenantId
                                };
                            })).ToList();

            // Keeps tenants used by at least one row, plus any with a non-empty Host.
            var referencedTenants = rows.Select(x => x.TenantId).ToHashSet();
            tenants = tenants.Where(t => referencedTenants.Contains(t.Id) || !string.IsNullOrEmpty(t.Host)).ToList();

            return new GridDataResult(rows, tenants);
        }
        /// <summary>
        /// Returns null when the membership or its BBRoles is null or empty, the role's text for
        /// exactly one role, and "(Multiple)" once a second role is seen. For example, [Admin]
        /// gives "Admin" and [Admin, Viewer] gives "(Multiple)".
        /// </summary>
        private static string? GetRoleDisplay(BIApiGateway.DTO.UserManagement.UserTenantDto userTenant)
        {
            var enumerator = userTenant?.BBRoles?.ToArray().GetEnumerator();
            if (enumerator == null)
            {
                return null;
            }

            string? roleDisplay = null;
            while (enumerator.MoveNext())
            {
                if (roleDisplay == null)
                {
                    roleDisplay = enumerator.Current?.ToString();
                }
                else
                {
                    roleDisplay = "(Multiple)";
                    break;
                }
            }

            return roleDisplay;
        }
    }
}
