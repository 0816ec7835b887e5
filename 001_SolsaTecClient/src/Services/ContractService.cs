/*
 * Builds requests against one wholesaler's contract attachment endpoints, taking the wholesaler id
 * from the client configuration each time a URL is formed and appending the path to the HttpClient
 * base address. Listing and page previews read whole responses. The download path reads headers
 * first and then hands the body to the content helper along with a progress callback. The upload
 * method only returns a URL and sends nothing itself.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using SolsaTec.Client.Extensions;
using SolsaTec.Client.Services.Interfaces;
using SolsaTec.Shared;
using SolsaTec.Shared.Services;
using Microsoft.Extensions.Logging;

namespace SolsaTec.Client.Services
{
    public class ContractService : IContractService
    {
        private readonly IClientConfigurationService _clientConfigurationService;
        private readonly ContentHelper _contentHelper;
        private readonly ILogger<ContractService> _logger;

        public HttpClient _Http { get; }

        public ContractService(HttpClient http, IClientConfigurationService clientConfigurationService, ContentHelper contentHelper, ILogger<ContractService> logger)
        {
            _clientConfigurationService = clientConfigurationService;
            _contentHelper = contentHelper;
            _logger = logger;
            _Http = http;
        }

        public async Task<IReadOnlyList<AttachmentInfo>> ListAttachments(Guid contractId)
        {
            // GetFromJsonAsync throws on a non-success status, and a JSON null body becomes an
            // empty array, so callers never receive null.
            return await _Http.GetFromJsonAsync<AttachmentInfo[]>($"{_Http.BaseAddress}/Wholesalers/{_clientConfigurationService.ClientConfiguration.WholesalerId}/Contract/{contractId}/Attachments")
                ?? Array.Empty<AttachmentInfo>();
        }

        public async Task<DocumentFileInfo> GetAttachmentPagePreview(Guid contractId, int documentId, int pageNumber)
        {
            var url = $"{_Http.BaseAddress}/Wholesalers/{_clientConfigurationService.ClientConfiguration.WholesalerId}/Contract/{contractId}/Attachments/{documentId}/pages/{pageNumber}/preview";

            using var response = await _Http.GetAsync(url);
            response.EnsureSuccessStatusCode();

            // The media type comes from the Content-Type header and the file name from
            // Content-Disposition; when that header is absent, the name stays null.
            return new DocumentFileInfo(await response.Content.ReadAsByteArrayAsync(), response.Content.Headers.ContentType.MediaType, response.Content.Headers.ContentDisposition?.FileName);
        }

        public async Task<DocumentFileInfo> DownloadAttachment(Guid contractId, int documentId, Func<int, Task> progressCallback)
        {
            var url = $"{_Http.BaseAddress}/Wholesalers/{_clientConfigurationService.ClientConfiguration.WholesalerId}/Contract/{contractId}/Attachments/{documentId}/download";

            using var request = new HttpRequestMessage(HttpMethod.Get, url);
            request.EnableBrowserResponseStreaming();

            // ResponseHeadersRead lets the call return once headers arrive, so the body is still
            // unread when the content helper consumes it.
            using var response = await _Http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);
            response.EnsureSuccessStatusCode();
            
            // Surrounding single or double quotes are trimmed from the file name, so a quoted
            // report.pdf becomes report.pdf; the preview path keeps the raw name.
            return new DocumentFileInfo(
                await _contentHelper.ReadBytesAsync(response.Content, progressCallback),
                response.Content.Headers.ContentType.MediaType,
                response.Content.Headers.ContentDisposition?.FileName?.Trim('"', '\''));
        }

        public string GetAttachmentUploadUrl(Guid contractId)
        {
            return $"{_Http.BaseAddress}/Wholesalers/{_clientConfigurationService.ClientConfiguration.WholesalerId}/Contract/{contractId}/Attachments";
        }
    }
}
