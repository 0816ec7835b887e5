/*
 * Decides whether a user holds the advisor role by listing the user's effective organization roles
 * on one fixed tenant and matching role ids against a constant key.
 */
using SolsaTec.Shared.Services;

namespace SolsaTec.Client.Services;

public class RolesService : IRolesService
{
    private readonly IPermissionsService _permissionsService;

    private static readonly Guid DralaviaTenantId = new("AFE0FC4C-DC82-422B-8274-E4DF8B13D88F");
    private const string DralaviaAdvisorRoleKey = "IASAdvisor";

    public RolesService(IPermissionsService permissionsService)
    {
        _permissionsService = permissionsService;
    }

    public async Task<bool> IsUserInIasAdvisorRoleAsync(string userId)
    {
        // userId must be GUID text, or new Guid throws FormatException.
        var paginatedResult = await _permissionsService.ListEffectiveOrganizationRolesForUserOnTenantAsync(DralaviaTenantId, new Guid(userId));
        return paginatedResult.Items.Any(x => x.Id == DralaviaAdvisorRoleKey);
    }
}
