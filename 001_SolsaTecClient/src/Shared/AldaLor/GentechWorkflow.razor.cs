/*
 * Serves the /bifsworkflow page, which shows service requests in two tabs to an authorized user
 * and a log-in message to anyone else. It has no state or handlers of its own. The authorized
 * markup nests a Group titled Service Requests around a Telerik tab strip. Each of its two tabs
 * hosts a GentechWorkflowGrid, and the two grids differ only in the WorkflowStatus string they are
 * given.
 */
using BrokersFinancialApiGateway.DTO;
using SolsaTec.Client.Services.Interfaces;
using SolsaTec.Client.Shared.Layout;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace SolsaTec.Client.Shared.AldaLor;

/// <summary>
/// The attribute marks the routed page as needing an authorized user, while the AuthorizeView below
/// picks which markup to render.
/// </summary>
[Authorize]
[Route("/bifsworkflow")]
public class GentechWorkflow : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AuthorizeView>(0);
        builder.AddAttribute(1, "Authorized", (RenderFragment<AuthenticationState>)(context => content =>
        {
            content.OpenElement(2, "div");
            // These layout classes give the container full height as a flex column, so the tab
            // content can fill the page.
            content.AddAttribute(3, "class", "container-fluid h-100 d-flex flex-column");
            content.OpenElement(4, "div");
            content.AddAttribute(5, "class", "row pt-3");
            content.OpenElement(6, "div");
            content.AddAttribute(7, "class", "col");

            content.OpenComponent<Group>(8);
            content.AddAttribute(9, "Title", "Service Requests");
            content.AddAttribute(10, "ChildContent", (RenderFragment)(group =>
            {
                group.OpenComponent<TelerikTabStrip>(11);
                group.AddAttribute(12, "TabPosition", TabPosition.Top);
                group.AddAttribute(13, "ChildContent", (RenderFragment)(tabs =>
                {
                    tabs.OpenComponent<TabStripTab>(14);
                    tabs.AddAttribute(15, "Title", "Open Service Requests");
                    tabs.AddAttribute(16, "ChildContent", (RenderFragment)(tab =>
                    {
                        // The open tab's grid gets the status "open" and the closed tab below
                        // passes "closed", so one grid component serves both lists.
                        tab.OpenComponent<GentechWorkflowGrid>(17);
                        tab.AddAttribute(18, "WorkflowStatus", "open");
                        tab.CloseComponent();
                    }));
                    tabs.CloseComponent();

                    tabs.OpenComponent<TabStripTab>(20);
                    tabs.AddAttribute(21, "Title", "Closed Service Requests");
                    tabs.AddAttribute(22, "ChildContent", (RenderFragment)(tab =>
                    {
                        tab.OpenComponent<GentechWorkflowGrid>(23);
                        tab.AddAttribute(24, "WorkflowStatus", "closed");
                        tab.CloseComponent();
                    }));
                    tabs.CloseComponent();
                }));
                group.CloseComponent();
            }));
            content.CloseComponent();

            content.CloseElement();
            content.CloseElement();
            content.CloseElement();
        }));
        // Rendered in place of the tabs when the user is not authorized.
        builder.AddAttribute(25, "NotAuthorized", (RenderFragment<AuthenticationState>)(context => content =>
            content.AddMarkupContent(26, "<p>I'm sorry, I can't display anything until you log in</p>")));
        builder.CloseComponent();
    }
}
