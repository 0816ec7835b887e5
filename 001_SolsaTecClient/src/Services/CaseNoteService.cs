/*
 * Posts a case id and a note as JSON to the client's base address and reports only whether the
 * status was a success.
 */
using System.Net.Http.Json;

namespace SolsaTec.Client.Services;

public class CaseNoteService : ICaseNoteService
{
    private readonly HttpClient _httpClient;

    public CaseNoteService(HttpClient httpClient)
    {
        _httpClient = httpClient;
    }

    public async Task<bool> AddNoteAsync(Guid caseId, string note) =>
        (await _httpClient.PostAsJsonAsync(_httpClient.BaseAddress, new { caseId, note })).IsSuccessStatusCode;
}
