// Client of the Notifications API, relative to its BaseAddress ({origin}/notifications-api/).
// JSON bodies (enums as numbers); a non-success status throws ApiException, a problem+json answer
// (e.g. 400 with {"errors":{"VerificationCode":["..."]}}) ApiException<ProblemDetails>.
//   POST   events                                              body EventDto
//   GET    metrics/notifications?start=&end=  (ISO 8601)       -> NotificationMetricsSummary
//   GET    metrics/subscribers                                 -> SubscribersSummary
//   GET    notification-types                                  -> NotificationTypeDto[]
//   GET    subscribers                                         -> SubscriberDto[]
//   POST   subscribers                                         body SubscriberCreationDto -> SubscriberDto
//   GET    subscribers/search?altIdType=&altIdValue=           -> SubscriberDto[]
//   GET    subscribers/{id}                                    -> SubscriberDto
//   DELETE subscribers/{id}
//   PUT    subscribers/{id}/alternate-ids                      body AlternateIdDto
//   DELETE subscribers/{id}/alternate-ids/{altIdType}/{altIdValue}
//   PUT    subscribers/{id}/sms-number                         body "string"
//   POST   subscribers/{id}/sms-number/verification-code       body "phone"
//   POST   subscribers/{id}/sms-number/verification            body SmsVerificationDto
//   PUT    subscribers/{id}/timezone                           body "tz id" or null
//   PUT    subscribers/{id}/sms-enabled                        body true/false/null
//   PUT    subscribers/{id}/email-enabled                      body true/false/null
//   PUT    subscribers/{id}/email-address                      body "string"
//   PUT    subscribers/{id}/subscriptions/{notificationType}   body DeliveryPreferencesDto
//   PUT    subscribers/{id}/subscriptions/{notificationType}/{channelType: Sms|Email}   body DeliveryPreferencesDto
using System.Net.Http.Json;

namespace SolsaTec.Shared.OpenApiClients.Notifications
{
    /// <summary>
    /// Each operation comes in two overloads. The one without a token forwards default, so it
    /// cannot be cancelled; the other builds the path and body and hands them to SendAsync, which
    /// owns all status checks and error shaping. Paths are relative to the HttpClient's
    /// BaseAddress. Among the writes, only CreateSubscriberAsync reads a body back.
    /// </summary>
    public class NotificationsClient : INotificationsClient
    {
        /// <summary>
        /// Supplied by the caller and not disposed here.
        /// </summary>
        private readonly HttpClient _httpClient;

        public NotificationsClient(HttpClient httpClient) => _httpClient = httpClient;

