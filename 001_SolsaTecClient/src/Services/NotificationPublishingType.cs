/*
 * Two enums that name the kinds of published notification and of business builder material.
 */
namespace SolsaTec.Client.Services;

public enum NotificationPublishingType
{
    ProductAndRateAnnouncement,
    MarketingMaterial,
    ComplianceMaterial,
    ImportantUpdateMaterial,
    NewFeature
}

public enum BusinessBuilderMaterialType
{
    ProductAndRateAnnouncement,
    Compliance,
    Marketing,
    ImportantUpdate
}
