namespace SolsaTec.Shared.Enums.ContractingEnums;

public enum UserRoleLevel
{
    Undefined,
    Wholesaler,
    SubShop,
    Agent
}
