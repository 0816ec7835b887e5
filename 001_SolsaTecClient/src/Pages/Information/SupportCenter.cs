/*
 * Support page for logged-in users that shows guide documents as cards linking to PDFs, followed
 * by a fixed tech-support note. OnInitializedAsync gets the current user and builds
 * _supportDocuments. It adds the user management guide only when the user has the
 * WholesalerUserManager role, then adds the mobile bookmark guide for everyone. The render method
 * turns each entry into a card whose image and title open the document's URL in a new tab. Access
 * depends only on authentication through AuthorizeView, with no permission check.
 */
using SolsaTec.Client.Shared.User;
using SolsaTec.Shared;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SolsaTec.Client.Pages.Information;

[Microsoft.AspNetCore.Authorization.Authorize]
[Microsoft.AspNetCore.Components.Route("/information/support-center")]
public class SupportCenter : Microsoft.AspNetCore.Components.ComponentBase
{
    [Microsoft.AspNetCore.Components.Inject]
    private IUserProvider? UserProvider { get; set; }
    /// <summary>
    /// Filled in order by OnInitializedAsync, so the management guide, when present, comes first.
    /// The reference never changes, only its contents.
    /// </summary>
    private readonly List<CardDocument> _supportDocuments = new();
    /// <summary>
    /// Must exactly match a role name in the user's Roles collection for the management guide to
    /// appear.
    /// </summary>
    private const string WholesalerUserManager = "WholesalerUserManager";
    private const string UserManagementGuide = "User Management Guide";
    private const string UserManagementGuideThumbnail = "https://storage.example/support/Guides/UserManagementGuide.png";
    private const string UserManagementGuideUrl = "https://storage.example/support/Guides/UserManagementGuide.pdf";
    private const string BusinessBuilderMobileBookmarkGuide = "Business Builder Mobile Bookmark Guide";
    private const string BusinessBuilderMobileBookmarkGuideThumbnail = "https://storage.example/support/Guides/BookmarkOnPhoneGuide.png";
    private const string BusinessBuilderMobileBookmarkGuideUrl = "https://storage.example/support/Guides/BookmarkOnPhoneGuide.pdf";

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<Microsoft.AspNetCore.Components.Authorization.AuthorizeView>(0);
        // AuthorizeView picks this fragment for any authenticated user. No specific permission is
        // required.
        __builder.AddAttribute(1, "Authorized", (Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.Authorization.AuthenticationState>)((context) => (__builder2) => {
            __builder2.AddMarkupContent(2, "<div><h4><b>Support Center</b></h4>\n            <h6>Need Help? Get the Answers You Need Below</h6></div>\n        <hr style=\"height: 3px; border: none; border-radius: 3px;\">\n        ");
            __builder2.OpenElement(3, "div");
            __builder2.AddAttribute(4, "class", "row row-cols-2 row-cols-md-3 row-cols-lg-5");
            __builder2.AddAttribute(5, "style", "margin-bottom: 140px;");

            // If GetCurrentUser has not finished, the first render can show an empty grid. Blazor
            // renders again once OnInitializedAsync completes.
            foreach (CardDocument document in _supportDocuments)
            {
                __builder2.OpenElement(6, "div");
                __builder2.AddAttribute(7, "class", "col mb-4");
                __builder2.OpenElement(8, "div");
                __builder2.AddAttribute(9, "class", "card h-100 shadow-sm");
                // NavLink passes href and target through to its anchor, and target _blank opens
                // the PDF in a new tab.
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Routing.NavLink>(10);
                __builder2.AddAttribute(11, "href", (Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(document.Url)));
                __builder2.AddAttribute(12, "target", "_blank");
                __builder2.AddAttribute(13, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.OpenElement(14, "img");
                    __builder3.AddAttribute(15, "class", "card-img-top");
                    __builder3.AddAttribute(16, "src", (Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(document.ThumbnailBlob)));
                    // Display names here are plain text and are used as-is, unlike the URL-encoded
                    // names on the compliance page.
                    __builder3.AddAttribute(17, "alt", (Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(document.DisplayName)));
                    __builder3.CloseElement();
                    __builder3.AddMarkupContent(18, "\n                            ");
                    __builder3.OpenElement(19, "div");
                    __builder3.AddAttribute(20, "class", "card-body");
                    __builder3.OpenElement(21, "h6");
                    __builder3.AddAttribute(22, "class", "card-title");
                    __builder3.OpenElement(23, "b");
                    __builder3.AddContent(24, document.DisplayName);
                    __builder3.CloseElement();
                    __builder3.CloseElement();
                    __builder3.CloseElement();
                }));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.CloseElement();
            }

            __builder2.CloseElement();
            __builder2.AddMarkupContent(25, "\n        <hr style=\"height: 3px; border: none; border-radius: 3px;\">\n        ");
            // Static contact text, shown the same way to every authenticated user.
            __builder2.AddMarkupContent(26, "<div class=\"row\"><div class=\"col text-center\"><h4><b>Tech Support</b></h4>\n                <h6>Experiencing issues or have questions? We're here to help!</h6>\n                <h6>For assistance, please contact your sales team for support.</h6></div></div>");
        }));
        __builder.AddAttribute(27, "NotAuthorized", (Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.Authorization.AuthenticationState>)((context) => (__builder2) => {
            // Shown when the visitor is not authenticated, so the guide list is never rendered.
            __builder2.AddMarkupContent(28, "<p>I\'m sorry, I can\'t display anything until you log in</p>");
        }));
        __builder.CloseComponent();
    }
    protected override async Task OnInitializedAsync()
    {
        var user = await UserProvider.GetCurrentUser();
        // Only users with this role get the extra card. For example, a user with the roles
        // "WholesalerUserManager" and "Sales" sees two cards.
        if (user.Roles.Contains(WholesalerUserManager))
        {
            _supportDocuments.Add(new CardDocument()
            {
                DisplayName = UserManagementGuide,
                ThumbnailBlob = UserManagementGuideThumbnail,
                Url = UserManagementGuideUrl
            });
        }

        // Added unconditionally after the role check, so every user sees at least this one card.
        _supportDocuments.Add(new CardDocument()
        {
            DisplayName = BusinessBuilderMobileBookmarkGuide,
            ThumbnailBlob = BusinessBuilderMobileBookmarkGuideThumbnail,
            Url = BusinessBuilderMobileBookmarkGuideUrl
        });
    }
}
