/*
 * Admin page logic that lets an authorized user push notifications into an event queue through
 * INotificationPublishingService. Each SendNotificationButton holds a notification type and the
 * label and busy flag that drive its button on the page. PublishNotification marks the button
 * busy, sends the request down one of two paths, then restores the label. Material notices send
 * only their type, while new-feature notices also send the description and summary from
 * featureNoticeModel. Both paths report the outcome with a toast and catch their own exceptions.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using System.ComponentModel.DataAnnotations;
using SolsaTec.Client.Extensions;
using Blazored.Toast.Services;
using SolsaTec.Client.Services;

namespace SolsaTec.Client.Pages.Admin
{
    [Authorize]
    public partial class PublishNotifications
    {
        /// <summary>
        /// Holds the feature text the admin enters; it is replaced with a new empty instance after
        /// a successful publish.
        /// </summary>
        FeatureNoticeModel featureNoticeModel = new FeatureNoticeModel();
        const string defaultNotificationButtonText = "Send";
        const string notificationButtonActionText = "Sending";

        /// <summary>
        /// Each button has its own instance, so one button's busy state and label change without
        /// touching the others; all start as "Send" and not busy.
        /// </summary>
        SendNotificationButton productAndRateAnnouncementNotifBtn = new SendNotificationButton(NotificationPublishingType.ProductAndRateAnnouncement, defaultNotificationButtonText, false);
        SendNotificationButton newMarketingMaterialNotifBtn = new SendNotificationButton(NotificationPublishingType.MarketingMaterial, defaultNotificationButtonText, false);
        SendNotificationButton newComplianceMaterialNotifBtn = new SendNotificationButton(NotificationPublishingType.ComplianceMaterial, defaultNotificationButtonText, false);
        SendNotificationButton newImportantUpdateMaterialNotifBtn = new SendNotificationButton(NotificationPublishingType.ImportantUpdateMaterial, defaultNotificationButtonText, false);

        SendNotificationButton newFeatureNotifBtn = new SendNotificationButton(NotificationPublishingType.NewFeature, defaultNotificationButtonText, false);

        [Inject] public IToastService ToastService { get; set; }

        [Inject] public INotificationPublishingService _notificationPublishingService { get; set; }

        /// <summary>
        /// For example, clicking the marketing button changes its label to "Sending", awaits
        /// PublishMaterialsNotification with MarketingMaterial, and then sets the label back to
        /// "Send".
        /// </summary>
        public async Task PublishNotification(SendNotificationButton notificationButton)
        {
            notificationButton.IsButtonActionHappening = true;
            notificationButton.ButtonText = notificationButtonActionText;

            switch (notificationButton.NotificationPublishingType)
            {
                // These four types share one path because the service call for materials takes
                // only the type.
                case NotificationPublishingType.ProductAndRateAnnouncement:
                case NotificationPublishingType.ComplianceMaterial:
                case NotificationPublishingType.MarketingMaterial:
                case NotificationPublishingType.ImportantUpdateMaterial:
                    await PublishMaterialsNotification(notificationButton);
                    break;

                case NotificationPublishingType.NewFeature:
                    await PublishNewFeatureNotification(notificationButton);
                    break;

                default:
                    throw new NotImplementedException();
            }

            // This line runs after either helper returns normally, since both helpers catch any
            // exception from the service.
            notificationButton.IsButtonActionHappening = false;
            notificationButton.ButtonText = defaultNotificationButtonText;
        }

        private async Task PublishNewFeatureNotification(SendNotificationButton notificationButton)
        {
            try
            {
                // Description and summary are read from the model as it stands when the button is
                // clicked.
                await _notificationPublishingService.PublishFeaturesNotification(featureNoticeModel.FeatureDescription, featureNoticeModel.FeatureSummary);
                ToastService.ShowSuccess($"{notificationButton.NotificationPublishingType.ToSplitCamelCaseString()} notification successfully added to event queue.");
                // The form is cleared only on success, so after a failure the typed text stays in
                // place for another attempt.
                featureNoticeModel = new FeatureNoticeModel();
            }
            catch (Exception)
            {
                // The exception is discarded, so the user sees only this general message.
                ToastService.ShowError($"Error adding {notificationButton.NotificationPublishingType.ToSplitCamelCaseString()} notification to event queue.");
            }
        }

        private async Task PublishMaterialsNotification(SendNotificationButton notificationButton)
        {
            var materialType = notificationButton.NotificationPublishingType;
            try
            {
                await _notificationPublishingService.PublishMaterialsNotification(materialType);
                ToastService.ShowSuccess($"{materialType.ToSplitCamelCaseString()} notification successfully added to event queue.");
            }
            catch (Exception)
            {
                ToastService.ShowError($"Error adding {materialType.ToSplitCamelCaseString()} notification to event queue.");
            }
        }
    }

    public class FeatureNoticeModel
    {
        /// <summary>
        /// These messages are shown when DataAnnotations validation checks the fields;
        /// PublishNewFeatureNotification does not check them itself.
        /// </summary>
        [Required(ErrorMessage = "Feature/Enhancement description is required.")]
        public string FeatureDescription { get; set; }

        [Required(ErrorMessage = "Feature/Enhancement summary is required.")]
        public string FeatureSummary { get; set; }
    }

    /// <summary>
    /// A mutable state holder: PublishNotification changes ButtonText and IsButtonActionHappening
    /// while a publish is running.
    /// </summary>
    public class SendNotificationButton
    {
        public SendNotificationButton(
            NotificationPublishingType _notificationPublishingType,
            string _buttonText,
            bool _isButtonActionHappening)
        {
            ButtonText = _buttonText;
            IsButtonActionHappening = _isButtonActionHappening;
            NotificationPublishingType = _notificationPublishingType;
        }

        public NotificationPublishingType NotificationPublishingType { get; set; }
        public string ButtonText { get; set; }
        public bool IsButtonActionHappening { get; set; }
    }
}
