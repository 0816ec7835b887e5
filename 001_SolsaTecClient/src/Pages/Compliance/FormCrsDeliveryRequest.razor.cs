/*
 * Dialog body that collects one recipient email address and asks a backend service to deliver Form
 * CRS to it. The render tree builds a MudForm whose IsValid and Errors two-way bindings, together
 * with the text field's custom validator, decide whether the Submit button is enabled. Submit sets
 * a busy flag that swaps the button icon for a spinner, awaits the service call, reports the
 * outcome with a snackbar and closes the dialog only on success. Cancel dismisses the dialog
 * through the cascaded MudDialogInstance, so the component has to be shown inside a MudBlazor
 * dialog.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using SolsaTec.Client.Services.Interfaces;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace SolsaTec.Client.Pages.Compliance
{
    [Authorize]
    public class FormCrsDeliveryRequest : ComponentBase
    {
        /// <summary>
        /// Emitted ahead of the dialog so that any MudBlazor input label inside an element carrying
        /// this class gets a red asterisk appended; the email field opts in through its Class
        /// attribute.
        /// </summary>
        private const string RequiredLabelStyle = "<style>\n.red-asterisk-required .mud-input-label::after {\n    content: \" *\";\n    color: red;\n}\n</style>\n\n";

        /// <summary>
        /// Raw SVG markup passed as the Submit button's StartIcon, and shown only while no
        /// submission is running.
        /// </summary>
        private const string SubmitIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M17 3H5c-1.11 0-2 .9-2 2v14c0 1.1.89 2 2 2h14c1.1 0 2-.9 2-2V7l-4-4zm2 16H5V5h11.17L19 7.83V19zm-7-7c-1.66 0-3 1.34-3 3s1.34 3 3 3 3-1.34 3-3-1.34-3-3-3zM6 6h9v4H6z\"/>";

        private const string CancelIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><g><path d=\"M12,2C6.48,2,2,6.48,2,12s4.48,10,10,10s10-4.48,10-10S17.52,2,12,2z M12,20c-4.42,0-8-3.58-8-8 c0-1.85,0.63-3.55,1.69-4.9L16.9,18.31C15.55,19.37,13.85,20,12,20z M18.31,16.9L7.1,5.69C8.45,4.63,10.15,4,12,4 c4.42,0,8,3.58,8,8C20,13.85,19.37,15.55,18.31,16.9z\"/></g></g></g>";

        /// <summary>
        /// Supplied by the MudBlazor dialog host; both Submit and Cancel close the dialog through
        /// it.
        /// </summary>
        [CascadingParameter]
        MudDialogInstance MudDialog { get; set; } = default!;

        private static readonly Regex EmailValidationRegex = new Regex(@"^(([^<>()\[\]\\.,;:\s@""]+(\.[^<>()\[\]\\.,;:\s@""]+)*)|("".+""))@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}])|(([a-zA-Z\-0-9]+\.)+[a-zA-Z]{2,}))$");


        [Inject]
        private ISnackbar Snackbar { get; set; } = default!;

        [Inject]
        private IGentechApiService GentechApiService { get; set; } = default!;

        /// <summary>
        /// Mirrors the MudForm's validity through IsValidChanged; it gates both the Submit button
        /// and the Submit method.
        /// </summary>
        private bool _isValid;
        /// <summary>
        /// True only while the service call is in flight; it disables Submit and switches the
        /// button's icon and label.
        /// </summary>
        private bool _isSubmitting;
        private string[] _errors = new string[0];
        private string Email { get; set; } = string.Empty;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, RequiredLabelStyle);
            builder.OpenComponent<MudBlazor.MudDialog>(1);
            builder.AddAttribute(2, "DialogContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudStack>(3);
                content.AddAttribute(4, "ChildContent", (RenderFragment)(stack =>
                {
                    stack.AddMarkupContent(5, "\n            Form CRS delivery simplified. Enter the email address of the recipient and we will promptly deliver the Form CRS via email.\n            ");
                    stack.OpenComponent<MudForm>(6);
                    stack.AddAttribute(7, "Style", "min-height: 5.4rem");
                    stack.AddAttribute(8, "IsValid", _isValid);
                    // Writing the reported value back means the next render enables or disables
                    // Submit to match the form.
                    stack.AddAttribute(9, "IsValidChanged", EventCallback.Factory.Create<bool>(this, value => { _isValid = value; }));
                    stack.AddAttribute(10, "Errors", _errors);
                    stack.AddAttribute(11, "ErrorsChanged", EventCallback.Factory.Create<string[]>(this, value => { _errors = value; }));
                    stack.AddAttribute(12, "ChildContent", (RenderFragment)(form =>
                    {
                        form.OpenComponent<MudTextField<string>>(13);
                        form.AddAttribute(14, "Label", "Email Address");
                        form.AddAttribute(15, "Variant", Variant.Text);
                        form.AddAttribute(16, "InputType", InputType.Email);
                        form.AddAttribute(17, "Required", true);
                        form.AddAttribute(18, "RequiredError", "Email address is required");
                        // The value only updates 1000 ms after the last keystroke, so Email and
                        // validation follow pauses in typing rather than each key.
                        form.AddAttribute(19, "DebounceInterval", 1000d);
                        form.AddAttribute(20, "Class", "red-asterisk-required");
                        // The delegate yields error strings, and an empty sequence counts as
                        // valid.
                        form.AddAttribute(21, "Validation", (object)new Func<string, IEnumerable<string>>(IsValidEmail));
                        form.AddAttribute(22, "Value", Email);
                        form.AddAttribute(23, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { Email = value; }));
                        form.CloseComponent();
                    }));
                    stack.CloseComponent();
                }));
                content.CloseComponent();
            }));
            builder.AddAttribute(24, "DialogActions", (RenderFragment)(actions =>
            {
                actions.OpenComponent<MudStack>(25);
                actions.AddAttribute(26, "Class", "px-4 pb-2");
                actions.AddAttribute(27, "Row", true);
                actions.AddAttribute(28, "ChildContent", (RenderFragment)(row =>
                {
                    row.OpenComponent<MudButton>(29);
                    row.AddAttribute(30, "Size", Size.Medium);
                    // A null icon while submitting leaves room for the spinner rendered at the
                    // start of the button content.
                    row.AddAttribute(31, "StartIcon", !_isSubmitting ? SubmitIcon : null);
                    row.AddAttribute(32, "Color", Color.Primary);
                    row.AddAttribute(33, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
                    // Stays disabled until the form reports valid and for the whole submission,
                    // which keeps a second click from starting a duplicate request.
                    row.AddAttribute(34, "Disabled", !_isValid || _isSubmitting);
                    row.AddAttribute(35, "Variant", Variant.Filled);
                    row.AddAttribute(36, "ChildContent", (RenderFragment)(button =>
                    {
                        if (_isSubmitting)
                        {
                            button.OpenComponent<MudProgressCircular>(37);
                            button.AddAttribute(38, "Class", "ms-n1 me-2");
                            button.AddAttribute(39, "Size", Size.Small);
                            button.AddAttribute(40, "Indeterminate", true);
                            button.CloseComponent();
                        }
                        button.OpenElement(41, "span");
                        button.AddAttribute(42, "style", "height: 1.375rem;");
                        button.AddContent(43, !_isSubmitting ? "Submit" : "Submitting");
                        button.CloseElement();
                    }));
                    row.CloseComponent();
                    row.AddMarkupContent(44, "\n            ");
                    row.OpenComponent<MudButton>(45);
                    row.AddAttribute(46, "Size", Size.Medium);
                    row.AddAttribute(47, "StartIcon", CancelIcon);
                    row.AddAttribute(48, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                    row.AddAttribute(49, "Variant", Variant.Outlined);
                    row.AddAttribute(50, "ChildContent", (RenderFragment)(button =>
                    {
                        button.AddMarkupContent(51, "<span style=\"height: 1.375rem;\">Cancel</span>");
                    }));
                    row.CloseComponent();
                }));
                actions.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private async Task Submit()
        {
            // Repeats the button's validity rule, so an invocation while the form is invalid does
            // nothing.
            if (!_isValid)
                return;

            // Set before the await so the render Blazor performs when the handler first yields
            // already shows the spinner and the disabled button.
            _isSubmitting = true;

            var submitted = await GentechApiService.SendCrsDeliveryRequest(Email);
            // Success closes the dialog with DialogResult.Ok(true), so the opener can tell it
            // apart from a cancel; failure keeps the dialog open with the entered email so the
            // user can retry.
            if(submitted)
            {
                Snackbar.Add("CRS Delivery Request Submitted", Severity.Success);
                MudDialog.Close(DialogResult.Ok(true));
            }
            else
            {
                Snackbar.Add("CRS Delivery Request Failed", Severity.Error);
            }

            // Reset on both outcomes; after a failure this re-enables Submit and restores its icon
            // and label.
            _isSubmitting = false;

        }
        /// <summary>
        /// Closes the dialog with a canceled result rather than Ok, and no request is sent.
        /// </summary>
        private void Cancel() => MudDialog.Cancel();

        private static IEnumerable<string> IsValidEmail(string email)
        {
            if (string.IsNullOrWhiteSpace(email))
            {
                yield return "Email address is required.";
                yield break;
            }

            if (!EmailValidationRegex.IsMatch(email))
            {
                yield return "Email address is invalid.";
            }
        }
    }
}
