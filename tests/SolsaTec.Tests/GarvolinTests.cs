using System.Net.Http.Json;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using SolsaTec.Client;
using SolsaTec.Client.Shared.AldaLor;
using SolsaTec.Shared;

namespace SolsaTec.Tests;

public class GarvolinTests : PageTest
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(15);

    public GarvolinTests() : base(("Tenant", "garvolin")) { }

    private IRenderedComponent<App> OpenAndWait(string path, string text)
    {
        var app = Open(path);
        app.WaitForAssertion(() => Assert.Contains(text, app.Markup), Wait);
        return app;
    }

    // Retried: a page still loading may render the element anew between finding and clicking it.
    private static void Click(IRenderedComponent<App> app, string selector, string text) =>
        app.WaitForAssertion(() => app.FindAll(selector).First(e => e.TextContent.Trim() == text).Click(), Wait);

    /// <summary>
    /// The second argument of the last submitForm call is the endpoint the partner form posts to.
    /// </summary>
    private string FormPostedTo() =>
        JSInterop.Invocations["garvolinSso.submitForm"].Last().Arguments[1]?.ToString();

    [Fact]
    public void Dashboard_shows_ticker_commentary_alert_tiles_quick_access_and_portfolios()
    {
        // Waiting for the ticker text means the dashboard's first load is done; the remaining
        // tiles are still retried together below.
        var app = OpenAndWait("/", "Dow Jones Industrial Average");
        app.WaitForAssertion(() =>
        {
            Assert.Contains("Daily Market Brief", app.Markup);
            Assert.Contains("Enroll Now", app.FindAll(".alerttooltip").First(t => t.TextContent.Contains("Schwab")).TextContent); // not enrolled yet
            Assert.Contains("Day Count", app.FindAll(".alerttooltip").First(t => t.TextContent.Contains("Docupace")).TextContent);
            Assert.Contains("Single Sign On Login to WOVE", app.Markup);
            Assert.Contains("Wealth Solutions Models", app.Markup);
        }, Wait);
    }

    [Fact]
    public async Task Schwab_tile_enrolls_then_asks_a_passcode_and_refuses_a_wrong_one()
    {
        var app = OpenAndWait("/", "Enroll Now");
        app.FindAll(".alerttooltip").First(t => t.TextContent.Contains("Schwab")).Click();
        app.WaitForAssertion(() => JSInterop.VerifyInvoke("SchwabApiFunctions.OpenWindow"), Wait);
        var window = JSInterop.VerifyInvoke("SchwabApiFunctions.OpenWindow").Arguments;
        var enrolled = await Http().PostAsync(window[0]!.ToString(), new FormUrlEncodedContent(new Dictionary<string, string>
            { ["SourceData"] = window[1]!.ToString(), ["DigitalSignature"] = window[2]!.ToString() }));
        Assert.True(enrolled.IsSuccessStatusCode);

        var gateway = Services.GetRequiredService<IGarvolinGateway>();
        // After enrollment, the gateway reports one error code when no passcode is given and
        // another for a wrong passcode; the right one clears the error.
        Assert.Equal("SEC-008", (await gateway.RetrieveUserStatus("SCHWAB")).ErrorCode);
        Assert.Equal("SEC-010", (await gateway.RetrieveUserStatus("SCHWAB", "111111")).ErrorCode);
        Assert.Null((await gateway.RetrieveUserStatus("SCHWAB", "246810")).ErrorCode);
        // bUnit's host environment is Production, so the gateway restricts by date: the 45-day-old alert is left out.
        Assert.Equal(7, (await gateway.RetrieveAlertSummary("SCHWAB")).NumAlerts);
    }

    [Theory]
    [InlineData("/questcesso", "/sso-landing/questce")]
    [InlineData("/pershingsso", "/sso-landing/pershing")]
    [InlineData("/docupacesso/NewBusiness/D-301", "/sso-landing/docupace")]
    public void Sso_page_posts_the_partner_form(string path, string endpoint)
    {
        // The text waited for is the page's fallback link for opening the partner site in a new
        // tab.
        OpenAndWait(path, "in new tab");
        Assert.Equal(endpoint, FormPostedTo());
    }

    [Fact]
    public void Documents_are_listed_by_category_and_open_or_download_through_a_token()
    {
        var app = OpenAndWait("/retirementally/portfolios/core-series", "Core Series Model Allocations");
        Click(app, "button", "View");
        // View opens a token URL under /retrievedocument/ in a new window.
        app.WaitForAssertion(() => Assert.Contains("/retrievedocument/", JSInterop.VerifyInvoke("open").Arguments[0]!.ToString()), Wait);
        Click(app, "button", "Download");
        app.WaitForAssertion(() => Assert.Equal("CoreSeriesFactSheet.pdf", JSInterop.VerifyInvoke("DocumentFunctions.DownloadFile").Arguments[2]), Wait);
        // Fetching that same URL must return a PDF, whose content starts with the %PDF header.
        var pdf = Http().GetStringAsync(JSInterop.VerifyInvoke("open").Arguments[0]!.ToString()).Result;
        Assert.StartsWith("%PDF", pdf);

        app = OpenAndWait("/documents", "Transfer of Assets Form");
        Assert.Contains("Weekly Market Recap", app.Find(".gentech-document-category-filter").TextContent); // subcategories open
        app.WaitForAssertion(() => // clicked again while a late render still shows every document
        {
            // Clicks the category leaf only while the list is still unfiltered, so a retry after
            // the filter has applied does not click again.
            if (app.Find(".col-sm-8").TextContent.Contains("Transfer of Assets Form")) app.FindAll(".k-treeview-leaf").First(l => l.TextContent == "Economic Commentary").Click();
            Assert.Contains("Weekly Market Recap", app.Find(".col-sm-8").TextContent);
            Assert.DoesNotContain("Transfer of Assets Form", app.Find(".col-sm-8").TextContent);
        }, Wait);
    }

    [Fact]
    public void Portfolio_builder_opens_an_account_and_a_request_creates_a_ticket_once_details_are_given()
    {
        var app = OpenAndWait("/RetirementAlly/PortfolioBuilder", "Income Planning Illustration");
        Click(app, "button", "Service Request");
        // the popup reloads on every parameter set; the client list is the last thing it loads
        app.WaitForAssertion(() => Assert.Contains("Samuel Lee", app.Find("#Client").InnerHtml), Wait);
        Click(app, "button", "Create Request");
        // Submitting without details is refused before any ticket is created.
        app.WaitForAssertion(() => Assert.Contains("Request details are required.", app.Markup), Wait);
        app.Find("#detailsTextArea").Input("Rebalance the Lee accounts.");
        app.Find("#Client").Change("2"); // Samuel Lee
        Click(app, "button", "Create Request");
        app.WaitForAssertion(() => Assert.Contains("Service Request 40213 Successfully Added.", app.Markup), Wait);
        Click(app, "button", "Open New Account");
        app.WaitForAssertion(() => Assert.Equal("/sso-landing/docupace", FormPostedTo()), Wait);

        app = OpenAndWait("/bifsworkflow", "40213");
        Assert.Contains("General Service Request", app.Markup);
    }

    [Fact]
    public void Alert_details_show_the_ticker_and_the_grid_of_the_clicked_subscription()
    {
        var app = OpenAndWait("/alertdetails/PERSHING", "Upcoming NSF Payment");
        Click(app, "a", "Custodian");
        app.WaitForAssertion(() => Assert.Equal("/sso-landing/pershing", FormPostedTo()), Wait);
        // Clicking a subscription card filters the grid to that subscription, so a row belonging
        // to another subscription disappears.
        app.FindAll("div.card-body").First(c => c.TextContent.StartsWith("Money In")).Click();
        app.WaitForAssertion(() => Assert.Contains("Wire of $20,000.00 received", app.Markup), Wait);
        Assert.DoesNotContain("Distribution of $1,200.00 sent", app.Markup);

        // The same page serves every partner, chosen by the last part of the route.
        OpenAndWait("/alertdetails/DOCUPACE", "Concierge submission ready for review");
    }
}

/// <summary>
/// Sets the single sign-on type of the account at index 7 to NONE, so the user has no partner id.
/// </summary>
public class GarvolinWithoutAccountTests() : PageTest(("Tenant", "garvolin"), ("User:SsoAccounts:7:SsoType", "NONE"))
{
    [Fact]
    public void Sso_page_says_it_cannot_find_the_user_id()
    {
        var app = Open("/questcesso");
        app.WaitForAssertion(() => Assert.Contains("Cannot locate Quest CE User Id", app.Markup), TimeSpan.FromSeconds(15));
        // Without an id, the page shows the error and posts no form.
        Assert.Empty(JSInterop.Invocations["garvolinSso.submitForm"]);
    }
}
