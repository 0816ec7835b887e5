/*
 * Presents a modal window for creating a user tied to a supported user, and hands the created user
 * back to the caller through an awaitable call. A parent calls Show, which records the supported
 * user's id, name and role, builds a fresh CreateAssociateUserModel, makes the window visible and
 * then waits on a TaskCompletionSource. The form's valid submit runs AddAssociateHandler, which
 * sends the model through the injected user service. On success the deserialized user completes
 * the pending task; on failure a toast explains the error and the window stays open. Cancel, the
 * title-bar close action or the window hiding itself complete the task with null, so Show returns
 * null when nothing was created.
 */
using BIApiGateway.DTO;
using Blazored.Toast.Services;
using SolsaTec.Client.Services;
using SolsaTec.Shared.Enums;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.WebUtilities;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using System.Net.Http;
using System.Threading.Tasks;

namespace SolsaTec.Client.Pages.Users
{

    /// <summary>
    /// Each of the three strings must be present, and PrimaryEmail must also pass the EmailAddress
    /// format check; a failing field reports the ErrorMessage text given on its attribute.
    /// </summary>
    public class CreateUserModel
    {
        [Required(ErrorMessage = "First name required")]
        public string FirstName { get; set; }

        [Required(ErrorMessage = "Last name required")]
        public string LastName { get; set; }

        [Required(ErrorMessage = "Email address required")]
        [EmailAddress(ErrorMessage = "Invalid email address")]
        public string PrimaryEmail { get; set; }
    }

    /// <summary>
    /// helper class representing an item in a role setting dropdown
    /// </summary>
    public class RoleSettingItem
    {
        /// <summary>
        /// Nullable, so an item may carry no WholesalerRole at all; RoleText is the label paired
        /// with it.
        /// </summary>
        public WholesalerRole? RoleValue { get; set; }
        public string RoleText { get; set; }
    }

    /// <summary>
    /// The window state lives in private fields that Show resets on each opening and that
    /// BuildRenderTree reads on every render.
    /// </summary>
    [Authorize]
    public class AddAssociateUserModal : ComponentBase
    {
        /// <summary>
        /// tcs used to pass the created user back up to the parent component
        /// </summary>
        private TaskCompletionSource<UserManagementUserDTO> _tcs;

        /// <summary>
        /// Recomputed on each render; for example, a userRole of "Manager" gives "Add New Manager
        /// User".
        /// </summary>
        private string _dialogTitle => "Add New " + _userRole + " User";

        /// <summary>
        /// Replaced with a new instance on every Show, so values typed during a previous opening
        /// never carry over; the three text boxes write straight into it.
        /// </summary>
        private CreateAssociateUserModel _newUserToAdd;

        /// <summary>
        /// The button label and enabled flag are flipped together by AddAssociateHandler while the
        /// service call is in flight; Show resets them to "Add" and enabled.
        /// </summary>
        private string _addAssociateButtonText;
        private bool _addAssociateButtonEnabled;

        private string _userRole;

        /// <summary>
        /// Supplied by Show. The id goes into the new user model, while the name and role are only
        /// displayed at the top of the form.
        /// </summary>
        private string _supportedUser_UserId;
        private string _supportedUser_FullName;
        private string _supportedUserRole;

        /// <summary>
        /// Bound to the window's Visible parameter; CloseDialog is the path that clears it.
        /// </summary>
        private bool _dialogVisible;

        [Inject] private IWholesalerUserService userService { get; set; }
        [Inject] private IToastService ToastService { get; set; }

