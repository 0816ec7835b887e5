/*
 * Passes market calls through to an injected IFmpService: each of its three methods awaits the
 * same-named service method with the same arguments and returns the result unchanged, so all
 * behaviour comes from the implementation given to the constructor.
 */
using BrokersFinancialApiGateway.DTO;
using SolsaTec.Client.Services.Interfaces;

namespace SolsaTec.Client.Shared.AldaLor
{
    public class Fmp
    {
        protected IFmpService FmpService;
        public Fmp(IFmpService fmpService)
        {
            FmpService = fmpService;
        }
        public async Task<FmpMarketCountdown> RetrieveNextMarketEvent()
        {
            return await FmpService.RetrieveNextMarketEvent();
        }
        public async Task<List<FmpQuoteFull>> RetrieveQuoteFull(string[] Symbol)
        {
            return await FmpService.RetrieveQuoteFull(Symbol);
        }
        public async Task<List<double>> RetrieveChartData(string Symbol)
        {
            return await FmpService.RetrieveChartData(Symbol);
        }
}
}
