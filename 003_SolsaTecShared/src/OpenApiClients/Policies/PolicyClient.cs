// Client of the Policy API, relative to its BaseAddress ({origin}/policy-api/). JSON; a non-success status
// throws PolicyApiException. {scope} is wholesalers/{wholesalerId}/, wholesalers/{wholesalerId}/subshops/{contactId}/
// or wholesalers/{wholesalerId}/agents/{contactId}/ for the ...ForWholesaler/ForSubshop/ForAgent operations.
//   GET  {scope}contracts/active                         -> ActiveContract[]
//   GET  {scope}contracts/pending                        -> PendingContract[]
//   GET  {scope}cases/pending/{annuity|life}             -> PendingCase[]
//   GET  {scope}cases/inforce/{annuity|life}?startDate=2024-01-01T00:00:00&endDate=...   -> InforceCase[]
//   GET  cache-freshness
//   POST kpi/{Operation}                                 body PolicyInputFilterDTO, where {Operation} is the method name
//        without Get/Async, e.g. kpi/WholesalerTopProducers, kpi/DirectAgentPendingPremium
//   POST wholesalers/{wholesalerId}/kpi/{Operation}      for WholesalerPendingPremium, AgentPendingPolicyCount, AgentPendingPremium
using System.Net.Http.Json;

namespace SolsaTec.Shared.OpenApiClients.Policies
{
    /// <summary>
    /// PolicyClient implements IPolicyClient by turning each call into exactly one HTTP request
    /// through the private SendAsync. Every public operation comes as a pair: the overload without
    /// a token forwards default, a CancellationToken that can never be cancelled, to the overload
    /// that takes one. Nothing is cached, batched or retried, so two calls with equal arguments
    /// reach the server twice.
    /// </summary>
    public class PolicyClient : IPolicyClient
    {
        /// <summary>
        /// The injected HttpClient is the only state the class holds, and the class never disposes
        /// it. Its lifetime, handlers, Timeout and BaseAddress belong to whoever supplies it. Calls
        /// running at the same time share it and keep nothing else between them.
        /// </summary>
        private readonly HttpClient _httpClient;

        /// <summary>
        /// Every path below is relative, so the supplied client must have BaseAddress set and
        /// ending in a slash. With no BaseAddress, HttpClient throws InvalidOperationException on
        /// the first send. Without the trailing slash, URI resolution replaces the last base
        /// segment instead of appending, e.g. {origin}/policy-api plus cache-freshness becomes
        /// {origin}/cache-freshness.
        /// </summary>
        public PolicyClient(HttpClient httpClient) => _httpClient = httpClient;

