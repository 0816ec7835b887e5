/*
 * Extends NavLinkBase for links to other sites. At initialization it takes an icon class from
 * NavMenuContentService and keeps string.Empty when the service returns none. Whenever the
 * parameters carry a LinkUrl, it adds a target of _blank, and TryAdd leaves any target already in
 * the dictionary unchanged.
 */
using Microsoft.AspNetCore.Components;

namespace SolsaTec.Client.Shared.Navigation
{
    public abstract class ExternalNavLinkBase : NavLinkBase
    {
        [Inject]
        protected INavMenuContentService NavMenuContentService { get; set; }

        #region Component Members

        protected string IconClassNames = string.Empty;

        protected override void OnInitialized()
        {
            base.OnInitialized();

            var iconName = NavMenuContentService.GetIconClassNames();

            if (!string.IsNullOrEmpty(iconName))
            {
                IconClassNames = iconName;
            }
        }

        protected override void OnParametersSet()
        {
            base.OnParametersSet();

            if (LinkUrl is not null)
            {
                Attributes.TryAdd("target", "_blank");
            }
        }
        #endregion Component Members
    }
}
