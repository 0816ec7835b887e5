/*
 * Startup for the Blazor WebAssembly client: it sets up Serilog to post events to the host's
 * ingest endpoint, registers the antiforgery-protected server HttpClient, then builds a temporary
 * host so it can load the client configuration and feature-flag settings from the server. Those
 * loaded values then drive the rest of the registrations: configuration sections bound into
 * singletons, typed HTTP clients whose base addresses come from the host address plus fixed or
 * configured paths, and a set of services added only for the GARVOLIN client. ConfigureBI supplies
 * the permissions endpoint and caching options for the BI authorization package, and a second
 * Build produces the host that actually runs.
 */
using BIUsers.Authorization.Core;
using BIUsers.Authorization.Blazor;
using SolsaTec.Client;
using SolsaTec.Client.Authorization;
using SolsaTec.Client.Interop;
using SolsaTec.Client.Services;
using SolsaTec.Client.Services.Interfaces;
using SolsaTec.Client.Shared.AldaLor;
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
using SolsaTec.Shared.Services;
using SolsaTec.Services;
using Blazored.LocalStorage;
using Blazored.Toast;
using BlazorApplicationInsights;
using FluentValidation;
using MudBlazor.Services;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Serilog.Sinks.BrowserHttp;
using Telerik.Blazor.Components;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Configuration;
using Microsoft.FeatureManagement;
using System.Net.Http.Json;

