/*
 * Builds the Proposals section as an expandable menu holding one fixed external link followed by
 * WoveMenuItem. That component receives no parameters from here, so any rule about whether it
 * shows itself is decided inside it.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SolsaTec.Client.Shared.Navigation.FinancialServices
{
    /// <summary>
    /// Left Nav shortcut contents for Proposals
    /// </summary>
    [Authorize]
    public class ProposalsMenu : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ExpandableMenu>(0);
            builder.AddAttribute(1, "Label", "Proposals");
            builder.AddAttribute(2, "Icon", "iw-proposals-icon");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<ExternalNavLink>(4);
                content.AddAttribute(5, "LinkText", "Nitrogen");
                content.AddAttribute(6, "LinkUrl", "https://nitrogenwealth.com/partner-integrity/");
                content.CloseComponent();

                // Sequence number 7 is skipped; the gap has no effect on rendering or diffing.
                content.OpenComponent<WoveMenuItem>(8);
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
