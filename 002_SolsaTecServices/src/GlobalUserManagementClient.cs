/*
 * Lists every user from the relative Users endpoint, resolved against the client's base address,
 * and deserializes the JSON body into user DTOs.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using BIApiGateway.DTO.UserManagement;
using SolsaTec.Services.Extensions;
using Microsoft.Extensions.Logging;

namespace SolsaTec.Services
{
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
            using var req = new HttpRequestMessage(HttpMethod.Get, "Users");
            req.EnableBrowserResponseStreaming();
            // ResponseHeadersRead returns once the headers arrive, so the body is read from the
            // stream afterward; the response is disposed when the method ends.
            using var response = await _httpClient.SendAsync(req, HttpCompletionOption.ResponseHeadersRead);
            // A non-success status throws before any JSON is read.
            response.EnsureSuccessStatusCode();

            return await response.Content.ReadFromJsonAsync<IEnumerable<GlobalUserManagementUserDto>>();

        }
    }
}
