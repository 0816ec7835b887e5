/*
 * Works with case attachments through paths scoped to the configured wholesaler id and a case id.
 * It can list attachments, fetch a preview of one page, stream a full download while reporting
 * progress, and build the upload URL. Previews and downloads return the bytes together with the
 * content type and file name taken from the response headers, and they throw on a non-success
 * status. Each call reads the wholesaler id from the client configuration when it runs, so that
 * configuration must already be loaded.
 */
using SolsaTec.Shared;

using SolsaTec.Shared.Services;
using SolsaTec.Services.Extensions;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using BIPolicy.DTO;

namespace SolsaTec.Services
{
    public class PolicyService : IPolicyService
    {
        private readonly IClientConfigurationService _clientConfigurationService;
        private readonly ContentHelper _contentHelper;
        private readonly ILogger<PolicyService> _logger;

        public HttpClient _Http { get; }

        public PolicyService(
            HttpClient http,
            IClientConfigurationService clientConfigurationService,
            ContentHelper contentHelper,
            ILogger<PolicyService> logger)
        {
            _clientConfigurationService = clientConfigurationService;
            _contentHelper = contentHelper;
            _logger = logger;
            _Http = http;
        }

        #region Attachment methods
        public async Task<IReadOnlyList<AttachmentInfo>> ListAttachments(Guid caseId)
        {
            // GetFromJsonAsync throws on a non-success status. The array is handed back as an
            // IReadOnlyList.
            return await _Http.GetFromJsonAsync<AttachmentInfo[]>($"{_Http.BaseAddress}/Wholesalers/{_clientConfigurationService.ClientConfiguration.WholesalerId}/Case/{caseId}/Attachments");
        }

        public async Task<DocumentFileInfo> GetAttachmentPagePreview(Guid caseId, int documentId, int pageNumber)
        {
            var uri = $"{_Http.BaseAddress}/Wholesalers/{_clientConfigurationService.ClientConfiguration.WholesalerId}/Case/{caseId}/Attachments/{documentId}/pages/{pageNumber}/preview";
            // The response is disposed when the method ends, which is after its body has been
            // copied into the byte array.
            using var response = await _Http.GetAsync(uri);
            response.EnsureSuccessStatusCode();

            // The response must carry a Content-Type header, because ContentType is read without a
            // null check. The file name is optional and becomes null when there is no
            // Content-Disposition header.
            var documentFileInfo = new DocumentFileInfo(
                bytes: await response.Content.ReadAsByteArrayAsync(),
                contentType: response.Content.Headers.ContentType.MediaType,
                fileName: response.Content.Headers.ContentDisposition?.FileName
            );
            return documentFileInfo;
        }

        public async Task<DocumentFileInfo> DownloadAttachment(Guid caseId, int documentId, Func<int, Task> progressCallback)
        {
            var uri = $"{_Http.BaseAddress}/Wholesalers/{_clientConfigurationService.ClientConfiguration.WholesalerId}/Case/{caseId}/Attachments/{documentId}/download";
            using var request = new HttpRequestMessage(HttpMethod.Get, uri);
            // This enables browser response streaming for the request. With ResponseHeadersRead,
            // SendAsync returns as soon as the headers arrive, and ContentHelper then reads the
            // body and reports progress through the callback.
            request.EnableBrowserResponseStreaming();

            using var response = await _Http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);
            response.EnsureSuccessStatusCode();

            // Timing starts after the headers have arrived, so the logged milliseconds cover only
            // reading the body, not the wait for the server.
            var start = DateTime.UtcNow;
            var documentFileInfo = new DocumentFileInfo(
                bytes: await _contentHelper.ReadBytesAsync(response.Content, progressCallback),
                contentType: response.Content.Headers.ContentType.MediaType,
                fileName: response.Content.Headers.ContentDisposition?.FileName?.Trim('"', '\'')
            );
            _logger.LogInformation("Content-read complete in {ellapsed:N0} ms", (DateTime.UtcNow - start).TotalMilliseconds);

            return documentFileInfo;
        }

        public string GetAttachmentUploadUrl(Guid caseId)
        {
            // This only builds the URL and sends no request. It is the same collection path that
            // the list call uses, and the caller uploads against it.
            return $"{_Http.BaseAddress}/Wholesalers/{_clientConfigurationService.ClientConfiguration.WholesalerId}/Case/{caseId}/Attachments";
        }
        #endregion
    }
}
