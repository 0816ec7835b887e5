using SolsaTec.Shared.Components.Grids;
using SolsaTec.Shared.Enums.ContractingEnums;

namespace SolsaTec.Shared.Models.ContractingModels
{
    /// <summary>
    /// What a contract list showed when the user opened a contract, so that coming back shows it again.
    /// </summary>
    public class TableFilterState
    {
        public GridType Grid { get; set; }
        public string Search { get; set; }
        public int CurrentPage { get; set; }
        public GridSort CurrentSort { get; set; }
    }
}
