/*
 * Renders a MudBlazor dialog with three parts: the requirement document's title and a close
 * button, an image preview taken from DataUrl, and a download button. Clicking download runs
 * DownloadDocument. It fetches the file's bytes from one of two server routes, chosen by the
 * document's concrete type, and passes them to IFileHelper to save under the document title. Two
 * flags shared between the download and the render decide what appears. _downloading disables the
 * button and shows a spinner, and _errorOccurred replaces the preview with an error notice.
 * Closing cancels the dialog through the cascaded MudDialogInstance.
 */
using System.Net.Http;
using SolsaTec.Client.Interop;
using SolsaTec.Client.Shared.Errors;
using SolsaTec.Shared.Components;
using SolsaTec.Shared.Components.Buttons;
using SolsaTec.Shared.Models.ContractingModels;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace SolsaTec.Client.Pages.Contracting.Components;

[Authorize]
public class DocumentPreviewDialog : ComponentBase
{
    private const string CloseIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\" opacity=\".87\"/><path d=\"M12 2C6.47 2 2 6.47 2 12s4.47 10 10 10 10-4.47 10-10S17.53 2 12 2zm0 18c-4.41 0-8-3.59-8-8s3.59-8 8-8 8 3.59 8 8-3.59 8-8 8zm3.59-13L12 10.59 8.41 7 7 8.41 10.59 12 7 15.59 8.41 17 12 13.41 15.59 17 17 15.59 13.41 12 17 8.41z\"/>";

    private const string Styles = "<style>\n    .fixed-corner{\n    position: fixed;\n    top: 10px;\n    right: 10px;\n    }\n\n    .document-title {\n        padding-right: 30px;\n        overflow-wrap: break-word;\n    }\n</style>";

    /// <summary>
    /// Supplied by MudBlazor when the component is shown through its dialog service; Close depends
    /// on it being set.
    /// </summary>
    [CascadingParameter]
    private MudDialogInstance MudDialog { get; set; } = null!;

    [Inject]
    private HttpClient HttpClient { get; set; } = null!;

    [Inject]
    private IFileHelper FileHelper { get; set; } = null!;

    [Parameter]
    public IContractRequirementDocument AssociatedDocuments { get; set; } = null!;

    [Parameter]
    public ContractStatus CurrentContract { get; set; } = null!;

    /// <summary>
    /// When null or empty and no error has occurred, the content area renders nothing.
    /// </summary>
    [Parameter]
    public string? DataUrl { get; set; }

