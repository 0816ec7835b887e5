namespace SolsaTec.Client.Services
{
    /// <summary>
    /// Reads a response body in chunks and reports how far it has got, in percent of its length.
    /// </summary>
    public class ContentHelper
    {
        private const int BufferSize = 81920;

        public async Task<byte[]> ReadBytesAsync(HttpContent content, Func<int, Task> progressCallback)
        {
            var length = content.Headers.ContentLength;
            await using var stream = await content.ReadAsStreamAsync();
            using var result = length.HasValue ? new MemoryStream((int)length.Value) : new MemoryStream();
            var buffer = new byte[BufferSize];
            int read;
            while ((read = await stream.ReadAsync(buffer)) > 0)
            {
                result.Write(buffer, 0, read);
                if (progressCallback is not null && length > 0)
                {
                    await progressCallback((int)(result.Length * 100 / length.Value));
                }
            }

            return result.ToArray();
        }
    }
}
