/*
 * Wholesaler roles numbered 1 (Principal) to 7 (WHOLESALEADMIN); all but Principal carry Display
 * labels.
 */
using System.ComponentModel.DataAnnotations;

namespace SolsaTec.Shared.Enums
{
    public enum WholesalerRole
    {
        /// <summary>
        /// PermissionRole copies SubShopPrincipal (2) and OfficeAdmin (3) by int cast, so shifting
        /// this start value renumbers them too.
        /// </summary>
        Principal=1,
        [Display(Name="Sub-Shop Principal")]
        SubShopPrincipal,
        [Display(Name="Office Admin")]
        OfficeAdmin,
        [Display(Name="Agent")]
        AGENT,
        [Display(Name="Agent Associate")]
        AgentAssociate,
        [Display(Name="Super Administrator")]
        BB_SUPERADMIN,
        [Display(Name="Wholesale Admin")]
        WHOLESALEADMIN
    }
}
