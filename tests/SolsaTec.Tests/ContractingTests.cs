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
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);
    private const string Dana = "BBB66286-AD62-5D92-8E89-7DE865CDBF4D", Wid = "5D3F8A21-7B64-4C1E-9F02-8A6B3C1D4E57";

    public ContractingTests() : base(("User:Permissions:200", "AgentSearchViewAllContracts"), ("User:Permissions:201", "SuperUser"),
        ("User:Permissions:202", "Contracting_Training_WS")) { }

    private IRenderedComponent<App> OpenAndWait(string path, string text)
    {
        var app = Open(path);
        app.WaitForAssertion(() => Assert.Contains(text, app.Markup), Wait);
        return app;
    }

    private static void Click(IRenderedComponent<App> app, string selector, string text) =>
        app.WaitForAssertion(() => app.FindAll(selector).First(e => e.TextContent.Trim().StartsWith(text)).Click(), Wait);

    [Fact]
    public void List_counts_searches_switches_grid_and_saves_state_when_a_contract_opens()
    {
        var app = OpenAndWait("/contracting/contract-status-list", "In Progress (13)");
        Assert.Contains("All Active (21)", app.Markup);
        Click(app, "button", "All Active");
        app.WaitForAssertion(() => Assert.Equal(20, app.FindAll("tr.bb-grid-row").Count), Wait);
        app.WaitForAssertion(() => app.Find("input").Input("Tomas"), Wait);
        OnlyTomas(app);
        app.WaitForAssertion(() => app.FindAll("tr.bb-grid-row")[0].Click(), Wait);
        app.WaitForAssertion(() => Assert.Contains("contract-status-details", Services.GetRequiredService<Microsoft.AspNetCore.Components.NavigationManager>().Uri), Wait);
        var saved = JSInterop.Invocations["localStorage.setItem"].Last().Arguments[1]!.ToString();
        Assert.Contains("\"Search\":\"Tomas\"", saved.Replace(" ", ""), StringComparison.OrdinalIgnoreCase);
        Assert.Contains($"\"Grid\":{(int)GridType.AllActive}", saved.Replace(" ", ""), StringComparison.OrdinalIgnoreCase);

        // Coming back with that grid id shows the same grid and search again.
        JSInterop.Setup<bool>("localStorage.hasOwnProperty", _ => true).SetResult(true);
        JSInterop.Setup<string>("localStorage.getItem", _ => true).SetResult(saved);
        var gridId = JSInterop.Invocations["localStorage.setItem"].Last().Arguments[0]!.ToString()!["Contract-List-".Length..];
        var back = OpenAndWait($"/contracting/contract-status-list?gridid={gridId}", "Tomas");
        OnlyTomas(back);
        Assert.Contains("mud-button-filled-primary", back.FindAll("button").First(b => b.TextContent.StartsWith("All Active")).ClassName);
    }

    private static void OnlyTomas(IRenderedComponent<App> app) => app.WaitForAssertion(() =>
    {
        Assert.NotEmpty(app.FindAll("tr.bb-grid-row"));
        Assert.All(app.FindAll("tr.bb-grid-row"), r => Assert.Contains("Tomas", r.TextContent));
    }, Wait);

    [Fact]
    public async Task Detail_level_choice_is_kept_and_shows_in_progress_after_reload()
    {
        var app = OpenAndWait($"/contracting/contract-status-details?contractDetailId={Dana}", "Select a Level");
        Click(app, "button", "Select a Level");
        Click(app, ".bb-listbox-item", "Gold");
        Click(app, ".mud-dialog button", "Apply");
        app.WaitForAssertion(() => Assert.DoesNotContain("Select a Level", app.Markup), Wait);

        var contract = await Http().GetFromJsonAsync<ContractStatus>($"api/wholesalers/{Wid}/contractstatus/{Dana}");
        var cache = await Http().GetStringAsync($"api/Contracting/GetContractCache/{contract.ContractId}");
        Assert.Contains("Ready For Review", cache);
        var reloaded = OpenAndWait($"/contracting/contract-status-details?contractDetailId={Dana}", "Enter an Upline");
        Assert.DoesNotContain("Select a Level", reloaded.Markup);
    }

    [Fact]
    public async Task Requirement_answers_are_checked_by_the_server()
    {
        var contract = await Http().GetFromJsonAsync<ContractStatus>($"api/wholesalers/{Wid}/contractstatus/{Dana}");
        var upline = contract.ContractRequirements.First(r => r.Action.Value == RequirementAction.EnterUpline.Value);
        var url = $"api/contracting/{contract.ContractId}/requirements/{upline.RequirementId}";
        Assert.Equal(HttpStatusCode.BadRequest, (await Http().PutAsync(url + "/surelc", null)).StatusCode); // asks for an upline
        Assert.Equal(HttpStatusCode.BadRequest, (await Http().PutAsJsonAsync(url + "/upline", new { upline = new string('x', 101) })).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await Http().PutAsync($"api/contracting/{Guid.NewGuid()}/requirements/{upline.RequirementId}/surelc", null)).StatusCode);
        Assert.True((await Http().PutAsJsonAsync(url + "/upline", new { upline = "Lansator 123" })).IsSuccessStatusCode);
    }

    [Fact]
    public void Deriving_marks_action_needed_only_while_the_agent_side_must_act()
    {
        var requirement = new ContractRequirement { ResponsibleParty = ResponsibleParty.Agent, CRMRequirementStatus = CRMRequirementStatus.WithResponsibleParty };
        var contract = new ContractStatus { CurrentStatus = ContractStatusType.NIGO, ContractRequirements = [requirement] };
        contract.SetDerivedStatuses(UserRoleLevel.Wholesaler);
        Assert.Equal(DerivedContractStatus.ActionNeeded, contract.DerivedContractStatus);
        requirement.ResponsibleParty = ResponsibleParty.Contracting;
        requirement.CRMRequirementStatus = CRMRequirementStatus.ReadyForReview;
        contract.ReDeriveStatuses();
        Assert.Equal(DerivedRequirementStatus.InProgress, requirement.DerivedRequirementStatus);
        Assert.Equal(DerivedContractStatus.InProgress, contract.DerivedContractStatus);
        contract.CurrentStatus = ContractStatusType.Terminated;
        contract.ReDeriveStatuses();
        Assert.Equal(DerivedContractStatus.Inactive, contract.DerivedContractStatus);
    }

    [Fact]
    public async Task Upload_over_50_MB_is_refused_with_its_name()
    {
        var validator = Services.GetRequiredService<FluentValidation.IValidator<UploadRequiredDocumentModel>>();
        var result = await validator.ValidateAsync(new UploadRequiredDocumentModel(new File("big.pdf", 60L << 20), 50 << 20));
        Assert.Contains("big.pdf", Assert.Single(result.Errors).ErrorMessage);
        Assert.True((await validator.ValidateAsync(new UploadRequiredDocumentModel(new File("ok.pdf", 50 << 20), 50 << 20))).IsValid);
    }

    [Fact]
    public async Task Export_marks_action_needed_rows()
    {
        var contracts = await Http().GetFromJsonAsync<List<ContractStatus>>($"api/wholesalers/{Wid}/contractstatus");
        contracts.ForEach(c => c.SetDerivedStatuses(UserRoleLevel.Wholesaler));
        var export = Services.GetRequiredService<IContractingListExport>();
        var inProgress = contracts.Where(c => c.DerivedContractStatus == DerivedContractStatus.ActionNeeded).ToList();
        using var xlsx = await export.CreateExcelFileAsync(inProgress, [], [], false);
        using var package = new OfficeOpenXml.ExcelPackage(xlsx);
        var sheet = package.Workbook.Worksheets["Contract List"];
        Assert.Equal("Action Needed", sheet.Cells["J2"].Text);
        Assert.Equal(OfficeOpenXml.Style.ExcelFillStyle.Solid, sheet.Row(2).Style.Fill.PatternType);
        Assert.Matches(@"^ContractsList_\d\d_\d\d_\d{4}\.xlsx$", export.DateStampedFileName());
    }

    [Fact]
    public void Training_shows_the_agency_view_and_opens_a_guide()
    {
        var app = OpenAndWait("/contracting/contracting-training", "Agent Training Videos");
        Click(app, "a, button, span, div", "Training Guide");
        app.WaitForAssertion(() => JSInterop.VerifyInvoke("FileOperations.openNewTab"), Wait);
    }

    [Fact]
    public void Documents_view_lists_previews_and_downloads_a_contract_attachment()
    {
        var view = Render<SolsaTec.Client.Shared.Views.ContractDocumentsView>(p => p.Add(x => x.ContractSummaryViewModel,
            new SolsaTec.Shared.ContractSummaryViewModel { ContractId = Guid.Parse("53320387-8D95-5DBE-986B-0A862C879DFB"), AgentName = "Dana Whitfield" }));
        view.WaitForAssertion(() => Assert.Contains("Carrier Appointment Packet", view.Markup), Wait);
        Menu(view, "Preview"); // the 7-page packet: 5 pages, then the rest on "Load more pages"
        view.WaitForAssertion(() => Assert.Equal(5, JSInterop.Invocations["FileOperations.getBlobUrl"].Count), Wait);
        view.WaitForAssertion(() => view.FindAll("button").First(b => b.TextContent.Contains("Load more pages") && !b.HasAttribute("disabled")).Click(), Wait);
        view.WaitForAssertion(() => Assert.Equal(7, JSInterop.Invocations["FileOperations.getBlobUrl"].Count), Wait);
        Menu(view, "Download");
        view.WaitForAssertion(() => Assert.EndsWith(".pdf", JSInterop.VerifyInvoke("FileOperations.saveFile").Arguments[1]!.ToString()), Wait);
    }

    private static void Menu<T>(IRenderedComponent<T> view, string item) where T : Microsoft.AspNetCore.Components.IComponent
    {
        view.FindAll(".k-button, button").First(b => b.InnerHtml.Contains("icon-elipses-vertical-icon")).Click();
        view.WaitForAssertion(() => view.FindAll("button.list-group-item").First(b => b.TextContent.Trim() == item).Click(), Wait);
    }

    [Fact]
    public async Task Pending_contracts_grid_opens_documents_and_the_attach_form()
    {
        var pending = await Http().GetFromJsonAsync<List<SolsaTec.Shared.OpenApiClients.Policies.PendingContract>>($"policy-api/wholesalers/{Wid}/contracts/pending");
        SolsaTec.Shared.OpenApiClients.Policies.PendingContract viewed = null;
        var grid = Render<SolsaTec.Client.Shared.Grids.AgentContractingGridV3>(p => p.Add(x => x.AgentContracts, pending).Add(x => x.OnViewDocuments, c => viewed = c));
        grid.WaitForAssertion(() => Assert.Contains(pending[0].CarrierName, grid.Markup), Wait);
        Menu(grid, "View Documents");
        Assert.Contains(viewed, pending);
        Menu(grid, "Attach Document");
        grid.WaitForAssertion(() => Assert.Contains("Attach Documents", grid.Markup), Wait);
    }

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
        Assert.Equal(HttpStatusCode.Forbidden, (await Http().GetAsync("api/wholesalers/5D3F8A21-7B64-4C1E-9F02-8A6B3C1D4E57/contractstatus")).StatusCode);
        var app = Open("/contracting/contract-status-list");
        app.WaitForAssertion(() => Assert.Contains("Sorry, there's nothing at this address.", app.Markup), TimeSpan.FromSeconds(20));
    }
}
