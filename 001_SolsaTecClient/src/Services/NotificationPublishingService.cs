/*
 * Posts notices to a publishing endpoint saying that materials of a given type, or a new feature,
 * were added. Each method builds a small DTO, sends it as JSON, and throws if the response status
 * is not success.
 */
using SolsaTec.Client.Services.Interfaces;
using System.Net.Http.Json;

namespace SolsaTec.Client.Services
{
    public class NotificationPublishingService : INotificationPublishingService
    {
        public HttpClient _http { get; }

        public NotificationPublishingService(HttpClient http)
        {
            _http = http;
        }

        public async Task PublishMaterialsNotification(NotificationPublishingType notificationPublishingType)
        {
            // Only four publishing types map to a material type; any other value throws
            // NotImplementedException before anything is sent.
            var materialTypeToPublish = notificationPublishingType switch
            {
                NotificationPublishingType.ProductAndRateAnnouncement => BusinessBuilderMaterialType.ProductAndRateAnnouncement,
                NotificationPublishingType.ComplianceMaterial => BusinessBuilderMaterialType.Compliance,
                NotificationPublishingType.MarketingMaterial => BusinessBuilderMaterialType.Marketing,
                NotificationPublishingType.ImportantUpdateMaterial => BusinessBuilderMaterialType.ImportantUpdate,
                _ => throw new NotImplementedException()
            };

            var materialsAddedNotice = new MaterialsAddedNotice
            {
                MaterialType = materialTypeToPublish
            };

            // The relative path is appended to BaseAddress with no separator, so the URL is well
            // formed only when BaseAddress ends with a slash.
            var response = await _http.PostAsJsonAsync(_http.BaseAddress + "MaterialsNotices/Added", materialsAddedNotice);
            // A non-2xx status throws HttpRequestException, so callers see failed publishes as
            // exceptions.
            response.EnsureSuccessStatusCode();
        }

        public async Task PublishFeaturesNotification(string featureDescription, string featureSummary)
        {
            var featuresAddedNotice = new FeaturesAddedNotice
            {
                FeatureDescription = featureDescription,
                FeatureSummary = featureSummary,
            };
            var response = await _http.PostAsJsonAsync(_http.BaseAddress + "FeaturesNotices/Added", featuresAddedNotice);
            response.EnsureSuccessStatusCode();
        }
    }

    public class MaterialsAddedNotice
    {
        public BusinessBuilderMaterialType MaterialType { get; set; }
    }

    public class FeaturesAddedNotice
    {
        /// <summary>
        /// These defaults keep both fields non-null when the object is created without them.
        /// </summary>
        public string FeatureDescription { get; set; } = String.Empty;
        public string FeatureSummary { get; set; } = String.Empty;
    }
}
