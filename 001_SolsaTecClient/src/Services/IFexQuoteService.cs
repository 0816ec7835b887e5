/*
 * Declares listing the carrier links as a read-only list.
 */
using BIApiGateway.DTO.SalesTools;

namespace SolsaTec.Client.Services;

public interface IFexQuoteService
{
    Task<IReadOnlyList<FexCarrierLinkDto>> ListCarrierLinks();
}
