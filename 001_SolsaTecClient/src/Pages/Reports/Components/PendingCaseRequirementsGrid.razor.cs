/*
 * Merges a pending case's pending and fulfilled requirements into one list of grid rows, pending
 * first, and the markup highlights still-pending alerts.
 */
using SolsaTec.Shared.OpenApiClients.Policies;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace SolsaTec.Client.Pages.Reports.Components;

[Authorize]
public partial class PendingCaseRequirementsGrid : ComponentBase
{
    [Parameter]
    public PendingCase PendingCase { get; set; }

    private IEnumerable<RequirementRow> _rows;

    protected override void OnParametersSet()
    {
        // Rebuilt on each parameter change as a lazy query that the grid runs when it enumerates
        // it; every fulfilled requirement must carry a FulfilledOn value.
        _rows = PendingCase.PendingRequirements.Select(r => new RequirementRow(
            r.Type,
            "Pending",
            r.Details,
            OrderedOn: DateOnly.FromDateTime(r.OrderedOn),
            FulfilledOn: null))
            .Concat(PendingCase.FulfilledRequirements.Select(r => new RequirementRow(
                r.Type,
                "Fulfilled",
                r.Details,
                OrderedOn: DateOnly.FromDateTime(r.OrderedOn),
                FulfilledOn: DateOnly.FromDateTime(r.FulfilledOn!.Value))));
    }

    /// <summary>
    /// The type check ignores case, so "alert" also matches; a null Type or a fulfilled alert is
    /// never highlighted.
    /// </summary>
    private static bool IsAlerted(RequirementRow r)
        => r.Status == "Pending" && r.Type?.ToUpperInvariant() == "ALERT";

    public record RequirementRow(
        string? Type,
        string? Status,
        string? Details,
        DateOnly? OrderedOn,
        DateOnly? FulfilledOn);
}
