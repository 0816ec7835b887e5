/*
 * Shows one Telerik menu whose top item drops down to support, terms-of-use and privacy links, and
 * whose label is hidden on narrow windows. OnInitializedAsync builds the items, subscribes to
 * window resize notifications and sets the label once. After that, each resize reruns the same
 * label check, and Dispose removes the subscription.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SolsaTec.Client.Services;
using SolsaTec.Client.Services.Interfaces;
using SolsaTec.Client.Shared.Layout;
using SolsaTec.Shared;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.Blazor.Components;

namespace SolsaTec.Client.Shared.Navigation
{
    [Authorize]
    public class HelpMenu : ComponentBase, IDisposable
    {
        /// <summary>
        /// The same instance is placed in _menuItems, so changing its Text in the resize handler
        /// updates the rendered menu without rebuilding the list.
        /// </summary>
        private MenuItem _topLevelMenuItem = new MenuItem();

        private List<MenuItem> _menuItems = new List<MenuItem>();

        [Inject] private IBrowserWindowService BrowserWindowService { get; set; }

        [Inject] private IClientConfigurationService Configuration { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<TelerikMenu<MenuItem>>(0);
            __builder.AddAttribute(1, "Data", _menuItems);
            __builder.AddAttribute(2, "IconClassField", "IconClass");
            __builder.AddAttribute(3, "UrlField", "Url");
            __builder.CloseComponent();
        }

        protected override async Task OnInitializedAsync()
        {
            // Subscribes before the first size check. The matching removal in Dispose stops resize
            // notifications from reaching a menu that has been discarded.
            WindowResizeDispatcher.WindowResize += SetHelpTextBasedOnWindowSize;
            _topLevelMenuItem = new MenuItem()
            {
                IconClass = "icon-help-icon mr-2 text-primary font-weight-bold",
                Items = new List<MenuItem>
{
new MenuItem()
{
Text = "Support Center",
Url = Configuration.ClientConfiguration.IsGARVOLIN() ? "/information/support-center" : "/materials/supportcenter"
},
new MenuItem()
{
Text = "Terms Of Use",
Url = "/information/terms-of-use"
}, 
new MenuItem()
{
Text = "Privacy Policy",
Url = "/information/privacy-policy"
}
}
            };
            _menuItems = new List<MenuItem>()
            {
                _topLevelMenuItem,
            };

            await SetHelpTextBasedOnWindowSize();
        }

        private async Task SetHelpTextBasedOnWindowSize()
        {
            var windowDimensions = await BrowserWindowService.GetBrowserWindowDimensionsAsync();
            // A width of 768 or less gives an empty label, leaving only the icon; a width of 769
            // shows "Help". StateHasChanged is needed because this runs from a resize notification
            // rather than a component event.
            _topLevelMenuItem.Text = windowDimensions.Width <= 768 ? string.Empty : "Help";
            StateHasChanged();
        }

        public void Dispose()
        {
            WindowResizeDispatcher.WindowResize -= SetHelpTextBasedOnWindowSize;
        }
    }
}
