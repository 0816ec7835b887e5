/*
 * Fetches enrollment data over HTTP with an injected HttpClient and deserializes the JSON response
 * into an enrollment DTO.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using BrokersFinancialApiGateway.DTO;
using SolsaTec.Client.Services.Interfaces;

namespace SolsaTec.Client.Services;


public class SchwabService: ISchwabService 
{
    private readonly HttpClient _httpClient;
    
    public SchwabService(HttpClient httpClient)
    {
        _httpClient = httpClient;
    }

    public async Task<SchwabEnrollmentDTO> RetrieveEnrollmentPage()
    {
        // The relative path resolves against the client's BaseAddress; a non-success status throws
        // HttpRequestException, and a JSON null body yields null.
        return await _httpClient.GetFromJsonAsync<SchwabEnrollmentDTO>("retrieveenrollmentpage");
    }
}
