/*
 * Routes /questcesso for signed-in users to the shared SSOAuto component, setting its SsoType to
 * QuestCESSO and passing no context.
 */
using SolsaTec.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SolsaTec.Client.Pages.AldaLor;

[ Authorize ]
[ Route( "/questcesso" ) ]
public partial class QuestCESSOAuto : ComponentBase
{
	protected override void BuildRenderTree( RenderTreeBuilder __builder )
	{
		__builder.OpenComponent<SSOAuto>( 0 );
		__builder.AddAttribute( 1, "SsoType", BIFSSSOType.QuestCESSO );
		__builder.CloseComponent();
	}
}
