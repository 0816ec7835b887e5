/*
 * Fetches the list of compliance material files, and a single file by blob name, from the v2
 * endpoints. Both methods catch every exception and return null instead, so callers must test for
 * null. The single-file method returns the response whatever its status.
 */
using BIApiGateway.DTO;
using SolsaTec.Client.Services.Interfaces;
using System.Net.Http.Json;

namespace SolsaTec.Client.Services;

public class ComplianceMaterialsService : IComplianceMaterialsService
{
    private readonly HttpClient _httpClient;

    public ComplianceMaterialsService(HttpClient httpClient)
    {
        _httpClient = httpClient;
    }

    public async Task<List<BlobFileInformationDTO>> GetAllComplianceMaterialsAsync()
    {
        try
        {
            return await _httpClient.GetFromJsonAsync<List<BlobFileInformationDTO>>($"{_httpClient.BaseAddress}/v2/Materials");
        }
        catch
        {
            return null;
        }
    }

    public async Task<HttpResponseMessage> GetComplianceMaterialAsync(string blobName)
    {
        try
        {
            return await _httpClient.GetAsync($"{_httpClient.BaseAddress}/v2/Material?blobName={Uri.EscapeDataString(blobName)}");
        }
        catch
        {
            return null;
        }
    }
}
