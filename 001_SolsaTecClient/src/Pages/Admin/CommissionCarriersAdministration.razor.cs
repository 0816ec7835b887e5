/*
 * Renders an admin page that shows commission carriers as tiles and lets users with the right
 * permissions add or delete them in modal windows. OnInitializedAsync reads the add and delete
 * permissions and loads the carrier list. Until that list exists, the render tree shows a loader
 * in place of the tiles. The add window's validated form calls AddCarrierHandler, and a tile's
 * delete icon opens a confirmation window that calls DeleteCarrierHandler. Both handlers change
 * the local carriers list on success instead of reloading it. They share visibility and
 * button-enabled flags with the render methods and trigger a re-render themselves.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Threading.Tasks;
using BICommission.DTO;
using BIPermissions.Models;
using BIUsers.Authorization.Blazor;
using SolsaTec.Client.Authorization;
using SolsaTec.Client.Services.Interfaces;
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace SolsaTec.Client.Pages.Admin
{
    /// <summary>
    /// The attribute only requires an authenticated user; the Carriers_View permission check
    /// happens inside BuildRenderTree through BIAuthorizeView.
    /// </summary>
    [Authorize]
    [Route("/admin/commission-carriers-administration")]
    public class CommissionCarriersAdministration : ComponentBase
    {
        /// <summary>
        /// Raw CSS emitted at the top of the authorized content. It hides card headers, styles the
        /// add tile and the plain tiles, absolutely positions the delete icon inside each tile, and
        /// lifts the toast container's z-index.
        /// </summary>
        private const string PageStyles =
            "<style>\n            .k-card-header {\n                display: none;\n            }\n            .addCarrierBlock {\n                cursor: pointer;\n                background-color: #627878;\n                color: white;                \n            }\n            .k-card-body {\n                padding: 0px;\n\t\t\t\tcursor: default;\n            }\n            .carrierTile {\n                padding: 1.25rem 1.25rem;                \n            }\n            .addCarrierDiv {\n                width: 100%; \n                height: 100%;\n                padding: 1.25rem 1.25rem;\n                cursor: pointer;\n            }\n            .loader-indicator {\n                margin-left: 5px;\n            }\n            .blazored-toast-container {\n                z-index: 10002;\n            }\n            .carrierDeleteIcon {\n                position: absolute; \n                right: 15px;\n                top: 50%;\n                margin-top: -0.37rem;\n                width: 0.75rem; \n                height: 0.75rem;\n                cursor: pointer;\n            }\n        </style>\n\n        ";

        [Inject]
        private AuthorizationHelper authHelper { get; set; }
        [Inject]
        private IToastService toastService { get; set; }
        /// <summary>
        /// Supplies the carrier list and the add and delete calls that the handlers below await.
        /// </summary>
        [Inject]
        private ICommissionsService commissionsClient { get; set; }

        /// <summary>
        /// Visibility of the add window. ShowAddCarrierForm sets it, CancelAddBox clears it, and
        /// the window's VisibleChanged callback sets it when the Close action is used.
        /// </summary>
        private bool showAddCarrierForm = false;
        /// <summary>
        /// Model bound to the add form. It stays null until ShowAddCarrierForm creates a fresh
        /// instance, so each opening starts with an empty name.
        /// </summary>
        private AddCarrierFormModel carrierToAdd;
        /// <summary>
        /// Doubles as a busy flag: it is false while an add request is in flight, which disables
        /// the Add button and shows its loader.
        /// </summary>
        private bool addButtonEnabled = false;
        /// <summary>
        /// Null means the carriers have not loaded yet; BuildAuthorizedContent renders a loading
        /// paragraph instead of the tile layout in that case.
        /// </summary>
        private List<CarrierDTO> carriers = null;

        /// <summary>
        /// Both permission flags are read once at initialization. They decide whether the Add
        /// Carrier tile and the per-tile delete icons are rendered.
        /// </summary>
        private bool hasAddCarrierPermissions = false;
        private bool hasDeleteCarrierPermissions = false;

        private bool deleteDialogVisible = false;
        /// <summary>
        /// Name of the carrier whose delete icon was clicked; it is shown in the confirmation
        /// window and sent to DeleteCarrierAsync.
        /// </summary>
        private string carrierToDelete = null;
        /// <summary>
        /// Busy flag for the Delete button, mirroring addButtonEnabled: false disables the button
        /// and shows its loader.
        /// </summary>
        private bool deleteButtonEnabled = false;

        /// <summary>
        /// Runs once before the first data-driven render. Until it finishes, carriers is null and
        /// the loader is shown.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            hasAddCarrierPermissions = await authHelper.CurrentUserHasPermissionAsync(PermissionType.Carriers_Add);
            hasDeleteCarrierPermissions = await authHelper.CurrentUserHasPermissionAsync(PermissionType.Carriers_Delete);

            // Materialized into a List so the handlers can add and remove entries locally without
            // refetching.
            carriers = (await commissionsClient.GetCarriersAsync()).ToList();

            // Remove the "ALL" entry
            carriers.Remove(carriers.First(x => string.Equals(x.Name, "ALL", StringComparison.OrdinalIgnoreCase)));
        }

        private void CancelAddBox()
        {
            showAddCarrierForm = false;
        }

        /// <summary>
        /// Runs after the form passes validation. It disables the button and sends the trimmed
        /// name, and treats an empty or null status as success and any other status as an error
        /// message. An exception becomes a generic error text. On success it closes the window and
        /// appends the carrier locally. On failure it shows the message and re-enables the button
        /// for a retry.
        /// </summary>
        private async void AddCarrierHandler()
        {
            addButtonEnabled = false;

            // Name cannot be null or blank here, because the Required attribute rejects
            // whitespace-only input before OnValidSubmit fires. For example, "  Acme " is sent and
            // stored as "Acme".
            var carrierNameToAdd = carrierToAdd.Name.Trim();
            string status;
            try
            {
                status = await commissionsClient.AddCarrierAsync(carrierNameToAdd);
            }
            catch (Exception)
            {
                status = "Error adding carrier.";
            }

            if (string.IsNullOrEmpty(status)) // Empty status means success
            {
                CancelAddBox();

                // Only Name is set on the new DTO because the list is not reloaded. The tile is
                // appended after the existing carriers and still renders before the Add tile.
                carriers.Add(new CarrierDTO() { Name = carrierNameToAdd });

                toastService.ShowSuccess("Carrier successfully added.");
            }
            else 
            {
                // The service's own status text is shown as the error, so the user sees the
                // server's reason when one is returned.
                toastService.ShowError(status);
                addButtonEnabled = true;
            }

            // The callback is an async void method wrapped as an action, so the framework's
            // automatic re-render happens before the awaited call finishes. This explicit call
            // makes the outcome visible.
            StateHasChanged();
        }

        /// <summary>
        /// Sends the delete request for carrierToDelete and reports the result. Success depends
        /// only on the HTTP status code, and a thrown exception counts as failure. On success the
        /// dialog closes and the matching tile is removed locally. On failure the button is
        /// re-enabled so the user can try again.
        /// </summary>
        private async void DeleteCarrierHandler()
        {
            deleteButtonEnabled = false;

            bool deleteSucceeded;
            try
            {
                var response = await commissionsClient.DeleteCarrierAsync(carrierToDelete);
                deleteSucceeded = response.IsSuccessStatusCode;
            }
            catch (Exception)
            {
                deleteSucceeded = false;
            }
            if (deleteSucceeded)
            {
                // Hide the window
                CancelDeleteCarrierDialog();

                // Remove the carrier from the list so the tile is removed
                var carrierToRemove = carriers.SingleOrDefault(x => x.Name == carrierToDelete);
                if (carrierToRemove != null)
                {
                    carriers.Remove(carrierToRemove);
                }

                toastService.ShowSuccess("Carrier successfully deleted.");
            } 
            else
            {              
                toastService.ShowError("Error deleting carrier.");
                deleteButtonEnabled = true;
            }

            // Needed for the same reason as in AddCarrierHandler: the re-render triggered by the
            // click has already run before the request completes.
            StateHasChanged();
        }

        /// <summary>
        /// Called from a tile's delete icon. It re-enables the Delete button each time, because a
        /// previous failed or successful attempt may have left it disabled.
        /// </summary>
        private void ShowDeleteCarrierDialog(string carrier)
        {
            deleteButtonEnabled = true;
            deleteDialogVisible = true;
            carrierToDelete = carrier;
        }

        /// <summary>
        /// Only hides the window; carrierToDelete keeps its last value until another tile's icon is
        /// clicked.
        /// </summary>
        private void CancelDeleteCarrierDialog()
        {
            deleteDialogVisible = false;
        }

        /// <summary>
        /// A fresh model each time clears any text left from an earlier opening, and the Add button
        /// is enabled again.
        /// </summary>
        private void ShowAddCarrierForm()
        {
            addButtonEnabled = true;
            carrierToAdd = new AddCarrierFormModel();
            showAddCarrierForm = true;
        }

        /// <summary>
        /// Wraps the whole page in BIAuthorizeView with Carriers_View as the required permission.
        /// Users who have it get BuildAuthorizedContent; others get a single refusal paragraph. The
        /// sequence numbers are fixed per source position so that the render diff can match
        /// elements between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BIAuthorizeView>(0);
            builder.AddAttribute(1, "RequiredPermission", (PermissionType?)PermissionType.Carriers_View);
            builder.AddAttribute(2, "Authorized", (RenderFragment<AuthenticationState>)(context => pageBuilder => BuildAuthorizedContent(pageBuilder)));
            builder.AddAttribute(119, "NotAuthorized", (RenderFragment<AuthenticationState>)(context => deniedBuilder =>
            {
                deniedBuilder.AddMarkupContent(120, "<p>I'm sorry, you are not authorized to view this page.</p>");
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Output order is styles, heading, the two modal windows, then either the loader or the
        /// tile layout. The windows are always in the tree, and their Visible attributes decide
        /// whether they appear.
        /// </summary>
        private void BuildAuthorizedContent(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(3, PageStyles);
            builder.AddMarkupContent(4, "<div><h4><b>Commission Carriers</b></h4>\n            <h6>Manage the list of carriers that are displayed on the internal commission transactions page.</h6></div>\n        <hr style=\"height: 3px; border: none; border-radius: 3px;\">\n\n        ");

            BuildAddCarrierWindow(builder);
            builder.AddMarkupContent(56, "\n\n        ");
            BuildDeleteCarrierWindow(builder);

            if (carriers == null)
            {
                builder.OpenElement(97, "p");
                builder.AddMarkupContent(98, "\n                Loading ");
                builder.OpenComponent<TelerikLoader>(99);
                builder.CloseComponent();
                builder.CloseElement();
                // Returning here leaves out the tile layout until carriers is assigned and a later
                // render runs.
                return;
            }

            builder.OpenComponent<TelerikTileLayout>(100);
            // Tiles flow in rows of five, with the Add Carrier tile last.
            builder.AddAttribute(101, "Columns", 5);
            builder.AddAttribute(102, "TileLayoutItems", (RenderFragment)BuildCarrierTiles);
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds the modal add window. Its form uses data-annotation validation and binds the text
        /// box to carrierToAdd.Name. Its Add and Cancel buttons call AddCarrierHandler and
        /// CancelAddBox.
        /// </summary>
        private void BuildAddCarrierWindow(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TelerikWindow>(5);
            builder.AddAttribute(6, "Modal", true);
            builder.AddAttribute(7, "Width", "300px");
            builder.AddAttribute(8, "Visible", showAddCarrierForm);
            // Keeps showAddCarrierForm in sync when the window closes itself through its Close
            // action.
            builder.AddAttribute(9, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => showAddCarrierForm = value));
            builder.AddAttribute(10, "WindowTitle", (RenderFragment)(titleBuilder =>
            {
                titleBuilder.AddMarkupContent(11, "\n                Add Carrier\n            ");
            }));
            builder.AddAttribute(12, "WindowContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.OpenComponent<EditForm>(13);
                contentBuilder.AddAttribute(14, "Model", (object)carrierToAdd);
                // Fires only when the DataAnnotationsValidator finds the model valid, so a blank
                // name shows the ValidationSummary message instead of calling the service.
                contentBuilder.AddAttribute(15, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, AddCarrierHandler));
                contentBuilder.AddAttribute(16, "ChildContent", (RenderFragment<EditContext>)(addFormContext => formBuilder =>
                {
                    formBuilder.OpenComponent<DataAnnotationsValidator>(17);
                    formBuilder.CloseComponent();
                    formBuilder.AddMarkupContent(18, "\n                    ");
                    formBuilder.OpenElement(19, "div");
                    formBuilder.AddAttribute(20, "style", "text-align: right;");

                    formBuilder.OpenElement(21, "p");
                    formBuilder.AddMarkupContent(22, "<label for=\"carrierTextBox\">Carrier</label>\n                            ");
                    formBuilder.OpenComponent<TelerikTextBox>(23);
                    formBuilder.AddAttribute(24, "Id", "carrierTextBox");
                    formBuilder.AddAttribute(25, "AutoComplete", "off");
                    formBuilder.AddAttribute(26, "Value", carrierToAdd.Name);
                    formBuilder.AddAttribute(27, "ValueChanged", EventCallback.Factory.Create<string>(this, value => carrierToAdd.Name = value));
                    // The expression identifies the bound field, which the form needs to attach
                    // validation state to the text box.
                    formBuilder.AddAttribute(28, "ValueExpression", (Expression<Func<string>>)(() => carrierToAdd.Name));
                    formBuilder.CloseComponent();
                    formBuilder.CloseElement();

                    formBuilder.AddMarkupContent(29, "\n                        <br><br>\n                        ");

                    formBuilder.OpenElement(30, "p");
                    formBuilder.OpenComponent<TelerikButton>(31);
                    formBuilder.AddAttribute(32, "Icon", "save");
                    formBuilder.AddAttribute(33, "ButtonType", ButtonType.Submit);
                    formBuilder.AddAttribute(34, "Class", "k-primary");
                    formBuilder.AddAttribute(35, "Enabled", addButtonEnabled);
                    formBuilder.AddAttribute(36, "ChildContent", (RenderFragment)(buttonBuilder =>
                    {
                        buttonBuilder.AddMarkupContent(37, "\n                                Add\n                                ");
                        buttonBuilder.OpenComponent<TelerikLoader>(38);
                        buttonBuilder.AddAttribute(39, "Class", "loader-indicator");
                        buttonBuilder.AddAttribute(40, "ThemeColor", "light");
                        // The loader is visible exactly while the button is disabled, which is the
                        // span of the add request.
                        buttonBuilder.AddAttribute(41, "Visible", !addButtonEnabled);
                        buttonBuilder.CloseComponent();
                    }));
                    formBuilder.CloseComponent();
                    formBuilder.AddMarkupContent(42, "\n                            ");
                    formBuilder.OpenComponent<TelerikButton>(43);
                    formBuilder.AddAttribute(44, "Icon", "cancel");
                    formBuilder.AddAttribute(45, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelAddBox));
                    formBuilder.AddAttribute(46, "Class", "ml10");
                    formBuilder.AddAttribute(47, "ChildContent", (RenderFragment)(buttonBuilder =>
                    {
                        buttonBuilder.AddContent(48, "Cancel");
                    }));
                    formBuilder.CloseComponent();
                    formBuilder.CloseElement();

                    formBuilder.AddMarkupContent(49, "\n                        ");
                    formBuilder.OpenElement(50, "p");
                    formBuilder.AddAttribute(51, "style", "text-align: left;");
                    formBuilder.OpenComponent<ValidationSummary>(52);
                    formBuilder.CloseComponent();
                    formBuilder.CloseElement();

                    formBuilder.CloseElement();
                }));
                contentBuilder.CloseComponent();
            }));
            builder.AddAttribute(53, "WindowActions", (RenderFragment)(actionsBuilder =>
            {
                actionsBuilder.OpenComponent<WindowAction>(54);
                actionsBuilder.AddAttribute(55, "Name", "Close");
                actionsBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds the delete confirmation window. It shows the selected carrier's name, and its
        /// Delete and Cancel buttons call DeleteCarrierHandler and CancelDeleteCarrierDialog.
        /// </summary>
        private void BuildDeleteCarrierWindow(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TelerikWindow>(57);
            builder.AddAttribute(58, "Modal", true);
            builder.AddAttribute(59, "Width", "300px");
            builder.AddAttribute(60, "Visible", deleteDialogVisible);
            // Lets the window's Close action hide it by updating deleteDialogVisible.
            builder.AddAttribute(61, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => deleteDialogVisible = value));
            builder.AddAttribute(62, "WindowTitle", (RenderFragment)(titleBuilder =>
            {
                titleBuilder.AddMarkupContent(63, "\n                Delete Carrier\n            ");
            }));
            builder.AddAttribute(64, "WindowContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.OpenElement(65, "div");
                contentBuilder.AddAttribute(66, "style", "text-align: center; width: 100%;");

                contentBuilder.OpenElement(67, "p");
                contentBuilder.AddAttribute(68, "style", "padding-top: 20px; padding-bottom: 20px;");
                contentBuilder.AddMarkupContent(69, "\n                        Delete ");
                contentBuilder.OpenElement(70, "span");
                // AddContent writes the name as text rather than markup, so characters in a
                // carrier name are shown literally.
                contentBuilder.AddContent(71, carrierToDelete);
                contentBuilder.CloseElement();
                contentBuilder.AddMarkupContent(72, "?\n                    ");
                contentBuilder.CloseElement();

                contentBuilder.AddMarkupContent(73, "\n                    ");

                contentBuilder.OpenElement(74, "p");
                contentBuilder.OpenComponent<TelerikButton>(75);
                contentBuilder.AddAttribute(76, "Icon", "save");
                contentBuilder.AddAttribute(77, "ButtonType", ButtonType.Submit);
                contentBuilder.AddAttribute(78, "Class", "k-primary");
                contentBuilder.AddAttribute(79, "Enabled", deleteButtonEnabled);
                // There is no form in this window, so the delete runs through OnClick rather than
                // a submit.
                contentBuilder.AddAttribute(80, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DeleteCarrierHandler));
                contentBuilder.AddAttribute(81, "ChildContent", (RenderFragment)(buttonBuilder =>
                {
                    buttonBuilder.AddMarkupContent(82, "\n                            Delete\n                            ");
                    buttonBuilder.OpenComponent<TelerikLoader>(83);
                    buttonBuilder.AddAttribute(84, "Class", "loader-indicator");
                    buttonBuilder.AddAttribute(85, "ThemeColor", "light");
                    buttonBuilder.AddAttribute(86, "Visible", !deleteButtonEnabled);
                    buttonBuilder.CloseComponent();
                }));
                contentBuilder.CloseComponent();
                contentBuilder.AddMarkupContent(87, "\n                        ");
                contentBuilder.OpenComponent<TelerikButton>(88);
                contentBuilder.AddAttribute(89, "Icon", "cancel");
                contentBuilder.AddAttribute(90, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelDeleteCarrierDialog));
                contentBuilder.AddAttribute(91, "Class", "ml10");
                contentBuilder.AddAttribute(92, "ChildContent", (RenderFragment)(buttonBuilder =>
                {
                    buttonBuilder.AddContent(93, "Cancel");
                }));
                contentBuilder.CloseComponent();
                contentBuilder.CloseElement();

                contentBuilder.CloseElement();
            }));
            builder.AddAttribute(94, "WindowActions", (RenderFragment)(actionsBuilder =>
            {
                actionsBuilder.OpenComponent<WindowAction>(95);
                actionsBuilder.AddAttribute(96, "Name", "Close");
                actionsBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Emits one tile per carrier in list order, then the Add Carrier tile when the add
        /// permission is held. Delete icons appear only with the delete permission.
        /// </summary>
        private void BuildCarrierTiles(RenderTreeBuilder builder)
        {
            foreach (var carrier in carriers)
            {
                builder.OpenComponent<TileLayoutItem>(103);
                builder.AddAttribute(104, "Class", "carrierTile");
                builder.AddAttribute(105, "Content", (RenderFragment)(tileBuilder =>
                {
                    tileBuilder.OpenElement(106, "div");
                    tileBuilder.OpenElement(107, "span");
                    tileBuilder.AddContent(108, carrier.Name);
                    tileBuilder.CloseElement();
                    tileBuilder.CloseElement();

                    if (hasDeleteCarrierPermissions)
                    {
                        tileBuilder.OpenElement(109, "div");
                        // Each foreach iteration has its own carrier variable, so every icon's
                        // lambda passes its own tile's name.
                        tileBuilder.AddAttribute(110, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowDeleteCarrierDialog(carrier.Name)));
                        tileBuilder.AddMarkupContent(111, "<svg class=\"carrierDeleteIcon\"><use href=\"../icons/BBIconSet.svg#close-icon\"></use></svg>");
                        tileBuilder.CloseElement();
                    }
                }));
                builder.CloseComponent();
            }

            if (hasAddCarrierPermissions)
            {
                builder.OpenComponent<TileLayoutItem>(112);
                builder.AddAttribute(113, "Class", "addCarrierBlock");
                builder.AddAttribute(114, "Content", (RenderFragment)(tileBuilder =>
                {
                    tileBuilder.OpenElement(115, "div");
                    tileBuilder.AddAttribute(116, "class", "addCarrierDiv");
                    // Clicking anywhere in the full-size div opens the add window with a fresh
                    // model.
                    tileBuilder.AddAttribute(117, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowAddCarrierForm));
                    tileBuilder.AddMarkupContent(118, "<span>Add Carrier +</span>");
                    tileBuilder.CloseElement();
                }));
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Form model for the add window. The Required rule rejects null, empty and whitespace-only
        /// names and shows the given error message in the summary.
        /// </summary>
        public class AddCarrierFormModel
        {
            [Required(ErrorMessage = "Carrier name is required.")]
            public string Name { get; set; }
        }
    }
}
