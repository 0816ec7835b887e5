namespace SolsaTec.Client.Authorization
{
    /// <summary>
    /// Marks every call to the back end as coming from this client, as the BFF asks before it answers.
    /// </summary>
    public class AntiforgeryHandler : DelegatingHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            request.Headers.Add("X-CSRF", "1");
            return base.SendAsync(request, cancellationToken);
        }
    }
}
