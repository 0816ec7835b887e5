/*
 * Builds an in-memory Excel workbook listing pending contracts. Each PendingContract is copied
 * into a private row DTO, and EPPlus uses that DTO's DisplayName attributes as header text when it
 * loads the collection. The requirements checklist is flattened into one text cell by
 * ExportHelper. A staff export is sorted by status rank and then by agent name. An agent export
 * keeps the input order, names the sheet after the first contract's agent, and drops the agent
 * name and number columns.
 */
using System.ComponentModel;
using OfficeOpenXml;
using SolsaTec.Shared.Models;
using SolsaTec.Shared.Services;
using SolsaTec.Shared.OpenApiClients.Policies;

namespace SolsaTec.Client.Shared.Exports;

public class ContractStatusUpdatesExport
{

    private readonly IHttpFeatureFlagService _featureFlagService;

    /// <summary>
    /// The same header strings feed the DTO's DisplayName attributes and the header lookups in the
    /// formatting loop. Changing one of them renames the header and moves the lookup with it, so
    /// the two stay in step.
    /// </summary>
    const string AgentNameDisplay = "Agent Name";
    const string ContractTypeDisplay = "Contract Type";
    const string CarrierNameDisplay = "Carrier Name";
    const string InsuranceLineDisplay = "LOB";
    const string AgentNumberDisplay = "Agent #";
    const string LevelDisplay = "Level";
    const string UplineNameDisplay = "Immediate Upline";
    const string ContractStatusDisplay = "Status";
    const string LastChangeDateDisplay = "Status Date";
    const string RequirementsDisplay = "Outstanding Requirements";
    const string NpnDisplay = "NPN";

    public ContractStatusUpdatesExport(IHttpFeatureFlagService featureFlagService)
    {
        _featureFlagService = featureFlagService;
    }

    /// <summary>
    /// Rows are built in input order and only then re-sorted. The ExcelPackage is disposed when the
    /// method ends, but the returned MemoryStream stays open and belongs to the caller.
    /// </summary>
    public async Task<MemoryStream> CreateExcelFileAsync(IReadOnlyList<PendingContract> pendingContracts, bool isForAgent)
    {
        var ms = new MemoryStream();  // Create a memory stream
        using (var excelPackage = new ExcelPackage())
        {
            List<ContractStatusExcelDTO> dataToExport = new();

            foreach (var pendingContract in pendingContracts)
            {
                dataToExport.Add(new ContractStatusExcelDTO
                {
                    AgentName = pendingContract.AgentName,
                    ContractType = pendingContract.ContractType,
                    CarrierName = pendingContract.CarrierName,
                    InsuranceLine = pendingContract.InsuranceLine,
                    AgentNumber = pendingContract.AgentNumber,
                    Level = pendingContract.Level,
                    UplineName = pendingContract.ImmediateUpline,
                    ContractStatus = pendingContract.ContractStatus,
                    LastChangeDate = pendingContract.LastChangeDate,
                    Requirements = ExportHelper.FlattenContractChecklist(pendingContract.Requirements, isForAgent),
                    Npn = pendingContract.Npn
                });
            }
            // An agent export keeps the caller's row order. Every other export is ranked by
            // OrderRows.
            if (!isForAgent)
            {
                dataToExport = OrderRows(dataToExport);
            }

            ExcelWorksheet contractStatusSheet;
            if (isForAgent)
            {
                // The sheet is named after the first contract's agent. With an empty list, the ?.
                // yields null, which interpolates as nothing, so the name becomes "Pending
                // Contracts - ".
                contractStatusSheet = excelPackage.Workbook.Worksheets.Add($"Pending Contracts - {pendingContracts.FirstOrDefault()?.AgentName}");
            }
            else
            {
                contractStatusSheet = excelPackage.Workbook.Worksheets.Add("Pending Contracts");
            }

            //Loads the data in.
            contractStatusSheet.Cells["A1"].LoadFromCollection(dataToExport, true);

            //Bold the first row
            contractStatusSheet.Row(1).Style.Font.Bold = true;

            // Columns are found by header text, not by position, so the date format follows the
            // Status Date column wherever its property sits in the DTO. Dimension.Columns is
            // re-read on every pass, so the bound shrinks as agent columns are deleted.
            for (int i = 1; i <= contractStatusSheet.Dimension.Columns; i++)
            {
                var name = contractStatusSheet.Cells[1, i].GetValue<string>();
                if (name.Equals(LastChangeDateDisplay, StringComparison.OrdinalIgnoreCase))
                {
                    contractStatusSheet.Column(i).Style.Numberformat.Format = "mm-dd-yy";
                }
                else
                {
                    // "@" is Excel's Text number format. It applies to every column whose header
                    // is not Status Date.
                    contractStatusSheet.Column(i).Style.Numberformat.Format = "@";
                }

                //remove the agent columns when exporting for an agent
                if (isForAgent)
                {
                    if(name.Equals(AgentNameDisplay, StringComparison.OrdinalIgnoreCase)
                        || name.Equals(AgentNumberDisplay, StringComparison.OrdinalIgnoreCase))
                    {
                        // Deleting a column shifts the later columns left. The i-- makes the next
                        // pass re-read this same index, which now holds the following header, so
                        // no column is skipped.
                        contractStatusSheet.DeleteColumn(i);
                        i--;
                    }

                }
            }

            excelPackage.SaveAs(ms);
            // The stream is rewound so the caller reads the workbook from its first byte rather
            // than from the end left by SaveAs.
            ms.Position = 0;
            return ms;
        }

    }