namespace SolsaTec.Client
{
    public class Program
    {
        /// <summary>
        /// Registered below as the open-generic implementation of Lazy&lt;&gt;, so a consumer that
        /// injects Lazy&lt;T&gt; gets an object that resolves T from the same service provider only
        /// when Value is first read. Later reads reuse that first result.
        /// </summary>
        private class Lazier<T> : Lazy<T>
        {
            /// <summary>
            /// The factory captures the provider that constructed this Lazier, so T is resolved in
            /// that provider's scope and lifetime rules, not at the moment the consumer is created.
            /// </summary>
            public Lazier(IServiceProvider serviceProvider)
                : base(() => serviceProvider.GetRequiredService<T>())
            {
            }
        }
        /// <summary>
        /// Order matters here: the server HttpClient must be registered before the temporary Build,
        /// and the client configuration must be loaded before any registration that reads
        /// WholesalerId or IsGARVOLIN.
        /// </summary>
        public static async Task Main(string[] args)
        {
            var builder = WebAssemblyHostBuilder.CreateDefault(args);
            // Applies the "Logging" section's filter rules to the Microsoft logging pipeline,
            // which is fed into Serilog a few lines below.
            builder.Logging.AddConfiguration(builder.Configuration.GetSection("Logging"));

            // One switch is shared by the logger and the sink. Because it is passed to the sink as
            // controlLevelSwitch, the sink can raise or lower the minimum level while the app
            // runs.
            var levelSwitch = new LoggingLevelSwitch();

            Log.Logger = new LoggerConfiguration()
                .MinimumLevel.ControlledBy(levelSwitch)
                .Enrich.WithProperty("InstanceId", Guid.NewGuid().ToString("n"))
                .WriteTo.BrowserHttp($"{builder.HostEnvironment.BaseAddress}ingest", controlLevelSwitch: levelSwitch)
                .CreateLogger();

            // dispose: true makes the logging provider dispose the static Log.Logger when the
            // provider itself is disposed.
            builder.Services.AddLogging(loggingBuilder => loggingBuilder.AddSerilog(dispose: true));
            builder.Services.AddSingleton<IMemoryCache, MemoryCache>();
            // Mounts App at the element matched by the "app" selector. HeadOutlet is appended
            // after the existing head content so pages can set titles and meta tags.
            builder.RootComponents.Add<App>("app");
            builder.RootComponents.Add<HeadOutlet>("head::after");

            // These need to be registered before AddBIBlazorAuthorization is called
            builder.Services.AddScoped<AuthenticationStateProvider, BffAuthenticationStateProvider>();
            // IHttpClientFactory resolves a handler instance for each pipeline it builds, so this
            // handler is registered as transient rather than shared.
            builder.Services.AddTransient<AntiforgeryHandler>();
            // Named client for the app's own server. Its base address is the host base address,
            // and every request passes through AntiforgeryHandler.
            builder.Services.AddHttpClient("SolsaTec.ServerAPI", client => client.BaseAddress = new Uri(builder.HostEnvironment.BaseAddress)).AddHttpMessageHandler<AntiforgeryHandler>();

            // Add this to use later in the app host config to set up the http clients
            var sp = builder.Build().Services;
            // This provider only knows the registrations made so far, which is enough to create
            // the named client above. Everything registered later lives only in the final provider
            // built at the end of Main.
            var httpClientFactory = sp.GetService<IHttpClientFactory>();
            var httpClient = httpClientFactory.CreateClient("SolsaTec.ServerAPI");
            var clientConfiguration = new ClientConfigurationService(httpClient);
            // Awaited before the instance is registered, so every consumer of
            // IClientConfigurationService sees configuration that is already loaded. The same
            // object is also passed to ConfigureServices and read directly further down.
            await clientConfiguration.LoadConfig();
            builder.Services.AddSingleton<IClientConfigurationService>(clientConfiguration);
            // Feature-flag settings come from the server as key/value pairs and are added as an
            // in-memory configuration source. Because it is added after the default sources, its
            // keys override earlier ones with the same name. GetFromJsonAsync throws on a
            // non-success status, which stops startup.
            var response = await httpClient.GetFromJsonAsync<IEnumerable<KeyValuePair<string, string>>>(requestUri: "/api/FeatureFlagConfiguration");
            builder.Configuration.AddInMemoryCollection(response);
            builder.Services.AddBlazoredToast();

            IPipelineConfig iPipelineConfig = new IPipelineConfig();
            // Bind copies the "iPipeline" section into the object once, at startup. Properties
            // with no matching key keep their defaults, and later configuration changes are not
            // reflected. The three bindings below follow the same pattern for their sections.
            builder.Configuration.Bind("iPipeline", iPipelineConfig);
            builder.Services.AddSingleton(iPipelineConfig);

            WinflexConfig winflexConfig = new WinflexConfig();
            builder.Configuration.Bind("Winflex", winflexConfig);
            builder.Services.AddSingleton(winflexConfig);

            DemoConfig demoConfig = new DemoConfig();
            builder.Configuration.Bind("DemoConfig", demoConfig);
            builder.Services.AddSingleton(demoConfig);

            FirelightConfig firelightConfig = new FirelightConfig();
            builder.Configuration.Bind("FirelightConfig", firelightConfig);
            builder.Services.AddSingleton(firelightConfig);

            // Lets components inject a plain HttpClient and get the named server client,
            // AntiforgeryHandler included. Each resolution creates a new client from the factory.
            builder.Services.AddTransient(sp => sp.GetRequiredService<IHttpClientFactory>().CreateClient("SolsaTec.ServerAPI"));
            // The trailing slash in the base address matters for relative request URIs. With
            // ".../identityserver-api/" a request for "users" goes to
            // ".../identityserver-api/users"; without the slash the last segment would be replaced
            // instead.
            builder.Services.AddHttpClient<IIdentityServerClient, IdentityServerClient>(httpClient =>
                httpClient.BaseAddress = new Uri($"{builder.HostEnvironment.BaseAddress}identityserver-api/")).AddHttpMessageHandler<AntiforgeryHandler>();
            builder.Services.AddHttpClient<IPowerBiCatalogService, PowerBiCatalogService>(httpClient =>
                httpClient.BaseAddress = new Uri($"{builder.HostEnvironment.BaseAddress}powerbicatalog-api/")).AddHttpMessageHandler<AntiforgeryHandler>();
            // Contracting and audit clients use the bare host base address, so their request paths
            // must carry the full route.
            builder.Services.AddHttpClient<IContractingService, ContractingService>(httpClient =>
                httpClient.BaseAddress = new Uri(builder.HostEnvironment.BaseAddress)).AddHttpMessageHandler<AntiforgeryHandler>();
            builder.Services.AddHttpClient<INotificationHttpClient, NotificationHttpClient>(httpClient =>
                httpClient.BaseAddress = new Uri($"{builder.HostEnvironment.BaseAddress}notifications/")).AddHttpMessageHandler<AntiforgeryHandler>();
            builder.Services.AddHttpClient<IAuditHttpClient, AuditHttpClient>(httpClient =>
                httpClient.BaseAddress = new Uri(builder.HostEnvironment.BaseAddress)).AddHttpMessageHandler<AntiforgeryHandler>();

            // Runs after the client configuration has loaded, because several of the base
            // addresses it builds embed WholesalerId, and IsGARVOLIN chooses which clients are
            // registered.
            ConfigureServices(builder, clientConfiguration);

            builder.Services.AddFeatureManagement();
            builder.Services.AddValidatorsFromAssemblyContaining<UploadRequiredDocumentModelValidator>();
            // These registrations map each concrete SSO type to itself, so consumers inject the
            // class directly rather than an interface.
            builder.Services.AddScoped<IPipelineSSO, IPipelineSSO>();
            builder.Services.AddScoped<FirelightSso, FirelightSso>();
            builder.Services.AddScoped<WinflexSSO, WinflexSSO>();
            builder.Services.AddScoped<EnsightSSO, EnsightSSO>();
            builder.Services.AddScoped<JourneyGuide, JourneyGuide>();
            builder.Services.AddScoped<IDemoSSO, DemoSSO>();
            builder.Services.AddScoped<IBrowserWindowService, BrowserWindowService>();
            builder.Services.AddTransient<IGlobalUserManagementService, GlobalUserManagementService>();
            builder.Services.AddTransient<IGetPrimaryRoleService, GetPrimaryRoleService>();
            builder.Services.AddTransient<IIsInternalUserService, IsInternalUserService>();
            builder.Services.AddTransient<IAuthorizationHelper, AuthorizationHelper>();
            builder.Services.AddTransient<IContractingListExport, ContractingListExport>();
            builder.Services.AddTransient<IContractingNavService, ContractingNavService>();
            builder.Services.AddScoped<IGuidProvider, GuidProvider>();
            builder.Services.AddScoped<IToastService, ToastService>();
            builder.Services.AddScoped<INotificationsService, NotificationsService>();
            builder.Services.AddTransient<IEnumHelper, EnumHelper>();
            
            // The BI authorization package gets its options from ConfigureBI and a tenant fixed at
            // startup to the loaded WholesalerId. Per the comment above, the
            // AuthenticationStateProvider and AntiforgeryHandler registrations must already exist
            // at this point.
            builder.Services
                .AddBIBlazorAuthorization(opts => ConfigureBI(builder, opts))
                .WithStaticTenantProvider(clientConfiguration.ClientConfiguration.WholesalerId);
            builder.Services.AddScoped<IUserProvider, UserProvider>();
            
            // This is a separate, scoped registration of the concrete type. It is distinct from
            // the transient IAuthorizationHelper mapping above, so injecting the class and
            // injecting the interface give different instances with different lifetimes.
            builder.Services.AddScoped<AuthorizationHelper>();
            // The handler is a singleton and evaluates every RequireMfa requirement. The policy
            // below attaches that requirement, so anything authorized with the "RequireMfa" policy
            // name is decided by this handler.
            builder.Services.AddSingleton<IAuthorizationHandler, RequireMfaHandler>();
            builder.Services.AddAuthorizationCore(options =>
            {
                options.AddPolicy("RequireMfa", policy => policy.Requirements.Add(new RequireMfa()));
            });

            // The GARVOLIN-only configuration objects and services are registered only inside this
            // branch. For any other client these types are absent from the container, and
            // resolving them fails. ConfigureServices makes the same check for the GARVOLIN HTTP
            // clients.
            if (clientConfiguration.ClientConfiguration.IsGARVOLIN())
            {
                DocupaceConfig docupaceConfig = new DocupaceConfig();
                builder.Configuration.Bind("DocupaceConfig", docupaceConfig);
                builder.Services.AddSingleton(docupaceConfig);
                GentechConfig gentechConfig = new GentechConfig();
                builder.Configuration.Bind("GentechConfig", gentechConfig);
                builder.Services.AddSingleton(gentechConfig);
                builder.Services.AddScoped<PartnerStatusCache>();
                builder.Services.AddScoped<Fmp>();
                builder.Services.AddScoped<IGarvolinGateway, GarvolinGateway>();
            }

            builder.Services.AddScoped<INavMenuContentService, NavMenuContentService>();
            builder.Services.AddTransient<GridHelper>();
            builder.Services.AddTransient<PolicyStatusUpdatesExporterFactory>();
            builder.Services.AddTransient<AnnuityStatusUpdatesExport>();
            builder.Services.AddTransient<LifeStatusUpdatesExport>();
            builder.Services.AddTransient<InforceLifeBusinessExport>();
            builder.Services.AddTransient<IssuedAnnuityBusinessExport>();
            builder.Services.AddTransient<ContractStatusUpdatesExport>();
            builder.Services.AddTransient<CommissionStatementsExport>();
            // Resolved by the AddHttpMessageHandler factories in ConfigureServices when each
            // client's pipeline is built. It can be registered after those calls because
            // resolution happens only once the final container exists.
            builder.Services.AddTransient<BrowserStreamingHandler>();
            builder.Services.AddTransient<IFileHelper, FileHelper>();
            builder.Services.AddTransient<ContentHelper>();
            builder.Services.AddTransient<ITimeZoneProvider, TimeZoneProvider>();
            builder.Services.AddSingleton<ILazyCacheWrapper, LazyCacheWrapper>();
            builder.Services.AddSingleton<IHttpFeatureFlagService, HttpFeatureFlagService>();
            builder.Services.AddSingleton<IRolesService, RolesService>();
            builder.Services.AddTransient<IContractingViewService, ContractingViewService>();
            builder.Services.AddTelerikBlazor();
            builder.Services.AddMudServices();
            // Open-generic mapping: any Lazy<T> dependency is built as Lazier<T>, deferring
            // resolution of T (see Lazier above).
            builder.Services.AddTransient(typeof(Lazy<>), typeof(Lazier<>));
            builder.Services.AddBlazorApplicationInsights(true, false);
            builder.Services.AddBlazoredLocalStorage();

            // This second Build creates the provider the app runs on. Instances registered as
            // objects, such as clientConfiguration and the bound configs, are shared with it, but
            // nothing resolved from the temporary provider is.
            await builder.Build().RunAsync();
        }

