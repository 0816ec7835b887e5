using System.Net;
using System.Net.Http.Json;
using Bunit;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.DependencyInjection;
using SolsaTec.Client;
using SolsaTec.Client.Shared.Exports;
using SolsaTec.Shared.Enums.ContractingEnums;
using SolsaTec.Shared.Models.ContractingModels;

namespace SolsaTec.Tests;

public class ContractingTests : PageTest
{
    /// <summary>
    /// A longer wait than the content tests use, because the contracting pages load several server
    /// calls before they render.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);
    /// <summary>
    /// Dana is the contract detail id opened on the details page; Wid is the wholesaler id used in
    /// the contract status API route.
    /// </summary>
    private const string Dana = "BBB66286-AD62-5D92-8E89-7DE865CDBF4D", Wid = "5D3F8A21-7B64-4C1E-9F02-8A6B3C1D4E57";

    /// <summary>
    /// Adds three permission entries at configuration indices 200 to 202 to the base settings, so
    /// the list shows every contract and the training content.
    /// </summary>
    public ContractingTests() : base(("User:Permissions:200", "AgentSearchViewAllContracts"), ("User:Permissions:201", "SuperUser"),
        ("User:Permissions:202", "Contracting_Training_WS")) { }

    private IRenderedComponent<App> OpenAndWait(string path, string text)
    {
        var app = Open(path);
        app.WaitForAssertion(() => Assert.Contains(text, app.Markup), Wait);
        return app;
    }

    /// <summary>
    /// Matches on the start of the text because labels such as the grid buttons carry a count after
    /// their name.
    /// </summary>
    private static void Click(IRenderedComponent<App> app, string selector, string text) =>
        app.WaitForAssertion(() => app.FindAll(selector).First(e => e.TextContent.Trim().StartsWith(text)).Click(), Wait);

    [Fact]
    public void List_counts_searches_switches_grid_and_saves_state_when_a_contract_opens()
    {
        // Waiting for the In Progress count means the list data has arrived, so the All Active
        // count checked next is already rendered too.
        var app = OpenAndWait("/contracting/contract-status-list", "In Progress (13)");
        Assert.Contains("All Active (21)", app.Markup);
        app.WaitForAssertion(() => Assert.Equal([true, true, true, true, false], // action-needed first, as the page orders them
            app.FindAll("tr.bb-grid-row").Take(5).Select(r => r.TextContent.Contains("Action Needed"))), Wait);
        Click(app, ".bb-sortable-column", "Status"); // ascending, then descending: "In Progress" first
        Click(app, ".bb-sortable-column", "Status");
        // After sorting descending by status, the 13 in-progress rows show nine rows without
        // Action Needed followed by four with it.
        app.WaitForAssertion(() => Assert.Equal([.. Enumerable.Repeat(false, 9), .. Enumerable.Repeat(true, 4)],
            app.FindAll("tr.bb-grid-row").Select(r => r.TextContent.Contains("Action Needed"))), Wait);
        Click(app, "button", "All Active");
        app.WaitForAssertion(() => Assert.Equal(20, app.FindAll("tr.bb-grid-row").Count), Wait);
        // The search input is retried because the grid switch may re-render it.
        app.WaitForAssertion(() => app.Find("input").Input("Tomas"), Wait);
        OnlyTomas(app);
        app.WaitForAssertion(() => app.FindAll("tr.bb-grid-row")[0].Click(), Wait);
        app.WaitForAssertion(() => Assert.Contains("contract-status-details", Services.GetRequiredService<Microsoft.AspNetCore.Components.NavigationManager>().Uri), Wait);
        // Opening a contract saves the list state through localStorage.setItem; the value is JSON
        // holding the search text and the grid type.
        var saved = JSInterop.Invocations["localStorage.setItem"].Last().Arguments[1]!.ToString();
        // Spaces are removed and case is ignored, so the check does not depend on how the JSON was
        // formatted.
        Assert.Contains("\"Search\":\"Tomas\"", saved.Replace(" ", ""), StringComparison.OrdinalIgnoreCase);
        Assert.Contains($"\"Grid\":{(int)GridType.AllActive}", saved.Replace(" ", ""), StringComparison.OrdinalIgnoreCase);

        // Coming back with that grid id shows the same grid and search again.
        JSInterop.Setup<bool>("localStorage.hasOwnProperty", _ => true).SetResult(true);
        // Serves the saved JSON back for any key, as if the browser had kept it.
        JSInterop.Setup<string>("localStorage.getItem", _ => true).SetResult(saved);
        // The grid id is the storage key without its "Contract-List-" prefix; a key of
        // "Contract-List-abc" gives "abc".
        var gridId = JSInterop.Invocations["localStorage.setItem"].Last().Arguments[0]!.ToString()!["Contract-List-".Length..];
        var back = OpenAndWait($"/contracting/contract-status-list?gridid={gridId}", "Tomas");
        OnlyTomas(back);
        // The filled primary style marks the grid button that is currently selected.
        Assert.Contains("mud-button-filled-primary", back.FindAll("button").First(b => b.TextContent.StartsWith("All Active")).ClassName);
    }

