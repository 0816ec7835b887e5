// Test harness: the stand-in server hosted in-process, and a bUnit context whose services are registered the way
// Program.cs registers them (its own ConfigureServices and ConfigureBI run through reflection), with every HttpClient
// talking to that server as the signed-in user.
using System.Net.Http.Json;
using System.Reflection;
using System.Runtime.CompilerServices;
using BIUsers.Authorization.Blazor;
using Blazored.LocalStorage;
using Blazored.Toast;
using Bunit;
using FluentValidation;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.Mvc.Testing.Handlers;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Http;
using Microsoft.FeatureManagement;
using MudBlazor.Services;
using SolsaTec.Client;
using SolsaTec.Client.Authorization;
using SolsaTec.Client.Shared.AldaLor;
using SolsaTec.Client.Services.Interfaces;
using SolsaTec.Shared.Services;

namespace SolsaTec.Tests;

public class StandInServer : WebApplicationFactory<global::Program>
{
    private readonly Dictionary<string, string> _settings;

    public StandInServer(Dictionary<string, string> settings) => _settings = settings;

    protected override void ConfigureWebHost(Microsoft.AspNetCore.Hosting.IWebHostBuilder builder)
    {
        foreach (var (key, value) in _settings)
            builder.UseSetting(key, value);
    }
}

/// <summary>What Program.Main registers itself, line by line as it does.</summary>
internal static class ProgramRegistrations
{
    public static void Add(IServiceCollection services, IConfiguration configuration, IClientConfigurationService clientConfiguration)
    {
        foreach (var (section, type) in new (string, Type)[] { ("iPipeline", typeof(SolsaTec.Client.Shared.SSO.IPipelineConfig)),
                     ("Winflex", typeof(SolsaTec.Client.Shared.SSO.WinflexConfig)), ("DemoConfig", typeof(SolsaTec.Client.Shared.Demo.DemoConfig)),
                     ("FirelightConfig", typeof(SolsaTec.Client.Shared.SSO.FirelightConfig)), ("DocupaceConfig", typeof(DocupaceConfig)),
                     ("GentechConfig", typeof(GentechConfig)) })
            services.AddSingleton(type, configuration.GetSection(section).Get(type) ?? Activator.CreateInstance(type));
        services.AddFeatureManagement();
        services.AddValidatorsFromAssemblyContaining<SolsaTec.Shared.Models.ContractingModels.UploadRequiredDocumentModelValidator>();
        var main = typeof(SolsaTec.Client.Program).Assembly;
        foreach (var (service, implementation, lifetime) in new (string, string, ServiceLifetime)[]
                 {
                     ("SolsaTec.Client.Shared.SSO.IPipelineSSO", null, ServiceLifetime.Scoped),
                     ("SolsaTec.Client.Shared.SSO.FirelightSso", null, ServiceLifetime.Scoped),
                     ("SolsaTec.Client.Shared.SSO.WinflexSSO", null, ServiceLifetime.Scoped),
                     ("SolsaTec.Client.Shared.SSO.EnsightSSO", null, ServiceLifetime.Scoped),
                     ("SolsaTec.Client.Shared.Navigation.JourneyGuide", null, ServiceLifetime.Scoped),
                     ("SolsaTec.Client.Shared.SSO.IDemoSSO", "SolsaTec.Client.Shared.Demo.DemoSSO", ServiceLifetime.Scoped),
                     ("SolsaTec.Client.Services.Interfaces.IBrowserWindowService", "SolsaTec.Client.Services.BrowserWindowService", ServiceLifetime.Scoped),
                     ("SolsaTec.Shared.Services.IGetPrimaryRoleService", "SolsaTec.Shared.Services.GetPrimaryRoleService", ServiceLifetime.Transient),
                     ("SolsaTec.Client.Authorization.IAuthorizationHelper", "SolsaTec.Client.Authorization.AuthorizationHelper", ServiceLifetime.Transient),
                     ("SolsaTec.Client.Services.IContractingNavService", "SolsaTec.Client.Services.ContractingNavService", ServiceLifetime.Transient),
                     ("SolsaTec.Client.Shared.User.IUserProvider", "SolsaTec.Client.Shared.User.UserProvider", ServiceLifetime.Scoped),
                     ("SolsaTec.Client.Authorization.AuthorizationHelper", null, ServiceLifetime.Scoped),
                     ("SolsaTec.Client.Shared.Navigation.INavMenuContentService", "SolsaTec.Client.Shared.Navigation.NavMenuContentService", ServiceLifetime.Scoped),
                     ("SolsaTec.Client.Shared.Grids.GridHelper", null, ServiceLifetime.Transient),
                     ("SolsaTec.Client.Interop.BrowserStreamingHandler", null, ServiceLifetime.Transient),
                     ("SolsaTec.Client.Services.ContentHelper", null, ServiceLifetime.Transient),
                 })
            services.Add(new ServiceDescriptor(main.GetType(service, true), main.GetType(implementation ?? service, true), lifetime));
        services.AddTransient<SolsaTec.Shared.IGuidProvider, SolsaTec.Shared.GuidProvider>();
        services.AddTransient<IIsInternalUserService, IsInternalUserService>();
        services.AddTransient<SolsaTec.Server.Services.ITimeZoneProvider, SolsaTec.Server.Services.TimeZoneProvider>();
        services.AddSingleton<ILazyCacheWrapper, LazyCacheWrapper>();
        services.AddSingleton<IHttpFeatureFlagService, HttpFeatureFlagService>();
        services.AddSingleton<IAuthorizationHandler, RequireMfaHandler>();
        services.AddAuthorizationCore(o => o.AddPolicy("RequireMfa", p => p.Requirements.Add(new RequireMfa())));
        if (clientConfiguration.ClientConfiguration.IsGARVOLIN())
        {
            services.AddScoped<PartnerStatusCache>();
            services.AddScoped<Fmp>();
            services.AddScoped<IGarvolinGateway, GarvolinGateway>();
        }
        services.AddMudServices();
        services.AddBlazoredLocalStorage();
    }
}

