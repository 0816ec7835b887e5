/*
 * Drives the report and financial pages of the rendered client through bUnit against the
 * in-process server, checking row counts, menu entries, uploads, and the files and reports handed
 * to JavaScript interop. ReportPageTest turns permission names into server settings and supplies
 * helpers that find elements, retry until Wait, and run clicks on the renderer's thread. Each test
 * class passes its own settings, so each gets its own server and user. Exports, downloads and
 * Power BI reports are checked through the recorded JSInterop invocations rather than through the
 * page markup.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using SolsaTec.Client;
using SolsaTec.Client.Services;
using SolsaTec.Shared;
using SolsaTec.Shared.Components.Inputs;
using SolsaTec.Shared.OpenApiClients.Policies;

namespace SolsaTec.Tests;

/// <summary>Opening a page and working it as the user does; the settings add the report permissions to the user.</summary>
public abstract class ReportPageTest((string, string)[] settings) : PageTest(settings)
{
    /// <summary>
    /// Upper bound for every WaitForAssertion here; the assertion is retried on each render until
    /// it passes or this much time has gone.
    /// </summary>
    protected static readonly TimeSpan Wait = TimeSpan.FromSeconds(15);

    /// <summary>
    /// Numbers the permissions from index 200 up under User:Permissions, so With("A", "B") gives
    /// ("User:Permissions:200", "A") and ("User:Permissions:201", "B"); the primary constructor
    /// passes them to PageTest as server settings.
    /// </summary>
    protected static (string, string)[] With(params string[] permissions) =>
        permissions.Select((p, i) => ($"User:Permissions:{200 + i}", p)).ToArray();

    protected IRenderedComponent<App> OpenAndWait(string path, string text)
    {
        // Renders the App at the path, then blocks until the markup holds the text, so tests start
        // only once the page has loaded its data; after Wait it fails with the assertion's
        // message.
        var app = Open(path);
        app.WaitForAssertion(() => Assert.Contains(text, app.Markup), Wait);
        return app;
    }

    /// <summary>
    /// Clicks the first element matching the selector whose trimmed text equals the text exactly;
    /// First throws when none matches.
    /// </summary>
    protected static void Click(IRenderedComponent<App> app, string selector, string text) =>
        app.FindAll(selector).First(e => e.TextContent.Trim() == text).Click();

    /// <summary>Chooses an item of the row menu of the grid row (or attachment) at that index.</summary>
    protected static void RowMenu(IRenderedComponent<App> app, int row, string item) => app.WaitForAssertion(() =>
    {
        // Both steps sit inside WaitForAssertion, so a missing row or a menu not yet rendered
        // throws and the pair is tried again on the next render; the button and the cell share the
        // td .pl-1 selector, so the same index names the same row.
        app.FindAll("td .pl-1 button.k-button")[row].Click();
        // The item is looked up only inside the cell of the same index, with an exact, untrimmed
        // text match.
        app.FindAll("td .pl-1")[row].QuerySelectorAll("button.list-group-item").First(b => b.TextContent == item).Click();
    }, Wait);

    /// <summary>The items of the first row's menu (opened and closed again).</summary>
    protected static string Menu(IRenderedComponent<App> app)
    {
        // Opens the first row's menu and reads the whole cell's text, in which the items run
        // together, so callers test it with Contains; the second click closes the menu so later
        // lookups start from a closed menu.
        app.Find("td .pl-1 button.k-button").Click();
        var items = app.Find("td .pl-1").TextContent;
        app.Find("td .pl-1 button.k-button").Click();
        return items;
    }

    protected static void Choose(IRenderedComponent<App> app, string label) => app.WaitForAssertion(() =>
    {
        // Sets the input inside the label whose trimmed text matches, then finds it again after
        // the render and requires the checked attribute, so a choice that has not yet taken effect
        // makes the step retry.
        app.FindAll("label").First(l => l.TextContent.Trim() == label).QuerySelector("input")!.Change(true);
        Assert.True(app.FindAll("label").First(l => l.TextContent.Trim() == label).QuerySelector("input")!.HasAttribute("checked"));
    }, Wait);

    /// <summary>
    /// The second argument of the last saveFile call, as text, which tests compare with the
    /// expected file name; it throws while saveFile has not been called, which WaitForAssertion
    /// treats as not done yet.
    /// </summary>
    protected string SavedFile() => JSInterop.Invocations["FileOperations.saveFile"].Last().Arguments[1]?.ToString();

    protected void Export(IRenderedComponent<App> app, string fileStart)
    {
        // The click runs on the renderer's thread; the wait then covers the asynchronous export
        // that ends in saveFile.
        Do(app, () => app.Find("img[src*=download-icon]").Click());
        app.WaitForAssertion(() => Assert.StartsWith(fileStart, SavedFile()), Wait);
    }

    /// <summary>Picks a range in the date range picker and submits it.</summary>
    protected static void PickRange(IRenderedComponent<App> app, DateTime start, DateTime end)
    {
        var picker = app.FindComponent<BusinessBuilderDateRangePicker>();
        // Raises the picker's DateRangeChanged callback directly, as a selection would, and blocks
        // until the page has handled it; the range takes effect only with the Submit that follows.
        picker.InvokeAsync(() => picker.Instance.DateRangeChanged.InvokeAsync(new DateRange(start, end))).Wait();
        Submit(app);
    }

    /// <summary>
    /// Second argument of the latest PowerBIFunctions.showReport call, compared by the financial
    /// tests with the expected report id.
    /// </summary>
    protected string ShownReport() => JSInterop.Invocations["PowerBIFunctions.showReport"].LastOrDefault().Arguments?[1]?.ToString();

    /// <summary>Finds and acts in one go on the renderer's thread, so that no render comes between.</summary>
    protected static void Do(IRenderedComponent<App> app, Action action) => app.InvokeAsync(action).Wait();

    /// <summary>
    /// Clicks the first button whose trimmed text is Submit; if there are several, the earliest in
    /// the markup wins.
    /// </summary>
    protected static void Submit(IRenderedComponent<App> app) => Do(app, () => app.FindAll("button").First(b => b.TextContent.Trim() == "Submit").Click());

    /// <summary>
    /// Counts master rows only; expanded detail rows carry another class and are not counted.
    /// </summary>
    protected static int Rows(IRenderedComponent<App> app) => app.FindAll("tr.k-master-row").Count;
}

/// <summary>
/// Grants five permissions as settings 200 to 204: the two all-brokerage pending views, medical
/// policy creation, the inforce life subshop report and the annuity wholesaler report.
/// </summary>
public class ReportsTests() : ReportPageTest(With("ViewPending_ViewAllBrokerage_LIReports", "ViewPending_ViewAllBrokerage_FPReports",
    "MedicalPolicyCreate", "APP_BB_INFORCE_LIFE_REPORT_SUBSHOP_WHOLESALER", "ViewReportWholesalerAnnuity"))
{
    [Fact]
    public void Life_status_report_searches_shows_requirements_takes_a_note_and_exports()
    {
        var app = OpenAndWait("/reports/life/status-updates", "Pending Policies");
        app.WaitForAssertion(() => Assert.Equal(9, Rows(app)), Wait);
        Assert.Contains("88,100.00", app.Markup);
        // The search narrows the nine loaded rows to the five that match the word.
        Do(app, () => app.Find("input[placeholder='Search...']").Input("Lumen"));
        app.WaitForAssertion(() => Assert.Equal(5, Rows(app)), Wait);
        // Expands the first master row; exactly one requirement in its nested grid must be flagged
        // as alerted.
        Do(app, () => app.Find("a.k-i-expand").Click());
        app.WaitForAssertion(() => Assert.Single(app.FindAll(".requirements-grid tr.alerted")), Wait);

        // Row 1 is the second row of the filtered grid.
        RowMenu(app, 1, "Add a Note");
        Do(app, () => app.Find(".k-window form").Submit()); // no text yet
        // Validation keeps the window open and shows this message instead of sending the note.
        Assert.Contains("Please enter a note.", app.Markup);
        Do(app, () => app.Find("#note").Change("Please call the client about the exam."));
        Do(app, () => app.Find(".k-window form").Submit());
        // On success the confirmation shows and the note window closes; both must hold in the same
        // render.
        app.WaitForAssertion(() =>
        {
            Assert.Contains("Your note has been received", app.Markup);
            Assert.Empty(app.FindAll(".k-window"));
        }, Wait);
        Export(app, "LifeStatusReport_");
    }

    [Fact]
    public void Annuity_status_report_attaches_a_document_then_previews_and_downloads_it()
    {
        var app = OpenAndWait("/reports/annuity/status-updates", "Pending Policies");
        app.WaitForAssertion(() => Assert.Equal(7, Rows(app)), Wait);
        Assert.Contains("Premium", app.Find("thead").TextContent); // the annuity columns
        Assert.DoesNotContain("Add a Note", Menu(app)); // notes are for life cases only

        RowMenu(app, 0, "Attach Document");
        // Puts a text file into the upload component of the opened window; nothing is sent until
        // the upload button is clicked.
        app.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromText("Transfer form, signed.", "transfer.txt"));
        Do(app, () => app.Find("button.k-upload-selected").Click());
        app.WaitForAssertion(() => Assert.Contains("transfer.txt attached to policy", app.Markup), Wait);
        // Closes the attach window so the grid's row menus can be reached again.
        Do(app, () => app.Find(".k-window-action").Click());

        RowMenu(app, 0, "View Documents");
        app.WaitForAssertion(() => Assert.Contains("transfer.txt", app.Find("#docListView").TextContent), Wait);
        RowMenu(app, 0, "Preview");
        // The preview asks interop for a blob URL; its second argument carries the content type
        // the page chose for the file.
        app.WaitForAssertion(() => Assert.Contains("image/svg+xml",
            JSInterop.Invocations["FileOperations.getBlobUrl"].Last().Arguments[1]?.ToString()), Wait);
        Do(app, () => app.Find(".k-window-action").Click());
        RowMenu(app, 0, "Download");
        // The download hands the file name to saveFile as its second argument.
        app.WaitForAssertion(() => Assert.Equal("transfer.txt", SavedFile()), Wait);
        Do(app, () => app.FindAll("span").First(s => s.TextContent == "Back").Click());
        Assert.Contains("Pending Policies", app.Markup);
    }

    [Fact]
    public void Inforce_life_report_loads_the_picked_range_and_exports_it()
    {
        var app = OpenAndWait("/reports/inforce-life-business", "Inforce Policies");
        // A range that starts ten days back and ends today loads three rows.
        PickRange(app, DateTime.Today.AddDays(-10), DateTime.Today);
        app.WaitForAssertion(() => Assert.Equal(3, Rows(app)), Wait);
        // The exported name carries the range start as month, day and year joined by underscores,
        // so the expected name changes with today's date.
        Export(app, $"PolicyInforceReport_{DateTime.Today.AddDays(-10):MM_dd_yyyy}");
    }

    [Fact]
    public void Issued_annuity_report_loads_the_picked_range_and_exports_it()
    {
        var app = OpenAndWait("/reports/annuity/issued-annuity-business", "Issued Policies");
        // A range that starts 400 days back loads eight rows; Export checks only the name's
        // prefix.
        PickRange(app, DateTime.Today.AddDays(-400), DateTime.Today);
        app.WaitForAssertion(() => Assert.Equal(8, Rows(app)), Wait);
        Export(app, "PolicyInforceReport_");
    }

    [Fact]
    public void Moving_from_the_life_to_the_annuity_report_loads_the_annuity_cases()
    {
        var app = OpenAndWait("/reports/life/status-updates", "Pending Policies");
        app.WaitForAssertion(() => Assert.Equal(9, Rows(app)), Wait);
        // Navigates inside the same rendered App, so the router swaps in the annuity page, which
        // has to load its own seven rows instead of keeping the life rows.
        Services.GetRequiredService<NavigationManager>().NavigateTo("/reports/annuity/status-updates");
        app.WaitForAssertion(() => Assert.Equal(7, Rows(app)), Wait);
        Assert.DoesNotContain("Add a Note", Menu(app));
    }
}

/// <summary>
/// The collection expression joins the subshop permission at index 200 with three settings that set
/// the named configured permissions to None.
/// </summary>
public class ReportsPermissionTests() : ReportPageTest([.. With("ViewPendingByWholesalerAndSubshop_LIReports"),
    WithoutPermission("ViewPending_ViewAllBrokerage_LIReports"), WithoutPermission("ViewPending_ViewAllBrokerage_FPReports"),
    WithoutPermission("ViewReportWholesalerAnnuity")])
{
    [Fact]
    public void A_subshop_sees_its_downline_cases_and_no_other_line_of_business()
    {
        var app = OpenAndWait("/reports/life/status-updates", "Pending Policies");
        app.WaitForAssertion(() => Assert.Equal(6, Rows(app)), Wait); // the user's and two downline agents' cases
        // A case outside the user's downline must not appear.
        Assert.DoesNotContain("Owen Castillo", app.Markup);
        Services.GetRequiredService<NavigationManager>().NavigateTo("/reports/annuity/status-updates");
        // Without an annuity permission the page shows the not authorized text and no grid rows.
        app.WaitForAssertion(() => Assert.Contains("not authorized", app.Markup), Wait);
        Assert.Empty(app.FindAll("tr.k-master-row"));
    }
}

/// <summary>
/// Grants the wholesaler contracting status report and turns the redirect feature flag off, so the
/// report itself renders instead of the relocation notice.
/// </summary>
public class ContractStatusReportTests() : ReportPageTest([.. With("ViewWholesalerContractingStatusReport"),
    ("FeatureFlags:CT-324-create-message-redirect-current-contracts", "false")])
{
    [Fact]
    public void Contract_status_report_totals_exports_attaches_and_shows_a_contracts_documents()
    {
        var app = OpenAndWait("/reports/contract-status-updates", "Total Contracts in Report");
        app.WaitForAssertion(() => Assert.Equal(17, Rows(app)), Wait);
        Export(app, "ContractStatusReport_");
        RowMenu(app, 0, "Attach Document");
        // Typing retries until the attach window's comments box has rendered.
        app.WaitForAssertion(() => app.Find("#comments").Input("Signed agreement"), Wait);
        byte[] pdf = [0x25, 0x50, 0x44, 0x46, 0x2D, 0x31, 0x2E, 0x34, 0x0A, 0xE2, 0xE3];
        // Uploads the array above under a file name and content type; the same array is compared
        // with the downloaded bytes later.
        app.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(pdf, "agreement.pdf", contentType: "application/pdf"));
        Do(app, () => app.Find("button.k-upload-selected").Click());
        app.WaitForAssertion(() => Assert.Empty(app.FindAll("button.k-upload-selected")), Wait); // the upload list empties on success

        // Renders a fresh App at the same page, so the document list is fetched from the server
        // again rather than taken from the current page state.
        app = OpenAndWait("/reports/contract-status-updates", "Total Contracts in Report");
        RowMenu(app, 0, "View Documents");
        app.WaitForAssertion(() => Assert.Equal("Annuity", app.Find("#lineOfBusiness").TextContent), Wait);
        app.WaitForAssertion(() => Assert.Contains("agreement.pdf", app.Markup), Wait);
        var row = app.FindAll("td .pl-1").Count - 1; // the new attachment is the last
        RowMenu(app, row, "Download");
        // The download passes the file's bytes as the first argument of saveFile, and they must
        // equal the uploaded array.
        app.WaitForAssertion(() => Assert.Equal(pdf, JSInterop.Invocations["FileOperations.saveFile"].Last().Arguments[0]), Wait);
        Do(app, () => Click(app, "span", "Back"));
        Assert.Contains("Total Contracts in Report", app.Markup);
    }
}

/// <summary>
/// With no flag override, the redirect flag keeps its configured value, and the page shows only the
/// relocation notice that OpenAndWait waits for.
/// </summary>
public class ContractStatusRedirectTests() : ReportPageTest(With("ViewContractStatusReport"))
{
    [Fact]
    public void With_the_redirect_flag_the_contract_status_report_points_to_contracting() =>
        OpenAndWait("/reports/contract-status-updates", "report has relocated");
}

/// <summary>
/// Passes no settings, so the user has only the permissions the server is configured with.
/// </summary>
public class CommissionStatementsTests() : ReportPageTest([])
{
    [Fact]
    public void Commission_statements_filter_by_date_type_payment_and_range_and_export()
    {
        var app = OpenAndWait("/commissions/commission-statements", "Invoice #");
        // Filters by transaction date and every payment status except void, then picks a sixty-day
        // range, which PickRange submits.
        Choose(app, "Transaction Date");
        Choose(app, "All Except Void");
        PickRange(app, DateTime.Today.AddDays(-60), DateTime.Today);
        app.WaitForAssertion(() => Assert.Equal(10, Rows(app)), Wait);
        // Narrowing to pending needs its own Submit, since Choose only changes the radio button.
        Choose(app, "Pending (Unapproved)");
        Submit(app);
        app.WaitForAssertion(() => Assert.Equal(2, Rows(app)), Wait);
        // Every remaining master row must show the pending state.
        Assert.All(app.FindAll("tr.k-master-row"), r => Assert.Contains("Pending Approval", r.TextContent));
        Do(app, () => app.Find("a.k-i-expand").Click());
        app.WaitForAssertion(() => Assert.Contains("Marketing Agreement", app.Find(".k-detail-row").TextContent), Wait);
        Export(app, $"CommissionTransactions_{DateTime.Today.AddDays(-60):MM_dd_yyyy}");
    }
}

public class FinancialsTests() : ReportPageTest([])
{
    [Fact]
    public void Total_production_report_shows_the_report_of_its_id()
    {
        // Uses Open rather than OpenAndWait, since the page shows its report through the
        // showReport call and not through markup text.
        var app = Open("/financials/tpr");
        app.WaitForAssertion(() => Assert.Equal("40f44a1c-8516-5adb-bfd1-731acf80358c", ShownReport()), Wait); // report 38
    }
}

/// <summary>
/// The Tenant setting changes the client configuration that the harness loads from the server.
/// </summary>
public class DemoFinancialsTests() : ReportPageTest([("Tenant", "demo")])
{
    [Fact]
    public void Demo_site_shows_the_demo_production_report_and_no_scorecard()
    {
        var app = Open("/financials/tpr");
        app.WaitForAssertion(() => Assert.Equal("09d73700-4d02-5e74-aac3-1a081e1fa466", ShownReport()), Wait); // report 40
        // Opening a second path renders a new App; the earlier one stays rendered.
        app = Open("/financials/businessplandashboard");
        var page = app.WaitForComponent<SolsaTec.Client.Pages.Financials.WholesalerScorecard>(Wait);
        Assert.Empty(page.FindComponents<BIUsers.Authorization.Blazor.BIAuthorizeView>()); // the scorecard's viewer is not placed
    }
}
