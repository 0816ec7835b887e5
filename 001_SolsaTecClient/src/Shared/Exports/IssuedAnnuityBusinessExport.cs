/*
 * Turns a list of issued annuity cases into a single-sheet Excel workbook and returns it as a
 * rewound in-memory stream. Cases are projected to AnnuityIssuedExcelDTO, which has nine columns
 * and no premium mode, target or face amount. They are loaded from A1 with a header row, and each
 * column is formatted by position. The headers are then relabelled, with InForceDate shown as
 * "Issued Date". For agent exports the agent-name column is removed after formatting.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using BIApiGateway.DTO;
using SolsaTec.Shared.OpenApiClients.Policies;
using OfficeOpenXml;
using ExcelPackage = OfficeOpenXml.ExcelPackage;

namespace SolsaTec.Client.Shared.Exports;
public class IssuedAnnuityBusinessExport
{
    public MemoryStream CreateExcelFile(List<InforceCase> caseIssuedList, bool isForAgent)
    {
        // The stream outlives the package and is handed to the caller, who is responsible for
        // disposing it.
        var inforceStream = new MemoryStream();
        using (var pkg = new ExcelPackage())
        {
            var caseIssuedListDtos = caseIssuedList.Select(x => 
                new AnnuityIssuedExcelDTO
                    {
                        AgentName = x.FormedAgentName,
                        ClientName = x.ClientName,
                        CarrierName = x.CarrierName,
                        PolicyNumber = x.PolicyNumber,
                        Product = x.Product,
                        ProductType = x.ProductType,
                        Premium = x.Premium,
                        InForceDate = x.InForceDate,
                        ReceivedDate = x.ReceivedDate
                    }).ToList();

            var worksheet = pkg.Workbook.Worksheets.Add("Issued Annuity Cases");

            // Row 1 is filled with DTO property names from the header option, and the readable
            // labels assigned below replace them.
            worksheet.Cells["A1"].LoadFromCollection(caseIssuedListDtos, true);
            worksheet.Row(1).Style.Font.Bold = true;
            // The loop runs over twelve columns although the DTO fills nine. Columns 10–12 take
            // the default text format.
            for (int i = 1; i <= 12; i++)
            {
                switch (i)
                {
                    case 7:
                        worksheet.Column(i).Style.Numberformat.Format = "_($* #,##0.00_);_($* (#,##0.00);_($* \" - \"??_);_(@_)"; // money
                        break;
                    // Columns 8 and 9 are InForceDate and ReceivedDate, matching the "Issued Date"
                    // and "Received Date" labels.
                    case >= 8 and <= 9:
                        worksheet.Column(i).Style.Numberformat.Format = "mm-dd-yy"; //date
                        break;
                    default:
                        worksheet.Column(i).Style.Numberformat.Format = "@"; //basic text
                        break;
                }
            }
            worksheet.Cells["A1"].Value = "Agent Name";
            worksheet.Cells["B1"].Value = "Client Name";
            worksheet.Cells["C1"].Value = "Carrier";
            worksheet.Cells["D1"].Value = "Policy Number";
            worksheet.Cells["E1"].Value = "Product";
            worksheet.Cells["F1"].Value = "Product Type";
            worksheet.Cells["G1"].Value = "Premium";
            worksheet.Cells["H1"].Value = "Issued Date";
            worksheet.Cells["I1"].Value = "Received Date";

            // Deletion happens after formatting and labelling, which were written against the full
            // column order starting with the agent name.
            if (isForAgent)
            {
                worksheet.DeleteColumn(1);
            }

            pkg.SaveAs(inforceStream);
            // SaveAs leaves the stream at its end. Resetting to 0 lets the caller read the
            // workbook from the beginning.
            inforceStream.Position = 0;
        }
        return inforceStream;
    }
}

/// <summary>
/// The property order here sets the column order of the exported sheet. Premium is column 7, and
/// the two dates are columns 8 and 9.
/// </summary>
public class AnnuityIssuedExcelDTO
{
    public string AgentName { get; set; }
    public string ClientName { get; set; }
    public string CarrierName { get; set; }
    public string PolicyNumber { get; set; }
    public string Product { get; set; }
    public string ProductType { get; set; }
    public decimal? Premium { get; set; }
    public DateTime? InForceDate { get; set; } //nullable just in case :accepted pending
    public DateTime? ReceivedDate { get; set; } //nullable just in case :accepted pending
}
