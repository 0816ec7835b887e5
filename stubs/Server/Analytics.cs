// Stands in for the analytics back end of the Business Builder API (/bb-api + ClientConfiguration:AnalyticsEndpoint,
// also under /Direct): dashboard figures computed from the policies of Data/analytics.json (producer, agent contact,
// line of business, carrier, product, premium, days since submission and since issue, null while pending), kept to the
// tenant's wholesaler, to the period startDate..endDate (submission or issue date, by figure) and to the lines of
// business asked for (none asked: all). The /Agent figures keep to the signed-in user's contact. Revenue is the issued
// premium times the rates of revenueRates; anticipated revenue the same on pending premium.
using System.Text.Json.Nodes;

namespace SolsaTec.StandIn;

public static class Analytics
{
    private record Policy(string Producer, string Agent, string Line, string Carrier, string Product, decimal Premium, DateTime Submitted, DateTime? Issued);

    public static void MapAnalytics(this WebApplication app)
    {
        var root = "/bb-api" + app.Configuration.Client("ClientConfiguration:AnalyticsEndpoint");
        foreach (var path in new[] { root, root + "/Direct" })
        {
            Map(app, path + "/UniqueProducingAgentCount", (p, _) => new { upaCount = p.Where(x => x.Issued != null).Select(x => x.Producer).Distinct().Count() }, true);
            Map(app, path + "/AverageDaysToIssue", (p, _) => DaysToIssue(p), true);
            Map(app, path + "/AverageCaseSize", (p, _) => new { avgCaseSize = Average(p) });
            Map(app, path + "/TopProducts", (p, _) => p.GroupBy(x => x.Product).Select(g => new { productName = g.Key, productCount = g.Count() })
                .OrderByDescending(x => x.productCount).ThenBy(x => x.productName).Take(5));
            Map(app, path + "/TopProducers", (p, _) => p.GroupBy(x => x.Producer).Select(g => new { producerName = g.Key, policyCount = g.Count() })
                .OrderByDescending(x => x.policyCount).ThenBy(x => x.producerName).Take(5));
            Map(app, path + "/SubmittedPremium", (p, _) => ByCarrier(p));
            Map(app, path + "/IssuedPremium", (p, _) => ByCarrier(p), true);
            Map(app, path + "/PendingPremium", (p, _) => new { premium = p.Where(x => x.Issued == null).Sum(x => x.Premium) });
            Map(app, path + "/RevenueTotals", (p, rates) =>
            {
                decimal Rate(string name) => (decimal)rates[name];
                var issued = p.Where(x => x.Issued != null).Sum(x => x.Premium);
                decimal carrier = issued * Rate("carrier"), bi = issued * Rate("bi"), bonus = issued * Rate("bonus");
                return new
                {
                    revenueFromCarrier = carrier, revenueFromBI = bi, revenueFromBonus = bonus, totalRevenue = carrier + bi + bonus,
                    anticipatedRevenue = p.Where(x => x.Issued == null).Sum(x => x.Premium) * (Rate("carrier") + Rate("bi") + Rate("bonus")),
                };
            });

            var agent = path + "/Agent";
            Map(app, agent + "/Anniversary", (p, _) => new[] { new { anniversaryCount = p.Count() } }, anniversary: true);
            Map(app, agent + "/AverageDaysToIssue", (p, _) => DaysToIssue(p), true, mine: true);
            Map(app, agent + "/AverageSubmittedCaseSize", (p, _) => new { avgCaseSize = Average(p) }, mine: true);
            Map(app, agent + "/AverageIssuedCaseSize", (p, _) => new { avgCaseSize = Average(p.Where(x => x.Issued != null)) }, true, mine: true);
            Map(app, agent + "/IssuedPolicyCount", (p, _) => ByCarrier(p), true, mine: true);
            Map(app, agent + "/SubmittedPolicyCount", (p, _) => ByCarrier(p), mine: true);
            Map(app, agent + "/SubmittedPremium", (p, _) => ByCarrier(p), mine: true);
            Map(app, agent + "/IssuedPremium", (p, _) => ByCarrier(p), true, mine: true);
            Map(app, agent + "/PendingPremium", (p, _) => new { premium = p.Where(x => x.Issued == null).Sum(x => x.Premium) }, mine: true);
            Map(app, agent + "/PendingCount", (p, _) => new { policyCount = p.Count(x => x.Issued == null) }, mine: true);
        }
    }

    /// <param name="byIssue">The period holds the issue date (else the submission date).</param>
    /// <param name="mine">Only the signed-in user's own policies.</param>
    /// <param name="anniversary">Issued at least a year ago, with an anniversary of issue in the period.</param>
    private static void Map(WebApplication app, string path, Func<IEnumerable<Policy>, JsonNode, object> figure,
        bool byIssue = false, bool mine = false, bool anniversary = false) =>
        app.MapGet(path, (IConfiguration config, Store store, HttpRequest request) =>
        {
            DateTime? Date(string name) => DateTime.TryParse(request.Query[name], out var d) ? d.Date : null;
            DateTime? start = Date("startDate"), end = Date("endDate");
            var lines = request.Query["lineOfBusiness"].Where(l => !string.IsNullOrEmpty(l)).ToList();
            var data = store["analytics"];
            var today = DateTime.Today;
            var policies = data["policies"].AsArray()
                .Where(p => Store.Text(p, "wholesalerId").Equals(config.Tenant().WholesalerId, StringComparison.OrdinalIgnoreCase))
                .Where(p => !mine || Store.Text(p, "agentContactId").Equals(config.User().ContactId, StringComparison.OrdinalIgnoreCase))
                .Select(p => new Policy(Store.Text(p, "producerName"), Store.Text(p, "agentContactId"), Store.Text(p, "lineOfBusiness"),
                    Store.Text(p, "carrierName"), Store.Text(p, "productName"), (decimal)p["premium"], today.AddDays(-(int)p["submittedDaysAgo"]),
                    p["issuedDaysAgo"] is { } issued ? today.AddDays(-(int)issued) : null))
                .Where(p => lines.Count == 0 || lines.Contains(p.Line, StringComparer.OrdinalIgnoreCase))
                .Where(p => anniversary
                    ? p.Issued is { } i && Enumerable.Range(1, 50).Any(y => i.AddYears(y) is var a && a <= today && (start == null || a >= start) && (end == null || a <= end))
                    : (byIssue ? p.Issued : p.Submitted) is { } d && (start == null || d >= start) && (end == null || d <= end));
            return Results.Json(figure(policies.ToList(), data["revenueRates"]));
        });

    private static object DaysToIssue(IEnumerable<Policy> policies) => new
    {
        avgDaysToIssue = policies.Where(p => p.Issued != null).Select(p => (decimal)(p.Issued.Value - p.Submitted).TotalDays).DefaultIfEmpty().Average(),
    };

    private static decimal? Average(IEnumerable<Policy> policies) => policies.Any() ? Math.Round(policies.Average(p => p.Premium), 2) : null;

    private static object ByCarrier(IEnumerable<Policy> policies) => policies.GroupBy(p => p.Carrier).OrderBy(g => g.Key)
        .Select(g => new { carrierName = g.Key, policyCount = g.Count(), totalPremium = g.Sum(p => p.Premium) });
}
