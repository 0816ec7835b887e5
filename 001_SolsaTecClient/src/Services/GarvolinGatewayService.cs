/*
 * Typed client for a gateway API that reports partner status, user status, and per-company alert
 * summaries and details. Each method turns its arguments into a relative URL, which the injected
 * HttpClient resolves against its base address, and deserializes the JSON reply. Alert requests
 * that carry subscriptions go through CreateParameterizedAlertRequestUrl. That helper lets
 * QueryHelpers encode restrictByDate and company, then appends one alertSubscription pair per
 * entry through Parameterize. Only PartnerStatus handles a failure itself; every other method lets
 * exceptions reach its caller.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using BrokersFinancialApiGateway.DTO;
using SolsaTec.Client.Services.Interfaces;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.AspNetCore.WebUtilities;

namespace SolsaTec.Client.Services
{
    public class GarvolinGatewayService : IGarvolinGatewayService
    {
        private readonly HttpClient _httpClient;
        /// <summary>
        /// Passed only by the three alert-detail methods. Their replies are read with
        /// case-insensitive property matching plus the registered converter, while the other
        /// methods use the default GetFromJsonAsync options.
        /// </summary>
        private readonly JsonSerializerOptions _deserializeOptions = new JsonSerializerOptions
        {
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
            PropertyNameCaseInsensitive = true,
            Converters =
            {
                new ObjectToInferredTypesConverter(),
            },
        };

        public GarvolinGatewayService(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        /// <summary>
        /// Only a missing access token is caught and turned into an empty PartnerList; transport
        /// and JSON errors still propagate.
        /// </summary>
        public async Task<PartnerList> PartnerStatus()
        {
            try
            {
                return await _httpClient.GetFromJsonAsync<PartnerList>("PartnerStatus");
            }
            catch (AccessTokenNotAvailableException)
            {
                return new PartnerList();
            }
        }

        public async Task<AlertSummary> RetrieveAlertSummary(string company, bool restrictByDate)
        {
            var queryParameters = new Dictionary<string, string>
            {
                { "restrictByDate", restrictByDate.ToString() },
                { "company", company },
            };
            // restrictByDate goes out as "True" or "False", the text that bool.ToString produces.
            var requestUrl = QueryHelpers.AddQueryString("retrievealertsummary", queryParameters);
            return await _httpClient.GetFromJsonAsync<AlertSummary>(requestUrl);
        }

        public async Task<AlertSummaryBySubscriptionDTO> RetrieveAlertSummaryBySubscription(string company,
        string[] alertSubscription, bool restrictByDate)
        {
            var requestUrl = CreateParameterizedAlertRequestUrl("retrievealertsummarybysubscription", company, alertSubscription, restrictByDate);
            return await _httpClient.GetFromJsonAsync<AlertSummaryBySubscriptionDTO>(requestUrl);
        }

        public async Task<UserStatusDTO> RetrieveUserStatus(string company, string otpCode = null)
        {
            var queryParameters = new Dictionary<string, string>
            {
                { "company",  company },
                { "otpCode", otpCode }
            };

            var requestUrl = QueryHelpers.AddQueryString("retrieveuserstatus", queryParameters);
            return await _httpClient.GetFromJsonAsync<UserStatusDTO>(requestUrl);
        }

        public async Task<SchwabAlertDetailBySubscriptionDto> RetrieveSchwabAlertDetailBySubscription(string company,
            string[] alertSubscription, bool restrictByDate)
        {
            var requestUrl = CreateParameterizedAlertRequestUrl("retrievealertdetailbysubscription", company, alertSubscription, restrictByDate);
            return await _httpClient.GetFromJsonAsync<SchwabAlertDetailBySubscriptionDto>(requestUrl, _deserializeOptions);
        }

        /// <summary>
        /// The three detail methods hit the same endpoint with identical parameters and differ only
        /// in the DTO type they deserialize into.
        /// </summary>
        public async Task<DocupaceAlertDetailBySubscriptionDto> RetrieveDocupaceAlertDetailBySubscription(
            string company, string[] alertSubscription, bool restrictByDate)
        {
            var requestUrl = CreateParameterizedAlertRequestUrl("retrievealertdetailbysubscription", company, alertSubscription, restrictByDate);
            return await _httpClient.GetFromJsonAsync<DocupaceAlertDetailBySubscriptionDto>(requestUrl, _deserializeOptions);
        }

        public async Task<PershingAlertDetailBySubscriptionDto> RetrievePershingAlertDetailBySubscription(
            string company, string[] alertSubscription, bool restrictByDate)
        {
            var requestUrl = CreateParameterizedAlertRequestUrl("retrievealertdetailbysubscription", company, alertSubscription, restrictByDate);
            return await _httpClient.GetFromJsonAsync<PershingAlertDetailBySubscriptionDto>(requestUrl, _deserializeOptions);
        }

        /// <summary>
        /// Example: path p, company c, subscriptions ["x y","z"] and restrictByDate false give
        /// p?restrictByDate=False&amp;company=c&amp;alertSubscription=x+y&amp;alertSubscription=z.
        /// </summary>
        private static string CreateParameterizedAlertRequestUrl(string path, string company, string[] alertSubscription, bool restrictByDate)
        {
            return QueryHelpers.AddQueryString(path, new Dictionary<string, string> {
                { "restrictByDate", restrictByDate.ToString() },
                { "company", company }
            })
            + "&"
            + Parameterize("alertSubscription", alertSubscription);
        }

        private static string Parameterize(string variableName, IList<string> items)
        {
            var stringBuilder = new StringBuilder();
            // A null array throws here, and no method in this class catches it.
            foreach (var item in items)
            {
                // WebUtility.UrlEncode writes spaces as '+' and escapes '&' inside values. As a
                // result, the only ampersands in the builder are separators, and the TrimEnd below
                // removes just the final one.
                stringBuilder.Append($"{variableName}={System.Net.WebUtility.UrlEncode(item)}").Append('&');
            }
            return stringBuilder.ToString().TrimEnd('&');
        }
    }
}
