// Stands in for BIUsers.Authorization.Blazor: registration of the authorization service and BIAuthorizeView, which shows
// its content only to a signed-in user who holds the required permission and any of the listed roles.
using System.Security.Claims;
using BIPermissions.Models;
using BIUsers.Authorization.Blazor.Implementations;
using BIUsers.Authorization.Core;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.DependencyInjection;

namespace BIUsers.Authorization.Blazor
{
    public static class BIBlazorAuthorizationServiceCollectionExtensions
    {
        public static BIBlazorAuthorizationBuilder AddBIBlazorAuthorization(this IServiceCollection services,
            Action<BIUserAuthorizationApiOptions> configure)
        {
            var options = new BIUserAuthorizationApiOptions();
            configure(options);
            services.AddSingleton(options);
            var httpClient = services.AddHttpClient(BIUserAuthorizationService.HttpClientName);
            foreach (var handlerType in options.HttpMessageHandlerTypes)
                httpClient.AddHttpMessageHandler(sp => (DelegatingHandler)sp.GetRequiredService(handlerType));
            services.AddScoped<IBIUserAuthorizationService, BIUserAuthorizationService>();
            return new BIBlazorAuthorizationBuilder(services, options);
        }
    }

    public class BIBlazorAuthorizationBuilder(IServiceCollection services, BIUserAuthorizationApiOptions options)
    {
        // Permissions are read for this one tenant.
        public IServiceCollection WithStaticTenantProvider(string tenantId)
        {
            options.TenantId = tenantId;
            return services;
        }
    }

    public class BIAuthorizeView : ComponentBase
    {
        [CascadingParameter] private Task<AuthenticationState> AuthenticationState { get; set; }

        [Inject] private IBIUserAuthorizationService AuthorizationService { get; set; }

        [Parameter] public PermissionType? RequiredPermission { get; set; }

        // Comma-separated; any one of them is enough.
        [Parameter] public string ApplicationRoles { get; set; }

        // Comma-separated; any one of them is enough.
        [Parameter] public string OrganizationRoles { get; set; }

        [Parameter] public RenderFragment<AuthenticationState> ChildContent { get; set; }

        [Parameter] public RenderFragment<AuthenticationState> Authorized { get; set; }

        [Parameter] public RenderFragment<AuthenticationState> NotAuthorized { get; set; }

        [Parameter] public RenderFragment Authorizing { get; set; }

        private AuthenticationState _state;
        private bool? _isAuthorized;

        protected override async Task OnParametersSetAsync()
        {
            // A re-check keeps showing the last answer, so that what it wraps is not rebuilt.
            _state = AuthenticationState == null ? new AuthenticationState(new ClaimsPrincipal()) : await AuthenticationState;
            _isAuthorized = _state.User.Identity?.IsAuthenticated == true
                && (RequiredPermission == null || await AuthorizationService.HasPermissionAsync(RequiredPermission.Value))
                && await HasAnyAsync(ApplicationRoles, AuthorizationService.IsInApplicationRoleAsync)
                && await HasAnyAsync(OrganizationRoles, AuthorizationService.IsInOrganizationRoleAsync);
        }

        private static async Task<bool> HasAnyAsync(string roles, Func<string, Task<bool>> isInRole)
        {
            if (string.IsNullOrWhiteSpace(roles))
                return true;
            foreach (var role in roles.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
                if (await isInRole(role))
                    return true;
            return false;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (_isAuthorized == null)
                builder.AddContent(0, Authorizing);
            else if (_isAuthorized == true)
                builder.AddContent(1, (Authorized ?? ChildContent)?.Invoke(_state));
            else
                builder.AddContent(2, NotAuthorized?.Invoke(_state));
        }
    }
}

namespace BIUsers.Authorization.Blazor.Extensions
{
    // Imported by some pages; nothing in it is used.
    internal static class NamespaceAnchor { }
}

namespace BIUsers.Authorization.Blazor.Web
{
    // Imported by two menus; nothing in it is used.
    internal static class NamespaceAnchor { }
}
