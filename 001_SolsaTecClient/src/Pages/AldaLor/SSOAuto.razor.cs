/*
 * Runs an automatic single sign-on for the SsoType set by the routing pages. Once parameters
 * arrive, it asks IUserProvider whether the user has a username for that type. If so, it passes a
 * rendered div's ElementReference, Context and Id to IGarvolinSsoService. Lifecycle order matters:
 * OnInitializedAsync reads the NetX360 feature flag, OnParametersSet rebuilds the messages, and
 * OnParametersSetAsync starts the login once. Bool fields record progress, and Message and
 * ShowRetryButton derive the heading and the Retry button from them on each render.
 */
using SolsaTec.Client.Services;
using SolsaTec.Client.Shared.User;
using SolsaTec.Shared;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace SolsaTec.Client.Pages.AldaLor;

[ Authorize ]
public partial class SSOAuto : ComponentBase
{
	private string _loggingInMessage = string.Empty;
	private string _loggedInMessage  = string.Empty;
	private string _noUserMessage    = string.Empty;

	private ElementReference _formElementReference;
	/// <summary>
	/// Starts true so the first render shows the logging-in text and loader before LogIn has run,
	/// and LogIn clears it on every exit path.
	/// </summary>
	private bool             _isTriggeringLogin = true;
	/// <summary>
	/// Guards OnParametersSetAsync so later parameter updates don't start another automatic login;
	/// only Retry calls LogIn again.
	/// </summary>
	private bool             _hasTriggeredLogin;
	private bool             _isInitialLoad = true;
	private bool             _hasSsoUser;
	private bool             _hasLoginFailed;

	private bool _isNewNetXSsoMethodEnabled;

	protected override void BuildRenderTree( RenderTreeBuilder __builder )
	{
		__builder.OpenComponent<MudContainer>( 0 );
		__builder.AddAttribute( 1, "MaxWidth", MaxWidth.ExtraLarge );
		__builder.AddAttribute( 2, "Class", "pa-4" );
		__builder.AddAttribute( 3, "ChildContent", (RenderFragment)( container =>
		{
			container.OpenComponent<AuthorizeView>( 4 );
			container.AddAttribute( 5, "Authorized", (RenderFragment<AuthenticationState>)( context => authorized =>
			{
				authorized.OpenComponent<MudStack>( 6 );
				authorized.AddAttribute( 7, "AlignItems", (AlignItems?)AlignItems.Center );
				authorized.AddAttribute( 8, "Spacing", 4 );
				authorized.AddAttribute( 9, "ChildContent", (RenderFragment)( stack =>
				{
					stack.OpenComponent<MudText>( 10 );
					stack.AddAttribute( 11, "Typo", Typo.h4 );
					stack.AddAttribute( 12, "ChildContent", (RenderFragment)( text => text.AddContent( 13, Message ) ) );
					stack.CloseComponent();

					if ( ShowRetryButton )
					{
						stack.OpenComponent<MudButton>( 14 );
						stack.AddAttribute( 15, "Variant", Variant.Filled );
						stack.AddAttribute( 16, "Color", Color.Primary );
						stack.AddAttribute( 17, "OnClick", EventCallback.Factory.Create<MouseEventArgs>( this, LogIn ) );
						stack.AddAttribute( 18, "ChildContent", (RenderFragment)( text => text.AddMarkupContent( 19, "\n                        Retry\n                    " ) ) );
						stack.CloseComponent();
					}

					if ( _isTriggeringLogin )
					{
						stack.OpenElement( 20, "LoaderDots" );
						stack.CloseElement();
					}
				} ) );
				authorized.CloseComponent();

				authorized.AddMarkupContent( 21, "\n            " );
				authorized.OpenElement( 22, "div" );
				// Captures the div whose reference LogIn passes to the SSO service, and it exists
				// only in the Authorized branch.
				authorized.AddElementReferenceCapture( 23, value => _formElementReference = value );
				authorized.CloseElement();
			} ) );
			container.AddAttribute( 24, "NotAuthorized", (RenderFragment<AuthenticationState>)( context => notAuthorized =>
			{
				notAuthorized.OpenComponent<MudStack>( 25 );
				notAuthorized.AddAttribute( 26, "AlignItems", (AlignItems?)AlignItems.Center );
				notAuthorized.AddAttribute( 27, "ChildContent", (RenderFragment)( stack =>
				{
					stack.OpenComponent<MudText>( 28 );
					stack.AddAttribute( 29, "Typo", Typo.h5 );
					stack.AddAttribute( 30, "ChildContent", (RenderFragment)( text => text.AddContent( 31, "I'm sorry, I can't display anything until you log in" ) ) );
					stack.CloseComponent();
				} ) );
				notAuthorized.CloseComponent();
			} ) );
			container.CloseComponent();
		} ) );
		__builder.CloseComponent();
	}

