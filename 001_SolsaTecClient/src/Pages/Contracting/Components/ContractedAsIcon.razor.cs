/*
 * Draws an icon with a hover title showing whether a contract is held as an agent or as an agency.
 * OnParametersSetAsync chooses the SVG path and the title from the ContractedAs value.
 * BuildRenderTree passes them to a large MudIcon inside a 36px left-floated box.
 */
using Microsoft.AspNetCore.Authorization;
using SolsaTec.Shared.Models.ContractingModels;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace SolsaTec.Client.Pages.Contracting.Components;

[Authorize]
public class ContractedAsIcon : ComponentBase
{
    [Parameter, EditorRequired] public ContractedAs ContractedAs { get; set; }

    /// <summary>
    /// Set only in OnParametersSetAsync and empty until a recognized value arrives.
    /// </summary>
    private string _icon = string.Empty;
    private string _title = string.Empty;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "contracted-as-icon");
        builder.OpenComponent<MudIcon>(2);
        builder.AddAttribute(3, "Icon", _icon);
        builder.AddAttribute(4, "Title", _title);
        builder.AddAttribute(5, "Size", Size.Large);
        builder.CloseComponent();
        builder.CloseElement();

        builder.AddMarkupContent(6, @"<style>
 .contracted-as-icon
{
     float:left;
     height: 36px;
     width: 36px;
}
</style>");
    }

    protected override Task OnParametersSetAsync()
    {
        // Compares Value rather than the instance. When the value matches neither Agent nor
        // Agency, the icon and title keep their previous values, which start empty.
        if(ContractedAs?.Value==ContractedAs.Agent.Value)
        {
            _icon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 5.9c1.16 0 2.1.94 2.1 2.1s-.94 2.1-2.1 2.1S9.9 9.16 9.9 8s.94-2.1 2.1-2.1m0 9c2.97 0 6.1 1.46 6.1 2.1v1.1H5.9V17c0-.64 3.13-2.1 6.1-2.1M12 4C9.79 4 8 5.79 8 8s1.79 4 4 4 4-1.79 4-4-1.79-4-4-4zm0 9c-2.67 0-8 1.34-8 4v3h16v-3c0-2.66-5.33-4-8-4z\"/>";
            _title = "Agent";
        }
        else if(ContractedAs?.Value==ContractedAs.Agency.Value)
        {
            _icon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 7V3H2v18h20V7H12zM6 19H4v-2h2v2zm0-4H4v-2h2v2zm0-4H4V9h2v2zm0-4H4V5h2v2zm4 12H8v-2h2v2zm0-4H8v-2h2v2zm0-4H8V9h2v2zm0-4H8V5h2v2zm10 12h-8v-2h2v-2h-2v-2h2v-2h-2V9h8v10zm-2-8h-2v2h2v-2zm0 4h-2v2h2v-2z\"/>";
            _title = "Agency";
        }

        return base.OnParametersSetAsync();
    }
}
