// Stands in for the BlazorApplicationInsights package: no Application Insights here, so the component renders nothing
// and the registration adds nothing.
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace BlazorApplicationInsights
{
    public class ApplicationInsightsComponent : ComponentBase
    {
    }

    public static class ApplicationInsightsServiceCollectionExtensions
    {
        public static IServiceCollection AddBlazorApplicationInsights(this IServiceCollection services, bool addWasmLogger, bool enableAutoRouteTracking) => services;
    }
}

namespace BlazorApplicationInsights.Interfaces
{
    // The namespace is imported by _Imports.razor; nothing in it is used.
    internal static class NamespaceAnchor { }
}
