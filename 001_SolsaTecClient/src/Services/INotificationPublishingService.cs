/*
 * Declares publishing a notification, either about materials of a given type or about a new
 * feature.
 */
namespace SolsaTec.Client.Services;

public interface INotificationPublishingService
{
    Task PublishMaterialsNotification(NotificationPublishingType notificationPublishingType);
    Task PublishFeaturesNotification(string featureDescription, string featureSummary);
}
