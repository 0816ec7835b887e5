/*
 * Comment direction; Unknown is 0, so an unset value reads as Unknown.
 */
namespace SolsaTec.Shared.Enums.ContractingEnums;

public enum CommentDirection
{
    Unknown,
    Inbound,
    Outbound
}