        /// <summary>
        /// shows the add associate dialog and upon submission returns the newly created user
        /// </summary>
        public async Task<UserManagementUserDTO> Show(string userRole, string supportedUser_UserId, string supportedUser_FullName, string supportedUser_Role)
        {
            // Store the caller's values before InitializeNewUserModel, which reads
            // _supportedUser_UserId and _userRole. Reversing the order would build the model from
            // the previous call's values.
            _userRole = userRole;
            _supportedUser_UserId = supportedUser_UserId;
            _supportedUser_FullName = supportedUser_FullName;
            _supportedUserRole = supportedUser_Role;

            _addAssociateButtonText = "Add";
            _addAssociateButtonEnabled = true;
            InitializeNewUserModel();
            _dialogVisible = true;
            // Requests a render so the window appears, since Show is invoked by a parent rather
            // than through an event on this component.
            StateHasChanged();

            // A fresh completion source for each opening. The await suspends Show until
            // AddAssociateHandler sets the created user or CloseDialog sets null.
            _tcs = new TaskCompletionSource<UserManagementUserDTO>();

            var result = await _tcs.Task;

            // After a success this hides the window. After a cancel, CloseDialog has already run,
            // so this second call only hides again; its TrySetResult does nothing because the task
            // is already complete.
            CloseDialog();
            return result;
        }
        /// <summary>
        /// adds the new user
        /// </summary>
        async Task AddAssociateHandler()
        {
            // Disable and relabel the submit button before awaiting the service, so repeated
            // clicks cannot submit the same model again while the request is pending.
            _addAssociateButtonEnabled = false;
            _addAssociateButtonText = "Adding";
            StateHasChanged();

            // The EditForm only calls this handler after the DataAnnotationsValidator reports the
            // form valid, so the model is sent as is.
            var response = await userService.CreateNewAssociateUserAsync(_newUserToAdd);

            // Re-enable the button whatever the outcome, so a failed attempt can be corrected and
            // retried.
            _addAssociateButtonText = "Add";
            _addAssociateButtonEnabled = true;

            StateHasChanged();

            // A null response and any non-success status both go to HandleBadResponse.
            if (response != null && response.IsSuccessStatusCode == true)
            {
                // Completing the task resumes Show, which then closes the window and returns this
                // user. The null-conditional skips the call if no Show has created a source.
                _tcs?.TrySetResult(await GetUserFromResponse(response));
            }
            else
            {
                HandleBadResponse(response);
            }
        }