        /// <summary>
        /// Registers the typed HTTP clients. Each base address is the host address with its
        /// trailing slash removed, followed by a service prefix ("/bb-api" or "/garvolin-api") and
        /// a fixed or configured path.
        /// </summary>
        private static void ConfigureServices(WebAssemblyHostBuilder builder,
            IClientConfigurationService clientConfiguration)
        {
            var fullyQualifiedAddress = builder.HostEnvironment.BaseAddress;
            var apiAddress = Path.TrimEndingDirectorySeparator(fullyQualifiedAddress);

            // Notification Services
            AddNotificationsClients(builder, apiAddress);

            // Policy Services
            AddPolicyClient(builder, apiAddress);
            AddContractingViewClient(builder, apiAddress);

            AddPermissionsClient(builder, apiAddress);

            var apiBase = apiAddress + "/bb-api";

            AddSsoClient(builder, apiBase);

            AddFexQuoteService(builder, apiBase);
            AddContactService(builder, apiBase);
            AddCaseNoteService(builder, apiBase);
            AddNotificationPublishingService(builder, apiBase);
            AddMarketingService(builder, apiBase);
            AddComplianceMaterialsService(builder, apiBase);
            AddImportantUpdatesService(builder, apiBase);
            AddCommissionsService(builder, apiBase);
            AddPolicyService(builder, apiBase);
            AddMaterialService(builder, apiBase, clientConfiguration);
            AddReportService(builder, apiBase);
            AddContractsService(builder, apiBase);
            AddAnalyticsService(builder, apiBase);
            AddAnnuityRateWatchService(builder, apiBase);
            AddGlobalUserManagementService(builder, apiBase);
            AddTenantService(builder, apiBase);

            // AddGARVOLINUserService uses this prefix for every client, not only GARVOLIN. The
            // clients in the branch below use it only when IsGARVOLIN is true.
            var apiBaseGARVOLIN = apiAddress + "/garvolin-api";

            AddGARVOLINUserService(builder, apiBaseGARVOLIN, clientConfiguration);

            if (clientConfiguration.ClientConfiguration.IsGARVOLIN())
            {
                AddSchwabService(builder, apiBaseGARVOLIN);
                AddFmpService(builder, apiBaseGARVOLIN);
                AddGarvolinGatewayService(builder, apiBaseGARVOLIN);
                AddGentechService(builder, apiBaseGARVOLIN);
                AddGarvolinSsoService(builder, apiBaseGARVOLIN);
            }
            else
            {
                // IWholesalerUserService exists only for clients that are not GARVOLIN, which is
                // the mirror image of the branch above.
                AddWholesalerUserService(builder, apiBase, clientConfiguration);
            }

            AddLegacyUserService(builder, apiBase);
            AddUserInviteStatusService(builder, apiBase);
        }

