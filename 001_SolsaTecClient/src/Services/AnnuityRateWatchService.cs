/*
 * Builds a link to an external annuity-rate page for the signed-in user. The link joins a
 * configured base URL (with a built-in fallback), the user's escaped email as the ptid value, and
 * a key fetched from the API's /v2/Key endpoint.
 */
using SolsaTec.Client.Services.Interfaces;
using SolsaTec.Client.Shared.User;
using SolsaTec.Shared;

namespace SolsaTec.Client.Services
{
    public class AnnuityRateWatchService : IAnnuityRateWatchService
    {
        public HttpClient _Http { get; }
        private readonly string _Url;
        public AnnuityRateWatchService(HttpClient http, IConfiguration configuration)
        {
            _Http = http;
            _Url = configuration["AnnuityRateWatchUrl"] ?? "https://members.annuityratewatch.com/alvanix/?&ptid=";
        }
        public async Task<string> GetUrlAsync(UserAccount userAccount)
        {
            var annuityRateWatchKey = await GetKeyAsync();
            // The supported user's email wins over the account's own primary email whenever it is
            // non-null.
            var annuityRateWatchPtid = userAccount.SupportedUser_PrimaryEmail ?? userAccount.PrimaryEmail;
            return _Url + Uri.EscapeDataString(annuityRateWatchPtid ?? string.Empty) + "&key=" + annuityRateWatchKey;
        }

        private async Task<string> GetKeyAsync()
        {
            try
            {
                return await _Http.GetStringAsync($"{_Http.BaseAddress}/v2/Key");
            }
            catch
            {
                return null;
            }
        }


    }
}
