/*
 * Declares one asynchronous token request returning an SsoResponseDTO; both string arguments
 * default to empty.
 */
using AldaLorApiGateway.DTO;

namespace SolsaTec.Services;

public interface IDocupaceSsoService
{
    Task<SsoResponseDTO> GetTokenAsync(string request = "", string id = "");
}
