/*
 * Builds user-administration grid rows by joining users from the user-management client with
 * tenants from the tenant service. Each user yields one row per tenant membership, or a single row
 * with default tenant fields when there are none. The returned tenant list keeps only tenants that
 * a row references or that have a host set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using BIApiGateway.DTO;
using BIApiGateway.DTO.UserManagement;
using BusinessBuilder.Shared.Dto;
using Microsoft.Extensions.Logging;

namespace SolsaTec.Services
{
    public class GlobalUserManagementService : IGlobalUserManagementService
    {
        private readonly IGlobalUserManagementClient _globalUserService;
        private readonly ITenantService _tenantsService;
        private readonly ILogger<GlobalUserManagementService> _logger;
        /// <summary>
        /// Shared placeholder for users with no tenants, so their rows carry default tenant values.
        /// </summary>
        private static readonly UserTenantDto _emptyTenant = new UserTenantDto();

        public GlobalUserManagementService(IGlobalUserManagementClient globalUserService,ITenantService tenantsService, ILogger<GlobalUserManagementService> logger)
        {
            _globalUserService = globalUserService;
            _tenantsService = tenantsService;
            _logger = logger;
        }

        public async Task<GridDataResult> FetchGridData()
        {
            var users = await _globalUserService.ListAllUsers();
            List<RowData> rows;
            var tenantEntities = await _tenantsService.ListAll(true);
            var tenants = tenantEntities.ToList();

            // A null Tenants collection counts as empty, and DefaultIfEmpty turns an empty
            // collection into the single placeholder, so no user is dropped.
            rows = users.SelectMany(srcUser => (srcUser.Tenants ?? new List<UserTenantDto>()).DefaultIfEmpty(_emptyTenant).Select(userTenant =>
            {
                if (srcUser.Associates?.Any() == true)
                {
                    _logger.LogInformation("{username} has {assocCount} associates", srcUser.UserName, srcUser.Associates.Count);
                }

                // WholesalerName falls back to the raw TenantId when no tenant matches; Name joins
                // the trimmed last and first names and gives ", " when both are null.
                return new RowData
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

            // Placeholder rows add their default TenantId to this set too.
            var referencedTenants = rows.Select(x => x.TenantId).ToHashSet();
            tenants = tenants.Where(t => referencedTenants.Contains(t.Id) || !string.IsNullOrEmpty(t.Host)).ToList();
            return new GridDataResult(rows, tenants);
        }

        /// <summary>
        /// Returns the single role's text, "(Multiple)" for two or more roles, and null when the
        /// user-tenant, its roles or the list are absent or empty; e.g. [Admin] gives Admin.
        /// </summary>
        private static string GetRoleDisplay(UserTenantDto userTenant)
        {
            // If multiple roles exist for a tenant, use this as the display value
            //get the "first" item in the roles list
            var enumerator = userTenant?.BBRoles?.ToArray().GetEnumerator();
            if (enumerator is null) return null;

            var roleName = default(string);

            while(enumerator.MoveNext())
            {
                // A null first role leaves roleName null, so the next role is treated as the
                // first.
                if (roleName is null)
                    roleName = enumerator.Current?.ToString();
                else
                {
                    roleName = "(Multiple)";
                    break;
                }
            }

            return roleName;
        }
    }
}
