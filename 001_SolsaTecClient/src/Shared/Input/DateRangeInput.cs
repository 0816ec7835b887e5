/*
 * Wraps a start and end date pair in a validating form. A Telerik date-range picker writes each
 * chosen date straight into the DateRange parameter object, and data-annotation validators check
 * it on submit. Only a valid submit raises OnSubmit, passing that same object. DateRangeValue must
 * be set before the first render, because the form model and both picker bindings dereference it.
 */
using System;
using System.Threading.Tasks;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using SolsaTec.Client.Shared.Validation;
using SolsaTec.Shared;
using SolsaTec.Shared.Components;
using FluentValidation;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace SolsaTec.Client.Shared.Input;

[Authorize]
public class DateRangeInput : ComponentBase
{
    [Parameter] public DateRange DateRangeValue { get; set; }
    [Parameter] public EventCallback<DateRange> OnSubmit { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<EditForm>(0);
        builder.AddAttribute(1, "Model", DateRangeValue);
        // EditForm validates the model on submit and then calls exactly one of these two handlers,
        // depending on the result.
        builder.AddAttribute(2, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleValidSubmit));
        builder.AddAttribute(3, "OnInvalidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleInvalidSubmit));
        builder.AddAttribute(4, "ChildContent", (RenderFragment<EditContext>)(formContext => formBuilder =>
        {
            // DataAnnotationsValidator hooks the attributes on DateRange into the form's
            // EditContext. Without it no rule would run and every submit would count as valid.
            formBuilder.OpenComponent<DataAnnotationsValidator>(5);
            formBuilder.CloseComponent();
            formBuilder.AddMarkupContent(6, "\n    ");
            formBuilder.OpenComponent<ValidationSummary>(7);
            formBuilder.CloseComponent();
            formBuilder.AddMarkupContent(8, "\n    ");

            formBuilder.OpenComponent<TelerikDateRangePicker<DateTime>>(9);
            formBuilder.AddAttribute(10, "StartValue", DateRangeValue.StartDate);
            // The change callbacks assign directly into the parameter object, so the parent's
            // DateRange instance is changed in place.
            formBuilder.AddAttribute(11, "StartValueChanged", EventCallback.Factory.Create<DateTime>(this, value => { DateRangeValue.StartDate = value; }));
            // The value expressions tell the form which model field each date belongs to, so
            // validation messages for StartDate and EndDate attach to the right field.
            formBuilder.AddAttribute(12, "StartValueExpression", (Expression<Func<DateTime>>)(() => DateRangeValue.StartDate));
            formBuilder.AddAttribute(13, "EndValue", DateRangeValue.EndDate);
            formBuilder.AddAttribute(14, "EndValueChanged", EventCallback.Factory.Create<DateTime>(this, value => { DateRangeValue.EndDate = value; }));
            formBuilder.AddAttribute(15, "EndValueExpression", (Expression<Func<DateTime>>)(() => DateRangeValue.EndDate));
            formBuilder.CloseComponent();
            formBuilder.AddMarkupContent(16, "\n\n    ");

            formBuilder.OpenComponent<TelerikButton>(17);
            formBuilder.AddAttribute(18, "Class", "mt-4");
            formBuilder.AddAttribute(19, "ButtonType", ButtonType.Submit);
            formBuilder.AddAttribute(20, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddContent(21, "Submit")));
            formBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private async Task HandleValidSubmit()
    {
        await OnSubmit.InvokeAsync(DateRangeValue);
    }

    /// <summary>
    /// Nothing is done here beyond what EditForm already does. The ValidationSummary shows the
    /// messages after an invalid submit, and OnSubmit is not raised.
    /// </summary>
    private void HandleInvalidSubmit()
    {
        return;
    }

    public class DateRange
    {
        [Required]
        [CompareDate(nameof(EndDate), ErrorMessage = "The Start date must be before the End date.")]
        public DateTime StartDate { get; set; }

        [Required]
        public DateTime EndDate { get; set; }
    }
}
