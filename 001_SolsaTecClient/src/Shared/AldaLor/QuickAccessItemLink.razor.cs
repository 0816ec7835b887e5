/*
 * Parameter-only link tile carrying a login URL, an image URL and an optional tooltip for its
 * markup.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace SolsaTec.Client.Shared.AldaLor;

[Authorize]
public partial class QuickAccessItemLink
{
    [Parameter]
    public string LoginUrl { get; set; }

    [Parameter]
    public string ImageUrl { get; set; }

    [Parameter]
    public string? Tooltip { get; set; }
}
