// Stand-in for Telerik UI for Blazor (not served here): TelerikUpload. Chosen files are listed (Remove/Clear) and
// posted one per request as multipart form data (field SaveField plus OnUpload's RequestData and RequestHeaders) to
// SaveUrl, raising the upload events.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor;

namespace Telerik.Blazor.Components
{
    public class UploadFileInfo
    {
        public string Name { get; set; }
        public long Size { get; set; }
        public string Extension { get; set; }
        public bool InvalidExtension { get; set; }
        public bool InvalidMaxFileSize { get; set; }
        public bool InvalidMinFileSize { get; set; }
    }

    public class UploadCancelableEventArgs
    {
        public List<UploadFileInfo> Files { get; set; }
        public bool IsCancelled { get; set; }
    }

    public class UploadEventArgs : UploadCancelableEventArgs
    {
        public Dictionary<string, object> RequestData { get; set; } = new();
        public Dictionary<string, object> RequestHeaders { get; set; } = new();
    }

    public class UploadSelectEventArgs : UploadCancelableEventArgs { }
    public class UploadClearEventArgs : UploadCancelableEventArgs { }
    public class UploadProgressEventArgs : UploadCancelableEventArgs { public int Progress { get; set; } }
    public class UploadSuccessEventArgs : UploadCancelableEventArgs { public UploadOperationType Operation { get; set; } }
    public class UploadErrorEventArgs : UploadSuccessEventArgs { }

    public class TelerikUpload : ComponentBase
    {
        [Inject] IServiceProvider Services { get; set; }
        [Inject] NavigationManager Navigation { get; set; }
        [Parameter] public string SaveUrl { get; set; }
        [Parameter] public string SaveField { get; set; } = "files";
        [Parameter] public bool AutoUpload { get; set; } = true;
        [Parameter] public long? MaxFileSize { get; set; }
        [Parameter] public string Class { get; set; }
        [Parameter] public EventCallback<UploadEventArgs> OnUpload { get; set; }
        [Parameter] public EventCallback<UploadSuccessEventArgs> OnSuccess { get; set; }
        [Parameter] public EventCallback<UploadSelectEventArgs> OnSelect { get; set; }
        [Parameter] public EventCallback<UploadEventArgs> OnRemove { get; set; }
        [Parameter] public EventCallback<UploadErrorEventArgs> OnError { get; set; }
        [Parameter] public EventCallback<UploadClearEventArgs> OnClear { get; set; }
        /// <summary>
        /// OnCancel is never raised here. Telerik raises it when the user cancels an upload in
        /// progress.
        /// </summary>
        [Parameter] public EventCallback<UploadCancelableEventArgs> OnCancel { get; set; }
        [Parameter] public EventCallback<UploadProgressEventArgs> OnProgress { get; set; }

        /// <summary>Files waiting to be uploaded; the content of a file over MaxFileSize is not read.</summary>
        readonly List<(UploadFileInfo Info, byte[] Content)> _files = new();

        async Task Select(InputFileChangeEventArgs e)
        {
            var picked = e.GetMultipleFiles(int.MaxValue);
            // Only MaxFileSize is checked, so InvalidExtension and InvalidMinFileSize always stay
            // false. Telerik also validates against AllowedExtensions and MinFileSize.
            var infos = picked.Select(f => new UploadFileInfo
            {
                Name = f.Name, Size = f.Size, Extension = Path.GetExtension(f.Name), InvalidMaxFileSize = f.Size > MaxFileSize,
            }).ToList();
            var args = new UploadSelectEventArgs { Files = infos };
            await OnSelect.InvokeAsync(args);
            if (args.IsCancelled) return;
            for (var i = 0; i < picked.Count; i++)
            {
                byte[] content = null;
                if (!infos[i].InvalidMaxFileSize)
                {
                    using var buffer = new MemoryStream();
                    await picked[i].OpenReadStream(long.MaxValue).CopyToAsync(buffer);
                    content = buffer.ToArray();
                }
                _files.Add((infos[i], content));
            }
            if (AutoUpload) await UploadFiles();
        }

