/*
 * Gives this Blazor pane component the services it draws from dependency injection: toast
 * notifications, a file helper, an HTTP client, MudBlazor dialogs and client configuration. The
 * properties are private, so only code of this partial class can reach them.
 */
using SolsaTec.Client.Shared.Errors;
using SolsaTec.Client.Interop;
using SolsaTec.Shared;
using SolsaTec.Shared.Components.Buttons;
using SolsaTec.Shared.Components.DocumentPreviewDialog;
using SolsaTec.Shared.Components.General;
using SolsaTec.Shared.Components.Grids;
using SolsaTec.Shared.Components.Modals;
using SolsaTec.Shared.Models.ContractingModels;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using System.Net.Http.Json;

namespace SolsaTec.Client.Pages.Contracting.Components.Tables {
    public partial class AssociatedDocumentsPane : SolsaTec.Client.Pages.Contracting.Components.Tables.BaseTableCodeBehind.AssociatedDocumentPaneBase {
        /// <summary>
        /// Blazor sets every [Inject] property after constructing the component and before its
        /// lifecycle methods run, so none can be used in a constructor.
        /// </summary>
        [Inject]
        private global::SolsaTec.Shared.Components.General.IToastService NotificationService { get; set; }

        [Inject]
        private global::SolsaTec.Client.Interop.IFileHelper FileHelper { get; set; }

        [Inject]
        private global::System.Net.Http.HttpClient HttpClient { get; set; }

        [Inject]
        private global::MudBlazor.IDialogService DialogService { get; set; }

        [Inject]
        private global::SolsaTec.Shared.Services.IClientConfigurationService ClientConfiguration { get; set; }
    }
}
