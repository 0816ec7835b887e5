using Microsoft.AspNetCore.Authorization;

namespace SolsaTec.Client.Authorization
{
    /// <summary>
    /// The user signed in with a second factor: the sign-in's "amr" claim holds "mfa".
    /// </summary>
    public class RequireMfa : IAuthorizationRequirement
    {
    }

    public class RequireMfaHandler : AuthorizationHandler<RequireMfa>
    {
        protected override Task HandleRequirementAsync(AuthorizationHandlerContext context, RequireMfa requirement)
        {
            if (context.User.HasClaim(c => c.Type == "amr" && c.Value == "mfa"))
            {
                context.Succeed(requirement);
            }

            return Task.CompletedTask;
        }
    }
}
