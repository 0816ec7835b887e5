/*
 * Lists marketing materials and fetches one file's HTTP response by blob name.
 */
using BIApiGateway.DTO;

namespace SolsaTec.Client.Services.Interfaces;

public interface IMarketingService
{
    Task<IEnumerable<MarketingMaterialDTO>> GetMarketingMaterials();
    Task<HttpResponseMessage> GetMarketingMaterial(string blobName);
}
