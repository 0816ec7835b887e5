/*
 * Opens iPipeline tools through single sign-on. IPipelineConfig holds one shared EndpointUrl plus
 * a tool URL for each of IGo, LifePipe, needs analysis, products and forms. Outside demo mode each
 * method gets a token from the SSO HTTP client and passes the shared endpoint, the tool URL and
 * the token to the JavaScript function iPipelineFunctions.openTool. Demo mode opens a matching
 * image through IDemoSSO instead. The methods return the token response's error message on failure
 * and null otherwise.
 */
using SolsaTec.Client.Services;
using SolsaTec.Shared;
using SolsaTec.Shared.Services;
using Microsoft.JSInterop;
using System.Linq;
using System.Threading.Tasks;

namespace SolsaTec.Client.Shared.SSO
{
    public class IPipelineConfig
    {
        /// <summary>
        /// Passed as the first argument on every openTool call, while the other URLs name the tool
        /// to open.
        /// </summary>
        public string EndpointUrl { get; set; }
        public string IGoUrl { get; set; }
        public string LifePipeUrl { get; set; }
        public string NeedsAnalysisUrl { get; set; }
        public string ProductsUrl { get; set; }
        public string FormsUrl { get; set; }
    }

    public class IPipelineSSO
    {
        private readonly IPipelineConfig _ipipelineConfig;
        private readonly IClientConfigurationService _clientConfigurationService;
        private readonly IJSRuntime _jsRuntime;
        private readonly IDemoSSO _demoSso;

        protected readonly ISSOHttpClient SsoHttpClient;

        public IPipelineSSO(
            ISSOHttpClient ssoHttpClient,
            IJSRuntime jsRuntime,
            IPipelineConfig ipipelineConfig,
            IClientConfigurationService clientConfigurationService,
            IDemoSSO demoSso)
        {
            SsoHttpClient = ssoHttpClient;
            _jsRuntime = jsRuntime;
            _ipipelineConfig = ipipelineConfig;
            _clientConfigurationService = clientConfigurationService;
            _demoSso = demoSso;
        }

        public async Task<string> OpenIGo()
		{
            if (!_clientConfigurationService.ClientConfiguration.IsDemo())
            { 
                // Looks up the gaid setting in the client configuration; a missing setting or a
                // null value falls back to an empty string.
                string gaid = _clientConfigurationService.ClientConfiguration.ClientConfigurationSettings.FirstOrDefault(s => s.Type == SolsaTec.Data.ClientConfigurationSettingTypes.gaid)?.Value ?? string.Empty;
                // With no gaid, nothing is requested or opened, and the method still returns null,
                // just as it does on success.
                if (!string.IsNullOrEmpty(gaid))
                {
                    // IGo is the only tool that passes the gaid when requesting its token; the
                    // other tools call the parameterless overload.
                    GetIPipelineTokenResponse response = await SsoHttpClient.GetIPipelineTokenAsync(gaid);
                    if (!string.IsNullOrEmpty(response.ErrorMessage))
                    {
                        return response.ErrorMessage;
                    }

                    // The gaid is also appended to the IGo URL as a query string, so gaid G1
                    // yields IGoUrl followed by ?gaid=G1; this assumes IGoUrl carries no query
                    // string of its own.
                    await _jsRuntime.InvokeVoidAsync("iPipelineFunctions.openTool", _ipipelineConfig.EndpointUrl, _ipipelineConfig.IGoUrl + "?gaid=" + gaid, response.Token);
                }
            }
            else
            {
                // Demo images are named per tool, so each method opens its own image.
                await _demoSso.OpenDemoImage("IPipeline_IGo.png");
            }
            return null;
        }

        public async Task<string> OpenLifePipe()
		{
            if (!_clientConfigurationService.ClientConfiguration.IsDemo())
            {
                // LifePipe, needs analysis, products and forms all follow this pattern and differ
                // only in the tool URL and the demo image.
                GetIPipelineTokenResponse response = await SsoHttpClient.GetIPipelineTokenAsync();
                if (!string.IsNullOrEmpty(response.ErrorMessage))
                {
                    // The error text is returned before any JavaScript runs, so no tool window
                    // opens on failure.
                    return response.ErrorMessage;
                }

                await _jsRuntime.InvokeVoidAsync("iPipelineFunctions.openTool", _ipipelineConfig.EndpointUrl, _ipipelineConfig.LifePipeUrl, response.Token);
            }
            else
            {
                await _demoSso.OpenDemoImage("IPipeline_LifePipe.png");
            }
            return null;
        }

        public async Task<string> OpenNeedsAnalysis()
		{
            if (!_clientConfigurationService.ClientConfiguration.IsDemo())
            {
                GetIPipelineTokenResponse response = await SsoHttpClient.GetIPipelineTokenAsync();
                if (!string.IsNullOrEmpty(response.ErrorMessage))
                {
                    return response.ErrorMessage;
                }

                await _jsRuntime.InvokeVoidAsync("iPipelineFunctions.openTool", _ipipelineConfig.EndpointUrl, _ipipelineConfig.NeedsAnalysisUrl, response.Token);
            }
            else
            {
                await _demoSso.OpenDemoImage("IPipeline_NeedsAnalysis.png");
            }
            return null;
        }

        public async Task<string> OpenProducts()
		{
            if (!_clientConfigurationService.ClientConfiguration.IsDemo())
            {
                GetIPipelineTokenResponse response = await SsoHttpClient.GetIPipelineTokenAsync();
                if (!string.IsNullOrEmpty(response.ErrorMessage))
                {
                    return response.ErrorMessage;
                }

                await _jsRuntime.InvokeVoidAsync("iPipelineFunctions.openTool", _ipipelineConfig.EndpointUrl, _ipipelineConfig.ProductsUrl, response.Token);
            }
            else
            {
                await _demoSso.OpenDemoImage("IPipeline_Products.png");   
            }
            return null;

        }

        public async Task<string> OpenForms()
		{
            if (!_clientConfigurationService.ClientConfiguration.IsDemo())
            {
                GetIPipelineTokenResponse response = await SsoHttpClient.GetIPipelineTokenAsync();
                if (!string.IsNullOrEmpty(response.ErrorMessage))
                {
                    return response.ErrorMessage;
                }

                await _jsRuntime.InvokeVoidAsync("iPipelineFunctions.openTool", _ipipelineConfig.EndpointUrl, _ipipelineConfig.FormsUrl, response.Token);
            }
            else
            {
                await _demoSso.OpenDemoImage("IPipeline_Forms.png");
            }
            return null;
        }
    }
}
