/*
 * Role levels; Other and None equal Undefined (0), the default value.
 */
namespace SolsaTec.Shared.Enums.ContractingEnums;

public enum UserRoleLevel
{
    Undefined,
    Wholesaler,
    SubShop,
    Agent,
    Subshop = SubShop,
    Advisor = Agent,
    /// <summary>
    /// Continues after Advisor (3), so SuperUser is 4.
    /// </summary>
    SuperUser,
    Approver,
    User,
    Other = Undefined,
    None = Undefined
}
