/*
 * Lists downloadable compliance documents as clickable cards and opens the chosen one in a new
 * browser tab. OnInitializedAsync fills Files from the materials service, and the markup shows a
 * loading message until that list exists. A card click passes the document's file name and blob
 * name to GetComplianceMaterial, which downloads the bytes and hands them, with the response's
 * content type, to the file helper. In demo configuration the cards get a plain cursor and clicks
 * do nothing. Everything sits inside BIAuthorizeView, which is given ComplianceMaterialView as the
 * required permission.
 */
using BIApiGateway.DTO;
using BIPermissions.Models;
using BIUsers.Authorization.Blazor.Extensions;
using SolsaTec.Client.Interop;
using SolsaTec.Client.Services.Interfaces;
using SolsaTec.Shared;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace SolsaTec.Client.Pages.Compliance;

[Authorize]
[Route("/compliance/material")]
public class ComplianceMaterial : ComponentBase
{
    [Inject]
    private IClientConfigurationService Configuration { get; set; }
    [Inject]
    private IFileHelper FileHelper { get; set; }
    [Inject]
    private IComplianceMaterialsService ComplianceMaterialsClient { get; set; }

    /// <summary>
    /// Stays null until OnInitializedAsync assigns it, and the markup treats null as "still
    /// loading".
    /// </summary>
    public List<BlobFileInformationDTO> Files { get; set; }
    /// <summary>
    /// Gives cards a plain cursor in demo configuration, because GetComplianceMaterial ignores
    /// clicks there.
    /// </summary>
    public string CursorStyle => Configuration.ClientConfiguration.IsDemo() ? "default" : "pointer";

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<BIUsers.Authorization.Blazor.BIAuthorizeView>(0);
        // The permission gates the whole card grid, while the NotAuthorized fragment below
        // supplies the refusal text.
        __builder.AddAttribute(1, "RequiredPermission", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<PermissionType?>(PermissionType.ComplianceMaterialView));
        __builder.AddAttribute(2, "Authorized", (RenderFragment<AuthenticationState>)((context) => (__builder2) => {
            if (Files == null)
            {
                __builder2.AddMarkupContent(3, "<p><em>Loading...</em></p>");
                return;
            }

            __builder2.AddMarkupContent(4, "<div><h4><b>Compliance Materials</b></h4>\n                <h6>Specifically designed to help you protect your business. Download and use them today!</h6></div>\n            <hr style=\"height: 3px; border: none; border-radius: 3px;\">\n            ");
            __builder2.OpenElement(5, "div");
            __builder2.AddAttribute(6, "class", "row row-cols-2 row-cols-md-3 row-cols-lg-5");

            // One card per DTO, in the order the service returned them. An empty list still
            // renders the header and an empty row.
            foreach (BlobFileInformationDTO document in Files)
            {
                __builder2.OpenElement(7, "div");
                __builder2.AddAttribute(8, "class", "col mb-4");
                __builder2.OpenElement(9, "div");
                __builder2.AddAttribute(10, "class", "card h-100 shadow-sm");
                __builder2.AddAttribute(11, "style", "cursor: " + CursorStyle);
                // Each loop pass has its own document variable, so each card's click sends that
                // card's own file name and blob name.
                __builder2.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GetComplianceMaterial(document.FileName, document.BlobName)));
                __builder2.OpenElement(13, "img");
                __builder2.AddAttribute(14, "class", "card-img-top");
                __builder2.AddAttribute(15, "src", document.ThumbnailBlob);
                // DisplayName arrives URL-encoded and is decoded for display; for example
                // "Safety%20Plan" becomes "Safety Plan".
                __builder2.AddAttribute(16, "alt", WebUtility.UrlDecode(document.DisplayName));
                __builder2.CloseElement();
                __builder2.AddMarkupContent(17, "\n                            ");
                __builder2.OpenElement(18, "div");
                __builder2.AddAttribute(19, "class", "card-body");
                __builder2.OpenElement(20, "h6");
                __builder2.AddAttribute(21, "class", "card-title");
                __builder2.OpenElement(22, "b");
                __builder2.AddContent(23, WebUtility.UrlDecode(document.DisplayName));
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
            }

            __builder2.CloseElement();
        }));
        __builder.AddAttribute(24, "NotAuthorized", (RenderFragment<AuthenticationState>)((context) => (__builder2) => {
            __builder2.AddMarkupContent(25, "<p>I'm sorry, you are not authorized to view this page.</p>");
        }));
        __builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        Files = await ComplianceMaterialsClient.GetAllComplianceMaterialsAsync();
    }

    private async Task GetComplianceMaterial(string fileName, string blobName)
    {
        // Returns before any request is made, so demo users never download files.
        if (Configuration.ClientConfiguration.IsDemo())
        {
            return;
        }

        using HttpResponseMessage httpResponseMessage = await ComplianceMaterialsClient.GetComplianceMaterialAsync(blobName);

        // Reads the whole body into memory first, then passes the bytes, the display file name and
        // the content type string (such as "application/pdf") so the helper can open the file.
        await FileHelper.OpenInNewTab(await httpResponseMessage.Content.ReadAsByteArrayAsync(), fileName, httpResponseMessage.Content.Headers.ContentType.ToString());
    }
}
