/*
 * Extension methods that read and change a subscriber's notification subscriptions, each keyed by
 * notification type and channel. UpdateSubscription changes the matching entry's delivery
 * preference or appends a new entry. SubscriptionEnabled reports whether a matching entry exists
 * with a preference other than None.
 */
using SolsaTec.Shared.OpenApiClients.Notifications;

namespace SolsaTec.Client.Pages.ProfileSections;

public static class SubscriberDtoExtensions
{
    public static void UpdateSubscription(this SubscriberDto subscriber, string notificationType, ChannelType channelType, DeliveryPreference deliveryPreference)
    {
        // SingleOrDefault throws if two subscriptions share the same type and channel. Unlike
        // SubscriptionEnabled, this line has no null check on Subscriptions.
        var subscription = subscriber.Subscriptions.SingleOrDefault(x => x.NotificationType == notificationType && x.ChannelType == channelType);
        if (subscription is not null)
        {
            subscription.DeliveryPreferences.Preference = deliveryPreference;
        }
        else
        {
            subscriber.Subscriptions.Add(new SubscriptionDto
            {
                ChannelType = channelType,
                NotificationType = notificationType,
                DeliveryPreferences = new DeliveryPreferencesDto { Preference = deliveryPreference },
            });
        }
    }

    public static bool SubscriptionEnabled(this SubscriberDto subscriber, string notificationType, ChannelType channelType)
    {
        // A null list yields null, and the comparison with true turns that into false.
        return subscriber.Subscriptions?.Any(x => x.NotificationType == notificationType && x.ChannelType == channelType && x.DeliveryPreferences.Preference != DeliveryPreference.None) == true;
    }
}
