// Stands in for the BusinessBuilder.Shared package: 002 GlobalUserManagementService imports BusinessBuilder.Shared.Dto,
// but the types it names come from BIApiGateway.DTO(.UserManagement).
namespace BusinessBuilder.Shared.Dto
{
    internal static class NamespaceAnchor { }
}