        public async Task UploadFiles()
        {
            // As the browser posts it: the session's cookies and only the headers that OnUpload gives, so a client without
            // the app's own message handlers (which add headers of their own).
            var http = (Services.GetService(typeof(IHttpClientFactory)) as IHttpClientFactory)?.CreateClient() ?? new HttpClient();
            foreach (var file in _files.Where(f => f.Content != null).ToList())
            {
                var files = new List<UploadFileInfo> { file.Info };
                var args = new UploadEventArgs { Files = files };
                await OnUpload.InvokeAsync(args);
                if (args.IsCancelled) continue;

                using var form = new MultipartFormDataContent { { new ByteArrayContent(file.Content), SaveField, file.Info.Name } };
                foreach (var (name, value) in args.RequestData) form.Add(new StringContent(value?.ToString() ?? ""), name);
                using var request = new HttpRequestMessage(HttpMethod.Post, new Uri(new Uri(Navigation.BaseUri), SaveUrl)) { Content = form };
                foreach (var (name, value) in args.RequestHeaders) request.Headers.TryAddWithoutValidation(name, value?.ToString());
                bool succeeded;
                try { succeeded = (await http.SendAsync(request)).IsSuccessStatusCode; }
                catch (HttpRequestException) { succeeded = false; }

                // Progress is raised once, at 100, only after the whole response has arrived.
                // Telerik reports progress step by step while the file is being sent.
                await OnProgress.InvokeAsync(new UploadProgressEventArgs { Files = files, Progress = 100 });
                if (succeeded)
                {
                    _files.Remove(file);
                    await OnSuccess.InvokeAsync(new UploadSuccessEventArgs { Files = files, Operation = UploadOperationType.Upload });
                }
                else await OnError.InvokeAsync(new UploadErrorEventArgs { Files = files, Operation = UploadOperationType.Upload });
            }
            StateHasChanged();
        }

        async Task Remove((UploadFileInfo Info, byte[] Content) file)
        {
            var args = new UploadEventArgs { Files = new List<UploadFileInfo> { file.Info } };
            await OnRemove.InvokeAsync(args);
            if (!args.IsCancelled) _files.Remove(file);
        }

        async Task Clear()
        {
            var args = new UploadClearEventArgs { Files = _files.Select(f => f.Info).ToList() };
            await OnClear.InvokeAsync(args);
            if (!args.IsCancelled) _files.Clear();
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", "k-upload " + Class);
            b.OpenComponent<InputFile>(2);
            b.AddAttribute(3, "multiple", true);
            b.AddAttribute(4, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, Select));
            b.CloseComponent();
            if (_files.Count > 0)
            {
                b.OpenElement(5, "ul");
                b.AddAttribute(6, "class", "k-upload-files k-reset");
                foreach (var file in _files)
                {
                    b.OpenElement(7, "li");
                    b.AddAttribute(8, "class", file.Content == null ? "k-file k-file-invalid" : "k-file");
                    b.AddContent(9, $"{file.Info.Name} ({file.Info.Size / 1024.0:0.#} KB) ");
                    if (file.Content == null) b.AddMarkupContent(10, "<span class=\"k-file-validation-message\">File size too large.</span> ");
                    Popup.Button(b, 11, "\u00d7", "k-button k-flat", EventCallback.Factory.Create<MouseEventArgs>(this, () => Remove(file)));
                    b.CloseElement();
                }
                b.CloseElement();
                if (!AutoUpload)
                {
                    b.OpenElement(12, "div");
                    b.AddAttribute(13, "class", "k-action-buttons");
                    Popup.Button(b, 14, "Clear", "k-button k-clear-selected", EventCallback.Factory.Create<MouseEventArgs>(this, Clear));
                    Popup.Button(b, 15, "Upload", "k-button k-primary k-upload-selected", EventCallback.Factory.Create<MouseEventArgs>(this, UploadFiles));
                    b.CloseElement();
                }
            }
            b.CloseElement();
        }
    }
}
