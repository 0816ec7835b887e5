namespace SolsaTec.Shared.Enums
{
    public enum PermissionRole
    {
        Agent = 1,
        SubShopPrincipal = WholesalerRole.SubShopPrincipal,
        OfficeAdmin = WholesalerRole.OfficeAdmin,
    }
}
