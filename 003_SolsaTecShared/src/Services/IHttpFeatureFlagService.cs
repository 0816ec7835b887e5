/*
 * Asks asynchronously whether a named feature flag is switched on.
 */
namespace SolsaTec.Shared.Services
{
    public interface IHttpFeatureFlagService
    {
        Task<bool> IsEnabledAsync(string featureFlag);
    }
}
