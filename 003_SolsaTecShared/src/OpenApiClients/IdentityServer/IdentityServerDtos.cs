// DTOs of the Identity Server API (NSwag-generated in the original); members are those the callers use.
namespace SolsaTec.Shared.OpenApiClients.IdentityServer
{
    public class UserDto { }

    public class UserDto2 { }

    public class UserClaimDto { }

    public class GetUserResult
    {
        public DateTimeOffset? PasswordSetDate { get; set; }
    }
}
