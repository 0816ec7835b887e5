/*
 * Modal yes/no dialog that callers can await. Show stores the message, makes the Telerik window
 * visible and returns a task that completes when Yes or No is clicked, then hides the window
 * again. The pending answer is held in a single TaskCompletionSource that Show creates and the two
 * button handlers complete.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Threading.Tasks;
using Telerik.Blazor.Components;

namespace SolsaTec.Client.Components {
  [Authorize]
  public class ConfirmDialog : ComponentBase {
    /// <summary>
    /// Recreated on each Show call; the button handlers always complete whichever instance is
    /// current.
    /// </summary>
    private TaskCompletionSource<bool> tcs;
    private string confirmMessage;
    private bool confirmDialogVisible;

    protected override void BuildRenderTree(RenderTreeBuilder builder) {
      builder.AddMarkupContent(0, "<style>\n    .p8 {\n        padding: 8px;\n    }\n</style>\n\n");
      builder.OpenComponent<TelerikWindow>(1);
      builder.AddAttribute(2, "Modal", true);
      builder.AddAttribute(3, "Class", "p8");
      builder.AddAttribute(4, "Visible", confirmDialogVisible);
      // Two-way binding, so a window closed from its own UI also clears the field and stays hidden
      // on later renders.
      builder.AddAttribute(5, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => confirmDialogVisible = value));
      builder.AddAttribute(6, "WindowContent", (RenderFragment)(contentBuilder => {
        contentBuilder.OpenElement(7, "p");
        contentBuilder.AddContent(8, confirmMessage);
        contentBuilder.CloseElement();
        contentBuilder.AddMarkupContent(9, "\n        <br>\n        ");
        contentBuilder.OpenElement(10, "p");
        contentBuilder.OpenComponent<TelerikButton>(11);
        contentBuilder.AddAttribute(12, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, YesHandler));
        contentBuilder.AddAttribute(13, "Class", "k-primary");
        contentBuilder.AddAttribute(14, "ChildContent", (RenderFragment)(buttonBuilder => {
          buttonBuilder.AddContent(15, "Yes");
        }));
        contentBuilder.CloseComponent();
        contentBuilder.AddMarkupContent(16, "\n            ");
        contentBuilder.OpenComponent<TelerikButton>(17);
        contentBuilder.AddAttribute(18, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, NoHandler));
        contentBuilder.AddAttribute(19, "Class", "ml10");
        contentBuilder.AddAttribute(20, "ChildContent", (RenderFragment)(buttonBuilder => {
          buttonBuilder.AddContent(21, "No");
        }));
        contentBuilder.CloseComponent();
        contentBuilder.CloseElement();
      }));
      builder.CloseComponent();
    }

    public async Task<bool> Show(string message) {
      confirmMessage = message;
      confirmDialogVisible = true;
      StateHasChanged();

      // Show runs synchronously up to the await below, so no click can be handled before this
      // assignment and the handlers always find this instance.
      tcs = new TaskCompletionSource<bool>();

      var result = await tcs.Task;

      confirmDialogVisible = false;
      StateHasChanged();
      return result;
    }

    private void YesHandler() {
      // The null check and TrySetResult make stray or repeated clicks do nothing: a click with no
      // Show pending, or after the answer is already set, leaves the task unchanged.
      tcs?.TrySetResult(true);
    }

    private void NoHandler() {
      tcs?.TrySetResult(false);
    }
  }
}