	[Parameter]
	public BIFSSSOType SsoType { get; set; }

	[Parameter]
	public string? Context { get; set; }

	[Parameter]
	public string? Id { get; set; }

	[Inject]
	private IHttpFeatureFlagService FeatureFlagService { get; set; }

	[Inject]
	private IUserProvider UserProvider { get; set; }

	[Inject]
	private IGarvolinSsoService SsoService { get; set; }

	private void SetMessages()
	{
		_loggingInMessage = $"Logging in to {SsoType.GetDisplayName()}";
		_loggedInMessage  = $"Logged in to {SsoType.GetDisplayName()} in new tab";
		_noUserMessage    = $"Cannot locate {SsoType.GetDisplayName()} User Id";
	}

	/// <summary>
	/// The checks run in order: in progress comes first, then failure, then success, which needs a
	/// finished run for a user with an SSO username. Anything else, such as _hasSsoUser false after
	/// a run, falls through to the no-user text.
	/// </summary>
	private string Message => _isTriggeringLogin ? _loggingInMessage : _hasLoginFailed ? $"Could not log in to {SsoType.GetDisplayName()}" : _hasTriggeredLogin && _hasSsoUser ? _loggedInMessage : _noUserMessage;
	/// <summary>
	/// Retry appears once a run has finished, including the no-user case, and since LogIn doesn't
	/// re-query HasSsoUsername, retrying then leaves the result unchanged.
	/// </summary>
	private bool   ShowRetryButton => !_isTriggeringLogin && _hasTriggeredLogin;

	protected override async Task OnInitializedAsync()
	{
		_isNewNetXSsoMethodEnabled = await FeatureFlagService.IsEnabledAsync( "GARVOLIN-490-NetX360-SSO-Login" );
	}

	protected override void OnParametersSet()
	{
		SetMessages();
	}

	protected override async Task OnParametersSetAsync()
	{
		if ( !_hasTriggeredLogin )
		{
			_hasSsoUser = await UserProvider.HasSsoUsername( SsoType );
			await LogIn();
		}
	}

	/// <summary>
	/// Marks the run as triggered first, so Retry shows even with no SSO user; only when a user
	/// exists does it reset the failure flag and submit.
	/// </summary>
	private async Task LogIn()
	{
		_hasTriggeredLogin = true;

		if ( _hasSsoUser )
		{
			_isTriggeringLogin = true;
			_hasLoginFailed    = false;

			try
			{
				// Pershing takes its own path, which depends on the feature flag, and all other
				// types go straight to SubmitFormBasicAsync with Context and Id.
				if ( SsoType == BIFSSSOType.Pershing )
				{
					await DoPershingSsoLogin();
				}
				else
				{
					await SsoService.SubmitFormBasicAsync( SsoType, _formElementReference, Context, Id );
				}

			}
			catch ( Exception e )
			{
				// The exception marks the run failed and is only written to the console, not
				// rethrown, so the page shows the failure text and Retry.
				_hasLoginFailed = true;
				Console.WriteLine( e.Message );
			}
		}

		// Reached on the no-user, success and failure paths alike, so the loader stops after each
		// run.
		_isTriggeringLogin = false;
	}

	private async Task DoPershingSsoLogin()
	{
		const string brokersFinProductCode = "BROKERSFIN";

		// The flag was read in OnInitializedAsync, which finishes before the first
		// OnParametersSetAsync, so it is set by the time LogIn calls this.
		if ( _isNewNetXSsoMethodEnabled )
		{
			await SsoService.SubmitFormBasicAsync( BIFSSSOType.Pershing, _formElementReference, productCode: brokersFinProductCode );
		}
		else
		{
			// This path passes a new GUID string on each call along with the same product code;
			// neither branch passes Context or Id.
			await SsoService.SubmitFormFrameAsync( BIFSSSOType.Pershing, _formElementReference, Guid.NewGuid().ToString(), brokersFinProductCode );
		}
	}
}
