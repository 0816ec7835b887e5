/*
 * Renders a contract's derived status as a colored uppercase badge. OnParametersSet maps
 * DerivedContractStatus, StatusText and Actions into two private fields, a CSS suffix and the
 * display text. BuildRenderTree reads only those fields, so the badge shows the result of the
 * latest mapping. The suffix selects one of the background colors in the inline style block.
 */
using Microsoft.AspNetCore.Authorization;
using SolsaTec.Shared.Enums.ContractingEnums;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SolsaTec.Client.Pages.Contracting.Components;

[Authorize]
public class ContractStatusDisplay : ComponentBase
{
    [Parameter] public string StatusText { get; set; } = string.Empty;

    [Parameter, EditorRequired] public DerivedContractStatus DerivedContractStatus { get; set; }
    [Parameter] public int Actions { get; set; }

    /// <summary>
    /// Starts as "inactive" so a badge rendered before any status is mapped uses the
    /// contract-status-inactive color.
    /// </summary>
    private string _statusClass = "inactive";
    private string _status = string.Empty;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "id", "statusContainer");
        builder.AddAttribute(2, "class", "contract-status contract-status-" + _statusClass);
        builder.OpenElement(3, "span");
        builder.AddAttribute(4, "id", "status");
        builder.AddContent(5, _status);
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(6, @"<style>
    .contract-status {
        border-radius: 2px;
        color: #FFFFFF;
        font-family: Montserrat, sans-serif;
        font-weight: bold;
        padding: 2px 6px;
        text-transform: uppercase;
        text-align: center;
    }

        .contract-status span {
            display: table;
            margin: 0 auto;
        }

    .contract-status-actionneeded {
        background-color: #C82027;
    }

    .contract-status-inprogress {
        background-color: #FC8F0F;
    }

    .contract-status-active {
        background-color: #2E4650;
    }

    .contract-status-justintime {
        background-color: #2E4650;
    }

    .contract-status-inactive {
        background-color: #2E4650;
    }
</style>");
    }

    protected override void OnParametersSet()
    {
        // A null status returns early, so both fields keep what an earlier parameter set produced,
        // or "inactive" and empty text if none has.
        if (DerivedContractStatus is null)
        {
            return;
        }
        else
        {
            // For a status with no branch below, the suffix is the lowercased status name; every
            // other branch overwrites it.
            _statusClass = DerivedContractStatus.ToString().ToLower();

            if (DerivedContractStatus.Value == DerivedContractStatus.ActionNeeded.Value)
            {
                _statusClass = "actionneeded";
                // Appends the count, e.g. Actions 3 gives "Action Needed (3)".
                _status = $"Action Needed ({Actions})";
            }
            else if (DerivedContractStatus.Value == DerivedContractStatus.InProgress.Value)
            {
                _statusClass = "inprogress";
                _status = "In Progress";
            }
            else if (DerivedContractStatus.Value == DerivedContractStatus.Active.Value ||
                     DerivedContractStatus.Value == DerivedContractStatus.JustInTime.Value)
            {
                // The suffix comes from the caller's text, e.g. "Just In Time" becomes
                // "justintime", matching contract-status-justintime, while the text itself is
                // shown unchanged.
                _statusClass = TrimWhitespace(StatusText).ToLower();
                _status = StatusText;
            }
            else
            {
                _status = StatusText;
            }
        }

        base.OnParametersSet();
    }

    /// <summary>
    /// Removes every whitespace character, not only leading and trailing ones: " Just In Time "
    /// yields "JustInTime".
    /// </summary>
    private string TrimWhitespace(string text)
    {
        return new string(text.Where(c => !char.IsWhiteSpace(c)).ToArray());
    }
}
