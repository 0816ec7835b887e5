/*
 * Builds a single-sheet Excel contract list from three caller-supplied groups: in progress, active
 * and inactive. The groups are mapped to one flat string DTO and concatenated in that order. Each
 * group takes its status date from a different field. The ActionNeededStatus column buckets each
 * current status through three fixed status sets. After loading, the in-progress rows whose
 * derived status is ActionNeeded are shaded light red, and their requirements are written into
 * column M. The placeholder headers are then replaced with display text, and the rewound stream is
 * returned.
 */
using SolsaTec.Shared.Enums;
using ContractingEnums = SolsaTec.Shared.Enums.ContractingEnums;
using SolsaTec.Shared.Models.ContractingModels;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System.Drawing;
using System.Text.RegularExpressions;

namespace SolsaTec.Client.Shared.Exports;
public class ContractingListExport : IContractingListExport
{
    /// <summary>
    /// These three sets drive ActionNeededStatus, matching on each ContractStatusType's Value. A
    /// status in none of them gets an empty bucket.
    /// </summary>
    readonly HashSet<int> _inProgressStatuses = new()
        {
            ContractStatusType.Review.Value,
            ContractStatusType.NIGO.Value,
            ContractStatusType.CarrierNIGO.Value,
            ContractStatusType.AwaitingStatus.Value,
            ContractStatusType.Received.Value,
            ContractStatusType.QAReview.Value
        };

    readonly HashSet<int> _activeStatuses = new()
        {
            ContractStatusType.Active.Value,
            ContractStatusType.JustInTime.Value
        };

    readonly HashSet<int> _recentlyInactiveStatuses = new()
        {
            ContractStatusType.Withdrawn.Value,
            ContractStatusType.Terminated.Value,
            ContractStatusType.Inactive.Value,
            ContractStatusType.Transferred.Value,
            ContractStatusType.Declined.Value,
            ContractStatusType.Released.Value,
        };

