/*
 * Declares one asynchronous token request returning an SsoResponseDTO; sessiontarget defaults to
 * empty.
 */
using AldaLorApiGateway.DTO;

namespace SolsaTec.Services;

public interface ISchwabSsoService
{
    Task<SsoResponseDTO> GetSchwabTokenAsync(string sessiontarget = "");
}
