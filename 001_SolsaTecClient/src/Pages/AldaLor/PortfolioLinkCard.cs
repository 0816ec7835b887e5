/*
 * Renders a card of links for signed-in users: a MudPaper with a heading and a bulleted list in
 * which each entry of Items becomes a MudLink wrapping subtitle text. The list is rebuilt from
 * Items on every render, in the order the list holds them.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using System.Collections.Generic;

namespace SolsaTec.Client.Pages.AldaLor
{
    [Authorize]
    public class PortfolioLinkCard : ComponentBase {
        [Parameter] public string? Title { get; set; }
        /// <summary>
        /// Items defaults to an empty list, so a card given no Items renders the heading over an
        /// empty bullet list.
        /// </summary>
        [Parameter] public List<PortfolioLinkCardItemModel> Items { get; set; } = new();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(0);
            builder.AddAttribute(1, "Class", "card rounded-lg");
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<MudStack>(3);
                paper.AddAttribute(4, "Class", "pa-4");
                paper.AddAttribute(5, "ChildContent", (RenderFragment)(stack =>
                {
                    stack.OpenComponent<MudText>(6);
                    stack.AddAttribute(7, "Typo", Typo.h5);
                    // Without a Title the heading reads Other Portfolios.
                    stack.AddAttribute(8, "ChildContent", (RenderFragment)(text => text.AddContent(9, Title ?? "Other Portfolios")));
                    stack.CloseComponent();

                    stack.OpenElement(11, "ul");
                    // The inline style sets disc bullets and a 20px left indent for the entries.
                    stack.AddAttribute(12, "style", "margin-left: 20px; list-style-type: disc;");
                    foreach (var item in Items)
                    {
                        // The same sequence numbers repeat for every item, which Blazor's diffing
                        // allows inside a loop; without keys, items are matched by their position
                        // between renders.
                        stack.OpenElement(13, "li");
                        stack.OpenComponent<MudLink>(14);
                        stack.AddAttribute(15, "Href", item.Link);
                        stack.AddAttribute(16, "ChildContent", (RenderFragment)(link =>
                        {
                            link.OpenComponent<MudText>(17);
                            link.AddAttribute(18, "Typo", Typo.subtitle1);
                            // The lambda captures the loop variable, and each foreach iteration
                            // has its own item, so every link shows its own Name.
                            link.AddAttribute(19, "ChildContent", (RenderFragment)(text => text.AddContent(20, item.Name)));
                            link.CloseComponent();
                        }));
                        stack.CloseComponent();
                        stack.CloseElement();
                    }
                    stack.CloseElement();
                }));
                paper.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
