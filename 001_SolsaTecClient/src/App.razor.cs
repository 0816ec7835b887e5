/*
 * Builds the app's root render tree. It renders an Application Insights component, then a router
 * inside a cascading authentication state, so each matched route goes through AuthorizeRouteView
 * with MainLayout as the default layout. If a route is not authorized and the user is not signed
 * in, it does a full-page navigation to the bff login endpoint, passing the current path and query
 * as returnUrl. A signed-in user without access sees a message instead. On initialization it
 * subscribes to location changes and synchronously calls a JavaScript function on each one,
 * logging any exception instead of letting it escape the event handler.
 */
using BlazorApplicationInsights;
using SolsaTec.Client.Shared.Layout;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using System;

namespace SolsaTec.Client {
  [Authorize]
  public class App : ComponentBase {
    /// <summary>
    /// The NotAuthorized fragment can run on every render of an unauthorized route, so this flag
    /// lets only the first such render start the login redirect.
    /// </summary>
    private bool _loginRequested = false;

    [Inject]
    private IJSRuntime JS { get; set; }
    [Inject]
    private ILogger<App> Logger { get; set; }
    [Inject]
    private NavigationManager NavigationManager { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder) {
      builder.OpenComponent<ApplicationInsightsComponent>(0);
      builder.CloseComponent();
      builder.AddMarkupContent(1, "\n");
      builder.OpenComponent<CascadingAuthenticationState>(2);
      builder.AddAttribute(3, "ChildContent", (RenderFragment)(routerBuilder => {
        routerBuilder.OpenComponent<Router>(4);
        routerBuilder.AddAttribute(5, "AppAssembly", typeof(Program).Assembly);
        routerBuilder.AddAttribute(6, "Found", (RenderFragment<RouteData>)(routeData => foundBuilder => {
          foundBuilder.OpenComponent<AuthorizeRouteView>(7);
          foundBuilder.AddAttribute(8, "RouteData", routeData);
          foundBuilder.AddAttribute(9, "DefaultLayout", typeof(MainLayout));
          foundBuilder.AddAttribute(10, "NotAuthorized", (RenderFragment<AuthenticationState>)(context => notAuthorizedBuilder => {
            if (!context.User.Identity.IsAuthenticated) {
              if (!_loginRequested) {
                _loginRequested = true;
                NavigationManager.NavigateTo("/bff/login?returnUrl=" + Uri.EscapeDataString(new Uri(NavigationManager.Uri).PathAndQuery), true);
              }
            }
            else {
              notAuthorizedBuilder.AddMarkupContent(11, "<p>\n                            You are not authorized to access\n                            this resource.\n                        </p>");
            }
          }));
          foundBuilder.CloseComponent();
        }));
        routerBuilder.AddAttribute(12, "NotFound", (RenderFragment)(notFoundBuilder => {
          notFoundBuilder.OpenComponent<LayoutView>(13);
          notFoundBuilder.AddAttribute(14, "Layout", typeof(MainLayout));
          notFoundBuilder.AddAttribute(15, "ChildContent", (RenderFragment)(contentBuilder => {
            contentBuilder.AddMarkupContent(16, "<p>Sorry, there's nothing at this address.</p>");
          }));
          notFoundBuilder.CloseComponent();
        }));
        routerBuilder.CloseComponent();
      }));
      builder.CloseComponent();
    }

    protected override void OnInitialized() {
      // This cast only succeeds where the in-process runtime is available; elsewhere it throws
      // InvalidCastException during initialization.
      var js = (IJSInProcessRuntime)JS;
      NavigationManager.LocationChanged += (sender, e) => {
        try {
          js.InvokeVoid("BB.handleLocationChange");
        }
        catch (Exception ex) {
          Logger.LogError(ex, "Error while invoking `BB.handleLocationChange`");
        }
      };
    }
  }
}
