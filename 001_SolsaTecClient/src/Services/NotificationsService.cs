using SolsaTec.Client.Shared.User;
using SolsaTec.Shared;
using SolsaTec.Shared.Helpers;
using SolsaTec.Shared.OpenApiClients.Notifications;
using SolsaTec.Shared.Services;

namespace SolsaTec.Client.Services;

public class NotificationsService : INotificationsService
{
    private readonly INotificationsClient _notificationsClient;
    private readonly IHttpFeatureFlagService _featureFlagService;

    /// <summary> Initializes a new instance of the <see cref="NotificationsService"></see> class. </summary>
    /// <param name="notificationsClient">The Notifications API client.</param>
    /// <param name="featureFlagService">The service used to evaluate and retrieve feature flags.</param>
    public NotificationsService(INotificationsClient notificationsClient, IHttpFeatureFlagService featureFlagService)
    {
        _notificationsClient = notificationsClient;
        _featureFlagService = featureFlagService;
    }

    /// <summary>Creates a new Business Builder subscriber for the specified user in the notification
    /// hub.</summary>
    /// <param name="userAccount">The user account for which a subscriber should be created.</param>
    /// <param name="timeZoneId">
    ///     The time zone ID of the agent using platform.  If no value is provided, the default value represents the
    ///     Central Time Zone.
    /// </param>
    /// <returns>The newly created subscriber.</returns>
    public async Task<SubscriberDto> CreateBusinessBuilderSubscriber(UserAccount userAccount, string timeZoneId = "America/Chicago")
    {
        var altIds = new List<AlternateIdDto>
        {
            new()
            {
                Type = "BusinessBuilderUserId",
                Value = userAccount.UserId.ToString()
            }
        };

        if (await _featureFlagService.IsEnabledAsync("CT-415-Comment-Notifications-For-Agent-Associates"))
        {
            // Alternate ID for the contact ID of the user
            altIds.Add(new AlternateIdDto
            {
                Type = "contactId",
                Value = userAccount.ContactId.ToString()
            });

            // Alternate ID for the contact ID of the supported user (regardless of whether the user is/is impersonating an agent associate)
            if (userAccount.SupportedUser_ContactId != Guid.Empty)
            {
                altIds.Add(new AlternateIdDto
                {
                    Type = "SupportedUserContactId",
                    Value = userAccount.SupportedUser_ContactId.ToString()
                });
            }
        }
        else
        {
            if (userAccount.GetSessionContactId() != Guid.Empty)
            {
                // Alternate ID for the session contact ID of the user (where the session contact ID represents
                // the agent the agent associate 'represents' or the contact ID of the logged-in user if they are not an agent associate)
                altIds.Add(new AlternateIdDto
                {
                    Type = "contactId",
                    Value = userAccount.GetSessionContactId().ToString()
                });
            }
        }

        var subscriberCreationDto = new SubscriberCreationDto
        {
            SmsEnabled = false,
            EmailEnabled = false,
            EmailAddress = userAccount.PrimaryEmail,
            AlternateIds = altIds,
            TimeZone = timeZoneId
        };

        return await _notificationsClient.CreateSubscriberAsync(subscriberCreationDto);
    }
    
    public async Task UpdateAgentAssociateSubscriber(UserAccount userAccount)
    {
        if (!UserTypeHelper.IsAgentAssociate(userAccount))
        {
            throw new InvalidOperationException("A non-Agent Associate was passed to UpdateAgentAssociateSubscriber.");
        }

        var matchingSubscribers = await _notificationsClient.SearchForSubscriberByAlternateIdAsync("BusinessBuilderUserId", userAccount.UserId.ToString());
        var subscriber = matchingSubscribers.First();

        // See if the subscriber is already on the agent-associates path.  If so, get out of here.
        if (subscriber.AlternateIds.SingleOrDefault(x => x.Type.Equals("SupportedUserContactId")) != null)
        {
            return;
        }

        // Remove and update alt IDs so that no stale contact ID is left behind.
        var oldContactIdAlternate = subscriber.AlternateIds.SingleOrDefault(x => x.Type.Equals("contactId"));
        if (oldContactIdAlternate != null)
        {
            await _notificationsClient.DeleteSubscriberAlternateIdAsync(subscriber.Id, "contactId", oldContactIdAlternate.Value);
        }
        await _notificationsClient.SetSubscriberAlternateIdAsync(subscriber.Id, new AlternateIdDto
        {
            Type = "contactId",
            Value = userAccount.ContactId.ToString()
        });
        await _notificationsClient.SetSubscriberAlternateIdAsync(subscriber.Id, new AlternateIdDto
        {
            Type = "SupportedUserContactId",
            Value = userAccount.SupportedUser_ContactId.ToString()
        });
    }
}