    /// <summary>
    /// True only while DownloadDocument is running; it drives both the button's Disabled state and
    /// the spinner.
    /// </summary>
    private bool _downloading;
    /// <summary>
    /// Only ever set to true, so after one failed download the preview stays replaced by the error
    /// notice for the rest of the dialog's life.
    /// </summary>
    private bool _errorOccurred;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudBlazor.MudDialog>(0);
        builder.AddAttribute(1, "TitleContent", (RenderFragment)(titleBuilder =>
        {
            titleBuilder.OpenElement(2, "h5");
            titleBuilder.AddAttribute(3, "class", "document-title");
            titleBuilder.AddContent(4, AssociatedDocuments.DocumentTitle);
            titleBuilder.CloseElement();
            titleBuilder.AddMarkupContent(5, "\n        ");
            titleBuilder.OpenElement(6, "div");
            titleBuilder.AddAttribute(7, "class", "fixed-corner");
            titleBuilder.OpenComponent<BusinessBuilderIconButton>(8);
            titleBuilder.AddAttribute(9, "Icon", CloseIcon);
            titleBuilder.AddAttribute(10, "Label", "Close");
            titleBuilder.AddAttribute(11, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            titleBuilder.AddAttribute(12, "Size", BusinessBuilderSizeOptions.Large);
            titleBuilder.CloseComponent();
            titleBuilder.CloseElement();
        }));
        builder.AddAttribute(13, "DialogContent", (RenderFragment)(contentBuilder =>
        {
            // The error check comes first, so a failure hides the preview even when DataUrl is
            // set.
            if (!_errorOccurred)
            {
                if (!string.IsNullOrEmpty(DataUrl))
                {
                    contentBuilder.OpenComponent<MudImage>(14);
                    contentBuilder.AddAttribute(15, "Src", DataUrl);
                    contentBuilder.AddAttribute(16, "alt", "Picture of file");
                    contentBuilder.AddAttribute(17, "Width", (int?)500);
                    contentBuilder.AddAttribute(18, "Height", (int?)600);
                    contentBuilder.CloseComponent();
                }
            }
            else
            {
                contentBuilder.OpenComponent<ErrorDisplay>(19);
                contentBuilder.AddAttribute(20, "ErrorMessage", "We are currently unable to display the Associated Document(s). Please refresh the page or try again later.");
                contentBuilder.CloseComponent();
            }
        }));
        builder.AddAttribute(21, "DialogActions", (RenderFragment)(actionsBuilder =>
        {
            actionsBuilder.OpenComponent<MudButton>(22);
            actionsBuilder.AddAttribute(23, "id", "downloadButton");
            // Disabling the button during a download stops a second click from starting an
            // overlapping request.
            actionsBuilder.AddAttribute(24, "Disabled", _downloading);
            actionsBuilder.AddAttribute(25, "Variant", Variant.Filled);
            actionsBuilder.AddAttribute(26, "Color", Color.Primary);
            // The lambda reads AssociatedDocuments at click time, so the current parameter value
            // is the one downloaded.
            actionsBuilder.AddAttribute(27, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DownloadDocument(AssociatedDocuments)));
            actionsBuilder.AddAttribute(28, "ChildContent", (RenderFragment)(buttonBuilder =>
            {
                // While downloading, the spinner is drawn before the label, and the return skips
                // the plain label so DOWNLOAD appears only once.
                if (_downloading)
                {
                    buttonBuilder.OpenComponent<MudProgressCircular>(29);
                    buttonBuilder.AddAttribute(30, "Class", "ms-n1");
                    buttonBuilder.AddAttribute(31, "Size", Size.Small);
                    buttonBuilder.AddAttribute(32, "Indeterminate", true);
                    buttonBuilder.CloseComponent();
                    buttonBuilder.AddMarkupContent(33, "\n                ");
                    buttonBuilder.OpenComponent<MudText>(34);
                    buttonBuilder.AddAttribute(35, "ChildContent", (RenderFragment)(textBuilder =>
                        textBuilder.AddMarkupContent(36, "\n                    DOWNLOAD\n                ")));
                    buttonBuilder.CloseComponent();
                    return;
                }

                buttonBuilder.OpenComponent<MudText>(37);
                buttonBuilder.AddAttribute(38, "ChildContent", (RenderFragment)(textBuilder =>
                    textBuilder.AddMarkupContent(39, "\n                    DOWNLOAD\n                ")));
                buttonBuilder.CloseComponent();
            }));
            actionsBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(40, "\n\n");
        builder.AddMarkupContent(41, Styles);
    }

    private void Close()
    {
        // Cancel closes the dialog with a canceled result rather than a value.
        MudDialog.Cancel();
    }

    public async Task DownloadDocument(IContractRequirementDocument document)
    {
        // This is set before the first await, so the render Blazor runs when the handler yields
        // already shows the spinner and the disabled button.
        _downloading = true;
        try
        {
            byte[] data;

            // A ContractRequirementDocument uses the Document route. Any other implementation is
            // cast to ContractRequirementDocumentCache for the CachedDocument route, and a type
            // that is neither throws InvalidCastException, which the catch below records as an
            // error.
            if (document is ContractRequirementDocument requirementDocument)
            {
                // GetByteArrayAsync throws on a non-success status code; the relative path
                // resolves against the HttpClient's BaseAddress.
                data = await HttpClient.GetByteArrayAsync($"/Contract/{CurrentContract.ContractDetailId}/Document/{requirementDocument.DocumentId}");
            }
            else
            {
                data = await HttpClient.GetByteArrayAsync($"/Contract/{CurrentContract.ContractDetailId}/CachedDocument/{((ContractRequirementDocumentCache)document).DocumentId}");
            }

            // The document title becomes the saved file name, and ContentType is passed along with
            // the bytes.
            await FileHelper.SaveFile(data, document.DocumentTitle, document.ContentType);
        }
        catch
        {
            // Every failure ends here: a bad cast, an HTTP error, or a failure while saving.
            _errorOccurred = true;
        }

        // This sits after the try/catch, so it runs on both success and failure. Blazor's render
        // after the handler completes then restores the button.
        _downloading = false;
    }
}
