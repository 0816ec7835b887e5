/*
 * Routes /schwabsso for signed-in users to SSOAuto with SsoType SchwabSSO, passing on the optional
 * context route segment.
 */
using SolsaTec.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SolsaTec.Client.Pages.AldaLor;

[ Authorize ]
[ Route( "/schwabsso/{context?}" ) ]
public partial class SchwabSSOAuto : ComponentBase
{
	protected override void BuildRenderTree( RenderTreeBuilder __builder )
	{
		__builder.OpenComponent<SSOAuto>( 0 );
		__builder.AddAttribute( 1, "SsoType", BIFSSSOType.SchwabSSO );
		__builder.AddAttribute( 2, "Context", Context );
		__builder.CloseComponent();
	}

	/// <summary>
	/// Filled from the optional {context?} segment, and null when the URL is just /schwabsso.
	/// </summary>
	[Parameter] public string? Context { get; set; }
}