        /// <summary>
        /// Active-contract listings differ only in scope. The wholesaler form takes one id, while
        /// the subshop and agent forms add contactId under their own path segment. Passing an
        /// agent's id to the subshop overload therefore reaches a different route instead of
        /// failing here.
        /// </summary>
        public Task<ICollection<ActiveContract>> ListActiveContractsForWholesalerAsync(Guid wholesalerId) => ListActiveContractsForWholesalerAsync(wholesalerId, default);
        /// <summary>
        /// A Guid interpolated into a path uses its default "D" format: 32 lowercase hex digits in
        /// groups of 8-4-4-4-12, joined by hyphens, which needs no URL escaping. A GET sends no
        /// body, which is why content is null here.
        /// </summary>
        public Task<ICollection<ActiveContract>> ListActiveContractsForWholesalerAsync(Guid wholesalerId, CancellationToken cancellationToken) => SendAsync<ICollection<ActiveContract>>(HttpMethod.Get, $"wholesalers/{wholesalerId}/contracts/active", null, cancellationToken);
        public Task<ICollection<ActiveContract>> ListActiveContractsForSubshopAsync(Guid wholesalerId, Guid contactId) => ListActiveContractsForSubshopAsync(wholesalerId, contactId, default);
        public Task<ICollection<ActiveContract>> ListActiveContractsForSubshopAsync(Guid wholesalerId, Guid contactId, CancellationToken cancellationToken) => SendAsync<ICollection<ActiveContract>>(HttpMethod.Get, $"wholesalers/{wholesalerId}/subshops/{contactId}/contracts/active", null, cancellationToken);
        public Task<ICollection<ActiveContract>> ListActiveContractsForAgentAsync(Guid wholesalerId, Guid contactId) => ListActiveContractsForAgentAsync(wholesalerId, contactId, default);
        public Task<ICollection<ActiveContract>> ListActiveContractsForAgentAsync(Guid wholesalerId, Guid contactId, CancellationToken cancellationToken) => SendAsync<ICollection<ActiveContract>>(HttpMethod.Get, $"wholesalers/{wholesalerId}/agents/{contactId}/contracts/active", null, cancellationToken);
        /// <summary>
        /// The token-less overloads, like this one, cannot be cancelled by the caller; only the
        /// HttpClient's own Timeout bounds them.
        /// </summary>
        public Task CacheFreshnessAsync() => CacheFreshnessAsync(default);
        /// <summary>
        /// Passing read as false makes SendAsync skip JSON parsing, so any 2xx answer completes the
        /// task, even one with an empty or non-JSON body. The object type argument only satisfies
        /// the generic signature, and the resulting null is discarded because this returns a plain
        /// Task. A non-2xx status still throws, so awaiting this call is how a caller learns the
        /// check failed.
        /// </summary>
        public Task CacheFreshnessAsync(CancellationToken cancellationToken) => SendAsync<object>(HttpMethod.Get, $"cache-freshness", null, cancellationToken, false);
        /// <summary>
        /// Every KPI operation posts the filter through JsonContent.Create, which serializes with
        /// the System.Text.Json web defaults (camelCase property names) and sets Content-Type to
        /// application/json. Serialization happens when the request content is written, not when
        /// Create is called.
        /// </summary>
        public Task<UniqueProducingAgents> GetWholesalerUniqueProducingAgentCountAsync(PolicyInputFilterDTO body) => GetWholesalerUniqueProducingAgentCountAsync(body, default);
        /// <summary>
        /// Single-object results such as UniqueProducingAgents are parsed from one JSON object. A
        /// body holding JSON null deserializes to a null result rather than throwing, so callers
        /// should allow for null here.
        /// </summary>
        public Task<UniqueProducingAgents> GetWholesalerUniqueProducingAgentCountAsync(PolicyInputFilterDTO body, CancellationToken cancellationToken) => SendAsync<UniqueProducingAgents>(HttpMethod.Post, $"kpi/WholesalerUniqueProducingAgentCount", JsonContent.Create(body), cancellationToken);
        public Task<ICollection<AverageDaysToIssue>> GetWholesalerAverageDaysToIssueAsync(PolicyInputFilterDTO body) => GetWholesalerAverageDaysToIssueAsync(body, default);
        /// <summary>
        /// Collection results are declared as ICollection&lt;T&gt;, which System.Text.Json fills
        /// with a List&lt;T&gt;. An empty JSON array gives an empty collection, not null.
        /// </summary>
        public Task<ICollection<AverageDaysToIssue>> GetWholesalerAverageDaysToIssueAsync(PolicyInputFilterDTO body, CancellationToken cancellationToken) => SendAsync<ICollection<AverageDaysToIssue>>(HttpMethod.Post, $"kpi/WholesalerAverageDaysToIssue", JsonContent.Create(body), cancellationToken);
        public Task<AverageCaseSize> GetWholesalerAverageCaseSizeAsync(PolicyInputFilterDTO body) => GetWholesalerAverageCaseSizeAsync(body, default);
        public Task<AverageCaseSize> GetWholesalerAverageCaseSizeAsync(PolicyInputFilterDTO body, CancellationToken cancellationToken) => SendAsync<AverageCaseSize>(HttpMethod.Post, $"kpi/WholesalerAverageCaseSize", JsonContent.Create(body), cancellationToken);
        public Task<ICollection<TopProducts>> GetWholesalerTopProductsAsync(PolicyInputFilterDTO body) => GetWholesalerTopProductsAsync(body, default);
        public Task<ICollection<TopProducts>> GetWholesalerTopProductsAsync(PolicyInputFilterDTO body, CancellationToken cancellationToken) => SendAsync<ICollection<TopProducts>>(HttpMethod.Post, $"kpi/WholesalerTopProducts", JsonContent.Create(body), cancellationToken);
        public Task<ICollection<TopProducers>> GetWholesalerTopProducersAsync(PolicyInputFilterDTO body) => GetWholesalerTopProducersAsync(body, default);
        /// <summary>
        /// The top-producers and top-products calls return whatever order and length the server
        /// sends; nothing here sorts or trims the list.
        /// </summary>
        public Task<ICollection<TopProducers>> GetWholesalerTopProducersAsync(PolicyInputFilterDTO body, CancellationToken cancellationToken) => SendAsync<ICollection<TopProducers>>(HttpMethod.Post, $"kpi/WholesalerTopProducers", JsonContent.Create(body), cancellationToken);
        public Task<ICollection<SubmittedPremium>> GetWholesalerSubmittedPremiumAsync(PolicyInputFilterDTO body) => GetWholesalerSubmittedPremiumAsync(body, default);
        public Task<ICollection<SubmittedPremium>> GetWholesalerSubmittedPremiumAsync(PolicyInputFilterDTO body, CancellationToken cancellationToken) => SendAsync<ICollection<SubmittedPremium>>(HttpMethod.Post, $"kpi/WholesalerSubmittedPremium", JsonContent.Create(body), cancellationToken);
        public Task<ICollection<IssuedPremium>> GetWholesalerIssuedPremiumAsync(PolicyInputFilterDTO body) => GetWholesalerIssuedPremiumAsync(body, default);
        public Task<ICollection<IssuedPremium>> GetWholesalerIssuedPremiumAsync(PolicyInputFilterDTO body, CancellationToken cancellationToken) => SendAsync<ICollection<IssuedPremium>>(HttpMethod.Post, $"kpi/WholesalerIssuedPremium", JsonContent.Create(body), cancellationToken);
        /// <summary>
        /// This is one of the three KPI calls whose route carries wholesalerId in the path as well
        /// as the filter in the body. The other wholesaler KPIs get their scope from the body
        /// alone, so their route shapes can change independently.
        /// </summary>
        public Task<PendingPremium> GetWholesalerPendingPremiumAsync(Guid wholesalerId, PolicyInputFilterDTO body) => GetWholesalerPendingPremiumAsync(wholesalerId, body, default);
        public Task<PendingPremium> GetWholesalerPendingPremiumAsync(Guid wholesalerId, PolicyInputFilterDTO body, CancellationToken cancellationToken) => SendAsync<PendingPremium>(HttpMethod.Post, $"wholesalers/{wholesalerId}/kpi/WholesalerPendingPremium", JsonContent.Create(body), cancellationToken);
        /// <summary>
        /// Agent KPIs reuse the wholesaler result types (AverageDaysToIssue, SubmittedPremium,
        /// IssuedPremium, AverageCaseSize), so the same reader code handles both. Only the kpi
        /// route segment differs.
        /// </summary>
        public Task<ICollection<AverageDaysToIssue>> GetAgentAverageDaysToIssueAsync(PolicyInputFilterDTO body) => GetAgentAverageDaysToIssueAsync(body, default);
        public Task<ICollection<AverageDaysToIssue>> GetAgentAverageDaysToIssueAsync(PolicyInputFilterDTO body, CancellationToken cancellationToken) => SendAsync<ICollection<AverageDaysToIssue>>(HttpMethod.Post, $"kpi/AgentAverageDaysToIssue", JsonContent.Create(body), cancellationToken);
        public Task<ICollection<SubmittedPremium>> GetAgentSubmittedPremiumAsync(PolicyInputFilterDTO body) => GetAgentSubmittedPremiumAsync(body, default);
        public Task<ICollection<SubmittedPremium>> GetAgentSubmittedPremiumAsync(PolicyInputFilterDTO body, CancellationToken cancellationToken) => SendAsync<ICollection<SubmittedPremium>>(HttpMethod.Post, $"kpi/AgentSubmittedPremium", JsonContent.Create(body), cancellationToken);
        public Task<ICollection<IssuedPremium>> GetAgentIssuedPremiumAsync(PolicyInputFilterDTO body) => GetAgentIssuedPremiumAsync(body, default);
        public Task<ICollection<IssuedPremium>> GetAgentIssuedPremiumAsync(PolicyInputFilterDTO body, CancellationToken cancellationToken) => SendAsync<ICollection<IssuedPremium>>(HttpMethod.Post, $"kpi/AgentIssuedPremium", JsonContent.Create(body), cancellationToken);
        /// <summary>
        /// Anniversary results come back as a list, like the premium ones, and are posted with the
        /// same filter body.
        /// </summary>
        public Task<ICollection<Anniversary>> GetAgentAnniversaryAsync(PolicyInputFilterDTO body) => GetAgentAnniversaryAsync(body, default);
        public Task<ICollection<Anniversary>> GetAgentAnniversaryAsync(PolicyInputFilterDTO body, CancellationToken cancellationToken) => SendAsync<ICollection<Anniversary>>(HttpMethod.Post, $"kpi/AgentAnniversary", JsonContent.Create(body), cancellationToken);
        /// <summary>
        /// Agents have separate submitted and issued case-size routes, while the wholesaler side
        /// has one average-case-size route; all three return the same AverageCaseSize type.
        /// </summary>
        public Task<AverageCaseSize> GetAgentAverageSubmittedCaseSizeAsync(PolicyInputFilterDTO body) => GetAgentAverageSubmittedCaseSizeAsync(body, default);
        public Task<AverageCaseSize> GetAgentAverageSubmittedCaseSizeAsync(PolicyInputFilterDTO body, CancellationToken cancellationToken) => SendAsync<AverageCaseSize>(HttpMethod.Post, $"kpi/AgentAverageSubmittedCaseSize", JsonContent.Create(body), cancellationToken);
        public Task<AverageCaseSize> GetAgentAverageIssuedCaseSizeAsync(PolicyInputFilterDTO body) => GetAgentAverageIssuedCaseSizeAsync(body, default);
        public Task<AverageCaseSize> GetAgentAverageIssuedCaseSizeAsync(PolicyInputFilterDTO body, CancellationToken cancellationToken) => SendAsync<AverageCaseSize>(HttpMethod.Post, $"kpi/AgentAverageIssuedCaseSize", JsonContent.Create(body), cancellationToken);
        /// <summary>
        /// The issued and submitted policy counts return a list of CountByCarrier items. The
        /// pending count below returns a single PendingCount object, so a caller switching between
        /// them handles a list in one case and one object in the other.
        /// </summary>
        public Task<ICollection<CountByCarrier>> GetAgentIssuedPolicyCountAsync(PolicyInputFilterDTO body) => GetAgentIssuedPolicyCountAsync(body, default);
        public Task<ICollection<CountByCarrier>> GetAgentIssuedPolicyCountAsync(PolicyInputFilterDTO body, CancellationToken cancellationToken) => SendAsync<ICollection<CountByCarrier>>(HttpMethod.Post, $"kpi/AgentIssuedPolicyCount", JsonContent.Create(body), cancellationToken);
        public Task<ICollection<CountByCarrier>> GetAgentSubmittedPolicyCountAsync(PolicyInputFilterDTO body) => GetAgentSubmittedPolicyCountAsync(body, default);
        public Task<ICollection<CountByCarrier>> GetAgentSubmittedPolicyCountAsync(PolicyInputFilterDTO body, CancellationToken cancellationToken) => SendAsync<ICollection<CountByCarrier>>(HttpMethod.Post, $"kpi/AgentSubmittedPolicyCount", JsonContent.Create(body), cancellationToken);
        /// <summary>
        /// The agent pending count and pending premium take wholesalerId for their path, unlike the
        /// other agent KPIs. Their Direct counterparts further down take only the body.
        /// </summary>
        public Task<PendingCount> GetAgentPendingPolicyCountAsync(Guid wholesalerId, PolicyInputFilterDTO body) => GetAgentPendingPolicyCountAsync(wholesalerId, body, default);
        public Task<PendingCount> GetAgentPendingPolicyCountAsync(Guid wholesalerId, PolicyInputFilterDTO body, CancellationToken cancellationToken) => SendAsync<PendingCount>(HttpMethod.Post, $"wholesalers/{wholesalerId}/kpi/AgentPendingPolicyCount", JsonContent.Create(body), cancellationToken);
        public Task<PendingPremium> GetAgentPendingPremiumAsync(Guid wholesalerId, PolicyInputFilterDTO body) => GetAgentPendingPremiumAsync(wholesalerId, body, default);
        public Task<PendingPremium> GetAgentPendingPremiumAsync(Guid wholesalerId, PolicyInputFilterDTO body, CancellationToken cancellationToken) => SendAsync<PendingPremium>(HttpMethod.Post, $"wholesalers/{wholesalerId}/kpi/AgentPendingPremium", JsonContent.Create(body), cancellationToken);
        /// <summary>
        /// The Direct variants mirror the wholesaler and agent KPIs one for one, with the same body
        /// and result types. They differ only in the Direct prefix of the route segment and, for
        /// the pending ones, in having no wholesalerId path segment.
        /// </summary>
        public Task<UniqueProducingAgents> GetDirectWholesalerUniqueProducingAgentCountAsync(PolicyInputFilterDTO body) => GetDirectWholesalerUniqueProducingAgentCountAsync(body, default);
        public Task<UniqueProducingAgents> GetDirectWholesalerUniqueProducingAgentCountAsync(PolicyInputFilterDTO body, CancellationToken cancellationToken) => SendAsync<UniqueProducingAgents>(HttpMethod.Post, $"kpi/DirectWholesalerUniqueProducingAgentCount", JsonContent.Create(body), cancellationToken);
        public Task<ICollection<AverageDaysToIssue>> GetDirectWholesalerAverageDaysToIssueAsync(PolicyInputFilterDTO body) => GetDirectWholesalerAverageDaysToIssueAsync(body, default);
        public Task<ICollection<AverageDaysToIssue>> GetDirectWholesalerAverageDaysToIssueAsync(PolicyInputFilterDTO body, CancellationToken cancellationToken) => SendAsync<ICollection<AverageDaysToIssue>>(HttpMethod.Post, $"kpi/DirectWholesalerAverageDaysToIssue", JsonContent.Create(body), cancellationToken);
        public Task<AverageCaseSize> GetDirectWholesalerAverageCaseSizeAsync(PolicyInputFilterDTO body) => GetDirectWholesalerAverageCaseSizeAsync(body, default);
        public Task<AverageCaseSize> GetDirectWholesalerAverageCaseSizeAsync(PolicyInputFilterDTO body, CancellationToken cancellationToken) => SendAsync<AverageCaseSize>(HttpMethod.Post, $"kpi/DirectWholesalerAverageCaseSize", JsonContent.Create(body), cancellationToken);
        public Task<ICollection<TopProducts>> GetDirectWholesalerTopProductsAsync(PolicyInputFilterDTO body) => GetDirectWholesalerTopProductsAsync(body, default);
        public Task<ICollection<TopProducts>> GetDirectWholesalerTopProductsAsync(PolicyInputFilterDTO body, CancellationToken cancellationToken) => SendAsync<ICollection<TopProducts>>(HttpMethod.Post, $"kpi/DirectWholesalerTopProducts", JsonContent.Create(body), cancellationToken);
        public Task<ICollection<TopProducers>> GetDirectWholesalerTopProducersAsync(PolicyInputFilterDTO body) => GetDirectWholesalerTopProducersAsync(body, default);
        public Task<ICollection<TopProducers>> GetDirectWholesalerTopProducersAsync(PolicyInputFilterDTO body, CancellationToken cancellationToken) => SendAsync<ICollection<TopProducers>>(HttpMethod.Post, $"kpi/DirectWholesalerTopProducers", JsonContent.Create(body), cancellationToken);
        public Task<ICollection<SubmittedPremium>> GetDirectWholesalerSubmittedPremiumAsync(PolicyInputFilterDTO body) => GetDirectWholesalerSubmittedPremiumAsync(body, default);
        public Task<ICollection<SubmittedPremium>> GetDirectWholesalerSubmittedPremiumAsync(PolicyInputFilterDTO body, CancellationToken cancellationToken) => SendAsync<ICollection<SubmittedPremium>>(HttpMethod.Post, $"kpi/DirectWholesalerSubmittedPremium", JsonContent.Create(body), cancellationToken);
        public Task<ICollection<IssuedPremium>> GetDirectWholesalerIssuedPremiumAsync(PolicyInputFilterDTO body) => GetDirectWholesalerIssuedPremiumAsync(body, default);
        public Task<ICollection<IssuedPremium>> GetDirectWholesalerIssuedPremiumAsync(PolicyInputFilterDTO body, CancellationToken cancellationToken) => SendAsync<ICollection<IssuedPremium>>(HttpMethod.Post, $"kpi/DirectWholesalerIssuedPremium", JsonContent.Create(body), cancellationToken);
        /// <summary>
        /// Unlike GetWholesalerPendingPremiumAsync, this takes no wholesalerId and posts straight
        /// under kpi/, so any scoping has to travel in the body.
        /// </summary>
        public Task<PendingPremium> GetDirectWholesalerPendingPremiumAsync(PolicyInputFilterDTO body) => GetDirectWholesalerPendingPremiumAsync(body, default);
        public Task<PendingPremium> GetDirectWholesalerPendingPremiumAsync(PolicyInputFilterDTO body, CancellationToken cancellationToken) => SendAsync<PendingPremium>(HttpMethod.Post, $"kpi/DirectWholesalerPendingPremium", JsonContent.Create(body), cancellationToken);
        public Task<ICollection<AverageDaysToIssue>> GetDirectAgentAverageDaysToIssueAsync(PolicyInputFilterDTO body) => GetDirectAgentAverageDaysToIssueAsync(body, default);
        public Task<ICollection<AverageDaysToIssue>> GetDirectAgentAverageDaysToIssueAsync(PolicyInputFilterDTO body, CancellationToken cancellationToken) => SendAsync<ICollection<AverageDaysToIssue>>(HttpMethod.Post, $"kpi/DirectAgentAverageDaysToIssue", JsonContent.Create(body), cancellationToken);
        public Task<ICollection<SubmittedPremium>> GetDirectAgentSubmittedPremiumAsync(PolicyInputFilterDTO body) => GetDirectAgentSubmittedPremiumAsync(body, default);
        public Task<ICollection<SubmittedPremium>> GetDirectAgentSubmittedPremiumAsync(PolicyInputFilterDTO body, CancellationToken cancellationToken) => SendAsync<ICollection<SubmittedPremium>>(HttpMethod.Post, $"kpi/DirectAgentSubmittedPremium", JsonContent.Create(body), cancellationToken);
        public Task<ICollection<IssuedPremium>> GetDirectAgentIssuedPremiumAsync(PolicyInputFilterDTO body) => GetDirectAgentIssuedPremiumAsync(body, default);
        public Task<ICollection<IssuedPremium>> GetDirectAgentIssuedPremiumAsync(PolicyInputFilterDTO body, CancellationToken cancellationToken) => SendAsync<ICollection<IssuedPremium>>(HttpMethod.Post, $"kpi/DirectAgentIssuedPremium", JsonContent.Create(body), cancellationToken);
        public Task<ICollection<Anniversary>> GetDirectAgentAnniversaryAsync(PolicyInputFilterDTO body) => GetDirectAgentAnniversaryAsync(body, default);
        public Task<ICollection<Anniversary>> GetDirectAgentAnniversaryAsync(PolicyInputFilterDTO body, CancellationToken cancellationToken) => SendAsync<ICollection<Anniversary>>(HttpMethod.Post, $"kpi/DirectAgentAnniversary", JsonContent.Create(body), cancellationToken);
        public Task<AverageCaseSize> GetDirectAgentAverageSubmittedCaseSizeAsync(PolicyInputFilterDTO body) => GetDirectAgentAverageSubmittedCaseSizeAsync(body, default);
        public Task<AverageCaseSize> GetDirectAgentAverageSubmittedCaseSizeAsync(PolicyInputFilterDTO body, CancellationToken cancellationToken) => SendAsync<AverageCaseSize>(HttpMethod.Post, $"kpi/DirectAgentAverageSubmittedCaseSize", JsonContent.Create(body), cancellationToken);
        public Task<AverageCaseSize> GetDirectAgentAverageIssuedCaseSizeAsync(PolicyInputFilterDTO body) => GetDirectAgentAverageIssuedCaseSizeAsync(body, default);
        public Task<AverageCaseSize> GetDirectAgentAverageIssuedCaseSizeAsync(PolicyInputFilterDTO body, CancellationToken cancellationToken) => SendAsync<AverageCaseSize>(HttpMethod.Post, $"kpi/DirectAgentAverageIssuedCaseSize", JsonContent.Create(body), cancellationToken);
        public Task<ICollection<CountByCarrier>> GetDirectAgentIssuedPolicyCountAsync(PolicyInputFilterDTO body) => GetDirectAgentIssuedPolicyCountAsync(body, default);
        public Task<ICollection<CountByCarrier>> GetDirectAgentIssuedPolicyCountAsync(PolicyInputFilterDTO body, CancellationToken cancellationToken) => SendAsync<ICollection<CountByCarrier>>(HttpMethod.Post, $"kpi/DirectAgentIssuedPolicyCount", JsonContent.Create(body), cancellationToken);
        public Task<ICollection<CountByCarrier>> GetDirectAgentSubmittedPolicyCountAsync(PolicyInputFilterDTO body) => GetDirectAgentSubmittedPolicyCountAsync(body, default);
        public Task<ICollection<CountByCarrier>> GetDirectAgentSubmittedPolicyCountAsync(PolicyInputFilterDTO body, CancellationToken cancellationToken) => SendAsync<ICollection<CountByCarrier>>(HttpMethod.Post, $"kpi/DirectAgentSubmittedPolicyCount", JsonContent.Create(body), cancellationToken);
        /// <summary>
        /// The direct pending count keeps the single PendingCount result of its agent counterpart
        /// but loses the wholesalerId argument and path segment.
        /// </summary>
        public Task<PendingCount> GetDirectAgentPendingPolicyCountAsync(PolicyInputFilterDTO body) => GetDirectAgentPendingPolicyCountAsync(body, default);
        public Task<PendingCount> GetDirectAgentPendingPolicyCountAsync(PolicyInputFilterDTO body, CancellationToken cancellationToken) => SendAsync<PendingCount>(HttpMethod.Post, $"kpi/DirectAgentPendingPolicyCount", JsonContent.Create(body), cancellationToken);
        public Task<PendingPremium> GetDirectAgentPendingPremiumAsync(PolicyInputFilterDTO body) => GetDirectAgentPendingPremiumAsync(body, default);
        public Task<PendingPremium> GetDirectAgentPendingPremiumAsync(PolicyInputFilterDTO body, CancellationToken cancellationToken) => SendAsync<PendingPremium>(HttpMethod.Post, $"kpi/DirectAgentPendingPremium", JsonContent.Create(body), cancellationToken);
        /// <summary>
        /// In-force case listings are the only GET calls with query parameters. The dates are
        /// forwarded unchanged and their order is not compared here, so the server decides what a
        /// start after the end means.
        /// </summary>
        public Task<ICollection<InforceCase>> ListInforceAnnuityCasesForAgentAsync(Guid wholesalerId, Guid contactId, DateTime startDate, DateTime endDate) => ListInforceAnnuityCasesForAgentAsync(wholesalerId, contactId, startDate, endDate, default);
        /// <summary>
        /// The "s" format writes yyyy-MM-ddTHH:mm:ss in the invariant culture, drops fractional
        /// seconds and ignores DateTime.Kind. For example, 5 March 2024 14:30:15.250, whether UTC
        /// or local, becomes 2024-03-05T14:30:15. A caller must therefore convert to the time base
        /// the server expects before calling. The colons stay unescaped, which a query string
        /// allows.
        /// </summary>
        public Task<ICollection<InforceCase>> ListInforceAnnuityCasesForAgentAsync(Guid wholesalerId, Guid contactId, DateTime startDate, DateTime endDate, CancellationToken cancellationToken) => SendAsync<ICollection<InforceCase>>(HttpMethod.Get, $"wholesalers/{wholesalerId}/agents/{contactId}/cases/inforce/annuity?startDate={startDate:s}&endDate={endDate:s}", null, cancellationToken);
        public Task<ICollection<InforceCase>> ListInforceAnnuityCasesForSubshopAsync(Guid wholesalerId, Guid contactId, DateTime startDate, DateTime endDate) => ListInforceAnnuityCasesForSubshopAsync(wholesalerId, contactId, startDate, endDate, default);
        /// <summary>
        /// The subshop listing is the agent one with subshops in place of agents; both send
        /// contactId in the same position.
        /// </summary>
        public Task<ICollection<InforceCase>> ListInforceAnnuityCasesForSubshopAsync(Guid wholesalerId, Guid contactId, DateTime startDate, DateTime endDate, CancellationToken cancellationToken) => SendAsync<ICollection<InforceCase>>(HttpMethod.Get, $"wholesalers/{wholesalerId}/subshops/{contactId}/cases/inforce/annuity?startDate={startDate:s}&endDate={endDate:s}", null, cancellationToken);
        public Task<ICollection<InforceCase>> ListInforceAnnuityCasesForWholesalerAsync(Guid wholesalerId, DateTime startDate, DateTime endDate) => ListInforceAnnuityCasesForWholesalerAsync(wholesalerId, startDate, endDate, default);
        /// <summary>
        /// The wholesaler-scope listing drops the contactId segment but keeps the same query
        /// format.
        /// </summary>
        public Task<ICollection<InforceCase>> ListInforceAnnuityCasesForWholesalerAsync(Guid wholesalerId, DateTime startDate, DateTime endDate, CancellationToken cancellationToken) => SendAsync<ICollection<InforceCase>>(HttpMethod.Get, $"wholesalers/{wholesalerId}/cases/inforce/annuity?startDate={startDate:s}&endDate={endDate:s}", null, cancellationToken);
        public Task<ICollection<InforceCase>> ListInforceLifeCasesForAgentAsync(Guid wholesalerId, Guid contactId, DateTime startDate, DateTime endDate) => ListInforceLifeCasesForAgentAsync(wholesalerId, contactId, startDate, endDate, default);
        /// <summary>
        /// Life listings return the same InforceCase type as annuity ones. Only the final life or
        /// annuity segment picks the product line.
        /// </summary>
        public Task<ICollection<InforceCase>> ListInforceLifeCasesForAgentAsync(Guid wholesalerId, Guid contactId, DateTime startDate, DateTime endDate, CancellationToken cancellationToken) => SendAsync<ICollection<InforceCase>>(HttpMethod.Get, $"wholesalers/{wholesalerId}/agents/{contactId}/cases/inforce/life?startDate={startDate:s}&endDate={endDate:s}", null, cancellationToken);
        public Task<ICollection<InforceCase>> ListInforceLifeCasesForSubshopAsync(Guid wholesalerId, Guid contactId, DateTime startDate, DateTime endDate) => ListInforceLifeCasesForSubshopAsync(wholesalerId, contactId, startDate, endDate, default);
        public Task<ICollection<InforceCase>> ListInforceLifeCasesForSubshopAsync(Guid wholesalerId, Guid contactId, DateTime startDate, DateTime endDate, CancellationToken cancellationToken) => SendAsync<ICollection<InforceCase>>(HttpMethod.Get, $"wholesalers/{wholesalerId}/subshops/{contactId}/cases/inforce/life?startDate={startDate:s}&endDate={endDate:s}", null, cancellationToken);
        public Task<ICollection<InforceCase>> ListInforceLifeCasesForWholesalerAsync(Guid wholesalerId, DateTime startDate, DateTime endDate) => ListInforceLifeCasesForWholesalerAsync(wholesalerId, startDate, endDate, default);
        /// <summary>
        /// With the same dates, the life and annuity calls for one scope differ only in that last
        /// segment, so a caller wanting both makes two requests.
        /// </summary>
        public Task<ICollection<InforceCase>> ListInforceLifeCasesForWholesalerAsync(Guid wholesalerId, DateTime startDate, DateTime endDate, CancellationToken cancellationToken) => SendAsync<ICollection<InforceCase>>(HttpMethod.Get, $"wholesalers/{wholesalerId}/cases/inforce/life?startDate={startDate:s}&endDate={endDate:s}", null, cancellationToken);
        /// <summary>
        /// Pending case listings take no date range, unlike the in-force ones, and return
        /// PendingCase items.
        /// </summary>
        public Task<ICollection<PendingCase>> ListPendingAnnuityCasesForAgentAsync(Guid wholesalerId, Guid contactId) => ListPendingAnnuityCasesForAgentAsync(wholesalerId, contactId, default);
        public Task<ICollection<PendingCase>> ListPendingAnnuityCasesForAgentAsync(Guid wholesalerId, Guid contactId, CancellationToken cancellationToken) => SendAsync<ICollection<PendingCase>>(HttpMethod.Get, $"wholesalers/{wholesalerId}/agents/{contactId}/cases/pending/annuity", null, cancellationToken);
        public Task<ICollection<PendingCase>> ListPendingAnnuityCasesForSubshopAsync(Guid wholesalerId, Guid contactId) => ListPendingAnnuityCasesForSubshopAsync(wholesalerId, contactId, default);
        public Task<ICollection<PendingCase>> ListPendingAnnuityCasesForSubshopAsync(Guid wholesalerId, Guid contactId, CancellationToken cancellationToken) => SendAsync<ICollection<PendingCase>>(HttpMethod.Get, $"wholesalers/{wholesalerId}/subshops/{contactId}/cases/pending/annuity", null, cancellationToken);
        public Task<ICollection<PendingCase>> ListPendingAnnuityCasesForWholesalerAsync(Guid wholesalerId) => ListPendingAnnuityCasesForWholesalerAsync(wholesalerId, default);
        /// <summary>
        /// Without a contactId, the wholesaler pending listing covers the whole wholesaler scope.
        /// </summary>
        public Task<ICollection<PendingCase>> ListPendingAnnuityCasesForWholesalerAsync(Guid wholesalerId, CancellationToken cancellationToken) => SendAsync<ICollection<PendingCase>>(HttpMethod.Get, $"wholesalers/{wholesalerId}/cases/pending/annuity", null, cancellationToken);
        public Task<ICollection<PendingCase>> ListPendingLifeCasesForAgentAsync(Guid wholesalerId, Guid contactId) => ListPendingLifeCasesForAgentAsync(wholesalerId, contactId, default);
        /// <summary>
        /// Pending life listings repeat the annuity ones segment for segment, ending in life.
        /// </summary>
        public Task<ICollection<PendingCase>> ListPendingLifeCasesForAgentAsync(Guid wholesalerId, Guid contactId, CancellationToken cancellationToken) => SendAsync<ICollection<PendingCase>>(HttpMethod.Get, $"wholesalers/{wholesalerId}/agents/{contactId}/cases/pending/life", null, cancellationToken);
        public Task<ICollection<PendingCase>> ListPendingLifeCasesForSubshopAsync(Guid wholesalerId, Guid contactId) => ListPendingLifeCasesForSubshopAsync(wholesalerId, contactId, default);
        public Task<ICollection<PendingCase>> ListPendingLifeCasesForSubshopAsync(Guid wholesalerId, Guid contactId, CancellationToken cancellationToken) => SendAsync<ICollection<PendingCase>>(HttpMethod.Get, $"wholesalers/{wholesalerId}/subshops/{contactId}/cases/pending/life", null, cancellationToken);
        public Task<ICollection<PendingCase>> ListPendingLifeCasesForWholesalerAsync(Guid wholesalerId) => ListPendingLifeCasesForWholesalerAsync(wholesalerId, default);
        public Task<ICollection<PendingCase>> ListPendingLifeCasesForWholesalerAsync(Guid wholesalerId, CancellationToken cancellationToken) => SendAsync<ICollection<PendingCase>>(HttpMethod.Get, $"wholesalers/{wholesalerId}/cases/pending/life", null, cancellationToken);
        /// <summary>
        /// Pending-contract listings repeat the three scopes of the active-contract ones, with
        /// pending in place of active, and return PendingContract items.
        /// </summary>
        public Task<ICollection<PendingContract>> ListPendingContractsForWholesalerAsync(Guid wholesalerId) => ListPendingContractsForWholesalerAsync(wholesalerId, default);
        public Task<ICollection<PendingContract>> ListPendingContractsForWholesalerAsync(Guid wholesalerId, CancellationToken cancellationToken) => SendAsync<ICollection<PendingContract>>(HttpMethod.Get, $"wholesalers/{wholesalerId}/contracts/pending", null, cancellationToken);
        public Task<ICollection<PendingContract>> ListPendingContractsForSubshopAsync(Guid wholesalerId, Guid contactId) => ListPendingContractsForSubshopAsync(wholesalerId, contactId, default);
        public Task<ICollection<PendingContract>> ListPendingContractsForSubshopAsync(Guid wholesalerId, Guid contactId, CancellationToken cancellationToken) => SendAsync<ICollection<PendingContract>>(HttpMethod.Get, $"wholesalers/{wholesalerId}/subshops/{contactId}/contracts/pending", null, cancellationToken);
        public Task<ICollection<PendingContract>> ListPendingContractsForAgentAsync(Guid wholesalerId, Guid contactId) => ListPendingContractsForAgentAsync(wholesalerId, contactId, default);
        public Task<ICollection<PendingContract>> ListPendingContractsForAgentAsync(Guid wholesalerId, Guid contactId, CancellationToken cancellationToken) => SendAsync<ICollection<PendingContract>>(HttpMethod.Get, $"wholesalers/{wholesalerId}/agents/{contactId}/contracts/pending", null, cancellationToken);

