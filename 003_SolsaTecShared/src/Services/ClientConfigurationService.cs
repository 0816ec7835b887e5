using System.Net.Http.Json;

namespace SolsaTec.Shared.Services
{
    /// <summary>
    /// Loads the configuration of the tenant that served this client, once at start-up.
    /// </summary>
    public class ClientConfigurationService : IClientConfigurationService
    {
        private readonly HttpClient _http;

        public ClientConfigurationService(HttpClient http)
        {
            _http = http;
        }

        public ClientConfigurationViewModel ClientConfiguration { get; private set; }

        public async Task LoadConfig()
        {
            ClientConfiguration = await _http.GetFromJsonAsync<ClientConfigurationViewModel>("ClientConfiguration");
            Helpers.TenantTypeHelper.Register(ClientConfiguration);
        }
    }
}
