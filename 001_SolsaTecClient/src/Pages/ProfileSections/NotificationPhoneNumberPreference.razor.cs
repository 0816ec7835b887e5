/*
 * Shows the subscriber's notification phone number and runs a two-step flow for changing it: enter
 * a number and have a code texted to it, then submit that code to confirm it. The pencil button
 * opens the edit area. Step 1 creates a subscriber if none exists, then asks the notifications
 * client to send a code. Step 2 validates the code together with the number, writes the number
 * onto Subscriber and raises SubscriberChanged. Both handlers and BuildRenderTree share the
 * visibility flags and the button and text-box state, which the Setup methods set before each
 * request and the Reset methods restore after a failure.
 */
using System;
using System.Threading.Tasks;
using SolsaTec.Client.Services;
using SolsaTec.Shared;
using SolsaTec.Client.Shared.User;
using SolsaTec.Shared.OpenApiClients;
using SolsaTec.Shared.OpenApiClients.Notifications;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace SolsaTec.Client.Pages.ProfileSections;

/// <summary>
/// The parent supplies Subscriber and UserAccount and receives, through the two submit callbacks, a
/// ProfileChangeResponse for each step whether it succeeded or not.
/// </summary>
[Authorize]
public class NotificationPhoneNumberPreference : ComponentBase
{
    /// <summary>
    /// May be null until step 1 runs. The component then replaces it with a newly created
    /// subscriber and reports that through SubscriberChanged; the Subscriber/SubscriberChanged pair
    /// follows Blazor's two-way binding naming.
    /// </summary>
    [Parameter]
    public SubscriberDto Subscriber { get; set; }

    /// <summary>
    /// Read only when a subscriber has to be created.
    /// </summary>
    [Parameter]
    public UserAccount UserAccount { get; set; }

    [Parameter]
    public EventCallback<ProfileChangeResponse> OnValidPhoneNumberSubmitCallback { get; set; }

    [Parameter]
    public EventCallback<ProfileChangeResponse> OnValidSmsVerificationCodeSubmitCallback { get; set; }

    [Parameter]
    public EventCallback<SubscriberDto> SubscriberChanged { get; set; }

    [Inject]
    public ILogger<NotificationPhoneNumberPreference> Logger { get; set; }

    [Inject]
    private INotificationsService notificationsService { get; set; }

    [Inject]
    private INotificationsClient notificationsClient { get; set; }

    /// <summary>
    /// Filled from the two text fields below in OnInitializedAsync, so the Reset methods can put
    /// the labels back after "Sending" or "Verifying".
    /// </summary>
    private string sendVerificationCodeButtonInitialText;
    private string verifyCodeButtonInitialText;
    private string sendVerificationCodeButtonText = "Send Code";
    private string verifyCodeButtonText = "Verify";
    /// <summary>
    /// showEditPhoneDiv gates the whole edit area and hides the pencil; showEnterPhoneDiv shows
    /// step 1 and showVerificationDiv shows step 2 inside it.
    /// </summary>
    private bool showVerificationDiv = false;
    private bool showEditPhoneDiv = false;
    private bool showEnterPhoneDiv = false;

    /// <summary>
    /// Each flag is cleared by a Setup method while its request runs and set again by the matching
    /// Reset method.
    /// </summary>
    private bool smsNumberTextBoxEnabled = true;
    private bool smsVerificationCodeTextBoxEnabled = true;
    private bool sendVerificationCodeButtonEnabled = true;
    private bool verifySmsCodeButtonEnabled = true;

    /// <summary>
    /// Bound as the EditForm models, so both must exist before the first render.
    /// </summary>
    private PhoneNumberValidationModel phoneNumberValidationModel { get; set; }
    private SmsVerificationCodeValidationModel smsVerificationCodeValidationModel { get; set; }
    private TelerikMaskedTextBox smsNumberTextBox { get; set; }
    private TelerikButton SendVerificationCodeButton { get; set; }
    private TelerikMaskedTextBox smsVerificationCodeTextBox { get; set; }
    private TelerikButton verifySmsCodeButton { get; set; }

