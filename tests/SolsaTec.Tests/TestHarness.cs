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
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Http;
using Microsoft.FeatureManagement;
using MudBlazor.Services;
using SolsaTec.Client;
using SolsaTec.Client.Authorization;
using SolsaTec.Client.Shared.AldaLor;
using SolsaTec.Client.Services.Interfaces;
using SolsaTec.Shared.Services;

using BIUsers.Authorization.Core;
using SolsaTec.Client.Interop;
using SolsaTec.Client.Services;
using SolsaTec.Client.Shared.Demo;
using SolsaTec.Client.Shared.Exports;
using SolsaTec.Client.Shared.Grids;
using SolsaTec.Client.Shared.Navigation;
using SolsaTec.Client.Shared.SSO;
using SolsaTec.Client.Shared.User;
using SolsaTec.Server.Services;
using SolsaTec.Shared;
using SolsaTec.Shared.Components.General;
using SolsaTec.Shared.Models.ContractingModels;
using SolsaTec.Shared.OpenApiClients.IdentityServer;
using SolsaTec.Shared.OpenApiClients.Notifications;
using SolsaTec.Shared.OpenApiClients.Policies;
using SolsaTec.Services;
using BlazorApplicationInsights;
using Telerik.Blazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;

// Each test class hosts its own server and renders the whole program: run them one at a time, so that no test's waits
// depend on how busy the others keep the machine.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SolsaTec.Tests;

/// <summary>
/// Hosts the server program in memory, applying the constructor's settings as host settings that
/// override its configuration by key, such as Tenant or User:Permissions:3.
/// </summary>
public class StandInServer : WebApplicationFactory<global::Program>
{
    private readonly Dictionary<string, string> _settings;

    public StandInServer(Dictionary<string, string> settings) => _settings = settings;

    protected override void ConfigureWebHost(Microsoft.AspNetCore.Hosting.IWebHostBuilder builder)
    {
        // UseSetting takes the colon-separated configuration path as its key, so one setting can
        // replace a single element of a configured array.
        foreach (var (key, value) in _settings)
            builder.UseSetting(key, value);
    }
}

