// Namespaces that files of the contracting area import and that hold nothing they use.
namespace SolsaTec.Client.Pages.Contracting.Components.ContractStatusHistoryPanel { }
namespace SolsaTec.Client.Pages.Contracting.Components.PipelineStatus { }
namespace SolsaTec.Client.Pages.Users.TeamContracts { }
namespace SolsaTec.Client.Services.CacheManagers { }
namespace SolsaTec.Shared.Components.Dialogs { }
namespace SolsaTec.Shared.Components.DynamicForms.Filters { }
namespace SolsaTec.Shared.Client.Http.Exceptions { }
namespace SolsaTec.Shared.Models.Commission { }
namespace SolsaTec.Shared.Extensions { }
namespace SolsaTec.Shared.Configurations { }