public abstract class PageTest : BunitContext
{
    protected const string BaseAddress = "http://localhost/";
    protected readonly StandInServer Server;
    private readonly CookieContainerHandler _cookies = new();

    /// <param name="settings">Server settings, e.g. ("Tenant", "garvolin"); a permission taken away: ("User:Permissions:0", "None").</param>
    protected PageTest(params (string Key, string Value)[] settings)
    {
        Server = new StandInServer(settings.ToDictionary(s => s.Key, s => s.Value));
        _cookies.InnerHandler = Server.Server.CreateHandler();
        JSInterop.Mode = JSRuntimeMode.Loose;
        Register().GetAwaiter().GetResult();
    }

    /// <summary>A client to the stand-in server as the browser would have it (same cookies).</summary>
    protected HttpClient Http() => new(new AntiforgeryHandler { InnerHandler = _cookies }, false) { BaseAddress = new Uri(BaseAddress) };

    private async Task Register()
    {
        var http = Http();
        await http.GetAsync("bff/login?returnUrl=/");
        var clientConfiguration = new ClientConfigurationService(http);
        await clientConfiguration.LoadConfig();
        var config = new ConfigurationBuilder()
            .AddInMemoryCollection(await http.GetFromJsonAsync<IEnumerable<KeyValuePair<string, string>>>("api/FeatureFlagConfiguration"))
            .Build();

        var builder = (WebAssemblyHostBuilder)RuntimeHelpers.GetUninitializedObject(typeof(WebAssemblyHostBuilder));
        Set(builder, "Services", Services);
        Set(builder, "Configuration", new WebAssemblyHostConfiguration());
        Set(builder, "HostEnvironment", new HostEnvironment());
        builder.Configuration.AddConfiguration(config);

        Services.AddSingleton<IConfiguration>(builder.Configuration);
        Services.ConfigureAll<HttpClientFactoryOptions>(o => o.HttpMessageHandlerBuilderActions.Add(b => b.PrimaryHandler = _cookies));
        Services.AddSingleton<IMemoryCache, MemoryCache>();
        Services.AddScoped<AuthenticationStateProvider, BffAuthenticationStateProvider>();
        Services.AddTransient<AntiforgeryHandler>();
        Services.AddHttpClient("SolsaTec.ServerAPI", c => c.BaseAddress = new Uri(BaseAddress)).AddHttpMessageHandler<AntiforgeryHandler>();
        Services.AddSingleton<IClientConfigurationService>(clientConfiguration);
        Services.AddBlazoredToast();
        Services.AddTransient(sp => sp.GetRequiredService<IHttpClientFactory>().CreateClient("SolsaTec.ServerAPI"));
        Invoke("ConfigureServices", builder, clientConfiguration);
        ProgramRegistrations.Add(Services, builder.Configuration, clientConfiguration);
        Services.AddBIBlazorAuthorization(opts => Invoke("ConfigureBI", builder, opts))
            .WithStaticTenantProvider(clientConfiguration.ClientConfiguration.WholesalerId);
        Services.AddCascadingAuthenticationState();
    }

    private static void Set(object target, string property, object value) =>
        target.GetType().GetField($"<{property}>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic)!.SetValue(target, value);

    private static void Invoke(string method, params object[] args) =>
        typeof(SolsaTec.Client.Program).GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, args);

    private class HostEnvironment : IWebAssemblyHostEnvironment
    {
        public string Environment => "Development";
        public string BaseAddress => PageTest.BaseAddress;
    }

    public override async ValueTask DisposeAsync()
    {
        await base.DisposeAsync();
        await Server.DisposeAsync();
        GC.SuppressFinalize(this);
    }
}
