/*
 * Loads which notification types the user may see, lets the user turn whole channels and
 * individual type/channel pairs on or off, and saves only what differs from the subscriber record.
 * Initialization builds one view model per visible notification type and then copies the
 * subscriber's stored state into it. Saving first makes sure a subscriber exists, then writes
 * channel switches, then per-type subscriptions. Subscriber is updated in place after each
 * successful write, so later comparisons see the saved state, and the parent is then told through
 * SubscriberChanged.
 */
using BrokersFinancialApiGateway.DTO.Contracts.WholesalerContactCenter;
using SolsaTec.Client.Authorization;
using SolsaTec.Client.Services;
using SolsaTec.Shared;
using SolsaTec.Client.Shared.User;
using SolsaTec.Shared.Enums;
using SolsaTec.Shared.Helpers;
using SolsaTec.Shared.OpenApiClients.Notifications;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BIPermissions.Models;
using Microsoft.AspNetCore.Components;


namespace SolsaTec.Client.Pages.ProfileSections
{
    [Authorize]
    public partial class NotificationPreferencesV2 : ComponentBase
    {
        /// <summary>
        /// Every ChannelType value, shared by all instances; it sizes each view model's dictionary
        /// and drives the per-channel loops when loading and saving.
        /// </summary>
        private static readonly List<ChannelType> _allChannels = Enum.GetValues(typeof(ChannelType)).OfType<ChannelType>().ToList();

        public const DeliveryPreference DefaultEnabledDeliveryPreference = DeliveryPreference.Always;

        /// <summary>
        /// Editable state for one notification type, holding one on/off flag per channel.
        /// </summary>
        public class NotificationSubscriptionViewModel
        {
            public string NotificationType { get; set; }

            public string DisplayName { get; set; }

            public string Description { get; set; }

            /// <summary>
            /// SmsEnabled and EmailEnabled read and write the same dictionary as
            /// IsEnabled/SetEnabled, so either access path sees the other's changes.
            /// </summary>
            public bool SmsEnabled
            {
                get => _channelState[ChannelType.Sms];
                set => _channelState[ChannelType.Sms] = value;
            }

            public bool EmailEnabled
            {
                get => _channelState[ChannelType.Email];
                set => _channelState[ChannelType.Email] = value;
            }

            public bool IsEnabled(ChannelType channel)
            {
                return _channelState[channel];
            }

            public void SetEnabled(ChannelType channel, bool enabled)
            {
                _channelState[channel] = enabled;
            }

            /// <summary>
            /// Pre-filled with false for every channel so lookups of any defined ChannelType
            /// succeed before OnInitializedAsync copies in the subscriber's values.
            /// </summary>
            private readonly Dictionary<ChannelType, bool> _channelState =
                _allChannels.ToDictionary(channel => channel, _ => false);
        }

        /// <summary>
        /// Null until InitializeNotificationSubscriptions runs; ToggleSubscriptions and
        /// SaveSubscriptions assume it has been set.
        /// </summary>
        private IList<NotificationSubscriptionViewModel> _notificationSubscriptions;
        private bool _showSubscriptionsEditor;
        private bool _showEmailEnabledMessage;
        /// <summary>
        /// Stays true once set, so the email-enabled message appears at most once per component
        /// instance.
        /// </summary>
        private bool _emailEnabledMessageSeen;
        /// <summary>
        /// Pending channel-level switches; the Save methods compare them with Subscriber to decide
        /// whether to call the API.
        /// </summary>
        private bool _smsChannelEnabled;
        private bool _emailChannelEnabled;
        
        [Inject]
        public INotificationsClient NotificationsClient { get; set; }
        
        [Inject]
        public INotificationsService NotificationsService { get; set; }

        [Inject]
        public ILogger<NotificationPreferencesV2> Logger { get; set; }

        [Inject]
        public IHttpFeatureFlagService FeatureFlagService { get; set; }

