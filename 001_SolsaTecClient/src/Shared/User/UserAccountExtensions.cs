namespace SolsaTec.Client.Shared.User
{
    public static class UserAccountExtensions
    {
        /// <summary>
        /// The contact the session works for: the supported user's when the user acts as an associate, else the user's own.
        /// </summary>
        public static Guid GetSessionContactId(this UserAccount user) =>
            user.SupportedUser_ContactId != Guid.Empty ? user.SupportedUser_ContactId : user.ContactId;
    }
}
