using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using SolsaTec.Client;

namespace SolsaTec.Tests;

public class ContentTests : PageTest
{
    /// <summary>
    /// Upper bound for every retried assertion in this class; WaitForAssertion keeps re-running its
    /// check until it passes or this time runs out.
    /// </summary>
    internal static readonly TimeSpan Wait = TimeSpan.FromSeconds(15);

    /// <summary>
    /// Opens the route and blocks until the given text appears in the markup, so the steps that
    /// follow see the page after its first data load rather than a loading state.
    /// </summary>
    private IRenderedComponent<App> OpenAndWait(string path, string text)
    {
        var app = Open(path);
        app.WaitForAssertion(() => Assert.Contains(text, app.Markup), Wait);
        return app;
    }

    // Retried: a page still loading may render the element anew between finding and clicking it.
    internal static void Click(IRenderedComponent<App> app, string selector, string text) =>
        app.WaitForAssertion(() => app.FindAll(selector).First(e => e.TextContent.Trim().Contains(text)).Click(), Wait);

    // Clicks the edit button of the profile section that names the label until its editor (shown) is there.
    private static void Edit(IRenderedComponent<App> app, string label, string shown) => app.WaitForAssertion(() =>
    {
        if (app.FindAll(shown).Count == 0) app.FindAll("p").Last(p => p.TextContent.Contains(label)).QuerySelector("button")!.Click();
        Assert.NotEmpty(app.FindAll(shown));
    }, Wait);

    /// <summary>
    /// Reads one argument of the most recent recorded call to a JavaScript function, as a string or
    /// null; it throws if that function was never called.
    /// </summary>
    private string LastJs(string identifier, int argument) => JSInterop.Invocations[identifier].Last().Arguments[argument]?.ToString();

    [Fact]
    public void Analytics_menu_lists_the_catalog_and_a_report_address_shows_that_report()
    {
        // Waits for the menu entry itself, since the navigation menu fills in asynchronously.
        var app = OpenAndWait("/", "Submitted Analytics");
        Click(app, ".nav-link", "Submitted Analytics");
        // Finds the Income Statements category component by its parameter and clicks its first
        // link; this is retried because the catalog may still be re-rendering.
        app.WaitForAssertion(() => app.FindComponents<SolsaTec.Client.Shared.Analytics.ReportCategory>().First(c => c.Instance.CategoryName == "Income Statements").Find("a").Click(), Wait);
        // After the category opens, one of its links must point to this exact report route.
        app.WaitForAssertion(() => Assert.Contains(app.FindAll("a"), a => a.GetAttribute("href") == "analytics/income-statements/agent-income-statement/44"), Wait);
        Assert.DoesNotContain("Demo Reports", app.Markup); // a demo site's category

        Services.GetRequiredService<NavigationManager>().NavigateTo("analytics/income-statements/agent-income-statement/44"); // the link's address
        // the dashboard's own report may still be on its way, so the report is looked for among the calls
        app.WaitForAssertion(() => Assert.Equal("Master", JSInterop.Invocations["PowerBIFunctions.showReport"]
            .Single(i => i.Arguments[1]?.ToString() == "19f34f6b-5154-53e7-b43c-e28e7796b954").Arguments[3]), Wait);
    }

    [Fact]
    public void Training_opens_the_document_each_video_and_the_training_site()
    {
        // Waiting for the button text is enough here, because the training page renders its
        // buttons only once its content is there.
        var app = OpenAndWait("/accelerate/training_materials", "Read More");
        Click(app, "button", "Read More");
        // The third argument of openNewTab is the content type, so a PDF was handed to the
        // browser.
        app.WaitForAssertion(() => Assert.Equal("application/pdf", LastJs("FileOperations.openNewTab", 2)), Wait);
        // The order of these titles must match the order of the Watch the Video buttons on the
        // page, since the loop pairs the i-th button with the i-th title.
        string[] titles = ["Annuities", "Life Insurance", "Business Development", "Accessing Accelerate"];
        for (var i = 0; i < titles.Length; i++)
        {
            app.FindAll("button").Where(b => b.TextContent.Trim() == "Watch the Video").ElementAt(i).Click();
            app.WaitForAssertion(() => Assert.Contains("Accelerate Training - " + titles[i], app.Find(".mud-dialog").TextContent), Wait);
            // The dialog is closed and its disappearance awaited before the next round, so the
            // next Find on .mud-dialog sees only the new dialog and never two at once.
            app.Find(".mud-dialog [aria-label=Close]").Click();
            app.WaitForAssertion(() => Assert.Empty(app.FindAll(".mud-dialog")), Wait);
        }
        app.FindAll("button").First(b => b.TextContent.Trim() == "Launch Training").Click();
        // Launch Training calls the browser's open function directly, and its first argument is
        // the address.
        Assert.Equal("/docebo", LastJs("open", 0));
    }