        /// <summary>
        /// This and the other Add methods share one pipeline shape. AntiforgeryHandler is added
        /// first, so it is the outer handler and sees each request before BrowserStreamingHandler,
        /// which sits closer to the network.
        /// </summary>
        private static void AddNotificationsClients(WebAssemblyHostBuilder builder, string apiAddress)
        {
            var path = "/notifications-api/";
            builder.Services.AddHttpClient<INotificationsClient, NotificationsClient>(client =>
                    client.BaseAddress = new Uri(apiAddress + path))
                .AddHttpMessageHandler<AntiforgeryHandler>()
                .AddHttpMessageHandler(provider => provider.GetService<BrowserStreamingHandler>());
        }

        private static void AddPolicyClient(WebAssemblyHostBuilder builder, string apiAddress)
        {
            var path = "/policy-api/";
            builder.Services.AddHttpClient<IPolicyClient, PolicyClient>(client =>
                    client.BaseAddress = new Uri(apiAddress + path))
                .AddHttpMessageHandler<AntiforgeryHandler>()
                .AddHttpMessageHandler(provider => provider.GetService<BrowserStreamingHandler>());
        }

        private static void AddContractingViewClient(WebAssemblyHostBuilder builder, string apiAddress)
        {
            // Points the contracting view client at the wholesalers route of the policy API,
            // nested under the same "/policy-api/" prefix used by AddPolicyClient.
            var path = "/policy-api/wholesalers/";
            builder.Services.AddHttpClient<IContractingViewService, ContractingViewService>(client =>
                    client.BaseAddress = new Uri(apiAddress + path))
                .AddHttpMessageHandler<AntiforgeryHandler>()
                .AddHttpMessageHandler(provider => provider.GetService<BrowserStreamingHandler>());
        }
 
