/*
 * Names the token claim types read for user identity and wholesaler data.
 */
namespace SolsaTec.Shared.Constants
{
    public static class ClaimConstants
    {
        public const string FamilyName = "family_name";
        public const string GivenName = "given_name";
        public const string UserContactId = "contactId";
        public const string WholesalerId = "WholesalerId";
        public const string AssociateOfUserId = "associateof_userId";
        /// <summary>
        /// UserId maps to the standard OpenID Connect subject claim.
        /// </summary>
        public const string UserId = "sub";
    }
}
