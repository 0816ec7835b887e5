/*
 * Builds an Excel workbook of pending annuity cases, one row per case, and returns it as an
 * in-memory stream along with a date-stamped file name. The cases are projected into a flat DTO
 * whose property order fixes the column layout. The sheet is then shaped in a set order: column
 * number formats, per-row alert shading and requirement text, header captions, and widths.
 * Removing the agent column comes last so that every hard-coded column letter and number before it
 * still points at the right column.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using SolsaTec.Shared.OpenApiClients.Policies;
using OfficeOpenXml;
using OfficeOpenXml.Style;

namespace SolsaTec.Client.Shared.Exports;

public class AnnuityStatusUpdatesExport : IStatusUpdatesExport
{
    /// <summary>
    /// Uses the local clock, so the name carries month, day and four-digit year separated by
    /// underscores, matching the underscores elsewhere in the name.
    /// </summary>
    public string DateStampedFileName()
    {
        return $"AnnuityStatusReport_{DateTime.Now:MM_dd_yyyy}.xlsx";
    }

    public MemoryStream CreateExcelFile(IReadOnlyList<PendingCase> caseReqList, bool isForAgent)
    {
        // These 1-based column numbers follow the property order of AnnuityStatusExcelDto, since
        // LoadFromCollection writes one column per property in declaration order.
        const int agentNameColumn = 1;
        const int clientNameColumn = 2;
        const int carrierNameColumn = 3;
        const int productColumn = 4;
        const int policyNumberColumn = 5;
        const int premiumColumn = 6;
        const int splitColumn = 7;
        const int signedDateColumn = 8;
        const int lastModifiedOnColumn = 9;
        const int applicationStatusColumn = 10;
        const int pendingRequirementsColumn = 11;
        const int fulfilledRequirementsColumn = 12;

        var mem = new MemoryStream();
        using (var xlPackage = new ExcelPackage())
        {
            // CaseRequirements is left empty here; its column K is later filled per row by
            // ExportHelper, and column L gets fulfilled requirements there too.
            var caseList = caseReqList.Select(x => new AnnuityStatusExcelDto
            {
                AgentName = x.FormedAgentName,
                ClientName = x.ClientName,
                CarrierName = x.CarrierName,
                Product = x.Product,
                PolicyNumber = x.PolicyNumber,
                Premium = x.Premium,
                Split = x.Split,
                SignedDate = x.SignedDate,
                LastModifiedOn = x.CaseLastModifiedOn,
                ApplicationStatus = x.StageName,
                CaseRequirements = ""
            }).ToList();

            var worksheet = xlPackage.Workbook.Worksheets.Add("Pending Annuity New Business Cases");
            // Passing true writes property names into row 1 and data from row 2; those captions
            // are replaced with readable headers further down.
            worksheet.Cells["A1"].LoadFromCollection(caseList, true);
            worksheet.Row(1).Style.Font.Bold = true;

            // Every column from 1 to 13 gets an explicit format; anything not premium or a date
            // falls to "@", so Excel keeps values such as policy numbers as text.
            for (var columnIndex = 1; columnIndex <= 13; columnIndex++)
            {
                switch (columnIndex)
                {
                    case premiumColumn:
                        // Accounting format with a dollar sign, negatives in parentheses and a
                        // dash for zero.
                        worksheet.Column(columnIndex).Style.Numberformat.Format =
                            "_($* #,##0.00_);_($* (#,##0.00);_($* \" - \"??_);_(@_)";
                        break;
                    case signedDateColumn:
                        worksheet.Column(columnIndex).Style.Numberformat.Format = "mm-dd-yy";
                        break;
                    case lastModifiedOnColumn:
                        worksheet.Column(columnIndex).Style.Numberformat.Format = "mm-dd-yy";
                        break;
                    default:
                        worksheet.Column(columnIndex).Style.Numberformat.Format = "@";
                        break;
                }
            }

            // A light red fill with partial alpha, used to highlight alerted cases.
            var alertedColor = Color.FromArgb(176, 253, 205, 205);
            for (var caseIndex = 0; caseIndex < caseReqList.Count; caseIndex++)
            {
                // Data starts on row 2 because row 1 holds the headers, so case index 0 maps to
                // row 2 and writes to K2 and L2.
                var currentRow = caseIndex + 2;

                if (caseReqList[caseIndex].IsAlerted)
                {
                    worksheet.Row(currentRow).Style.Fill.PatternType = ExcelFillStyle.Solid;
                    worksheet.Row(currentRow).Style.Fill.BackgroundColor.SetColor(alertedColor);
                }

                ExportHelper.FlattenPendingRequirements(caseReqList[caseIndex], $"K{currentRow}", ref worksheet);
                ExportHelper.FlattenFulfilledRequirements(caseReqList[caseIndex], $"L{currentRow}", ref worksheet);
            }

            // Headers are written after LoadFromCollection, otherwise its property-name captions
            // would overwrite them.
            worksheet.Cells["A1"].Value = "Agent Name";
            worksheet.Cells["B1"].Value = "Client Name";
            worksheet.Cells["C1"].Value = "Carrier";
            worksheet.Cells["D1"].Value = "Product";
            worksheet.Cells["E1"].Value = "Policy Number";
            worksheet.Cells["F1"].Value = "Premium";
            worksheet.Cells["G1"].Value = "Split";
            worksheet.Cells["H1"].Value = "Signed Date";
            worksheet.Cells["I1"].Value = "Last Modified Date";
            worksheet.Cells["J1"].Value = "Application Status";
            worksheet.Cells["K1"].Value = "Pending Requirements";
            worksheet.Cells["L1"].Value = "Fulfilled Requirements";

            worksheet.Column(11).Width = 200;
            worksheet.Column(12).Width = 200;

            // Deleting column A shifts every column one to the left, so this must stay after all
            // addressing by letter and number above.
            if (isForAgent)
                worksheet.DeleteColumn(1);

            // Resetting Position lets the caller read from the start. The stream is outside the
            // using block and stays open, so the caller owns and disposes it.
            xlPackage.SaveAs(mem);
            mem.Position = 0;
        }

        return mem;
    }

    /// <summary>
    /// Property order here is the column order of the sheet; reordering or adding properties moves
    /// the columns that the constants and cell letters above assume.
    /// </summary>
    public class AnnuityStatusExcelDto
    {
        public string AgentName { get; set; }
        public string ClientName { get; set; }
        public string CarrierName { get; set; }
        public string Product { get; set; }
        public string PolicyNumber { get; set; }
        public decimal? Premium { get; set; }
        public string Split { get; set; }
        public DateTime? SignedDate { get; set; }
        public DateTime? LastModifiedOn { get; set; }
        public string ApplicationStatus { get; set; }
        public string CaseRequirements { get; set; }
    }
}
