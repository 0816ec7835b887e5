/*
 * Renders one navigation entry whose behaviour depends on whether the current user holds an
 * account for the given SSO type. OnInitializedAsync loads the user and sets the nullable
 * _userHasSso; until it is set, nothing is drawn. With an account, clicking the entry runs
 * LoginToSso, which hands a captured empty div plus Request and TaskId to the SSO service's form
 * submission. Without one, the entry is a plain link to FallbackUrl. In both cases, a non-null
 * Icon switches the entry from the nested link style to the top-level menu-item style.
 */
using System;
using System.Threading.Tasks;
using SolsaTec.Client.Services;
using SolsaTec.Client.Shared.User;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using BIFSSSOType = SolsaTec.Shared.BIFSSSOType;

namespace SolsaTec.Client.Shared.Navigation.FinancialServices
{
    /// <summary>
    /// Navigation Menu item that signs in through SSO, or links to a fallback URL when the user has no SSO account
    /// </summary>
    [Authorize]
    public class NavMenuSsoLink : ComponentBase
    {
        [EditorRequired, Parameter] public string LinkText { get; set; }
        [EditorRequired, Parameter] public BIFSSSOType SsoType { get; set; }
        [Parameter] public string Icon { get; set; }
        [Parameter] public string FallbackUrl { get; set; }
        [Parameter] public string Request { get; set; }
        [Parameter] public string TaskId { get; set; }
        
        [Inject] private IUserProvider UserProvider { get; set; }
        [Inject] private IJSRuntime JsRuntime { get; set; }
        [Inject] private IGarvolinSsoService SsoService { get; set; }
        
        private ElementReference _formElementReference;
        /// <summary>
        /// Has three states: null while the user loads, then true or false. The null state keeps
        /// the entry from briefly rendering as the fallback link before the account check is known.
        /// </summary>
        private bool? _userHasSso;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!_userHasSso.HasValue)
            {
                return;
            }

            if (_userHasSso.Value)
            {
                if (Icon != null)
                {
                    builder.OpenComponent<ExternalNavLinkMenuItem>(0);
                    builder.AddAttribute(1, "LinkText", LinkText);
                    builder.AddAttribute(2, "Icon", Icon);
                    builder.AddAttribute(3, "OnClickHandler", EventCallback.Factory.Create(this, LoginToSso));
                    builder.CloseComponent();
                }
                else
                {
                    builder.OpenComponent<ExternalNavLink>(4);
                    builder.AddAttribute(5, "LinkText", LinkText);
                    builder.AddAttribute(6, "OnClickHandler", EventCallback.Factory.Create(this, LoginToSso));
                    builder.CloseComponent();
                }

                // This empty div is the element handed to the SSO service on click. It renders in
                // the same pass as the link, so its reference is captured before any click can
                // reach LoginToSso.
                builder.OpenElement(7, "div");
                builder.AddElementReferenceCapture(8, reference => _formElementReference = reference);
                builder.CloseElement();
            }
            else if (Icon != null)
            {
                builder.OpenComponent<ExternalNavLinkMenuItem>(9);
                builder.AddAttribute(10, "LinkText", LinkText);
                builder.AddAttribute(11, "Icon", Icon);
                builder.AddAttribute(12, "LinkUrl", FallbackUrl);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<ExternalNavLink>(13);
                builder.AddAttribute(14, "LinkText", LinkText);
                builder.AddAttribute(15, "LinkUrl", FallbackUrl);
                builder.CloseComponent();
            }
        }

        protected override async Task OnInitializedAsync()
        {
            var user = await UserProvider.GetCurrentUser();
            
            // Enum.GetName turns the enum value into its member name. For example, an SsoType
            // whose member is named X is looked up as the string "X".
            _userHasSso = user.SsoAccounts.ContainsSsoUser(Enum.GetName(typeof(BIFSSSOType), SsoType));
        }
        
        private async Task LoginToSso()
        {
            // The last argument is always null. Request and TaskId arrive as null when the parent
            // does not set them.
            await SsoService.SubmitFormBasicAsync(SsoType, _formElementReference, Request, TaskId, null);
        }
    }
}