/// <summary>What Program.Main registers itself, after ConfigureServices: its own lines, copied.</summary>
internal static class ProgramRegistrations
{
    public static void Add(IServiceCollection services, IConfiguration configuration, IClientConfigurationService clientConfiguration)
    {
        // Binds each section to its config type; when the section is missing, Get returns null and
        // a default-constructed instance is registered instead, so there is one for each type.
        foreach (var (section, type) in new (string, Type)[] { ("iPipeline", typeof(IPipelineConfig)), ("Winflex", typeof(WinflexConfig)),
                     ("DemoConfig", typeof(DemoConfig)), ("FirelightConfig", typeof(FirelightConfig)) })
            services.AddSingleton(type, configuration.GetSection(section).Get(type) ?? Activator.CreateInstance(type));
        services.AddFeatureManagement();
        services.AddValidatorsFromAssemblyContaining<UploadRequiredDocumentModelValidator>();
        services.AddScoped<IPipelineSSO, IPipelineSSO>();
        services.AddScoped<FirelightSso, FirelightSso>();
        services.AddScoped<WinflexSSO, WinflexSSO>();
        services.AddScoped<EnsightSSO, EnsightSSO>();
        services.AddScoped<JourneyGuide, JourneyGuide>();
        services.AddScoped<IDemoSSO, DemoSSO>();
        services.AddScoped<IBrowserWindowService, BrowserWindowService>();
        services.AddTransient<IGlobalUserManagementService, GlobalUserManagementService>();
        services.AddTransient<IGetPrimaryRoleService, GetPrimaryRoleService>();
        services.AddTransient<IIsInternalUserService, IsInternalUserService>();
        services.AddTransient<IAuthorizationHelper, AuthorizationHelper>();
        services.AddTransient<IContractingListExport, ContractingListExport>();
        services.AddTransient<IContractingNavService, ContractingNavService>();
        services.AddScoped<IGuidProvider, GuidProvider>();
        services.AddScoped<IToastService, ToastService>();
        services.AddScoped<INotificationsService, NotificationsService>();
        services.AddTransient<IEnumHelper, EnumHelper>();
        services.AddScoped<IUserProvider, UserProvider>();
        services.AddScoped<AuthorizationHelper>();
        services.AddSingleton<IAuthorizationHandler, RequireMfaHandler>();
        services.AddAuthorizationCore(options =>
        {
            options.AddPolicy("RequireMfa", policy => policy.Requirements.Add(new RequireMfa()));
        });

        // The Docupace, Gentech and garvolin gateway services are registered only for the garvolin
        // tenant, as read from the client configuration loaded from the server.
        if (clientConfiguration.ClientConfiguration.IsGARVOLIN())
        {
            DocupaceConfig docupaceConfig = new DocupaceConfig();
            configuration.Bind("DocupaceConfig", docupaceConfig);
            services.AddSingleton(docupaceConfig);
            GentechConfig gentechConfig = new GentechConfig();
            configuration.Bind("GentechConfig", gentechConfig);
            services.AddSingleton(gentechConfig);
            services.AddScoped<PartnerStatusCache>();
            services.AddScoped<Fmp>();
            services.AddScoped<IGarvolinGateway, GarvolinGateway>();
        }
        services.AddScoped<INavMenuContentService, NavMenuContentService>();
        services.AddTransient<GridHelper>();
        services.AddTransient<PolicyStatusUpdatesExporterFactory>();
        services.AddTransient<AnnuityStatusUpdatesExport>();
        services.AddTransient<LifeStatusUpdatesExport>();
        services.AddTransient<InforceLifeBusinessExport>();
        services.AddTransient<IssuedAnnuityBusinessExport>();
        services.AddTransient<ContractStatusUpdatesExport>();
        services.AddTransient<CommissionStatementsExport>();
        services.AddTransient<BrowserStreamingHandler>();
        services.AddTransient<IFileHelper, FileHelper>();
        services.AddTransient<ContentHelper>();
        services.AddTransient<ITimeZoneProvider, TimeZoneProvider>();
        services.AddSingleton<ILazyCacheWrapper, LazyCacheWrapper>();
        services.AddSingleton<IHttpFeatureFlagService, HttpFeatureFlagService>();
        services.AddSingleton<IRolesService, RolesService>();
        services.AddTransient<IContractingViewService, ContractingViewService>();
        services.AddTelerikBlazor();
        services.AddMudServices();
        // Maps the open Lazy<> to the client Program's non-public nested Lazier`1 type, found by
        // reflection; if that type is not found, the registration throws.
        services.AddTransient(typeof(Lazy<>), typeof(SolsaTec.Client.Program).GetNestedType("Lazier`1", BindingFlags.NonPublic)!);
        services.AddBlazorApplicationInsights(true, false);
        services.AddBlazoredLocalStorage();
    }
}

/// <summary>
/// Base of every page test: the constructor starts a server, signs in unless SignIn is false, and
/// registers the client's services into bUnit's container, so each test class gets its own server
/// and session.
/// </summary>
public abstract class PageTest : BunitContext
{
    /// <summary>
    /// Used by every client and by the host environment, and joined with path prefixes for the
    /// typed clients.
    /// </summary>
    protected const string BaseAddress = "http://localhost/";
    protected readonly StandInServer Server;
    /// <summary>
    /// The one cookie store shared by every HttpClient the client creates, so the session cookie
    /// set at login travels with each later request.
    /// </summary>
    private readonly CookieContainerHandler _cookies = new();

