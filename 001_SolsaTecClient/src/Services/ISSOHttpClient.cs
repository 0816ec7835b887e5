/*
 * Declares fetching SSO tokens or token addresses for several SSO targets, one of them with
 * optional id or wholesaler-and-role variants.
 */
namespace SolsaTec.Client.Services;

public interface ISSOHttpClient
{
    Task<GetIPipelineTokenResponse> GetIPipelineTokenAsync(string gaid = null);
    Task<string> GetWinflexTokenAsync();
    Task<SolsaTec.Shared.EnsightResponse> GetEnsightTokenUrlAsync(string product);
    Task<GetFirelightTokenResponse> GetFirelightTokenAsync();
    Task<GetFirelightTokenResponse> GetFirelightTokenAsync(string wholesalerId, string role);
}
