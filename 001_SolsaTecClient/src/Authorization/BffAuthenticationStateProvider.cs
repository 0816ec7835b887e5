/*
 * Supplies Blazor's authentication state from the BFF's user endpoint and keeps the fetched
 * principal for 60 seconds, so state requests within that window reuse it instead of calling the
 * server. FetchUser builds a principal whose name and role come from the "name" and "role" claim
 * types. A non-success status or an exception yields an unauthenticated principal, which is cached
 * just like a real one.
 */
using System.Net.Http.Json;
using System.Security.Claims;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Logging;

namespace SolsaTec.Client.Authorization
{
    /// <summary>
    /// Reads the signed-in user's claims from the BFF session (bff/user); no session means an anonymous user.
    /// </summary>
    public class BffAuthenticationStateProvider : AuthenticationStateProvider
    {
        private static readonly TimeSpan UserCacheRefreshInterval = TimeSpan.FromSeconds(60);

        private readonly HttpClient _client;
        private readonly ILogger<BffAuthenticationStateProvider> _logger;

        /// <summary>
        /// Starting at MinValue makes the first call fetch at once.
        /// </summary>
        private DateTimeOffset _userLastCheck = DateTimeOffset.MinValue;
        private ClaimsPrincipal _cachedUser = new(new ClaimsIdentity());

        public BffAuthenticationStateProvider(HttpClient client, ILogger<BffAuthenticationStateProvider> logger)
        {
            _client = client;
            _logger = logger;
        }

        public override async Task<AuthenticationState> GetAuthenticationStateAsync()
        {
            var now = DateTimeOffset.Now;
            // Example: a check at 10:00:00 means a call at 10:00:59 reuses the cache, and a call
            // at 10:01:00 fetches again.
            if (now >= _userLastCheck + UserCacheRefreshInterval)
            {
                _cachedUser = await FetchUser();
                _userLastCheck = now;
            }

            return new AuthenticationState(_cachedUser);
        }

        private async Task<ClaimsPrincipal> FetchUser()
        {
            try
            {
                var response = await _client.GetAsync("bff/user?slide=false");
                if (response.IsSuccessStatusCode)
                {
                    var claims = await response.Content.ReadFromJsonAsync<List<ClaimRecord>>();
                    // Giving an authentication type makes IsAuthenticated true, and the "name" and
                    // "role" claim types back Identity.Name and IsInRole.
                    var identity = new ClaimsIdentity(nameof(BffAuthenticationStateProvider), "name", "role");
                    identity.AddClaims(claims.Select(c => new Claim(c.Type, c.Value?.ToString() ?? string.Empty)));
                    return new ClaimsPrincipal(identity);
                }
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Fetching user failed.");
            }

            return new ClaimsPrincipal(new ClaimsIdentity());
        }

        private record ClaimRecord(string Type, object Value);
    }
}
