/*
 * Renders one tenant-styled updates link in the navigation list, or nothing for users without the
 * ViewImportantUpdates permission. OnInitializedAsync derives the link's CSS classes, route and
 * label from a single IsGARVOLIN() check, then awaits the permission check. BuildRenderTree only
 * reads the fields that step fills in.
 */
using System.Threading.Tasks;
using BIPermissions.Models;
using SolsaTec.Client.Authorization;
using SolsaTec.Shared;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;

namespace SolsaTec.Client.Shared.Navigation
{
    [Authorize]
    public class ImportantUpdatesMenu : ComponentBase
    {
        [Inject]
        private IAuthorizationHelper AuthHelper { get; set; }

        [Inject]
        private IClientConfigurationService ClientConfigurationService { get; set; }

        private const string SharedBackgroundCss = "text-white nav-link";

        private string _updatesBackgroundCss = string.Empty;

        private string _hrefLink = string.Empty;

        private string _updateWording = string.Empty;

        private string _liBackgroundCss = string.Empty;

        /// <summary>
        /// Stays false until the permission check completes. Any render that happens while the
        /// check is pending therefore outputs nothing, rather than a link with an empty href and an
        /// empty label.
        /// </summary>
        private bool _showImportantUpdates;

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            if (!_showImportantUpdates)
            {
                return;
            }

            __builder.OpenElement(0, "li");
            // When IsGARVOLIN() is true, the class becomes "nav-item px-1
            // communication-updates-background". Otherwise it is "nav-item px-1 " with a trailing
            // space.
            __builder.AddAttribute(1, "class", "nav-item px-1 " + _liBackgroundCss);
            __builder.OpenComponent<NavLink>(2);
            __builder.AddAttribute(3, "class", _updatesBackgroundCss);
            __builder.AddAttribute(4, "href", _hrefLink);
            __builder.AddAttribute(5, "ChildContent", (RenderFragment)(linkBuilder =>
            {
                linkBuilder.OpenElement(6, "div");
                linkBuilder.AddAttribute(7, "class", "row");

                linkBuilder.OpenElement(8, "div");
                linkBuilder.AddAttribute(9, "class", "col-3");
                linkBuilder.OpenComponent<BBIcon>(10);
                linkBuilder.AddAttribute(11, "class", "nav-icon");
                linkBuilder.AddAttribute(12, "Icon", "important-updates-icon");
                linkBuilder.CloseComponent();
                linkBuilder.CloseElement();

                linkBuilder.AddMarkupContent(13, "\n                ");

                linkBuilder.OpenElement(14, "div");
                linkBuilder.AddAttribute(15, "class", "pl-0 col-auto my-auto");
                linkBuilder.OpenElement(16, "span");
                linkBuilder.AddAttribute(17, "class", "align-middle");
                linkBuilder.AddContent(18, _updateWording);
                linkBuilder.CloseElement();
                linkBuilder.CloseElement();

                linkBuilder.CloseElement();
            }));
            __builder.CloseComponent();
            __builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            // All four display fields come from this one flag, so the route, wording and colours
            // always belong to the same configuration. A true value gives /important-updates with
            // "Communication Updates"; a false value gives /materials/importantupdates with
            // "Important Updates".
            bool isGarvolin = ClientConfigurationService.ClientConfiguration.IsGARVOLIN();
            _updatesBackgroundCss = isGarvolin ? "integrity-gold-background text-white nav-link" : $"bg-danger text-white nav-link";
            _liBackgroundCss = isGarvolin ? "communication-updates-background" : "";
            _hrefLink = isGarvolin ? "/important-updates" : "/materials/importantupdates";
            _updateWording = isGarvolin ? "Communication Updates" : "Important Updates";
            // Assigned last, after the styling fields. When the link first appears, its classes,
            // route and wording are already set.
            _showImportantUpdates = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.ViewImportantUpdates);
        }
    }
}
