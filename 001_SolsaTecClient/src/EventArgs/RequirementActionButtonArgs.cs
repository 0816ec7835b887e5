using SolsaTec.Shared.Models.ContractingModels;

namespace SolsaTec.Client.EventArgs
{
    /// <summary>Which requirement's action button was clicked, and its action.</summary>
    public class RequirementActionButtonArgs
    {
        public Guid RequirementId { get; set; }
        public RequirementAction RequirementAction { get; set; }
    }
}
