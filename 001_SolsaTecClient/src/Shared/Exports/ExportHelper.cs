/*
 * Builds the text and rich-text content of spreadsheet cells for exported case and contract
 * reports. The void methods each take one EPPlus worksheet and a cell address, switch that cell to
 * rich text, and append formatted runs one requirement at a time. Alert requirements are coloured
 * red and type or label runs are bolded. The two FlattenContractChecklist overloads instead return
 * a single numbered string. FlattenContractRequirements filters contract requirements and relies
 * on SortRequirements to put successful uploads ahead of unknown-status ones.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using BIApiGateway.DTO.Version2;
using SolsaTec.Client.Extensions;
using SolsaTec.Shared.Enums.ContractingEnums;
using SolsaTec.Shared.Models.ContractingModels;
using SolsaTec.Shared.OpenApiClients.Policies;
using BIApiGateway.DTO;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using ContractRequirement = SolsaTec.Shared.Models.ContractingModels.ContractRequirement;

namespace SolsaTec.Client.Shared.Exports;

public static class ExportHelper
{
    /// <summary>
    /// Appends one rich-text run per requirement group to the given cell, followed by one run per
    /// detail line. Runs are separated only by trailing spaces, so the whole list reads as one
    /// flowing line. Each detail is written as "-MM/dd: details ", for example "-03/07: Blood test
    /// ", with no year.
    /// </summary>
    public static void FlattenCaseRequirementsDetails(
        IEnumerable<CaseRequirementGroup> caseReqDetailList,
        string cellToChange, ref ExcelWorksheet lifeStatusWorksheet)
    {
        // The comparison uppercases the type, so "alert", "Alert" and "ALERT" all count as alerts.
        static bool IsAlert(CaseRequirementGroup caseReq) => caseReq.RequirementType.ToUpper() == "ALERT";
        using (var range = lifeStatusWorksheet.Cells[cellToChange])
        {
            range.IsRichText = true;
            ExcelRichTextCollection reqsColl = range.RichText;
            foreach (var caseReq in caseReqDetailList)
            {
                // The null check must come before IsAlert, which calls ToUpper on the type. A
                // group with a null type falls to the black branch, where the null concatenates to
                // a lone space.
                if (caseReq?.RequirementType != null && IsAlert(caseReq))
                {
                    var reqsType = reqsColl.Add(caseReq.RequirementType + " ");
                    reqsType.Color = IsAlert(caseReq) ? Color.Red : Color.Black;
                    reqsType.Bold = true;
                    foreach (var caseDetail in caseReq.RequirementTypeDetails)
                    {
                        // Inside the alert branch every detail run is forced red, so both the type
                        // heading and its details stand out.
                        var reqsDetails = reqsColl.Add("-" + $"{caseDetail.OrderedOn:MM/dd}" + ": " +
                                                       caseDetail.RequirementDetails + " ");
                        reqsDetails.Color = Color.Red;
                        reqsDetails.Bold = false;
                    }
                }
                else
                {
                    // Non-alert groups get the same layout as alerts, with a bold type run and
                    // plain detail runs, but are coloured black throughout.
                    var reqsType = reqsColl.Add(caseReq.RequirementType + " ");
                    reqsType.Color = Color.Black;
                    reqsType.Bold = true;
                    foreach (var caseDetail in caseReq.RequirementTypeDetails)
                    {
                        var reqsDetails = reqsColl.Add("-" + $"{caseDetail.OrderedOn:MM/dd}" + ": " +
                                                       caseDetail.RequirementDetails + " ");
                        reqsDetails.Color = Color.Black;
                        reqsDetails.Bold = false;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Writes each pending requirement as "Type Details; Ordered On MM/dd/yyyy. " and puts each on
    /// its own line. Wrapping is turned on so the embedded line breaks show in Excel. Alert types
    /// are matched case-insensitively through ToUpperInvariant.
    /// </summary>
    public static void FlattenPendingRequirements(
        PendingCase pendingCase,
        string pendingReqsCell,
        ref ExcelWorksheet lifeStatusWorksheet)
    {
        static bool IsAlert(CaseRequirement caseReq) => caseReq.Type.ToUpperInvariant() == "ALERT";
        using (var range = lifeStatusWorksheet.Cells[pendingReqsCell])
        {
            range.Style.WrapText = true;
            range.IsRichText = true;
            ExcelRichTextCollection reqsColl = range.RichText;
            var cnt = 0;
            foreach (var pendReq in pendingCase.PendingRequirements)
            {
                // The post-increment skips the separator before the first entry only. Three
                // requirements therefore yield two line breaks and no trailing newline.
                if (cnt++ > 0)
                {
                    reqsColl.Add(Environment.NewLine);
                }
                var clr = IsAlert(pendReq) ? Color.Red : Color.Black;
                var reqsType = reqsColl.Add(pendReq.Type);
                reqsType.Color = clr;
                reqsColl.Add(" " + pendReq.Details + "; ");
                var orderedOn = reqsColl.Add("Ordered On");
                reqsColl.Add($" {pendReq.OrderedOn:MM/dd/yyyy}. ");
                // Bold is set after later runs were added. This still works because reqsType and
                // orderedOn keep references to their own runs.
                reqsType.Bold = true;
                orderedOn.Bold = true;
            }
        }
    }
    
    /// <summary>
    /// Uses the same layout as FlattenPendingRequirements but reads FulfilledRequirements with a
    /// "Fulfilled On" label. Nothing is coloured, so no alert check is made.
    /// </summary>
    public static void FlattenFulfilledRequirements(
        PendingCase pendingCase,
        string fulfilledReqsCell,
        ref ExcelWorksheet lifeStatusWorksheet)
    {
        using (var range = lifeStatusWorksheet.Cells[fulfilledReqsCell])
        {
            range.Style.WrapText = true;
            range.IsRichText = true;
            ExcelRichTextCollection reqsColl = range.RichText;
            var cnt = 0;
            foreach (var fulfilledReq in pendingCase.FulfilledRequirements)
            {
                if (cnt++ > 0)
                {
                    reqsColl.Add(Environment.NewLine);
                }
                var reqsType = reqsColl.Add(fulfilledReq.Type);
                reqsColl.Add(" " + fulfilledReq.Details + "; ");
                var fulfilledOn = reqsColl.Add("Fulfilled On");
                reqsColl.Add($" {fulfilledReq.FulfilledOn:MM/dd/yyyy}. ");
                reqsType.Bold = true;
                fulfilledOn.Bold = true;
            }
        }
    }
    
    /// <summary>
    /// Joins the non-null items of all requirements into one numbered line, each prefixed by its
    /// requirement's type. Items that IsUrl reports as URLs are wrapped in an approval instruction,
    /// and the wording depends on whether the reader is the agent. For example, type "Docs" with
    /// items "Sign", null and "Fax" gives "1. Docs Sign 2. Docs Fax". Empty input returns an empty
    /// string.
    /// </summary>
    public static string FlattenContractChecklist(IEnumerable<Requirement> requirements, bool isForAgent)
    {
        var returnList = "";
        var requirementItems = new List<string>();

        foreach (var requirement in requirements)
        {
            // Null items are dropped before numbering, so they consume no number.
            var newItemList = requirement.Items.Where(x => x != null).ToList();

            for (var i = 0; i < newItemList.Count; i++) 
            {
                if (newItemList[i].IsUrl())
                {
                    newItemList[i] = isForAgent
                        ? requirement.Type + " Please copy this URL into a web browser to review and approve the contract request: " + newItemList[i]
                        : requirement.Type + " Please have the agent copy this URL into a web browser to review and approve the contract request: " + newItemList[i];
                } else
                {
                    newItemList[i] = requirement.Type + " " + newItemList[i];
                }
            }

            if (newItemList.Any())
            {
                requirementItems.AddRange(newItemList);
            }
        }

        for (var i = 0; i < requirementItems.Count; i++)
        {
            // The first item starts the string without a leading space, and each later item
            // appends " n. item". This keeps numbering continuous across requirements.
            returnList = i == 0 ? "1. " + requirementItems[i] : returnList + " " + (i + 1) + ". " + requirementItems[i];
        }

        return returnList;
    }
    
    /// <summary>
    /// Has the same logic as the overload above, applied to the policy API client's
    /// ContractRequirement type.
    /// </summary>
    public static string FlattenContractChecklist(IEnumerable<SolsaTec.Shared.OpenApiClients.Policies.ContractRequirement> requirements, bool isForAgent)
    {
        var returnList = "";
        var requirementItems = new List<string>();

        foreach (var requirement in requirements)
        {
            var newItemList = requirement.Items.Where(x => x != null).ToList();

            for (var i = 0; i < newItemList.Count; i++) 
            {
                if (newItemList[i].IsUrl())
                {
                    newItemList[i] = isForAgent
                        ? requirement.Type + " Please copy this URL into a web browser to review and approve the contract request: " + newItemList[i]
                        : requirement.Type + " Please have the agent copy this URL into a web browser to review and approve the contract request: " + newItemList[i];
                } else
                {
                    newItemList[i] = requirement.Type + " " + newItemList[i];
                }
            }

            if (newItemList.Any())
            {
                requirementItems.AddRange(newItemList);
            }
        }

        for (var i = 0; i < requirementItems.Count; i++)
        {
            returnList = i == 0 ? "1. " + requirementItems[i] : returnList + " " + (i + 1) + ". " + requirementItems[i];
        }

        return returnList;
    }

    /// <summary>
    /// Lists only the requirements currently with the responsible party whose derived status is
    /// SuccessfulUpload or UnknownStatus. Each is written as "Item: Detail as of MM/dd/yyyy." on
    /// its own line, with the item run bolded.
    /// </summary>
    public static void FlattenContractRequirements(
        ContractStatus contractStatus,
        string contractReqsCell, ref ExcelWorksheet contractListWorksheet)
    {
        using (var range = contractListWorksheet.Cells[contractReqsCell])
        {
            range.Style.WrapText = true;
            range.IsRichText = true;
            ExcelRichTextCollection reqsColl = range.RichText;
            var cnt = 0;

            // The cell is already set to wrapped rich text before this check, so a contract with
            // no requirement list leaves the cell empty but formatted.
            if (contractStatus.ContractRequirements == null)
            {
                return;
            }

            // Requirements with no CRM status are excluded before their Value is read. Status is
            // matched by comparing the underlying Value, not the object.
            foreach (var req in SortRequirements(contractStatus.ContractRequirements
                                                               .Where(req => req.CRMRequirementStatus != null &&
                                                                             req.CRMRequirementStatus.Value == CRMRequirementStatus.WithResponsibleParty.Value)
                                                               .Where(x => x.DerivedRequirementStatus is DerivedRequirementStatus.SuccessfulUpload or DerivedRequirementStatus.UnknownStatus)))
            {
                if (cnt++ > 0)
                {
                    reqsColl.Add(Environment.NewLine);
                }

                var reqsType = reqsColl.Add(req.Item + ": ");
                reqsColl.Add(req.Detail + " as of ");
                reqsColl.Add($"{req.LastModified:MM/dd/yyyy}. ");
                reqsType.Bold = true;
            }
        }
    }

    /// <summary>
    /// Regroups requirements as SuccessfulUpload first, then UnknownStatus, then everything else,
    /// keeping the input order within each group. The input is enumerated three times, so a lazy
    /// query is re-run on each pass.
    /// </summary>
    private static IEnumerable<ContractRequirement> SortRequirements(IEnumerable<ContractRequirement> requirements)
    {
        var sortedList = new List<ContractRequirement>();
        sortedList.AddRange(requirements.Where(r => r.DerivedRequirementStatus == DerivedRequirementStatus.SuccessfulUpload).ToList());
        sortedList.AddRange(requirements.Where(r => r.DerivedRequirementStatus == DerivedRequirementStatus.UnknownStatus).ToList());
        sortedList.AddRange(requirements.Where(r => r.DerivedRequirementStatus is not DerivedRequirementStatus.SuccessfulUpload and not DerivedRequirementStatus.UnknownStatus).ToList());

        return sortedList.AsEnumerable();
    }
    public record RequirementItem(
        string RequirementType,
        string Details,
        DateOnly? OrderedOn,
        DateOnly? FulfilledOn);
    
    /// <summary>
    /// This is the standard MIME type for an .xlsx workbook. It is suitable for serving the streams
    /// the export classes produce.
    /// </summary>
    public static string ExcelContentType
        => "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
}
