// Stands in for the BusinessBuilderMVC.Shared package: 002 MarketingService and NotificationsService import
// BusinessBuilderMVC.Shared.ViewModels; BusinessBuilderMaterialType, the one type that could be from it, is also used by
// 001 NotificationPublishingService without this import, so it is the project's own.
namespace BusinessBuilderMVC.Shared.ViewModels
{
    internal static class NamespaceAnchor { }
}
