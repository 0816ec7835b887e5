/*
 * Renders one clickable alert-ticker card on the client's accent color, showing the subscription
 * name split from camel case with today's and the month's alert counts under it. A click invokes
 * OnClick with the subscription name.
 */
using BrokersFinancialApiGateway.DTO;
using SolsaTec.Client.Extensions;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace SolsaTec.Client.Shared.AldaLor;

/// <summary>One subscription of the alert ticker: its name and alert counts; a click passes the subscription on.</summary>
[Authorize]
public class AlertTickerItem : ComponentBase
{
    public enum CardType { Accent }

    [Inject] private IClientConfigurationService ClientConfigurationService { get; set; }

    [Parameter] public AlertSummaryBySubscriptionItem Alert { get; set; }

    [Parameter] public CardType CardBackground { get; set; }

    [Parameter] public EventCallback<string> OnClick { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "card-body p-2 m-2 text-center text-nowrap rounded");
        // The accent color is read from the client configuration on every render.
        builder.AddAttribute(2, "style", $"color:white;background-color:{ClientConfigurationService.ClientConfiguration.AccentColor}");
        builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClick.InvokeAsync(Alert.AlertSubscription)));
        // AddMarkupContent inserts raw markup, so the name is HTML-encoded after splitting; the
        // counts below are numbers and go in unencoded.
        builder.AddMarkupContent(4, $"<div style=\"font-size:.75rem\">{System.Net.WebUtility.HtmlEncode(Alert.AlertSubscription.ToSplitCamelCaseString())}</div>");
        // The left column is today's count and the right one is the month's, matching the label
        // row under it.
        builder.AddMarkupContent(5, $"<div class=\"row\"><div class=\"col\" style=\"font-size:1.75rem\">{Alert.NumAlertsToday}</div><div class=\"col\" style=\"font-size:1.75rem\">{Alert.NumAlerts}</div></div>");
        builder.AddMarkupContent(6, "<div class=\"row\" style=\"font-size:.75rem\"><div class=\"col\">Day Count</div><div class=\"col\">Month Count</div></div>");
        builder.CloseElement();
    }
}
