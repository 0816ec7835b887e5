/*
 * Client for workflow, support-menu, form and document endpoints under the injected client's base
 * address. Most reads go through TryGetEndpointOrDefaultAsync, which logs any failure and returns
 * a caller-supplied empty list, so callers see empty data instead of exceptions. Ticket creation
 * records a failure inside the returned DTO, while the CRS delivery and document-URL calls let
 * errors propagate. Document links take two steps: a POST mints a token, and the token is then
 * embedded in the retrieval URL.
 */
using System.Net.Http.Json;

using AldaLorApiGateway.DTO;

using Microsoft.Extensions.Logging;

namespace SolsaTec.Services;

public class GentechApiService : IGentechApiService
{
    private readonly HttpClient _httpClient;
    private readonly ILogger<GentechApiService> _logger;

    /// <summary>
    /// Used by the ticket, menu-tree, form and token reads: nulls are skipped when writing and
    /// property names match in any case.
    /// </summary>
    private readonly System.Text.Json.JsonSerializerOptions
        _defaultJsonSerializerOptions = new System.Text.Json.JsonSerializerOptions()
        {
            DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull,
            PropertyNameCaseInsensitive = true,
            Converters =
            {
                // supports the conversion of JSON object => inferred .NET Type (stops JSON objects => JsonElement)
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
        return await TryGetEndpointOrDefaultAsync<List<GentechWorkflowRetrieveTicketDTO>>($"retrieveworkflowtickets?ticketCondition={Uri.EscapeDataString(ticketCondition ?? string.Empty)}", new List<GentechWorkflowRetrieveTicketDTO>(), _defaultJsonSerializerOptions);
    }

    public async Task<List<GentechGuidedSupportTreeItemDTO>> RetrieveGuidedSupportMenuTree()
    {
        return await TryGetEndpointOrDefaultAsync<List<GentechGuidedSupportTreeItemDTO>>("retrieveguidedsupportmenutree", new List<GentechGuidedSupportTreeItemDTO>(), _defaultJsonSerializerOptions);
    }

    public async Task<List<GentechWorkflowClientDTO>> RetrieveWorkflowClients()
    {
        // No options are passed, so the shared converter and null-handling settings are not
        // applied to this read.
        return await TryGetEndpointOrDefaultAsync<List<GentechWorkflowClientDTO>>("retrieveworkflowclients", new List<GentechWorkflowClientDTO>());
    }

    public async Task<List<GentechWorkflowCustodianAccountDTO>> RetrieveWorkflowCustodianAccounts(int accountId)
    {
        return await TryGetEndpointOrDefaultAsync<List<GentechWorkflowCustodianAccountDTO>>($"retrieveworkflowcustodianaccounts?accountId={accountId}", new List<GentechWorkflowCustodianAccountDTO>());
    }

    public async Task<List<GentechFormTreeItemDTO>> RetrieveForm()
    {
        return await TryGetEndpointOrDefaultAsync<List<GentechFormTreeItemDTO>>("retrieveform", new List<GentechFormTreeItemDTO>(),
             _defaultJsonSerializerOptions);
    }
    public async Task<GentechWorkflowCreateTicketV2DTO> CreateWorkflowTicketV2(GentechWorkflowCreateTicketRequestV2 ticketRequest)
    {
        try
        {
            var response = await _httpClient.PostAsJsonAsync($"{_httpClient.BaseAddress}/createworkflowticketv2", ticketRequest);
            var data = await response.Content.ReadAsStringAsync();
            // Deserialized with the serializer's default, case-sensitive options and without
            // checking the response status code.
            return System.Text.Json.JsonSerializer.Deserialize<GentechWorkflowCreateTicketV2DTO>(data);
        }
        catch (Exception e)
        {
            // Any failure, including network errors or malformed JSON, comes back as an
            // unsuccessful DTO with ticket_id "-1" and the exception message.
            var ret =  new GentechWorkflowCreateTicketV2DTO();
            ret.success = false;
            ret.message = e.Message;
            ret.ticket_id = "-1";
            return ret;
        }
    }

    public async Task<bool> SendCrsDeliveryRequest(string email)
    {
        var response = await _httpClient.PostAsJsonAsync($"{_httpClient.BaseAddress}/formcrsdeliveryrequest", new { Email = email });
        // Only the status code is reported; exceptions thrown by the POST itself reach the caller.
        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Each call requests a fresh token and returns the retrieval URL that contains it; errors from
    /// GetToken propagate.
    /// </summary>
    public async Task<string> BuildDocumentUrl(int documentId, bool download)
    {
        string token = await GetToken(documentId, download);
        return $"{_httpClient.BaseAddress}/retrievedocument/{token}";
    }

    public string GetAttachmentUrl()
    {
       // Only builds a URL; no request is made here.
       return $"{_httpClient.BaseAddress}/addworkflowattachmentsv2";
    }

    private async Task<string> GetToken(int documentId, bool download)
    {
        // Sends an empty body, with the document id in the path and the flag in the query, e.g. id
        // 42 with download true gives createtoken/42?download=True.
        var response = await _httpClient.PostAsync($"{_httpClient.BaseAddress}/createtoken/{documentId}?download={download}", new StringContent(""));
        // A non-success status throws here, before the body is read.
        response.EnsureSuccessStatusCode();

        var result = await System.Text.Json.JsonSerializer.DeserializeAsync<GentechDocumentToken>(
            await response.Content.ReadAsStreamAsync(),
            _defaultJsonSerializerOptions
        );

        return result.Token;
    }

    private async Task<T> TryGetEndpointOrDefaultAsync<T>(string endpoint, T defaultValue, System.Text.Json.JsonSerializerOptions? options = null)
    {
        try
        {
            // The endpoint is appended to BaseAddress after a slash; a JSON null body also falls
            // back to defaultValue.
            var result = await _httpClient.GetFromJsonAsync<T>($"{_httpClient.BaseAddress}/{endpoint}", options);
            return result ?? defaultValue;
        }
        catch (Exception e)
        {
            // Every exception type is caught, so apart from this warning a failure looks the same
            // as an empty result.
            _logger.LogWarning(e, "Error calling Gentech API");
            return defaultValue;
        }
    }
}

/// <summary>
/// Shape of the createtoken response; the shared options let a token property of any casing bind
/// here.
/// </summary>
public class GentechDocumentToken
{
    public string Token { get; set; }
}
