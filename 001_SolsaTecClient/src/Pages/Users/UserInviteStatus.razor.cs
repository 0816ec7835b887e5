/*
 * Renders a user's invitation progress as a clickable four-step bar and, on click, a modal window
 * with a seven-step timeline and timestamps. OnInitialized reads the grid row once and fills the
 * Is* flags and *Details strings, and the render methods read that state rather than recomputing
 * it. When the row has no invite status but has a user id, the steps are inferred from the
 * password and terms flags and shown without dates. OnClick opens the window and loads the
 * password-set date from the identity server. A completed invite is rendered as a short summary
 * with no window.
 */
using SolsaTec.Client.Models;
using SolsaTec.Server.Services;
using SolsaTec.Shared.OpenApiClients;
using SolsaTec.Shared.OpenApiClients.IdentityServer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telerik.Blazor.Components;

namespace SolsaTec.Client.Pages.Users
{
    /*Invite Status User*/
    [Authorize]
    public class UserInviteStatus : ComponentBase
    {
        [Inject]
        private ITimeZoneProvider TimeZoneProvider { get; set; }

        [Inject]
        private IIdentityServerClient IdentityServerClient { get; set; }

        [Parameter]
        public GridRow userManagementGridRow { get; set; }

        /// <summary>
        /// Bound to the window's Visible. OnClick sets it, and VisibleChanged clears it when the
        /// window closes.
        /// </summary>
        bool showDetail { get; set; }

        /// <summary>
        /// Step flags: each marks a step as reached and drives an active class or tick in the bar
        /// and in the window.
        /// </summary>
        private bool IsInvited { get; set; } = false;
        private bool IsEmailSent { get; set; } = false;
        private bool IsEmailDelivered { get; set; } = false;
        private bool IsEmailOpened { get; set; } = false;
        private bool IsLinkClicked { get; set; } = false;
        private bool IsPasswordSet { get; set; } = false;
        private bool IsLoggedIn { get; set; } = false;
        private bool IsCompleted { get; set; } = false;

        /// <summary>
        /// Number of previous invites. It shows as a badge on the first bar circle when above zero,
        /// and beside the Invite heading in the window.
        /// </summary>
        private int InviteCount { get; set; } = 0;


        // Timestamp information
        private IEnumerable<string> InviteDetailsList { get; set; } = new List<string>();
        /// <summary>
        /// Text for each step: a converted timestamp with a CT suffix, Details Unavailable when the
        /// step is known but undated, or empty when the step was not reached.
        /// </summary>
        private string EmailSentDetails { get; set; }
        private string EmailDeliveredDetails { get; set; }
        private string EmailOpenedDetails { get; set; }
        private string LinkClickedDetails { get; set; }
        private string PasswordSetDetails { get; set; }
        private string LoggedInDetails { get; set; }
        private string CompletedDetails { get; set; }

        /// <summary>
        /// Tick used in the summary bar. DetailTick is used in the window's circles, and both are
        /// inserted as raw markup.
        /// </summary>
        private const string MainTick = "<img src=\"./UserManagement/Tick Mark.svg\" alt=\"tick\">";
        private const string DetailTick = "<img src=\"./UserManagement/Tick Mark.svg\" alt srcset>";

        /// <summary>
        /// Marks this as the constructor ActivatorUtilities picks, since two public constructors
        /// exist.
        /// </summary>
        [Microsoft.Extensions.DependencyInjection.ActivatorUtilitiesConstructor]
        public UserInviteStatus()
        {
        }

        /// <summary>
        /// Builds the component around a given row directly, without parameter binding.
        /// </summary>
        public UserInviteStatus(GridRow userManagementGridRow)
        {
            this.userManagementGridRow = userManagementGridRow;
        }

        /// <summary>
        /// Shown wherever a step is known to be done but has no timestamp.
        /// </summary>
        private readonly string DETAILS_UNAVAILABLE = "Details Unavailable";

