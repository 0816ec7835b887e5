/*
 * Renders the training materials banner for authorized users. On initialization it reads a client
 * configuration setting and a feature flag, then chooses the heading text from them. The render
 * tree is built by hand and holds two layouts, each inside a MudHidden, so one layout shows on
 * small-and-up screens and the other on extra-small ones. Both layouts may add a "Launch Training"
 * button, which opens a new browser tab through JavaScript interop.
 */
using SolsaTec.Client.Authorization;
using SolsaTec.Data;
using SolsaTec.Shared;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.FeatureManagement;
using BIPermissions.Models;
using Microsoft.JSInterop;
using MudBlazor;
using System.Linq;
using System.Threading.Tasks;

namespace SolsaTec.Client.Pages.Training;

[Authorize]
public class Banner : ComponentBase
{
    [Inject]
    private IJSRuntime JsRuntime { get; set; }

    [Inject]
    private IAuthorizationHelper AuthHelper { get; set; }

    [Inject]
    private IClientConfigurationService Configuration { get; set; }
    
    [Inject]
    private IHttpFeatureFlagService FeatureFlagService { get; set; }

    [Inject]
    private IFeatureManager FeatureManager { get; set; }

    private bool _allowedInternalSso;
    private string _samlResponse;
    private string _headingText; 
    private string _logoLink;
    private bool _ssoEnabled;
    private bool _allowed;

    protected override async Task OnInitializedAsync()
    {
        _allowed = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.CoachingCenterAccess);

        // SSO counts as enabled only when the first Trainings setting exists and its value is
        // exactly the lowercase string "true". A missing setting yields null through ?. and leaves
        // the flag false, and a value such as "True" does not match because the string comparison
        // is ordinal.
        if (Configuration.ClientConfiguration.ClientConfigurationSettings.FirstOrDefault(s => s.Type == ClientConfigurationSettingTypes.Trainings)?.Value == "true")
        {
            _ssoEnabled = true;
        }

        _allowedInternalSso = await FeatureManager.IsEnabledAsync("TrainingMaterialsPhase2Internal");

