/*
 * Wraps the commissions endpoints under the HttpClient's base address: statements filtered by date
 * range and filter types, the carrier list, and adding or deleting a carrier. The list reads turn
 * a null JSON body into an empty list. Adding turns the response into a message string, and
 * deleting hands the raw response back.
 */
using BICommission.DTO;
using SolsaTec.Client.Services.Interfaces;
using System.Net.Http.Json;

namespace SolsaTec.Client.Services;

public class CommissionsService : ICommissionsService
{
    private readonly HttpClient _httpClient;

    public CommissionsService(HttpClient httpClient)
    {
        _httpClient = httpClient;
    }

    /// <summary>
    /// Both dates go out as yyyy-MM-dd with the time of day dropped, and the two filter enums are
    /// sent by name.
    /// </summary>
    public async Task<IEnumerable<CommissionStatementDTO>> GetCommissionsAsync(DateTime startDate, DateTime endDate,
        CommissionStatementDateFilterType dateFilterType, CommissionStatementPaymentFilterType paymentFilterType) =>
        await _httpClient.GetFromJsonAsync<List<CommissionStatementDTO>>(
            $"{_httpClient.BaseAddress}/Statements?startDate={startDate:yyyy-MM-dd}&endDate={endDate:yyyy-MM-dd}&dateFilterType={dateFilterType}&paymentFilterType={paymentFilterType}")
        ?? new List<CommissionStatementDTO>();

    public async Task<IEnumerable<CarrierDTO>> GetCarriersAsync() =>
        await _httpClient.GetFromJsonAsync<List<CarrierDTO>>($"{_httpClient.BaseAddress}/Carriers") ?? new List<CarrierDTO>();

    // An empty answer means success; otherwise the text tells why the carrier was not added.
    public async Task<string> AddCarrierAsync(string carrierName)
    {
        var response = await _httpClient.PostAsJsonAsync($"{_httpClient.BaseAddress}/Carriers", new CarrierDTO { Name = carrierName });
        if (response.IsSuccessStatusCode)
        {
            return string.Empty;
        }

        var reason = await response.Content.ReadAsStringAsync();
        return string.IsNullOrWhiteSpace(reason) ? "Error adding carrier." : reason;
    }

    /// <summary>
    /// The carrier name is escaped, so a space or slash stays inside its single path segment.
    /// </summary>
    public async Task<HttpResponseMessage> DeleteCarrierAsync(string carrierName) =>
        await _httpClient.DeleteAsync($"{_httpClient.BaseAddress}/Carriers/{Uri.EscapeDataString(carrierName)}");
}
