/*
 * Manages user accounts through the relative Users endpoints of the injected HttpClient. The list
 * reads turn a null body into an empty list. Create returns the created user on success and null
 * otherwise, while update, MFA reset and removal report only whether the status was a success. A
 * non-success status never throws here, but network errors from the client do propagate.
 */
using BrokersFinancialApiGateway.DTO;
using System.Net.Http.Json;

namespace SolsaTec.Client.Services;

public class GARVOLINUserService : IBIFSUserService
{
    private readonly HttpClient _httpClient;

    public GARVOLINUserService(HttpClient httpClient)
    {
        _httpClient = httpClient;
    }

    public async Task<List<UserManagementUserDTO>> GetUsersAsync() =>
        await _httpClient.GetFromJsonAsync<List<UserManagementUserDTO>>("Users") ?? new List<UserManagementUserDTO>();

    public async Task<List<ExternalUsernameDTO>> GetSSOUsernamesAsync(string userId) =>
        await _httpClient.GetFromJsonAsync<List<ExternalUsernameDTO>>($"Users/{userId}/SSOUsernames") ?? new List<ExternalUsernameDTO>();

    public async Task<UserManagementUserDTO> CreateNewUserAsync(UserManagementUserDTO user)
    {
        var response = await _httpClient.PostAsJsonAsync("Users", user);
        return response.IsSuccessStatusCode ? await response.Content.ReadFromJsonAsync<UserManagementUserDTO>() : null;
    }

    public async Task<bool> UpdateUserAsync(UserManagementUserDTO user) =>
        (await _httpClient.PutAsJsonAsync($"Users/{user.UserId}", user)).IsSuccessStatusCode;

    public async Task<bool> ResetUserMfaAsync(string userId) =>
        (await _httpClient.PostAsync($"Users/{userId}/ResetMfa", null)).IsSuccessStatusCode;

    public async Task<bool> RemoveUserAsync(string userId) =>
        (await _httpClient.DeleteAsync($"Users/{userId}")).IsSuccessStatusCode;
}
