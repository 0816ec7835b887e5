/*
 * Shows a live countdown, as two-digit days, hours, minutes and seconds, to the next market open
 * or close fetched from the Fmp service. OnInitialized starts a fire-and-forget loop that fetches
 * the next event, reports a title to the parent, then refreshes the digits every half second until
 * the event time passes, and fetches again. While fetching, or after an error, the digits are
 * replaced by a KPI card showing a status message. After an error it waits 30 seconds before
 * retrying. Dispose cancels the token source the loop checks before each fetch and each tick.
 */
using BrokersFinancialApiGateway.DTO;
using SolsaTec.Client.Shared.AldaLor;
using SolsaTec.Client.Shared.Cards;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace SolsaTec.Client.Components
{
    [Authorize]
    public class MarketCountdownComponent : ComponentBase, IDisposable
    {
        [Inject]
        private IHttpFeatureFlagService FeatureFlagService { get; set; }
        /// <summary>
        /// Raised with the new title after each fetch, so a parent bound to MarketCountdownTitle
        /// can show whether the countdown targets the open or the close.
        /// </summary>
        [Parameter]
        public EventCallback<string> MarketCountdownTitleChanged { get; set; }
        [Inject]
        private Fmp Fmp { get; set; }
        /// <summary>
        /// These four are set together on each tick from the remaining TimeSpan and read only by
        /// BuildRenderTree.
        /// </summary>
        private int Days { get; set; }
        private int Hours { get; set; }
        private int Minutes { get; set; }
        private int Seconds { get; set; }

        /// <summary>
        /// When true, BuildRenderTree shows Message in a card instead of the digits. The loop sets
        /// it before each fetch and on errors, and clears it on each countdown tick.
        /// </summary>
        private bool Hidden { get; set; } = false;

        [Parameter]
        public string MarketCountdownTitle { get; set; } = string.Empty;

        private FmpMarketCountdown FmpMarketCountdown { get; set; } = new FmpMarketCountdown();

        private string Message { get; set; } = string.Empty;

        /// <summary>
        /// Created with the component and cancelled in Dispose; its token is the only way to stop
        /// the loop in Timer.
        /// </summary>
        private CancellationTokenSource TokenSource { get; set; } = new CancellationTokenSource();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (Hidden)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "card-deck h-100");
                builder.OpenComponent<KPICard>(2);
                builder.AddAttribute(3, "CardBackground", KPICard.CardType.Secondary);
                builder.AddAttribute(4, "Title", Message);
                builder.CloseComponent();
                builder.CloseElement();
                return;
            }

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "countdowngroup countdowngroup-integrity");
            builder.AddAttribute(7, "style", "width:250px; height:68px");

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "countdownblock");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "countdowndigits");
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "countdowndigit");
            // The "0#" format pads to at least two characters, so indexes 0 and 1 exist for any
            // non-negative value; for example, 7 becomes "07", rendering '0' then '7'.
            builder.AddContent(14, Days.ToString("0#")[0]);
            builder.CloseElement();
            builder.AddMarkupContent(15, "\n                ");
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "countdowndigit");
            builder.AddContent(18, Days.ToString("0#")[1]);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(19, "\n            ");
            builder.AddMarkupContent(20, "<div class=\"countdownname\">\n                Days\n            </div>");
            builder.CloseElement();

            builder.AddMarkupContent(21, "\n\n        <div class=\"countdownseparator\"></div>\n\n        ");

            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "countdownblock");
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "countdowndigits");
            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "countdowndigit");
            builder.AddContent(28, Hours.ToString("0#")[0]);
            builder.CloseElement();
            builder.AddMarkupContent(29, "\n                ");
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "countdowndigit");
            builder.AddContent(32, Hours.ToString("0#")[1]);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(33, "\n            ");
            builder.AddMarkupContent(34, "<div class=\"countdownname\">Hours</div>");
            builder.CloseElement();

            builder.AddMarkupContent(35, "\n\n        <div class=\"countdownseparator\"></div>\n\n        ");

            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "countdownblock");
            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "countdowndigits");
            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "countdowndigit");
            builder.AddContent(42, Minutes.ToString("0#")[0]);
            builder.CloseElement();
            builder.AddMarkupContent(43, "\n                ");
            builder.OpenElement(44, "div");
            builder.AddAttribute(45, "class", "countdowndigit");
            builder.AddContent(46, Minutes.ToString("0#")[1]);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(47, "\n            ");
            builder.AddMarkupContent(48, "<div class=\"countdownname\">\n                Minutes\n            </div>");
            builder.CloseElement();

            builder.AddMarkupContent(49, "\n\n        <div class=\"countdownseparator\"></div>\n\n        ");

            builder.OpenElement(50, "div");
            builder.AddAttribute(51, "class", "countdownblock");
            builder.OpenElement(52, "div");
            builder.AddAttribute(53, "class", "countdowndigits");
            builder.OpenElement(54, "div");
            builder.AddAttribute(55, "class", "countdowndigit");
            builder.AddContent(56, Seconds.ToString("0#")[0]);
            builder.CloseElement();
            builder.AddMarkupContent(57, "\n                ");
            builder.OpenElement(58, "div");
            builder.AddAttribute(59, "class", "countdowndigit");
            builder.AddContent(60, Seconds.ToString("0#")[1]);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(61, "\n            ");
            builder.AddMarkupContent(62, "<div class=\"countdownname\">\n                Seconds\n            </div>");
            builder.CloseElement();

            builder.CloseElement();
        }

        protected override void OnInitialized()
        {
            // Timer is async void, so this call returns at the first await and the loop keeps
            // running without being awaited.
            Timer(TokenSource.Token);
        }

        public void Dispose()
        {
            // The loop notices cancellation only at its explicit token checks, not inside an
            // awaited fetch or delay.
            TokenSource.Cancel();
            TokenSource.Dispose();
        }

        /// <summary>
        /// Each outer iteration fetches one event and counts down to it. When the event time
        /// passes, the inner loop exits and the next iteration fetches the following event.
        /// </summary>
        private async void Timer(CancellationToken token)
        {
            while (true)
            {
                try
                {
                    if (token.IsCancellationRequested)
                        break;

                    Hidden = true;
                    Message = "Retrieving Next Market Event";
                    StateHasChanged();

                    // If the fetch or the title update throws, the catch shows the error and waits
                    // before the outer loop retries.
                    FmpMarketCountdown = await Fmp.RetrieveNextMarketEvent();
                    await UpdateMarketCountdownTitle();

                    // The comparison with DateTime.UtcNow treats NextMarketEvent as a UTC time.
                    while (FmpMarketCountdown.NextMarketEvent > DateTime.UtcNow)
                    {
                        // Returning here, rather than breaking, also leaves the outer loop and
                        // ends the method.
                        if (token.IsCancellationRequested) return;

                        // Example: 1 day 2:03:04.7 remaining gives Days 1, Hours 2, Minutes 3,
                        // Seconds 4; the TimeSpan components drop the fraction.
                        var diff = FmpMarketCountdown.NextMarketEvent - DateTime.UtcNow;
                        Days = diff.Days;
                        Hours = diff.Hours;
                        Minutes = diff.Minutes;
                        Seconds = diff.Seconds;
                        Hidden = false;

                        StateHasChanged();

                        // Half-second ticks keep the displayed seconds within about half a second
                        // of real time.
                        await Task.Delay(500);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);

                    Hidden = true;
                    Message = $"An error has occurred {ex.Message}. Retrying in 30 seconds.";
                    StateHasChanged();

                    // After the wait the outer loop checks cancellation and then fetches again.
                    await Task.Delay(30000);
                }
            }

        }

        private async Task UpdateMarketCountdownTitle()
        {
            // IsMarketOpen decides which boundary is counted down to and which title the parent
            // receives.
            MarketCountdownTitle = FmpMarketCountdown.IsMarketOpen ? "Countdown to Market Close" : "Countdown to Market Open";
            await MarketCountdownTitleChanged.InvokeAsync(MarketCountdownTitle);
        }
    }
}
