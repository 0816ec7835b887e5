/*
 * Turns a list of in-force life cases into a single-sheet Excel workbook and returns it as a
 * rewound in-memory stream. Each case is projected to LifeInforceExcelDTO and loaded from A1 with
 * a header row. Columns are then given money, date or text formats by position, and the generated
 * headers are replaced with readable labels. For agent exports the first column, which holds the
 * agent name, is removed after formatting and labelling.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BIApiGateway.DTO;
using SolsaTec.Shared.OpenApiClients.Policies;
using OfficeOpenXml;
using ExcelPackage = OfficeOpenXml.ExcelPackage;

namespace SolsaTec.Client.Shared.Exports;
public class InforceLifeBusinessExport
{
    public MemoryStream CreateExcelFile(List<InforceCase> caseIssuedList, bool isForAgent)
    {
        // The stream is created outside the package's using block so it outlives the package. The
        // caller owns it and must dispose it.
        var inforceStream = new MemoryStream();
        using (var pkg = new ExcelPackage())
        {
            var caseIssuedListDtos = caseIssuedList.Select(x => 
                new LifeInforceExcelDTO
                    {
                        AgentName = x.FormedAgentName,
                        ClientName = x.ClientName,
                        CarrierName = x.CarrierName,
                        PolicyNumber = x.PolicyNumber,
                        Product = x.Product,
                        ProductType = x.ProductType,
                        PremiumMode = x.PremiumMode,
                        Premium = x.Premium,
                        PremiumTarget = x.PremiumTarget,
                        FaceAmount = x.FaceAmount,
                        InForceDate = x.InForceDate,
                        ReceivedDate = x.ReceivedDate
                    }).ToList();

            var worksheet = pkg.Workbook.Worksheets.Add("Inforce Life Cases");

            // With headers enabled, row 1 receives the DTO property names and data begins at row
            // 2. The labels assigned below overwrite that row.
            worksheet.Cells["A1"].LoadFromCollection(caseIssuedListDtos, true);
            worksheet.Row(1).Style.Font.Bold = true;
            for (int i = 1; i <= 12; i++)
            {
                // By the labels set below, columns 8–10 are Premium, Premium Target and Face
                // Amount, and columns 11–12 are the two dates.
                if (i is >= 8 and <= 10)
                {
                    worksheet.Column(i).Style.Numberformat.Format = "_($* #,##0.00_);_($* (#,##0.00);_($* \" - \"??_);_(@_)"; // money

                }
                else if (i is > 10 and < 13)
                {
                    worksheet.Column(i).Style.Numberformat.Format = "mm-dd-yy"; //date
                }
                else
                {
                    worksheet.Column(i).Style.Numberformat.Format = "@"; //basic text
                }
            }
            worksheet.Cells["A1"].Value = "Agent Name";
            worksheet.Cells["B1"].Value = "Client Name";
            worksheet.Cells["C1"].Value = "Carrier";
            worksheet.Cells["D1"].Value = "Policy Number";
            worksheet.Cells["E1"].Value = "Product";
            worksheet.Cells["F1"].Value = "Product Type";
            worksheet.Cells["G1"].Value = "Premium Mode";
            worksheet.Cells["H1"].Value = "Premium";
            worksheet.Cells["I1"].Value = "Premium Target";
            worksheet.Cells["J1"].Value = "Face Amount";
            worksheet.Cells["K1"].Value = "Inforce Date";
            worksheet.Cells["L1"].Value = "Received Date";

            // The agent column is deleted last, so the earlier column indexes and header addresses
            // still refer to the full twelve-column layout.
            if (isForAgent)
            {
                worksheet.DeleteColumn(1);
            }

            pkg.SaveAs(inforceStream);
            // SaveAs leaves the position at the end of the written data. Rewinding lets the caller
            // read or copy the workbook from the start.
            inforceStream.Position = 0;
        }
        return inforceStream;
    }
}