        /// <summary>
        /// reads the JSON response
        /// </summary>
        private async Task<UserManagementUserDTO> GetUserFromResponse(HttpResponseMessage response)
        {
            // Reads the whole body as a string and maps it to the DTO with Newtonsoft.Json.
            return JsonConvert.DeserializeObject<UserManagementUserDTO>(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// handles HTTP error code for the reponse returned
        /// from the new user submission process
        /// </summary>
        private void HandleBadResponse(HttpResponseMessage response)
        {
            // A null response leaves no status to inspect, so only the generic message is
            // possible.
            if (response == null)
            {
                ToastService.ShowError($"Error adding new user.");
                return;
            }

            // 409 Conflict is the one status with its own message, saying the username is already
            // taken; every other failure status falls back to the generic text.
            if (response.StatusCode == System.Net.HttpStatusCode.Conflict)
            {
                ToastService.ShowError($"Username already in use for another user.");
            }
            else
            {
                ToastService.ShowError($"Error adding new user.");
            }
        }

        /// <summary>
        /// instantiates a new CreateAssociateUserModel instance
        /// </summary>
        private void InitializeNewUserModel()
        {
            // Only the supported user's id and the role are prefilled. The name and email fields
            // start unset and are filled through the text boxes.
            _newUserToAdd = new CreateAssociateUserModel()
            {
                SupportedUser_UserId= _supportedUser_UserId,
                Role = _userRole
            };
        }

        private void CloseDialog()
        {
            // Hides the window and completes any pending Show with null. TrySetResult, unlike
            // SetResult, does not throw when a successful submit has already completed the task.
            _dialogVisible = false;
            _tcs?.TrySetResult(null);
            StateHasChanged();
        }

        /// <summary>
        /// Builds a modal Telerik window 434px wide whose visibility tracks _dialogVisible. The
        /// sequence numbers passed to each builder call must stay fixed and unique so Blazor can
        /// diff successive renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<Telerik.Blazor.Components.TelerikWindow>(0);
            __builder.AddAttribute(1, "Modal", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
            __builder.AddAttribute(2, "Width", "434px");
            __builder.AddAttribute(3, "Visible", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(_dialogVisible));
            // When the window reports it is hiding, CloseDialog runs so the pending Show is
            // released with null; a true value only marks the window visible.
            __builder.AddAttribute<bool>(4, "VisibleChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<bool>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<bool>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => { if (__value) _dialogVisible = true; else CloseDialog(); }, _dialogVisible)
            )));
            __builder.AddAttribute(5, "WindowTitle", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
            {
                __builder2.AddContent(6, _dialogTitle);
            }
            ));
            __builder.AddAttribute(7, "WindowContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
            {
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.EditForm>(8);
                __builder2.AddAttribute(9, "Model", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<object>(_newUserToAdd));
                // The EditForm invokes AddAssociateHandler only after validation of _newUserToAdd
                // passes.
                __builder2.AddAttribute<Microsoft.AspNetCore.Components.Forms.EditContext>(10, "OnValidSubmit", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Forms.EditContext>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Forms.EditContext>(this, new System.Func<System.Threading.Tasks.Task>(AddAssociateHandler))));
                __builder2.AddAttribute(11, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.Forms.EditContext>)((Microsoft.AspNetCore.Components.Forms.EditContext AddAssociateUserContext) => (__builder3) =>
                {
                    // Applies the data annotation rules on the model, so invalid input blocks
                    // submission and its messages appear in the ValidationSummary at the end.
                    __builder3.OpenComponent<Microsoft.AspNetCore.Components.Forms.DataAnnotationsValidator>(12);
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(13, "\n            ");
                    __builder3.OpenElement(14, "div");
                    __builder3.AddAttribute(15, "style", "text-align: right;");
                    __builder3.OpenElement(16, "p");
                    __builder3.OpenElement(17, "label");
                    // Read-only header that shows the supported user's role as the label and their
                    // full name beside it.
                    __builder3.AddContent(18, _supportedUserRole);
                    __builder3.CloseElement();
                    __builder3.AddMarkupContent(19, "\n                    ");
                    __builder3.OpenElement(20, "span");
                    __builder3.AddAttribute(21, "style", "float: right; width: 260px; margin-left: 20px; text-align: left;");
                    __builder3.AddContent(22, _supportedUser_FullName);
                    __builder3.CloseElement();
                    __builder3.CloseElement();
                    __builder3.AddMarkupContent(23, "\n                ");
                    __builder3.OpenElement(24, "p");
                    __builder3.AddMarkupContent(25, "<label for=\"firstNameTextBox\">First Name</label>\n                    ");
                    __builder3.OpenComponent<Telerik.Blazor.Components.TelerikTextBox>(26);
                    __builder3.AddAttribute(27, "Class", "addRecordField");
                    __builder3.AddAttribute(28, "AutoComplete", "off");
                    // Each text box validates on change and two-way binds one model property;
                    // ValueExpression lets the EditForm attach validation messages to that field.
                    __builder3.AddAttribute(29, "ValidateOn", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Telerik.Blazor.ValidationEvent>(Telerik.Blazor.ValidationEvent.Change));
                    __builder3.AddAttribute(30, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(_newUserToAdd.FirstName));
                    __builder3.AddAttribute<string>(31, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<string>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _newUserToAdd.FirstName = __value, _newUserToAdd.FirstName)
                    )));
                    __builder3.AddAttribute(32, "ValueExpression", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<string>>>(() => _newUserToAdd.FirstName));
                    __builder3.CloseComponent();
                    __builder3.CloseElement();
                    __builder3.AddMarkupContent(33, "\n                ");
                    __builder3.OpenElement(34, "p");
                    __builder3.AddMarkupContent(35, "<label for=\"addLastNameSpan\">Last Name</label>\n                    ");
                    __builder3.OpenComponent<Telerik.Blazor.Components.TelerikTextBox>(36);
                    __builder3.AddAttribute(37, "Class", "addRecordField");
                    __builder3.AddAttribute(38, "AutoComplete", "off");
                    __builder3.AddAttribute(39, "ValidateOn", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Telerik.Blazor.ValidationEvent>(Telerik.Blazor.ValidationEvent.Change));
                    __builder3.AddAttribute(40, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(_newUserToAdd.LastName));
                    __builder3.AddAttribute<string>(41, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<string>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _newUserToAdd.LastName = __value, _newUserToAdd.LastName)
                    )));
                    __builder3.AddAttribute(42, "ValueExpression", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<string>>>(() => _newUserToAdd.LastName));
                    __builder3.CloseComponent();
                    __builder3.CloseElement();
                    __builder3.AddMarkupContent(43, "\n                ");
                    __builder3.OpenElement(44, "p");
                    __builder3.AddMarkupContent(45, "<label for=\"primaryEmailTextBox\">Primary Email</label>\n                    ");
                    __builder3.OpenComponent<Telerik.Blazor.Components.TelerikTextBox>(46);
                    __builder3.AddAttribute(47, "Class", "addRecordField");
                    __builder3.AddAttribute(48, "AutoComplete", "off");
                    __builder3.AddAttribute(49, "ValidateOn", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Telerik.Blazor.ValidationEvent>(Telerik.Blazor.ValidationEvent.Change));
                    __builder3.AddAttribute(50, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(_newUserToAdd.PrimaryEmail));
                    __builder3.AddAttribute<string>(51, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<string>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _newUserToAdd.PrimaryEmail = __value, _newUserToAdd.PrimaryEmail)
                    )));
                    __builder3.AddAttribute(52, "ValueExpression", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<string>>>(() => _newUserToAdd.PrimaryEmail));
                    __builder3.CloseComponent();
                    __builder3.CloseElement();
                    __builder3.AddMarkupContent(53, "\n                ");
                    __builder3.OpenElement(54, "p");
                    __builder3.AddMarkupContent(55, "<label>Role</label>\n                    ");
                    __builder3.OpenElement(56, "span");
                    __builder3.AddAttribute(57, "style", "float: right; width: 260px; margin-left: 20px; text-align: left;");
                    // The role is shown as fixed text, not an input, because it comes from Show.
                    __builder3.AddContent(58, _userRole);
                    __builder3.CloseElement();
                    __builder3.CloseElement();
                    __builder3.AddMarkupContent(59, "\n                <br><br>\n                ");
                    __builder3.OpenElement(60, "p");
                    __builder3.OpenComponent<Telerik.Blazor.Components.TelerikButton>(61);
                    __builder3.AddAttribute(62, "Icon", "save");
                    // As a submit button, it triggers the EditForm's validation and OnValidSubmit
                    // instead of a click handler. Enabled is cleared while a request is pending.
                    __builder3.AddAttribute(63, "ButtonType", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Telerik.Blazor.ButtonType>(Telerik.Blazor.ButtonType.Submit));
                    __builder3.AddAttribute(64, "Class", "k-primary");
                    __builder3.AddAttribute(65, "Enabled", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(_addAssociateButtonEnabled));
                    __builder3.AddAttribute(66, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) =>
                    {
                        __builder4.AddContent(67, _addAssociateButtonText);
                    }
                    ));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(68, "\n                    ");
                    __builder3.OpenComponent<Telerik.Blazor.Components.TelerikButton>(69);
                    __builder3.AddAttribute(70, "Icon", "cancel");
                    // Cancel calls CloseDialog directly, bypassing validation, so the pending Show
                    // returns null.
                    __builder3.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(71, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, CloseDialog)));
                    __builder3.AddAttribute(72, "Class", "ml10");
                    __builder3.AddAttribute(73, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) =>
                    {
                        __builder4.AddContent(74, "Cancel");
                    }
                    ));
                    __builder3.CloseComponent();
                    __builder3.CloseElement();
                    __builder3.AddMarkupContent(75, "\n                ");
                    __builder3.OpenElement(76, "p");
                    __builder3.AddAttribute(77, "style", "text-align: left;");
                    __builder3.OpenComponent<Microsoft.AspNetCore.Components.Forms.ValidationSummary>(78);
                    __builder3.CloseComponent();
                    __builder3.CloseElement();
                    __builder3.CloseElement();
                }
                ));
                __builder2.CloseComponent();
            }
            ));
            __builder.AddAttribute(79, "WindowActions", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
            {
                __builder2.OpenComponent<Telerik.Blazor.Components.WindowAction>(80);
                // Close action in the title bar; hiding the window through it is reported by
                // VisibleChanged, which is handled above.
                __builder2.AddAttribute(81, "Name", "Close");
                __builder2.CloseComponent();
            }
            ));
            __builder.CloseComponent();
        }
    }
}
