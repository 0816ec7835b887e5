/*
 * Identifier kinds; RequirementDocument and Document alias RequirementId (1) and DocumentId (2).
 */
namespace SolsaTec.Shared.Enums.ContractingEnums;

public enum FileIdType
{
    Unknown,
    RequirementId,
    DocumentId,
    RequirementDocument = RequirementId,
    Document = DocumentId
}