    /// <summary>
    /// Datestamps the file with the name ContractsList_MM_dd_yyyy
    /// </summary>
    /// <returns>A string stamped ContractsList_MM_dd_yyyy.xlsx</returns>
    public string DateStampedFileName()
    {
        // Uses the local clock with zero-padded month and day, separated by underscores so the
        // name has no slashes.
        return $"ContractsList_{DateTime.Now:MM_dd_yyyy}.xlsx";
    }
    /// <summary>
    /// The three groups fill column L from different fields. In-progress rows use LastModifiedDate,
    /// active rows use EffectiveDate, and inactive rows use TerminatedDate. A null date or
    /// DateTime.MinValue leaves the cell empty.
    /// </summary>
    public async Task<MemoryStream> CreateExcelFileAsync(List<ContractStatus> contractListInProgress, List<ContractStatus> contractListActive, List<ContractStatus> contractListInactive, bool isForAgent)
    {
        var ms = new MemoryStream(); // Create a memory stream
        using (var excelPackage = new ExcelPackage())
        {
            // ContractType reads "ContractedAs.Name: ContractedAsName", or is empty when
            // ContractedAsName is null. The regex puts a space between a lowercase letter and a
            // following capital, so "SentToCarrier" becomes "Sent To Carrier". It expects exactly
            // one progress entry with ActiveStatus true, and SingleOrDefault throws if there are
            // several.
            List<ContractListExcelDto> inProgressObjectToExport = contractListInProgress.Select(x => new ContractListExcelDto
            {
                AgentName = x.AgentName ?? string.Empty,
                ContractType = x.ContractedAsName is null ? string.Empty : x.ContractedAs.Name + ": " + x.ContractedAsName,
                CarrierName = x.CarrierName ?? string.Empty,
                LOB = x.LineOfBusiness ?? string.Empty,
                NPN = x.Npn ?? string.Empty,
                AgentNumber = x.AgentNumber ?? string.Empty,
                Level = x.Level ?? string.Empty,
                ImmediateUpline = x.ImmediateUpline ?? string.Empty,
                ContractStatus = x.CurrentStatus.Name ?? string.Empty,
                ActionNeededStatus = x.CurrentStatus is null ? string.Empty : ActionNeededStatus(x.CurrentStatus, x.DerivedContractStatus),
                ContractProgressState = Regex.Replace(x.ProgressHistory.SingleOrDefault(p => p.ActiveStatus == true)!.ProgressState.ToString(), "([a-z])([A-Z])", "$1 $2") ?? string.Empty,
                StatusDate = x.LastModifiedDate != null && x.LastModifiedDate != DateTime.MinValue ? x.LastModifiedDate!.Value.ToShortDateString() : string.Empty,
            }).ToList();
            // This projection matches the in-progress one except that the status date comes from
            // EffectiveDate.
            List<ContractListExcelDto> activeObjectToExport = contractListActive.Select(x => new ContractListExcelDto
            {
                AgentName = x.AgentName ?? string.Empty,
                ContractType = x.ContractedAsName is null ? string.Empty : x.ContractedAs.Name + ": " + x.ContractedAsName,
                CarrierName = x.CarrierName ?? string.Empty,
                LOB = x.LineOfBusiness ?? string.Empty,
                NPN = x.Npn ?? string.Empty,
                AgentNumber = x.AgentNumber ?? string.Empty,
                Level = x.Level ?? string.Empty,
                ImmediateUpline = x.ImmediateUpline ?? string.Empty,
                ContractStatus = x.CurrentStatus.Name ?? string.Empty,
                ActionNeededStatus = x.CurrentStatus is null ? string.Empty : ActionNeededStatus(x.CurrentStatus, x.DerivedContractStatus),
                ContractProgressState = Regex.Replace(x.ProgressHistory.SingleOrDefault(p => p.ActiveStatus == true)!.ProgressState.ToString(), "([a-z])([A-Z])", "$1 $2") ?? string.Empty,
                StatusDate = x.EffectiveDate != null && x.EffectiveDate != DateTime.MinValue ? x.EffectiveDate!.Value.ToShortDateString() : string.Empty,
            }).ToList();
            // This projection matches the in-progress one except that the status date comes from
            // TerminatedDate.
            List<ContractListExcelDto> inactiveObjectToExport = contractListInactive.Select(x => new ContractListExcelDto
            {
                AgentName = x.AgentName ?? string.Empty,
                ContractType = x.ContractedAsName is null ? string.Empty : x.ContractedAs.Name + ": " + x.ContractedAsName,
                CarrierName = x.CarrierName ?? string.Empty,
                LOB = x.LineOfBusiness ?? string.Empty,
                NPN = x.Npn ?? string.Empty,
                AgentNumber = x.AgentNumber ?? string.Empty,
                Level = x.Level ?? string.Empty,
                ImmediateUpline = x.ImmediateUpline ?? string.Empty,
                ContractStatus = x.CurrentStatus.Name ?? string.Empty,
                ActionNeededStatus = x.CurrentStatus is null ? string.Empty : ActionNeededStatus(x.CurrentStatus, x.DerivedContractStatus),
                ContractProgressState = Regex.Replace(x.ProgressHistory.SingleOrDefault(p => p.ActiveStatus == true)!.ProgressState.ToString(), "([a-z])([A-Z])", "$1 $2") ?? string.Empty,
                StatusDate = x.TerminatedDate != null && x.TerminatedDate != DateTime.MinValue ? x.TerminatedDate!.Value.ToShortDateString() : string.Empty,
            }).ToList();

            // In-progress rows must stay first. The highlight loop below maps
            // contractListInProgress[i] straight to sheet row i + 2.
            inProgressObjectToExport.AddRange(activeObjectToExport);
            inProgressObjectToExport.AddRange(inactiveObjectToExport);


            var contractSheet = excelPackage.Workbook.Worksheets.Add("Contract List");
            //Loads the data in.
            contractSheet.Cells["A1"].LoadFromCollection(inProgressObjectToExport, true);

            //Bold the first row
            contractSheet.Row(1).Style.Font.Bold = true;

            // The bound is fixed at 13: twelve DTO columns (A–L) plus the requirements column M.
            // Column 12 (L) holds the status date and gets the date format. All other columns get
            // the Text format "@".
            for (int i = 1; i <= 13; i++)
            {
                if (i == 12)
                {
                    contractSheet.Column(i).Style.Numberformat.Format = "mm-dd-yy";
                }
                else
                {
                    contractSheet.Column(i).Style.Numberformat.Format = "@";
                }
            }

            // ARGB value with alpha 176 over a light red.
            var lightRedBackground = Color.FromArgb(176, 253, 205, 205);

            //Highlight the record and add its requirements if it is in Action Needed status
            for (int i = 0; i < contractListInProgress.Count; i++)
            {
                // Row 1 is the header, so list index 0 lands on sheet row 2 and index 3 on row 5.
                var rowObjectIndex = i + 2;

                // Only in-progress contracts are checked. Active and inactive rows are never
                // shaded.
                if (contractListInProgress[i].DerivedContractStatus.Value == ContractingEnums.DerivedContractStatus.ActionNeeded.Value)
                {
                    contractSheet.Row(rowObjectIndex).Style.Fill.PatternType = ExcelFillStyle.Solid;
                    contractSheet.Row(rowObjectIndex).Style.Fill.BackgroundColor.SetColor(lightRedBackground);
                    // The requirements are written starting at column M of the same row. The sheet
                    // is passed by ref to ExportHelper.
                    ExportHelper.FlattenContractRequirements(contractListInProgress[i], $"M{rowObjectIndex}", ref contractSheet);
                }
            }

            // These run after the data load, replacing the property-name headers. They also create
            // the M1 header, which the DTO does not produce.
            contractSheet.Cells["A1"].Value = "Agent Name";
            contractSheet.Cells["B1"].Value = "Contract Type";
            contractSheet.Cells["C1"].Value = "Carrier Name";
            contractSheet.Cells["D1"].Value = "LOB";
            contractSheet.Cells["E1"].Value = "NPN";
            contractSheet.Cells["F1"].Value = "Agent #";
            contractSheet.Cells["G1"].Value = "Level";
            contractSheet.Cells["H1"].Value = "Immediate Upline";
            contractSheet.Cells["I1"].Value = "Status";
            contractSheet.Cells["J1"].Value = "Action Needed Status";
            contractSheet.Cells["K1"].Value = "Contract Progress";
            contractSheet.Cells["L1"].Value = "Last Modified";
            contractSheet.Cells["M1"].Value = "Outstanding Requirements";

            // Column M is widened to 200 so the flattened requirement text stays readable.
            contractSheet.Column(13).Width = 200;

            excelPackage.SaveAs(ms);
            ms.Position = 0;
            return ms;
        }

    }