        [Inject]
        public IAuthorizationHelper AuthorizationHelper { get; set; }

        [Parameter]
        public SubscriberDto Subscriber { get; set; }

        [Parameter]
        public UserAccount UserAccount { get; set; }

        [Parameter]
        public EventCallback<ProfileChangeResponse> OnSaveCallback { get; set; }

        [Parameter]
        public EventCallback<SubscriberDto> SubscriberChanged { get; set; }
        
        /// <summary>
        /// False when Subscriber is null or either the SMS number or the time zone is missing.
        /// </summary>
        private bool _smsConditionsMet => Subscriber?.SmsNumber != null && Subscriber?.TimeZone != null;

        protected override async Task OnInitializedAsync()
        {
            // The list must exist before the loop below fills it; with no Subscriber every flag
            // keeps its default of false.
            await InitializeNotificationSubscriptions();

            if (Subscriber != null)
            {
                _smsChannelEnabled = Subscriber.SmsEnabled;
                _emailChannelEnabled = Subscriber.EmailEnabled;
                foreach (var notificationSub in _notificationSubscriptions)
                {
                    _allChannels.ForEach(channel =>
                        notificationSub.SetEnabled(
                            channel,
                            Subscriber.SubscriptionEnabled(notificationSub.NotificationType, channel)));
                }
            }

            await base.OnInitializedAsync();
        }

        private async Task InitializeNotificationSubscriptions()
        {
            // Users without either contract-requirement permission never see the wholesaler
            // contract-requirement type.
            var notificationTypes = await AuthorizationHelper.CurrentUserHasAnyPermissionsAsync(PermissionType.SendsContractRequirementWholesalerNotifications,
                PermissionType.SendsContractRequirementAgentNotifications)
                ? NotificationType.List() 
                : NotificationType.List().Where(x => x.Value != NotificationType.WholesalerContractRequirement.Value);

            _notificationSubscriptions = new List<NotificationSubscriptionViewModel>();
            
            foreach (var notificationType in notificationTypes)
            {
                // Each flagged type costs one awaited flag check, done one after another; types
                // without a flag are always shown.
                var isEnabled = notificationType.Value switch
                {
                    var x when x == NotificationType.WholesalerContractRequirement.Value => await FeatureFlagService.IsEnabledAsync(
                        "CT-207-wholesaler-contract-requirement-notification"),
                    var x when x == NotificationType.AgentContractRequirement.Value => await FeatureFlagService.IsEnabledAsync(
                        "CT-311-agent-contract-requirement-notification"),
                    var x when x == NotificationType.ContractRequirementComment.Value => await FeatureFlagService.IsEnabledAsync("CT-312-contract-requirement-comment-notification"),
                    var x when x == NotificationType.ContractRequirementReminder.Value => await FeatureFlagService.IsEnabledAsync("CT-208-contract-requirement-reminder-notification"),
                    _ => true
                };

                // Types whose flag is off get no view model, so they are neither shown nor saved.
                if (isEnabled)
                {
                    _notificationSubscriptions.Add(new NotificationSubscriptionViewModel
                    {
                        NotificationType = notificationType.Value,
                        DisplayName = notificationType.Name,
                        Description = notificationType.Description
                    });
                }
            }
        }

        private void OnEmailChannelEnabledChange(object newValue)
        {
            var newBoolValue = (bool)newValue;
            // Only a switch to true counts; turning email off, or on again, does not show the
            // message again.
            if (newBoolValue && !_emailEnabledMessageSeen)
            {
                _showEmailEnabledMessage = true;
                _emailEnabledMessageSeen = true;
            }
        }

