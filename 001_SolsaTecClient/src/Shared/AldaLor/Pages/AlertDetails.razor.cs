/*
 * Renders the routed alert-details page for one custodian, named by the company route segment,
 * inside an authorization view. A loader shows until Prepare has run. Each parameter set refreshes
 * partner status, reads the company's title from the shared partner status cache and picks the
 * starting subscription. Docupace starts on "All" with no ticker; other companies start with no
 * subscription and show the top-alerts ticker. A ticker click sets the subscription, which selects
 * a company-specific grid. With no subscription, a link starts an SSO login that submits through a
 * captured div, using a method chosen by a feature flag read once at initialization.
 */
using BrokersFinancialApiGateway.DTO;
using SolsaTec.Client.Extensions;
using SolsaTec.Client.Services;
using SolsaTec.Client.Shared.Layout;
using SolsaTec.Client.Shared.User;
using SolsaTec.Shared.Models;
using SolsaTec.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Threading.Tasks;
using static System.Net.WebRequestMethods;
using SolsaTec.Shared.Services;

namespace SolsaTec.Client.Shared.AldaLor.Pages
{
    [Authorize]
    [Route("/alertdetails/{company}")]
    public class AlertDetails : ComponentBase
    {
        /// <summary>
        /// Captured from the empty div rendered after the enrollment component and handed to the
        /// SSO service as the form element, so it is set only after a render in which IsVisible was
        /// true.
        /// </summary>
        private ElementReference _formElementReference;
        [Parameter]
        public string Company { get; set; }
        private bool IsVisible { get; set; }
        private string CurrentSubscription { get; set; } = "";
        private string CurrentSubscriptionName { get; set; } = "";
        private string TickerTitle { get; set; }
        private string SsoAuthUrl { get; set; }
        private bool ShowTopAlerts { get; set; }
        /// <summary>
        /// Read once in OnInitializedAsync and later decides whether Pershing SSO uses the basic or
        /// the frame form submission.
        /// </summary>
        private bool _isNewNetXSsoMethodEnabled;
        /// <summary>
        /// Passed as the product code on both Pershing SSO paths.
        /// </summary>
        private const string BrokersFinProductCode = "BROKERSFIN";

        [Inject] IHttpFeatureFlagService FeatureFlagService { get; set; }
        [Inject] IGarvolinSsoService SsoService { get; set; }
        [Inject] IGarvolinGateway GarvolinGateway { get; set; }
        [Inject] PartnerStatusCache PartnerStatusCache { get; set; }

        /// <summary>
        /// Sequence numbers are fixed per call site so Blazor's diff can match frames between
        /// renders. Each AddAttribute must follow its Open call before any child content.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<AuthorizeView>(0);
            builder.AddAttribute(1, "Authorized", (RenderFragment<AuthenticationState>)(context => authorizedBuilder =>
            {
                // IsVisible stays false until Prepare completes, so any render while the feature
                // flag or partner status is awaited shows the loader.
                if (IsVisible)
                {
                    authorizedBuilder.OpenComponent<SchwabEnrollment>(2);
                    authorizedBuilder.AddAttribute(3, "Company", Company);
                    authorizedBuilder.AddAttribute(4, "ChildContent", (RenderFragment)BuildAlertContent);
                    authorizedBuilder.CloseComponent();
                    authorizedBuilder.OpenElement(44, "div");
                    authorizedBuilder.AddElementReferenceCapture(45, value => _formElementReference = value);
                    authorizedBuilder.CloseElement();
                }
                else
                {
                    authorizedBuilder.OpenElement(46, "LoaderDots");
                    authorizedBuilder.CloseElement();
                }
            }));
            builder.AddAttribute(47, "NotAuthorized", (RenderFragment<AuthenticationState>)(context => notAuthorizedBuilder =>
            {
                notAuthorizedBuilder.AddMarkupContent(48, "<p>I'm sorry, I can't display anything until you log in</p>");
            }));
            builder.CloseComponent();
        }

