/*
 * Registers a user account as a new subscriber through the notifications client. It builds the
 * alternate ids from the account, turns off both SMS and email, and returns the subscriber record
 * that the client's create call yields.
 */
using System;
using System.Collections.Generic;
using SolsaTec.Shared.OpenApiClients.Notifications;
using System.Threading.Tasks;
using SolsaTec.Shared;
using System.Net.Http.Json;

namespace SolsaTec.Services
{
    public class NotificationsService
    {
        private readonly INotificationsClient _notificationsClient;

        public NotificationsService(INotificationsClient notificationsClient)
        {
            _notificationsClient = notificationsClient;
        }

        /// <summary>
        /// If the caller passes no time zone, timeZoneId falls back to the IANA zone name
        /// "America/Chicago".
        /// </summary>
        public async Task<SubscriberDto> CreateBusinessBuilderSubscriber(UserAccount userAccount, string timeZoneId = "America/Chicago")
        {
            // The user id is always sent as a BusinessBuilderUserId alternate id. The session
            // contact id is added as a second entry only when it is not Guid.Empty, so a user
            // without a session contact gets a list with one entry.
            var alternativeIds = new List<AlternateIdDto> { new AlternateIdDto { Type = "BusinessBuilderUserId", Value = userAccount.UserId.ToString() } };
            if (userAccount.GetSessionContactId() != Guid.Empty)
            {
                alternativeIds.Add(new AlternateIdDto { Type = "contactId", Value = userAccount.GetSessionContactId().ToString() });
            }

            var creationDto = new SubscriberCreationDto
            {
                SmsEnabled = false,
                EmailEnabled = false, // Subscribers start with no email class enabled, since transactional and marketing subscriptions are not yet distinguished.
                EmailAddress = userAccount.PrimaryEmail,
                AlternateIds = alternativeIds,
                TimeZone = timeZoneId,
            };

            var subscriber = await _notificationsClient.CreateSubscriberAsync(creationDto);
            return subscriber;
        }
    }
}
