/*
 * Gets the list of marketing materials and single material files from the v2 API under the
 * client's base address. Either call returns null if it raises AccessTokenNotAvailableException,
 * so callers must check for null.
 */
using BIApiGateway.DTO;
using BusinessBuilderMVC.Shared.ViewModels;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace SolsaTec.Services
{
    public class MarketingService: IMarketingService
    {
        public HttpClient _Http { get; }

        public MarketingService(HttpClient http)
        {
            _Http = http;
        }

        public async Task<IEnumerable<MarketingMaterialDTO>> GetMarketingMaterials()
        {
            try
            {
              return await _Http.GetFromJsonAsync<IEnumerable<MarketingMaterialDTO>>($"{_Http.BaseAddress}/v2/Materials");
            }
            catch (AccessTokenNotAvailableException)
            {
                return null;
            }
        }

        public async Task<HttpResponseMessage> GetMarketingMaterial(string blobName)
        {
            try
            {
                // The blob name is escaped with Uri.EscapeDataString, so "a b/c.pdf" is sent as
                // "a%20b%2Fc.pdf" and stays one query value. The raw response comes back
                // undisposed, and the caller must check its status and read its content.
                return await _Http.GetAsync($"{_Http.BaseAddress}/v2/Material?blobName={Uri.EscapeDataString(blobName)}");
            }
            catch (AccessTokenNotAvailableException)
            {
                return null;
            }
        }
    }
}
