// The stand-in back end: serves the Blazor client and answers its calls (one file per back end, see each file's top).
using SolsaTec.StandIn;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseStaticWebAssets(); // the client's files and its packages' _content/, in every environment
var data = Path.Combine(builder.Environment.ContentRootPath, "Data");
builder.Services.AddSingleton(new Store(Directory.Exists(data) ? data : Path.Combine(AppContext.BaseDirectory, "Data")));

var app = builder.Build();
app.UseBlazorFrameworkFiles();
app.UseStaticFiles();
app.UseRouting();

app.MapBff();
app.MapClientApi();
app.MapPermissions();
app.MapPowerBiCatalog();
app.MapContent();
app.MapNotifications();
app.MapAnalytics();
app.MapBbApi();
app.MapGarvolin();
app.MapSsoLanding();
app.MapContracting();
app.MapPolicies();
app.MapAdmin();
app.MapUsers();

// A call to a back end that nothing here answers is a 404, not the client's page.
app.MapFallback("/{api:regex(^(api|[a-z]+-api)$)}/{**rest}", () => Results.NotFound());
app.MapFallbackToFile("index.html");
app.Run();

public partial class Program { }