    /// <summary>
    /// Contains no await, so it finishes before the first BuildRenderTree call and the models are
    /// never null during rendering.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        sendVerificationCodeButtonInitialText = sendVerificationCodeButtonText;
        verifyCodeButtonInitialText = verifyCodeButtonText;
        phoneNumberValidationModel = new PhoneNumberValidationModel();
        smsVerificationCodeValidationModel = new SmsVerificationCodeValidationModel();
    }

    /// <summary>
    /// Puts the edit area back at step 1 with empty inputs and enabled controls. This matters
    /// because Cancel and a successful verify only hide the area and leave the old entries and
    /// flags behind. The empty strings fail the Required checks until the user types.
    /// </summary>
    private void EditNotificationPhone()
    {
        showEditPhoneDiv = true;
        showEnterPhoneDiv = true;
        showVerificationDiv = false;
        ResetSendSmsVerificationCodeArea();
        ResetVerifySmsCodeArea();
        phoneNumberValidationModel.PhoneNumber = "";
        smsVerificationCodeValidationModel.Code = "";
    }

    /// <summary>
    /// Step 2 handler. It disables the code controls and then sends the number from step 1 with the
    /// typed code. On success it closes the edit area. On failure it re-enables the code controls
    /// for another try and leaves step 1 hidden.
    /// </summary>
    private async Task<ProfileChangeResponse> OnValidSmsVerificationCodeSubmit()
    {
        SendingVerifySmsCodeSetup();
        var body = new SmsVerificationDto() { SmsNumber = phoneNumberValidationModel.PhoneNumber, VerificationCode = smsVerificationCodeValidationModel.Code };

        try
        {
            // Subscriber is non-null here, because step 2 only becomes visible after step 1 has
            // sent a code, and step 1 creates the subscriber first when needed.
            await notificationsClient.ValidateSubscriberSmsNumberVerificationCodeAsync(Subscriber.Id, body);
            showVerificationDiv = false;
            showEditPhoneDiv = false;
            // Changes the parameter object in place before telling the parent. The header then
            // formats this string as digits on the next render.
            Subscriber.SmsNumber = phoneNumberValidationModel.PhoneNumber;
            await NotifyAboutSubscriberUpdate();
            return new ProfileChangeResponse { Success = true, Message = "Phone number verified."};
        }
        catch (ApiException<ProblemDetails> e)
        {
            Logger.LogError(e, $"Exception when validating phone number {phoneNumberValidationModel.PhoneNumber}.");
            ResetVerifySmsCodeArea();
            return new ProfileChangeResponse { Success = false, Message = ErrorMessage(e) };
        }
        catch (Exception e)
        {
            Logger.LogError(e, $"Exception when validating phone number {phoneNumberValidationModel.PhoneNumber}.");
            ResetVerifySmsCodeArea();
            return new ProfileChangeResponse { Success = false, Message = "Error verifying code." };
        }
    }

    /// <summary>
    /// Step 1 handler. On success it swaps to step 2 and leaves the step-1 controls disabled, which
    /// is harmless while they are hidden because EditNotificationPhone resets them. Only
    /// ApiException is caught, so any other exception leaves this method and no response reaches
    /// the callback.
    /// </summary>
    private async Task<ProfileChangeResponse> OnValidPhoneNumberSubmit()
    {
        SendingSmsCodeSetup();
        try
        {
            if (Subscriber is null)
            {
                // The send call below needs Subscriber.Id, so a missing subscriber is created and
                // announced first.
                await CreateSubscriber();
            }
            await notificationsClient.SendSubscriberPhoneVerificationCodeAsync(Subscriber.Id, phoneNumberValidationModel.PhoneNumber);
            showEnterPhoneDiv = false;
            showVerificationDiv = true;
            return new ProfileChangeResponse { Success = true, Message = "Verification code sent." };
        }
        catch (ApiException e)
        {
            Logger.LogError(e, $"Exception when verifying phone number {phoneNumberValidationModel.PhoneNumber}.");
            ResetSendSmsVerificationCodeArea();
            return new ProfileChangeResponse { Success = false, Message = "Error sending verification code." };
        }
    }

    /// <summary>
    /// Creates the subscriber with a fixed time-zone name and hands the new object to the parent
    /// immediately, so the parent holds the same subscriber the verify step will update.
    /// </summary>
    private async Task CreateSubscriber()
    {
        Subscriber = await notificationsService.CreateBusinessBuilderSubscriber(UserAccount, "America/Chicago");
        await NotifyAboutSubscriberUpdate();
    }

    private Task NotifyAboutSubscriberUpdate()
    {
        return SubscriberChanged.InvokeAsync(Subscriber);
    }

    /// <summary>
    /// Restores the step-1 controls after a failed send, or before a fresh edit.
    /// </summary>
    private void ResetSendSmsVerificationCodeArea()
    {
        sendVerificationCodeButtonEnabled = true;
        sendVerificationCodeButtonText = sendVerificationCodeButtonInitialText;
        smsNumberTextBoxEnabled = true;
    }

    /// <summary>
    /// StateHasChanged queues a render, so the disabled button and "Sending" label can show while
    /// the request is still awaited.
    /// </summary>
    private void SendingSmsCodeSetup()
    {
        sendVerificationCodeButtonEnabled = false;
        sendVerificationCodeButtonText = "Sending";
        smsNumberTextBoxEnabled = false;
        StateHasChanged();
    }

    private void SendingVerifySmsCodeSetup()
    {
        verifySmsCodeButtonEnabled = false;
        verifyCodeButtonText = "Verifying";
        smsVerificationCodeTextBoxEnabled = false;
        StateHasChanged();
    }

    /// <summary>
    /// Restores the step-2 controls after a failed verification, or before a fresh edit.
    /// </summary>
    private void ResetVerifySmsCodeArea()
    {
        verifySmsCodeButtonEnabled = true;
        verifyCodeButtonText = verifyCodeButtonInitialText;
        smsVerificationCodeTextBoxEnabled = true;
    }

    /// <summary>
    /// Reads the "errors" entry of the problem details dynamically and returns the first
    /// VerificationCode message. The shape is checked only at run time, so a body without that
    /// entry or list makes this throw from inside the catch block that called it.
    /// </summary>
    private string ErrorMessage(ApiException<ProblemDetails> ex)
    {
        dynamic errors = ex.Result.AdditionalProperties["errors"];
        return errors.VerificationCode[0].ToString();
    }

    /// <summary>
    /// Hand-written render tree. Each sequence number is a fixed literal tied to its position,
    /// which Blazor's diffing relies on. New elements need new unique constants, not computed
    /// values.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "p");
        builder.AddMarkupContent(1, "<b>Notification Phone:</b>");
        if (Subscriber?.SmsNumber != null)
        {
            builder.OpenElement(2, "span");
            // Parses the stored digits as a number and inserts dashes, so "5551234567" becomes
            // "555-123-4567". A string that is not all digits makes Convert.ToInt64 throw during
            // rendering.
            builder.AddContent(3, Convert.ToInt64(Subscriber.SmsNumber).ToString("###-###-####"));
            builder.CloseElement();
        }
        // The pencil is hidden while the edit area is open.
        if (!showEditPhoneDiv)
        {
            builder.OpenComponent<TelerikButton>(4);
            builder.AddAttribute(5, "Icon", "pencil");
            builder.AddAttribute<MouseEventArgs>(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, EditNotificationPhone));
            builder.AddAttribute(7, "Class", "ml10");
            builder.CloseComponent();
        }
        builder.CloseElement();

        if (showEditPhoneDiv)
        {
            if (showEnterPhoneDiv)
            {
                builder.OpenComponent<EditForm>(8);
                builder.AddAttribute(9, "Model", (object)phoneNumberValidationModel);
                builder.AddAttribute<EditContext>(10, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, async () =>
                {
                    // Reads the callback before the await, so the response goes to the callback
                    // that was set when the submit began, even if the parent replaces parameters
                    // during the request.
                    var callback = OnValidPhoneNumberSubmitCallback;
                    var response = await OnValidPhoneNumberSubmit();
                    await callback.InvokeAsync(response);
                }));
                // The EditContext argument is not used; validation runs through the
                // DataAnnotationsValidator added first.
                builder.AddAttribute(11, "ChildContent", (RenderFragment<EditContext>)(submitSmsVerificationContext => formBuilder =>
                {
                    formBuilder.OpenComponent<DataAnnotationsValidator>(12);
                    formBuilder.CloseComponent();
                    formBuilder.AddMarkupContent(13, "\n\n            ");
                    formBuilder.AddMarkupContent(14, "<p><b>STEP 1. Confirm phone number</b><br>\n                We will send a confirmation code to the phone number you enter.\n            </p>\n\n            ");
                    formBuilder.OpenElement(15, "p");
                    formBuilder.AddMarkupContent(16, "<span>+1</span>\n                ");
                    formBuilder.OpenComponent<TelerikMaskedTextBox>(17);
                    // Ten digit slots, which matches MinLength(10) on PhoneNumberValidationModel.
                    formBuilder.AddAttribute(18, "Mask", "000-000-0000");
                    formBuilder.AddAttribute(19, "Id", "smsNumberTextBox");
                    formBuilder.AddAttribute(20, "PromptPlaceholder", (char?)null);
                    formBuilder.AddAttribute(21, "PlaceHolder", "555-555-5555");
                    formBuilder.AddAttribute(22, "MaskOnFocus", true);
                    formBuilder.AddAttribute(23, "Enabled", smsNumberTextBoxEnabled);
                    formBuilder.AddAttribute(24, "Value", phoneNumberValidationModel.PhoneNumber);
                    formBuilder.AddAttribute<string>(25, "ValueChanged", EventCallback.Factory.Create<string>(this, value =>
                    {
                        phoneNumberValidationModel.PhoneNumber = value;
                    }));
                    // Value, ValueChanged and ValueExpression together make a binding. The
                    // expression identifies the field, so validation messages attach to
                    // PhoneNumber.
                    formBuilder.AddAttribute(26, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => phoneNumberValidationModel.PhoneNumber));
                    formBuilder.CloseComponent();
                    formBuilder.CloseElement();
                    formBuilder.AddMarkupContent(27, "\n            ");
                    formBuilder.OpenElement(28, "p");
                    formBuilder.OpenComponent<TelerikButton>(29);
                    formBuilder.AddAttribute(30, "ButtonType", ButtonType.Submit);
                    formBuilder.AddAttribute(31, "ThemeColor", "primary");
                    formBuilder.AddAttribute(32, "Enabled", sendVerificationCodeButtonEnabled);
                    formBuilder.AddAttribute(33, "ChildContent", (RenderFragment)(contentBuilder =>
                    {
                        contentBuilder.AddContent(34, sendVerificationCodeButtonText);
                    }));
                    // Stores the rendered button instance in SendVerificationCodeButton after each
                    // render.
                    formBuilder.AddComponentReferenceCapture(35, value =>
                    {
                        SendVerificationCodeButton = (TelerikButton)value;
                    });
                    formBuilder.CloseComponent();
                    formBuilder.AddMarkupContent(36, "\n                ");
                    formBuilder.OpenComponent<TelerikButton>(37);
                    // Only closes the edit area. It keeps the typed number and the step flags
                    // until the pencil is used again, and it does not undo a subscriber created in
                    // step 1.
                    formBuilder.AddAttribute<MouseEventArgs>(38, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                    {
                        showEditPhoneDiv = false;
                    }));
                    formBuilder.AddAttribute(39, "ChildContent", (RenderFragment)(contentBuilder =>
                    {
                        contentBuilder.AddContent(40, "Cancel");
                    }));
                    formBuilder.CloseComponent();
                    formBuilder.CloseElement();
                    formBuilder.AddMarkupContent(41, "\n            ");
                    formBuilder.OpenElement(42, "p");
                    formBuilder.OpenComponent<ValidationMessage<string>>(43);
                    // Shows the Required or MinLength message for the number.
                    formBuilder.AddAttribute(44, "For", (System.Linq.Expressions.Expression<Func<string>>)(() => phoneNumberValidationModel.PhoneNumber));
                    formBuilder.CloseComponent();
                    formBuilder.CloseElement();
                }));
                builder.CloseComponent();
            }
            if (showVerificationDiv)
            {
                // Step 2 form, visible after a code has been sent successfully.
                builder.OpenComponent<EditForm>(45);
                builder.AddAttribute(46, "Model", (object)smsVerificationCodeValidationModel);
                builder.AddAttribute<EditContext>(47, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, async () =>
                {
                    // Same callback capture as in step 1, for the verify response.
                    var callback = OnValidSmsVerificationCodeSubmitCallback;
                    var response = await OnValidSmsVerificationCodeSubmit();
                    await callback.InvokeAsync(response);
                }));
                builder.AddAttribute(48, "ChildContent", (RenderFragment<EditContext>)(submitVerifySmsCodeContext => formBuilder =>
                {
                    formBuilder.OpenComponent<DataAnnotationsValidator>(49);
                    formBuilder.CloseComponent();
                    formBuilder.AddMarkupContent(50, "\n\n            ");
                    formBuilder.AddMarkupContent(51, "<p><b>STEP 2.</b><br>\n                Verify your phone number with the code we just sent to your phone.\n            </p>\n            ");
                    formBuilder.OpenElement(52, "p");
                    formBuilder.OpenComponent<TelerikMaskedTextBox>(53);
                    // Six digit slots, which matches MinLength(6) on the code model.
                    formBuilder.AddAttribute(54, "Mask", "000000");
                    formBuilder.AddAttribute(55, "Id", "smsVerificationCodeTextBox");
                    formBuilder.AddAttribute(56, "PromptPlaceholder", (char?)null);
                    formBuilder.AddAttribute(57, "PlaceHolder", "123456");
                    formBuilder.AddAttribute(58, "MaskOnFocus", true);
                    formBuilder.AddAttribute(59, "Enabled", smsVerificationCodeTextBoxEnabled);
                    formBuilder.AddAttribute(60, "Value", smsVerificationCodeValidationModel.Code);
                    formBuilder.AddAttribute<string>(61, "ValueChanged", EventCallback.Factory.Create<string>(this, value =>
                    {
                        smsVerificationCodeValidationModel.Code = value;
                    }));
                    // Binds the code field so the validator and the ValidationMessage below can
                    // find it.
                    formBuilder.AddAttribute(62, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => smsVerificationCodeValidationModel.Code));
                    formBuilder.CloseComponent();
                    formBuilder.CloseElement();
                    formBuilder.AddMarkupContent(63, "\n            ");
                    formBuilder.OpenElement(64, "p");
                    formBuilder.OpenComponent<TelerikButton>(65);
                    formBuilder.AddAttribute(66, "ButtonType", ButtonType.Submit);
                    formBuilder.AddAttribute(67, "ThemeColor", "primary");
                    formBuilder.AddAttribute(68, "Enabled", verifySmsCodeButtonEnabled);
                    formBuilder.AddAttribute(69, "ChildContent", (RenderFragment)(contentBuilder =>
                    {
                        contentBuilder.AddContent(70, verifyCodeButtonText);
                    }));
                    // Stores the rendered verify button instance in verifySmsCodeButton.
                    formBuilder.AddComponentReferenceCapture(71, value =>
                    {
                        verifySmsCodeButton = (TelerikButton)value;
                    });
                    formBuilder.CloseComponent();
                    formBuilder.AddMarkupContent(72, "\n                ");
                    formBuilder.OpenComponent<TelerikButton>(73);
                    // Closes without verifying, so Subscriber.SmsNumber keeps its previous value.
                    formBuilder.AddAttribute<MouseEventArgs>(74, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                    {
                        showEditPhoneDiv = false;
                    }));
                    formBuilder.AddAttribute(75, "ChildContent", (RenderFragment)(contentBuilder =>
                    {
                        contentBuilder.AddContent(76, "Cancel");
                    }));
                    formBuilder.CloseComponent();
                    formBuilder.CloseElement();
                    formBuilder.AddMarkupContent(77, "\n            ");
                    formBuilder.OpenElement(78, "p");
                    formBuilder.OpenComponent<ValidationMessage<string>>(79);
                    formBuilder.AddAttribute(80, "For", (System.Linq.Expressions.Expression<Func<string>>)(() => smsVerificationCodeValidationModel.Code));
                    formBuilder.CloseComponent();
                    formBuilder.CloseElement();
                }));
                builder.CloseComponent();
            }
        }
    }

    /// <summary>
    /// Required rejects null and empty values. MinLength counts the string's characters, so 9 typed
    /// digits fail with the format message and submission is blocked before any request.
    /// </summary>
    class PhoneNumberValidationModel
    {
        [System.ComponentModel.DataAnnotations.Required(ErrorMessage = "Enter a phone number.")]
        [System.ComponentModel.DataAnnotations.MinLength(10, ErrorMessage = "Invalid phone number format.")]
        public string PhoneNumber { get; set; }
    }

    /// <summary>
    /// Same checks for the code: empty fails Required, and fewer than 6 characters fails MinLength.
    /// </summary>
    class SmsVerificationCodeValidationModel
    {
        [System.ComponentModel.DataAnnotations.Required(ErrorMessage = "Enter a verification code.")]
        [System.ComponentModel.DataAnnotations.MinLength(6, ErrorMessage = "Invalid verification code format.")]
        public string Code { get; set; }
    }
}
