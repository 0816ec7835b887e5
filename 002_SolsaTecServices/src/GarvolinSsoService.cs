/*
 * Requests single sign-on payloads from an API and hands them to browser script that posts a form
 * to the target system. Each BIFSSSOType maps to one route in _urlMap. The public token methods
 * return the DTO, while the submit methods fetch it with extra query parameters and pass its
 * endpoint, input parameters and encoded assertion to the garvolinSso.submitForm script function
 * through IJSRuntime.
 */
using BrokersFinancialApiGateway.DTO;

using SolsaTec.Shared;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.FeatureManagement;
using Microsoft.JSInterop;

using System.Diagnostics.CodeAnalysis;
using System.Net.Http.Json;
using System.Web;

namespace SolsaTec.Services;

public class GarvolinSsoService : IGarvolinSsoService
{
    private readonly HttpClient _http;
    private readonly IJSRuntime _jsRuntime;

    /// <summary>
    /// Indexed directly, so a BIFSSSOType not listed here throws KeyNotFoundException before any
    /// request is made.
    /// </summary>
    private readonly IDictionary<BIFSSSOType, string> _urlMap = new Dictionary<BIFSSSOType, string>
        {
            { BIFSSSOType.VEO, "/v2veosso" },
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

    public async Task<SsoResponseDTO> GetSsoToken(BIFSSSOType ssoType)
    {
        var api = $"{_http.BaseAddress}{_urlMap[ssoType]}";
        return await _http.GetFromJsonAsync<SsoResponseDTO>(api);
    }

    public async Task<SsoResponseDTO> GetSchwabSsoToken(IDictionary<string, string> queryParams)
    {
        var api = $"{_http.BaseAddress}{_urlMap[BIFSSSOType.SCHWAB]}";
        // Query parameters are added only when the dictionary is non-null and has at least one
        // entry; otherwise the bare Schwab route is requested.
        var url = queryParams?.Any() == true ? QueryHelpers.AddQueryString(api, queryParams) : api;
        return await _http.GetFromJsonAsync<SsoResponseDTO>(url);
    }

    public async Task SubmitFormBasicAsync(BIFSSSOType ssoType, ElementReference form, string request = null, string taskId = null, string productCode = null)
    {
        // All three keys are always present, even when their values are null, and are passed to
        // the private overload, which adds them through AddQueryString.
        var sso = await GetSsoToken(ssoType, new Dictionary<string, string> { ["request"] = request, ["id"] = taskId, ["productCode"] = productCode });
        await _jsRuntime.InvokeVoidAsync("garvolinSso.submitForm", form, sso.EndpointUrl, sso.InputParameters, sso.EncodedRawAssertion);
    }

    public async Task SubmitFormFrameAsync(BIFSSSOType ssoType, ElementReference form, string frameName, string productCode)
    {
        var sso = await GetSsoToken(ssoType, new Dictionary<string, string> { ["productCode"] = productCode });
        // Same call as the basic submit, plus frameName as a fifth argument to the script, so the
        // form targets a named frame.
        await _jsRuntime.InvokeVoidAsync("garvolinSso.submitForm", form, sso.EndpointUrl, sso.InputParameters, sso.EncodedRawAssertion, frameName);
    }

    private async Task<SsoResponseDTO> GetSsoToken(BIFSSSOType ssoType, IDictionary<string, string> queryParams)
    {
        var api = $"{_http.BaseAddress}{_urlMap[ssoType]}";
        return await _http.GetFromJsonAsync<SsoResponseDTO>(QueryHelpers.AddQueryString(api, queryParams));
    }
}
