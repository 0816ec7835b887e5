// Namespaces that WholesalerDashboard imports and that hold nothing it uses.
namespace SolsaTec.Shared.Models.Interfaces { }
namespace SolsaTec.Shared.Services.Interfaces { }
namespace SolsaTec.Shared.Encrypt { }