    [Fact]
    public async Task Profile_verifies_a_phone_sets_the_time_zone_and_saves_preferences()
    {
        var app = OpenAndWait("/profile", "dwhitfield");
        app.WaitForAssertion(() => Assert.Contains("312-555-0147", app.Markup), Wait); // the subscriber loads after the user
        // Opens the phone editor only if it is not already open, so this retry cannot toggle it
        // shut again.
        Edit(app, "Notification Phone:", "#smsNumberTextBox");
        app.Find("#smsNumberTextBox").Input("6085550188");
        app.FindAll("button").First(b => b.TextContent.Trim() == "Send Code").Click();
        app.WaitForAssertion(() => Assert.Contains("Verification code sent.", app.Markup), Wait);
        var sms = await Http().GetFromJsonAsync<JsonArray>("notifications-api/sms-outbox?to=6085550188");
        // Takes the six characters just before the message's final character; for a message ending
        // in "123456." this gives "123456".
        var code = sms.Last()!["message"]!.ToString()[^7..^1];

        // Enters a six-digit value guaranteed to differ from the real code, so the first Verify
        // must fail.
        app.WaitForElement("#smsVerificationCodeTextBox").Input(code == "000000" ? "111111" : "000000");
        app.FindAll("button").First(b => b.TextContent.Trim() == "Verify").Click();
        app.WaitForAssertion(() => Assert.Contains("The verification code is not correct.", app.Markup), Wait);
        app.Find("#smsVerificationCodeTextBox").Input(code);
        app.FindAll("button").First(b => b.TextContent.Trim() == "Verify").Click();
        // Once verified, the number is shown in dashed form.
        app.WaitForAssertion(() => Assert.Contains("608-555-0188", app.Markup), Wait);

        Edit(app, "Time Zone:", "#timeZoneDropDown");
        // The option is picked by its visible text, and its value attribute is what gets sent to
        // Change.
        app.Find("#timeZoneDropDown").Change(app.FindAll("#timeZoneDropDown option").First(o => o.TextContent == "America/Denver").GetAttribute("value"));
        app.FindAll("button").First(b => b.TextContent.Trim() == "Save").Click();
        app.WaitForAssertion(() => Assert.Contains("Time Zone successfully set.", app.Markup), Wait);

        Edit(app, "Notification Preferences:", "#smsChannelEnabled");
        app.Find("#smsChannelEnabled").Change(true);
        app.FindAll(".eventCheckColumn span").First(s => s.TextContent == "Select").Click();
        // Switches off email for one event, so the reload below can check that a saved-off channel
        // comes back unchecked.
        app.Find("#ContractRequirementComment_EmailEnabled").Change(false);
        app.Find("#save").Click();
        app.WaitForAssertion(() => Assert.Contains("Preferences successfully updated.", app.Markup), Wait);

        // Single fails unless exactly one subscriber matches this alternate id, so the saved
        // values are read from that one record.
        var saved = (await Http().GetFromJsonAsync<JsonArray>("notifications-api/subscribers/search?altIdType=BusinessBuilderUserId&altIdValue=7c1e9a52-3b4d-4f0e-8a61-2d9f5b3c4e17"))!.Single()!;
        Assert.Equal("6085550188", saved["smsNumber"]!.ToString());
        Assert.Equal("America/Denver", saved["timeZone"]!.ToString());
        Assert.True((bool)saved["smsEnabled"]!);
        // Opening the page again and waiting for the new time zone shows that the value came back
        // from the server and was not just held in the page's memory.
        app = OpenAndWait("/profile", "America/Denver");
        Edit(app, "Notification Preferences:", "#smsChannelEnabled");
        Assert.Null(app.Find("#ContractRequirementComment_EmailEnabled").GetAttribute("checked")); // saved as Never, reloaded as off
        Assert.NotNull(app.Find("#ContractRequirementReminder_SmsEnabled").GetAttribute("checked"));
    }

