/*
 * Produces a single-sheet Excel report of commission statements and returns it as a rewound memory
 * stream. Statements are sorted, a styled two-colour header row is laid down through
 * SetFullDataHeaderCell, and then each statement fills one row from row 2 with dates, rounded
 * money amounts and a joined agency hierarchy. Column letters are hard-coded in both the header
 * and row code, so the two must be changed together. The stream is created outside the package's
 * using block and returned open, leaving disposal to the caller.
 */
using BICommission.DTO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using SolsaTec.Client.Extensions;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System.Drawing;
using System.Globalization;

namespace SolsaTec.Client.Shared.Exports
{
    public class CommissionStatementsExport
    {
        public MemoryStream CreateExcelFile(
            List<CommissionStatementDTO> commissionStatements
        )
        {
            
            var mem = new MemoryStream();
            using (ExcelPackage xlPackage = new ExcelPackage())
            {
                // Newest transactions come first; ties are grouped by carrier and then by policy
                // number, so rows for one policy on one date sit together.
                var statements = commissionStatements
                    .OrderByDescending(c => c.TransactionDate)
                    .ThenBy(c => c.CarrierName)
                    .ThenBy(c => c.PolicyNumber)
                    .ToList();
                var worksheet = xlPackage.Workbook.Worksheets.Add("Statements");
                // The darker blue marks descriptive and agency-hierarchy headers, while the
                // lighter blue marks the computed total and due columns N through W.
                var columnNameBackgroundColor = Color.FromArgb(175, 206, 235);
                var columnTotalBackgroundColor = Color.FromArgb(211, 230, 245);
                var columnHighlightColor = Color.FromArgb(255, 255, 193);

                SetFullDataHeaderCell(ref worksheet, "A1", "Carrier", columnNameBackgroundColor);
                SetFullDataHeaderCell(ref worksheet, "B1", "Transaction Date", columnNameBackgroundColor);
                SetFullDataHeaderCell(ref worksheet, "C1", "Writing Agent #", columnNameBackgroundColor);
                SetFullDataHeaderCell(ref worksheet, "D1", "Writing Agent Name", columnNameBackgroundColor);
                SetFullDataHeaderCell(ref worksheet, "E1", "LOB", columnNameBackgroundColor);
                SetFullDataHeaderCell(ref worksheet, "F1", "Issue Date", columnNameBackgroundColor);
                SetFullDataHeaderCell(ref worksheet, "G1", "Policy", columnNameBackgroundColor);
                SetFullDataHeaderCell(ref worksheet, "H1", "Product Name", columnNameBackgroundColor);
                SetFullDataHeaderCell(ref worksheet, "I1", "Client Name", columnNameBackgroundColor);
                SetFullDataHeaderCell(ref worksheet, "J1", "Premium", columnNameBackgroundColor);
                SetFullDataHeaderCell(ref worksheet, "K1", "BD", columnNameBackgroundColor);
                SetFullDataHeaderCell(ref worksheet, "L1", "BI Pmt", columnNameBackgroundColor);
                SetFullDataHeaderCell(ref worksheet, "M1", "Marketing Agreement", columnNameBackgroundColor);
                // The thick right border is applied after the helper call, so it adds to the
                // helper's bottom border and visually separates the source data from the totals
                // block.
                worksheet.Cells["M1"].Style.Border.Right.Style = ExcelBorderStyle.Thick;
                SetFullDataHeaderCell(ref worksheet, "N1", "Total Comp", columnTotalBackgroundColor);
                SetFullDataHeaderCell(ref worksheet, "O1", "Bonus", columnTotalBackgroundColor);
                SetFullDataHeaderCell(ref worksheet, "P1", "BD from Carrier", columnTotalBackgroundColor);
                SetFullDataHeaderCell(ref worksheet, "Q1", "BD from BI", columnTotalBackgroundColor);
                SetFullDataHeaderCell(ref worksheet, "R1", "Total for Calc.", columnTotalBackgroundColor);
                SetFullDataHeaderCell(ref worksheet, "S1", "WS from Carrier", columnTotalBackgroundColor);
                SetFullDataHeaderCell(ref worksheet, "T1", "O/R Due", columnTotalBackgroundColor);
                SetFullDataHeaderCell(ref worksheet, "U1", "Bonus Due", columnTotalBackgroundColor);
                SetFullDataHeaderCell(ref worksheet, "V1", "Total Due", columnTotalBackgroundColor);
                SetFullDataHeaderCell(ref worksheet, "W1", "Invoice #", columnTotalBackgroundColor);
                SetFullDataHeaderCell(ref worksheet, "X1", "Agency Hierarchy", columnNameBackgroundColor);
                // Thick right borders after V, W and X close off the totals group, the invoice
                // column and the last column.
                worksheet.Cells["V1"].Style.Border.Right.Style = ExcelBorderStyle.Thick;
                worksheet.Cells["W1"].Style.Border.Right.Style = ExcelBorderStyle.Thick;
                worksheet.Cells["X1"].Style.Border.Right.Style = ExcelBorderStyle.Thick;

                // Row numbers are rowIndex + 2 because row 1 is the header; an empty list yields a
                // header-only sheet.
                for (var rowIndex = 0; rowIndex < statements.Count; rowIndex++)
                {
                    worksheet.Cells["A" + (rowIndex + 2).ToString()].Value = statements[rowIndex].CarrierName;
                    worksheet.Cells["B" + (rowIndex + 2).ToString()].Value = statements[rowIndex].TransactionDate;
                    // Uses the current culture's short date pattern, so the displayed date format
                    // depends on the locale of the machine running the export.
                    worksheet.Cells["B" + (rowIndex + 2).ToString()].Style.Numberformat.Format = DateTimeFormatInfo.CurrentInfo.ShortDatePattern;
                    worksheet.Cells["C" + (rowIndex + 2).ToString()].Value = statements[rowIndex].AgentNumber;
                    worksheet.Cells["D" + (rowIndex + 2).ToString()].Value = statements[rowIndex].WritingAgentName;
                    worksheet.Cells["E" + (rowIndex + 2).ToString()].Value = statements[rowIndex].LineOfBusiness;
                    worksheet.Cells["F" + (rowIndex + 2).ToString()].Value = statements[rowIndex].IssueDate;
                    worksheet.Cells["F" + (rowIndex + 2).ToString()].Style.Numberformat.Format = DateTimeFormatInfo.CurrentInfo.ShortDatePattern;
                    worksheet.Cells["G" + (rowIndex + 2).ToString()].Value = statements[rowIndex].PolicyNumber;
                    worksheet.Cells["H" + (rowIndex + 2).ToString()].Value = statements[rowIndex].ProductName;
                    worksheet.Cells["I" + (rowIndex + 2).ToString()].Value = statements[rowIndex].ClientName;
                    // Rounding uses AwayFromZero, so a midpoint such as 2.345 becomes 2.35 rather
                    // than the banker's-rounding 2.34, keeping cents consistent with the usual
                    // convention.
                    worksheet.Cells["J" + (rowIndex + 2).ToString()].Value = Math.Round(statements[rowIndex].Premium, 2, MidpointRounding.AwayFromZero);
                    // Accounting format: dollar sign, thousands separators, negatives in
                    // parentheses and zero displayed as 0.
                    worksheet.Cells["J" + (rowIndex + 2).ToString()].Style.Numberformat.Format = "_($* #,##0.00_);_($* (#,##0.00);_($* \" 0 \"??_);_(@_)";
                    worksheet.Cells["K" + (rowIndex + 2).ToString()].Value = statements[rowIndex].BrokerDealer;
                    // Every occurrence of "Approved" is removed from the status before the
                    // camel-case extension splits the remainder into words.
                    worksheet.Cells["L" + (rowIndex + 2).ToString()].Value = statements[rowIndex].Status.Replace("Approved", "").ToSplitCamelCaseString();
                    worksheet.Cells["M" + (rowIndex + 2).ToString()].Value = statements[rowIndex].MarketingAgreement;
                    worksheet.Cells["N" + (rowIndex + 2).ToString()].Value = Math.Round(statements[rowIndex].TotalAllInOR, 2, MidpointRounding.AwayFromZero);
                    worksheet.Cells["N" + (rowIndex + 2).ToString()].Style.Numberformat.Format = "_($* #,##0.00_);_($* (#,##0.00);_($* \" 0 \"??_);_(@_)";
                    worksheet.Cells["O" + (rowIndex + 2).ToString()].Value = Math.Round(statements[rowIndex].AppliedCarrierBonus, 2, MidpointRounding.AwayFromZero);
                    worksheet.Cells["O" + (rowIndex + 2).ToString()].Style.Numberformat.Format = "_($* #,##0.00_);_($* (#,##0.00);_($* \" 0 \"??_);_(@_)";
                    worksheet.Cells["P" + (rowIndex + 2).ToString()].Value = Math.Round(statements[rowIndex].BDFromCarrier, 2, MidpointRounding.AwayFromZero);
                    worksheet.Cells["P" + (rowIndex + 2).ToString()].Style.Numberformat.Format = "_($* #,##0.00_);_($* (#,##0.00);_($* \" 0 \"??_);_(@_)";
                    worksheet.Cells["Q" + (rowIndex + 2).ToString()].Value = Math.Round(statements[rowIndex].BDFromBI, 2, MidpointRounding.AwayFromZero);
                    worksheet.Cells["Q" + (rowIndex + 2).ToString()].Style.Numberformat.Format = "_($* #,##0.00_);_($* (#,##0.00);_($* \" 0 \"??_);_(@_)";
                    worksheet.Cells["R" + (rowIndex + 2).ToString()].Value = Math.Round(statements[rowIndex].TotalLeftForCalc, 2, MidpointRounding.AwayFromZero);
                    worksheet.Cells["R" + (rowIndex + 2).ToString()].Style.Numberformat.Format = "_($* #,##0.00_);_($* (#,##0.00);_($* \" 0 \"??_);_(@_)";
                    worksheet.Cells["S" + (rowIndex + 2).ToString()].Value = Math.Round(statements[rowIndex].ORFromCarrier, 2, MidpointRounding.AwayFromZero);
                    worksheet.Cells["S" + (rowIndex + 2).ToString()].Style.Numberformat.Format = "_($* #,##0.00_);_($* (#,##0.00);_($* \" 0 \"??_);_(@_)";

                    // These columns are applicable to managers with agreement share.
                    worksheet.Cells["T" + (rowIndex + 2).ToString()].Value = Math.Round(statements[rowIndex].AgreementORDue, 2, MidpointRounding.AwayFromZero);
                    worksheet.Cells["T" + (rowIndex + 2).ToString()].Style.Numberformat.Format = "_($* #,##0.00_);_($* (#,##0.00);_($* \" 0 \"??_);_(@_)";
                    worksheet.Cells["U" + (rowIndex + 2).ToString()].Value = Math.Round(statements[rowIndex].BonusDue, 2, MidpointRounding.AwayFromZero);
                    worksheet.Cells["U" + (rowIndex + 2).ToString()].Style.Numberformat.Format = "_($* #,##0.00_);_($* (#,##0.00);_($* \" 0 \"??_);_(@_)";
                    worksheet.Cells["V" + (rowIndex + 2).ToString()].Value = Math.Round(statements[rowIndex].TotalDue, 2, MidpointRounding.AwayFromZero);
                    worksheet.Cells["V" + (rowIndex + 2).ToString()].Style.Numberformat.Format = "_($* #,##0.00_);_($* (#,##0.00);_($* \" 0 \"??_);_(@_)";
                    worksheet.Cells["W" + (rowIndex + 2).ToString()].Value = statements[rowIndex].InvoiceNumber;
                    // With no hierarchy the cell is an empty string; otherwise each kept level
                    // appears as "ContractName (Level)" joined with commas, skipping one named
                    // agency, entries without a contract name, and producers whose id contains
                    // "ZIH".
                    worksheet.Cells["X" + (rowIndex + 2).ToString()].Value = statements[rowIndex].HierarchyLevels != null
                        ? string.Join(
                            ", ",
                            statements[rowIndex].HierarchyLevels
                                .Where(s => s.AgencyName != "AldeZo, Ltd." && s.ContractName != null && !s.ProducerId.Contains("ZIH"))
                                .Select(s => s.ContractName + " (" + s.Level + ")")
                        )
                        : "";
                }

                // SaveAs serialises the whole workbook into the stream, and rewinding lets the
                // caller read from the beginning.
                xlPackage.SaveAs(mem);
                mem.Position = 0;
            }
            return mem;
        }

        /// <summary>
        /// Applies one shared header style: centred, bold, solid background in the given colour,
        /// and a thick bottom border separating the header from the data rows.
        /// </summary>
        private static void SetFullDataHeaderCell(ref ExcelWorksheet worksheet, string cell, Object cellValue, Color backgroundColor)
        {
            worksheet.Cells[cell].Value = cellValue;
            worksheet.Cells[cell].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
            worksheet.Cells[cell].Style.Fill.PatternType = ExcelFillStyle.Solid;
            worksheet.Cells[cell].Style.Fill.BackgroundColor.SetColor(backgroundColor);
            worksheet.Cells[cell].Style.Font.Bold = true;
            worksheet.Cells[cell].Style.Border.Bottom.Style = ExcelBorderStyle.Thick;
        }
    }
}
