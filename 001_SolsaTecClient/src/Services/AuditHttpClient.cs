/*
 * Serializes an audit log entry to JSON and posts it to the relative api/Audit endpoint through
 * the injected HttpClient.
 */
using System.Text.Json;
using SolsaTec.Data;

namespace SolsaTec.Client.Services;

public class AuditHttpClient : IAuditHttpClient
{
    private readonly HttpClient _httpClient;

    public AuditHttpClient(HttpClient httpClient)
    {
        _httpClient = httpClient;
    }

    public async Task AddAuditLogAsync(AuditLog auditLog)
    {
        var content = new StringContent(JsonSerializer.Serialize(auditLog), System.Text.Encoding.UTF8, "application/json");
        var response = await _httpClient.PostAsync("api/Audit", content);
        // Non-success status codes throw HttpRequestException, so callers see a failed write
        // instead of it passing silently.
        response.EnsureSuccessStatusCode();
    }
}