    /// <param name="settings">Server settings, e.g. ("Tenant", "garvolin"); a permission taken away: ("User:Permissions:0", "None").</param>
    protected PageTest(params (string Key, string Value)[] settings)
    {
        // ToDictionary throws ArgumentException when two settings share a key.
        Server = new StandInServer(settings.ToDictionary(s => s.Key, s => s.Value));
        // Reading Server.Server starts the in-memory host; its handler becomes the inner handler,
        // so requests never leave the process.
        _cookies.InnerHandler = Server.Server.CreateHandler();
        // Loose mode records JavaScript calls that were not set up and returns default results,
        // which lets tests read Invocations for saveFile, showReport and the other calls.
        JSInterop.Mode = JSRuntimeMode.Loose;
        JSInterop.Setup<BrowserWindowDimensions>("getBrowserWindowDimensions").SetResult(new BrowserWindowDimensions { Width = 1400, Height = 1000 });
        JSInterop.Setup<MudBlazor.Services.BrowserWindowSize>("mudResizeListener.getBrowserWindowSize").SetResult(new MudBlazor.Services.BrowserWindowSize { Width = 1400, Height = 1000 });
        // Runs the asynchronous setup to completion here; Server and _cookies must already be set,
        // and it reads the virtual SignIn.
        Register().GetAwaiter().GetResult();
    }

    /// <summary>A client to the stand-in server as the browser would have it (same cookies).</summary>
    protected HttpClient Http() => new(new AntiforgeryHandler { InnerHandler = _cookies }, false) { BaseAddress = new Uri(BaseAddress) };

    /// <summary>False: the browser holds no session yet.</summary>
    protected virtual bool SignIn => true;

