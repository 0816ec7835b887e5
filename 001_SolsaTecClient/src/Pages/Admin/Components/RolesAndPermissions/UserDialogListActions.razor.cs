using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace SolsaTec.Client.Pages.Admin.Components.RolesAndPermissions;

[Authorize]
public partial class UserDialogListActions : ComponentBase
{
}
