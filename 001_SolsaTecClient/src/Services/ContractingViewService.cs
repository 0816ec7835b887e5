/*
 * Loads contract status, commission levels and requirement documents for a wholesaler, and
 * enriches contracts with carrier logos and cached edits. The three list methods share one path.
 * They fetch contracts, fetch the ids of contracts that have cache entries, and post the distinct
 * carrier ids to get logos. They then overlay cache data on each cached contract, which costs one
 * request per cached contract. ApplyCacheData mutates the contract it is given and returns that
 * same instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using SolsaTec.Shared.Helpers;
using SolsaTec.Shared.Models.ContractingModels;
using IContractRequirementDocument = SolsaTec.Shared.Models.ContractingModels.IContractRequirementDocument;

namespace SolsaTec.Client.Services
{
    public class ContractingViewService : IContractingViewService
    {
        private readonly HttpClient _httpClient;

        public ContractingViewService(HttpClient httpClient)
        {
            _httpClient = httpClient;
            // HttpClient accepts a Timeout change only before it sends its first request, so this
            // constructor must run before the injected client is used; the limit applies to every
            // request this service makes.
            _httpClient.Timeout = TimeSpan.FromMinutes(5);
        }

        public async Task<List<ContractStatus>> ListContractStatusForWholesaler(Guid wholesalerId) =>
            await GetContracts($"api/wholesalers/{wholesalerId}/contractstatus");
        public async Task<List<ContractStatus>> ListContractStatusForSubshop(Guid wholesalerId) =>
            await GetContracts($"api/wholesalers/{wholesalerId}/subshops/contractstatus");
        public async Task<List<ContractStatus>> ListContractStatusForAgent(Guid wholesalerId) =>
            await GetContracts($"api/wholesalers/{wholesalerId}/agents/contractstatus");

        public async Task<ContractStatus> GetContractDetail(Guid wholesalerId, Guid contractDetailId)
        {
            var contract = await _httpClient.GetFromJsonAsync<ContractStatus>($"api/wholesalers/{wholesalerId}/contractstatus/{contractDetailId}");

            // A missing body, or one equal to a freshly constructed ContractStatus as judged by
            // that type's Equals, is reported as null, and no logo or cache request is made.
            if (contract == null || contract.Equals(new ContractStatus())) { return null; }

            var response = await _httpClient.GetAsync($"api/Contracting/DetailLogo/{contract.CarrierId}");

            if (response.IsSuccessStatusCode)
            {
                var imageUri = await response.Content.ReadAsStringAsync();

                // Only bodies shorter than 500 characters are taken as the logo URI: a
                // 120-character URI is kept, a 600-character body is dropped. A failed logo
                // request leaves the logo unchanged.
                if (imageUri.Length < 500)
                {
                    contract.CarrierLogoUri = await response.Content.ReadAsStringAsync();
                }
            }

            contract = await ApplyCacheData(contract);

            return contract;
        }

        public async Task<List<ContractCommissionLevel>> GetContractCommissionLevels(Guid wholesalerId, Guid contractDetailId)
        {
            var commissionLevels = await _httpClient.GetFromJsonAsync<IEnumerable<ContractCommissionLevel>>($"api/wholesalers/{wholesalerId}/contractdetail/{contractDetailId}/levels");

            // A null or empty result gives a new empty list; otherwise levels come back sorted
            // ascending by LevelDepth, so depths 3, 1, 2 become 1, 2, 3.
            if (commissionLevels == null || commissionLevels.Count() == 0) 
            {
                return new List<ContractCommissionLevel>();
            }

            return commissionLevels.OrderBy(x => x.LevelDepth).ToList();
        }

        public async Task<ICollection<IContractRequirementDocument>> GetContractDocuments(Guid wholesalerId, Guid contractDetailId)
        {
            // Demo tenants get two fixed sample documents dated one day back, with no HTTP call.
            if (TenantTypeHelper.IsDemo(wholesalerId.ToString()))
            {
                return new List<IContractRequirementDocument>() { 
                    new ContractRequirementDocument("Sample document", "Demo Agent", "pdf", 99999999, 99999999, 99999999, DateTime.Now.AddDays(-1)) ,
                    new ContractRequirementDocument("Sample document", "Demo Principal", "pdf", 99999998, 99999998, 99999998, DateTime.Now.AddDays(-1))
                };
            }

            var response = await _httpClient.GetAsync($"api/contractdetail/{contractDetailId}/documents");
            response.EnsureSuccessStatusCode();

            var contractRequirementDocumentResult = await response.Content.ReadFromJsonAsync<GetContractDocumentEndpointResult>() ?? new GetContractDocumentEndpointResult();

            // Union merges the fetched documents with the cached ones and drops any that compare
            // equal under the element type's equality, keeping the first occurrence.
            return contractRequirementDocumentResult.ContractRequirementDocuments.Union(contractRequirementDocumentResult.ContractRequirementDocumentCache).ToList();
        }

        private async Task<List<ContractStatus>> GetContracts(string requestUri)
        {
            var contracts = await _httpClient.GetFromJsonAsync<ICollection<ContractStatus>>(requestUri);
            // An empty contract list returns early, so no cache-key or logo request is sent.
            if (contracts == null || contracts.Count == 0) { return new List<ContractStatus>(); }
            var logos = new Dictionary<int, string>();

            var cacheKeys = await _httpClient.GetFromJsonAsync<IEnumerable<Guid>>($"api/Contracting/GetContractCacheKeys");

            var ids = contracts.Where(x => x.CarrierId.HasValue).Select(x => x.CarrierId).Distinct().ToHashSet();

            var response = await _httpClient.PostAsJsonAsync("api/Contracting/ClientLogos", ids);

            if (response.IsSuccessStatusCode)
            {
                // If the logo request fails, the empty dictionary stays in place, and every
                // contract's logo is then set to null below.
                logos = await response.Content.ReadFromJsonAsync<Dictionary<int, string>>();
            }

            var contractList = contracts.ToList();
            
            for ( var i = 0; i < contractList.Count; i++)
            {
                var contract = contractList[i];
                
                if (logos != null)
                {
                    contract.CarrierLogoUri = logos.Where(d => d.Key == contract.CarrierId).Select(d => d.Value).FirstOrDefault();
                }

                if (cacheKeys != null)
                {
                    if (cacheKeys.Any(x => x == contract.ContractId))
                    {
                        // The result is not written back to the list. The list still sees the
                        // changes because ApplyCacheData edits and returns the same instance.
                        contract = await ApplyCacheData(contract);
                    }
                }
            }

            return contractList;
        }

        private async Task<ContractStatus> ApplyCacheData(ContractStatus contract)
        {
            var response = await _httpClient.GetAsync($"api/Contracting/GetContractCache/{contract.ContractId}");

            var contractCacheData = await response.Content.ReadAsStringAsync();

            // The body is read whatever the status code. An empty body means there is no cache,
            // and the contract is returned untouched.
            if (String.IsNullOrEmpty(contractCacheData)) { return contract; }

            var jsonSerializerOptions = new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true,
            };

            var cache = JsonSerializer.Deserialize<ContractCache>(contractCacheData, jsonSerializerOptions);

            if (cache == null) { return contract; }

            // A cache is used only if it is more than two minutes newer than the contract. With
            // the cache written at minute 10, a contract modified at minute 9 wins (9 > 8), so the
            // cache is deleted on the server and ignored. A contract modified at minute 7 gets the
            // cache applied.
            if ((contract.LastModifiedDate > cache.LastModifiedDate.AddMinutes(-2)))
            {
                await _httpClient.DeleteAsync($"api/Contracting/DeleteContractCache/{contract.ContractId}");
                return contract;
            }

            // Cached requirements with no matching RequirementId on the contract are skipped, and
            // null cached fields leave the contract's values in place.
            foreach (var cacheRequirement in cache.Requirements)
            {
                var contractRequirement = contract.ContractRequirements.FirstOrDefault(x => x.RequirementId == cacheRequirement.Key);
                if (contractRequirement != null)
                {
                    if (cacheRequirement.Value.ResponsibleParty != null)
                    {
                        contractRequirement.ResponsibleParty = cacheRequirement.Value.ResponsibleParty;
                    }

                    if (cacheRequirement.Value.Status != null)
                    {
                        contractRequirement.CRMRequirementStatus = cacheRequirement.Value.Status;
                    }

                    foreach (var cacheComment in cacheRequirement.Value.Comments)
                    {
                        // A cached comment is added only when its CommentId is not already
                        // present; existing comments are never replaced.
                        var contractRequirementComment = contractRequirement.Comments.FirstOrDefault(x => x.CommentId == cacheComment.Key);
                        if (contractRequirementComment == null)
                        {
                            contractRequirement.Comments.Add(cacheComment.Value);
                        }
                    }
                }
            }

            return contract;
        }
    }
}
