/*
 * Fetches every user from the Users endpoint, relative to the client's base address, and
 * deserializes the streamed body into a sequence of user records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using BIApiGateway.DTO.UserManagement;
using SolsaTec.Client.Extensions;
using Microsoft.Extensions.Logging;

namespace SolsaTec.Client.Services;

public class GlobalUserManagementClient : IGlobalUserManagementClient
{
    private readonly HttpClient _httpClient;
    private readonly ILogger<GlobalUserManagementClient> _logger;

    public GlobalUserManagementClient(HttpClient httpClient, ILogger<GlobalUserManagementClient> logger)
    {
        _httpClient = httpClient;
        _logger = logger;
    }

    public async Task<IEnumerable<GlobalUserManagementUserDto>> ListAllUsers()
    {
        var request = new HttpRequestMessage(HttpMethod.Get, "Users");
        request.EnableBrowserResponseStreaming();
        // ResponseHeadersRead returns once headers arrive, leaving the body to be read by
        // ReadFromJsonAsync.
        var response = await _httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);
        // A non-success status throws here; a JSON null body is turned into an empty sequence.
        response.EnsureSuccessStatusCode();
        var users = await response.Content.ReadFromJsonAsync<IEnumerable<GlobalUserManagementUserDto>>();
        return users ?? Enumerable.Empty<GlobalUserManagementUserDto>();
    }
}
