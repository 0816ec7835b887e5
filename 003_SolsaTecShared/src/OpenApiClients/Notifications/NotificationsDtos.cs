// DTOs of the Notifications API (NSwag-generated in the original); members are those the callers use.
namespace SolsaTec.Shared.OpenApiClients.Notifications
{
    public class EventDto { }

    public class NotificationTypeDto { }

    /// <summary>
    /// Type and Value form one pair. SubscriberDto and SubscriberCreationDto each hold a collection
    /// of these pairs.
    /// </summary>
    public class AlternateIdDto
    {
        public string Type { get; set; }
        public string Value { get; set; }
    }

    public class DeliveryPreferencesDto
    {
        public DeliveryPreference Preference { get; set; }
    }

    public class SubscriptionDto
    {
        public string NotificationType { get; set; }
        public ChannelType ChannelType { get; set; }
        /// <summary>
        /// This nested object has no initializer, so it is null until assigned and reading
        /// Preference needs a null check.
        /// </summary>
        public DeliveryPreferencesDto DeliveryPreferences { get; set; }
    }

    public class SubscriberDto
    {
        public Guid Id { get; set; }
        public string SmsNumber { get; set; }
        public string TimeZone { get; set; }
        public bool SmsEnabled { get; set; }
        public bool EmailEnabled { get; set; }
        /// <summary>
        /// Both collections start as empty lists on a new object, so adding to or enumerating them
        /// needs no null check unless something later assigns null.
        /// </summary>
        public ICollection<AlternateIdDto> AlternateIds { get; set; } = new List<AlternateIdDto>();
        public ICollection<SubscriptionDto> Subscriptions { get; set; } = new List<SubscriptionDto>();
    }

    public class SubscriberCreationDto
    {
        public bool SmsEnabled { get; set; }
        public bool EmailEnabled { get; set; }
        public string EmailAddress { get; set; }
        public string TimeZone { get; set; }
        /// <summary>
        /// Unlike SubscriberDto, this collection has no initializer and stays null until assigned.
        /// </summary>
        public ICollection<AlternateIdDto> AlternateIds { get; set; }
    }

    public class SmsVerificationDto
    {
        public string SmsNumber { get; set; }
        public string VerificationCode { get; set; }
    }

    /// <summary>
    /// All the flat counts are ints and default to 0 when unset. The per-type breakdown is held in
    /// a dictionary that has no initializer.
    /// </summary>
    public class SubscribersSummary
    {
        public int TotalSubscribers { get; set; }
        public int AnyChannelEnabled { get; set; }
        public int EmailEnabled { get; set; }
        public int SmsEnabled { get; set; }
        public int SmsConfirmed { get; set; }
        public int WithAnySubscriptionEnabled { get; set; }
        public int WithAnyEmailSubscriptionEnabled { get; set; }
        public int WithAnySmsSubscriptionEnabled { get; set; }
        /// <summary>Keyed by notification type name.</summary>
        public IDictionary<string, NotificationTypeSubscribersSummary> ByNotificationType { get; set; }
    }

    /// <summary>
    /// These per-type counts are the values of SubscribersSummary.ByNotificationType.
    /// </summary>
    public class NotificationTypeSubscribersSummary
    {
        public int EmailEnabled { get; set; }
        public int SmsEnabled { get; set; }
        public int UniqueSubscribersEnabled { get; set; }
    }

    /// <summary>
    /// Both parts are reference types with no initializer, so each is null until set. The sent part
    /// is split into All, Email and Sms.
    /// </summary>
    public class NotificationMetricsSummary
    {
        public NotificationsSentSummary NotificationsSent { get; set; }
        public NotificationEventsSummary NotificationEvents { get; set; }
    }

    public class NotificationsSentSummary
    {
        public NotificationCount All { get; set; }
        public NotificationCount Email { get; set; }
        public NotificationCount Sms { get; set; }
    }

    public class NotificationEventsSummary
    {
        /// <summary>
        /// CountPerType has no initializer, so it is null rather than empty until assigned.
        /// </summary>
        public int TotalCount { get; set; }
        /// <summary>Keyed by notification type name.</summary>
        public IDictionary<string, NotificationCount> CountPerType { get; set; }
    }

    /// <summary>
    /// This pair of counts is shared by the sent and the event summaries, and both ints default to
    /// 0.
    /// </summary>
    public class NotificationCount
    {
        public int TotalCount { get; set; }
        public int UniqueRecipientCount { get; set; }
    }
}
