/*
 * Forwards file and URL operations to JavaScript functions on a FileOperations object through the
 * injected IJSRuntime. Each call returns the interop task directly without awaiting it. Byte
 * arrays, file names and content types go to the script as arguments. CreateObjectUrl gets back a
 * string from the script, and RevokeObjectUrls takes a batch of such strings so callers can
 * release them when they are done.
 */
using Microsoft.JSInterop;
using System.Threading.Tasks;

namespace SolsaTec.Client.Interop
{
    public class FileHelper : IFileHelper
    {
        private readonly IJSRuntime _jSRuntime;

        public FileHelper(IJSRuntime jSRuntime)
        {
            _jSRuntime = jSRuntime;
        }

        public ValueTask SaveFile(byte[] fileContent, string fileName, string contentType)
        {
            return _jSRuntime.InvokeVoidAsync("FileOperations.saveFile", fileContent, fileName, contentType);
        }

        public ValueTask OpenInNewTab(byte[] fileContent, string fileName, string contentType)
        {
            return _jSRuntime.InvokeVoidAsync("FileOperations.openNewTab", fileContent, fileName, contentType);
        }
        
        /// <summary>
        /// This overload takes an existing URL instead of file bytes, so nothing has to be sent for
        /// the script to build.
        /// </summary>
        public ValueTask OpenInNewTab(string url)
        {
            return _jSRuntime.InvokeVoidAsync("FileOperations.openUrlNewTab", url);
        }

        public ValueTask<string> CreateObjectUrl(byte[] fileContent, string contentType)
        {
            return _jSRuntime.InvokeAsync<string>("FileOperations.getBlobUrl", fileContent, contentType);
        }

        public ValueTask RevokeObjectUrls(string[] objectUrls)
        {
            return _jSRuntime.InvokeVoidAsync("FileOperations.revokeObjectUrls", objectUrls);
        }
    }
}
