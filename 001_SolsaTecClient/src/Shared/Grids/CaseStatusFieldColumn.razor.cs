/*
 * A Telerik grid column for PendingCase rows that wraps each cell in a div, styled red when the
 * case is alerted. On initialization it builds a Template unless the caller gave one. The cell
 * content comes from the caller's CaseFieldTemplate or from a default that reads the column's
 * Field by reflection.
 */
using SolsaTec.Shared.OpenApiClients.Policies;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.Blazor.Components;

#nullable disable
namespace SolsaTec.Client.Shared.Grids
{
    [Authorize]
    public class CaseStatusFieldColumn : GridColumn
    {
        [Parameter]
        public RenderFragment<PendingCase> CaseFieldTemplate { get; set; }

        /// <summary>
        /// Left empty, so the column adds no markup of its own to the render tree.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();

            // A caller-supplied Template wins entirely, and then neither the alert styling nor
            // CaseFieldTemplate is applied.
            if (Template == null)
            {
                if (CaseFieldTemplate == null)
                {
                    CaseFieldTemplate = (PendingCase caseInfo) => (builder) =>
                    {
                        // Field must name a public property of PendingCase. DisplayFormat is a
                        // composite format string; for example, "{0:d}" renders a date as a short
                        // date.
                        var data = typeof(PendingCase).GetProperty(Field).GetValue(caseInfo);
                        if(!string.IsNullOrEmpty(DisplayFormat))
                        {
                            data = string.Format(DisplayFormat, data);
                        }
                        builder.AddContent(0, data);
                    };
                }

                Template = (object o) =>
                {
                    var caseInfo = (PendingCase)o;
                    return (builder) =>
                    {
                        builder.OpenElement(0, "div");
                        // Only the class differs for alerted cases; padding applies to every cell.
                        builder.AddAttribute(1, "class", caseInfo.IsAlerted ? "bg-danger text-white cell-padding" : "cell-padding");
                        builder.AddContent(2, CaseFieldTemplate(caseInfo));
                        builder.CloseElement();
                    };
                };
            }
        }
    }
}
