/*
 * A signed-in test page at /test for a Schwab enrollment. One button fetches a SchwabEnrollmentDTO
 * from ISchwabService and shows its user id and its raw and encoded source data and signatures in
 * left-side tabs. The other button fetches the same DTO and passes its URL, encoded data and
 * encoded signature, with the window size, to the JavaScript function
 * SchwabApiFunctions.OpenWindow. A modal TelerikWindow of the same pixel size shows
 * _enrollmentHtml as markup while _enrollmentHandlerVisible is true. Both handlers replace
 * schwabEnrollmentDto and then re-render.
 */
using BrokersFinancialApiGateway.DTO;
using SolsaTec.Client.Services.Interfaces;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace SolsaTec.Client.Pages.AldaLor;

[ Authorize ]
[ Route( "/test" ) ]
public partial class Test : ComponentBase
{
	/// <summary>
	/// Set by the component reference capture each time the tab strip renders.
	/// </summary>
	private TelerikTabStrip? _tabStrip;

	/// <summary>
	/// Bound two-way to the window's Visible, and in this file only the window's VisibleChanged
	/// callback writes it.
	/// </summary>
	bool   _enrollmentHandlerVisible = false;
	/// <summary>
	/// The window renders this as raw markup, not as HTML-encoded text.
	/// </summary>
	string _enrollmentHtml           = string.Empty;
	
	/// <summary>
	/// Built from _windowWidth and _windowHeight in OnInitializedAsync before the first render, so
	/// 630 becomes "630px".
	/// </summary>
	string _windowWidthPx;
	string _windowHeightPx;

	/// <summary>
	/// Bound two-way to the tab strip, so the selected tab is kept when a new DTO arrives and the
	/// page re-renders.
	/// </summary>
	private int ActiveTabIndex { get; set; }

	protected override void BuildRenderTree( RenderTreeBuilder __builder )
	{
		// Sequence numbers are fixed literals that the renderer uses to match frames between
		// renders, so keep each one unique and unchanged when editing.
		__builder.OpenComponent<AuthorizeView>( 0 );
		__builder.AddAttribute( 1, "Authorized", (RenderFragment<AuthenticationState>)( context => page =>
		{
			page.OpenElement( 2, "div" );
			page.AddAttribute( 3, "class", "container-fluid" );

			page.OpenElement( 4, "div" );
			page.AddAttribute( 5, "class", "row m-2" );
			page.OpenElement( 6, "div" );
			page.AddAttribute( 7, "class", "col" );

			page.OpenComponent<TelerikButton>( 8 );
			page.AddAttribute( 9, "ThemeColor", "primary" );
			page.AddAttribute( 10, "OnClick", EventCallback.Factory.Create<MouseEventArgs>( this, SchwabShowEnrollmentHtmlHandler ) );
			page.AddAttribute( 11, "ChildContent", (RenderFragment)( text => text.AddContent( 12, "Show Schwab Enrollment Data" ) ) );
			page.CloseComponent();

			page.AddMarkupContent( 13, "<br>\n                    " );

			page.OpenComponent<TelerikButton>( 14 );
			page.AddAttribute( 15, "ThemeColor", "primary" );
			page.AddAttribute( 16, "OnClick", EventCallback.Factory.Create<MouseEventArgs>( this, SchwabJsPostEnrollmentHandler ) );
			page.AddAttribute( 17, "ChildContent", (RenderFragment)( text => text.AddContent( 18, "Enroll Now" ) ) );
			page.CloseComponent();

			page.AddMarkupContent( 19, "<br>" );
			page.CloseElement();
			page.CloseElement();

			// Starts non-null because the field is initialized with new(), so the tabs show empty
			// values before any fetch, and a null result from the service hides them.
			if ( schwabEnrollmentDto != null )
			{
				page.OpenElement( 20, "div" );
				page.AddAttribute( 21, "class", "row" );
				page.OpenElement( 22, "div" );
				page.AddAttribute( 23, "class", "col" );

				page.OpenComponent<TelerikTabStrip>( 24 );
				page.AddAttribute( 25, "TabPosition", TabPosition.Left );
				page.AddAttribute( 26, "ActiveTabIndex", ActiveTabIndex );
				page.AddAttribute( 27, "ActiveTabIndexChanged", EventCallback.Factory.Create<int>( this, value => ActiveTabIndex = value ) );
				page.AddAttribute( 28, "ChildContent", (RenderFragment)( tabs =>
				{
					tabs.OpenComponent<TabStripTab>( 29 );
					tabs.AddAttribute( 30, "Title", "UserId" );
					tabs.AddAttribute( 31, "ChildContent", (RenderFragment)( tab =>
					{
						tab.OpenElement( 32, "pre" );
						tab.AddContent( 33, schwabEnrollmentDto.UserId );
						tab.CloseElement();
					} ) );
					tabs.CloseComponent();

					tabs.AddMarkupContent( 34, "\n                            " );
					tabs.OpenComponent<TabStripTab>( 35 );
					tabs.AddAttribute( 36, "Title", "SourceDataRaw" );
					tabs.AddAttribute( 37, "ChildContent", (RenderFragment)( tab =>
					{
						tab.OpenElement( 38, "pre" );
						tab.AddContent( 39, schwabEnrollmentDto.SourceDataRaw );
						tab.CloseElement();
					} ) );
					tabs.CloseComponent();

					tabs.AddMarkupContent( 40, "\n                            " );
					tabs.OpenComponent<TabStripTab>( 41 );
					tabs.AddAttribute( 42, "Title", "SourceDataEncoded" );
					tabs.AddAttribute( 43, "ChildContent", (RenderFragment)( tab =>
					{
						tab.OpenElement( 44, "pre" );
						tab.AddContent( 45, schwabEnrollmentDto.SourceDataEncoded );
						tab.CloseElement();
					} ) );
					tabs.CloseComponent();

					tabs.AddMarkupContent( 46, "\n                            " );
					tabs.OpenComponent<TabStripTab>( 47 );
					tabs.AddAttribute( 48, "Title", "DigitalSignatureRaw" );
					tabs.AddAttribute( 49, "ChildContent", (RenderFragment)( tab =>
					{
						tab.OpenElement( 50, "pre" );
						tab.AddContent( 51, schwabEnrollmentDto.DigitalSignatureRaw );
						tab.CloseElement();
					} ) );
					tabs.CloseComponent();

					tabs.AddMarkupContent( 52, "\n                            " );
					tabs.OpenComponent<TabStripTab>( 53 );
					tabs.AddAttribute( 54, "Title", "DigitalSignatureEncoded" );
					tabs.AddAttribute( 55, "ChildContent", (RenderFragment)( tab =>
					{
						tab.OpenElement( 56, "pre" );
						tab.AddContent( 57, schwabEnrollmentDto.DigitalSignatureEncoded );
						tab.CloseElement();
					} ) );
					tabs.CloseComponent();
				} ) );
				page.AddComponentReferenceCapture( 58, value => _tabStrip = (TelerikTabStrip)value );
				page.CloseComponent();

				page.CloseElement();
				page.CloseElement();
			}

			page.OpenComponent<TelerikWindow>( 59 );
			page.AddAttribute( 60, "Modal", true );
			page.AddAttribute( 61, "Centered", true );
			page.AddAttribute( 62, "Width", _windowWidthPx );
			page.AddAttribute( 63, "Height", _windowHeightPx );
			page.AddAttribute( 64, "Visible", _enrollmentHandlerVisible );
			page.AddAttribute( 65, "VisibleChanged", EventCallback.Factory.Create<bool>( this, value => _enrollmentHandlerVisible = value ) );
			page.AddAttribute( 66, "WindowTitle", (RenderFragment)( title => title.AddMarkupContent( 67, "<b>Enrollment Agreement</b>" ) ) );
			page.AddAttribute( 68, "WindowActions", (RenderFragment)( actions =>
			{
				actions.OpenComponent<WindowAction>( 69 );
				actions.AddAttribute( 70, "Name", "Close" );
				actions.CloseComponent();
			} ) );
			// The cast to MarkupString makes Blazor insert the string as HTML instead of escaping
			// it.
			page.AddAttribute( 71, "WindowContent", (RenderFragment)( content => content.AddContent( 72, (MarkupString)_enrollmentHtml ) ) );
			page.CloseComponent();

			page.CloseElement();
		} ) );
		__builder.AddAttribute( 73, "NotAuthorized", (RenderFragment<AuthenticationState>)( context => page =>
		{
			page.AddMarkupContent( 74, "<p>I'm sorry, I can't display anything until you log in</p>" );
		} ) );
		__builder.CloseComponent();
	}

