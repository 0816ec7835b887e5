/*
 * Publishes "materials added" and "features added" notices by posting small JSON bodies to
 * endpoints under the client's base address. A materials notice first maps the caller's publishing
 * type to the matching material type, while a features notice passes its two strings through as
 * given. Both methods throw on a non-success status instead of returning it. The two small classes
 * at the end are the request bodies.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using SolsaTec.Shared;
using SolsaTec.Shared.Services;
using BusinessBuilderMVC.Shared.ViewModels;
using SolsaTec.Shared.OpenApiClients.Notifications;

namespace SolsaTec.Services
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
            BusinessBuilderMaterialType materialType;
            // Each of the four publishing types maps to exactly one material type. Any other value
            // throws NotImplementedException before a request is sent.
            switch (notificationPublishingType)
            {
                case NotificationPublishingType.ProductAndRateAnnouncement:
                    materialType = BusinessBuilderMaterialType.ProductAndRateAnnouncement;
                    break;
                case NotificationPublishingType.ComplianceMaterial:
                    materialType = BusinessBuilderMaterialType.Compliance;
                    break;
                case NotificationPublishingType.MarketingMaterial:
                    materialType = BusinessBuilderMaterialType.Marketing;
                    break;
                case NotificationPublishingType.ImportantUpdateMaterial:
                    materialType = BusinessBuilderMaterialType.ImportantUpdate;
                    break;
                default:
                    throw new NotImplementedException();
            }

            var request = new MaterialsAddedNotice
            {
                MaterialType = materialType,
            };

            // The path is joined to the base address with no slash between them, so the base
            // address must end in "/": a base of ".../api/" gives
            // ".../api/MaterialsNotices/Added".
            var response = await _http.PostAsJsonAsync(_http.BaseAddress?.ToString() + "MaterialsNotices/Added", request);
            // EnsureSuccessStatusCode throws HttpRequestException for any status outside 2xx, so a
            // rejected notice reaches the caller as an exception.
            response.EnsureSuccessStatusCode();
        }

        public async Task PublishFeaturesNotification(String featureDescription, String featureSummary)
        {
            var request = new FeaturesAddedNotice
            {
                FeatureDescription = featureDescription,
                FeatureSummary = featureSummary,
            };
            var response = await _http.PostAsJsonAsync(_http.BaseAddress?.ToString() + "FeaturesNotices/Added", request);
            response.EnsureSuccessStatusCode();
        }
    }

    /// <summary>
    /// Request body for a materials notice. PostAsJsonAsync serializes it with its default web
    /// options, and its only content is the material type.
    /// </summary>
    public class MaterialsAddedNotice
    {
        public BusinessBuilderMaterialType MaterialType { get; set; }
    }

    /// <summary>
    /// Request body for a features notice. Both strings are sent as given, including null values.
    /// </summary>
    public class FeaturesAddedNotice
    {
        public String FeatureDescription { get; set; }
        public String FeatureSummary { get; set; }
    }
}
