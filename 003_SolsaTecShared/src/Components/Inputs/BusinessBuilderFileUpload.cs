/*
 * Renders a file input that accepts several files, an optional size notice, and a list of the
 * latest selection with each file's size in megabytes. Picking files replaces the stored list,
 * hands the IBrowserFile handles to the parent through FilesChanged, and re-renders the list. File
 * contents are not read here; the parent gets the handles.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace SolsaTec.Shared.Components.Inputs
{
    /// <summary>A multiple-file picker that lists the picked files and reports each new selection through FilesChanged.</summary>
    public class BusinessBuilderFileUpload : ComponentBase
    {
        [Parameter] public bool HideWarning { get; set; }
        [Parameter] public bool Disabled { get; set; }
        [Parameter] public EventCallback<IReadOnlyCollection<IBrowserFile>> FilesChanged { get; set; }

        /// <summary>
        /// Starts empty, so the list renders no items before the first selection; each change
        /// replaces the list rather than adding to it.
        /// </summary>
        private IReadOnlyList<IBrowserFile> _files = Array.Empty<IBrowserFile>();

        private async Task OnChange(InputFileChangeEventArgs e)
        {
            // int.MaxValue lifts GetMultipleFiles' limit on the file count; that method throws
            // when more files are picked than its limit allows.
            _files = e.GetMultipleFiles(int.MaxValue);
            await FilesChanged.InvokeAsync(_files);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "bb-file-upload my-2");
            builder.OpenComponent<InputFile>(2);
            builder.AddAttribute(3, "multiple", true);
            builder.AddAttribute(4, "disabled", Disabled);
            // Receiver this makes Blazor re-render this component after OnChange finishes, which
            // is what shows the new file list.
            builder.AddAttribute(5, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, OnChange));
            builder.CloseComponent();
            if (!HideWarning)
            {
                builder.OpenElement(6, "p");
                builder.AddAttribute(7, "class", "bb-file-upload-warning mud-typography-caption");
                builder.AddContent(8, "Each file must be 50 MB or smaller.");
                builder.CloseElement();
            }
            builder.OpenElement(9, "ul");
            foreach (var file in _files)
            {
                builder.OpenElement(10, "li");
                // Size is in bytes: 1572864 / 1024 / 1024 = 1.5 shows "1.5 MB". The 0.## format
                // drops trailing zeros, so exactly 2 MB shows "2 MB".
                builder.AddContent(11, $"{file.Name} ({file.Size / 1024.0 / 1024.0:0.##} MB)");
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
