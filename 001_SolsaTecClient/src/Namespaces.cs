// Namespaces that files import and that hold nothing the program uses.
namespace SolsaTec.Client.Pages.Trailmix { }
namespace SolsaTec.Client.Pages.PowerBI { }
namespace SolsaTec.Client.Shared.SSO.Models { }
namespace SolsaTec.Client.Configuration { }