    /// <summary>
    /// The rank table lists action-needed states first and closed ones last. The dictionary uses
    /// the default case-sensitive comparer, so a status must match exactly to get a rank.
    /// </summary>
    private List<ContractStatusExcelDTO> OrderRows(List<ContractStatusExcelDTO> inputData)
    {
        var statuses = new Dictionary<string, int>
        {
            { "NIGO", 1 },
            { "Carrier NIGO", 2 },
            { "Received", 3 },
            { "Review", 4 },
            { "Withdrawn", 5 },
            { "Just In Time", 6 },
            { "Awaiting Status", 7 },
            { "Active", 8 },
            { "Declined", 9 },
            { "Inactive", 10 },
            { "Released", 11 },
            { "Terminated", 12 },
            { "Transferred", 13 }
        };

        // A status missing from the table ranks int.MaxValue and sorts after all known ones. For
        // example, "Review" (4) comes before "Active" (8), which comes before an unlisted status.
        // Rows with equal rank are then ordered by agent name.
        return inputData
            .OrderBy(i => statuses.TryGetValue(i.ContractStatus, out var status) ? status : int.MaxValue)
            .ThenBy(i => i.AgentName)
            .ToList();
    }

    /// <summary>
    ///Object created as an Excel DTO to control display order and names.
    /// </summary>
    class ContractStatusExcelDTO
    {
        /// <summary>
        /// Columns follow property declaration order, not the initializer order in
        /// CreateExcelFileAsync. That puts NPN between LOB and Agent # here.
        /// </summary>
        [DisplayName(AgentNameDisplay)]
        public string? AgentName { get; set; }

        [DisplayName(ContractTypeDisplay)]
        public string? ContractType { get; set; }

        [DisplayName(CarrierNameDisplay)]
        public string? CarrierName { get; set; }

        [DisplayName(InsuranceLineDisplay)]
        public string? InsuranceLine { get; set; }

        [DisplayName(NpnDisplay)]
        public string? Npn { get; set; }

        [DisplayName(AgentNumberDisplay)]
        public string? AgentNumber { get; set; }

        [DisplayName(LevelDisplay)]
        public string? Level { get; set; }

        [DisplayName(UplineNameDisplay)]
        public string? UplineName { get; set; }

        [DisplayName(ContractStatusDisplay)]
        public string? ContractStatus { get; set; }

        [DisplayName(LastChangeDateDisplay)]
        public DateTime? LastChangeDate { get; set; }

        [DisplayName(RequirementsDisplay)]
        public string? Requirements { get; set; }
    }
}
