/*
 * Fetches the Schwab enrollment page data.
 */
using BrokersFinancialApiGateway.DTO;

namespace SolsaTec.Client.Services.Interfaces;

public interface ISchwabService
{
    Task<SchwabEnrollmentDTO> RetrieveEnrollmentPage();
}