        private static void AddPermissionsClient(WebAssemblyHostBuilder builder, string apiAddress)
        {
            var path = "/permissions-api/";
            // The implementation type is fully qualified to choose the permissions service from
            // SolsaTec.Shared.Services.
            builder.Services.AddHttpClient<IPermissionsService, SolsaTec.Shared.Services.PermissionsHttpService>(client =>
                    client.BaseAddress = new Uri(apiAddress + path))
                .AddHttpMessageHandler<AntiforgeryHandler>()
                .AddHttpMessageHandler(provider => provider.GetService<BrowserStreamingHandler>());
        }

        private static void AddSsoClient(WebAssemblyHostBuilder builder, string apiBase)
        {
            // The path comes from configuration. If the key is absent the indexer returns null,
            // string concatenation treats null as empty, and the client's base address falls back
            // to apiBase alone. Every configured path below behaves the same way.
            var ssoEndpoint = builder.Configuration["ClientConfiguration:SSOEndpoint"];
            builder.Services.AddHttpClient<ISSOHttpClient, SSOHttpClient>(client => client.BaseAddress = new Uri(apiBase + ssoEndpoint))
                .AddHttpMessageHandler<AntiforgeryHandler>()
                .AddHttpMessageHandler(provider => provider.GetService<BrowserStreamingHandler>());
        }

        private static void AddFexQuoteService(WebAssemblyHostBuilder builder, string apiBase)
        {
            var path = "/SalesTools/Fex";
            builder.Services.AddHttpClient<IFexQuoteService, FexQuoteService>(client =>
                    client.BaseAddress = new Uri(apiBase + path))
                .AddHttpMessageHandler<AntiforgeryHandler>()
                .AddHttpMessageHandler(provider => provider.GetService<BrowserStreamingHandler>());
        }

        private static void AddContactService(WebAssemblyHostBuilder builder, string apiBase)
        {
            var path = "/Contacts";
            builder.Services.AddHttpClient<IContactService, ContactService>(client =>
                    client.BaseAddress = new Uri(apiBase + path))
                .AddHttpMessageHandler<AntiforgeryHandler>()
                .AddHttpMessageHandler(provider => provider.GetService<BrowserStreamingHandler>());
        }

        private static void AddCaseNoteService(WebAssemblyHostBuilder builder, string apiBase)
        {
            // The base address here is a complete action route, so callers can post to it with an
            // empty or relative URI.
            var path = "/Cases/Cases/AddNote";
            builder.Services.AddHttpClient<ICaseNoteService, CaseNoteService>(client =>
                    client.BaseAddress = new Uri(apiBase + path))
                .AddHttpMessageHandler<AntiforgeryHandler>()
                .AddHttpMessageHandler(provider => provider.GetService<BrowserStreamingHandler>());
        }

        private static void AddNotificationPublishingService(WebAssemblyHostBuilder builder, string apiBase)
        {
            // "/" makes the base address ".../bb-api/", so relative request paths resolve directly
            // under the API prefix.
            var path = "/";
            builder.Services.AddHttpClient<INotificationPublishingService, NotificationPublishingService>(client =>
                    client.BaseAddress = new Uri(apiBase + path))
                .AddHttpMessageHandler<AntiforgeryHandler>()
                .AddHttpMessageHandler(provider => provider.GetService<BrowserStreamingHandler>());
        }

