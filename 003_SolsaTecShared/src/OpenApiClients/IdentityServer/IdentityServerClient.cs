// Client of the Identity Server API, relative to its BaseAddress ({origin}/identityserver-api/).
// JSON bodies; a non-success status throws ApiException (ApiException<ProblemDetails> for problem+json).
// The "2"/"4" operations are the same calls under the "api/" prefix:
//   GET    [api/]Users?contactId=&username=&id=&id=        -> UserDto[]        (UsersAll, UsersAll2)
//   POST   [api/]Users                  body UserDto                          (UsersPOST, UsersPOST2)
//   POST   [api/]Users/{userId}/AccountConfirmation                           (AccountConfirmation, 2)
//   POST   [api/]Users/{userId}/AccountConfirmation/{tenantId}                (AccountConfirmation3, 4)
//   PUT    [api/]Users/{userId}         body UserDto2                         (UsersPUT, UsersPUT2)
//   GET    [api/]Users/{userId:guid}    -> GetUserResult {passwordSetDate}    (UsersGET, UsersGET2)
//   POST   [api/]Users/{userId}/Claims  body UserClaimDto                     (Claims, Claims2)
//   GET    [api/]Users/ByUserName/{userName} -> GetUserResult                 (UsersGET3, UsersGET4)
using System.Net.Http.Json;

namespace SolsaTec.Shared.OpenApiClients.IdentityServer
{
    /// <summary>
    /// Each public operation reaches SendAsync, directly or through ListAsync, so status checks and
    /// error shaping happen in one place. Paths are relative, and HttpClient resolves them against
    /// BaseAddress. A BaseAddress without a trailing slash would therefore have its last segment
    /// replaced instead of extended.
    /// </summary>
    public class IdentityServerClient : IIdentityServerClient
    {
        /// <summary>
        /// Supplied by the caller and not disposed here, so its lifetime and BaseAddress belong to
        /// whoever registers it.
        /// </summary>
        private readonly HttpClient _httpClient;

        public IdentityServerClient(HttpClient httpClient) => _httpClient = httpClient;

