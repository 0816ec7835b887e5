/*
 * Shows an error text inside a Bootstrap-style danger alert laid out as a row. A large MudBlazor
 * error-coloured icon fills the first cell and the message sits in a second, centred column.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace SolsaTec.Client.Shared.Errors;

/// <summary>
/// Displays user-friendly error message in alert div with a MudBlazor error icon.
/// </summary>
[Authorize]
public class ErrorDisplay : ComponentBase
{
    private const string DefaultErrorMessage = "An error has occurred and this information is temporarily unavailable. Please try refreshing the page.";

    /// <summary>
    /// Falls back to a generic refresh-the-page message when the parent passes no value.
    /// </summary>
    [Parameter] public string ErrorMessage { get; set; } = "An error has occurred and this information is temporarily unavailable. Please try refreshing the page.";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "alert alert-danger");
        builder.AddAttribute(2, "role", "alert");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "row");

        builder.OpenElement(5, "div");
        builder.OpenComponent<MudIcon>(6);
        // MudIcon takes SVG markup for its Icon value, so this string is path data rather than an
        // icon name.
        builder.AddAttribute(7, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm1 15h-2v-2h2v2zm0-4h-2V7h2v6z\"/>");
        builder.AddAttribute(8, "Color", Color.Error);
        builder.AddAttribute(9, "Size", Size.Large);
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(10, "\n        ");

        builder.OpenElement(11, "div");
        // The fixed id lets the message element be located directly in the page.
        builder.AddAttribute(12, "id", "displayErrorMessage");
        builder.AddAttribute(13, "class", "col m-auto");
        // AddContent HTML-encodes the text, so any markup inside ErrorMessage is shown literally.
        builder.AddContent(14, ErrorMessage);
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }
}
