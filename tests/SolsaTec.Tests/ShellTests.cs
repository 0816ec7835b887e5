using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace SolsaTec.Tests;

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
        Assert.Contains("Marketing", app.Find(".nav-menu").TextContent);
    }

    [Fact]
    public void Unknown_address_shows_the_not_found_text()
    {
        var app = Open("/no/such/page");
        app.WaitForAssertion(() => Assert.Contains("Sorry, there's nothing at this address.", app.Markup), Wait);
    }
}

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
    protected override bool SignIn => false;

    [Fact]
    public void A_signed_out_user_is_sent_to_the_bff_login()
    {
        var app = Open("/information/terms-of-use");
        var navigation = Services.GetRequiredService<NavigationManager>();
        app.WaitForAssertion(() => Assert.Contains("/bff/login?returnUrl=%2Finformation%2Fterms-of-use", navigation.Uri), TimeSpan.FromSeconds(15));
    }
}
