/*
 * Builds the life pending-cases Excel export. Each PendingCase is copied into a flat
 * LifeStatusExcelDto and loaded into one EPPlus worksheet starting at A1. The sheet is then
 * formatted column by column, alerted rows are tinted, and two requirement columns are filled
 * through ExportHelper. Header text is written after the data so the display names replace the
 * property-name headers. For agent-facing exports the agent column is removed last. The finished
 * workbook comes back as a rewound MemoryStream that the caller owns.
 */
using SolsaTec.Shared.OpenApiClients.Policies;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

namespace SolsaTec.Client.Shared.Exports
{
    public class LifeStatusUpdatesExport : IStatusUpdatesExport
    {
        /// <summary>
        /// Property order here fixes the column order from A through N, because LoadFromCollection
        /// lays properties out left to right. The column numbers used in CreateExcelFile depend on
        /// this order.
        /// </summary>
        public class LifeStatusExcelDto
        {
            public string AgentName { get; set; }
            public string ClientName { get; set; }
            public string CarrierName { get; set; }
            public string Product { get; set; }
            public string ProductType { get; set; }
            public string PolicyNumber { get; set; }
            public string PremiumMode { get; set; }
            public decimal? Premium { get; set; }
            public decimal? PremiumTarget { get; set; }
            public decimal? FaceAmount { get; set; }
            public DateTime? ReceivedDate { get; set; }
            public DateTime? LastModifiedOn { get; set; }
            public string ApplicationStatus { get; set; }
            public string CaseRequirements { get; set; }
        }

        /// <summary>
        /// Uses the local clock, giving LifeStatusReport_ followed by month, day and four-digit
        /// year joined by underscores.
        /// </summary>
        public string DateStampedFileName() => $"LifeStatusReport_{DateTime.Now:MM_dd_yyyy}.xlsx";

        public MemoryStream CreateExcelFile(IReadOnlyList<PendingCase> caseReqList, bool isForAgent)
        {
            var memoryStream = new MemoryStream();

            using (var excelPackage = new ExcelPackage())
            {
                // CaseRequirements is left empty so that column N starts blank; the requirement
                // text is written into N and O for each row further down.
                var formed = caseReqList.Select(x => new LifeStatusExcelDto
                {
                    AgentName = x.FormedAgentName,
                    ClientName = x.ClientName,
                    CarrierName = x.CarrierName,
                    Product = x.Product,
                    ProductType = x.ProductType,
                    PolicyNumber = x.PolicyNumber,
                    PremiumMode = x.PremiumMode,
                    Premium = x.Premium,
                    PremiumTarget = x.PremiumTarget,
                    FaceAmount = x.FaceAmount,
                    ReceivedDate = x.ReceivedDate,
                    LastModifiedOn = x.CaseLastModifiedOn,
                    ApplicationStatus = x.StageName,
                    CaseRequirements = ""    
                }).ToList();

                var workSheet = excelPackage.Workbook.Worksheets.Add($"Pending Life New Business Cases");

                // Title Row
                workSheet.Cells["A1"].LoadFromCollection(formed, true);
                // Bolds row 1, which holds the loaded headers and the labels that overwrite them
                // later.
                workSheet.Row(1).Style.Font.Bold = true;

                // Format Body
                for (var column = 1; column <= 14; column++)
                {
                    // Columns 11 and 12 are K and L, the two dates. Columns 1 to 7, 13 and 14 get
                    // text format. Only columns 8 to 10 (Premium, Premium Target, Face Amount)
                    // fall through to the accounting format. This loop leaves column 15 untouched.
                    if (column == 11 || column == 12)
                    {
                        //Received Date and Last Modfiy On
                        workSheet.Column(column).Style.Numberformat.Format = "mm-dd-yy";
                    }
                    else if (column < 8 || column > 10)
                    {
                        //Text
                        workSheet.Column(column).Style.Numberformat.Format = "@";
                    }
                    else
                    {
                        //Premium Amounts
                        workSheet.Column(column).Style.Numberformat.Format = @"_($* #,##0.00_);_($* (#,##0.00);_($* "" - ""??_);_(@_)";
                    }
                }

                var pinkRowColorCode = Color.FromArgb(176, 253, 205, 205);
                for (var row = 0; row < caseReqList.Count; row++)
                {
                    // Excel rows are 1-based and row 1 holds headers, so list index 0 maps to row
                    // 2, and the first case's requirements go to N2 and O2.
                    var convertedRow = row + 2;
                    if (caseReqList[row].IsAlerted)
                    {
                        workSheet.Row(convertedRow).Style.Fill.PatternType = ExcelFillStyle.Solid;
                        workSheet.Row(convertedRow).Style.Fill.BackgroundColor.SetColor(pinkRowColorCode);
                    }

                    ExportHelper.FlattenPendingRequirements(caseReqList[row], $"N{convertedRow}", ref workSheet);
                    ExportHelper.FlattenFulfilledRequirements(caseReqList[row], $"O{convertedRow}", ref workSheet);
                }

                //HEADERS ****
                workSheet.Cells["A1"].Value = "Agent Name";
                workSheet.Cells["B1"].Value = "Client Name";
                workSheet.Cells["C1"].Value = "Carrier";
                workSheet.Cells["D1"].Value = "Product";
                workSheet.Cells["E1"].Value = "Product Type";
                workSheet.Cells["F1"].Value = "Policy Number";
                workSheet.Cells["G1"].Value = "Premium Mode";
                workSheet.Cells["H1"].Value = "Premium";
                workSheet.Cells["I1"].Value = "Premium Target";
                workSheet.Cells["J1"].Value = "Face Amount";
                workSheet.Cells["K1"].Value = "Received Date";
                workSheet.Cells["L1"].Value = "Last Modified Date";
                workSheet.Cells["M1"].Value = "Status Reason";
                workSheet.Cells["N1"].Value = "Requirements";
                // N1 ends up as Pending Requirements, matching the pending text written into
                // column N; O1 names the fulfilled column.
                workSheet.Cells["N1"].Value = "Pending Requirements";
                workSheet.Cells["O1"].Value = "Fulfilled Requirements";

                //Auto-width doesn't seem to be working. Hardcoding it for the time being.
                workSheet.Column(14).Width = 200;
                workSheet.Column(15).Width = 200;

                // DELETE AGENT COLUMN IF FOR AGENT
                if (isForAgent)
                {
                    // Runs after all formatting and header work so that the fixed column numbers
                    // above still refer to the right columns. Every column then shifts one place
                    // left, and Client Name becomes column A.
                    workSheet.DeleteColumn(1);
                }

                excelPackage.SaveAs(memoryStream);
                // Rewinds so the caller reads the workbook from the start; the stream lies outside
                // the using block and is not disposed here.
                memoryStream.Position = 0;
            }

            return memoryStream;
        }
    }
}
