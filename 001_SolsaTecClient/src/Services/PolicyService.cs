/*
 * Reads and downloads the attachments of a case from an HTTP API, scoped to the wholesaler in the
 * client configuration. Each method reads WholesalerId at call time and builds its URL on top of
 * HttpClient.BaseAddress. Listing deserializes JSON. Preview and download return the raw bytes
 * with media type and file name in a DocumentFileInfo. Download streams the body through
 * ContentHelper with a progress callback and logs how long the read took. The upload URL is only
 * built, not requested.
 */
using SolsaTec.Client.Extensions;
using SolsaTec.Client.Services.Interfaces;
using SolsaTec.Shared;
using SolsaTec.Shared.Services;
using Microsoft.Extensions.Logging;
using System.Net.Http.Json;

namespace SolsaTec.Client.Services;

public class PolicyService : IPolicyService
{
    private readonly IClientConfigurationService _clientConfigurationService;
    private readonly ContentHelper _contentHelper;
    private readonly ILogger<PolicyService> _logger;
    public HttpClient _httpClient { get; }


    public PolicyService(HttpClient httpClient, IClientConfigurationService clientConfigurationService, ContentHelper contentHelper, ILogger<PolicyService> logger)
    {
        _clientConfigurationService = clientConfigurationService;
        _contentHelper = contentHelper;
        _logger = logger;
        _httpClient = httpClient;
    }

    public async Task<IReadOnlyList<AttachmentInfo>> ListAttachments(Guid caseId)
    {
        var clientConfigurationService = _clientConfigurationService.ClientConfiguration;

        // A JSON null body becomes an empty array, so callers never get null; a non-success status
        // throws HttpRequestException.
        return await _httpClient.GetFromJsonAsync<AttachmentInfo[]>(
            $"{_httpClient.BaseAddress}/Wholesalers/{clientConfigurationService.WholesalerId}/Case/{caseId}/Attachments")
            ?? Array.Empty<AttachmentInfo>();
    }

    public async Task<DocumentFileInfo> GetAttachmentPagePreview(Guid caseId, int documentId, int pageNumber)
    {
        var clientConfigurationService = _clientConfigurationService.ClientConfiguration;

        var url =
            $"{_httpClient.BaseAddress}/Wholesalers/{clientConfigurationService.WholesalerId}/Case/{caseId}/Attachments/{documentId}/pages/{pageNumber}/preview";

        using var response = await _httpClient.GetAsync(url);
        response.EnsureSuccessStatusCode();

        var content = await response.Content.ReadAsByteArrayAsync();

        // The response must carry a Content-Type header with a media type; the file name stays
        // null when there is no Content-Disposition.
        return new DocumentFileInfo(content, response.Content.Headers.ContentType!.MediaType!,
            response.Content.Headers.ContentDisposition?.FileName);
    }

    public async Task<DocumentFileInfo> DownloadAttachment(Guid caseId, int documentId,
        Func<int, Task>? progressCallback)
    {
        var clientConfigurationService = _clientConfigurationService.ClientConfiguration;

        var url =
            $"{_httpClient.BaseAddress}/Wholesalers/{clientConfigurationService.WholesalerId}/Case/{caseId}/Attachments/{documentId}/download";

        using var request = new HttpRequestMessage(HttpMethod.Get, url);

        request.EnableBrowserResponseStreaming();

        // ResponseHeadersRead returns once the headers arrive, leaving the body to be read by
        // ReadBytesAsync, which is handed progressCallback.
        using var response = await _httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);
        response.EnsureSuccessStatusCode();

        // Timing starts after the headers, so the logged figure covers only reading the body.
        var start = DateTime.UtcNow;

        var result = new DocumentFileInfo(
            await _contentHelper.ReadBytesAsync(response.Content, progressCallback),
            response.Content.Headers.ContentType!.MediaType!,
            response.Content.Headers.ContentDisposition?.FileName?.Trim('\"', '\''));

        _logger.LogInformation("Content-read complete in {ellapsed:N0} ms",
            (DateTime.UtcNow - start).TotalMilliseconds);

        return result;
    }

    /// <summary>
    /// No request is made here; the caller posts to the returned URL.
    /// </summary>
    public string GetAttachmentUploadUrl(Guid caseId)
    {
        var clientConfigurationService = _clientConfigurationService.ClientConfiguration;

        return $"{_httpClient.BaseAddress}/Wholesalers/{clientConfigurationService.WholesalerId}/Case/{caseId}/Attachments";
    }
}