    /// <summary>
    /// Maps a current status to a bucket label. For an in-progress status, the result is the
    /// derived status name, such as ActionNeeded's Name. Active and JustInTime both map to
    /// "Active". The six closed statuses map to "Recently Inactive".
    /// </summary>
    string ActionNeededStatus(ContractStatusType contractStatus, ContractingEnums.DerivedContractStatus derivedContractStatus)
    {
        if (_inProgressStatuses.Contains(contractStatus.Value))
        {
            return derivedContractStatus.Name;
        }
        else if (_activeStatuses.Contains(contractStatus.Value))
        {
            return "Active";
        }
        else if (_recentlyInactiveStatuses.Contains(contractStatus.Value))
        {
            return "Recently Inactive";
        }
        // A status found in none of the three sets gets an empty cell.
        return "";
    }

    /// <summary>
    ///Object created as an Excel DTO to control display order and names.
    /// </summary>
    class ContractListExcelDto
    {
        /// <summary>
        /// Declaration order fixes columns A through L. Reordering these properties would misalign
        /// the hard-coded headers, the column-12 date format and the column-M requirements.
        /// </summary>
        public string AgentName { get; set; } = string.Empty;
        public string ContractType { get; set; } = string.Empty;
        public string CarrierName { get; set; } = string.Empty;
        public string LOB { get; set; } = string.Empty;
        public string NPN { get; set; } = string.Empty;
        public string AgentNumber { get; set; } = string.Empty;
        public string Level { get; set; } = string.Empty;
        public string ImmediateUpline { get; set; } = string.Empty;
        public string ContractStatus { get; set; } = string.Empty;
        public string ActionNeededStatus { get; set; } = string.Empty;
        public string ContractProgressState { get; set; } = string.Empty;
        public string StatusDate { get; set; } = string.Empty;
    }
}
