/*
 * Builds the Alerts navigation group from the current user's SSO ids. Each company is rendered
 * either as a link to its alert page or as a greyed-out entry with a Coming Soon badge.
 * Initialization loads the user, awaits the gateway's partner status call, and then keeps only the
 * ids that PartnerStatusCache reports as live. Rendering asks the same cache for each company's
 * name, live state and URL. Location changes are observed from initialization until disposal, and
 * each one triggers a re-render.
 */
using BrokersFinancialApiGateway.DTO;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using SolsaTec.Client.Services;
using SolsaTec.Client.Shared.AldaLor;
using SolsaTec.Client.Shared.User;
using SolsaTec.Shared;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.FeatureManagement;

namespace SolsaTec.Client.Shared.Navigation.FinancialServices;

[Authorize]
public class AlertsMenu : ComponentBase, IDisposable
{
    [Inject]
    private IFeatureManager FeatureManager { get; set; }

    [Inject]
    private PartnerStatusCache PartnerStatusCache { get; set; }

    [Inject]
    private IUserProvider UserProvider { get; set; }

    [Inject]
    private IGarvolinGateway GarvolinGateway { get; set; }

    [Inject]
    private IBIFSUserService UserService { get; set; }

    [Inject]
    private NavigationManager NavigationManager { get; set; }

    private bool _expandSubMenu = false;
    private bool _hasSchwabUsername = false;
    private bool _hasPershingUsername = false;
    /// <summary>
    /// Stays empty until OnInitializedAsync completes, so any render before then shows no company
    /// entries.
    /// </summary>
    private List<string> Companies { get; set; } = new List<string>();

    protected override async Task OnInitializedAsync()
    {
        // The handler is removed again in Dispose; otherwise NavigationManager would keep invoking
        // this component after it leaves the page.
        NavigationManager.LocationChanged += LocationChanged;
        var userAccount = await UserProvider.GetCurrentUser();
        // This call is awaited before the filter below, so it finishes before PartnerStatusCache
        // is queried.
        await GarvolinGateway.PartnerStatus();
        // Only live ids are kept, in the order the SSO account lists them.
        Companies = userAccount.SsoAccounts.SsoIds.Where(id => this.PartnerStatusCache.isLive(id)).ToList();
    }

    private void LocationChanged(object sender, LocationChangedEventArgs e)
    {
        // The match is case-insensitive and can occur anywhere in the URL. A location that matches
        // neither path leaves the flag unchanged rather than clearing it.
        if (e.Location.IndexOf("/alertdetails/", StringComparison.OrdinalIgnoreCase) >= 0)
        {
            _expandSubMenu = true;
        }
        else if (e.Location.IndexOf("/bifsworkflow", StringComparison.OrdinalIgnoreCase) >= 0)
        {
            _expandSubMenu = true;
        }
        StateHasChanged();
    }

    void IDisposable.Dispose()
    {
        NavigationManager.LocationChanged -= LocationChanged;
    }

    private string DetailUrl(string company)
    {
        // This is an exact, case-sensitive match and is checked before the live test, so GENTECH
        // always maps to the workflow page.
        if (company == "GENTECH")
        {
            return "/bifsworkflow";
        }
        // A live company "AB C" yields "/alertdetails/AB%20C", and a company that is not live
        // yields "/alertdetails/#".
        var detailId = this.PartnerStatusCache.isLive(company) ? Uri.EscapeDataString(company) : "#";
        return $"/alertdetails/{detailId}";
    }

    private string CompanyName(string company)
    {
        // A company absent from the cache renders with an empty name instead of failing.
        string name = string.Empty;
        if (this.PartnerStatusCache.TryGetValue(company, out Partner partner))
        {
            name = partner.Name;
        }
        return name;
    }

    private string CompanyNameClass(string company)
    {
        if (!this.PartnerStatusCache.isLive(company))
        {
            return "alertsnavmenu-inactiveitem";
        }

        return string.Empty;
    }

    private string ComingSoon(string company)
    {
        if (!this.PartnerStatusCache.isLive(company))
        {
            // Returns raw HTML; the render code casts it to MarkupString so the tags are emitted
            // as markup, not as escaped text.
            return "<div class=\"alertsnavmenu-comingsoon px-2 py-1 text-white\">Coming Soon</div>";
        }

        return string.Empty;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // A null or empty cache omits the whole Alerts group, not only its entries.
        if (PartnerStatusCache == null || PartnerStatusCache.Count <= 0)
        {
            return;
        }

        builder.OpenComponent<ExpandableMenu>(0);
        builder.AddAttribute(1, "Label", "Alerts");
        builder.AddAttribute(2, "Icon", "iw-alerts-icon");
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
        {
            foreach (var company in Companies)
            {
                // Live companies become navigable links. All others fall through to a plain list
                // item styled with the inactive class and the Coming Soon badge.
                if (PartnerStatusCache != null && PartnerStatusCache.isLive(company))
                {
                    content.OpenComponent<InternalNavLink>(4);
                    content.AddAttribute(5, "LinkText", CompanyName(company));
                    content.AddAttribute(6, "LinkUrl", DetailUrl(company));
                    content.CloseComponent();
                }
                else
                {
                    content.OpenElement(7, "li");
                    content.AddAttribute(8, "class", "nav-item");
                    content.OpenElement(9, "div");
                    content.AddAttribute(10, "class", "row no-gutters nav-link");
                    content.AddMarkupContent(11, "<div class=\"col-2\"></div>");

                    content.OpenElement(12, "div");
                    content.AddAttribute(13, "class", "col-auto " + CompanyNameClass(company));
                    content.AddContent(14, CompanyName(company));
                    content.CloseElement();

                    content.OpenElement(16, "div");
                    content.AddAttribute(17, "class", "col-auto my-auto ml-auto text-center");
                    content.AddContent(18, (MarkupString)ComingSoon(company));
                    content.CloseElement();

                    content.CloseElement();
                    content.CloseElement();
                }
            }
        }));
        builder.CloseComponent();
    }
}
