/*
 * Backs the demo mode of the SSO tools. DemoConfig holds the demo site and image base URLs.
 * DemoSSO builds image URLs, opens them in a new browser tab through JavaScript, or leaves the app
 * through the logout URL carried in the user's claims.
 */
using SolsaTec.Client.Shared.SSO;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.JSInterop;
using System.Security.Claims;
using System.Threading.Tasks;

namespace SolsaTec.Client.Shared.Demo
{
    public class DemoConfig
    {
        public string DemoSiteUrl { get; set; }
        public string DemoImagesBaseUrl { get; set; }
    }

    public class DemoSSO : IDemoSSO
    {
        private readonly IJSRuntime _JSRuntime;
        private readonly DemoConfig _demoConfig;
        private readonly NavigationManager _navigation;
        private readonly AuthenticationStateProvider _authenticationStateProvider;

        public DemoSSO(IJSRuntime jSRuntime, DemoConfig demoConfig, NavigationManager navigation, AuthenticationStateProvider authenticationStateProvider)
        {
            _JSRuntime = jSRuntime;
            _demoConfig = demoConfig;
            _navigation = navigation;
            _authenticationStateProvider = authenticationStateProvider;
        }

        public string GetDemoImageUrl(string image)
        {
            // Joins the base and the image name with one slash, so a base that already ends in a
            // slash yields a doubled slash.
            return _demoConfig.DemoImagesBaseUrl + "/" + image;
        }

        public async Task OpenDemoImage(string image)
        {
            await _JSRuntime.InvokeVoidAsync("open", _demoConfig.DemoImagesBaseUrl + "/" + image, "_blank");
        }

        public async Task OpenDemoSite()
        {
            AuthenticationState authState = await _authenticationStateProvider.GetAuthenticationStateAsync();
            Claim claim = authState.User.FindFirst("bff:logout_url");
            string logoutUrl = claim?.Value;
            // Forces a full page load to the logout URL taken from the bff:logout_url claim. The
            // appended suffix starts with '&', so the claim value must already carry a query
            // string. With no claim, null concatenates as empty and the target is just the suffix.
            _navigation.NavigateTo(logoutUrl + "&returnUrl=/demo-site", true);
        }
    }
}
