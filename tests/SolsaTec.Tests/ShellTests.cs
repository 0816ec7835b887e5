/*
 * Checks the application shell rendered at the root and on a few fixed pages: the navigation menu,
 * sidebar toggle, footer notice, sign-out link, sales-tool launch, token page, support center and
 * not-found route. Each class picks server settings through PageTest's constructor, such as a
 * tenant, a removed permission or an SSO account type, and SignedOutTests skips the login.
 * Outcomes outside the markup, such as a tool opened, a report shown or a form posted, are read
 * from bUnit's recorded JSInterop calls with VerifyInvoke.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using SolsaTec.Client.Shared.Navigation;

namespace SolsaTec.Tests;

/// <summary>
/// Uses the server's default settings and a signed-in session.
/// </summary>
public class ShellTests : PageTest
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(15);

    [Fact]
    public void Dashboard_shows_menu_alert_and_the_report_the_permission_picks()
    {
        var app = Open("/");
        app.WaitForAssertion(() =>
        {
            Assert.Contains("Commission statements for this month", app.Markup);
            // Report 43, "Wholesaler Income Statement", for a LansatorIncomeStatementReportConsumer.
            Assert.Equal("43f1eaf1-04a4-5851-a177-0f70e91e26f0", JSInterop.VerifyInvoke("PowerBIFunctions.showReport").Arguments[1]?.ToString());
        }, Wait);
        // The Marketing entry is present with the default permissions; ShellWithoutMarketingTests
        // checks that it goes away without its permission.
        Assert.Contains("Marketing", app.Find(".nav-menu").TextContent);
    }

    [Fact]
    public void Side_menu_toggles_and_the_footer_opens_the_privacy_notice()
    {
        var app = Open("/");
        app.WaitForAssertion(() => Assert.Contains("Dashboard", app.Find(".nav-menu").TextContent), Wait);
        // The sidebar starts without the collapse class, and the toggler adds it.
        Assert.DoesNotContain("collapse", app.Find(".sidebar").ClassName);
        app.Find(".navbar-toggler").Click();
        app.WaitForAssertion(() => Assert.Contains("collapse", app.Find(".sidebar").ClassName), Wait);

        Assert.DoesNotContain("Personal Privacy Disclosure", app.Markup);
        // Single fails when the footer holds none, or several, bold elements starting with that
        // text.
        app.FindAll("footer b").Single(b => b.TextContent.StartsWith("Important Information")).Click();
        app.WaitForAssertion(() => Assert.Contains("Personal Privacy Disclosure", app.Markup), Wait);
    }

    [Fact]
    public void Sign_out_goes_to_the_logout_address_of_the_session()
    {
        var app = Open("/");
        // Clicking the signed-in user's name opens the user menu, whose Sign Out link must point
        // at the logout address carrying the session id.
        app.WaitForAssertion(() => Assert.Contains(app.FindAll("a"), a => a.TextContent == "Dana"), Wait);
        app.FindAll("a").First(a => a.TextContent == "Dana").Click();
        app.WaitForAssertion(() => Assert.StartsWith("/bff/logout?sid=", app.FindAll("a").First(a => a.TextContent == "Sign Out").GetAttribute("href")), Wait);
    }

    [Fact]
    public void Sales_tool_asks_the_server_for_a_token_and_a_refused_token_shows_the_error()
    {
        var app = Open("/");
        app.WaitForAssertion(() => Assert.Contains("Sales Tools", app.Find(".nav-menu").TextContent), Wait);
        // Opens the Sales Tools menu, then the Life group, then the quote tool; each click retries
        // until the menu has rendered that level.
        var menu = app.FindComponent<SalesToolsMenu>();
        menu.Find("a.nav-link").Click();
        menu.WaitForAssertion(() => menu.FindAll(".nav-link").First(l => l.TextContent.Trim() == "Life").Click(), Wait);
        menu.WaitForAssertion(() => menu.FindAll("a").First(a => a.TextContent.Contains("LifePipe Quote")).Click(), Wait);
        // The third argument of openTool is the token the server issued for the tool, and it must
        // not be empty.
        app.WaitForAssertion(() => Assert.False(string.IsNullOrEmpty(JSInterop.VerifyInvoke("iPipelineFunctions.openTool").Arguments[2]?.ToString())), Wait);

        // Changes the running server's own configuration, not the client's: each named
        // permission's entry in User:Permissions is set to None, so the next token request is
        // refused.
        var config = Server.Services.GetRequiredService<Microsoft.Extensions.Configuration.IConfiguration>();
        foreach (var permission in new[] { "BBIGo", "BBLifePipeQuote", "BBIPipelineNeedsAnalysis", "BBIPipelineProductList", "BBIPipelineForms" })
            config[WithoutPermission(permission).Item1] = "None";
        // The client still shows the link; clicking it asks the server again, and the refusal
        // appears as an error toast.
        menu.FindAll("a").First(a => a.TextContent.Contains("LifePipe Quote")).Click();
        app.WaitForAssertion(() => Assert.Contains("Error", app.Find(".blazored-toast-container").TextContent), Wait);
    }

    [Fact]
    public void Dev_token_page_shows_the_token_and_copies_it()
    {
        var app = Open("/dev/token");
        app.WaitForAssertion(() => Assert.Contains("Debug Claims", app.Markup), Wait);
        app.WaitForAssertion(() => app.FindAll("button").First(b => b.TextContent.Contains("Copy")).Click(), Wait);
        // The copy button passes the shown token to the clipboard call as its first argument.
        app.WaitForAssertion(() => Assert.False(string.IsNullOrEmpty(JSInterop.VerifyInvoke("clipboardCopy.copyText").Arguments[0]?.ToString())), Wait);
    }

    [Fact]
    public void Support_center_lists_the_user_management_guide_for_a_user_manager()
    {
        var app = Open("/information/support-center");
        app.WaitForAssertion(() => Assert.Contains("User Management Guide", app.Markup), Wait);
    }

    [Fact]
    public void Unknown_address_shows_the_not_found_text()
    {
        var app = Open("/no/such/page");
        app.WaitForAssertion(() => Assert.Contains("Sorry, there's nothing at this address.", app.Markup), Wait);
    }
}

/// <summary>
/// Sets the marketing menu permission's entry to None on the server.
/// </summary>
public class ShellWithoutMarketingTests() : PageTest(WithoutPermission("ViewMarketingMenu"))
{
    [Fact]
    public void A_permission_taken_away_takes_its_menu_away()
    {
        var app = Open("/");
        app.WaitForAssertion(() => Assert.Contains("Dashboard", app.Find(".nav-menu").TextContent), TimeSpan.FromSeconds(15));
        Assert.DoesNotContain("Marketing", app.Find(".nav-menu").TextContent);
    }
}

public class SignedOutTests : PageTest
{
    /// <summary>
    /// A constant override, so it already holds when PageTest's constructor reads it before this
    /// class's own initialization runs; with false, Register sends no login request and the browser
    /// holds no session.
    /// </summary>
    protected override bool SignIn => false;

    [Fact]
    public void A_signed_out_user_is_sent_to_the_bff_login()
    {
        var app = Open("/information/terms-of-use");
        var navigation = Services.GetRequiredService<NavigationManager>();
        // The returnUrl is the requested path, URL-encoded.
        app.WaitForAssertion(() => Assert.Contains("/bff/login?returnUrl=%2Finformation%2Fterms-of-use", navigation.Uri), TimeSpan.FromSeconds(15));
    }
}

/// <summary>
/// The garvolin tenant turns on the garvolin-only service registrations and menu entries.
/// </summary>
public class GarvolinShellTests() : PageTest(("Tenant", "garvolin"))
{
    [Fact]
    public void Market_countdown_counts_and_an_sso_menu_entry_posts_the_partner_form()
    {
        var app = Open("/");
        app.WaitForAssertion(() => Assert.Contains("Countdown to Market", app.Find(".nav-menu").TextContent), TimeSpan.FromSeconds(15));
        app.WaitForAssertion(() => Assert.Contains(app.FindAll("a"), a => a.TextContent.Contains("Commissions")), TimeSpan.FromSeconds(15));

        app.FindAll("a").First(a => a.TextContent.Contains("Commissions")).Click();
        // With the partner account configured, the entry posts a form through interop, and the
        // form's second argument is the target address.
        app.WaitForAssertion(() => Assert.Contains("/sso-landing/", JSInterop.VerifyInvoke("garvolinSso.submitForm").Arguments[1]?.ToString()), TimeSpan.FromSeconds(15));
    }
}

/// <summary>
/// Sets the first SSO account's type to NONE, so the entry is rendered as a plain link instead of a
/// posted form.
/// </summary>
public class GarvolinWithoutGentechTests() : PageTest(("Tenant", "garvolin"), ("User:SsoAccounts:0:SsoType", "NONE"))
{
    [Fact]
    public void Without_the_partner_account_the_sso_menu_entry_is_a_plain_link()
    {
        var app = Open("/");
        app.WaitForAssertion(() => Assert.Contains(app.FindAll("a"), a => a.TextContent.Contains("Commissions")), TimeSpan.FromSeconds(15));
        Assert.StartsWith("http://sites.localhost/sso-landing/", app.FindAll("a").First(a => a.TextContent.Contains("Commissions")).GetAttribute("href"));
    }
}

public class DemoShellTests() : PageTest(("Tenant", "demo"))
{
    [Fact]
    public void On_a_demo_site_a_sales_tool_opens_its_demo_screenshot()
    {
        var app = Open("/");
        app.WaitForAssertion(() => Assert.Contains("Sales Tools", app.Find(".nav-menu").TextContent), TimeSpan.FromSeconds(15));
        var menu = app.FindComponent<SalesToolsMenu>();
        menu.Find("a.nav-link").Click();
        menu.WaitForAssertion(() => menu.FindAll(".nav-link").First(l => l.TextContent.Trim() == "Life").Click(), TimeSpan.FromSeconds(15));
        menu.WaitForAssertion(() => menu.FindAll("a").First(a => a.TextContent.Contains("LifePipe Quote")).Click(), TimeSpan.FromSeconds(15));
        // On the demo tenant the tool opens a screenshot through the open call, whose first
        // argument must end in .png, and the token-based tool is never started.
        app.WaitForAssertion(() => Assert.EndsWith(".png", JSInterop.VerifyInvoke("open").Arguments[0]?.ToString()), TimeSpan.FromSeconds(15));
        JSInterop.VerifyNotInvoke("iPipelineFunctions.openTool");
    }
}
