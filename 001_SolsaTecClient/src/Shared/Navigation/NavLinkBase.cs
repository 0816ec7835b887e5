/*
 * Base for link components. It carries the link text, URL and click callback parameters and keeps
 * an Attributes dictionary that subclasses extend.
 */
using Microsoft.AspNetCore.Components;

namespace SolsaTec.Client.Shared.Navigation
{
    public abstract class NavLinkBase : ComponentBase
    {
        [Parameter]
        public string LinkText { get; set; }

        [Parameter]
        public string LinkUrl { get; set; }

        [Parameter]
        public EventCallback OnClickHandler { get; set; }

        protected readonly Dictionary<string, object> Attributes = new();

        protected override void OnParametersSet()
        {
            base.OnParametersSet();

            if (LinkUrl is not null)
            {
                // href follows LinkUrl on every parameter update. Removing it when LinkUrl becomes
                // null stops an earlier URL from staying in the dictionary.
                Attributes["href"] = LinkUrl;
            }
            else
            {
                Attributes.Remove("href");
            }
        }
    }
}
