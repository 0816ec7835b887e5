// Exception types of the NSwag clients (IdentityServer, Notifications; Policies and Users derive their own).
namespace SolsaTec.Shared.OpenApiClients
{
    public class ApiException : Exception
    {
        public int StatusCode { get; }
        public string Response { get; }

        /// <summary>
        /// The message appends the status and the raw body after a blank line, so a 404 with an
        /// empty body ends in Status: 404 and an empty Response section. StatusCode and Response
        /// keep both pieces apart.
        /// </summary>
        public ApiException(string message, int statusCode, string response, Exception innerException = null)
            : base(message + "\n\nStatus: " + statusCode + "\nResponse: \n" + response, innerException)
        {
            StatusCode = statusCode;
            Response = response;
        }

        /// <summary>A problem+json answer becomes ApiException&lt;ProblemDetails&gt;, anything else a plain ApiException.</summary>
        internal static async Task<ApiException> FromResponseAsync(HttpResponseMessage response, CancellationToken cancellationToken)
        {
            var status = (int)response.StatusCode;
            // Reading the body first lets both exception kinds carry the raw text.
            var text = await response.Content.ReadAsStringAsync(cancellationToken);
            // MediaType excludes parameters, so problem+json with a charset still takes this
            // branch. Newtonsoft then parses the same text into Result, and an empty body gives a
            // null Result.
            if (response.Content.Headers.ContentType?.MediaType == "application/problem+json")
                return new ApiException<ProblemDetails>("A server side error occurred.", status, text, Newtonsoft.Json.JsonConvert.DeserializeObject<ProblemDetails>(text));
            return new ApiException("The HTTP status code of the response was not expected (" + status + ").", status, text);
        }
    }

    public class ApiException<TResult> : ApiException
    {
        public TResult Result { get; }

        public ApiException(string message, int statusCode, string response, TResult result, Exception innerException = null)
            : base(message, statusCode, response, innerException) => Result = result;
    }

    /// <summary>RFC 7807 problem; every member (title, status, errors, ...) lands in AdditionalProperties as JSON tokens.</summary>
    public class ProblemDetails
    {
        [Newtonsoft.Json.JsonExtensionData]
        public IDictionary<string, object> AdditionalProperties { get; set; } = new Dictionary<string, object>();
    }
}
