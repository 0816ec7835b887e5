/*
 * Reads VEO users and alert data from the backend. The private Parameterize helper builds the
 * query strings for alert requests filtered by subscription. Alert detail is deserialized into
 * ExpandoObject rows with serializer options that register ObjectToInferredTypesConverter, while
 * the other calls bind to fixed DTO types. When no access token is available each call returns an
 * empty result, and only GetUsers also starts the login redirect.
 */
using AldaLorApiGateway.DTO;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Text;
using System.Text.Json;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using System.Net;

namespace SolsaTec.Services
{
    public class VeoService : IVeoService
    {
        public HttpClient _Http { get; }
        private Random rng;

        public VeoService(HttpClient http)
        {
            _Http = http;
            rng = new Random();
        }

        public async Task<List<VEOUser>> GetUsers()
        {
            try
            {
                return await _Http.GetFromJsonAsync<List<VEOUser>>($"{_Http.BaseAddress}/getusers");
            }
            catch (AccessTokenNotAvailableException ex)
            {
                ex.Redirect();
                return new List<VEOUser>();
            }
        }

        public async Task<List<VEOAlertCount>> RetrieveAlertSummaryBySubscription(List<string> alertSubscription)
        {
            try
            {
                // For example, subscriptions ["a", "b c"] give
                // "alertSubscription=a&alertSubscription=b+c". An empty list leaves nothing after
                // the "?".
                var subs = Parameterize("alertSubscription", alertSubscription);
                var url = $"{_Http.BaseAddress}/retrievealertsummarybysubscription?{subs}";
                return await _Http.GetFromJsonAsync<List<VEOAlertCount>>(url);
            }
            catch (AccessTokenNotAvailableException ex)
            {
                return new List<VEOAlertCount>();
            }
        }

        public async Task<List<ExpandoObject>> RetrieveAlertDetail(
            List<string> alertSubscription,
            bool unreadOnly,
            DateTime fromDate,
            DateTime toDate
        )
        {
            try
            {
                var subs = Parameterize("alertSubscription", alertSubscription);
                // The extra parameters are each joined with a leading ampersand, so with no
                // subscriptions the query starts with "&unreadOnly=". unreadOnly is written as
                // True or False. Both dates keep only their yyyy-MM-dd part, so any time of day is
                // dropped.
                var url = subs
                    + $"&unreadOnly={unreadOnly}"
                    + $"&fromDate={fromDate.ToString("yyyy-MM-dd")}"
                    + $"&toDate={toDate.ToString("yyyy-MM-dd")}";
                // The options are created on each call and used only for this request.
                var serializationOptions = new JsonSerializerOptions();
                serializationOptions.Converters.Add(new ObjectToInferredTypesConverter());
                return await _Http.GetFromJsonAsync<List<ExpandoObject>>(
                    $"{_Http.BaseAddress}/retrievealertdetailbysubscription?{url}", 
                    serializationOptions
                );
            }
            catch (AccessTokenNotAvailableException ex)
            {
                return new List<ExpandoObject>();
            }
        }

        /// <summary>
        /// The parameter name is repeated once per item, each value is URL-encoded with
        /// WebUtility.UrlEncode, and the trailing ampersand is trimmed. Encoded values cannot end
        /// in a bare ampersand, so only the separator is removed. A null list throws when
        /// enumerated, and the callers' catch blocks do not handle that exception.
        /// </summary>
        private string Parameterize(string variableName, IList<string> items) 
        {
            var sb = new StringBuilder();
            foreach (var item in items)
            {
                sb.Append($"{variableName}={WebUtility.UrlEncode(item)}").Append("&");
            }
            return sb.ToString().TrimEnd('&');
        }
        
        public async Task<AlertSummary> RetrieveAlertSummary()
        {
            try
            {
                return await _Http.GetFromJsonAsync<AlertSummary>($"{_Http.BaseAddress}/retrievealertsummary");
            }
            catch (AccessTokenNotAvailableException ex)
            {
                return new AlertSummary();
            }
        }
    }

}
