/*
 * Full-height loading screen with a dark background, a centered logo, an optional message and
 * three animated dots. The message appears only when non-empty, and HideLoadingDots removes the
 * dots. The styles are emitted inline along with the markup.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SolsaTec.Client {
  [Authorize]
  public class LoadingScreen : ComponentBase {
    [Parameter]
    public string Message { get; set; }
    [Parameter]
    public bool HideLoadingDots { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder) {
      // The dots pulse through the grow keyframes over 2.1 s. The negative delays start dot1 0.96
      // s and dot2 0.48 s into the cycle, ahead of dot3, so the three scale up one after another.
      builder.AddMarkupContent(0, "<style>\n    .loading-section {\n        background-color: #2e4650;\n    }\n\n    .loading-section h2, .loading-section p {\n        color: white;\n    }\n\n    .loader-dot {\n        height: 20px;\n        width: 20px;\n        border-radius: 50%;\n        background-color: white;\n        display: inline-block;\n        -webkit-animation: grow 2.1s infinite ease-in-out both;\n        animation: grow 2.1s infinite ease-in-out both;\n    }\n\n    .loader-dot.dot1 {\n        -webkit-animation-delay: -0.96s;\n        animation-delay: -0.96s;\n    }\n\n    .loader-dot.dot2 {\n        -webkit-animation-delay: -0.48s;\n        animation-delay: -0.48s;\n    }\n\n    @-webkit-keyframes grow {\n        0%, 80%, 100% {\n            -webkit-transform: scale(0)\n        }\n\n        40% {\n            -webkit-transform: scale(1.0)\n        }\n    }\n</style>\n\n");
      builder.OpenElement(1, "div");
      builder.AddAttribute(2, "class", "loading-section container-fluid vh-100");
      builder.OpenElement(3, "div");
      builder.AddAttribute(4, "class", "d-flex flex-column justify-content-center align-content-center text-center h-100");
      builder.AddMarkupContent(5, "<img class=\"mx-auto w-50\" src=\"https://assets.example/sites/app/images/app-white-logo.png\">");
      // Null and empty are both treated as no message, so the message block is left out entirely.
      if (!string.IsNullOrEmpty(Message)) {
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "loader mt-5");
        builder.OpenElement(8, "p");
        builder.AddContent(9, Message);
        builder.CloseElement();
        builder.CloseElement();
      }
      // The dots show by default because an unset bool parameter is false.
      if (!HideLoadingDots) {
        builder.AddMarkupContent(10, "<div class=\"loader mt-5\"><div class=\"loader-dot dot1\"></div>\n            <div class=\"loader-dot dot2\"></div>\n            <div class=\"loader-dot dot3\"></div></div>");
      }
      builder.CloseElement();
      builder.CloseElement();
    }
  }
}
