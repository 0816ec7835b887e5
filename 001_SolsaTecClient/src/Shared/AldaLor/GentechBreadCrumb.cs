/*
 * Holds one breadcrumb: a caption, whether it can be clicked, and its guided-support menu item.
 */
using BrokersFinancialApiGateway.DTO;

namespace SolsaTec.Client.Shared.AldaLor
{
    public class GentechBreadCrumb
    {
        public string Caption { get; set; }
        public bool IsClickable { get; set; }
        public GentechGuidedSupportTreeItemDTO MenuItem { get; set; }
    }
}
