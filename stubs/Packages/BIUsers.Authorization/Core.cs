// Stands in for BIUsers.Authorization.Core: the options of the effective-permissions API and the service that answers
// permission and role questions about the signed-in user.
using BIPermissions.Models;

namespace BIUsers.Authorization.Core
{
    public class BIUserAuthorizationApiOptions
    {
        public Uri EffectiveAuthorizationDetailsEndpoint { get; set; }
        public bool EnableCaching { get; set; }
        public int CacheEntryExpirationSeconds { get; set; }

        internal List<Type> HttpMessageHandlerTypes { get; } = new();
        internal string TenantId { get; set; }

        public void UseHttpMessageHandler<THandler>() where THandler : DelegatingHandler => HttpMessageHandlerTypes.Add(typeof(THandler));
    }

    public interface IBIUserAuthorizationService
    {
        Task<bool> HasPermissionAsync(PermissionType permission);
        Task<bool> HasAnyPermissionAsync(IEnumerable<PermissionType> permissions);
        Task<bool> IsInApplicationRoleAsync(string role);
        Task<bool> IsInOrganizationRoleAsync(string role);
    }
}

namespace BIUsers.Authorization.Core.Jobs.JobsInfo
{
    // Imported by SchwabEnrollment; nothing in it is used.
    internal static class NamespaceAnchor { }
}
