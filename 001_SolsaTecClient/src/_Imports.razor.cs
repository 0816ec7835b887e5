using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Authorization;

namespace SolsaTec.Client {
  [Authorize]
  public class _Imports : ComponentBase {
  }
}
