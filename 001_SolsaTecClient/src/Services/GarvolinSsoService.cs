/*
 * GARVOLIN single sign-on: fetches the signed SSO response of a partner and posts it into a form through JS.
 * Base address: {origin}/garvolin-api + ClientConfiguration:GarvolinSsoEndpoint (no trailing slash).
 *   GET {base}/{type}sso[?request=..&id=..&productCode=..]   -> SsoResponseDTO {endpointUrl, inputParameters, encodedRawAssertion}
 *       type: schwab, pershing, gentech, docupace, redoak, questce, blackdiamond, wove
 *   GET {base}/schwabsso?alertId=..&subAccount=..            -> SsoResponseDTO
 * JS (wwwroot/js/app.js): garvolinSso.submitForm(element, endpointUrl, inputParameters, encodedRawAssertion[, target]) posts the
 * parameters and SAMLResponse as a form to endpointUrl, in a new tab or in the window named target.
 * The 002 copy (SolsaTec.Services.GarvolinSsoService) has only the two token getters; this one adds the form posts.
 */
using BrokersFinancialApiGateway.DTO;
using SolsaTec.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System.Net.Http.Json;

namespace SolsaTec.Client.Services;

public class GarvolinSsoService : IGarvolinSsoService
{
    private readonly HttpClient _http;
    private readonly IJSRuntime _jsRuntime;

    private readonly IDictionary<BIFSSSOType, string> _urlMap = new Dictionary<BIFSSSOType, string>
        {
            { BIFSSSOType.REDOAK, "/redoaksso" },
            { BIFSSSOType.SCHWAB, "/schwabsso" },
            { BIFSSSOType.GENTECH, "/gentechsso" },
            { BIFSSSOType.QUESTCE, "/questcesso" },
            { BIFSSSOType.DOCUPACE, "/docupacesso" },
            { BIFSSSOType.PERSHING, "/pershingsso" },
            { BIFSSSOType.BLACKDIAMOND, "/blackdiamondsso" },
            { BIFSSSOType.WOVE, "/wovesso" },
        };

    public GarvolinSsoService(HttpClient http, IJSRuntime jsRuntime)
    {
        _http = http;
        _jsRuntime = jsRuntime;
    }

    public Task<SsoResponseDTO> GetSsoToken(BIFSSSOType ssoType) => GetSsoToken(ssoType, null);

    public Task<SsoResponseDTO> GetSchwabSsoToken(IDictionary<string, string> queryParams) => GetSsoToken(BIFSSSOType.SCHWAB, queryParams);

    public async Task SubmitFormBasicAsync(BIFSSSOType ssoType, ElementReference form, string request = null, string taskId = null, string productCode = null)
    {
        var sso = await GetSsoToken(ssoType, new Dictionary<string, string> { ["request"] = request, ["id"] = taskId, ["productCode"] = productCode });
        await _jsRuntime.InvokeVoidAsync("garvolinSso.submitForm", form, sso.EndpointUrl, sso.InputParameters, sso.EncodedRawAssertion);
    }

    public async Task SubmitFormFrameAsync(BIFSSSOType ssoType, ElementReference form, string frameName, string productCode)
    {
        var sso = await GetSsoToken(ssoType, new Dictionary<string, string> { ["productCode"] = productCode });
        await _jsRuntime.InvokeVoidAsync("garvolinSso.submitForm", form, sso.EndpointUrl, sso.InputParameters, sso.EncodedRawAssertion, frameName);
    }

    private async Task<SsoResponseDTO> GetSsoToken(BIFSSSOType ssoType, IDictionary<string, string> queryParams)
    {
        var query = string.Join("&", (queryParams ?? new Dictionary<string, string>())
            .Where(p => !string.IsNullOrEmpty(p.Value))
            .Select(p => $"{Uri.EscapeDataString(p.Key)}={Uri.EscapeDataString(p.Value)}"));
        var api = $"{_http.BaseAddress}{_urlMap[ssoType]}";
        return await _http.GetFromJsonAsync<SsoResponseDTO>(query.Length > 0 ? $"{api}?{query}" : api);
    }
}