        public Task HandleEventAsync(EventDto body) => HandleEventAsync(body, default);
        /// <summary>
        /// The event goes out as JSON, and any success body is discarded because read is false.
        /// </summary>
        public Task HandleEventAsync(EventDto body, CancellationToken cancellationToken) => SendAsync<object>(HttpMethod.Post, "events", JsonContent.Create(body), cancellationToken, false);
        public Task<NotificationMetricsSummary> GetNotificationSummaryMetricsAsync(DateTimeOffset? start, DateTimeOffset? end) => GetNotificationSummaryMetricsAsync(start, end, default);
        /// <summary>
        /// Both bounds use the round-trip o format, which keeps fractional seconds and the offset.
        /// Escaping turns : into %3A and + into %2B, so a positive offset is not read back as a
        /// space. A null bound sends an empty value, as in start=&amp;end= when both are null.
        /// </summary>
        public Task<NotificationMetricsSummary> GetNotificationSummaryMetricsAsync(DateTimeOffset? start, DateTimeOffset? end, CancellationToken cancellationToken)
            => SendAsync<NotificationMetricsSummary>(HttpMethod.Get, $"metrics/notifications?start={E(start?.ToString("o"))}&end={E(end?.ToString("o"))}", null, cancellationToken);
        public Task<SubscribersSummary> GetSubscriberSummaryMetricsAsync() => GetSubscriberSummaryMetricsAsync(default);
        public Task<SubscribersSummary> GetSubscriberSummaryMetricsAsync(CancellationToken cancellationToken) => SendAsync<SubscribersSummary>(HttpMethod.Get, "metrics/subscribers", null, cancellationToken);
        public Task<ICollection<NotificationTypeDto>> ListAvailableNotificationTypesAsync() => ListAvailableNotificationTypesAsync(default);
        public Task<ICollection<NotificationTypeDto>> ListAvailableNotificationTypesAsync(CancellationToken cancellationToken) => SendAsync<ICollection<NotificationTypeDto>>(HttpMethod.Get, "notification-types", null, cancellationToken);
        public Task<ICollection<SubscriberDto>> ListSubscribersAsync() => ListSubscribersAsync(default);
        public Task<ICollection<SubscriberDto>> ListSubscribersAsync(CancellationToken cancellationToken) => SendAsync<ICollection<SubscriberDto>>(HttpMethod.Get, "subscribers", null, cancellationToken);
        public Task<SubscriberDto> CreateSubscriberAsync(SubscriberCreationDto body) => CreateSubscriberAsync(body, default);
        /// <summary>
        /// This is the one write that reads its answer: read defaults to true, so the created
        /// SubscriberDto is parsed from the body.
        /// </summary>
        public Task<SubscriberDto> CreateSubscriberAsync(SubscriberCreationDto body, CancellationToken cancellationToken) => SendAsync<SubscriberDto>(HttpMethod.Post, "subscribers", JsonContent.Create(body), cancellationToken);
        public Task<ICollection<SubscriberDto>> SearchForSubscriberByAlternateIdAsync(string altIdType, string altIdValue) => SearchForSubscriberByAlternateIdAsync(altIdType, altIdValue, default);
        /// <summary>
        /// Both search terms are escaped as query values, so an alternate id containing &amp; or =
        /// stays one value. A null term becomes an empty one.
        /// </summary>
        public Task<ICollection<SubscriberDto>> SearchForSubscriberByAlternateIdAsync(string altIdType, string altIdValue, CancellationToken cancellationToken)
            => SendAsync<ICollection<SubscriberDto>>(HttpMethod.Get, $"subscribers/search?altIdType={E(altIdType)}&altIdValue={E(altIdValue)}", null, cancellationToken);
        public Task<SubscriberDto> GetSubscriberAsync(Guid id) => GetSubscriberAsync(id, default);
        /// <summary>
        /// The Guid goes into the path unescaped, its default format being hex digits and hyphens
        /// only.
        /// </summary>
        public Task<SubscriberDto> GetSubscriberAsync(Guid id, CancellationToken cancellationToken) => SendAsync<SubscriberDto>(HttpMethod.Get, $"subscribers/{id}", null, cancellationToken);
        public Task DeleteSubscriberAsync(Guid id) => DeleteSubscriberAsync(id, default);
        /// <summary>
        /// DELETE sends no content and ignores any success body.
        /// </summary>
        public Task DeleteSubscriberAsync(Guid id, CancellationToken cancellationToken) => SendAsync<object>(HttpMethod.Delete, $"subscribers/{id}", null, cancellationToken, false);
        public Task SetSubscriberAlternateIdAsync(Guid id, AlternateIdDto body) => SetSubscriberAlternateIdAsync(id, body, default);
        public Task SetSubscriberAlternateIdAsync(Guid id, AlternateIdDto body, CancellationToken cancellationToken) => SendAsync<object>(HttpMethod.Put, $"subscribers/{id}/alternate-ids", JsonContent.Create(body), cancellationToken, false);
        public Task SetSubscriberSmsNumberAsync(Guid id, string body) => SetSubscriberSmsNumberAsync(id, body, default);
        /// <summary>
        /// JsonContent.Create serializes the string as a JSON string literal, so the text abc
        /// travels as "abc" with quotes, and a null string as null.
        /// </summary>
        public Task SetSubscriberSmsNumberAsync(Guid id, string body, CancellationToken cancellationToken) => SendAsync<object>(HttpMethod.Put, $"subscribers/{id}/sms-number", JsonContent.Create(body), cancellationToken, false);
        public Task SendSubscriberPhoneVerificationCodeAsync(Guid id, string body) => SendSubscriberPhoneVerificationCodeAsync(id, body, default);
        /// <summary>
        /// Unlike the sms-number PUT, this is a POST to a sub-path, and its string body is likewise
        /// sent quoted.
        /// </summary>
        public Task SendSubscriberPhoneVerificationCodeAsync(Guid id, string body, CancellationToken cancellationToken) => SendAsync<object>(HttpMethod.Post, $"subscribers/{id}/sms-number/verification-code", JsonContent.Create(body), cancellationToken, false);
        public Task SetSubscriberTimezoneAsync(Guid id, string body) => SetSubscriberTimezoneAsync(id, body, default);
        public Task SetSubscriberTimezoneAsync(Guid id, string body, CancellationToken cancellationToken) => SendAsync<object>(HttpMethod.Put, $"subscribers/{id}/timezone", JsonContent.Create(body), cancellationToken, false);
        public Task SetSubscriberSmsEnabledAsync(Guid id, bool? body) => SetSubscriberSmsEnabledAsync(id, body, default);
        /// <summary>
        /// The bool? parameter is what lets null through; true and false go as bare JSON literals.
        /// </summary>
        public Task SetSubscriberSmsEnabledAsync(Guid id, bool? body, CancellationToken cancellationToken) => SendAsync<object>(HttpMethod.Put, $"subscribers/{id}/sms-enabled", JsonContent.Create(body), cancellationToken, false);
        public Task SetSubscriberEmailEnabledAsync(Guid id, bool? body) => SetSubscriberEmailEnabledAsync(id, body, default);
        public Task SetSubscriberEmailEnabledAsync(Guid id, bool? body, CancellationToken cancellationToken) => SendAsync<object>(HttpMethod.Put, $"subscribers/{id}/email-enabled", JsonContent.Create(body), cancellationToken, false);
        public Task SetSubscriberEmailAddressAsync(Guid id, string body) => SetSubscriberEmailAddressAsync(id, body, default);
        public Task SetSubscriberEmailAddressAsync(Guid id, string body, CancellationToken cancellationToken) => SendAsync<object>(HttpMethod.Put, $"subscribers/{id}/email-address", JsonContent.Create(body), cancellationToken, false);
        public Task SetSubscriptionAsync(Guid id, string notificationType, DeliveryPreferencesDto body) => SetSubscriptionAsync(id, notificationType, body, default);
        /// <summary>
        /// notificationType is escaped as one segment, so a type name containing a slash cannot
        /// reach a different route.
        /// </summary>
        public Task SetSubscriptionAsync(Guid id, string notificationType, DeliveryPreferencesDto body, CancellationToken cancellationToken)
            => SendAsync<object>(HttpMethod.Put, $"subscribers/{id}/subscriptions/{E(notificationType)}", JsonContent.Create(body), cancellationToken, false);
        public Task SetSubscription2Async(Guid id, string notificationType, ChannelType channelType, DeliveryPreferencesDto body) => SetSubscription2Async(id, notificationType, channelType, body, default);
        /// <summary>
        /// channelType goes in through its ToString without escaping, unlike notificationType
        /// before it.
        /// </summary>
        public Task SetSubscription2Async(Guid id, string notificationType, ChannelType channelType, DeliveryPreferencesDto body, CancellationToken cancellationToken)
            => SendAsync<object>(HttpMethod.Put, $"subscribers/{id}/subscriptions/{E(notificationType)}/{channelType}", JsonContent.Create(body), cancellationToken, false);
        public Task DeleteSubscriberAlternateIdAsync(Guid id, string altIdType, string altIdValue) => DeleteSubscriberAlternateIdAsync(id, altIdType, altIdValue, default);
        /// <summary>
        /// Both alternate id parts are escaped separately, so each stays one segment even if it
        /// holds a slash.
        /// </summary>
        public Task DeleteSubscriberAlternateIdAsync(Guid id, string altIdType, string altIdValue, CancellationToken cancellationToken)
            => SendAsync<object>(HttpMethod.Delete, $"subscribers/{id}/alternate-ids/{E(altIdType)}/{E(altIdValue)}", null, cancellationToken, false);
        public Task ValidateSubscriberSmsNumberVerificationCodeAsync(Guid id, SmsVerificationDto body) => ValidateSubscriberSmsNumberVerificationCodeAsync(id, body, default);
        /// <summary>
        /// A rejected code that answers with problem+json throws
        /// ApiException&lt;ProblemDetails&gt;. Its AdditionalProperties holds the errors entry as a
        /// JSON token to read messages from.
        /// </summary>
        public Task ValidateSubscriberSmsNumberVerificationCodeAsync(Guid id, SmsVerificationDto body, CancellationToken cancellationToken)
            => SendAsync<object>(HttpMethod.Post, $"subscribers/{id}/sms-number/verification", JsonContent.Create(body), cancellationToken, false);

        /// <summary>
        /// Null maps to an empty string because Uri.EscapeDataString throws on null.
        /// </summary>
        private static string E(string value) => Uri.EscapeDataString(value ?? "");

        /// <summary>Sends the request; reads the JSON answer as T unless <paramref name="read"/> is false.</summary>
        private async Task<T> SendAsync<T>(HttpMethod method, string path, HttpContent content, CancellationToken cancellationToken, bool read = true)
        {
            // The using releases the response after the status check and any body read, also when
            // the error path throws.
            using var response = await _httpClient.SendAsync(new HttpRequestMessage(method, path) { Content = content }, cancellationToken);
            // Any status outside 200 to 299 throws, with the body already read into the exception.
            if (!response.IsSuccessStatusCode)
                throw await ApiException.FromResponseAsync(response, cancellationToken);
            // With read false the task yields default(T), which is null for the object type the
            // writes use, and the body is never parsed.
            return read ? await response.Content.ReadFromJsonAsync<T>(cancellationToken) : default;
        }
    }
}
