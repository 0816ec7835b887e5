/*
 * Renders an SVG image from the icons folder chosen by Icon, adds Class after the base "icon"
 * class, applies Style and forwards clicks to OnClickCallback.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace SolsaTec.Client.Shared {

    [Authorize]
    public class BBIcon : ComponentBase {
        [Parameter]
        public string Icon { get; set; }

        [Parameter]
        public string Class { get; set; }

        [Parameter]
        public string Style { get; set; }

        [Parameter]
        public EventCallback<MouseEventArgs> OnClickCallback { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder) {
            builder.OpenElement(0, "img");
            // Example: Icon "edit" gives src "icons/edit.svg"; a null Icon gives "icons/.svg".
            builder.AddAttribute(1, "src", "icons/" + Icon + ".svg");
            builder.AddAttribute(2, "alt", "Icon");
            builder.AddAttribute(3, "class", "icon " + Class);
            builder.AddAttribute(4, "style", Style);
            // If the parent binds no handler, the default callback has no delegate and clicks do
            // nothing.
            builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickCallback));
            builder.CloseElement();
        }
    }
}
