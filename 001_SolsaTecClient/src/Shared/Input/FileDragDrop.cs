/*
 * Lets the user pick or drop files, filters them by size and content type, and appends the
 * accepted ones to a collection shared with the parent through SelectedFiles and its change
 * callback. Drag enter and leave only switch a CSS class on the drop zone. The file input's change
 * event does the filtering and sets two error flags that decide which messages render below the
 * zone. Accepted files appear in a Telerik list view whose Delete command calls RemoveFile, which
 * takes the file back out and raises the same callback.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor.Components;

namespace SolsaTec.Client.Shared.Input;

[Authorize]
public class FileDragDrop : ComponentBase
{
    private const int _maxFileSizeMB = 50;
    /// <summary>
    /// 50 * 1024 * 1024 gives 52,428,800 bytes. A 60 MB file of 62,914,560 bytes exceeds this limit
    /// and is rejected.
    /// </summary>
    private const int _maxFileSize = _maxFileSizeMB * 1024 * 1024;
    [Parameter] public ObservableCollection<IBrowserFile> SelectedFiles { get; set; } = new();
    /// <summary>
    /// An empty list accepts every content type. Otherwise entries are compared with the
    /// browser-reported content type by exact string match, for example "application/pdf".
    /// </summary>
    [Parameter] public List<string> AcceptedFileTypes { get; set; } = new();
    [Parameter] public EventCallback<ObservableCollection<IBrowserFile>> SelectedFilesChanged { get; set; }

    private string _dropClass = string.Empty;
    /// <summary>
    /// The error flags are cleared only at the start of the next file change, so their messages
    /// stay visible after files are removed.
    /// </summary>
    private bool _fileSizeError;
    private bool _fileTypeError;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "col-12");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "dropzone " + _dropClass + " rounded");
        builder.OpenComponent<InputFile>(6);
        builder.AddAttribute(7, "id", "fileInput");
        builder.AddAttribute(8, "multiple", true);
        builder.AddAttribute(9, "title", "");
        builder.AddAttribute(10, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, HandleFileInputChange));
        // InputFile passes unmatched attributes on to its input element, so these drag handlers
        // attach there and only toggle the highlight class.
        builder.AddAttribute(11, "ondragenter", EventCallback.Factory.Create<DragEventArgs>(this, HandleDragEnter));
        builder.AddAttribute(12, "ondragleave", EventCallback.Factory.Create<DragEventArgs>(this, HandleDragLeave));
        builder.CloseComponent();
        builder.AddMarkupContent(13, "\n            Drop files here or click to choose the files to attach\n        ");
        builder.CloseElement();

        // Sequence numbers inside this conditional stay fixed, so the renderer can diff the
        // optional error list whether or not it is present.
        if (_fileTypeError || _fileSizeError)
        {
            builder.OpenElement(14, "ul");
            builder.AddAttribute(15, "class", "validation-errors mb-0");
            if (_fileTypeError)
            {
                builder.AddMarkupContent(16, "<li class=\"validation-message\">Invalid file type.</li>");
            }
            if (_fileSizeError)
            {
                builder.OpenElement(17, "li");
                builder.AddAttribute(18, "class", "validation-message");
                builder.AddContent(19, "The max file size is ");
                builder.AddContent(20, _maxFileSizeMB);
                builder.AddContent(21, " MB.");
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        builder.OpenElement(22, "div");
        builder.AddAttribute(23, "class", "row pt-3");
        if (SelectedFiles != null && SelectedFiles.Any())
        {
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "col-12");
            builder.OpenComponent<TelerikListView<IBrowserFile>>(26);
            builder.AddAttribute(27, "Data", SelectedFiles);
            builder.AddAttribute(28, "Class", "p-1");
            // The list view routes each item's Delete command button here.
            builder.AddAttribute(29, "OnDelete", EventCallback.Factory.Create<ListViewCommandEventArgs>(this, RemoveFile));
            builder.AddAttribute(30, "Template", (RenderFragment<IBrowserFile>)(file => itemBuilder =>
            {
                itemBuilder.OpenElement(31, "div");
                itemBuilder.AddAttribute(32, "class", "d-flex justify-content-between py-1 align-items-center");
                itemBuilder.OpenElement(33, "div");
                itemBuilder.AddAttribute(34, "class", "px-2");
                itemBuilder.AddContent(35, file.Name);
                itemBuilder.CloseElement();
                itemBuilder.AddMarkupContent(36, "\n                                ");
                itemBuilder.OpenElement(37, "div");
                itemBuilder.AddAttribute(38, "class", "px-2");
                itemBuilder.OpenComponent<ListViewCommandButton>(39);
                itemBuilder.AddAttribute(40, "Class", "bg-primary text-white");
                itemBuilder.AddAttribute(41, "Command", "Delete");
                itemBuilder.AddAttribute(42, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddContent(43, "Remove")));
                itemBuilder.CloseComponent();
                itemBuilder.CloseElement();
                itemBuilder.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    private void HandleDragEnter()
    {
        _dropClass = "dropzone-drag";
    }
    
    private void HandleDragLeave()
    {
        _dropClass = string.Empty;
    }

    private async Task HandleFileInputChange(InputFileChangeEventArgs args)
    {
        _dropClass = string.Empty;
        _fileSizeError = false;
        _fileTypeError = false;
        // A selection of more than ten files is discarded whole, with no error message shown. The
        // count check comes first because GetMultipleFiles throws when more files were chosen than
        // its limit.
        if (args.FileCount > 10 || args.GetMultipleFiles(10) is not { } files)
            return;

        foreach (var file in files)
        {
            bool hasError = false;

            if (file.Size > _maxFileSize)
            {
                hasError = true;
                _fileSizeError = true;
            }

            // One file may set both flags. Each flag records whether any file in this batch failed
            // that check.
            if (AcceptedFileTypes.Any() && !AcceptedFileTypes.Contains(file.ContentType))
            {
                hasError = true;
                _fileTypeError = true;
            }

            if (!hasError)
            {
                // Accepted files are appended without a duplicate check. The callback fires once
                // per accepted file, so a batch of three valid files notifies the parent three
                // times.
                SelectedFiles.Add(file);
                await SelectedFilesChanged.InvokeAsync(SelectedFiles);
            }
        }
    }

    public async Task RemoveFile(ListViewCommandEventArgs args)
    {
        // The list view reports the item as an object, so it is cast back to the element type the
        // list view was given.
        var file = (IBrowserFile)args.Item;
        // Removing a file leaves the error flags as they are.
        SelectedFiles.Remove(file);
        await SelectedFilesChanged.InvokeAsync(SelectedFiles);
    }
}
