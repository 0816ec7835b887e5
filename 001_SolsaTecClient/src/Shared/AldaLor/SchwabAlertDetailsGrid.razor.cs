/*
 * A grid that lists Schwab alert details for one alert subscription type. Whenever parameters are
 * set, it hides itself, awaits the gateway's partner status call and then fetches details for the
 * Schwab display name and the subscription type before showing itself again. Grid sort changes are
 * captured into the current list order. A click requests a Schwab SSO token scoped to an optional
 * alert and sub-account, then posts the returned fields plus the SAML response through a
 * JavaScript helper.
 */
using BrokersFinancialApiGateway.DTO;
using SolsaTec.Client.Services;
using SolsaTec.Shared;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Telerik.Blazor.Components;
using Telerik.DataSource;
using Telerik.DataSource.Extensions;

namespace SolsaTec.Client.Shared.AldaLor
{
    [Authorize]
    public partial class SchwabAlertDetailsGrid : ComponentBase
    {
        [Inject]
        private IClientConfigurationService ClientConfiguration { get; set; }
        [Inject]
        private IJSRuntime JsRuntime { get; set; }
        [Parameter]
        public string AlertSubscriptionType { get; set; }
        [Inject] private IGarvolinSsoService SsoService { get; set; }
        [Inject] private IGarvolinGateway GarvolinGateway { get; set; }
        private bool _visible = false;
        private SchwabAlertDetailBySubscriptionDto _schwabAlertDetailBySubscription = null;
        /// <summary>
        /// The default sort is newest Received first, kept until the grid reports a different sort.
        /// </summary>
        private SortDescriptor _listOrder = new SortDescriptor("Received", ListSortDirection.Descending);

        protected override async Task OnParametersSetAsync()
        {
            _visible = false;
            // Rendering here, before the awaits, pushes the hidden state to the UI while the
            // gateway calls run.
            StateHasChanged();

            // The result is not used here. Awaiting it makes the call finish before the detail
            // retrieval starts.
            await GarvolinGateway.PartnerStatus();

            _schwabAlertDetailBySubscription =
                await GarvolinGateway.RetrieveSchwabAlertDetailBySubscription(BIFSSSOType.Schwab.GetDisplayName(), new[] { AlertSubscriptionType });

            _visible = true;
            StateHasChanged();
        }

        private void OnStateChangedHandler(GridStateEventArgs<SchwabAlertDetailDto> args)
        {
            // Only sort changes are tracked. Every other grid state change is ignored.
            if (args.PropertyName == nameof(args.GridState.SortDescriptors))
            {
                // An empty sort list yields a blank descriptor instead of keeping the previous
                // one. With several sorts, only the first is kept.
                _listOrder = args.GridState.SortDescriptors.Count == 0
                    ? new SortDescriptor()
                    : args.GridState.SortDescriptors.First();
            }
        }
        private async Task HandleSchwabClick(string? account = null, string? alert = null)
        {
            Dictionary<string, string> elements = new Dictionary<string, string>();

            // Keys are added only for non-empty values, so a call with no arguments sends an empty
            // dictionary.
            if (!string.IsNullOrEmpty(alert))
            {
                elements.Add("alertId", alert);
            }

            if (!string.IsNullOrEmpty(account))
            {
                elements.Add("subAccount", account);
            }

            var result = await SsoService.GetSchwabSsoToken(elements);

            // Copies the input parameters, or an empty map when they are null, then sets
            // SAMLResponse through the indexer. The indexer overwrites any input parameter that
            // has the same name instead of throwing.
            Dictionary<string, string?> formElementDictionary = new Dictionary<string, string?> (result.InputParameters ?? new Dictionary<string, string>())
            {
                ["SAMLResponse"] = result.EncodedRawAssertion
            };
            await JsRuntime.InvokeVoidAsync("SsoFunctions.SubmitFormNewTab", result.EndpointUrl, formElementDictionary);
            StateHasChanged();
        }
    }
}
