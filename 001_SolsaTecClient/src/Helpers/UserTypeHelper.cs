using SolsaTec.Client.Shared.User;

// In the client because UserAccount is a client type; the namespace is the one its callers import.
namespace SolsaTec.Shared.Helpers
{
    public static class UserTypeHelper
    {
        /// <summary>An agent associate works for an agent: UserProvider then fills the supported user's contact.</summary>
        public static bool IsAgentAssociate(UserAccount user) => user.SupportedUser_ContactId != Guid.Empty;
    }
}
