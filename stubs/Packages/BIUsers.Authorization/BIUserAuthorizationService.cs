// Stands in for BIUsers.Authorization.Blazor's implementation of IBIUserAuthorizationService: reads the caller's
// effective permissions from the permissions API and answers from the entry of the configured tenant.
using System.Net.Http.Json;
using BIPermissions.Models;
using BIUsers.Authorization.Core;
using Microsoft.AspNetCore.Components.Authorization;

namespace BIUsers.Authorization.Blazor.Implementations
{
    public class BIUserAuthorizationService(IHttpClientFactory httpClientFactory, BIUserAuthorizationApiOptions options,
        AuthenticationStateProvider authenticationStateProvider = null) : IBIUserAuthorizationService
    {
        internal const string HttpClientName = "BIUsers.Authorization";

        private Task<TenantDetails> _cached;
        private DateTime _cachedUntil;

        public async Task<bool> HasPermissionAsync(PermissionType permission) =>
            (await GetTenantAsync())?.Permissions?.Contains(permission.ToString(), StringComparer.OrdinalIgnoreCase) == true;

        public async Task<bool> HasAnyPermissionAsync(IEnumerable<PermissionType> permissions)
        {
            var granted = (await GetTenantAsync())?.Permissions;
            return granted != null && permissions.Any(p => granted.Contains(p.ToString(), StringComparer.OrdinalIgnoreCase));
        }

        public async Task<bool> IsInApplicationRoleAsync(string role) =>
            (await GetTenantAsync())?.ApplicationRoles?.Contains(role, StringComparer.OrdinalIgnoreCase) == true;

        public async Task<bool> IsInOrganizationRoleAsync(string role) =>
            (await GetTenantAsync())?.OrganizationRoles?.Contains(role, StringComparer.OrdinalIgnoreCase) == true;

        private Task<TenantDetails> GetTenantAsync()
        {
            if (_cached != null && (!_cached.IsCompleted || DateTime.UtcNow < _cachedUntil))
                return _cached;
            var load = LoadAsync();
            if (options.EnableCaching)
                _cached = load;
            return load;
        }

        // Null (every answer false) when no one is signed in or the call fails; only a good answer is cached.
        private async Task<TenantDetails> LoadAsync()
        {
            _cachedUntil = DateTime.MaxValue;
            try
            {
                if (authenticationStateProvider != null
                    && (await authenticationStateProvider.GetAuthenticationStateAsync()).User.Identity?.IsAuthenticated != true)
                    return Uncached();

                var uri = options.EffectiveAuthorizationDetailsEndpoint.ToString();
                if (!string.IsNullOrEmpty(options.TenantId))
                    uri += (uri.Contains('?') ? "&" : "?") + "tenantId=" + Uri.EscapeDataString(options.TenantId);
                var details = await httpClientFactory.CreateClient(HttpClientName).GetFromJsonAsync<AuthorizationDetails>(uri);
                var tenant = details?.Tenants?.FirstOrDefault(t =>
                    string.IsNullOrEmpty(options.TenantId) || string.Equals(t.TenantId, options.TenantId, StringComparison.OrdinalIgnoreCase));
                _cachedUntil = DateTime.UtcNow.AddSeconds(options.CacheEntryExpirationSeconds);
                return tenant;
            }
            catch (Exception)
            {
                return Uncached();
            }
        }

        private TenantDetails Uncached()
        {
            _cachedUntil = DateTime.MinValue;
            return null;
        }

        private sealed class AuthorizationDetails
        {
            public List<TenantDetails> Tenants { get; set; }
        }

        private sealed class TenantDetails
        {
            public string TenantId { get; set; }
            public List<string> Permissions { get; set; }
            public List<string> ApplicationRoles { get; set; }
            public List<string> OrganizationRoles { get; set; }
        }
    }
}
