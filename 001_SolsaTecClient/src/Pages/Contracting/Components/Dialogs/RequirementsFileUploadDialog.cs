/*
 * Shows a contract requirement's details in a MudBlazor dialog, lets the user download the form
 * linked to it, and sends the user's chosen files to the contracting upload endpoint.
 * BuildRenderTree builds all markup by hand and reads the private state fields, which the event
 * handlers change. The upload component reports each new selection through OnFilesChanged into
 * _files, and that selection enables the Upload button. Upload validates every file with the
 * injected validator. It then either lists the failing names in a message box or buffers all files
 * into one multipart POST and closes the dialog. DownloadDocument picks an id and file type from
 * the requirement, fetches the document and saves it through the file helper, showing a wait
 * cursor while it runs.
 */
using System.Collections.ObjectModel;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using SolsaTec.Client.Interop;
using SolsaTec.Client.Services;
using SolsaTec.Shared;
using SolsaTec.Shared.Components;
using SolsaTec.Shared.Components.Alerts;
using SolsaTec.Shared.Components.Buttons;
using SolsaTec.Shared.Components.Inputs;
using SolsaTec.Shared.Components.Tooltips;
using SolsaTec.Shared.Enums;
using ContractingEnums = SolsaTec.Shared.Enums.ContractingEnums;
using SolsaTec.Shared.Models.ContractingModels;
using SolsaTec.Shared.Services;
using FluentValidation;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.WebUtilities;
using MudBlazor;
using Serilog;

namespace SolsaTec.Client.Pages.Contracting.Components.Dialogs
{
    /// <summary>
    /// Dialog body hosted by MudBlazor's dialog service. It takes its data from parameters and
    /// closes itself through the cascaded dialog instance.
    /// </summary>
    [Authorize]
    public class RequirementsFileUploadDialog : ComponentBase
    {
        /// <summary>
        /// Cascaded by MudBlazor only when the component is opened as a dialog. OnInitialized,
        /// Close and Upload all dereference it, so placing the component directly on a page would
        /// fail.
        /// </summary>
        [CascadingParameter] MudDialogInstance MudDialog { get; set; }
        /// <summary>
        /// BuildRenderTree reads its Detail, FileId and DocumentId on every render, and Upload
        /// sends its RequirementId, so it has to be set before the first render.
        /// </summary>
        [Parameter] [EditorRequired] public ContractRequirement ContractRequirement { get; set; }
        [Parameter] public string Title { get; set; } = string.Empty;
        /// <summary>
        /// Optional; the carrier and agent names are read with null-conditional access, so they
        /// render empty when this is null.
        /// </summary>
        [Parameter] public ContractSummaryViewModel ContractSummaryViewModel { get; set; }
        /// <summary>
        /// Passed straight through to the file upload component.
        /// </summary>
        [Parameter] public bool HideWarning { get; set; }

        /// <summary>
        /// Used only to build the validation models. The read limit for buffering file bytes is a
        /// separate local in Upload.
        /// </summary>
        const int _maxFileSize = 50 * 1024 * 1024; //50MB - Arbitrary number to match Blob Container Max File Size(52428800 bytes)

        /// <summary>
        /// Replaced as a whole on each selection change. It starts as an empty collection so the
        /// button's Any() check and Upload's loops never see null.
        /// </summary>
        private IReadOnlyCollection<IBrowserFile> _files = new Collection<IBrowserFile>();
        /// <summary>
        /// Drives the action button's processing state. It is reset in finally, so it clears even
        /// when an exception is logged.
        /// </summary>
        private bool _isProcessing;

        /// <summary>
        /// Rendered by the ErrorAlert under the file picker. It is cleared on every selection
        /// change and again before each post.
        /// </summary>
        private string _errorMessage;
        /// <summary>
        /// CSS class on the outer div. DownloadDocument switches it to a wait cursor during a
        /// download and back afterwards.
        /// </summary>
        private string _dialogClass = "k-cursor-default";

