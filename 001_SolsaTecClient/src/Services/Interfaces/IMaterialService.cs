/*
 * Site materials per MaterialCategory: list them with an optional thumbnail size, download one by
 * document id, get a video address with an access duration in seconds, or find one by name.
 */
namespace SolsaTec.Client.Services.Interfaces;

public interface IMaterialService
{
    Task<List<SiteMaterial>> ListMaterials(MaterialCategory category, int? thumbnailImageHeight = null, int? thumbnailImageWidth = null);
    Task<HttpResponseMessage> DownloadMaterial(int documentId, MaterialCategory category);
    Task<string> GetVideoUrl(int documentId, MaterialCategory category, int accessDurationSeconds);
    Task<SiteMaterial> FindDocToOpen(string documentName, MaterialCategory documentCategory);
}
