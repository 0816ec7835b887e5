/*
 * Declares one asynchronous token request returning an SsoResponseDTO; its only argument defaults
 * to empty.
 */
using AldaLorApiGateway.DTO;

namespace SolsaTec.Services;

public interface IGentechSsoService
{
    Task<SsoResponseDTO> GetTokenAsync(string request = "");
}