        protected override void OnInitialized()
        {
            // Get the invitation status from the userManagementGridRow
            var userInviteStatus = userManagementGridRow.UserInviteStatus;

            // Set the flags based on the user's invitation status
            if (userInviteStatus != null)
            {
                IsInvited = userInviteStatus.IsInvited;
                IsEmailSent = userInviteStatus.IsEmailSent;
                IsEmailDelivered = userInviteStatus.IsEmailDelivered;
                IsEmailOpened = userInviteStatus.IsEmailOpened;
                IsLinkClicked = userInviteStatus.IsEmailLinkClicked;
                // IsPasswordSet comes from the grid row, not the invite status; a null value is
                // written back to the row as false before being copied.
                IsPasswordSet = userManagementGridRow.IsPasswordSet ??= false;
                IsLoggedIn = userInviteStatus.IsWsSiteVisited;
                // This count covers all previous invites, unlike the list built below, which keeps
                // four.
                InviteCount = userInviteStatus.PreviousInvites.Count;
                IsCompleted = userInviteStatus.Completed;

                // Each timestamp is converted from UTC to the provider's central zone and labelled
                // CT, and .Value is read only when the matching flag is set.
                var timeZone = GetTimeZone();
                // Set the timestamps
                EmailSentDetails = IsEmailSent ? $"{TimeZoneInfo.ConvertTimeFromUtc(userInviteStatus.EmailSentTimestamp.Value, timeZone)} CT" : string.Empty;
                EmailDeliveredDetails = IsEmailDelivered ? $"{TimeZoneInfo.ConvertTimeFromUtc(userInviteStatus.EmailDeliveredTimestamp.Value, timeZone)} CT" : string.Empty;
                EmailOpenedDetails = IsEmailOpened ? $"{TimeZoneInfo.ConvertTimeFromUtc(userInviteStatus.EmailOpenedTimestamp.Value, timeZone)} CT" : string.Empty;
                LinkClickedDetails = IsLinkClicked ? $"{TimeZoneInfo.ConvertTimeFromUtc(userInviteStatus.EmailLinkClickedTimestamp.Value, timeZone)} CT" : string.Empty;
                // Invite status carries no password date, so this stays a placeholder until
                // OnClick loads the real one.
                PasswordSetDetails = IsPasswordSet ? DETAILS_UNAVAILABLE : string.Empty;
                LoggedInDetails = IsLoggedIn ? $"{TimeZoneInfo.ConvertTimeFromUtc(userInviteStatus.WsSiteVisitedTimestamp.Value, timeZone)} CT" : string.Empty;
                CompletedDetails = IsCompleted ? $"{TimeZoneInfo.ConvertTimeFromUtc(userInviteStatus.CompletedTime.Value, timeZone)} CT" : string.Empty;

                // Each previous invite becomes "inviter time CT", and only the first four in list
                // order are kept. ConvertTimeFromUtc rejects DateTimeKind.Local values, so Utc and
                // Unspecified times are converted and Local ones are shown unchanged.
                InviteDetailsList = userInviteStatus.PreviousInvites.ConvertAll(invite =>
                    $"{invite.InviterName} {(invite.InvitedDateTime.Kind == DateTimeKind.Unspecified || invite.InvitedDateTime.Kind == DateTimeKind.Utc ? TimeZoneInfo.ConvertTimeFromUtc(invite.InvitedDateTime, timeZone) : invite.InvitedDateTime)} CT").Take(4);

                // A clicked link implies the email was opened even if the open was not tracked, so
                // the opened step shows as undated.
                if (IsLinkClicked && !IsEmailOpened)
                {
                    EmailOpenedDetails = DETAILS_UNAVAILABLE;
                }

            }
            else if (!string.IsNullOrEmpty(userManagementGridRow.UserId))
            {
                // No invite record exists but the account does, so the invite, sent and delivered
                // steps are assumed done, with undated details and one placeholder invite.
                IsInvited = true;
                IsEmailSent = true;
                IsEmailDelivered = true;
                InviteCount = 1;
                InviteDetailsList = new List<string> { DETAILS_UNAVAILABLE };

                EmailSentDetails = DETAILS_UNAVAILABLE;
                EmailDeliveredDetails = DETAILS_UNAVAILABLE;

                // A set password implies the email was opened and its link clicked.
                if (userManagementGridRow.IsPasswordSet == true)
                {
                    IsEmailOpened = true;
                    IsLinkClicked = true;
                    IsPasswordSet = true;

                    EmailOpenedDetails = DETAILS_UNAVAILABLE;
                    LinkClickedDetails = DETAILS_UNAVAILABLE;
                    PasswordSetDetails = DETAILS_UNAVAILABLE;

                    // Accepted terms are taken to mean the user has logged in and completed the
                    // invite.
                    if (userManagementGridRow.TermsAccepted)
                    {
                        IsCompleted = true;
                        IsLoggedIn = true;
                        CompletedDetails = DETAILS_UNAVAILABLE;
                        LoggedInDetails = DETAILS_UNAVAILABLE;
                    }
                }
            }

            base.OnInitialized();
        }