	protected override async Task OnInitializedAsync()
	{
		// Field initializers have already run, so this gives "630px" and "660px". The method has
		// no await and completes at once, so the first render already has both values.
		_windowWidthPx  = _windowWidth  + "px";
		_windowHeightPx = _windowHeight + "px";
	}

	#region Schwab

	[Inject]
	private IJSRuntime JSRuntime { get; set; }
	
	[Inject]
	ISchwabService _schwabService { get; set; }
	
	private SchwabEnrollmentDTO? schwabEnrollmentDto = new();

	/// <summary>
	/// Used both for the modal window's CSS size and as the numeric width and height passed to
	/// OpenWindow.
	/// </summary>
	private int _windowWidth  = 630;
	private int _windowHeight = 660;

	private async Task SchwabShowEnrollmentHtmlHandler()
	{
		// Replacing the DTO and calling StateHasChanged re-renders the tabs with the fetched
		// values.
		schwabEnrollmentDto = await _schwabService.RetrieveEnrollmentPage();
		StateHasChanged();
	}

	private async Task SchwabJsPostEnrollmentHandler()
	{
		schwabEnrollmentDto = await _schwabService.RetrieveEnrollmentPage();
		// Passes EnrollmentUrl, SourceDataEncoded, DigitalSignatureEncoded and the two pixel sizes
		// as positional arguments, so their order must match the JavaScript function's parameters.
		// The bool it returns is stored in result.
		var result = await JSRuntime.InvokeAsync<bool>("SchwabApiFunctions.OpenWindow",
		                                          schwabEnrollmentDto.EnrollmentUrl,
		                                          schwabEnrollmentDto.SourceDataEncoded,
		                                          schwabEnrollmentDto.DigitalSignatureEncoded,
		                                          _windowWidth,
		                                          _windowHeight
		);
		// Re-renders so the tabs also show the DTO fetched for this post.
		StateHasChanged();
	}

	#endregion
}