        private static void AddMarketingService(WebAssemblyHostBuilder builder, string apiBase)
        {
            var path = builder.Configuration["ClientConfiguration:MarketingEndpoint"];
            builder.Services.AddHttpClient<IMarketingService, MarketingService>(
                client => client.BaseAddress = new Uri(apiBase + path)).AddHttpMessageHandler<AntiforgeryHandler>()
                .AddHttpMessageHandler(provider => provider.GetService<BrowserStreamingHandler>());
        }

        private static void AddComplianceMaterialsService(WebAssemblyHostBuilder builder, string apiBase)
        {
            var path = builder.Configuration["ClientConfiguration:ComplianceMaterialEndpoint"];
            builder.Services.AddHttpClient<IComplianceMaterialsService, ComplianceMaterialsService>(
                client => client.BaseAddress = new Uri(apiBase + path)).AddHttpMessageHandler<AntiforgeryHandler>()
                .AddHttpMessageHandler(provider => provider.GetService<BrowserStreamingHandler>());
        }

        private static void AddImportantUpdatesService(WebAssemblyHostBuilder builder, string apiBase)
        {
            var path = builder.Configuration["ClientConfiguration:ImportantUpdatesEndpoint"];
            builder.Services.AddHttpClient<IImportantUpdatesService, ImportantUpdatesService>(
                client => client.BaseAddress = new Uri(apiBase + path)).AddHttpMessageHandler<AntiforgeryHandler>()
                .AddHttpMessageHandler(provider => provider.GetService<BrowserStreamingHandler>());
        }

        private static void AddCommissionsService(WebAssemblyHostBuilder builder, string apiBase)
        {
            var path = builder.Configuration["ClientConfiguration:CommissionsEndpoint"];
            builder.Services.AddHttpClient<ICommissionsService, CommissionsService>(
                client => client.BaseAddress = new Uri(apiBase + path)).AddHttpMessageHandler<AntiforgeryHandler>()
                .AddHttpMessageHandler(provider => provider.GetService<BrowserStreamingHandler>());
        }

        private static void AddPolicyService(WebAssemblyHostBuilder builder, string apiBase)
        {
            var path = builder.Configuration["ClientConfiguration:PolicyEndpoint"];
            builder.Services.AddHttpClient<IPolicyService, PolicyService>(
                client => client.BaseAddress = new Uri(apiBase + path)).AddHttpMessageHandler<AntiforgeryHandler>()
                .AddHttpMessageHandler(provider => provider.GetService<BrowserStreamingHandler>());
        }

        private static void AddMaterialService(WebAssemblyHostBuilder builder, string apiBase,
            IClientConfigurationService clientConfiguration)
        {
            // Embeds the loaded WholesalerId, giving for example
            // ".../bb-api/Materials/Wholesalers/42" when the id is 42. This is why
            // ConfigureServices must run after LoadConfig.
            var path = $"/Materials/Wholesalers/{clientConfiguration.ClientConfiguration.WholesalerId}";
            builder.Services.AddHttpClient<IMaterialService, MaterialService>(
                client => client.BaseAddress = new Uri(apiBase + path)).AddHttpMessageHandler<AntiforgeryHandler>()
                .AddHttpMessageHandler(provider => provider.GetService<BrowserStreamingHandler>());
        }

        private static void AddReportService(WebAssemblyHostBuilder builder, string apiBase)
        {
            var path = "/Reports";
            builder.Services.AddHttpClient<IReportService, ReportService>(
                client => client.BaseAddress = new Uri(apiBase + path)).AddHttpMessageHandler<AntiforgeryHandler>()
                .AddHttpMessageHandler(provider => provider.GetService<BrowserStreamingHandler>());
        }

        private static void AddContractsService(WebAssemblyHostBuilder builder, string apiBase)
        {
            var path = builder.Configuration["ClientConfiguration:ContractsEndpoint"];
            builder.Services.AddHttpClient<IContractService, ContractService>(
                client => client.BaseAddress = new Uri(apiBase + path)).AddHttpMessageHandler<AntiforgeryHandler>()
                .AddHttpMessageHandler(provider => provider.GetService<BrowserStreamingHandler>());
        }