        /// <summary>
        /// Opens the window only when there is a status or a user id to show. With a password set,
        /// it fetches the user by UserId parsed as a Guid. It then shows PasswordSetDate converted
        /// to CT, or the placeholder if the date is null or the API returns 404. Other API errors
        /// are not caught here. Without a password, the detail is cleared.
        /// </summary>
        private async Task OnClick()
        {
            var userInviteStatus = userManagementGridRow.UserInviteStatus;

            if (userInviteStatus != null || !string.IsNullOrEmpty(userManagementGridRow.UserId))
            {
                showDetail = true;
            }

            if (userManagementGridRow.IsPasswordSet == true)
            {
                if (userInviteStatus != null || !string.IsNullOrEmpty(userManagementGridRow.UserId))
                {
                    // Blazor re-renders after the handler's first await, so this text shows while
                    // the request is pending.
                    PasswordSetDetails = "Loading...";
                    try
                    {
                        var auth = await IdentityServerClient.UsersGETAsync(Guid.Parse(userManagementGridRow.UserId));
                        PasswordSetDetails = auth.PasswordSetDate != null ? $"{TimeZoneInfo.ConvertTimeFromUtc(auth.PasswordSetDate.Value.UtcDateTime, GetTimeZone())} CT" : DETAILS_UNAVAILABLE;
                    }
                    catch (ApiException ex) when (ex.StatusCode == 404)
                    {
                        PasswordSetDetails = DETAILS_UNAVAILABLE;
                    }
                }
            }
            else
            {
                PasswordSetDetails = string.Empty;
            }
        }

        /// <summary>
        /// The one source of the display time zone, used for every timestamp, including the one
        /// OnClick loads.
        /// </summary>
        private TimeZoneInfo GetTimeZone() => TimeZoneProvider.GetTimeZoneInfoCentral();

        /// <summary>
        /// Builds markup by hand with sequence numbers fixed per call site, which Blazor's diffing
        /// relies on. Helpers wrap their output in regions so they can number from zero again.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            var inviteStatus = userManagementGridRow.UserInviteStatus;

