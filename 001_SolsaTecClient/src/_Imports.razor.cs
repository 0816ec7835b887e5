using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Authorization;

namespace SolsaTec.Client {
  [Authorize]
  public partial class _Imports {
  }
}
