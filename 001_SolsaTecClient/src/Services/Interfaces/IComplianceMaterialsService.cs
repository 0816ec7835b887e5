/*
 * Lists compliance material files and fetches one file's HTTP response by blob name.
 */
using BIApiGateway.DTO;

namespace SolsaTec.Client.Services.Interfaces;

public interface IComplianceMaterialsService
{
    Task<List<BlobFileInformationDTO>> GetAllComplianceMaterialsAsync();
    Task<HttpResponseMessage> GetComplianceMaterialAsync(string blobName);
}
