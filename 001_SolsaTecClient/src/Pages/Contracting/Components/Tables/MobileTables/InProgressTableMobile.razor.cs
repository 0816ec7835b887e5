using SolsaTec.Shared.Models.ContractingModels;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.AspNetCore.Components.WebAssembly.Http;
using System.Net.Http.Json;
using Telerik.Blazor.Components;
using SolsaTec.Client.Pages.Contracting.Components.Tables.BaseTableCodeBehind;
using SolsaTec.Shared.Components.Grids;
using Telerik.DataSource.Extensions;
using Microsoft.AspNetCore.Authorization;

namespace SolsaTec.Client.Pages.Contracting.Components.Tables.MobileTables
{
    [Authorize]
    public partial class InProgressTableMobile : InProgressTableBase
    {
    }
}
