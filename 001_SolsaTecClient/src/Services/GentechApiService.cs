/*
 * Wraps calls to a Gentech API, with paths relative to the HttpClient's base address. The read
 * methods go through TryGetEndpointOrDefaultAsync, which turns any exception or null body into the
 * caller's default, so they return empty lists instead of throwing. Ticket creation likewise turns
 * exceptions into a failure result. A document link takes two steps: a token is requested by POST,
 * then embedded in a retrieval URL.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using BrokersFinancialApiGateway.DTO;
using Microsoft.Extensions.Logging;

namespace SolsaTec.Client.Services
{
    public class GentechApiService : Interfaces.IGentechApiService
    {
        private readonly HttpClient _httpClient;
        private readonly ILogger<GentechApiService> _logger;

        /// <summary>
        /// Settings shared by most reads and by token parsing: case-insensitive property matching,
        /// nulls omitted when writing, and ObjectToInferredTypesConverter registered.
        /// </summary>
        private readonly JsonSerializerOptions _defaultJsonSerializerOptions = new JsonSerializerOptions
        {
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
            PropertyNameCaseInsensitive = true,
            Converters =
            {
                new ObjectToInferredTypesConverter()
            }
        };

        public GentechApiService(HttpClient httpClient, ILogger<GentechApiService> logger)
        {
            _httpClient = httpClient;
            _logger = logger;
        }

        public async Task<List<GentechWorkflowRetrieveTicketDTO>> RetrieveWorkflowTickets(string ticketCondition)
        {
            // A null condition is sent as an empty string, and the value is escaped, so a
            // condition of a b&c goes out as a%20b%26c.
            return await TryGetEndpointOrDefaultAsync<List<GentechWorkflowRetrieveTicketDTO>>(
                "retrieveworkflowtickets?ticketCondition=" + Uri.EscapeDataString(ticketCondition ?? string.Empty), new List<GentechWorkflowRetrieveTicketDTO>(), _defaultJsonSerializerOptions);
        }

        public async Task<List<GentechGuidedSupportTreeItemDTO>> RetrieveGuidedSupportMenuTree()
        {
            return await TryGetEndpointOrDefaultAsync<List<GentechGuidedSupportTreeItemDTO>>(
                "retrieveguidedsupportmenutree", new List<GentechGuidedSupportTreeItemDTO>(), _defaultJsonSerializerOptions);
        }

        public async Task<List<GentechWorkflowClientDTO>> RetrieveWorkflowClients()
        {
            // Neither this read nor the custodian-account read passes options, so both use
            // GetFromJsonAsync's defaults without the custom converter.
            return await TryGetEndpointOrDefaultAsync<List<GentechWorkflowClientDTO>>("retrieveworkflowclients", new List<GentechWorkflowClientDTO>());
        }

        public async Task<List<GentechWorkflowCustodianAccountDTO>> RetrieveWorkflowCustodianAccounts(int accountId)
        {
            return await TryGetEndpointOrDefaultAsync<List<GentechWorkflowCustodianAccountDTO>>($"retrieveworkflowcustodianaccounts?accountId={accountId}", new List<GentechWorkflowCustodianAccountDTO>());
        }

        public async Task<List<GentechFormTreeItemDTO>> RetrieveForm()
        {
            return await TryGetEndpointOrDefaultAsync< List<GentechFormTreeItemDTO>>(
                "retrieveform", new List<GentechFormTreeItemDTO>(), _defaultJsonSerializerOptions);
        }

        public async Task<GentechWorkflowCreateTicketV2DTO> CreateWorkflowTicketV2(GentechWorkflowCreateTicketRequestV2 ticketRequest)
        {
            try
            {
                var response = await _httpClient.PostAsJsonAsync("createworkflowticketv2", ticketRequest);

                // The body is deserialized whatever the status code, using default serializer
                // settings, so property names must match the DTO's exactly.
                return JsonSerializer.Deserialize<GentechWorkflowCreateTicketV2DTO>(await response.Content.ReadAsStringAsync());
            }
            catch (Exception e)
            {
                // Any failure, whether network or parsing, becomes an unsuccessful result carrying
                // the exception message and ticket_id "-1".
                return new GentechWorkflowCreateTicketV2DTO()
                {
                    success = false,
                    message = e.Message,
                    ticket_id = "-1"
                };
            }
        }

        public async Task<bool> SendCrsDeliveryRequest(string email)
        {
            var response = await _httpClient.PostAsJsonAsync("formcrsdeliveryrequest", new {email});
            // Only the status is reported; transport exceptions are not caught and reach the
            // caller.
            return response.IsSuccessStatusCode;
        }

        public async Task<string> BuildDocumentUrl(int documentId, bool download)
        {
            var documentToken = await GetToken(documentId, download);
            // The base address is joined without a separator, so it must end in a slash to form a
            // valid path; a failed token request throws from GetToken.
            return $"{_httpClient.BaseAddress}retrievedocument/{documentToken}";
        }

        public string GetAttachmentUrl() => $"{_httpClient.BaseAddress}addworkflowattachmentsv2";

        private async Task<string> GetToken(int documentId, bool download)
        {
            // The flag is formatted with bool.ToString, so the query reads download=True or
            // download=False.
            var response = await _httpClient.PostAsync($"createtoken/{documentId}?download={download}", new StringContent(""));
            response.EnsureSuccessStatusCode();

            var documentTokenResult = await JsonSerializer.DeserializeAsync<GentechDocumentToken>(await response.Content.ReadAsStreamAsync(), _defaultJsonSerializerOptions);
            return documentTokenResult?.Token;
        }

        /// <summary>
        /// Exceptions are logged as a warning and swallowed, and a JSON null also falls back to
        /// defaultValue, so callers get their default either way.
        /// </summary>
        private async Task<T> TryGetEndpointOrDefaultAsync<T>(string endpoint, T defaultValue, JsonSerializerOptions options = null) 
        {
            try
            {
                var result = await _httpClient.GetFromJsonAsync<T>(endpoint, options);
                return result ?? defaultValue;
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Error calling Gentech API");
                return defaultValue;
            }
        }
    }

    public class GentechDocumentToken
    {
        public string Token { get; set; } = string.Empty;
    }
}
