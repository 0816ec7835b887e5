/*
 * Exposes three routed pages for signed-in users, and each renders the shared SSOAuto component
 * with a fixed BIFSSSOType value plus whatever route values its URL carries. The pages differ only
 * in their route template and in which of Context and Id they pass on.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using SolsaTec.Shared;

namespace SolsaTec.Client.Pages.AldaLor
{
    /// <summary>
    /// Both route segments are optional, so /docupacesso on its own leaves Context and Id null and
    /// SSOAuto receives nulls.
    /// </summary>
    [Authorize]
    [Route("/docupacesso/{context?}/{id?}")]
    public class DocupaceSSOAuto : ComponentBase {

        [Parameter]
        public string Context {get; set;}
        
        [Parameter]
        public string Id {get; set;}

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
        {
            builder.OpenComponent<SSOAuto>(0);
            builder.AddAttribute(1, "SsoType", global::SolsaTec.Shared.BIFSSSOType.Docupace);
            // TypeCheck only confirms at compile time that the argument is a string, and passes
            // the value through unchanged.
            builder.AddAttribute(2, "Context", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Context));
            builder.AddAttribute(3, "Id", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Id));
            builder.CloseComponent();
        }
    }

    [Authorize]
    [Route("/gentechsso/{context?}")]
    public class GentechSSOAuto : ComponentBase {

        [Parameter]
        public string Context {get; set;}

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
        {
            builder.OpenComponent<SSOAuto>(0);
            builder.AddAttribute(1, "SsoType", global::SolsaTec.Shared.BIFSSSOType.Gentech);
            builder.AddAttribute(2, "Context", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Context));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// This route takes no values, so SSOAuto receives only its SsoType.
    /// </summary>
    [Authorize]
    [Route("/pershingsso")]
    public class PershingSSOAuto : ComponentBase {

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
        {
            builder.OpenComponent<SSOAuto>(0);
            builder.AddAttribute(1, "SsoType", global::SolsaTec.Shared.BIFSSSOType.Pershing);
            builder.CloseComponent();
        }
    }
}
