/*
 * Declares getting SSO tokens, either by SSO type or from query parameters, and submitting a page
 * form element for SSO, either normally or into a named frame.
 */
using BrokersFinancialApiGateway.DTO;
using SolsaTec.Shared;
using Microsoft.AspNetCore.Components;

namespace SolsaTec.Client.Services;

public interface IGarvolinSsoService
{
    Task<SsoResponseDTO> GetSsoToken(BIFSSSOType ssoType);
    Task<SsoResponseDTO> GetSchwabSsoToken(IDictionary<string, string> queryParams);
    Task SubmitFormBasicAsync(BIFSSSOType ssoType, ElementReference form, string request = null, string taskId = null, string productCode = null);
    Task SubmitFormFrameAsync(BIFSSSOType ssoType, ElementReference form, string frameName, string productCode);
}
