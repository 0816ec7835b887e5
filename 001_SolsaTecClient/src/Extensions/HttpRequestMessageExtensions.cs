namespace SolsaTec.Client.Extensions
{
    public static class HttpRequestMessageExtensions
    {
        /// <summary>Marks the request for browser response streaming; Interop/BrowserStreamingHandler looks for this option key.</summary>
        public static void EnableBrowserResponseStreaming(this HttpRequestMessage request) =>
            request.Options.Set(new HttpRequestOptionsKey<bool>("EnableBrowserResponseStreaming"), true);
    }
}
