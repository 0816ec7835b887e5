/*
 * Loads the signed-in user's account and then the notifications subscriber whose alternate ID
 * under the "BusinessBuilderUserId" key matches that user's ID. The page keeps both for display,
 * sets a loaded flag once both calls finish, and turns profile change results into success or
 * error toasts.
 */
using SolsaTec.Client.Pages.ProfileSections;
using SolsaTec.Client.Shared.User;
using SolsaTec.Shared;
using SolsaTec.Shared.OpenApiClients.Notifications;
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.FeatureManagement;

namespace SolsaTec.Client.Pages;

[Authorize]
[Route("/profile")]
public partial class Profile
{
    [Inject]
    private IToastService ToastService { get; set; }

    [Inject]
    private IUserProvider userProvider { get; set; }

    [Inject]
    private INotificationsClient notificationsClient { get; set; }

    [Inject] 
    public IFeatureManager FeatureManager { get; set; }

    [Inject]
    public NavigationManager NavManager { get; set; }
    
    bool _includeMaterialsSubscriptions;
    private bool isLoaded;
    private SubscriberDto? subscriber;
    private string _userId;
    private string _fullName;
    private UserAccount userAccount;
    
    protected override async Task OnInitializedAsync()
    {
        userAccount = await userProvider.GetCurrentUser();
        _userId = userAccount.UserId.ToString();
        var subscribers = await notificationsClient.SearchForSubscriberByAlternateIdAsync("BusinessBuilderUserId", _userId);
        // SingleOrDefault gives null when no subscriber matches and throws when more than one
        // does.
        subscriber = subscribers.SingleOrDefault();
        // Set only after both awaits complete, so if either call throws the flag stays false.
        isLoaded = true;
    }

    /// <summary>
    /// Case-insensitive, so "YES" or "Enabled" match as well as "yes" or "enabled".
    /// </summary>
    static readonly HashSet<string> _enabledEquivalents = new(StringComparer.OrdinalIgnoreCase) {
        "1", "y", "yes", "true", "on", "enable", "enabled"
    };

    /// <summary>
    /// The message is shown in the success style only when Success is true, and in the error style
    /// otherwise.
    /// </summary>
    private void ShowResponseMessage(ProfileChangeResponse response)
    {
        if (response.Success)
            ToastService.ShowSuccess(response.Message);
        else
            ToastService.ShowError(response.Message);
    }
}

public class ProfileChangeResponse
{
    /// <summary>
    /// Defaults to false, so a response built without setting Success counts as a failure.
    /// </summary>
    public bool Success { get; set; } = false;
    public string Message { get; set; }
}
