/*
 * Looks up a user's invitation status by email, scoped to the wholesaler ID from the client
 * configuration. A null or empty email, or a null response body, gives an empty status object.
 * Errors from the request are not caught here and reach the caller.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using BIApiGateway.DTO;
using SolsaTec.Shared.Services;
using Microsoft.FeatureManagement;

namespace SolsaTec.Client.Services
{
    public class UserInviteStatusService : IUserInviteStatusService
    {
        private readonly HttpClient _httpClient;
        private readonly IClientConfigurationService _clientConfigurationService;
        private readonly IFeatureManager _features;

        public UserInviteStatusService(HttpClient httpClient,
            IClientConfigurationService clientConfigurationService,
            IFeatureManager features)
        {
            _httpClient = httpClient;
            _clientConfigurationService = clientConfigurationService;
            _features = features;
        }

        public async Task<UserInviteStatusDTO> GetUserInviteStatus(string email)
        {
            // Returning early avoids a request with an empty email segment in the path.
            if (string.IsNullOrEmpty(email))
            {
                return new UserInviteStatusDTO();
            }
            // The email and the configured WholesalerId form the last two path segments.
            // GetFromJsonAsync throws on a non-success status.
            var response = await _httpClient.GetFromJsonAsync<UserInviteStatusDTO>($"{_httpClient.BaseAddress}/GetStatus/{email}/{_clientConfigurationService.ClientConfiguration.WholesalerId}");

            return response ?? new UserInviteStatusDTO();
        }

    }

}
