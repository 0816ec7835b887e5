/*
 * Renders a grid column header through SortHeader. It passes the current sort direction only when
 * this column's display name equals the member in the current sort descriptor, so only the sorted
 * column shows a direction.
 */
using SolsaTec.Client.Shared.Grids;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.DataSource;

namespace SolsaTec.Client.Shared.AldaLor.Pages
{
    [Authorize]
    public class AlertDetailsHeaderTemplate : ComponentBase
    {
        [Parameter]
        public string DisplayName { get; set; }

        [Parameter]
        public SortDescriptor ListOrder { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // ListOrder must not be null. The match is an exact, case-sensitive string comparison
            // between DisplayName and the sort member.
            if (DisplayName == ListOrder.Member)
            {
                builder.OpenComponent<SortHeader>(0);
                builder.AddAttribute(1, "Text", DisplayName);
                builder.AddAttribute(2, "CurrentDirection", (ListSortDirection?)ListOrder.SortDirection);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<SortHeader>(3);
                builder.AddAttribute(4, "Text", DisplayName);
                builder.CloseComponent();
            }
        }
    }
}
