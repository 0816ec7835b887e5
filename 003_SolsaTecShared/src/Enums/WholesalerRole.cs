using System.ComponentModel.DataAnnotations;

namespace SolsaTec.Shared.Enums
{
    public enum WholesalerRole
    {
        Principal=1,
        [Display(Name="Sub-Shop Principal")]
        SubShopPrincipal,
        [Display(Name="Office Admin")]
        OfficeAdmin,
        Agent,
        [Display(Name="Agent Associate")]
        AgentAssociate
    }
}