    /// <summary>
    /// Requires at least one row before checking each row, since Assert.All passes on an empty
    /// list.
    /// </summary>
    private static void OnlyTomas(IRenderedComponent<App> app) => app.WaitForAssertion(() =>
    {
        Assert.NotEmpty(app.FindAll("tr.bb-grid-row"));
        Assert.All(app.FindAll("tr.bb-grid-row"), r => Assert.Contains("Tomas", r.TextContent));
    }, Wait);

    [Fact]
    public void Detail_level_choice_is_kept_and_shows_in_progress_after_reload()
    {
        var app = OpenAndWait($"/contracting/contract-status-details?contractDetailId={Dana}", "Select a Level");
        Click(app, "button", "Select a Level");
        Click(app, ".bb-listbox-item", "Gold");
        Click(app, ".mud-dialog button", "Apply");
        app.WaitForAssertion(() => Assert.DoesNotContain("Select a Level", app.Markup), Wait);

        // A fresh render of the same contract no longer offers level selection, so the chosen
        // level was saved on the server.
        var reloaded = OpenAndWait($"/contracting/contract-status-details?contractDetailId={Dana}", "Enter an Upline");
        Assert.DoesNotContain("Select a Level", reloaded.Markup);

        // A document gone from the server by the time it is downloaded: the pane says so, no spinner stays.
        // The documents load in the background, and their own re-render comes from off the renderer's thread here:
        // the page shows them at its next render, here the click on the Requirements tab.
        for (var until = DateTime.Now + Wait; !reloaded.Markup.Contains("Associated Documents (3)") && DateTime.Now < until; Thread.Sleep(100))
            Click(reloaded, ".mud-tab", "Requirements");
        Click(reloaded, ".mud-tab", "Associated Documents (3)");
        // Empties the first stored contract's documents after the tab has listed three, so the
        // download that follows finds nothing on the server.
        Server.Services.GetRequiredService<SolsaTec.StandIn.Store>().Array("contracts")[0]!["documents"]!.AsArray().Clear();
        reloaded.WaitForAssertion(() => reloaded.Find("#downloadDocumentButton").Click(), Wait);
        reloaded.WaitForAssertion(() => Assert.Contains("unable to display the Associated Document(s)", reloaded.Markup), Wait);
        // The loading indicator must be gone once the error message shows.
        Assert.Empty(reloaded.FindAll(".loading-dial"));
    }

    [Fact]
    public void Deriving_marks_action_needed_only_while_the_agent_side_must_act()
    {
        var requirement = new ContractRequirement { ResponsibleParty = ResponsibleParty.Agent, CRMRequirementStatus = CRMRequirementStatus.WithResponsibleParty };
        var contract = new ContractStatus { CurrentStatus = ContractStatusType.NIGO, ContractRequirements = [requirement] };
        // An agent-side requirement that is with the responsible party makes the whole contract
        // Action Needed.
        contract.SetDerivedStatuses(UserRoleLevel.Wholesaler);
        Assert.Equal(DerivedContractStatus.ActionNeeded, contract.DerivedContractStatus);
        requirement.ResponsibleParty = ResponsibleParty.Contracting;
        requirement.CRMRequirementStatus = CRMRequirementStatus.ReadyForReview;
        // The derived statuses are recomputed after the fields change, and the contract follows
        // its requirement to In Progress.
        contract.ReDeriveStatuses();
        Assert.Equal(DerivedRequirementStatus.InProgress, requirement.DerivedRequirementStatus);
        Assert.Equal(DerivedContractStatus.InProgress, contract.DerivedContractStatus);
        // A terminated contract is treated as Inactive, whatever state its requirements are in.
        contract.CurrentStatus = ContractStatusType.Terminated;
        contract.ReDeriveStatuses();
        Assert.Equal(DerivedContractStatus.Inactive, contract.DerivedContractStatus);
    }

