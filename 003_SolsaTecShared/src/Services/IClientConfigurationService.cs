/*
 * Exposes the client configuration, which LoadConfig fetches and stores.
 */
namespace SolsaTec.Shared.Services
{
    public interface IClientConfigurationService
    {
        ClientConfigurationViewModel ClientConfiguration { get; }

        Task LoadConfig();
    }
}
