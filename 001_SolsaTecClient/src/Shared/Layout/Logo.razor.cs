/*
 * Shows an image for authorized users through MudBlazor's MudImage, passing on the source, alt
 * text, CSS class, inline style and fluid flag from its parameters. ObjectFit is always ScaleDown,
 * so the image keeps its aspect ratio and is never enlarged past its natural size.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace SolsaTec.Client.Shared.Layout;

[Authorize]
public partial class Logo : ComponentBase
{
    #region Public Properties

    /// <summary>
    /// Image source. EditorRequired only makes the tooling warn when it is left out, so an omitted
    /// value still reaches MudImage as an empty string.
    /// </summary>
    [Parameter, EditorRequired]
    public string LogoUrl { get; set; } = string.Empty;

    /// <summary>
    /// Class and Style default to empty strings rather than null and go straight to MudImage.
    /// </summary>
    [Parameter]
    public string Class { get; set; } = string.Empty;

    [Parameter]
    public string Style { get; set; } = string.Empty;

    /// <summary>
    /// Alternative text in case the image cannot be displayed. Default value "Logo"
    /// </summary>
    [Parameter]
    public string Alt { get; set; } = "Logo";

    /// <summary>
    /// Image fits its container.
    /// </summary>
    [Parameter]
    public bool Fluid { get; set; } = true;

    #endregion

    #region Protected Methods

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<MudImage>(0);
        __builder.AddAttribute(1, "Fluid", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(Fluid));
        __builder.AddAttribute(2, "ObjectFit", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<ObjectFit>(ObjectFit.ScaleDown));
        __builder.AddAttribute(3, "Src", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(LogoUrl));
        __builder.AddAttribute(4, "Alt", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Alt));
        __builder.AddAttribute(5, "Class", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Class));
        __builder.AddAttribute(6, "Style", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Style));
        __builder.CloseComponent();
    }

    #endregion
}
