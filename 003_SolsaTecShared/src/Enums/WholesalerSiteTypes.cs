/*
 * Site types numbered 1 (Internal) to 9 (BrokersFinancial); LiveSite aliases 9.
 */
namespace SolsaTec.Shared.Enums
{
    public enum WholesalerSiteTypes
    {
        Internal = 1,
        GARVOLIN,
        Wholesaler,
        Demo,
        Direct,
        LanreLor,
        Agent,
        Analytics,
        BrokersFinancial,
        LiveSite = BrokersFinancial
    }
}
