/*
 * Declares creating a business builder's notification subscriber, with a default time zone, and
 * updating an agent associate's subscriber.
 */
using SolsaTec.Client.Shared.User;
using SolsaTec.Shared.OpenApiClients.Notifications;

namespace SolsaTec.Client.Services;

public interface INotificationsService
{
    Task<SubscriberDto> CreateBusinessBuilderSubscriber(UserAccount userAccount, string timeZoneId = "America/Chicago");
    Task UpdateAgentAssociateSubscriber(UserAccount userAccount);
}
