/*
 * A quick-access tile that, when activated, either opens a precomputed override URL in a new
 * browser tab or submits an SSO form through the injected SSO service. On initialization it
 * records whether the user account holds an SSO user for the configured SSO type, and it resolves
 * the override URL once. The click handler sets a loading flag, takes the first matching path
 * (override URL, frame submission or basic submission), then clears the flag.
 */
using SolsaTec.Client.Services;
using SolsaTec.Client.Shared.User;
using SolsaTec.Shared;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
namespace SolsaTec.Client.Shared.AldaLor
{
    [Authorize]
    public partial class QuickAccessItem
    {
        private ElementReference _formElementReference;
        private bool _isSsoEnabled;
        private string _overrideUrl = string.Empty;
        private ElementReference _linkRef;
        private bool _isLoading;

        [Inject] private NavigationManager NavigationManager { get; set; }
        [Inject] private IJSRuntime JsRuntime { get; set; }
        [Inject] private IGarvolinSsoService SsoService { get; set; }
        [Parameter] public BIFSSSOType SsoType { get; set; }
        [Parameter] public string? LoginUrl { get; set; }
        [Parameter] public string ImageUrl { get; set; }
        [Parameter] public UserAccount UserAccount { get; set; }
        [Parameter] public bool AccountRequired { get; set; }
        [Parameter] public string? Tooltip { get; set; }
        [Parameter] public Func<string> RedirectUrlGenerator { get; set; }
        [Parameter] public bool SubmitFrame { get; set; }
        [Parameter] public string ProductCode { get; set; }

        protected override void OnInitialized()
        {
            // The enum member's name is the lookup key, so UserAccount and its SsoAccounts must be
            // set before initialization.
            _isSsoEnabled = UserAccount.SsoAccounts.ContainsSsoUser(SsoType.ToString());

            // The generator runs only here, so a value it would return later is not seen until the
            // component re-initializes.
            if (RedirectUrlGenerator != null)
            {
                _overrideUrl = RedirectUrlGenerator.Invoke();
            }
        }

        private async Task HandleSso()
        {
            _isLoading = true;
            // A non-empty override URL wins outright and no SSO form is submitted.
            if (!string.IsNullOrEmpty(_overrideUrl))
            {
                // Calls the browser's window.open with "_blank", so the URL opens in a new tab.
                await JsRuntime.InvokeVoidAsync("open", _overrideUrl, "_blank");
                _isLoading = false;
                return;
            }

            if (SubmitFrame)
            {
                // A fresh GUID string is generated on every click, so each frame submission
                // carries a distinct identifier.
                await SsoService.SubmitFormFrameAsync(
                    SsoType,
                    _formElementReference,
                    Guid.NewGuid().ToString(),
                    ProductCode
                );
            }
            else
            {
                // The basic path passes null for both middle arguments and supplies only the SSO
                // type, form and product code.
                await SsoService.SubmitFormBasicAsync(SsoType, _formElementReference, null, null, ProductCode);
            }

            _isLoading = false;
        }
    }
}