    /// <summary>The server setting that takes one of the configured user's permissions away.</summary>
    protected static (string, string) WithoutPermission(string permission)
    {
        // Walks up from the test output directory until it finds the server's appsettings.json;
        // past the file-system root, Parent is null and the loop throws.
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(dir.FullName, "stubs/Server/appsettings.json")))
            dir = dir.Parent;
        var permissions = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(Path.Combine(dir.FullName, "stubs/Server/appsettings.json")))!["User"]!["permissions"]!.AsArray();
        // The key uses the permission's position in the file's User permissions array, so a
        // permission listed third gives ("User:Permissions:2", "None"); a name missing from the
        // list gives index -1.
        return ($"User:Permissions:{permissions.Select(p => p.ToString()).ToList().IndexOf(permission)}", "None");
    }

    /// <summary>Renders the whole program at a path, as the browser would open it.</summary>
    protected IRenderedComponent<App> Open(string path)
    {
        // Navigating first makes the router inside the new App render that path; each call renders
        // another App.
        Services.GetRequiredService<Microsoft.AspNetCore.Components.NavigationManager>().NavigateTo(path);
        return Render<App>();
    }

    private async Task Register()
    {
        // This client goes through the antiforgery handler and the shared cookies, and disposing
        // it leaves the cookie handler in place.
        var http = Http();
        // The login request lets the server set the session cookie in the shared container.
        if (SignIn)
            await http.GetAsync("bff/login?returnUrl=/");
        var clientConfiguration = new ClientConfigurationService(http);
        // Loads the tenant's client configuration, which later decides the garvolin registrations
        // and the tenant id used for authorization.
        await clientConfiguration.LoadConfig();
        // Fetches the feature flag settings from the server into an in-memory configuration.
        var config = new ConfigurationBuilder()
            .AddInMemoryCollection(await http.GetFromJsonAsync<IEnumerable<KeyValuePair<string, string>>>("api/FeatureFlagConfiguration"))
            .Build();

        // Creates the builder without running its constructor, then fills its get-only properties,
        // so Program's ConfigureServices, which takes a builder, registers into bUnit's own
        // service collection.
        var builder = (WebAssemblyHostBuilder)RuntimeHelpers.GetUninitializedObject(typeof(WebAssemblyHostBuilder));
        Set(builder, "Services", Services);
        Set(builder, "Configuration", new WebAssemblyHostConfiguration());
        Set(builder, "HostEnvironment", new HostEnvironment());
        builder.Configuration.AddConfiguration(config);

        Services.AddSingleton<IConfiguration>(builder.Configuration);
        // Every client made by IHttpClientFactory gets the shared cookie handler as its primary
        // handler, so named and typed clients reach the in-process server with the session.
        Services.ConfigureAll<HttpClientFactoryOptions>(o => o.HttpMessageHandlerBuilderActions.Add(b => b.PrimaryHandler = _cookies));
        Services.AddSingleton<IMemoryCache, MemoryCache>();
        Services.AddScoped<AuthenticationStateProvider, BffAuthenticationStateProvider>();
        Services.AddTransient<AntiforgeryHandler>();
        Services.AddHttpClient("SolsaTec.ServerAPI", c => c.BaseAddress = new Uri(BaseAddress)).AddHttpMessageHandler<AntiforgeryHandler>();
        Services.AddSingleton<IClientConfigurationService>(clientConfiguration);
        Services.AddBlazoredToast();
        // A plain injected HttpClient resolves to the named server API client.
        Services.AddTransient(sp => sp.GetRequiredService<IHttpClientFactory>().CreateClient("SolsaTec.ServerAPI"));
        Services.AddHttpClient<IIdentityServerClient, IdentityServerClient>(httpClient =>
            httpClient.BaseAddress = new Uri($"{BaseAddress}identityserver-api/")).AddHttpMessageHandler<AntiforgeryHandler>();
        Services.AddHttpClient<IPowerBiCatalogService, PowerBiCatalogService>(httpClient =>
            httpClient.BaseAddress = new Uri($"{BaseAddress}powerbicatalog-api/")).AddHttpMessageHandler<AntiforgeryHandler>();
        Services.AddHttpClient<IContractingService, ContractingService>(httpClient =>
            httpClient.BaseAddress = new Uri(BaseAddress)).AddHttpMessageHandler<AntiforgeryHandler>();
        Services.AddHttpClient<INotificationHttpClient, NotificationHttpClient>(httpClient =>
            httpClient.BaseAddress = new Uri($"{BaseAddress}notifications/")).AddHttpMessageHandler<AntiforgeryHandler>();
        Services.AddHttpClient<IAuditHttpClient, AuditHttpClient>(httpClient =>
            httpClient.BaseAddress = new Uri(BaseAddress)).AddHttpMessageHandler<AntiforgeryHandler>();
        // The program's own registrations come after the harness's, so where both register a
        // service, resolving a single instance yields the program's later one.
        Invoke("ConfigureServices", builder, clientConfiguration);
        ProgramRegistrations.Add(Services, builder.Configuration, clientConfiguration);
        // ConfigureBI is called with the options inside the callback, so it runs when the BI
        // authorization options are built; the tenant is fixed to the configured wholesaler id.
        Services.AddBIBlazorAuthorization(opts => Invoke("ConfigureBI", builder, opts))
            .WithStaticTenantProvider(clientConfiguration.ClientConfiguration.WholesalerId);
        Services.AddCascadingAuthenticationState();
        Services.RemoveAll<IAuthorizationService>(); // bUnit's placeholder; the program's own comes from AddAuthorizationCore
        // The default service evaluates the policies added through AddAuthorizationCore with the
        // registered handlers, such as the RequireMfa handler.
        Services.AddTransient<IAuthorizationService, DefaultAuthorizationService>();
    }

    /// <summary>
    /// Writes a get-only auto-property through its backing field, found by its field name; if the
    /// field is not there, the null-forgiving lookup throws NullReferenceException.
    /// </summary>
    private static void Set(object target, string property, object value) =>
        target.GetType().GetField($"<{property}>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic)!.SetValue(target, value);

    /// <summary>
    /// Calls a non-public static method of the client Program by name, with no target instance.
    /// </summary>
    private static void Invoke(string method, params object[] args) =>
        typeof(SolsaTec.Client.Program).GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, args);

    /// <summary>
    /// Reports the Development environment and the same base address the HttpClients use.
    /// </summary>
    private class HostEnvironment : IWebAssemblyHostEnvironment
    {
        public string Environment => "Development";
        public string BaseAddress => PageTest.BaseAddress;
    }

    /// <summary>
    /// Set on the first disposing call; any later call, including one made while DisposeAsync runs,
    /// goes to base.Dispose instead.
    /// </summary>
    private bool _disposed;

    /// <summary>Some services only dispose asynchronously, and xunit disposes test classes synchronously.</summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && !_disposed)
        {
            _disposed = true;
            // Blocks on the asynchronous disposal, then disposes the server; this path returns
            // without calling base.Dispose.
            DisposeAsync().AsTask().GetAwaiter().GetResult();
            Server.Dispose();
            return;
        }
        base.Dispose(disposing);
    }
}
