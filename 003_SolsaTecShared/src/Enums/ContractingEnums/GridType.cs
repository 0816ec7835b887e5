/*
 * Grid selectors; AllActive and ActiveContracts both equal Active (1).
 */
namespace SolsaTec.Shared.Enums.ContractingEnums;

public enum GridType
{
    InProgress,
    Active,
    RecentlyInactive,
    AllActive = Active,
    ActiveContracts = Active
}