        /// <summary>
        /// No exception is caught here, so a failed call leaves the editor open and returns no
        /// response.
        /// </summary>
        private async Task<ProfileChangeResponse> SaveChanges()
        {
            // If the Subscriber is null, create the subscriber with the default time zone
            if (Subscriber == null)
            {
                Subscriber = await NotificationsService.CreateBusinessBuilderSubscriber(UserAccount, "America/Chicago");
            }
            
            // Update the agent associate only subscriber if the feature flag is enabled
            else if (UserTypeHelper.IsAgentAssociate(UserAccount) && await FeatureFlagService.IsEnabledAsync("CT-415-Comment-Notifications-For-Agent-Associates"))
            {
                await NotificationsService.UpdateAgentAssociateSubscriber(UserAccount);
            }
            
            // Both channel writes run in parallel because they touch different Subscriber
            // properties; subscriptions wait until these finish.
            await Task.WhenAll(SaveEmailEnabled(), SaveSmsEnabled());
            await SaveSubscriptions();

            // Runs after Subscriber has been created or updated, so the parent gets the record as
            // saved.
            await SubscriberChanged.InvokeAsync(Subscriber);

            _showSubscriptionsEditor = false;
            return new ProfileChangeResponse
            {
                Success = true,
                Message = "Preferences successfully updated."
            };
        }

        private async Task SaveEmailEnabled()
        {
            // Skips the API call when nothing changed; the local copy is set only after the call
            // succeeds.
            if (_emailChannelEnabled == Subscriber.EmailEnabled) return;

            await NotificationsClient.SetSubscriberEmailEnabledAsync(
                Subscriber.Id,
                _emailChannelEnabled);
            Subscriber.EmailEnabled = _emailChannelEnabled;
        }

        private async Task SaveSmsEnabled()
        {
            if (_smsChannelEnabled == Subscriber.SmsEnabled) return;

            await NotificationsClient.SetSubscriberSmsEnabledAsync(
                Subscriber.Id,
                _smsChannelEnabled);
            Subscriber.SmsEnabled = _smsChannelEnabled;
        }

        private async Task SaveSubscriptions()
        {
            // Makes one entry for each type and channel, keeps only those that differ from
            // Subscriber and maps them to Always or Never. For example, Email checked for a type
            // the subscriber has off gives one change with Always.
            var changes = _notificationSubscriptions.SelectMany(
                    subscription => _allChannels.Select(
                        channel => (
                            Subscription: subscription,
                            Channel: channel,
                            Enabled: subscription.IsEnabled(channel)
                        )
                    ))
                .Where(x => x.Enabled != Subscriber.SubscriptionEnabled(x.Subscription.NotificationType, x.Channel))
                .Select(x => (
                    x.Subscription,
                    x.Channel,
                    Preferences: x.Enabled ? DeliveryPreference.Always : DeliveryPreference.Never))
                .ToList();

            // Nothing changed, so no request is sent and Subscriber stays as it is.
            if (!changes.Any()) return;

            // All requests are sent at once; if any fails, WhenAll throws before the loop below
            // and Subscriber keeps its old values.
            await Task.WhenAll(changes.Select(x =>
            {
                Logger.LogInformation(
                    $"Setting {x.Channel}Enabled to '{x.Preferences}' for '{x.Subscription.NotificationType}'");
                return NotificationsClient.SetSubscription2Async(
                    Subscriber.Id,
                    x.Subscription.NotificationType,
                    x.Channel,
                    new DeliveryPreferencesDto
                    {
                        Preference = x.Preferences
                    });
            }));

            // Brings the local record in line with the server so the next save's diff starts from
            // the saved state.
            foreach (var change in changes)
            {
                Subscriber.UpdateSubscription(change.Subscription.NotificationType, change.Channel, change.Preferences);
            }
        }

        /// <summary>
        /// Sets one channel for every listed type without touching the channel-level switches;
        /// nothing is saved until SaveChanges runs.
        /// </summary>
        private void ToggleSubscriptions(ChannelType channel, bool enabled)
        {
            foreach (var subscription in _notificationSubscriptions)
            {
                subscription.SetEnabled(channel, enabled);
            }
        }
    }
}