        private static void AddAnalyticsService(WebAssemblyHostBuilder builder, string apiBase)
        {
            var path = builder.Configuration["ClientConfiguration:AnalyticsEndpoint"];
            builder.Services.AddHttpClient<IAnalyticsService, AnalyticsService>(
                client => client.BaseAddress = new Uri(apiBase + path)).AddHttpMessageHandler<AntiforgeryHandler>()
                .AddHttpMessageHandler(provider => provider.GetService<BrowserStreamingHandler>());
        }

        private static void AddAnnuityRateWatchService(WebAssemblyHostBuilder builder, string apiBase)
        {
            var path = builder.Configuration["ClientConfiguration:AnnuityRateWatch"];
            builder.Services.AddHttpClient<IAnnuityRateWatchService, AnnuityRateWatchService>(
                client => client.BaseAddress = new Uri(apiBase + path)).AddHttpMessageHandler<AntiforgeryHandler>()
                .AddHttpMessageHandler(provider => provider.GetService<BrowserStreamingHandler>());
        }

        private static void AddGlobalUserManagementService(WebAssemblyHostBuilder builder, string apiBase)
        {
            // The parentheses have no effect; the value is the plain string, and its trailing
            // slash keeps relative paths under "UserManagement".
            var path = ("/UserManagement/");
            builder.Services.AddHttpClient<IGlobalUserManagementClient, GlobalUserManagementClient>(
                    client => client.BaseAddress = new Uri(apiBase + path))
                .AddHttpMessageHandler<AntiforgeryHandler>()
                .AddHttpMessageHandler(provider => provider.GetService<BrowserStreamingHandler>());
        }

        private static void AddTenantService(WebAssemblyHostBuilder builder, string apiBase)
        {
            var path = ("/BusinessBuilderTenants/");
            builder.Services.AddHttpClient<ITenantService, TenantService>(
                    client => client.BaseAddress = new Uri(apiBase + path))
                .AddHttpMessageHandler<AntiforgeryHandler>()
                .AddHttpMessageHandler(provider => provider.GetService<BrowserStreamingHandler>());
        }

        private static void AddGARVOLINUserService(WebAssemblyHostBuilder builder, string apiBase,
            IClientConfigurationService clientConfiguration)
        {
            // Combines the configured user-management path with the tenant id, for example
            // "{endpoint}/Tenants/42/" under the GARVOLIN prefix. The client is registered for
            // every tenant, not only GARVOLIN.
            var path = $"{builder.Configuration["ClientConfiguration:UserManagementEndpoint"]}/Tenants/{clientConfiguration.ClientConfiguration.WholesalerId}/";
            builder.Services.AddHttpClient<IBIFSUserService, GARVOLINUserService>(
                client => client.BaseAddress = new Uri(apiBase + path)).AddHttpMessageHandler<AntiforgeryHandler>()
                .AddHttpMessageHandler(provider => provider.GetService<BrowserStreamingHandler>());
        }

        private static void AddWholesalerUserService(WebAssemblyHostBuilder builder, string apiBase,
            IClientConfigurationService clientConfiguration)
        {
            // Same configured endpoint as the GARVOLIN user service, but under the "/bb-api"
            // prefix and with a "Wholesalers/{id}" suffix.
            var path = $"{builder.Configuration["ClientConfiguration:UserManagementEndpoint"]}/Wholesalers/{clientConfiguration.ClientConfiguration.WholesalerId}";
            builder.Services.AddHttpClient<IWholesalerUserService, WholesalerUserService>(
                client => client.BaseAddress = new Uri(apiBase + path)).AddHttpMessageHandler<AntiforgeryHandler>()
                .AddHttpMessageHandler(provider => provider.GetService<BrowserStreamingHandler>());
        }

        private static void AddSchwabService(WebAssemblyHostBuilder builder, string apiBaseGARVOLIN)
        {
            // The interpolation turns a missing key into an empty string, so the base address
            // falls back to the GARVOLIN prefix alone. The other GARVOLIN clients below follow the
            // same pattern.
            var path = $"{builder.Configuration["ClientConfiguration:SchwabEndpoint"]}";
            builder.Services.AddHttpClient<ISchwabService, SchwabService>(
                client => client.BaseAddress = new Uri(apiBaseGARVOLIN + path)).AddHttpMessageHandler<AntiforgeryHandler>()
                .AddHttpMessageHandler(provider => provider.GetService<BrowserStreamingHandler>());
        }

        private static void AddFmpService(WebAssemblyHostBuilder builder, string apiBaseGARVOLIN)
        {
            var path = $"{builder.Configuration["ClientConfiguration:FmpEndpoint"]}";
            builder.Services.AddHttpClient<IFmpService, FmpService>(
                client => client.BaseAddress = new Uri(apiBaseGARVOLIN + path)).AddHttpMessageHandler<AntiforgeryHandler>()
                .AddHttpMessageHandler(provider => provider.GetService<BrowserStreamingHandler>());
        }