    [Fact]
    public async Task Upload_over_50_MB_is_refused_with_its_name()
    {
        var validator = Services.GetRequiredService<FluentValidation.IValidator<UploadRequiredDocumentModel>>();
        // 60L << 20 is 62,914,560 bytes, which is over the 50 << 20 limit of 52,428,800 bytes; the
        // single error must name the file.
        var result = await validator.ValidateAsync(new UploadRequiredDocumentModel(new File("big.pdf", 60L << 20), 50 << 20));
        Assert.Contains("big.pdf", Assert.Single(result.Errors).ErrorMessage);
        // A file of exactly the limit passes, so the limit is inclusive.
        Assert.True((await validator.ValidateAsync(new UploadRequiredDocumentModel(new File("ok.pdf", 50 << 20), 50 << 20))).IsValid);
    }

    [Fact]
    public async Task Export_marks_action_needed_rows()
    {
        var contracts = await Http().GetFromJsonAsync<List<ContractStatus>>($"api/wholesalers/{Wid}/contractstatus");
        // Statuses are not part of the API data, so they are derived here as the page would before
        // filtering.
        contracts.ForEach(c => c.SetDerivedStatuses(UserRoleLevel.Wholesaler));
        var export = Services.GetRequiredService<IContractingListExport>();
        var inProgress = contracts.Where(c => c.DerivedContractStatus == DerivedContractStatus.ActionNeeded).ToList();
        using var xlsx = await export.CreateExcelFileAsync(inProgress, [], [], false);
        // Opens the produced stream with EPPlus to inspect the sheet.
        using var package = new OfficeOpenXml.ExcelPackage(xlsx);
        var sheet = package.Workbook.Worksheets["Contract List"];
        // Row 2 is the first data row below the header, and column J holds the derived status.
        Assert.Equal("Action Needed", sheet.Cells["J2"].Text);
        Assert.Equal(OfficeOpenXml.Style.ExcelFillStyle.Solid, sheet.Row(2).Style.Fill.PatternType);
        // The file name carries a date stamp of two digits, two digits and four digits.
        Assert.Matches(@"^ContractsList_\d\d_\d\d_\d{4}\.xlsx$", export.DateStampedFileName());
    }

    [Fact]
    public void Training_shows_the_agency_view_and_opens_a_guide()
    {
        var app = OpenAndWait("/contracting/contracting-training", "Agent Training Videos");
        // The guide link's element type is not fixed, so several tag types are searched for it.
        Click(app, "a, button, span, div", "Training Guide");
        app.WaitForAssertion(() => JSInterop.VerifyInvoke("FileOperations.openNewTab"), Wait);
    }

    /// <summary>
    /// A minimal IBrowserFile for the validator: only the name and size vary, and reading it yields
    /// an empty stream.
    /// </summary>
    private class File(string name, long size) : IBrowserFile
    {
        public string Name => name;
        public long Size => size;
        public DateTimeOffset LastModified => DateTimeOffset.Now;
        public string ContentType => "application/pdf";
        public Stream OpenReadStream(long maxAllowedSize = 512000, CancellationToken cancellationToken = default) => new MemoryStream();
    }
}

public class ContractingWithoutPermissionTests() : PageTest(("FeatureFlags:CT-65-Contracting-Menu", "false"),
    WithoutPermission("AgentSearchViewAllContracts"))
{
    [Fact]
    public async Task Content_stays_hidden_and_flag_off_gives_not_found()
    {
        // The API refuses with 403 when the view-all permission is missing, independently of the
        // page.
        Assert.Equal(HttpStatusCode.Forbidden, (await Http().GetAsync("api/wholesalers/5D3F8A21-7B64-4C1E-9F02-8A6B3C1D4E57/contractstatus")).StatusCode);
        var app = Open("/contracting/contract-status-list");
        // With the menu flag off, the route renders the router's not-found text.
        app.WaitForAssertion(() => Assert.Contains("Sorry, there's nothing at this address.", app.Markup), TimeSpan.FromSeconds(20));
    }
}
