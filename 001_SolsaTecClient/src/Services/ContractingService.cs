/*
 * Sends requirement changes for a contract to api/contracting, relative to the client's base
 * address, and downloads contracting documents. RequirementUrl builds every requirement address as
 * api/contracting/{contractId}/requirements/{requirementId}/{action}. Every method calls
 * EnsureSuccessStatusCode, so a non-success status throws HttpRequestException instead of
 * returning a result.
 */
using System.Net.Http.Json;
using SolsaTec.Shared.Enums.ContractingEnums;
using SolsaTec.Shared.Models.ContractingModels;

namespace SolsaTec.Client.Services;

public class ContractingService : IContractingService
{
    private readonly HttpClient _httpClient;

    public ContractingService(HttpClient httpClient)
    {
        _httpClient = httpClient;
    }

    /// <summary>
    /// The requirement id is taken from the comment itself, and the method returns the comment read
    /// back from the response body.
    /// </summary>
    public async Task<ContractRequirementComment> AddRequirementCommentAsync(Guid contractId, ContractRequirementComment comment)
    {
        var response = await _httpClient.PostAsJsonAsync(RequirementUrl(contractId, comment.RequirementId, "comments"), comment);
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<ContractRequirementComment>();
    }

    /// <summary>
    /// Sends no body; the surelc action segment alone selects the change.
    /// </summary>
    public async Task UpdateRequirementSureLcAsync(Guid contractId, Guid requirementId) =>
        (await _httpClient.PutAsync(RequirementUrl(contractId, requirementId, "surelc"), null)).EnsureSuccessStatusCode();

    public async Task UpdateRequirementUplineAsync(Guid contractId, Guid requirementId, string upline) =>
        (await _httpClient.PutAsJsonAsync(RequirementUrl(contractId, requirementId, "upline"), new { upline })).EnsureSuccessStatusCode();

    public async Task UpdateRequirementLevelAsync(Guid contractId, Guid requirementId, Guid contractDetailId, Guid levelId, string levelName) =>
        (await _httpClient.PutAsJsonAsync(RequirementUrl(contractId, requirementId, "level"), new { contractDetailId, levelId, levelName })).EnsureSuccessStatusCode();

    public async Task<ContractingDocument> GetDocumentAsync(Guid id, FileIdType type)
    {
        var response = await _httpClient.GetAsync($"api/contracting/documents/{type}/{id}");
        response.EnsureSuccessStatusCode();
        // Quotes around the Content-Disposition file name are trimmed, so "a.pdf" becomes a.pdf,
        // and a missing header gives a null name or type.
        return new ContractingDocument(
            await response.Content.ReadAsByteArrayAsync(),
            response.Content.Headers.ContentDisposition?.FileName?.Trim('"', '\''),
            response.Content.Headers.ContentType?.MediaType);
    }

    private static string RequirementUrl(Guid contractId, Guid requirementId, string action) =>
        $"api/contracting/{contractId}/requirements/{requirementId}/{action}";
}

public record ContractingDocument(byte[] Data, string Name, string Type);
