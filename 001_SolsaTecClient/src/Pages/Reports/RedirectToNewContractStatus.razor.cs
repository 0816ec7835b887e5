using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace SolsaTec.Client.Pages.Reports;

[Authorize]
public partial class RedirectToNewContractStatus : ComponentBase
{
    
}
