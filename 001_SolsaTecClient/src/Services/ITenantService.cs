using BIApiGateway.DTO;

namespace SolsaTec.Client.Services;

public interface ITenantService
{
    // GlobalUserManagementService calls ListAll(activeOnly: true), so the parameter carries that name here.
    Task<IEnumerable<BusinessBuilderTenant>> ListAll(bool activeOnly);
}
