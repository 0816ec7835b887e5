/*
 * Shows notification metrics: subscriber counts overall and per notification type, then
 * sent-notification and event counts for a date range. OnInitializedAsync raises isLoading, loads
 * the subscriber summary once and the events summary for the current calendar month, then clears
 * isLoading; BuildRenderTree shows only a loading line while the flag is set. Below the subscriber
 * section an EditForm wraps a date range picker bound to _dateRange; its submit button calls
 * SubmitButtonClicked, which validates the captured form and, if valid, reloads only the events
 * summary for the chosen range. Both summaries must be loaded before any render passes the loading
 * check, since every row reads them without null checks.
 */
using SolsaTec.Client.Extensions;
using SolsaTec.Client.Shared.Validation;
using SolsaTec.Shared.Components.Inputs;
using SolsaTec.Shared.OpenApiClients.Notifications;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using System.ComponentModel.DataAnnotations;

namespace SolsaTec.Client.Pages.Metrics
{
    [Authorize]
    [Route("/metrics/notification-metrics")]
    public class NotificationMetrics : ComponentBase
    {
        /// <summary>
        /// Interval for the first events query, set in OnInitializedAsync to the first and last day
        /// of the current month; later queries use _dateRange instead.
        /// </summary>
        private DateTime? _statsIntervalStart { get; set; }
        private DateTime? _statsIntervalEnd { get; set; }
        /// <summary>
        /// Set before the first await in OnInitializedAsync, so the first render stops at the
        /// loading check instead of reading the still-null summaries.
        /// </summary>
        private bool isLoading { get; set; } = false;

        /// <summary>
        /// Loaded once at initialization; the submit path never refreshes it.
        /// </summary>
        SubscribersSummary subscriberSummary;
        /// <summary>
        /// Replaced by each GetNotificationSummaryMetrics call; the render reads it directly once
        /// isLoading is false.
        /// </summary>
        NotificationMetricsSummary notificationsSummary;

        /// <summary>
        /// Assigned by the component reference capture when the form renders; SubmitButtonClicked
        /// validates through it, so it is only usable after loading has finished and the form has
        /// rendered.
        /// </summary>
        private EditForm _editForm = null!;

        [Inject]
        private IHttpFeatureFlagService FeatureFlagsService { get; set; } = null!;

        /// <summary>
        /// Source of both summaries: GetSubscriberSummaryMetricsAsync takes no arguments, while
        /// GetNotificationSummaryMetricsAsync takes a start and an end.
        /// </summary>
        [Inject]
        private INotificationsClient notificationsClient { get; set; } = null!;

        private class DateRange
        {
            [Required]
            [CompareDate("EndDate", ErrorMessage = "The Start date must be before the End date.")]
            public DateTime? StartDate { get; set; }
            [Required]
            public DateTime? EndDate { get; set; }
        }

        /// <summary>
        /// Range the picker shows at start: the first of the current month through 30 days later,
        /// which is not always the month end; in a 31-day month it ends on day 31, in a 28-day
        /// month on day 3 of the next month.
        /// </summary>
        private MudBlazor.DateRange _dateRange = new MudBlazor.DateRange()
        {
            Start = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1),
            End = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddDays(30)
        };

        /// <summary>
        /// Each row is a "section" div holding a "category" label and a "value" cell. Sequence
        /// numbers are fixed per source position, and inside the loops they repeat on every
        /// iteration.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h1 style=\"margin-bottom: 40px;\">Notification Metrics</h1>\n\n");
            // Floats every row left at full width, with fixed-width label (575px) and value (50px)
            // columns, so the rows stack as a two-column table.
            builder.AddMarkupContent(1, "<style>\n    .category {\n        float: left;\n        width: 575px;\n        font-weight: bold;\n    }\n\n    .value {\n        float: left;\n        width: 50px;\n    }\n\n    .section {\n        float: left;\n        margin-bottom: 20px;\n        width: 100%;\n    }\n\n    .left {\n        float: left;\n    }\n</style>");

            // Returning here skips the whole body, including the EditForm, so no form is rendered
            // or captured while loading.
            if (isLoading)
            {
                builder.AddMarkupContent(2, "<span>Loading...</span>");
                return;
            }

