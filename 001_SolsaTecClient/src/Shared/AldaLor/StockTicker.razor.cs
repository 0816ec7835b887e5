/*
 * Lays out one quote card per symbol and passes each card its separator flag.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace SolsaTec.Client.Shared.AldaLor;

[Authorize]
public partial class StockTicker : ComponentBase
{
    [Parameter]
    public List<string> Symbols { get; set; }

    /// <summary>
    /// The check compares by value, so any entry equal to the last symbol gets no separator.
    /// </summary>
    private bool NeedSeparator(string symbol)
    {
        return symbol != Symbols.Last();
    }

    protected override void OnInitialized() { }

    protected override void OnParametersSet() { }
}
