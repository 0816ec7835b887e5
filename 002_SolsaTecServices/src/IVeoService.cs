/*
 * Declares asynchronous reads of users, alert counts per subscription list, alert detail rows as
 * ExpandoObject within a date range, and one AlertSummary.
 */
using System.Dynamic;
using AldaLorApiGateway.DTO;

namespace SolsaTec.Services;

public interface IVeoService
{
    Task<List<VEOUser>> GetUsers();
    Task<List<VEOAlertCount>> RetrieveAlertSummaryBySubscription(List<string> alertSubscription);
    Task<List<ExpandoObject>> RetrieveAlertDetail(List<string> alertSubscription, bool unreadOnly, DateTime fromDate, DateTime toDate);
    Task<AlertSummary> RetrieveAlertSummary();
}
