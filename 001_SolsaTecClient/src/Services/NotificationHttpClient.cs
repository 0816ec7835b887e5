/*
 * Disables a user's notifications by sending a PUT with no body to users/{userId}/disable; a
 * non-success status throws HttpRequestException.
 */
namespace SolsaTec.Client.Services;

public class NotificationHttpClient : INotificationHttpClient
{
    private readonly HttpClient _httpClient;

    public NotificationHttpClient(HttpClient httpClient)
    {
        _httpClient = httpClient;
    }

    public async Task DisableNotifications(Guid userId)
    {
        var response = await _httpClient.PutAsync($"users/{userId}/disable", null);
        response.EnsureSuccessStatusCode();
    }
}
