/*
 * Renders one external globe link whose text and URL depend on the current user's roles. It shows
 * the Northwind Securities link by default and switches to Summit Advisory when the user holds the
 * IASAdvisor role on a fixed tenant.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Security.Claims;
using SolsaTec.Shared;
using SolsaTec.Client.Shared.User;
using BIPermissions.Models;
using SolsaTec.Shared.Services;

namespace SolsaTec.Client.Shared.Navigation.FinancialServices;

[Authorize]
public class BrokersFinancialMenu : ComponentBase
{
    [Inject]
    private IPermissionsService UsersClient { get; set; }

    [Inject]
    private IUserProvider UserProvider { get; set; }

    /// <summary>
    /// These defaults are rendered until OnInitializedAsync finishes, so an advisor briefly sees
    /// the default link before the switch.
    /// </summary>
    private string _linkText = "Northwind Securities";
    private string _linkUrl = "https://northwind-securities.example/";

    protected override async Task OnInitializedAsync()
    {
        var user = await UserProvider.GetCurrentUser();
        var effectiveRoles = await UsersClient.ListEffectiveOrganizationRolesForUserOnTenantAsync(new Guid("AFE0FC4C-DC82-422B-8274-E4DF8B13D88F"), user.UserId);
        // The role Id is matched exactly and case-sensitively. Any matching role switches the text
        // and the URL together, so the two always stay paired.
        if (effectiveRoles.Items.Any(x => x.Id == "IASAdvisor"))
        {
            _linkText = "Summit Advisory";
            _linkUrl = "https://summit-advisory.example/";
            return;
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ExternalNavLinkMenuItem>(0);
        builder.AddAttribute(1, "LinkText", _linkText);
        builder.AddAttribute(2, "Icon", "iw-globe-icon");
        builder.AddAttribute(3, "LinkUrl", _linkUrl);
        builder.CloseComponent();
    }
}
