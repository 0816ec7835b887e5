/*
 * Read-only view of a requirement document's title, uploader, creation time and content type; of
 * these, only UploadedBy is nullable.
 */
using System;
using SolsaTec.Shared.Enums.ContractingEnums;

namespace SolsaTec.Shared.Models.ContractingModels;

public interface IContractRequirementDocument
{
    string DocumentTitle { get; }
    string? UploadedBy { get; }
    DateTime CreatedOn { get; }
    string ContentType { get; }
}
