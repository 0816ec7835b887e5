/*
 * Builds the Financial Planning section as an expandable menu with three external links. The first
 * link's text and click action come from the injected JourneyGuide service rather than a fixed
 * URL. The other two links point at fixed sign-in pages.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SolsaTec.Client.Shared.Navigation.FinancialServices
{
    /// <summary>
    /// Left Nav shortcut contents for Financial Planning
    /// </summary>
    [Authorize]
    public class FinancialPlanningMenu : ComponentBase
    {
        [Inject] private JourneyGuide JourneyGuide { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ExpandableMenu>(0);
            builder.AddAttribute(1, "Label", "Financial Planning");
            builder.AddAttribute(2, "Icon", "iw-financial-planning-icon");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<ExternalNavLink>(4);
                content.AddAttribute(5, "LinkText", JourneyGuide.LinkText);
                // Creating the callback with this as its receiver makes Blazor re-render this
                // component after JourneyGuide.OpenLink finishes. The link carries no LinkUrl, so
                // the handler alone decides what opening it does.
                content.AddAttribute(6, "OnClickHandler", EventCallback.Factory.Create(this, JourneyGuide.OpenLink));
                content.CloseComponent();

                content.OpenComponent<ExternalNavLink>(8);
                content.AddAttribute(9, "LinkText", "MoneyGuidePro");
                content.AddAttribute(10, "LinkUrl", "https://www.moneyguidepro.com/ifa/SignOn.aspx");
                content.CloseComponent();

                content.OpenComponent<ExternalNavLink>(12);
                content.AddAttribute(13, "LinkText", "eMoney");
                content.AddAttribute(14, "LinkUrl", "https://wealth.emaplan.com/ema/SignIn?ema");
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
