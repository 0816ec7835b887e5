/*
 * Declares one asynchronous token request returning an SsoResponseDTO; only request has no
 * default.
 */
using AldaLorApiGateway.DTO;

namespace SolsaTec.Services;

public interface IVeoSsoService
{
    Task<SsoResponseDTO> GetVeoTokenAsync(string request, string sessiontarget = "", string referenceid = "");
}
