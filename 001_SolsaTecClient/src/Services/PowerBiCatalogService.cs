/*
 * Fetches the report list and single reports for the configured wholesaler. A single report is
 * requested with the current user's contact and that contact's account as query values, so the
 * server can scope it to them. The URL puts WholesalerId right after BaseAddress, so BaseAddress
 * must end with a slash.
 */
using SolsaTec.Client.Shared.User;
using SolsaTec.Shared;
using SolsaTec.Shared.Enums;
using SolsaTec.Shared.OpenApiClients.Contacts;
using SolsaTec.Shared.PowerBI;
using SolsaTec.Shared.Services;
using System.Net.Http.Json;

namespace SolsaTec.Client.Services;

public class PowerBiCatalogService : IPowerBiCatalogService
{
    private readonly HttpClient _httpClient;
    private readonly IClientConfigurationService _clientConfigurationService;
    private readonly IUserProvider _userProvider;
    private readonly IContactService _contactService;

    public PowerBiCatalogService(
        HttpClient httpClient, 
        IClientConfigurationService clientConfigurationService, 
        IUserProvider userProvider, IContactService contactService)
    {
        _httpClient = httpClient;
        _clientConfigurationService = clientConfigurationService;
        _userProvider = userProvider;
        _contactService = contactService;
    }

    /// <summary>
    /// A JSON null body yields an empty list rather than null.
    /// </summary>
    public async Task<List<ReportsDTO>> GetReportsAsync()
        => await _httpClient.GetFromJsonAsync<List<ReportsDTO>>(
            $"{_httpClient.BaseAddress}{_clientConfigurationService.ClientConfiguration.WholesalerId}/Reports")
           ?? new List<ReportsDTO>();

    public async Task<ReportDTO> GetReport(PowerBiReports report)
    {
        return await GetReport((int)report);
    }

    public async Task<ReportDTO> GetReport(int id)
    {
        UserAccount user = await _userProvider.GetCurrentUser();
        Guid? contactId = null;
        Guid? accountId = null;
        // The supported user's contact wins when both are set; the user's own contact is used only
        // when there is no supported user.
        if (user.SupportedUser_ContactId != Guid.Empty)
        {
            contactId = user.SupportedUser_ContactId;
        }
        else if (user.ContactId != Guid.Empty)
        {
            contactId = user.ContactId;
        }

        // Without a contact no lookup is made, both values stay null and the query carries
        // contactIdGUID=&accountIdGUID= with empty values.
        if (contactId.HasValue)
        {
            ContactProfileDTO contact = await _contactService.GetContactById(contactId.Value);
            accountId = contact.AccountId;
        }


        return await _httpClient.GetFromJsonAsync<ReportDTO>(
            $"{_httpClient.BaseAddress}{_clientConfigurationService.ClientConfiguration.WholesalerId}/Reports/{id}?contactIdGUID={contactId}&accountIdGUID={accountId}");
    }
}
