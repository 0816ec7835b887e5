/*
 * Declares the browser file operations: saving bytes as a file, opening bytes or an address in a
 * new tab, and creating and revoking object URLs.
 */
namespace SolsaTec.Client.Interop
{
    public interface IFileHelper
    {
        ValueTask SaveFile(byte[] fileContent, string fileName, string contentType);
        ValueTask OpenInNewTab(byte[] fileContent, string fileName, string contentType);
        ValueTask OpenInNewTab(string url);
        ValueTask<string> CreateObjectUrl(byte[] fileContent, string contentType);
        ValueTask RevokeObjectUrls(string[] objectUrls);
    }
}
