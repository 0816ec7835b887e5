/*
 * A base component that supplies a single Icon parameter to derived menu item components.
 */
using Microsoft.AspNetCore.Components;

namespace SolsaTec.Client.Shared.Navigation
{
    public class MenuItemBase : ComponentBase
    {
        [Parameter]
        public string Icon { get; set; }
    }
}
