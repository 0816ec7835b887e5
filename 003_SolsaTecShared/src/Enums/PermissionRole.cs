/*
 * Agent is fixed at 1; the others copy WholesalerRole values 2 and 3.
 */
namespace SolsaTec.Shared.Enums
{
    public enum PermissionRole
    {
        Agent = 1,
        SubShopPrincipal = (int)WholesalerRole.SubShopPrincipal,
        OfficeAdmin = (int)WholesalerRole.OfficeAdmin,
    }
}