        private static void AddGarvolinGatewayService(WebAssemblyHostBuilder builder, string apiBaseGARVOLIN)
        {
            var path = $"{builder.Configuration["ClientConfiguration:GarvolinGatewayEndpoint"]}";
            builder.Services.AddHttpClient<IGarvolinGatewayService, GarvolinGatewayService>(
                client => client.BaseAddress = new Uri(apiBaseGARVOLIN + path)).AddHttpMessageHandler<AntiforgeryHandler>()
                .AddHttpMessageHandler(provider => provider.GetService<BrowserStreamingHandler>());
        }

        private static void AddGentechService(WebAssemblyHostBuilder builder, string apiBaseGARVOLIN)
        {
            var path = $"{builder.Configuration["ClientConfiguration:GentechEndpoint"]}";
            builder.Services.AddHttpClient<IGentechApiService, GentechApiService>(
                client => client.BaseAddress = new Uri(apiBaseGARVOLIN + path)).AddHttpMessageHandler<AntiforgeryHandler>()
                .AddHttpMessageHandler(provider => provider.GetService<BrowserStreamingHandler>());
        }

        private static void AddGarvolinSsoService(WebAssemblyHostBuilder builder, string apiBaseGARVOLIN)
        {
            var path = $"{builder.Configuration["ClientConfiguration:GarvolinSsoEndpoint"]}";
            builder.Services.AddHttpClient<IGarvolinSsoService, GarvolinSsoService>(
                client => client.BaseAddress = new Uri(apiBaseGARVOLIN + path)).AddHttpMessageHandler<AntiforgeryHandler>()
                .AddHttpMessageHandler(provider => provider.GetService<BrowserStreamingHandler>());
        }

        private static void AddLegacyUserService(WebAssemblyHostBuilder builder, string apiBase)
        {
            var path = builder.Configuration["ClientConfiguration:LegacyUserEndpoint"];
            builder.Services.AddHttpClient<ILegacyUserService, LegacyUserService>(
                client => client.BaseAddress = new Uri(apiBase + path)).AddHttpMessageHandler<AntiforgeryHandler>()
                .AddHttpMessageHandler(provider => provider.GetService<BrowserStreamingHandler>());
        }
        
        /// <summary>
        /// apiBase is declared nullable here. A null value concatenates as empty, which would leave
        /// only the configured path as the base address.
        /// </summary>
        private static void AddUserInviteStatusService(WebAssemblyHostBuilder builder, string? apiBase)
        {
            var path = builder.Configuration["ClientConfiguration:UserInviteStatusEndpoint"];
            builder.Services.AddHttpClient<IUserInviteStatusService, UserInviteStatusService>(
                client => client.BaseAddress = new Uri(apiBase + path)).AddHttpMessageHandler<AntiforgeryHandler>()
                .AddHttpMessageHandler(provider => provider.GetService<BrowserStreamingHandler>());
        }

        /// <summary>
        /// Supplies the BI authorization options that AddBIBlazorAuthorization applies: where
        /// effective permissions are fetched, how long they are cached, and that those requests
        /// carry the antiforgery handler.
        /// </summary>
        private static void ConfigureBI(WebAssemblyHostBuilder builder, BIUserAuthorizationApiOptions opts)
        {
            var permissionsEndpoint = new UriBuilder(builder.HostEnvironment.BaseAddress);
            permissionsEndpoint.Path = "/permissions-api/Caller/EffectivePermissions";
            opts.EffectiveAuthorizationDetailsEndpoint = permissionsEndpoint.Uri;
            // A missing or non-numeric "PermissionsCachingSeconds" falls back to 600 seconds. For
            // example, "30" enables caching with 30-second expiry.
            if (!Int32.TryParse(builder.Configuration["PermissionsCachingSeconds"], out var cachingSeconds))
                cachingSeconds = 600;
            // Zero or a negative value skips this block, leaving EnableCaching and the expiry at
            // whatever the options object already holds.
            if (cachingSeconds > 0)
            {
                opts.EnableCaching = true;
                opts.CacheEntryExpirationSeconds = cachingSeconds;
            }
            // Permission lookups go through the same AntiforgeryHandler as the app's other server
            // calls.
            opts.UseHttpMessageHandler<AntiforgeryHandler>();
        }
    }
}
