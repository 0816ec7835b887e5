using LaunchDarkly.Sdk.Server;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Primitives;
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace SolsaTec.Shared.Services
{
    /// <summary>
    /// A feature flag implementation with server call cache. This should be used by the client application.
    /// </summary>
    public class HttpFeatureFlagService : IHttpFeatureFlagService
    {
        private readonly HttpClient _http;
        private readonly ILazyCacheWrapper _lazyCacheWrapper;
        private const string FeatureFlagsStateCacheKey = "FeatureFlagsState";
        private readonly MemoryCacheEntryOptions _memoryCacheEntryOptions = new MemoryCacheEntryOptions()
            .SetAbsoluteExpiration(TimeSpan.FromSeconds(30));

        public HttpFeatureFlagService(HttpClient http, ILazyCacheWrapper lazyCacheWrapper)
        {
            _http = http;
            _lazyCacheWrapper = lazyCacheWrapper;
        }

        public async Task<bool> IsEnabledAsync(string featureFlag)
        {
            var flagsState = await GetAllFlagsStateAsync();
            var flagStatus = flagsState.GetFlagValueJson(featureFlag);

            return flagStatus.AsBool;
        }

        private async Task<FeatureFlagsState> GetAllFlagsStateAsync()
        {
            // Important: Here we build up the name of the cache key, based on this class (service) name + a specific id. This is important because
            // since we use a Scoped service -> created per user/http circuit, we don't want to cache the same object for all users
            // because that would result in a global variable, with same value per all users so this is the way to cache it properly
            // (Individualy per user/http circuit)
            return await _lazyCacheWrapper.GetOrCreateAsync(GetType().Name + FeatureFlagsStateCacheKey, async () =>
            {
                return await _http.GetFromJsonAsync<FeatureFlagsState>($"api/featureflagconfiguration/all");
            }, _memoryCacheEntryOptions);
        }
    }
}
