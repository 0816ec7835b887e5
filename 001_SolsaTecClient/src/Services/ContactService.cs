/*
 * Loads one contact's profile by appending the contact id as a path segment to the client's base
 * address and reading the JSON body.
 */
using System.Net.Http.Json;
using SolsaTec.Shared.OpenApiClients.Contacts;

namespace SolsaTec.Client.Services;

public class ContactService : IContactService
{
    private readonly HttpClient _httpClient;

    public ContactService(HttpClient httpClient)
    {
        _httpClient = httpClient;
    }

    public async Task<ContactProfileDTO> GetContactById(Guid contactId) =>
        await _httpClient.GetFromJsonAsync<ContactProfileDTO>($"{_httpClient.BaseAddress}/{contactId}");
}