        private void BuildAlertContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "container-fluid h-100 d-flex flex-column");

            // Prepare turns this off for Docupace, so that company sees only the subscription
            // group.
            if (ShowTopAlerts)
            {
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "row");
                builder.OpenElement(9, "div");
                builder.AddAttribute(10, "class", "col");
                builder.OpenComponent<Group>(11);
                builder.AddAttribute(12, "Title", TickerTitle);
                builder.AddAttribute(13, "ChildContent", (RenderFragment)(tickerBuilder =>
                {
                    tickerBuilder.OpenComponent<AlertTicker>(14);
                    tickerBuilder.AddAttribute(15, "Company", Company);
                    // The ticker reports the clicked subscription through ClickHandler. Because
                    // the callback targets this component, Blazor re-renders the page after the
                    // handler runs.
                    tickerBuilder.AddAttribute(16, "OnClick", EventCallback.Factory.Create<string>(this, ClickHandler));
                    tickerBuilder.CloseComponent();
                }));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "row pt-3");
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "col");
            builder.OpenComponent<Group>(21);
            // Empty for companies other than Docupace until a ticker entry is clicked.
            builder.AddAttribute(22, "Title", CurrentSubscriptionName);
            builder.AddAttribute(23, "ChildContent", (RenderFragment)BuildSubscriptionContent);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        private void BuildSubscriptionContent(RenderTreeBuilder builder)
        {
            // An empty subscription shows the prompt with the SSO link instead of a grid.
            if (!string.IsNullOrEmpty(CurrentSubscription))
            {
                // Matching is case-insensitive through ToUpper. A company outside the three cases
                // renders nothing inside the group, even with a subscription set.
                switch (Company.ToUpper())
                {
                    case "SCHWAB":
                        builder.OpenComponent<SchwabAlertDetailsGrid>(24);
                        builder.AddAttribute(25, "AlertSubscriptionType", CurrentSubscription);
                        builder.CloseComponent();
                        break;
                    case "DOCUPACE":
                        builder.OpenComponent<DocupaceAlertDetailsGrid>(26);
                        builder.AddAttribute(27, "AlertSubscriptionType", CurrentSubscription);
                        builder.CloseComponent();
                        break;
                    case "PERSHING":
                        builder.OpenComponent<PershingAlertDetailsGrid>(28);
                        builder.AddAttribute(29, "AlertSubscriptionType", CurrentSubscription);
                        builder.CloseComponent();
                        break;
                }
            }
            else
            {
                builder.OpenComponent<MudBlazor.MudStack>(30);
                builder.AddAttribute(31, "Justify", (MudBlazor.Justify?)MudBlazor.Justify.Center);
                builder.AddAttribute(32, "AlignItems", (MudBlazor.AlignItems?)MudBlazor.AlignItems.Center);
                builder.AddAttribute(33, "ChildContent", (RenderFragment)(stackBuilder =>
                {
                    stackBuilder.OpenComponent<MudBlazor.MudText>(34);
                    stackBuilder.AddAttribute(35, "ChildContent", (RenderFragment)(textBuilder =>
                    {
                        textBuilder.AddMarkupContent(36, "\n    Select one of the above alert categories to see more information. Please\n    visit the ");
                        textBuilder.OpenComponent<MudBlazor.MudLink>(37);
                        // The parameterless SsoAuthClickHandler is wrapped as a MouseEventArgs
                        // callback, so the click arguments are ignored.
                        textBuilder.AddAttribute(38, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SsoAuthClickHandler));
                        textBuilder.AddAttribute(39, "Underline", MudBlazor.Underline.Always);
                        textBuilder.AddAttribute(40, "ChildContent", (RenderFragment)(linkBuilder =>
                        {
                            linkBuilder.AddContent(41, "Custodian");
                        }));
                        textBuilder.CloseComponent();
                        textBuilder.AddMarkupContent(42, "\n    to view more alert categories.\n");
                    }));
                    stackBuilder.CloseComponent();
                }));
                builder.CloseComponent();
            }
        }

        protected override async Task OnInitializedAsync()
        {
            // The result is kept in a field, so later SSO clicks do not query the flag again.
            _isNewNetXSsoMethodEnabled = await FeatureFlagService.IsEnabledAsync("GARVOLIN-490-NetX360-SSO-Login");
        }

        /// <summary>
        /// Runs on every parameter set, including navigation between companies on this route, so
        /// all per-company state is recomputed here.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            await Prepare();
        }

        private async Task Prepare()
        {
            // Awaited first so that the partner status cache is read only after the gateway call
            // completes.
            await GarvolinGateway.PartnerStatus();

            // When the company is not in the cache, TickerTitle and SsoAuthUrl keep their earlier
            // values, which are null on first load.
            if (PartnerStatusCache.ContainsKey(Company))
            {
                TickerTitle = PartnerStatusCache[Company].Name + " Top Alerts";
                SsoAuthUrl = PartnerStatusCache[Company].ssoAuthUrl;
            }

            IsVisible = true;

            // For example, a Company of "docupace" gives CurrentSubscription "All", a
            // DocupaceAlertDetailsGrid under the All pretty name, and no ticker.
            if (Company.ToUpper()=="DOCUPACE")
            {
                CurrentSubscription = "All";
                CurrentSubscriptionName = DocupaceAlertSubscription.All.PrettyName;
                ShowTopAlerts = false;
            }
            else
            {
                // Resetting on each parameter set discards a subscription picked for the previous
                // company, so the prompt shows again.
                CurrentSubscription = "";
                CurrentSubscriptionName = "";
                ShowTopAlerts = true;
            }

            StateHasChanged();
        }

        /// <summary>
        /// Stores the subscription key from the ticker and derives the group title with
        /// ToSplitCamelCaseString. No StateHasChanged is needed because the EventCallback
        /// re-renders this component.
        /// </summary>
        private void ClickHandler(string subscriptionClicked)
        {
            CurrentSubscription = subscriptionClicked;
            CurrentSubscriptionName = CurrentSubscription.ToSplitCamelCaseString();
        }

        /// <summary>
        /// Pershing takes its own login path. Schwab and Docupace submit the captured form with the
        /// basic method, and an unrecognised company does nothing.
        /// </summary>
        private async Task SsoAuthClickHandler()
        {
            var ssoType = GetSsoType();

            if (ssoType == BIFSSSOType.Pershing)
            {
                await DoPershingSsoLogin();
            }
            else if (ssoType != null)
            {
                await SsoService.SubmitFormBasicAsync(ssoType.Value, _formElementReference);
            }
        }

        /// <summary>
        /// Case-insensitive mapping of Company to an SSO type; null means no login is offered.
        /// </summary>
        private BIFSSSOType? GetSsoType()
        {
            switch (Company.ToUpper())
            {
                case "PERSHING":
                    return BIFSSSOType.Pershing;
                case "SCHWAB":
                    return BIFSSSOType.Schwab;
                case "DOCUPACE":
                    return BIFSSSOType.Docupace;
                default:
                    return null;
            }
        }

        /// <summary>
        /// The feature flag picks the submit method. The frame path gets a new GUID string on every
        /// click, and both paths pass the BROKERSFIN product code.
        /// </summary>
        private async Task DoPershingSsoLogin()
        {
            if (_isNewNetXSsoMethodEnabled)
            {
                await SsoService.SubmitFormBasicAsync(BIFSSSOType.Pershing, _formElementReference, productCode: BrokersFinProductCode);
            }
            else
            {
                await SsoService.SubmitFormFrameAsync(BIFSSSOType.Pershing, _formElementReference, Guid.NewGuid().ToString(), productCode: BrokersFinProductCode);
            }
        }

    }
}