       _logoLink = "https://assets.example/sites/Accelerate_Mark.png";
       // This call must come after both flags are set, because SetHeadingText reads them.
       // BuildRenderTree then shows whatever text it stored.
       SetHeadingText();
    }

    private void SetHeadingText()
    {
        // With the internal flag and SSO both on, the launch prompt appears only for internal
        // clients. Otherwise the prompt depends on SSO alone. For example, flag on, SSO on and an
        // external client gives the short text.
        if (_allowedInternalSso && _ssoEnabled)
            _headingText = Configuration.ClientConfiguration.IsInternal() == true
                ? "Specifically designed to help you build your business. Click “Launch Training” below to get started."
                : "Specifically designed to help you build your business.";
        else
            _headingText = _ssoEnabled ? "Specifically designed to help you build your business. Click “Launch Training” below to get started."
                : "Specifically designed to help you build your business.";
    }

    /// <summary>
    /// Calls the browser's window.open with a relative path and the "_blank" target, so the
    /// training opens in a new tab.
    /// </summary>
    private async void LaunchDocebo()
    {
        await JsRuntime.InvokeVoidAsync("open", "/docebo", "_blank");
    }

    /// <summary>
    /// True only when the feature flag, the internal client check and the SSO setting all hold.
    /// </summary>
    private bool ShowInternalLaunch =>
        _allowedInternalSso && Configuration.ClientConfiguration.IsInternal() && _ssoEnabled;

    /// <summary>
    /// Each sequence number is a fixed literal, so the renderer's diff can match frames from one
    /// render to the next. The heading div is closed before the hr, so the rule sits between the
    /// heading and the banner.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddMarkupContent(1, "<h4 class=\"banner-header\">Training Materials</h4>");
        builder.OpenElement(2, "h6");
        builder.AddContent(3, _headingText);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(4, "<hr>");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "outer-banner");
        builder.OpenComponent<MudBreakpointProvider>(7);
        // The child fragment gets its own builder, so sequence numbers restart at 0 inside it.
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(provider =>
        {
            provider.OpenComponent<MudHidden>(0);
            // With Invert set, MudHidden shows its content only within the breakpoint. SmAndUp
            // shows the wide layout and Xs shows the narrow one, so only one of them is visible at
            // a given width.
            provider.AddAttribute(1, "Breakpoint", Breakpoint.SmAndUp);
            provider.AddAttribute(2, "Invert", true);
            provider.AddAttribute(3, "ChildContent", (RenderFragment)RenderWideLayout);
            provider.CloseComponent();
            provider.OpenComponent<MudHidden>(4);
            provider.AddAttribute(5, "Breakpoint", Breakpoint.Xs);
            provider.AddAttribute(6, "Invert", true);
            provider.AddAttribute(7, "ChildContent", (RenderFragment)RenderNarrowLayout);
            provider.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void RenderWideLayout(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudGrid>(0);
        builder.AddAttribute(1, "Class", "justify-center");
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(grid =>
        {
            grid.OpenElement(0, "div");
            grid.AddAttribute(1, "class", "banner");
            RenderItem(grid, 2, "md", 8, content =>
            {
                RenderLogo(content, 0);
                RenderBannerText(content, 1);
            });
            // The two conditions cannot both be true, and neither holds when SSO is off, so at
            // most one button renders. Their distinct sequence numbers keep the two branches as
            // separate frames when the state changes.
            if (_ssoEnabled && !ShowInternalLaunch)
            {
                RenderItem(grid, 3, "md", 4, content => RenderLaunchButton(content, 0));
            }
            if (ShowInternalLaunch)
            {
                RenderItem(grid, 4, "md", 4, content => RenderLaunchButton(content, 0));
            }
            grid.CloseElement();
        }));
        builder.CloseComponent();
    }

    private void RenderNarrowLayout(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudGrid>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(grid =>
        {
            grid.OpenElement(0, "div");
            grid.AddAttribute(1, "class", "banner");
            // Every item spans all 12 columns, so the logo, text and button stack vertically.
            RenderItem(grid, 2, "sm", 12, content => RenderLogo(content, 0));
            RenderItem(grid, 3, "sm", 12, content => RenderBannerText(content, 0));
            if (_ssoEnabled && !ShowInternalLaunch)
            {
                RenderItem(grid, 4, "sm", 12, content => RenderLaunchButton(content, 0));
            }
            if (ShowInternalLaunch)
            {
                RenderItem(grid, 5, "sm", 12, content => RenderLaunchButton(content, 0));
            }
            grid.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The region lets each caller pass a single sequence number while the frames inside start
    /// again from 0. The sizeName argument is the MudItem parameter name, so "md" with 8 takes
    /// eight of twelve columns at medium width and up.
    /// </summary>
    private static void RenderItem(RenderTreeBuilder builder, int sequence, string sizeName, int size, RenderFragment content)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudItem>(0);
        builder.AddAttribute(1, sizeName, size);
        builder.AddAttribute(2, "ChildContent", content);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private void RenderLogo(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "logo");
        builder.OpenElement(2, "img");
        // The source comes from _logoLink, which OnInitializedAsync sets before the first render.
        builder.AddAttribute(3, "src", _logoLink);
        builder.AddAttribute(4, "class", "accelerate");
        builder.AddAttribute(5, "alt", "Accelerate Logo");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    private static void RenderBannerText(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);
        builder.AddMarkupContent(0, "<div class=\"BannerText\"><h2>Accelerate</h2>\n<h6>Welcome to our premiere fixed annuity (MYGA and FIA), life insurance, and Business Development training.</h6></div>");
        builder.CloseRegion();
    }

    private void RenderLaunchButton(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "mudButtonDiv");
        builder.OpenElement(2, "button");
        builder.AddAttribute(3, "class", "SSOMudButton");
        // The callback is created with this component as receiver, so Blazor routes the click back
        // to LaunchDocebo.
        builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, LaunchDocebo));
        builder.AddContent(5, "Launch Training");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }
}
