/*
 * Opens the Ensight quote and presentation tools. Outside demo mode each method asks the SSO HTTP
 * client for a token URL and opens it in a new tab through JavaScript. In demo mode it opens a
 * fixed image through IDemoSSO instead. Each method returns false only when the URL comes back
 * empty or whitespace, and true otherwise.
 */
using System;
using System.Threading.Tasks;
using SolsaTec.Client.Services;
using SolsaTec.Shared;
using Blazored.Toast.Services;
using Microsoft.JSInterop;
using SolsaTec.Shared.Services;

namespace SolsaTec.Client.Shared.SSO
{
    public class EnsightSSO
    {
        protected ISSOHttpClient SsoHttpClient;
        private readonly IJSRuntime _JSRuntime;
        private readonly IToastService _toastService;
        private readonly IDemoSSO _demoSSO;
        private readonly IClientConfigurationService _clientConfigurationService;

        public EnsightSSO(ISSOHttpClient ssoHttpClient, IJSRuntime jsRuntime, IToastService toastService, IClientConfigurationService clientConfigurationService, IDemoSSO demoSSO)
        {
            SsoHttpClient = ssoHttpClient;
            _JSRuntime = jsRuntime;
            _toastService = toastService;
            _clientConfigurationService = clientConfigurationService;
            _demoSSO = demoSSO;
        }

        public async Task<bool> OpenQuote()
        {
            if(!_clientConfigurationService.ClientConfiguration.IsDemo())
            { 
                EnsightResponse ensightResponse = await SsoHttpClient.GetEnsightTokenUrlAsync("quote");
                if(string.IsNullOrWhiteSpace(ensightResponse.SsoUrl))
                {
                    // The failure is shown to the user as a toast and also written to the browser
                    // console.
                    _toastService.ShowError("Unauthorized to access Ensight Quote.", "Authorization Error");
                    Console.WriteLine("Unauthorized to access Ensight Quote.");
                    return false;
                }
                await _JSRuntime.InvokeVoidAsync("open", ensightResponse.SsoUrl, "_blank");
            }
            else
            {
                // Demo mode never calls the SSO service and always reports success.
                await _demoSSO.OpenDemoImage("Ensight_Quote.png");
            }

            return true;
        }

        public async Task<bool> OpenPresentation()
        {
            if (!_clientConfigurationService.ClientConfiguration.IsDemo())
            {
                EnsightResponse ensightResponse = await SsoHttpClient.GetEnsightTokenUrlAsync("presentation");
                // Unlike OpenQuote, an empty URL here returns false with no toast and no console
                // message, so reporting it is left to the caller.
                if (string.IsNullOrWhiteSpace(ensightResponse.SsoUrl))
                {
                    return false;
                }
                await _JSRuntime.InvokeVoidAsync("open", ensightResponse.SsoUrl, "_blank");
            }
            else
            {
                await _demoSSO.OpenDemoImage("Ensight_Presentation.png");
            }
            return true;
        }
    }
}