    [Fact]
    public void Materials_filter_and_open_documents_videos_and_links()
    {
        var app = OpenAndWait("/materials/marketing", "Final Expense Mailer");
        Assert.DoesNotContain("Accessing the Business Builder Demo Site", app.Markup); // without the Demo permission
        Click(app, ".document-category-filter li", "Life");
        // The Life filter leaves exactly two items; Click retries, so the count is checked only
        // after the filter has been applied.
        Assert.Equal(2, app.FindAll("[data-testid=site-materials-item]").Count);
        Click(app, "[data-testid=site-materials-item]", "Video");
        // Videos open through openUrlNewTab with a token in the query, not through the PDF path.
        app.WaitForAssertion(() => Assert.StartsWith("/sso-landing/videos/life-insurance-awareness-video?token=", LastJs("FileOperations.openUrlNewTab", 0)), Wait);
        Click(app, ".document-category-filter li", "Marketing");
        // Switching the filter to Marketing must widen the list to four items.
        Assert.Equal(4, app.FindAll("[data-testid=site-materials-item]").Count);
        Click(app, "[data-testid=site-materials-item]", "Seminar");
        app.WaitForAssertion(() => Assert.Equal("application/pdf", LastJs("FileOperations.openNewTab", 2)), Wait);

        app = OpenAndWait("/materials/supportcenter", "Tech Support");
        Click(app, "[data-testid=site-materials-item]", "Support Ticket");
        // Support links are opened by address only, with no token in the query.
        Assert.Equal("/sso-landing/support-center/tickets", LastJs("FileOperations.openUrlNewTab", 0));
        OpenAndWait("/materials/importantupdates", "Year-End Processing Deadlines");
        OpenAndWait("/materials/compliance", "Annuity Best Interest Checklist");
        OpenAndWait("/materials/training", "Sorry, there's nothing at this address."); // a category the page does not list
    }

    [Fact]
    public void Marketing_and_compliance_blobs_list_and_open()
    {
        var app = OpenAndWait("/marketing/material", "Term Life One-Pager");
        Click(app, ".card", "Term Life");
        // The second argument of openNewTab is the file name of the blob that was opened.
        app.WaitForAssertion(() => Assert.Equal("term-life-one-pager.pdf", LastJs("FileOperations.openNewTab", 1)), Wait);
        app = OpenAndWait("/compliance/material", "Replacement &amp; Exchange Guide"); // sent URL-encoded
        Click(app, ".card", "AML");
        app.WaitForAssertion(() => Assert.Equal("aml-training-notice.pdf", LastJs("FileOperations.openNewTab", 1)), Wait);
    }

    [Fact]
    public void Important_updates_elsewhere_than_garvolin_move_to_the_materials()
    {
        var app = Open("/important-updates");
        // Without the garvolin tenant, this route sends the user on to the materials page instead
        // of rendering its own cards.
        app.WaitForAssertion(() => Assert.EndsWith("/materials/importantupdates", Services.GetRequiredService<NavigationManager>().Uri), Wait);
    }

    [Fact]
    public void Sales_tools_show_carrier_links_and_frames_from_the_server()
    {
        var app = OpenAndWait("/sales-tools/life/fex-quote", "Gerber Life");
        // Checks both the set and the order of carrier logos by their alt text.
        Assert.Equal(["Aetna", "Americo", "Gerber Life", "Mutual of Omaha", "Transamerica"], app.FindAll(".carrier-link img").Select(i => i.GetAttribute("alt")));
        Assert.Contains("/sso-landing/fexquotes/", app.Find("iframe").GetAttribute("src"));
        app = OpenAndWait("/sales-tools/annuity/annuity-specs", "iframe");
        Assert.StartsWith("/sso-landing/annuity-specs?token=", app.Find("iframe").GetAttribute("src"));
        app = OpenAndWait("/sales-tools/annuity/annuity-rate-watch", "iframe");
        // The rate-watch frame address carries the user and a key as query parameters, and it is
        // retried until the address has been filled in.
        app.WaitForAssertion(() => Assert.Matches("^http://sites.localhost/sso-landing/annuityratewatch/alvanix/\\?&ptid=dana.whitfield%40lansator.example&key=.+", app.Find("iframe").GetAttribute("src")), Wait);
    }

