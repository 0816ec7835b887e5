/*
 * Calls a gateway API for partner status, alert summaries, alert details and user status, building
 * each request URI from BaseAddress plus a query string. Scalar parameters go through
 * QueryHelpers.AddQueryString, and string arrays are added afterwards as repeated name=value pairs
 * by Parameterize. Only PartnerStatus catches a missing access token; every other call lets
 * exceptions reach the caller.
 */
using AldaLorApiGateway.DTO;

using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.AspNetCore.WebUtilities;

using System.Net;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
namespace SolsaTec.Services;

//https://docs.microsoft.com/en-us/aspnet/core/blazor/call-web-api?view=aspnetcore-5.0
public class GarvolinGatewayService : IGarvolinGatewayService
{
    public HttpClient _httpClient { get; }

    public GarvolinGatewayService(HttpClient httpClient)
    {
        _httpClient = httpClient;
    }

    /// <summary>
    /// A missing token gives an empty PartnerList instead of null, so callers can iterate the
    /// result without a null check.
    /// </summary>
    public async Task<PartnerList> PartnerStatus()
    {
        try
        {
            var api = $"{_httpClient.BaseAddress}/PartnerStatus";
            return await _httpClient.GetFromJsonAsync<PartnerList>(api);
        }
        catch (AccessTokenNotAvailableException ex) { return new(); }
    }

    /// <summary>
    /// restrictByDate becomes "True" or "False" through bool.ToString, and AddQueryString
    /// URL-encodes both values before the GET.
    /// </summary>
    public async Task<AlertSummary> RetrieveAlertSummary(string company, bool restrictByDate)
    {
        var fmt = new Dictionary<string, string>() {
                { "restrictByDate", restrictByDate.ToString()},
                { "company", company }
            };
        var requestUri = QueryHelpers.AddQueryString($"{_httpClient.BaseAddress}/retrievealertsummary", fmt);
        return await _httpClient.GetFromJsonAsync<AlertSummary>(requestUri);
    }

    public async Task<AlertSummaryBySubscriptionDTO> RetrieveAlertSummaryBySubscription(string company, string[] alertSubscription, bool restrictByDate)
    {
        var fmt = new Dictionary<string, string>() {
                { "restrictByDate", restrictByDate.ToString()},
                { "company", company }
            };

        var requestUri = QueryHelpers.AddQueryString($"{_httpClient.BaseAddress}/retrievealertsummarybysubscription", fmt);
        // AddQueryString has already added the '?', so the subscriptions are joined with '&'. An
        // empty array leaves the URI ending in a bare '&'.
        return await _httpClient.GetFromJsonAsync<AlertSummaryBySubscriptionDTO>(requestUri + "&" + Parameterize("alertSubscription", alertSubscription));
    }

    public async Task<UserStatusDTO> RetrieveUserStatus(string company, string otpCode = null)
    {
        var fmt = new Dictionary<string, string>() {
            { "company", company },
            { "otpCode", otpCode },
        };
        var requestUri = QueryHelpers.AddQueryString($"{_httpClient.BaseAddress}/retrieveuserstatus", fmt);
        return await _httpClient.GetFromJsonAsync<UserStatusDTO>(requestUri);
    }

    public async Task<AlertDetailBySubscriptionDTO> RetrieveAlertDetailBySubscription(string company, string[] alertSubscription, bool restrictByDate)
    {
        var fmt = new Dictionary<string, string>() {
            { "restrictByDate", restrictByDate.ToString()},
            { "company", company }
        };

        // Built on every call and used only for this response. Properties are matched
        // case-insensitively, and the listed converter takes part in deserializing the reply.
        var serializerOptions = new JsonSerializerOptions
        {
            IgnoreNullValues = true,
            PropertyNameCaseInsensitive = true,
            Converters =
                        {
                            new ObjectToInferredTypesConverter(),
                        }
        };
        var requestUri = QueryHelpers.AddQueryString($"{_httpClient.BaseAddress}/retrievealertdetailbysubscription", fmt) + "&" + Parameterize("alertSubscription", alertSubscription);
        return await _httpClient.GetFromJsonAsync<AlertDetailBySubscriptionDTO>(requestUri, serializerOptions);
    }


    /// <summary>
    /// Repeats the name once per item. For example, ("alertSubscription", ["A B", "C"]) gives
    /// alertSubscription=A+B&amp;alertSubscription=C, because WebUtility.UrlEncode turns spaces
    /// into '+'.
    /// </summary>
    private string Parameterize(string variableName, IList<string> items)
    {
        var sb = new StringBuilder();
        foreach (var item in items)
        {
            _ = sb.Append($"{variableName}={WebUtility.UrlEncode(item)}").Append("&");
        }
        // The trailing '&' left by the loop is trimmed. An empty list yields an empty string, and
        // a null list throws in the foreach.
        return sb.ToString().TrimEnd('&');
    }
}
