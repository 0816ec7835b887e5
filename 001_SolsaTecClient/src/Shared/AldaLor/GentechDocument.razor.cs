/*
 * Renders one document either as a compact download button or as a card with a title, a
 * description and View and Download buttons. Both layouts also render a hidden div, and its
 * element reference is captured into a field. A button click asks GetDocumentUrlFunction for a
 * URL, passing the item's DocumentId and the button's download flag. For a download, the URL, the
 * captured div and Item.DocumentName go to the JavaScript function DocumentFunctions.DownloadFile;
 * for viewing, the URL opens in a new browser tab. Item must be set before the first render,
 * because both layouts read Item.Title.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.JSInterop;
using MudBlazor;

namespace SolsaTec.Client.Shared.AldaLor;

[Authorize]
public class GentechDocument : ComponentBase
{
    /// <summary>
    /// Added as a valueless attribute on the hidden div.
    /// </summary>
    private const string CssScope = "b-hlv5reg05o";

    /// <summary>
    /// SVG path markup passed as the StartIcon of every button, including View.
    /// </summary>
    private const string DownloadIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 12v7H5v-7H3v7c0 1.1.9 2 2 2h14c1.1 0 2-.9 2-2v-7h-2zm-6 .67l2.59-2.58L17 11.5l-5 5-5-5 1.41-1.41L11 12.67V3h2z\"/>";

    [Parameter]
    public string Width { get; set; }
    
    [Parameter]
    public GentechFormDocument Item { get; set; }
    
    [Parameter]
    public Func<int, bool, Task<string>> GetDocumentUrlFunction { get; set; }

    [Parameter]
    public bool CompactLayout { get; set; }
    
    [Parameter] 
    public Typo CardDescriptionTypo { get; set; } = Typo.body2;

    /// <summary>
    /// Built once in OnInitialized, so a Width value changed later is not applied.
    /// </summary>
    private string _attributeWidth = string.Empty;
    
    private string _documentUrl = string.Empty;

    private ElementReference _documentElementReference;
    
    [Inject]
    private IJSRuntime JsRuntime { get; set; }


    protected override void OnInitialized()
    {
        base.OnInitialized();
        // A null Width leaves the style empty; for example, "300px" becomes "width: 300px".
        if (Width != null)
        {
            _attributeWidth = $"width: {Width}";
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The compact layout has only a download button labelled with the item title, and no
        // description or View button.
        if (CompactLayout)
        {
            // Sequence numbers 0-2 and 3-6 belong to separate branches, so they never appear in
            // the same render.
            builder.OpenComponent<MudStack>(0);
            builder.AddAttribute(1, "Class", "flex-grow-1");
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
            {
                // Passing download as true makes a click run the DownloadFile path.
                AddButton(content, 0, true, Typo.body2, Item.Title, "flex-grow-1");
                AddHiddenDocumentElement(content, 1);
            }));
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudPaper>(3);
        builder.AddAttribute(4, "Class", "card rounded-lg");
        builder.AddAttribute(5, "Style", _attributeWidth);
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(paper =>
        {
            paper.OpenComponent<MudStack>(0);
            paper.AddAttribute(1, "Justify", (Justify?)Justify.SpaceBetween);
            paper.AddAttribute(2, "Class", "flex-grow-1 pa-4");
            paper.AddAttribute(3, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<MudStack>(0);
                card.AddAttribute(1, "ChildContent", (RenderFragment)(texts =>
                {
                    texts.OpenComponent<MudText>(0);
                    texts.AddAttribute(1, "Typo", Typo.h6);
                    texts.AddAttribute(2, "Style", "font-weight: 500;");
                    texts.AddAttribute(3, "ChildContent", (RenderFragment)(title => title.AddContent(0, Item.Title)));
                    texts.CloseComponent();

                    texts.OpenComponent<MudText>(4);
                    texts.AddAttribute(5, "Typo", CardDescriptionTypo);
                    texts.AddAttribute(6, "ChildContent", (RenderFragment)(description => description.AddContent(0, Item.Description)));
                    texts.CloseComponent();
                }));
                card.CloseComponent();

                card.OpenComponent<MudStack>(2);
                card.AddAttribute(3, "Row", true);
                card.AddAttribute(4, "Justify", (Justify?)Justify.FlexEnd);
                card.AddAttribute(5, "ChildContent", (RenderFragment)(buttons =>
                {
                    // This button passes download as false, so a click opens the URL in a new tab.
                    AddButton(buttons, 0, false, Typo.subtitle1, "View", null);
                    AddButton(buttons, 1, true, Typo.subtitle1, "Download", null);
                }));
                card.CloseComponent();
            }));
            paper.CloseComponent();

            // Placed after the inner stack, inside the paper, so the card has exactly one hidden
            // div for the reference capture.
            AddHiddenDocumentElement(paper, 4);
        }));
        builder.CloseComponent();
    }

    private void AddButton(RenderTreeBuilder builder, int sequence, bool download, Typo typo, string text, string cssClass)
    {
        // Opening a region gives the button its own sequence numbers starting at 0, so calls with
        // different sequence arguments do not clash.
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudButton>(0);
        builder.AddAttribute(1, "Variant", Variant.Outlined);
        builder.AddAttribute(2, "StartIcon", DownloadIcon);
        // The download flag is captured per button, so one handler method serves both buttons.
        builder.AddAttribute(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GetDocument(download)));
        // When cssClass is null, the Class attribute is left out instead of being set to null.
        if (cssClass != null)
        {
            builder.AddAttribute(4, "Class", cssClass);
        }
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudText>(0);
            content.AddAttribute(1, "Typo", typo);
            content.AddAttribute(2, "ChildContent", (RenderFragment)(label => label.AddContent(0, text)));
            content.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private void AddHiddenDocumentElement(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "style", "display:none;");
        builder.AddAttribute(2, CssScope);
        // Each render that creates the div overwrites the field, so GetDocument uses the latest
        // reference.
        builder.AddElementReferenceCapture(3, value => _documentElementReference = value);
        builder.CloseElement();
        builder.CloseRegion();
    }

    private async Task GetDocument(bool download)
    {
        // Called for both View and Download, so the supplier can return a different URL depending
        // on the flag.
        var url = await GetDocumentUrlFunction(Item.DocumentId, download);
        
        if(download)
        {
            await JsRuntime.InvokeVoidAsync("DocumentFunctions.DownloadFile", _documentElementReference, url, Item.DocumentName);
            return;
        }
        
        // JS interop resolves "open" on the global window, so this is window.open with the
        // "_blank" target.
        await JsRuntime.InvokeVoidAsync("open", url, "_blank");
    }
}