            builder.AddMarkupContent(3, "<h3 style=\"margin-bottom: 20px;\">Subscribers Summary</h3>");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "section");
            builder.AddMarkupContent(6, "<div class=\"category\">Total subscribers</div>\n        ");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "value");
            builder.AddContent(9, subscriberSummary.TotalSubscribers);
            builder.CloseElement();
            builder.AddMarkupContent(10, "\n        ");
            // A third floated column after the value, holding explanatory text for the total only.
            builder.AddMarkupContent(11, "<div class=\"left\">(number of users who have at least set their time zone, possibly verified phone number, and at most have enabled notifications)</div>");
            builder.CloseElement();

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "section");
            builder.AddMarkupContent(14, "<div class=\"category\">Subscribers with sms or email enabled</div>\n        ");
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "value");
            // Every count below is shown exactly as the summary returns it; the page does no
            // arithmetic of its own.
            builder.AddContent(17, subscriberSummary.AnyChannelEnabled);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "section");
            builder.AddMarkupContent(20, "<div class=\"category\">Subscribers with email enabled</div>\n        ");
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "value");
            builder.AddContent(23, subscriberSummary.EmailEnabled);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "section");
            builder.AddMarkupContent(26, "<div class=\"category\">Subscribers with sms enabled</div>\n        ");
            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "value");
            builder.AddContent(29, subscriberSummary.SmsEnabled);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "section");
            builder.AddMarkupContent(32, "<div class=\"category\">Subscribers with phone number verified</div>\n        ");
            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "value");
            builder.AddContent(35, subscriberSummary.SmsConfirmed);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "section");
            builder.AddMarkupContent(38, "<div class=\"category\">Subscribers with any subscriptions enabled</div>\n        ");
            builder.OpenElement(39, "div");
            builder.AddAttribute(40, "class", "value");
            builder.AddContent(41, subscriberSummary.WithAnySubscriptionEnabled);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "section");
            builder.AddMarkupContent(44, "<div class=\"category\">Subscribers with any email subscriptions enabled</div>\n        ");
            builder.OpenElement(45, "div");
            builder.AddAttribute(46, "class", "value");
            builder.AddContent(47, subscriberSummary.WithAnyEmailSubscriptionEnabled);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(48, "div");
            builder.AddAttribute(49, "class", "section");
            builder.AddMarkupContent(50, "<div class=\"category\">Subscribers with any sms subscriptions enabled</div>\n        ");
            builder.OpenElement(51, "div");
            builder.AddAttribute(52, "class", "value");
            builder.AddContent(53, subscriberSummary.WithAnySmsSubscriptionEnabled);
            builder.CloseElement();
            builder.CloseElement();

            // One group of three rows per entry in ByNotificationType (unique subscribers, email
            // enabled, sms enabled), each labelled with the key passed through
            // ToSplitCamelCaseString. Rows follow the collection's enumeration order, and an empty
            // collection adds no rows.
            foreach (var subscription in subscriberSummary.ByNotificationType)
            {
                builder.OpenElement(54, "div");
                builder.AddAttribute(55, "class", "section");
                builder.OpenElement(56, "div");
                builder.AddAttribute(57, "class", "category");
                builder.AddContent(58, subscription.Key.ToSplitCamelCaseString());
                builder.AddContent(59, " unique subscribers enabled");
                builder.CloseElement();
                builder.AddMarkupContent(60, "\n           ");
                builder.OpenElement(61, "div");
                builder.AddAttribute(62, "class", "value");
                builder.AddContent(63, subscription.Value.UniqueSubscribersEnabled);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(64, "div");
                builder.AddAttribute(65, "class", "section");
                builder.OpenElement(66, "div");
                builder.AddAttribute(67, "class", "category");
                builder.AddContent(68, subscription.Key.ToSplitCamelCaseString());
                builder.AddContent(69, " email enabled");
                builder.CloseElement();
                builder.AddMarkupContent(70, "\n           ");
                builder.OpenElement(71, "div");
                builder.AddAttribute(72, "class", "value");
                builder.AddContent(73, subscription.Value.EmailEnabled);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(74, "div");
                builder.AddAttribute(75, "class", "section");
                builder.OpenElement(76, "div");
                builder.AddAttribute(77, "class", "category");
                builder.AddContent(78, subscription.Key.ToSplitCamelCaseString());
                builder.AddContent(79, " sms enabled");
                builder.CloseElement();
                builder.AddMarkupContent(80, "\n           ");
                builder.OpenElement(81, "div");
                builder.AddAttribute(82, "class", "value");
                builder.AddContent(83, subscription.Value.SmsEnabled);
                builder.CloseElement();
                builder.CloseElement();
            }

            // Floated left like the rows so it stays in the same layout flow after the floated
            // sections.
            builder.AddMarkupContent(84, "<h3 style=\"margin-bottom: 20px; margin-top: 40px; float: left;\">Events Summary</h3>");

            builder.OpenElement(85, "div");
            builder.AddAttribute(86, "class", "section");
            // The form's Model is _dateRange itself; the picker raises DateRangeChanged to replace
            // _dateRange and OnSubmitButtonClicked to run SubmitButtonClicked.
            builder.OpenComponent<EditForm>(87);
            builder.AddAttribute(88, "Model", _dateRange);
            builder.AddAttribute(89, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
            {
                formBuilder.OpenComponent<BusinessBuilderDateRangePicker>(90);
                formBuilder.AddAttribute(91, "OnSubmitButtonClicked", EventCallback.Factory.Create(this, SubmitButtonClicked));
                formBuilder.AddAttribute(92, "DateRange", _dateRange);
                // Assigning a new DateRange object changes the Model passed on the next render,
                // and EditForm builds a new EditContext whenever its Model reference changes.
                formBuilder.AddAttribute(93, "DateRangeChanged", EventCallback.Factory.Create<MudBlazor.DateRange>(this, value => _dateRange = value));
                formBuilder.CloseComponent();
            }));
            // Capturing the EditForm reference lets SubmitButtonClicked reach its EditContext from
            // outside the ChildContent.
            builder.AddComponentReferenceCapture(94, value => _editForm = (EditForm)value);
            builder.CloseComponent();
            builder.CloseElement();

            builder.AddMarkupContent(95, "<h4 class=\"left\" style=\"margin-top: 25px; margin-bottom: 20px;\">All Notifications Sent</h4>");

            builder.OpenElement(96, "div");
            builder.AddAttribute(97, "class", "section");
            builder.AddMarkupContent(98, "<div class=\"category\">Total</div>\n        ");
            builder.OpenElement(99, "div");
            builder.AddAttribute(100, "class", "value");
            // The three sent blocks read NotificationsSent.All, Email and Sms, each shown as a
            // total count and a unique recipient count.
            builder.AddContent(101, notificationsSummary.NotificationsSent.All.TotalCount);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(102, "div");
            builder.AddAttribute(103, "class", "section");
            builder.AddMarkupContent(104, "<div class=\"category\">Unique recipients</div>\n        ");
            builder.OpenElement(105, "div");
            builder.AddAttribute(106, "class", "value");
            builder.AddContent(107, notificationsSummary.NotificationsSent.All.UniqueRecipientCount);
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(108, "<h4 class=\"left\" style=\"margin-top: 20px; margin-bottom: 20px;\">Email Notifications Sent</h4>");

            builder.OpenElement(109, "div");
            builder.AddAttribute(110, "class", "section");
            builder.AddMarkupContent(111, "<div class=\"category\">Total</div>\n        ");
            builder.OpenElement(112, "div");
            builder.AddAttribute(113, "class", "value");
            builder.AddContent(114, notificationsSummary.NotificationsSent.Email.TotalCount);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(115, "div");
            builder.AddAttribute(116, "class", "section");
            builder.AddMarkupContent(117, "<div class=\"category\">Unique recipients</div>\n        ");
            builder.OpenElement(118, "div");
            builder.AddAttribute(119, "class", "value");
            builder.AddContent(120, notificationsSummary.NotificationsSent.Email.UniqueRecipientCount);
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(121, "<h4 class=\"left\" style=\"margin-top: 20px; margin-bottom: 20px;\">Sms Notifications Sent</h4>");

            builder.OpenElement(122, "div");
            builder.AddAttribute(123, "class", "section");
            builder.AddMarkupContent(124, "<div class=\"category\">Total</div>\n        ");
            builder.OpenElement(125, "div");
            builder.AddAttribute(126, "class", "value");
            builder.AddContent(127, notificationsSummary.NotificationsSent.Sms.TotalCount);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(128, "div");
            builder.AddAttribute(129, "class", "section");
            builder.AddMarkupContent(130, "<div class=\"category\">Unique recipients</div>\n        ");
            builder.OpenElement(131, "div");
            builder.AddAttribute(132, "class", "value");
            builder.AddContent(133, notificationsSummary.NotificationsSent.Sms.UniqueRecipientCount);
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(134, "<h4 class=\"left\" style=\"margin-top: 20px; margin-bottom: 20px;\">Notification Events</h4>");

            builder.OpenElement(135, "div");
            builder.AddAttribute(136, "class", "section");
            builder.AddMarkupContent(137, "<div class=\"category\">Total</div>\n        ");
            builder.OpenElement(138, "div");
            builder.AddAttribute(139, "class", "value");
            builder.AddContent(140, notificationsSummary.NotificationEvents.TotalCount);
            builder.CloseElement();
            builder.CloseElement();

            // Two rows per event type, "total" and "unique recipients", in the enumeration order
            // of CountPerType; they follow the overall events total.
            foreach (var notificationEvent in notificationsSummary.NotificationEvents.CountPerType)
            {
                builder.OpenElement(141, "div");
                builder.AddAttribute(142, "class", "section");
                builder.OpenElement(143, "div");
                builder.AddAttribute(144, "class", "category");
                builder.AddContent(145, notificationEvent.Key.ToSplitCamelCaseString());
                builder.AddContent(146, " total");
                builder.CloseElement();
                builder.AddMarkupContent(147, "\n           ");
                builder.OpenElement(148, "div");
                builder.AddAttribute(149, "class", "value");
                builder.AddContent(150, notificationEvent.Value.TotalCount);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(151, "div");
                builder.AddAttribute(152, "class", "section");
                builder.OpenElement(153, "div");
                builder.AddAttribute(154, "class", "category");
                builder.AddContent(155, notificationEvent.Key.ToSplitCamelCaseString());
                builder.AddContent(156, " unique recipients");
                builder.CloseElement();
                builder.AddMarkupContent(157, "\n           ");
                builder.OpenElement(158, "div");
                builder.AddAttribute(159, "class", "value");
                builder.AddContent(160, notificationEvent.Value.UniqueRecipientCount);
                builder.CloseElement();
                builder.CloseElement();
            }
        }

        /// <summary>
        /// Example: in a 30-day month the interval is day 1 to day 30, both at midnight, because
        /// AddMonths(1) gives day 1 of the next month and AddDays(-1) steps back one day. The
        /// subscriber summary is fetched before the events summary, and both awaits must finish
        /// before isLoading is cleared; if either throws, isLoading stays true.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            isLoading = true;
            var now = DateTime.Now;
            _statsIntervalStart = new DateTime(now.Year, now.Month, 1);
            _statsIntervalEnd = _statsIntervalStart.Value.AddMonths(1).AddDays(-1);

            subscriberSummary = await notificationsClient.GetSubscriberSummaryMetricsAsync();
            await GetNotificationSummaryMetrics(_statsIntervalStart.Value, _statsIntervalEnd.Value);
            isLoading = false;
        }

        /// <summary>
        /// Start and End must both be set; the ! only silences the compiler, and .Value on a null
        /// throws InvalidOperationException. isLoading is not raised here, so the previous figures
        /// stay visible until the new summary arrives and the event callback's automatic re-render
        /// shows it.
        /// </summary>
        protected async Task ViewClickHandler()
        {
            StateHasChanged();
            await GetNotificationSummaryMetrics(_dateRange.Start!.Value, _dateRange.End!.Value);
        }

        private async Task GetNotificationSummaryMetrics(DateTime startDate, DateTime endDate)
        {
            // SpecifyKind relabels both dates as Local without shifting their clock values, and
            // the client call receives them in that form.
            notificationsSummary = await notificationsClient.GetNotificationSummaryMetricsAsync(DateTime.SpecifyKind(startDate, DateTimeKind.Local), DateTime.SpecifyKind(endDate, DateTimeKind.Local));
        }

        protected async Task SubmitButtonClicked()
        {
            // Validate runs the validators registered on the form's EditContext against _dateRange
            // and returns false on any error, in which case no request is made.
            if (_editForm.EditContext.Validate())
            {
                await ViewClickHandler();
            }
        }
    }
}
