/*
 * Renders a modal Telerik window for editing one user row, built with RenderTreeBuilder calls
 * instead of markup. The parent supplies the row, title, button text and callbacks. The text boxes
 * and the role drop-down write straight back into UserModelItem, so a valid submit hands that same
 * changed object to OnValidSubmit. Beside the form, each SSO username gets a text box, plus a
 * rep-code text area where HasRepCodes is set, and these edit the SsoUsernames entries in place. A
 * feature flag read in OnInitializedAsync, together with ResetMfa, ResetMfaEnabled and the row's
 * TwoFactorEnabled, decides whether a Reset MFA button appears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using BrokersFinancialApiGateway.DTO;
using SolsaTec.Client.Models;
using SolsaTec.Shared;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Serilog;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace SolsaTec.Client.Pages.Users
{
    [Authorize]
    public class UserModalForm:ComponentBase
    {
        [Parameter]
        public string Title { get; set; }
        [Parameter]
        public bool ModalVisible { get; set; }
        [Parameter]
        public EventCallback<bool> ModalVisibleChanged {get; set;}
        /// <summary>
        /// The object that every form field edits in place. It is also the EditForm model, so
        /// DataAnnotations on its type drive validation and the summary.
        /// </summary>
        [Parameter]
        public GARVOLINGridRow UserModelItem { get; set; }
        [Parameter]
        public string SubmitButtonText { get; set; }
        [Parameter]
        public bool SubmitEnabled { get; set; }
        [Parameter]
        public EventCallback<GARVOLINGridRow> OnValidSubmit { get; set; }
        [Parameter]
        public EventCallback CloseModal { get; set; }
        /// <summary>
        /// Each entry is changed in place by the inputs in BuildSsoUsernames. An empty list renders
        /// only the heading.
        /// </summary>
        [Parameter]
        public List<SSOUsername> SsoUsernames { get; set; } = new List<SSOUsername>();
        /// <summary>
        /// By default every GARVOLINRole member maps to its display name, giving the drop-down one
        /// item per member, with Key as the value and Value as the text.
        /// </summary>
        [Parameter]
        public IDictionary<GARVOLINRole, string> RoleSettingItems { get; set; } = Enum.GetValues(typeof(GARVOLINRole))
            .OfType<GARVOLINRole>()
            .ToDictionary(k => k, v => EnumExtensions.GetDisplayName(v));
        [Parameter]
        public bool ResetMfaEnabled { get; set; }
        [Parameter]
        public EventCallback ResetMfa { get; set; }
        [Inject]
        private IHttpFeatureFlagService FeatureFlagService { get; set; }
        /// <summary>
        /// Stays false until the flag lookup in OnInitializedAsync completes, so any render before
        /// then leaves out the Reset MFA button.
        /// </summary>
        private bool IsMfaResetFeatureEnabled {get; set;} = false;

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // This runs after the base call. Blazor renders again when this method finishes, and
            // that is the first render in which the Reset MFA button can show.
            IsMfaResetFeatureEnabled = await FeatureFlagService.IsEnabledAsync("GARVOLIN-152-User-Management-MFA-Reset");
        }
        
        /// <summary>
        /// Passes the parent the same UserModelItem instance that the inputs have been changing.
        /// With no delegate attached, a valid submit does nothing.
        /// </summary>
        private async Task CallParentOnValidSubmitAsync()
        {
            if (OnValidSubmit.HasDelegate)
            {
                await OnValidSubmit.InvokeAsync(UserModelItem);
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TelerikWindow>(0);
            builder.AddAttribute(1, "Modal", true);
            builder.AddAttribute(2, "Width", "900px");
            builder.AddAttribute(3, "Visible", ModalVisible);
            // Updates the local value before telling the parent, which is the two-way binding
            // pattern for ModalVisible. The parent's next render passes the value back in as a
            // parameter.
            builder.AddAttribute(4, "VisibleChanged", EventCallback.Factory.Create<bool>(this, async value =>
            {
                ModalVisible = value;
                await ModalVisibleChanged.InvokeAsync(value);
            }));
            builder.AddAttribute(5, "WindowTitle", (RenderFragment)(titleBuilder => titleBuilder.AddContent(6, Title)));
            builder.AddAttribute(7, "WindowContent", (RenderFragment)BuildWindowContent);
            // Window content uses sequence numbers 8 through 129 across BuildWindowContent and its
            // helpers, so the actions fragment continues from 130.
            builder.AddAttribute(130, "WindowActions", (RenderFragment)(actionsBuilder =>
            {
                actionsBuilder.OpenComponent<WindowAction>(131);
                actionsBuilder.AddAttribute(132, "Name", "Close");
                // Invokes the parent's CloseModal callback, the same one the form's Cancel button
                // uses.
                actionsBuilder.AddAttribute(133, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseModal));
                actionsBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void BuildWindowContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<EditForm>(8);
            builder.AddAttribute(9, "Model", UserModelItem);
            builder.AddAttribute(10, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, CallParentOnValidSubmitAsync));
            builder.AddAttribute(11, "Id", "userModalEditForm");
            // The EditContext argument is ignored. BuildFormFields reads UserModelItem directly,
            // so the fields bind to the parameter and not to the context's model.
            builder.AddAttribute(12, "ChildContent", (RenderFragment<EditContext>)(context => BuildFormFields));
            builder.CloseComponent();
            builder.AddMarkupContent(102, "\n        ");
            // SSO usernames render outside the EditForm, so they are not validated and are not
            // part of the submit. Their edits are kept only in the shared SsoUsernames objects.
            BuildSsoUsernames(builder);
        }

        private void BuildFormFields(RenderTreeBuilder builder)
        {
            // Hooks the DataAnnotations on UserModelItem into the EditContext, so OnValidSubmit
            // fires only when those attributes pass and the ValidationSummary below has messages
            // to show.
            builder.OpenComponent<DataAnnotationsValidator>(13);
            builder.CloseComponent();
            builder.AddMarkupContent(14, "\n            ");
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "style", "text-align: right; float: left; width: 400px;");

            // Each row uses nine sequence numbers, sequence through sequence+8, so rows start ten
            // apart and the leftover number carries the whitespace markup. For example, the
            // first-name row takes 17 to 25 and 26 is the markup after it.
            AddTextBoxRow(builder, 17, "firstNameTextBox", "First Name", UserModelItem.FirstName,
                value => UserModelItem.FirstName = value, () => UserModelItem.FirstName);
            builder.AddMarkupContent(26, "\n                ");
            AddTextBoxRow(builder, 27, "lastNameTextBox", "Last Name", UserModelItem.LastName,
                value => UserModelItem.LastName = value, () => UserModelItem.LastName);
            builder.AddMarkupContent(36, "\n                ");
            AddTextBoxRow(builder, 37, "emailTextBox", "Email Address", UserModelItem.Email,
                value => UserModelItem.Email = value, () => UserModelItem.Email);
            builder.AddMarkupContent(46, "\n                ");
            AddTextBoxRow(builder, 47, "mobileNumberTextBox", "Mobile Number", UserModelItem.Phone,
                value => UserModelItem.Phone = value, () => UserModelItem.Phone);
            builder.AddMarkupContent(56, "\n                ");

            builder.OpenElement(57, "p");
            builder.AddMarkupContent(58, "<label for=\"addUserRoleDropDown\">Role</label>\n                    ");
            // The value type is nullable, so a row with no role yet shows DefaultText instead of
            // selecting the first enum member.
            builder.OpenComponent<TelerikDropDownList<KeyValuePair<GARVOLINRole, string>, GARVOLINRole?>>(59);
            builder.AddAttribute(60, "Id", "addUserRoleDropDown");
            builder.AddAttribute(61, "Data", RoleSettingItems);
            builder.AddAttribute(62, "TextField", "Value");
            builder.AddAttribute(63, "ValueField", "Key");
            builder.AddAttribute(64, "Width", "260px");
            builder.AddAttribute(65, "DefaultText", "Select a role");
            builder.AddAttribute(66, "Class", "addRecordField");
            builder.AddAttribute(67, "Value", UserModelItem.Role);
            builder.AddAttribute(68, "ValueChanged", EventCallback.Factory.Create<GARVOLINRole?>(this, value => UserModelItem.Role = value));
            // The ValueExpression ties Role's validation messages and state to this drop-down.
            builder.AddAttribute(69, "ValueExpression", (Expression<Func<GARVOLINRole?>>)(() => UserModelItem.Role));
            builder.AddAttribute(70, "DropDownListSettings", (RenderFragment)(settingsBuilder =>
            {
                settingsBuilder.OpenComponent<DropDownListPopupSettings>(71);
                settingsBuilder.AddAttribute(72, "Height", "auto");
                settingsBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(73, "\n                <br><br>\n                ");

            builder.OpenElement(74, "div");
            builder.OpenComponent<TelerikButton>(75);
            builder.AddAttribute(76, "Icon", "save");
            // A submit-type button triggers the EditForm's validation and then OnValidSubmit.
            // Whether it can be pressed is left entirely to the parent through SubmitEnabled.
            builder.AddAttribute(77, "ButtonType", ButtonType.Submit);
            builder.AddAttribute(78, "Class", "k-primary");
            builder.AddAttribute(79, "Enabled", SubmitEnabled);
            builder.AddAttribute(80, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(81, SubmitButtonText)));
            builder.CloseComponent();
            builder.AddMarkupContent(82, "\n                    ");
            builder.OpenComponent<TelerikButton>(83);
            builder.AddAttribute(84, "Icon", "cancel");
            builder.AddAttribute(85, "ButtonType", ButtonType.Button);
            builder.AddAttribute(86, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseModal));
            builder.AddAttribute(87, "Class", "k-ml-1");
            builder.AddAttribute(88, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(89, "Cancel")));
            builder.CloseComponent();
            // The button is rendered only when the flag is on, ResetMfa has a delegate and the
            // user has two-factor enabled. For example, with the flag on and a delegate set but
            // TwoFactorEnabled false, no button appears at all.
            if (IsMfaResetFeatureEnabled && ResetMfa.HasDelegate && UserModelItem.TwoFactorEnabled)
            {
                builder.OpenComponent<TelerikButton>(90);
                builder.AddAttribute(91, "Icon", "reset");
                builder.AddAttribute(92, "ButtonType", ButtonType.Button);
                builder.AddAttribute(93, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ResetMfa));
                builder.AddAttribute(94, "Class", "k-ml-2");
                // Inside this branch TwoFactorEnabled is already true, so the enabled state
                // follows ResetMfaEnabled alone.
                builder.AddAttribute(95, "Enabled", UserModelItem.TwoFactorEnabled && ResetMfaEnabled);
                builder.AddAttribute(96, "ChildContent", (RenderFragment)(textBuilder =>
                    textBuilder.AddMarkupContent(97, "\n                            Reset MFA\n                        ")));
                builder.CloseComponent();
            }
            builder.CloseElement();
            builder.AddMarkupContent(98, "\n                ");

            builder.OpenElement(99, "p");
            builder.AddAttribute(100, "style", "text-align: left;");
            // Lists the validation messages from the EditForm's context, placed below the buttons.
            builder.OpenComponent<ValidationSummary>(101);
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Emits one labelled TelerikTextBox. value is the text shown, setValue writes edits back
        /// to the model, and valueExpression identifies the field for validation.
        /// </summary>
        private void AddTextBoxRow(RenderTreeBuilder builder, int sequence, string id, string label, string value,
            Action<string> setValue, Expression<Func<string>> valueExpression)
        {
            builder.OpenElement(sequence, "p");
            // The label's for attribute uses the same id as the text box, which ties the label to
            // its input.
            builder.AddMarkupContent(sequence + 1, $"<label for=\"{id}\">{label}</label>\n                    ");
            builder.OpenComponent<TelerikTextBox>(sequence + 2);
            builder.AddAttribute(sequence + 3, "Id", id);
            builder.AddAttribute(sequence + 4, "Class", "addRecordField");
            builder.AddAttribute(sequence + 5, "AutoComplete", "off");
            builder.AddAttribute(sequence + 6, "Value", value);
            builder.AddAttribute(sequence + 7, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddAttribute(sequence + 8, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseElement();
        }

        private void BuildSsoUsernames(RenderTreeBuilder builder)
        {
            builder.OpenElement(103, "div");
            builder.AddAttribute(104, "style", "text-align: right; float: left; width: 450px;");
            builder.AddMarkupContent(105, "<p><b>Single Sign On Usernames</b></p>");
            // Every pass through this loop emits the same sequence numbers, 106 to 129. Each pass
            // has its own ssoUsername variable, so each change callback writes to its own entry.
            foreach (var ssoUsername in SsoUsernames)
            {
                var displayName = EnumExtensions.GetDisplayName(ssoUsername.Type);

                builder.OpenElement(106, "p");
                builder.OpenElement(107, "label");
                // Ids come from TypeName. For example, a TypeName of X gives XTextBox and
                // XRepCodes for that entry's two inputs.
                builder.AddAttribute(108, "for", ssoUsername.TypeName + "TextBox");
                builder.AddContent(109, displayName);
                builder.CloseElement();
                builder.AddMarkupContent(110, "\n                    ");
                builder.OpenComponent<TelerikTextBox>(111);
                builder.AddAttribute(112, "Class", "addRecordField");
                builder.AddAttribute(113, "Id", ssoUsername.TypeName + "TextBox");
                builder.AddAttribute(114, "AutoComplete", "off");
                builder.AddAttribute(115, "value", ssoUsername.Username);
                builder.AddAttribute(116, "valueChanged", EventCallback.Factory.Create<string>(this, value => ssoUsername.Username = value));
                builder.CloseComponent();
                builder.CloseElement();

                // Only entries with HasRepCodes get the extra text area, labelled with the display
                // name followed by " Rep Codes".
                if (ssoUsername.HasRepCodes)
                {
                    builder.OpenElement(117, "p");
                    builder.AddAttribute(118, "class", "repcodes");
                    builder.OpenElement(119, "label");
                    builder.AddAttribute(120, "for", ssoUsername.TypeName + "RepCodes");
                    builder.AddContent(121, displayName);
                    builder.AddContent(122, " Rep Codes");
                    builder.CloseElement();
                    builder.AddMarkupContent(123, "\n                        ");
                    builder.OpenComponent<TelerikTextArea>(124);
                    builder.AddAttribute(125, "Id", ssoUsername.TypeName + "RepCodes");
                    builder.AddAttribute(126, "Class", "addRecordField");
                    builder.AddAttribute(127, "AutoComplete", "off");
                    builder.AddAttribute(128, "value", ssoUsername.RepCodes);
                    builder.AddAttribute(129, "valueChanged", EventCallback.Factory.Create<string>(this, value => ssoUsername.RepCodes = value));
                    builder.CloseComponent();
                    builder.CloseElement();
                }
            }
            // Closes the column opened before the loop, so it wraps the heading and every entry.
            builder.CloseElement();
        }
    }
}
