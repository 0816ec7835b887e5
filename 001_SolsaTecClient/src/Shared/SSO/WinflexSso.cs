/*
 * Opens Winflex through single sign-on. Outside demo mode it fetches a token from the SSO HTTP
 * client and passes it, together with the configured login URL, to the JavaScript function
 * WinflexFunctions.openTool. In demo mode it opens the Winflex image instead.
 */
using SolsaTec.Client.Services;
using SolsaTec.Shared;
using SolsaTec.Shared.Services;
using Microsoft.JSInterop;
using System.Threading.Tasks;

namespace SolsaTec.Client.Shared.SSO
{
    public class WinflexConfig
    {
        public string LoginUrl { get; set; }
    }

    public class WinflexSSO
    {
        private readonly WinflexConfig _WinflexConfig;
        private readonly IClientConfigurationService _clientConfigurationService;
        private ISSOHttpClient SsoHttpClient;
        private readonly IJSRuntime _JSRuntime;
        private readonly IDemoSSO _demoSSO;

        public WinflexSSO(ISSOHttpClient ssoHttpClient, IJSRuntime jsRuntime, WinflexConfig winflexConfig, IClientConfigurationService clientConfigurationService, IDemoSSO demoSSO)
        {
            SsoHttpClient = ssoHttpClient;
            _JSRuntime = jsRuntime;
            _WinflexConfig = winflexConfig;
            _clientConfigurationService = clientConfigurationService;
            _demoSSO = demoSSO;
        }

        public async Task Open()
		{
            if (!_clientConfigurationService.ClientConfiguration.IsDemo())
            {
                // The token is awaited while the argument list is built, so it is fetched before
                // the JavaScript call runs. Neither call is checked for errors, so a failure in
                // either one propagates to the caller.
                await _JSRuntime.InvokeVoidAsync("WinflexFunctions.openTool", _WinflexConfig.LoginUrl, await SsoHttpClient.GetWinflexTokenAsync());
            }
            else
            {
                await _demoSSO.OpenDemoImage("Winflex.png");
            }
        }
    }
}