        /// <summary>Sends the request; reads the JSON answer as T unless <paramref name="read"/> is false.</summary>
        private async Task<T> SendAsync<T>(HttpMethod method, string path, HttpContent content, CancellationToken cancellationToken, bool read = true)
        {
            // HttpClient.SendAsync without a completion option waits until the whole body is
            // buffered, so the token and the client's Timeout cover the download too. The using
            // disposes the response and its buffered content when this method returns, which is
            // after the result has already been read.
            using var response = await _httpClient.SendAsync(new HttpRequestMessage(method, path) { Content = content }, cancellationToken);
            // IsSuccessStatusCode is true only for codes 200 through 299. Any other code takes
            // this branch, including 304 or a redirect the handler did not follow.
            if (!response.IsSuccessStatusCode)
            {
                // The cast yields the numeric code, e.g. HttpStatusCode.NotFound gives 404, which
                // is then used both in the message and in the exception.
                var status = (int)response.StatusCode;
                // The body is read as raw text, so the exception carries whatever the server sent,
                // in any format, and the message ends with the number, e.g. "(404)". This read
                // also honours the token, so cancelling here surfaces as
                // OperationCanceledException rather than PolicyApiException.
                throw new PolicyApiException("The HTTP status code of the response was not expected (" + status + ").", status, await response.Content.ReadAsStringAsync(cancellationToken));
            }
            // With read true, the buffered body is parsed as T using the web defaults, which match
            // property names case-insensitively. An empty body, malformed JSON, or JSON that does
            // not fit T throws JsonException, not PolicyApiException, so a caller catching only
            // the latter will not see these failures. With read false, default(T) is returned
            // without touching the body.
            return read ? await response.Content.ReadFromJsonAsync<T>(cancellationToken) : default;
        }
    }
}
