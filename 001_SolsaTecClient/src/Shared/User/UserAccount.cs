using System.Security.Claims;

namespace SolsaTec.Client.Shared.User
{
    public class UserAccount
    {
        public Guid UserId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PrimaryEmail { get; set; }
        public string Username { get; set; }
        public List<string> Roles { get; set; } = new();
        public Guid ContactId { get; set; }
        public ClaimsIdentity ClaimsIdentity { get; set; }
        public SsoAccount SsoAccounts { get; set; } = new();
        public Guid SupportedUser_ContactId { get; set; }
        public string SupportedUser_PrimaryEmail { get; set; }

        /// <summary>
        /// The contact the session works for: the supported user's when an associate is signed in, else the user's own.
        /// </summary>
        public Guid GetSessionContactId() => SupportedUser_ContactId != Guid.Empty ? SupportedUser_ContactId : ContactId;
    }

    /// <summary>
    /// The user's accounts on partner sites: SSO type -> user name there.
    /// </summary>
    public class SsoAccount
    {
        private readonly Dictionary<string, string> _usernames = new(StringComparer.OrdinalIgnoreCase);

        public IEnumerable<string> SsoIds => _usernames.Keys;

        public bool TryAdd(string ssoType, string username) => _usernames.TryAdd(ssoType, username);

        public bool ContainsSsoUser(string ssoType) => ssoType is not null && _usernames.ContainsKey(ssoType);

        public int SsoCount() => _usernames.Count;
    }

    public interface IUserProvider
    {
        Task<UserAccount> GetCurrentUser();

        Task<bool> HasSsoUsername(SolsaTec.Shared.BIFSSSOType type);
    }
}
