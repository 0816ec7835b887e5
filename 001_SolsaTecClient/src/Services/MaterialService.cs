/*
 * Reads site materials over HTTP, using the category enum's name as the first path segment after
 * the base address. ListMaterials fetches a category's list, and DownloadMaterial and GetVideoUrl
 * address one document in it. FindDocToOpen lists a category, then picks a document by display
 * name. SiteMaterial is the item shape the list deserialises into.
 */
using SolsaTec.Client.Services.Interfaces;
using System.Net.Http.Json;

namespace SolsaTec.Client.Services
{
    public class MaterialService : IMaterialService
    {
        private HttpClient _http { get; }

        public MaterialService(HttpClient http)
        {
            _http = http;
        }

        public async Task<List<SiteMaterial>> ListMaterials(
            MaterialCategory category, 
            int? thumbnailImageHeight = null, 
            int? thumbnailImageWidth = null)
        {
            // Null sizes leave the query values empty, for example
            // "/Training?thumbnailImageHeight=&thumbnailImageWidth=".
            var url = $"{_http.BaseAddress}/{category}?thumbnailImageHeight={thumbnailImageHeight}&thumbnailImageWidth={thumbnailImageWidth}";

            var result = await _http.GetFromJsonAsync<List<SiteMaterial>>(url);
            // A JSON null body becomes an empty list rather than null.
            return result ?? new();
        }

        public async Task<HttpResponseMessage> DownloadMaterial(int documentId, MaterialCategory category)
        {
            var url = $"{_http.BaseAddress}/{category}/{documentId}/download";

            // The status is not checked here; the caller receives the response as is.
            return await _http.GetAsync(url);
        }

        public async Task<string> GetVideoUrl(int documentId, MaterialCategory category, int accessDurationSeconds)
        {
            var url = $"{_http.BaseAddress}/{category}/{documentId}/view?accessDurationSeconds={accessDurationSeconds}";
            // GetStringAsync throws on a non-success status, so failures reach the caller as
            // exceptions.
            return await _http.GetStringAsync(url);
        }


        public async Task<SiteMaterial> FindDocToOpen(string documentName, MaterialCategory documentCategory)
        {
            // Only these six categories are accepted; any other value throws before a request is
            // made.
            List<SiteMaterial> materialList = documentCategory switch
            {
                MaterialCategory.Compliance                  => await ListMaterials(MaterialCategory.Compliance),
                MaterialCategory.Marketing                   => await ListMaterials(MaterialCategory.Marketing),
                MaterialCategory.ImportantUpdates            => await ListMaterials(MaterialCategory.ImportantUpdates),
                MaterialCategory.SupportCenter               => await ListMaterials(MaterialCategory.SupportCenter),
                MaterialCategory.Training                    => await ListMaterials(MaterialCategory.Training),
                MaterialCategory.ContractingTrainingMaterials => await ListMaterials(MaterialCategory.ContractingTrainingMaterials),
                _                                             => throw new Exception("Invalid type for document category")
            };
            foreach (var document in materialList)
            {
                // The compare ignores case, and the first match in list order wins.
                if (document.DisplayName.ToLower().Equals(documentName.ToLower()))
                {
                    return document;
                }
            }
            // No match returns a default item with DocumentId 0 and empty strings, not null.
            return new SiteMaterial();
        }
    }
    public class SiteMaterial
    {
        public int DocumentId { get; set; }
        public string DisplayName { get; set; } = String.Empty;
        public string Description { get; set; } = String.Empty;
        public string ThumbnailUri { get; set; } = String.Empty;
        public string CategoryTier2 { get; set; } = String.Empty;
        public bool FetchingMaterial { get; set; } = false;
        public string ExternalLinkUrl { get; set; } = String.Empty;
        public DocumentType DocumentType { get; set; }
    }
}