            // Completed is read from the row on every render. A completed invite shows only the
            // terms agreement and last login, and returns before the click handler and window are
            // added, so the window cannot open.
            if (inviteStatus != null && inviteStatus.Completed)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "line");
                builder.AddAttribute(2, "style", "\n    top: 12px !important;");
                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "statustext");
                builder.AddAttribute(5, "style", "font-size: 11px; ");
                builder.AddMarkupContent(6, "<span class=\"active greentext\">Agreed Term of services</span>\n");
                builder.OpenElement(7, "span");
                builder.AddAttribute(8, "class", "Statusdate");
                builder.AddContent(9, CompletedDetails);
                builder.CloseElement();
                builder.AddMarkupContent(10, "\n");
                builder.OpenElement(11, "span");
                builder.AddAttribute(12, "class", "statusLogin");
                builder.AddContent(13, "Last login: ");
                builder.AddContent(14, LoggedInDetails);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                return;
            }

            // A click anywhere on the bar runs OnClick.
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "line");
            builder.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClick));

            // Each connector segment lights up once the step it leads to (Email, Password, Login)
            // is reached.
            AddLineSegment(builder, 23, "horizontal_line", IsEmailDelivered);
            AddLineSegment(builder, 24, "horizontal_line", IsPasswordSet);
            AddLineSegment(builder, 25, "horizontal_line", IsLoggedIn);

            builder.OpenElement(26, "span");
            // When invited, the class becomes "circle circle1 active Invite". Otherwise the null
            // adds nothing, giving "circle circle1  Invite" with the label 1.
            builder.AddAttribute(27, "class", "circle circle1 " + (IsInvited ? "active" : null) + " Invite");
            if (IsInvited)
            {
                builder.AddMarkupContent(28, MainTick);
            }
            else
            {
                builder.AddContent(29, new MarkupString("1"));
            }
            if (InviteCount > 0)
            {
                builder.OpenElement(30, "span");
                builder.AddAttribute(31, "class", "NoOfNotifications");
                builder.AddContent(32, InviteCount.ToString());
                builder.CloseElement();
            }
            builder.CloseElement();

            // Only delivery completes the bar's Email step; the sent, opened and clicked steps
            // appear only in the window.
            AddStepCircle(builder, 33, "circle circle2", " Email", IsEmailDelivered, "2", MainTick);
            AddStepCircle(builder, 34, "circle circle3", "", IsPasswordSet, "3", MainTick);
            AddStepCircle(builder, 35, "circle circle4", "", IsLoggedIn, "4", MainTick);

            builder.AddMarkupContent(36,
                "<div class=\"information\"><span class=\"info\">Invite</span>\n" +
                "<span class=\"info\" style=\"padding-left:15px;\">Email</span>\n" +
                "<span class=\"info\">Password</span>\n" +
                "<span class=\"info\">Login</span></div>");
            builder.CloseElement();

            // The window is always in the render tree, and showDetail alone decides whether it
            // shows.
            builder.OpenComponent<TelerikWindow>(40);
            builder.AddAttribute(41, "Modal", true);
            builder.AddAttribute(42, "Width", "375px");
            builder.AddAttribute(43, "Height", "535px");
            builder.AddAttribute(44, "Class", "UserInviteDetails");
            builder.AddAttribute(45, "Visible", showDetail);
            // Keeps showDetail in step when the window closes itself, for example through the
            // Close action, so a later OnClick can reopen it.
            builder.AddAttribute(46, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => showDetail = value));
            builder.AddAttribute(47, "WindowTitle", (RenderFragment)(title => title.AddMarkupContent(0, "Invitation Status")));
            builder.AddAttribute(48, "WindowContent", (RenderFragment)BuildWindowContent);
            builder.AddAttribute(49, "WindowActions", (RenderFragment)(actions =>
            {
                actions.OpenComponent<WindowAction>(0);
                actions.AddAttribute(1, "Name", "Close");
                actions.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Seven vertical segments and circles mirror the flags. A content column then lists the
        /// invite count, up to four invite lines, and each later step's details.
        /// </summary>
        private void BuildWindowContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "inviteContent");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "line");
            builder.AddAttribute(4, "style", "width: 100%");

            builder.OpenElement(5, "h6");
            builder.AddContent(6, "Invitation Status for ");
            builder.AddContent(7, userManagementGridRow.FirstName);
            builder.AddContent(8, " ");
            builder.AddContent(9, userManagementGridRow.LastName);
            builder.CloseElement();
            builder.AddMarkupContent(10, "\n");

            // The opened segment and circle count as reached when either the open or the link
            // click was recorded.
            AddLineSegment(builder, 11, "Vline one", IsEmailSent);
            AddLineSegment(builder, 12, "Vline", IsEmailDelivered);
            AddLineSegment(builder, 13, "Vline", IsEmailOpened || IsLinkClicked);
            AddLineSegment(builder, 14, "Vline", IsLinkClicked);
            AddLineSegment(builder, 15, "Vline", IsPasswordSet);
            AddLineSegment(builder, 16, "Vline", IsLoggedIn);

            AddStepCircle(builder, 17, "circle inviteCircle1", "", IsInvited, "", DetailTick);
            AddStepCircle(builder, 18, "circle inviteCircle2", "", IsEmailSent, "2", DetailTick);
            AddStepCircle(builder, 19, "circle inviteCircle3", "", IsEmailDelivered, "3", DetailTick);
            AddStepCircle(builder, 20, "circle inviteCircle4", "", IsEmailOpened || IsLinkClicked, "4", DetailTick);
            AddStepCircle(builder, 21, "circle inviteCircle5", "", IsLinkClicked, "5", DetailTick);
            AddStepCircle(builder, 22, "circle inviteCircle6", "", IsPasswordSet, "6", DetailTick);
            AddStepCircle(builder, 23, "circle inviteCircle7", "", IsLoggedIn, "7", DetailTick);

            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "content");

            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "content-stepinvite");
            builder.OpenElement(28, "div");
            builder.AddMarkupContent(29, "<span><h2 style=\"display: inline; margin: 10px 0;\">Invite</h2></span>");
            // The count appears beside the heading only once the user is invited.
            if (IsInvited)
            {
                builder.OpenElement(30, "span");
                builder.AddAttribute(31, "style", "width: 20px !important; height: 20px !important; margin-left: 5px; margin-right: 10px;");
                builder.AddAttribute(32, "class", "circle close");
                builder.AddContent(33, InviteCount.ToString());
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(34, "\n");
            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "style", "height:85px;");
            // The heading and lines appear only when there are previous invites or the fallback
            // placeholder.
            if (InviteDetailsList.Any())
            {
                builder.AddMarkupContent(37, "<b style=\"display:block; margin: 6px 0 5px;\">Invited by:</b>");
                // Every entry reuses sequence numbers 38 to 40, which is how Blazor expects
                // elements emitted in a loop to be numbered.
                foreach (var inviteDetails in InviteDetailsList)
                {
                    builder.OpenElement(38, "span");
                    builder.AddAttribute(39, "style", "display:block; margin: 5px 0;");
                    builder.AddContent(40, inviteDetails);
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(41, "\n");

            // A step that was not reached has empty details, which render as an empty paragraph
            // under its title.
            AddStepInfo(builder, 42, "Email Sent", EmailSentDetails);
            AddStepInfo(builder, 43, "Email Delivered", EmailDeliveredDetails);
            AddStepInfo(builder, 44, "Email Opened", EmailOpenedDetails);
            AddStepInfo(builder, 45, "Link Clicked", LinkClickedDetails);
            AddStepInfo(builder, 46, "Password Set", PasswordSetDetails);
            AddStepInfo(builder, 47, "Login", LoggedInDetails);

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Renders an empty span whose class gains " active" when active, for example "Vline one
        /// active". The region scopes the inner sequence numbers.
        /// </summary>
        private static void AddLineSegment(RenderTreeBuilder builder, int sequence, string cssClass, bool active)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "span");
            builder.AddAttribute(1, "class", cssClass + (active ? " active" : null));
            builder.CloseElement();
            builder.AddMarkupContent(2, "\n");
            builder.CloseRegion();
        }

        /// <summary>
        /// A done step renders the tick inside "cssClass active extraClass"; others show the plain
        /// label. extraClass is appended verbatim, so a non-empty one needs its leading space: "
        /// Email" gives "circle circle2 active Email". The span is one markup string, so classes
        /// and label are not encoded.
        /// </summary>
        private static void AddStepCircle(RenderTreeBuilder builder, int sequence, string cssClass, string extraClass, bool done, string label, string tick)
        {
            var markup = done
                ? $"<span class=\"{cssClass} active{extraClass}\">{tick}</span>"
                : $"<span class=\"{cssClass}{extraClass}\">{label}</span>";

            builder.OpenRegion(sequence);
            builder.AddMarkupContent(0, markup);
            builder.CloseRegion();
        }

        /// <summary>
        /// The title is inserted as raw markup inside an h2, while details goes through AddContent
        /// and is encoded as text.
        /// </summary>
        private static void AddStepInfo(RenderTreeBuilder builder, int sequence, string title, string details)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "content-stepinfo");
            builder.OpenElement(2, "span");
            builder.AddMarkupContent(3, $"<h2 style=\"margin: 3px 0 5px;\">{title}&nbsp;</h2>\n");
            builder.OpenElement(4, "p");
            builder.AddAttribute(5, "style", "padding:0;");
            builder.AddContent(6, details);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(7, "\n");
            builder.CloseRegion();
        }
    }

}
