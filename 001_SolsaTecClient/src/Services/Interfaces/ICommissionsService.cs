/*
 * Declares the commission client calls: statements for a date range with a date filter and a
 * payment filter, and listing, adding and deleting carriers by name.
 */
using BICommission.DTO;

namespace SolsaTec.Client.Services.Interfaces;

public interface ICommissionsService
{
    Task<IEnumerable<CommissionStatementDTO>> GetCommissionsAsync(DateTime startDate, DateTime endDate,
        CommissionStatementDateFilterType dateFilterType, CommissionStatementPaymentFilterType paymentFilterType);
    Task<IEnumerable<CarrierDTO>> GetCarriersAsync();
    Task<string> AddCarrierAsync(string carrierName);
    Task<HttpResponseMessage> DeleteCarrierAsync(string carrierName);
}
