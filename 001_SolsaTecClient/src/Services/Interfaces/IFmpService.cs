/*
 * Market data calls: the next market event, full quotes for several symbols, and chart values for
 * one symbol.
 */
using BrokersFinancialApiGateway.DTO;

namespace SolsaTec.Client.Services.Interfaces;

public interface IFmpService
{
    Task<FmpMarketCountdown> RetrieveNextMarketEvent();
    Task<List<FmpQuoteFull>> RetrieveQuoteFull(IEnumerable<string> symbol);
    Task<List<double>> RetrieveChartData(string symbol);
}
