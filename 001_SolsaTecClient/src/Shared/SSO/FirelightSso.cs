/*
 * Opens the Firelight forms tool in one of several roles. Outside demo mode each method asks the
 * SSO HTTP client for a Firelight token, then hands the endpoint URL and the token to the
 * JavaScript function firelightFunctions.openTool. Demo mode opens the Firelight image through
 * IDemoSSO instead. Every method returns the token response's error message when one is present,
 * and null on success or in demo mode, so callers test for null rather than a flag.
 * FirelightConfig supplies two endpoints: OpenAdminView alone uses the admin one, and the other
 * methods use the app one.
 */
using SolsaTec.Client.Services;
using SolsaTec.Shared;
using SolsaTec.Shared.Services;
using Microsoft.JSInterop;
using System.Threading.Tasks;

namespace SolsaTec.Client.Shared.SSO
{
    public class FirelightConfig
    {
        public string AdminEndpointUrl { get; set; }
        public string AppEndpointUrl { get; set; }
    }

    public class FirelightSso
    {
        private readonly IJSRuntime _jsRuntime;
        private readonly ISSOHttpClient _ssoHttpClient;
        private readonly FirelightConfig _firelightConfig;
        private readonly IClientConfigurationService _clientConfiguration;
        private readonly IDemoSSO _demoSSO;

        public FirelightSso(IJSRuntime jsRuntime,
            ISSOHttpClient ssoHttpClient,
            FirelightConfig firelightConfig,
            IClientConfigurationService clientConfiguration,
            IDemoSSO demoSSO)
        {
            _jsRuntime = jsRuntime;
            _ssoHttpClient = ssoHttpClient;
            _firelightConfig = firelightConfig;
            _clientConfiguration = clientConfiguration;
            _demoSSO = demoSSO;
        }

        /// <summary>
        /// Called to open the forms tool (agent role only)
        /// </summary>
        public async Task<string> OpenForms()
        {
            if(!_clientConfiguration.ClientConfiguration.IsDemo())
            { 
                // Called without a wholesaler id or role name, unlike the three role-specific
                // views below.
                GetFirelightTokenResponse response =  await _ssoHttpClient.GetFirelightTokenAsync();
                // Any non-empty ErrorMessage stops the flow before the tool opens, and the message
                // is returned to the caller unchanged.
                if (!string.IsNullOrEmpty(response.ErrorMessage)) 
                {
                    return response.ErrorMessage;
                }
                await _jsRuntime.InvokeVoidAsync("firelightFunctions.openTool", _firelightConfig.AppEndpointUrl, response.Token);
            }
            else
            {
                await _demoSSO.OpenDemoImage("Firelight.png");
            }
            return null;
        }

        /// <summary>
        /// Called to open the forms tool with the Admin role (admin role only)
        /// </summary>
        public async Task<string> OpenAdminView()
        {
            if (!_clientConfiguration.ClientConfiguration.IsDemo())
            {
                // Requests the token for the configured wholesaler id with the literal role
                // "Admin".
                GetFirelightTokenResponse response = await _ssoHttpClient.GetFirelightTokenAsync(_clientConfiguration.ClientConfiguration.WholesalerId, "Admin");
                if (!string.IsNullOrEmpty(response.ErrorMessage))
                {
                    return response.ErrorMessage;
                }
                // This is the only view that opens the admin endpoint; the reviewer and agent
                // views open the app endpoint with their own role tokens.
                await _jsRuntime.InvokeVoidAsync("firelightFunctions.openTool", _firelightConfig.AdminEndpointUrl, response.Token);
            }
            else
            {
                await _demoSSO.OpenDemoImage("Firelight.png");
            }
            return null;
        }

        /// <summary>
        /// Called to open the forms tool with the Reviewer role (reviewer & admin roles)
        /// </summary>
        public async Task<string> OpenReviewerView()
        {
            if (!_clientConfiguration.ClientConfiguration.IsDemo())
            {
                // Same request as the admin view, but with the role "Reviewer".
                GetFirelightTokenResponse response = await _ssoHttpClient.GetFirelightTokenAsync(_clientConfiguration.ClientConfiguration.WholesalerId, "Reviewer");
                if (!string.IsNullOrEmpty(response.ErrorMessage))
                {
                    return response.ErrorMessage;
                }
                await _jsRuntime.InvokeVoidAsync("firelightFunctions.openTool", _firelightConfig.AppEndpointUrl, response.Token);
            }
            else
            {
                await _demoSSO.OpenDemoImage("Firelight.png");
            }
            return null;
        }

        /// <summary>
        /// Called to open the forms tool with the Agent role (agent, admin, & reviewer roles)
        /// </summary>
        public async Task<string> OpenAgentView()
        {
            if (!_clientConfiguration.ClientConfiguration.IsDemo())
            {
                // Same request with the role "Agent"; this call differs from OpenForms only in
                // passing the wholesaler id and the role.
                GetFirelightTokenResponse response = await _ssoHttpClient.GetFirelightTokenAsync(_clientConfiguration.ClientConfiguration.WholesalerId, "Agent");
                if (!string.IsNullOrEmpty(response.ErrorMessage))
                {
                    return response.ErrorMessage;
                }
                await _jsRuntime.InvokeVoidAsync("firelightFunctions.openTool", _firelightConfig.AppEndpointUrl, response.Token);
            }
            else
            {
                // Demo mode shows the same Firelight.png image for every role.
                await _demoSSO.OpenDemoImage("Firelight.png");
            }
            return null;
        }
    }
}
