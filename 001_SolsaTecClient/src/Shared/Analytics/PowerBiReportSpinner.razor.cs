/*
 * Waits ten seconds after the component initializes, then sets a flag so the markup can show a
 * long-update message.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace SolsaTec.Client.Shared.Analytics;

[Authorize]
public partial class PowerBiReportSpinner
{

    bool _showLongUpdateMessage;
    TimeSpan _longUpdate = TimeSpan.FromSeconds(10);

    protected override async Task OnInitializedAsync()
    {
        await Task.Delay(_longUpdate);
        _showLongUpdateMessage = true;
    }
}
