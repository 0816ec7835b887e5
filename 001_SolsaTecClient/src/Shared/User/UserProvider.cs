/*
 * Builds the signed-in user's UserAccount from the claims of the authentication state and stores
 * it through ILazyCacheWrapper under one key, so later GetCurrentUser calls can reuse it.
 * GetCurrentUserInternal rejects unauthenticated users, then builds the base account from the
 * first identity's claims. GARVOLIN clients then get SSO usernames from the BIFS user service.
 * Other clients get their primary email from the contact service and, when associateof_ claims are
 * present, the supported user's contact id and email. HasSsoUsername answers its questions from
 * the same account.
 */
using SolsaTec.Client.Services;
using SolsaTec.Shared;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Components.Authorization;
using System.Security.Claims;

namespace SolsaTec.Client.Shared.User
{
    public class UserProvider : IUserProvider
    {
        private const string CurrentUserCacheKey = "CurrentUser";

        private readonly AuthenticationStateProvider _authenticationStateProvider;
        private readonly IClientConfigurationService _clientConfigurationService;
        private readonly IBIFSUserService _garvolinUserService;
        private readonly IContactService _contactService;
        private readonly ILazyCacheWrapper _lazyCacheWrapper;

        public UserProvider(AuthenticationStateProvider authenticationStateProvider,
                            IClientConfigurationService clientConfigurationService,
                            IBIFSUserService garvolinUserService,
                            IContactService contactService,
                            ILazyCacheWrapper lazyCacheWrapper)
        {
            _authenticationStateProvider = authenticationStateProvider;
            _clientConfigurationService = clientConfigurationService;
            _garvolinUserService = garvolinUserService;
            _contactService = contactService;
            _lazyCacheWrapper = lazyCacheWrapper;
        }

        public async Task<UserAccount> GetCurrentUser()
        {
            // The key is the runtime type name plus the constant; for example UserProvider plus
            // CurrentUser gives UserProviderCurrentUser. It contains no user identifier, so the
            // key is the same whoever is signed in.
            return await _lazyCacheWrapper.GetOrCreateAsync(GetType().Name + CurrentUserCacheKey, async () =>
            {
                return await GetCurrentUserInternal();
            });
        }

        public async Task<bool> HasSsoUsername(BIFSSSOType type)
        {
            var currentUser = await GetCurrentUser();

            // The lookup uses the string form of type, so it has to match the SSOType strings
            // stored when the account was built.
            return currentUser.SsoAccounts.ContainsSsoUser(type.ToString());
        }

        private async Task<UserAccount> GetCurrentUserInternal()
        {
            var user = await _authenticationStateProvider.GetAuthenticationStateAsync();

            // A null or unauthenticated identity throws instead of returning an empty account, so
            // GetCurrentUser is only usable for an authenticated user.
            if (user.User.Identity is null || !user.User.Identity.IsAuthenticated)
            {
                throw new UnauthorizedAccessException("User is not authenticated");
            }

            // Only the first identity is read, and claims on any other identities are ignored;
            // First throws if the principal has no identities.
            var userIdentity = user.User.Identities.First();
            var userAccount = GetBaseUserAccount(userIdentity);

            if (_clientConfigurationService.ClientConfiguration.IsGARVOLIN())
            {
                var ssoUsernames = await _garvolinUserService.GetSSOUsernamesAsync(userAccount.UserId.ToString());

                foreach (var ssoUsername in ssoUsernames)
                {
                    userAccount.SsoAccounts.TryAdd(ssoUsername.SSOType, ssoUsername.Username);
                }
            }
            else
            {
                var associateOfUserIdClaimValue = userIdentity.FindFirst("associateof_userId")?.Value;

                // Guid.Empty marks a missing contactId claim (see GetBaseUserAccount). In that
                // case the contact lookup is skipped and the email from the email claim is kept.
                if (userAccount.ContactId != Guid.Empty)
                {
                    var contact = await _contactService.GetContactById(userAccount.ContactId);
                    userAccount.PrimaryEmail = contact.PrimaryEmail;
                }

                // Without an associateof_userId claim, the account is returned with the
                // supported-user fields left unset.
                if (string.IsNullOrEmpty(associateOfUserIdClaimValue))
                {
                    return userAccount;
                }

                var contactIdClaimValue = userIdentity.Claims.SingleOrDefault(claim => claim.Type == "associateof_contactId")?.Value;
                var primaryEmailClaimValue = userIdentity.Claims.SingleOrDefault(claim => claim.Type == "associateof_email")?.Value;

                // Once the associate claim is present, both the contact id and email claims are
                // required, and a missing or empty one throws NullReferenceException.
                // SingleOrDefault also throws InvalidOperationException if either claim occurs
                // more than once.
                if (string.IsNullOrEmpty(contactIdClaimValue))
                {
                    throw new NullReferenceException("Supported user contact id claim is null.");
                }

                if (string.IsNullOrEmpty(primaryEmailClaimValue))
                {
                    throw new NullReferenceException("Supported user primary email is null.");
                }

                // new Guid throws FormatException when the claim value is not a GUID string.
                userAccount.SupportedUser_ContactId = new Guid(contactIdClaimValue);
                userAccount.SupportedUser_PrimaryEmail = primaryEmailClaimValue;
            }

            return userAccount;
        }

        /// <summary>
        /// Maps the identity's claims to a UserAccount. given_name, family_name, email and username
        /// must each occur at least once: First throws otherwise, and later occurrences are
        /// ignored. sub must occur exactly once, because SingleOrDefault throws on duplicates and
        /// new Guid throws on a null value.
        /// </summary>
        private static UserAccount GetBaseUserAccount(ClaimsIdentity identity)
        {
            var subject = identity.Claims.SingleOrDefault(claim => claim.Type == "sub")?.Value;
            var givenName = identity.Claims
                .Where(c => c.Type == "given_name")
                .ToList().First().Value;

            var familyName = identity.Claims
                .Where(c => c.Type == "family_name")
                .ToList().First().Value;

            var email = identity.Claims
                .Where(c => c.Type == "email")
                .ToList().First().Value;

            var username = identity.Claims
                .Where(c => c.Type == "username")
                .ToList().First().Value;

            // Roles are gathered from both the short role claim type and the ClaimTypes.Role URI,
            // so either token format contributes; duplicate values are kept.
            var roles = identity.Claims
                .Where(c => c.Type == "role" || c.Type == ClaimTypes.Role)
                .Select(c => c.Value)
                .ToList();

            var contactId = identity.FindFirst("contactId")?.Value;

            // An empty contactId claim is treated like a missing one, so it yields Guid.Empty
            // instead of the FormatException that new Guid(string.Empty) would throw.
            if (string.IsNullOrEmpty(contactId))
            {
                contactId = null;
            }

            return new UserAccount
            {
                FirstName = givenName,
                LastName = familyName,
                PrimaryEmail = email,
                Username = username,
                UserId = new Guid(subject),
                Roles = roles,
                ContactId = contactId is not null ? new Guid(contactId) : Guid.Empty,
                ClaimsIdentity = identity,
                SsoAccounts = new SsoAccount()
            };
        }
    }
}