        public Task<ICollection<UserDto>> UsersAllAsync(string contactId = null, string username = null, IEnumerable<string> id = null, CancellationToken cancellationToken = default) => ListAsync("Users", contactId, username, id, cancellationToken);
        /// <summary>
        /// Writes pass read false, so a success body is ignored. A null body still goes out, as the
        /// JSON literal null.
        /// </summary>
        public Task UsersPOSTAsync(UserDto body = null, CancellationToken cancellationToken = default) => SendAsync<object>(HttpMethod.Post, "Users", JsonContent.Create(body), cancellationToken, false);
        public Task<ICollection<UserDto>> UsersAll2Async(string contactId = null, string username = null, IEnumerable<string> id = null, CancellationToken cancellationToken = default) => ListAsync("api/Users", contactId, username, id, cancellationToken);
        public Task UsersPOST2Async(UserDto body = null, CancellationToken cancellationToken = default) => SendAsync<object>(HttpMethod.Post, "api/Users", JsonContent.Create(body), cancellationToken, false);
        /// <summary>
        /// Ids are escaped as single path segments, so a slash inside one becomes %2F. A null id
        /// leaves an empty segment, as in Users//AccountConfirmation.
        /// </summary>
        public Task AccountConfirmationAsync(string userId, CancellationToken cancellationToken = default) => SendAsync<object>(HttpMethod.Post, $"Users/{E(userId)}/AccountConfirmation", null, cancellationToken, false);
        public Task AccountConfirmation2Async(string userId, CancellationToken cancellationToken = default) => SendAsync<object>(HttpMethod.Post, $"api/Users/{E(userId)}/AccountConfirmation", null, cancellationToken, false);
        public Task AccountConfirmation3Async(string userId, string tenantId, CancellationToken cancellationToken = default) => SendAsync<object>(HttpMethod.Post, $"Users/{E(userId)}/AccountConfirmation/{E(tenantId)}", null, cancellationToken, false);
        public Task AccountConfirmation4Async(string userId, string tenantId, CancellationToken cancellationToken = default) => SendAsync<object>(HttpMethod.Post, $"api/Users/{E(userId)}/AccountConfirmation/{E(tenantId)}", null, cancellationToken, false);
        public Task UsersPUTAsync(string userId, UserDto2 body, CancellationToken cancellationToken = default) => SendAsync<object>(HttpMethod.Put, $"Users/{E(userId)}", JsonContent.Create(body), cancellationToken, false);
        /// <summary>
        /// Guids are interpolated unescaped, since their default format holds only hex digits and
        /// hyphens.
        /// </summary>
        public Task<GetUserResult> UsersGETAsync(Guid userId, CancellationToken cancellationToken = default) => SendAsync<GetUserResult>(HttpMethod.Get, $"Users/{userId}", null, cancellationToken);
        public Task UsersPUT2Async(string userId, UserDto2 body, CancellationToken cancellationToken = default) => SendAsync<object>(HttpMethod.Put, $"api/Users/{E(userId)}", JsonContent.Create(body), cancellationToken, false);
        public Task<GetUserResult> UsersGET2Async(Guid userId, CancellationToken cancellationToken = default) => SendAsync<GetUserResult>(HttpMethod.Get, $"api/Users/{userId}", null, cancellationToken);
        public Task ClaimsAsync(string userId, UserClaimDto body, CancellationToken cancellationToken = default) => SendAsync<object>(HttpMethod.Post, $"Users/{E(userId)}/Claims", JsonContent.Create(body), cancellationToken, false);
        public Task Claims2Async(string userId, UserClaimDto body, CancellationToken cancellationToken = default) => SendAsync<object>(HttpMethod.Post, $"api/Users/{E(userId)}/Claims", JsonContent.Create(body), cancellationToken, false);
        public Task<GetUserResult> UsersGET3Async(string userName, CancellationToken cancellationToken = default) => SendAsync<GetUserResult>(HttpMethod.Get, $"Users/ByUserName/{E(userName)}", null, cancellationToken);
        public Task<GetUserResult> UsersGET4Async(string userName, CancellationToken cancellationToken = default) => SendAsync<GetUserResult>(HttpMethod.Get, $"api/Users/ByUserName/{E(userName)}", null, cancellationToken);

        /// <summary>
        /// Uri.EscapeDataString throws on null, hence the fallback to an empty string. It
        /// percent-encodes everything outside the unreserved set, so a space becomes %20 and an
        /// ampersand %26.
        /// </summary>
        private static string E(string value) => Uri.EscapeDataString(value ?? "");

        private Task<ICollection<UserDto>> ListAsync(string path, string contactId, string username, IEnumerable<string> id, CancellationToken cancellationToken)
        {
            // Null filters drop out and each id becomes its own pair, so contactId c1 with ids a
            // and b gives contactId=c1&id=a&id=b. A null id list counts as empty.
            var query = new[] { contactId == null ? null : "contactId=" + E(contactId), username == null ? null : "username=" + E(username) }
                .Concat((id ?? []).Select(i => "id=" + E(i))).Where(q => q != null);
            // With no filters the path ends in a bare question mark, as in Users?.
            return SendAsync<ICollection<UserDto>>(HttpMethod.Get, path + "?" + string.Join("&", query), null, cancellationToken);
        }

        /// <summary>Sends the request; reads the JSON answer as T unless <paramref name="read"/> is false.</summary>
        private async Task<T> SendAsync<T>(HttpMethod method, string path, HttpContent content, CancellationToken cancellationToken, bool read = true)
        {
            // The using releases the response once the status check and body read finish,
            // including when the error path throws.
            using var response = await _httpClient.SendAsync(new HttpRequestMessage(method, path) { Content = content }, cancellationToken);
            // Any status outside 200 to 299 throws before any deserialization, so callers never
            // see a default value for an error.
            if (!response.IsSuccessStatusCode)
                throw await ApiException.FromResponseAsync(response, cancellationToken);
            // With read false the result is default(T), which is null for the object type the
            // write operations use.
            return read ? await response.Content.ReadFromJsonAsync<T>(cancellationToken) : default;
        }
    }
}
