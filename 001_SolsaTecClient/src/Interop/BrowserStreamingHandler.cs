/*
 * Turns on browser response streaming for any request that carries the
 * EnableBrowserResponseStreaming option and logs a warning naming the method and URL. It then
 * passes every request, changed or not, to the next handler in the pipeline.
 */
using Microsoft.AspNetCore.Components.WebAssembly.Http;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace SolsaTec.Client.Interop
{
    public class BrowserStreamingHandler : DelegatingHandler
    {
        private readonly ILogger<BrowserStreamingHandler> _logger;

        public BrowserStreamingHandler(ILogger<BrowserStreamingHandler> logger)
        {
            _logger = logger;
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Only the presence of the key is checked; whatever value it holds is never read.
            if (((IDictionary<string, object>)request.Options).ContainsKey("EnableBrowserResponseStreaming"))
            {
                _logger.LogWarning("Browser response streaming enabled for {httpMethod} {requestUrl}",
                    request.Method.ToString().ToUpper(),
                    request.RequestUri);

                // The flag is set before the request is handed on, so it is already in place when
                // the request reaches the browser fetch.
                request.SetBrowserResponseStreamingEnabled(true);
            }

            return base.SendAsync(request, cancellationToken);
        }
    }
}