        /// <summary>
        /// GetValueOrDefault treats a null id the same as Guid.Empty. Because this flag gates the
        /// download link, DownloadDocument is only reachable when at least one of the two ids is
        /// set.
        /// </summary>
        private bool DownloadVisible => ContractRequirement.FileId.GetValueOrDefault() != Guid.Empty ||
                                        ContractRequirement.DocumentId.GetValueOrDefault() != Guid.Empty;

        /// <summary>
        /// Sequence numbers are fixed per source position so the renderer can match frames between
        /// renders. The conditional download block has its own range, 44 to 61, so showing or
        /// hiding it does not shift the frames after it.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "id", "ctFileUploadDialog");
            builder.AddAttribute(2, "class", _dialogClass);
            builder.OpenComponent<MudBlazor.MudDialog>(3);
            builder.AddAttribute(4, "TitleContent", (RenderFragment)(titleBuilder =>
            {
                titleBuilder.OpenElement(5, "div");
                titleBuilder.AddAttribute(6, "id", "ctFileUploadDialogTitle");
                titleBuilder.AddAttribute(7, "class", "d-flex align-items-center justify-content-between");
                titleBuilder.OpenElement(8, "div");
                titleBuilder.OpenElement(9, "h4");
                titleBuilder.AddContent(10, Title);
                titleBuilder.AddContent(11, " ");
                titleBuilder.OpenComponent<BusinessBuilderTooltip>(12);
                titleBuilder.AddAttribute(13, "ChildContent", (RenderFragment)(tooltipBuilder =>
                {
                    tooltipBuilder.AddContent(14, "This requirement can be fulfilled by supplying a form or document as outlined in the instructions. Once you have completed and uploaded the document, it will be provided to the Contracting Team for review.");
                }));
                titleBuilder.CloseComponent();
                titleBuilder.CloseElement();
                titleBuilder.CloseElement();
                titleBuilder.OpenElement(15, "div");
                titleBuilder.OpenComponent<BusinessBuilderIconButton>(16);
                titleBuilder.AddAttribute(17, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\" opacity=\".87\"/><path d=\"M12 2C6.47 2 2 6.47 2 12s4.47 10 10 10 10-4.47 10-10S17.53 2 12 2zm0 18c-4.41 0-8-3.59-8-8s3.59-8 8-8 8 3.59 8 8-3.59 8-8 8zm3.59-13L12 10.59 8.41 7 7 8.41 10.59 12 7 15.59 8.41 17 12 13.41 15.59 17 17 15.59 13.41 12 17 8.41z\"/>");
                titleBuilder.AddAttribute(18, "Label", "Close");
                titleBuilder.AddAttribute(19, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
                titleBuilder.AddAttribute(20, "Size", BusinessBuilderSizeOptions.Large);
                titleBuilder.CloseComponent();
                titleBuilder.CloseElement();
                titleBuilder.CloseElement();
            }));
            builder.AddAttribute(21, "DialogContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.OpenElement(22, "div");
                contentBuilder.AddAttribute(23, "id", "ctFileUploadDialogContent");
                contentBuilder.AddAttribute(24, "class", "container");

                contentBuilder.OpenElement(25, "div");
                contentBuilder.AddAttribute(26, "id", "ctFileUploadDialogInstructions");
                contentBuilder.AddAttribute(27, "class", "row mb-3");
                contentBuilder.AddAttribute(28, "style", "display: block;");
                // The requirement detail goes through MarkupHelper.LinksToNewTabs, the same helper
                // the instruction dialog applies to its content.
                contentBuilder.AddContent(29, MarkupHelper.LinksToNewTabs(ContractRequirement.Detail));
                contentBuilder.CloseElement();

                contentBuilder.OpenElement(30, "div");
                contentBuilder.AddAttribute(31, "class", "row mb-3");
                contentBuilder.AddMarkupContent(32, "<div class=\"col-4 p-0\"><label for=\"carrierName\">Carrier:</label></div>");
                contentBuilder.OpenElement(33, "div");
                contentBuilder.AddAttribute(34, "id", "carrierName");
                contentBuilder.AddAttribute(35, "class", "col p-0 text-right");
                // Carrier and agent rows share one layout: a fixed label column and a
                // right-aligned value.
                contentBuilder.AddContent(36, ContractSummaryViewModel?.CarrierName);
                contentBuilder.CloseElement();
                contentBuilder.CloseElement();

                contentBuilder.OpenElement(37, "div");
                contentBuilder.AddAttribute(38, "class", "row mb-3");
                contentBuilder.AddMarkupContent(39, "<div class=\"col-4 p-0\"><label for=\"agentName\">Agent:</label></div>");
                contentBuilder.OpenElement(40, "div");
                contentBuilder.AddAttribute(41, "id", "agentName");
                contentBuilder.AddAttribute(42, "class", "col p-0 text-right");
                contentBuilder.AddContent(43, ContractSummaryViewModel?.AgentName);
                contentBuilder.CloseElement();
                contentBuilder.CloseElement();

                if (DownloadVisible)
                {
                    contentBuilder.OpenElement(44, "div");
                    contentBuilder.AddAttribute(45, "id", "ctDownload");
                    contentBuilder.AddMarkupContent(46, "<div class=\"row mb-3\"><div id=\"ctDownloadInstructions\" class=\"col p-0\"><div class=\"download-instructions\">\n                                    Please download the following document and upload the completed version below:\n                                </div></div></div>");
                    contentBuilder.OpenElement(47, "div");
                    contentBuilder.AddAttribute(48, "class", "row");
                    contentBuilder.OpenElement(49, "div");
                    contentBuilder.AddAttribute(50, "id", "ctDownloadDocument");
                    contentBuilder.AddAttribute(51, "class", "col p-0");
                    contentBuilder.OpenElement(52, "div");
                    contentBuilder.AddAttribute(53, "class", "download-document");
                    contentBuilder.OpenElement(54, "a");
                    // The empty href keeps the anchor rendered as a link. The preventDefault on
                    // the next lines stops the browser from following it, so a click only runs
                    // DownloadDocument.
                    contentBuilder.AddAttribute(55, "href", "");
                    contentBuilder.AddAttribute(56, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DownloadDocument));
                    contentBuilder.AddEventPreventDefaultAttribute(57, "onclick", true);
                    contentBuilder.AddContent(58, "Document");
                    contentBuilder.CloseElement();
                    contentBuilder.OpenComponent<MudIcon>(59);
                    contentBuilder.AddAttribute(60, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19.35 10.04C18.67 6.59 15.64 4 12 4 9.11 4 6.6 5.64 5.35 8.04 2.34 8.36 0 10.91 0 14c0 3.31 2.69 6 6 6h13c2.76 0 5-2.24 5-5 0-2.64-2.05-4.78-4.65-4.96zM17 13l-5 5-5-5h3V9h4v4h3z\"/>");
                    contentBuilder.AddAttribute(61, "Color", Color.Default);
                    contentBuilder.CloseComponent();
                    contentBuilder.CloseElement();
                    contentBuilder.CloseElement();
                    contentBuilder.CloseElement();
                    contentBuilder.CloseElement();
                }

                contentBuilder.OpenElement(62, "div");
                contentBuilder.AddAttribute(63, "class", "row mb-3");
                contentBuilder.OpenElement(64, "div");
                contentBuilder.AddAttribute(65, "class", "col");
                contentBuilder.OpenComponent<BusinessBuilderFileUpload>(66);
                contentBuilder.AddAttribute(67, "HideWarning", HideWarning);
                // A demo configuration disables both the picker here and the Upload button below.
                contentBuilder.AddAttribute(68, "Disabled", ClientConfigurationService.ClientConfiguration.IsDemo());
                // Each new selection from the picker replaces _files through OnFilesChanged.
                contentBuilder.AddAttribute(69, "FilesChanged", EventCallback.Factory.Create<IReadOnlyCollection<IBrowserFile>>(this, OnFilesChanged));
                contentBuilder.CloseComponent();
                contentBuilder.OpenComponent<ErrorAlert>(70);
                contentBuilder.AddAttribute(71, "Message", _errorMessage);
                contentBuilder.CloseComponent();
                contentBuilder.CloseElement();
                contentBuilder.CloseElement();

                contentBuilder.CloseElement();
            }));
            builder.AddAttribute(72, "DialogActions", (RenderFragment)(actionsBuilder =>
            {
                actionsBuilder.OpenComponent<BusinessBuilderActionButton>(73);
                actionsBuilder.AddAttribute(74, "OnClick", EventCallback.Factory.Create(this, Upload));
                // Upload stays disabled until at least one file is chosen. That is why Upload can
                // take _files.First() for the name query value without a check.
                actionsBuilder.AddAttribute(75, "Disabled", ClientConfigurationService.ClientConfiguration.IsDemo() || !_files.Any());
                actionsBuilder.AddAttribute(76, "Text", "Upload");
                actionsBuilder.AddAttribute(77, "ProcessingText", "Uploading");
                actionsBuilder.AddAttribute(78, "Processing", _isProcessing);
                actionsBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            // The style block is emitted after the dialog markup and targets the download classes
            // used above.
            builder.AddMarkupContent(79, "<style>\n    .download-instructions {\n        font-weight: bold;\n    }\n\n    .download-document {\n        text-align: center;\n    }\n\n    .download-document a {\n        text-decoration: underline !important;\n    }\n</style>");
        }

        /// <summary>
        /// Changes the options of the hosting dialog instance and pushes them back with SetOptions,
        /// so these settings apply whatever the caller passed. Backdrop clicks do not close the
        /// dialog, but Escape does.
        /// </summary>
        protected override void OnInitialized()
        {
            MudDialog.Options.MaxWidth = MaxWidth.Medium;
            MudDialog.Options.FullWidth = true;
            MudDialog.Options.Position = DialogPosition.Center;
            MudDialog.Options.BackdropClick = false;
            MudDialog.Options.CloseOnEscapeKey = true;
            MudDialog.SetOptions(MudDialog.Options);
        }

        private void Close()
        {
            // Gives the caller a cancelled dialog result.
            MudDialog.Cancel();
        }

        /// <summary>
        /// Runs in two phases: it validates every file first and posts nothing if any file fails,
        /// then sends all files in a single request.
        /// </summary>
        private async Task Upload()
        {
            _isProcessing = true;
            var validationsErrors = new List<UploadRequiredDocumentModel>();
            try
            {
                foreach (var file in _files)
                {
                    // Each file is validated on its own, in a model carrying the 52,428,800-byte
                    // limit.
                    var validationResults =
                        await Validator.ValidateAsync(new UploadRequiredDocumentModel(file, _maxFileSize));

                    if (!validationResults.IsValid)
                    {
                        // A new model records only the first validator message for the file. The
                        // message box below uses only the file name.
                        var fileValidationError = new UploadRequiredDocumentModel(file, _maxFileSize);
                        fileValidationError.AddErrorMessage(validationResults.Errors[0].ErrorMessage);

                        validationsErrors.Add(fileValidationError);
                    }
                }

                if (validationsErrors.Count > 0)
                {
                    // File names are HTML-encoded because the text is passed as a MarkupString. A
                    // name containing angle brackets therefore shows as text instead of markup.
                    await DialogService.ShowMessageBox("Unable to upload files",
                        new MarkupString(
                            @"There are issues with the following files:<br />" +
                            string.Join("<br />", validationsErrors.Select(v => WebUtility.HtmlEncode(v.File.Name))) + @"<br/> <br />
                        Please check the files and try again.
                        "));
                }
                else
                {
                    // 5 × 1024 × 1024 × 1024 = 5,368,709,120 bytes, which exceeds int.MaxValue, so
                    // the factors are long literals to avoid int overflow.
                    long maxFileSize = 5L * 1024L * 1024L * 1024L;
                    _errorMessage = null;
                    // Every file goes into one multipart body, each under the field name "data"
                    // with its own file name.
                    var formContent = new MultipartFormDataContent();
                    foreach (var file in _files)
                    {
                        // Each browser stream is copied fully into memory as a byte array before
                        // the next file is read, so the request holds every file's bytes at once.
                        using (var memoryStream = new MemoryStream())
                        {
                            await using var readStream = file.OpenReadStream(maxFileSize);
                            await readStream.CopyToAsync(memoryStream);
                            formContent.Add(new ByteArrayContent(memoryStream.ToArray()), "data", file.Name);
                        }
                    }

                    // The query carries the requirement's RequirementId as id and the first
                    // selected file's name as name. QueryStringHelpers.FormatUri assembles the
                    // relative URI.
                    var response = await Http.PostAsync(
                         QueryStringHelpers.FormatUri($"api/contracting/requirements/upload",
                               new (string, object)[] { ("id", ContractRequirement.RequirementId),
                                   ("name", _files.First().Name)
                                 }), formContent);

                    var requestFailed = !response.IsSuccessStatusCode;

                    if (requestFailed)
                    {
                        _errorMessage = "Something went wrong, please try again later.";
                    }
                    else
                    {
                        MudDialog.Close(DialogResult.Ok(await response.Content.ReadFromJsonAsync<List<ContractRequirementDocumentCache>>()));
                    }
                 }
            }
            catch (Exception e)
            {
                // Exceptions from validation, reading or posting are logged through Serilog and
                // the dialog stays open.
                Log.Error("An error appeared while uploading file: {@error}", e);
                _errorMessage = "Something went wrong, please try again later.";
            }
            finally
            {
                _isProcessing = false;
            }
        }

        /// <summary>
        /// Also clears any earlier error so the alert does not refer to a selection the user has
        /// replaced.
        /// </summary>
        private void OnFilesChanged(IReadOnlyCollection<IBrowserFile> files)
        {
            _errorMessage = null;
            _files = files;
        }

        private async Task DownloadDocument()
        {
            Guid id = default;
            ContractingEnums.FileIdType type = default;

            // StateHasChanged runs before the first await so the wait cursor renders while the
            // document is fetched.
            _dialogClass = "k-cursor-wait";
            StateHasChanged();
            
            // FileId is checked first and wins when both ids are set. In that case the
            // requirement's own RequirementId is sent with the RequirementDocument type, not
            // FileId itself.
            if (ContractRequirement.FileId.GetValueOrDefault() != Guid.Empty)
            {
                id = ContractRequirement.RequirementId;
                type = ContractingEnums.FileIdType.RequirementDocument;
            }
            else if (ContractRequirement.DocumentId.GetValueOrDefault() != Guid.Empty)
            {
                id = ContractRequirement.DocumentId!.Value;
                type = ContractingEnums.FileIdType.Document;
            }

            // The returned document's Data, Name and Type are passed unchanged to the file helper
            // to save in the browser.
            try
            {
                var document = await ContractingService.GetDocumentAsync(id, type);

                await FileHelper.SaveFile(document.Data, document.Name, document.Type);
            }
            finally
            {
                // Restores the default cursor after the save completes or fails.
                _dialogClass = "k-cursor-default";
                StateHasChanged();
            }
        }

        /// <summary>
        /// Injected services: the validator for upload models, browser file saving, document
        /// retrieval, client configuration for the demo check, and the HttpClient used for the
        /// upload post.
        /// </summary>
        [Inject]
        IValidator<UploadRequiredDocumentModel> Validator { get; set; }

        [Inject]
        IFileHelper FileHelper { get; set; }

        [Inject]
        IDialogService DialogService { get; set; }

        [Inject]
        IContractingService ContractingService { get; set; }

        [Inject]
        IClientConfigurationService ClientConfigurationService { get; set; }

        [Inject]
        HttpClient Http { get; set; }
    }
}
