using AldaLorApiGateway.DTO;

using SolsaTec.Shared;

using Microsoft.AspNetCore.WebUtilities;
using Microsoft.FeatureManagement;

using System.Diagnostics.CodeAnalysis;
using System.Net.Http.Json;
using System.Web;

namespace SolsaTec.Services;

public class GarvolinSsoService : IGarvolinSsoService
{
    private readonly HttpClient _http;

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

    public GarvolinSsoService(HttpClient http)
    {
        _http = http;
    }

    public async Task<SsoResponseDTO> GetSsoToken(BIFSSSOType ssoType)
    {
        var api = $"{_http.BaseAddress}{_urlMap[ssoType]}";
        return await _http.GetFromJsonAsync<SsoResponseDTO>(api);
    }

    public async Task<SsoResponseDTO> GetSchwabSsoToken(IDictionary<string, string> queryParams)
    {
        var api = $"{_http.BaseAddress}{_urlMap[BIFSSSOType.SCHWAB]}";
        var url = queryParams?.Any() == true ? QueryHelpers.AddQueryString(api, queryParams) : api;
        return await _http.GetFromJsonAsync<SsoResponseDTO>(url);
    }
}