    [Fact]
    public void Notification_metrics_show_the_summary_and_requery_a_new_range()
    {
        var app = OpenAndWait("/metrics/notification-metrics", "Events Summary");
        // Reads the value of the last summary section whose category label starts with the given
        // text; StartsWith matters because several labels share a prefix.
        string Value(string label) => app.FindAll(".section").Last(s => s.QuerySelector(".category")?.TextContent.Trim().StartsWith(label) == true).QuerySelector(".value")!.TextContent;
        Assert.Equal("5", Value("Total subscribers"));
        Assert.Equal("1", Value("Wholesaler Contract Requirement unique subscribers enabled"));
        Assert.Equal("0", Value("Wholesaler Contract Requirement email enabled"));
        // The first day of the current month, which is taken to be the picker's initial range
        // start.
        var start = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
        string Events(DateTime from, DateTime to) => Server.Services.GetRequiredService<SolsaTec.StandIn.Store>().Array("notificationEvents")
            .Count(e => DateTime.Today.AddDays(-(int)e!["daysAgo"]!) is var day && day >= from && day <= to).ToString();
        // The default range runs from the first to the last day of this month; for a 30-day month,
        // start plus one month minus one day gives the 30th.
        Assert.Equal(Events(start, start.AddMonths(1).AddDays(-1)), Value("Total"));

        var picker = app.FindComponent<MudBlazor.MudDateRangePicker>().Instance;
        // Sets the range through the picker's callback rather than its calendar UI, covering the
        // two months before this one and ending on the last day of last month.
        app.InvokeAsync(() => picker.DateRangeChanged.InvokeAsync(new MudBlazor.DateRange(start.AddMonths(-2), start.AddDays(-1))));
        app.FindAll("button").First(b => b.TextContent.Trim() == "Submit").Click();
        app.WaitForAssertion(() => Assert.Equal(Events(start.AddMonths(-2), start.AddDays(-1)), Value("Total")), Wait);
    }
}

public class ContentOnGarvolinTests() : PageTest(("Tenant", "garvolin"))
{
    [Fact]
    public void Important_updates_show_the_update_cards_with_their_links()
    {
        var app = Open("/important-updates");
        // The garvolin tenant renders its own update cards; exactly four are expected.
        app.WaitForAssertion(() => Assert.Equal(4, app.FindAll(".card").Count), TimeSpan.FromSeconds(15));
        Assert.Equal("/sso-landing/updates/form-crs", app.FindAll(".card").First(c => c.TextContent.Contains("Form CRS")).QuerySelector("a")!.GetAttribute("href"));
        // A card without a link, such as the holiday notice, renders no anchor at all.
        Assert.Null(app.FindAll(".card").First(c => c.TextContent.Contains("Holiday")).QuerySelector("a"));
    }
}

public class ContentOnDemoTests() : PageTest(("Tenant", "demo"))
{
    [Fact]
    public async Task Sales_tools_show_demo_pictures_and_materials_do_not_open()
    {
        var app = Open("/sales-tools/annuity/annuity-specs");
        // The demo tenant shows static screenshots in place of the live sales-tool frames.
        app.WaitForAssertion(() => Assert.EndsWith("/demo-images/AnnuitySpecs.png", app.Find("img[src*=AnnuitySpecs]").GetAttribute("src")), TimeSpan.FromSeconds(15));
        app = Open("/sales-tools/life/fex-quote");
        app.WaitForAssertion(() => Assert.EndsWith("/demo-images/FEXSalesTools.PNG", app.Find("#fex-quote-screenshot").GetAttribute("src")), TimeSpan.FromSeconds(15));
        app = Open("/marketing/material");
        app.WaitForAssertion(() => Assert.NotEmpty(app.FindAll(".card")), TimeSpan.FromSeconds(15));
        await app.FindAll(".card")[0].ClickAsync(new()); // returns when the click's handler is done
        // Clicking a card on the demo tenant must not open any document.
        Assert.Empty(JSInterop.Invocations["FileOperations.openNewTab"]);
    }
}
